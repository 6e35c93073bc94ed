/*
 * Runs the SQL commands of one named transaction against one or more databases, filling each
 * command with values read from an XML data file and from the workflow context. Export parses the
 * context string, checks its parameters, and loads both the data XML and a transaction definition,
 * taken from inline text or a file. For each database it opens a ServiceManager and runs each
 * command, after replacing the {XPATH::...}, {XPATH:...} and {PARAM:...} placeholders with SQL
 * parameters, literals or NULL. A command marked as a loop is expanded into one statement per
 * matching XML node. At the end every connection is committed, or rolled back in test mode or when
 * any step fails, and the context is returned as XML.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Globalization;
using Selnotec.My.Collections;
using Selnotec.My.Logs;
using DalviVio.My.Data;
using Selnotec.My.Convertion;
using Selnotec.My.Globalization;
using System.Web;
using static Selnotec.My.Logs.LogsHelper;

namespace Selnotec.Workflow.Applications.XmlToDatabase
{
    public class XmlToDatabaseService
    {
        /// <summary>
        /// Default transaction definition file, looked for in the transaction folder when neither
        /// inline text nor a per-transaction file is found.
        /// </summary>
        private const string TransactionFilename = "transactions.xml";
        /// <summary>
        /// Folder under the application path that holds the transaction definition files.
        /// </summary>
        private const string TransactionPath = @"\Files\XmlToDatabase";
        private const LogLevel DefaultLogLevel = LogLevel.None;
        /// <summary>
        /// Folder under the application path that holds one log file per UTC day.
        /// </summary>
        private const string LogPath = @"\LogFiles\XmlToDatabase";
        
        /// <summary>
        /// These fields are set at the start of each Export call; WriteLog reads logFilePath and
        /// currentLogLevel, so it only writes to the right file once Export has set them.
        /// </summary>
        private string transactionFilePath;
        private string transactionFolderPath;
        private string logFilePath;
        /// <summary>
        /// When true, the work is rolled back at the end even if every command succeeded.
        /// </summary>
        private bool testMode;
        private LogLevel currentLogLevel;

        /// <summary>
        /// Entry point: takes the serialized context, returns it serialized again after the
        /// commands ran and were committed, and throws on any failure after rolling back every
        /// connection opened so far.
        /// </summary>
        public string Export(string WFGEN_CONTEXT)
        {
            string provider = null;
            string xmlFields_Date = null;
            string xmlFields_Numeric = null;
            string transaction;
            string transactionsFile = null;
            string transactionsText = null;
            string xmlFilePath;
            string contextReturn;
            IFormatProvider xmlFieldFormatCultureFormatProvider = null;
            XmlNode xmlNode = null;
            XmlNodeList xmlNodeList;

            // The context is disposed on every exit path by hand, which is why each early throw
            // below disposes it first.
            ContextParameters contextDalviVio = new ContextParameters(WFGEN_CONTEXT);
            Helper.InitConfiguration(ref contextDalviVio, out var webConfiguration, out var appPath);
            transactionFolderPath = appPath + TransactionPath;
            transactionFilePath = transactionFolderPath + "\\" + TransactionFilename;

            // A missing setting gives null through the ?. operator, which is passed with false as
            // the default.
            testMode = ConvertHelper.Parse(webConfiguration.AppSettings.Settings["XmlToDatabaseTestMode"]?.Value, false);
            // Tracing switches the threshold between Debug and None; the success and SQL lines
            // below are written at Debug level.
            currentLogLevel = ConvertHelper.Parse(webConfiguration.AppSettings.Settings["XmlToDatabaseEnableTrace"]?.Value, false) ? LogLevel.Debug : LogLevel.None;
            DateTime now = DateTime.UtcNow;
            // The numeric fields are zero-padded, so month 3 and day 9 give "-03-09.log".
            logFilePath = appPath + LogPath + string.Format("\\{0:D4}-{1:D2}-{2:D2}.log", now.Year, now.Month, now.Day);

            // Keyed by insertion index, so GlobalCommit and GlobalRollBack reach every connection
            // opened so far, in the order the databases were read.
            KeyedList serviceManagers = new KeyedList();
            ArrayList xPathInfoList = new ArrayList();
            ArrayList dateFormatXpathsList = new ArrayList();
            ArrayList numericFormatXpathsList = new ArrayList();
            XmlDocument transactionsDoc = new XmlDocument();
            XmlDocument xmlDoc = new XmlDocument();
            // hardcodedCommands and hardcodedParameters are parallel lists: entry i of one holds
            // the SQL and entry i of the other holds its parameter table.
            ArrayList hardcodedCommands = new ArrayList();
            ArrayList hardcodedParameters = new ArrayList();
            // Maps a resolved XPath to its node list for one loop command, so each XPath is
            // selected once and the expansion loop can look it up again by its text.
            Hashtable xmlFilteredXpathListCache = new Hashtable();

            #region Check params XML, TRANSACTIONS_TEXT, Date and Numeric format and locale

            // The XML file reference is required and its path must not be empty.
            if (!contextDalviVio.Contains("XML") ||
                ((ContextFileReference)contextDalviVio["XML"].Value).Path == string.Empty)
            {
                contextDalviVio.Dispose();
                WriteLog(Resource.ErrorParameterXmlMissing, LogLevel.Error);
                throw new ArgumentException(Resource.ErrorParameterXmlMissing);
            }

            // The transaction name is required; it picks the transaction element and, without
            // other sources, the definition file name.
            if (contextDalviVio.Contains("TRANSACTION") && contextDalviVio["TRANSACTION"].HasValue)
            {
                transaction = Convert.ToString(contextDalviVio["TRANSACTION"].Value);
            }
            else
            {
                contextDalviVio.Dispose();
                WriteLog(Resource.ErrorParameterTransactionMissing, LogLevel.Error);
                throw new ArgumentException(Resource.ErrorParameterTransactionMissing);
            }

            if (contextDalviVio.Contains("XML_FIELDS_DATE"))
            {
                xmlFields_Date = Convert.ToString(contextDalviVio["XML_FIELDS_DATE"].Value);
            }

            if (contextDalviVio.Contains("XML_FIELDS_NUMERIC"))
            {
                xmlFields_Numeric = Convert.ToString(contextDalviVio["XML_FIELDS_NUMERIC"].Value);
            }

            // A supplied locale must be supported; the resulting culture is used to parse dates
            // and numbers, and when it stays null the format helpers use their own fallback.
            if (contextDalviVio.Contains("XML_LOCALE"))
            {
                string cultureCode = Convert.ToString(contextDalviVio["XML_LOCALE"].Value);
                if (!CulturesHelper.IsCultureSupported(cultureCode))
                {
                    contextDalviVio.Dispose();
                    WriteLog(Resource.ErrorXmlBadCultureCode, LogLevel.Error);
                    throw new Exception(Resource.ErrorXmlBadCultureCode);
                }

                xmlFieldFormatCultureFormatProvider = new CultureInfo(cultureCode);
            }

            if (contextDalviVio.Contains("TRANSACTIONS_TEXT"))
            {
                transactionsText = Convert.ToString(contextDalviVio["TRANSACTIONS_TEXT"].Value);
            }

            // Inline definition text wins; the file parameter is read only when the text is null
            // or empty.
            if (string.IsNullOrEmpty(transactionsText))
            {
                if (contextDalviVio.Contains("TRANSACTIONS_FILE"))
                {
                    transactionsFile = ((ContextFileReference)contextDalviVio["TRANSACTIONS_FILE"].Value).Path;
                }
            }
            
            // A path rooted at "/" is a virtual path of the web application only when it is not already a
            // file (on Linux every full path starts with "/"); outside the web application (engine
            // service) there is no HttpContext to map it.
            xmlFilePath = ((ContextFileReference)contextDalviVio["XML"].Value).Path.StartsWith("/") && HttpContext.Current != null && !File.Exists(((ContextFileReference)contextDalviVio["XML"].Value).Path) ? HttpContext.Current.Server.MapPath(((ContextFileReference)contextDalviVio["XML"].Value).Path) : ((ContextFileReference)contextDalviVio["XML"].Value).Path;

            // The file reference can still yield an empty path, and that is reported as a missing
            // file.
            if (string.IsNullOrEmpty(xmlFilePath))
            {
                contextDalviVio.Dispose();
                WriteLog(string.Format(Resource.ErrorXmlLoadFileNotFound, xmlFilePath), LogLevel.Error);
                throw new Exception(string.Format(Resource.ErrorXmlLoadFileNotFound, xmlFilePath));
            }

            FileInfo xmlDocFile = new FileInfo(xmlFilePath);
            if (!xmlDocFile.Exists)
            {
                contextDalviVio.Dispose();
                WriteLog(string.Format(Resource.ErrorXmlLoadFileNotFound, xmlFilePath), LogLevel.Error);
                throw new Exception(string.Format(Resource.ErrorXmlLoadFileNotFound, xmlFilePath));
            }

            try
            {
                // Parse errors carry the marker "(1)" so they can be told apart from errors in the
                // transaction definition, which carry "(2)".
                xmlDoc.Load(xmlFilePath);
            }
            catch (Exception ex)
            {
                contextDalviVio.Dispose();
                WriteLog(Resource.ErrorXmlParsing + "(1)" + ex.Message, LogLevel.Error);
                throw new Exception(Resource.ErrorXmlParsing + "(1)" + ex.Message);

            }

            // The listed XPaths are resolved once to node objects; values are later matched by
            // node, not by XPath text, so any placeholder that reaches one of these nodes is
            // formatted.
            if (xmlFields_Date != null)
            {
                dateFormatXpathsList = ConstructAllXPathsFromList(xmlDoc, xmlFields_Date);
            }

            if (xmlFields_Numeric != null)
            {
                numericFormatXpathsList = ConstructAllXPathsFromList(xmlDoc, xmlFields_Numeric);
            }

            #endregion

            // From here on any failure, including one raised by a nested throw, lands in the catch
            // below, which rolls back every connection already opened.
            try
            {
                #region Import transaction

                // Without inline text or a file parameter, the file named after the transaction is
                // tried first, then the shared default file; for transaction "Orders" the first
                // try is the Orders.xml file in the transaction folder.
                if (string.IsNullOrEmpty(transactionsText) && string.IsNullOrEmpty(transactionsFile))
                {
                    transactionsFile = transactionFolderPath + "\\" + transaction + ".xml";

                    if (!File.Exists(transactionsFile))
                    {
                        transactionsFile = transactionFilePath;

                        if (!File.Exists(transactionsFile))
                        {
                            WriteLog(Resource.ErrorXmlTransactionFileNotFound, LogLevel.Error);
                            throw new Exception(Resource.ErrorXmlTransactionFileNotFound);
                        }
                    }
                }

                try
                {
                    if (string.IsNullOrEmpty(transactionsText))
                    {
                        transactionsDoc.Load(transactionsFile);
                    }
                    else
                    {
                        transactionsDoc.LoadXml(transactionsText);
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(Resource.ErrorXmlParsing + "(2)" + ex.Message, LogLevel.Error);
                    throw new Exception(Resource.ErrorXmlParsing + "(2)" + ex.Message);

                }
                // Only database elements under the transaction whose name attribute equals the
                // transaction name are used; finding none is an error.
                XmlNodeList databaseNodeList = transactionsDoc.SelectNodes("/transactions/transaction[@name=\"" + transaction + "\"]/databases/database");
                if (databaseNodeList == null || databaseNodeList.Count == 0)
                {
                    WriteLog(string.Format(Resource.ErrorXmlTransactionNotFound, transaction), LogLevel.Error);
                    throw new Exception(string.Format(Resource.ErrorXmlTransactionNotFound, transaction));
                }

                if (databaseNodeList != null)
                    foreach (XmlNode databaseNode in databaseNodeList)
                    {
                        // A database element with no child nodes is skipped entirely and gets no
                        // connection.
                        if (databaseNode.HasChildNodes)
                        {
                            // Reset for each database, since a provider is only taken from
                            // configuration when the connection string comes from a named entry.
                            provider = null;

                            //Retrieve connection string based on attribute connectionstring or connectionstringname
                            string connectionString;
                            try
                            {
                                // A missing connectionstring attribute makes the indexer return
                                // null, and the resulting exception sends control to the named
                                // connection string below.
                                connectionString = databaseNode.Attributes["connectionstring"].InnerText.Trim();
                            }
                            catch
                            {
                                try
                                {
                                    string connectionStringName = databaseNode.Attributes["connectionstringname"].InnerText.Trim();
                                    // A name not found in configuration, or an empty connection
                                    // string, ends in the same "connection string required" error
                                    // through the outer catch.
                                    connectionString = webConfiguration.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString;
                                    if (string.IsNullOrEmpty(connectionString))
                                    {
                                        WriteLog(Resource.ErrorXmlConnectionstringRequired, LogLevel.Error);
                                        throw new Exception(Resource.ErrorXmlConnectionstringRequired);

                                    }

                                    // The provider of the named entry is used when present; if it
                                    // is empty, the provider attribute below is required instead.
                                    provider = webConfiguration.ConnectionStrings.ConnectionStrings[connectionStringName].ProviderName;
                                }
                                catch
                                {
                                    WriteLog(Resource.ErrorXmlConnectionstringRequired, LogLevel.Error);
                                    throw new Exception(Resource.ErrorXmlConnectionstringRequired);
                                }

                            }

                            //Retrieve provider if it was not found with the connectionStringName
                            if (string.IsNullOrEmpty(provider))
                            {
                                try
                                {
                                    provider = databaseNode.Attributes["provider"].InnerText.Trim();
                                }
                                catch
                                {
                                    WriteLog(Resource.ErrorXmlProviderRequired, LogLevel.Error);
                                    throw new Exception(Resource.ErrorXmlProviderRequired);
                                }
                            }

                            //Retrieve global transaction flag
                            bool globalTransaction = databaseNode.Attributes["transaction"] != null &&
                                                     databaseNode.Attributes["transaction"].InnerText.Trim().ToUpper().StartsWith("Y");

                            //Retrieve database name
                            string name = databaseNode.Attributes["name"] != null ? databaseNode.Attributes["name"].InnerText.Trim() : string.Empty;

                            //Creates connection and set transaction of necessary
                            ServiceManager serviceManager;
                            try
                            {
                                serviceManager = new ServiceManager(provider, connectionString);
                            }
                            catch (Exception ex)
                            {
                                WriteLog(Resource.ErrorDbConnection + ex.Message, LogLevel.Error);
                                throw new Exception(Resource.ErrorDbConnection + ex.Message);

                            }

                            // Registered before the transaction starts, so a later failure in any
                            // database still rolls this one back.
                            serviceManagers.Add(serviceManagers.Count, serviceManager);

                            if (globalTransaction)
                            {
                                serviceManager.StartTransaction();
                            }



                            // Commands run in document order, each on the connection of its own
                            // database element.
                            XmlNodeList commandNodeList = databaseNode.SelectNodes("command");
                            if (commandNodeList != null)
                                foreach (XmlNode commandNode in commandNodeList)
                                {
                                    string commandName = commandNode.Attributes["name"] != null ? commandNode.Attributes["name"].InnerText.Trim() : "";

                                    // Same rule as the database transaction flag: a value starting
                                    // with Y makes this a loop command.
                                    bool loop = commandNode.Attributes["loop"] != null &&
                                                commandNode.Attributes["loop"].InnerText.Trim().ToUpper().StartsWith("Y");

                                    // Base path put in place of the "XPATH:" prefix of filtered
                                    // placeholders, and used to count the loop iterations.
                                    string xmlFilterXpath = commandNode.Attributes["xpath"] != null ? commandNode.Attributes["xpath"].InnerText.Trim() : "";

                                    //Get query
                                    string query = commandNode.InnerText.Trim();
                                    Hashtable queryParameters = new Hashtable();

                                    // A loop command first turns the query into a template with
                                    // @@xpath@@ markers, then builds one statement and one
                                    // parameter table per iteration; a plain command is filled
                                    // once from first matches.
                                    if (loop)
                                    {
                                        // The cache and the XPath list belong to one command, so
                                        // they are emptied before each loop command.
                                        xmlFilteredXpathListCache.Clear();
                                        xPathInfoList.Clear();
                                        // The number of iterations is the largest of the filter
                                        // node count and the node count of every placeholder
                                        // XPath.
                                        int xmlFilterListCount = 0;

                                        if (!string.IsNullOrEmpty(xmlFilterXpath))
                                        {
                                            try
                                            {
                                                // A trailing slash is dropped before counting, so
                                                // "/order/line/" counts the "/order/line" nodes.
                                                string xmlFilterXpathTrimmed = xmlFilterXpath.EndsWith("/") ? xmlFilterXpath.TrimEnd('/') : xmlFilterXpath;
                                                XmlNodeList nodeList = xmlDoc.SelectNodes(xmlFilterXpathTrimmed);

                                                if (nodeList != null)
                                                {
                                                    xmlFilterListCount = nodeList.Count;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A bad filter XPath is only logged; the count stays
                                                // 0 unless a placeholder raises it.
                                                WriteLog("XmlToDatabase Error: " + ex.Message, LogLevel.Error);
                                            }
                                        }

                                        #region 1/2 Look for XPaths
                                        // Absolute placeholders are handled first: the filtered
                                        // pattern below would also match "{XPATH::...}", but by
                                        // then these have become markers or NULL in the query.
                                        const string xpathVariablePattern = @"{XPATH::([^}]*)}";
                                        foreach (Match match in Regex.Matches(query, xpathVariablePattern, RegexOptions.IgnoreCase))
                                        {
                                            string originalValue = Convert.ToString(match.Groups[0]);
                                            // "{XPATH::/order/id}" gives "/order/id".
                                            string xpath = originalValue.Replace("XPATH::", "").Replace("{", "").Replace("}", "");

                                            XmlNodeList nodeList;

                                            try
                                            {
                                                if (xmlFilteredXpathListCache.Contains(xpath))
                                                {
                                                    nodeList = (XmlNodeList)xmlFilteredXpathListCache[xpath];
                                                }
                                                else
                                                {
                                                    nodeList = xmlDoc.SelectNodes(xpath);
                                                    xmlFilteredXpathListCache.Add(xpath, nodeList);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(string.Format(Resource.ErrorXmlInvalidXPath + ex.Message, xpath), LogLevel.Error);
                                                throw new Exception(string.Format(Resource.ErrorXmlInvalidXPath + ex.Message, xpath));

                                            }

                                            // An XPath with no nodes is replaced by NULL in the
                                            // template, quotes included, and is not added to the
                                            // XPath list, so the loop never looks it up.
                                            if (nodeList.Count == 0)
                                            {
                                                query = ReplaceByNullValues(query, originalValue);
                                            }
                                            else
                                            {
                                                // The marker keeps the XPath text, so the expansion
                                                // loop can find the cached node list and replace the
                                                // marker again in each iteration.
                                                query = query.Replace(originalValue, "@@" + xpath + "@@");
                                                // True marks an absolute XPath, which takes its
                                                // first node in every iteration.
                                                xPathInfoList.Add(new XPathInfo(xpath, true));
                                            }

                                            if (nodeList.Count > xmlFilterListCount)
                                            {
                                                xmlFilterListCount = nodeList.Count;
                                            }

                                        }

                                        #endregion

                                        #region 2/2 Look for XPath:

                                        const string xpathFilteredVariablePattern = @"{XPATH:([^}]*)}";

                                        foreach (Match match in Regex.Matches(query, xpathFilteredVariablePattern, RegexOptions.IgnoreCase))
                                        {
                                            string originalValue = Convert.ToString(match.Groups[0]);
                                            // With the xpath attribute "/order/line/",
                                            // "{XPATH:price}" becomes "{/order/line/price}" and
                                            // then "/order/line/price".
                                            string xpath = originalValue.Replace("XPATH:", xmlFilterXpath).Replace("{", "").Replace("}", "");
                                            XmlNodeList nodeList;
                                            try
                                            {
                                                //To optimize we look if the XPATH has been processed before
                                                if (xmlFilteredXpathListCache.Contains(xpath))
                                                {
                                                    nodeList = (XmlNodeList)xmlFilteredXpathListCache[xpath];
                                                }
                                                else
                                                {
                                                    nodeList = xmlDoc.SelectNodes(xpath);

                                                    xmlFilteredXpathListCache.Add(xpath, nodeList);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(string.Format(Resource.ErrorXmlInvalidXPath + ex.Message, xpath), LogLevel.Error);
                                                throw new Exception(string.Format(Resource.ErrorXmlInvalidXPath + ex.Message, xpath));

                                            }

                                            if (nodeList.Count == 0)
                                            {
                                                query = ReplaceByNullValues(query, originalValue);
                                            }
                                            else
                                            {
                                                query = query.Replace(originalValue, "@@" + xpath + "@@");
                                                xPathInfoList.Add(new XPathInfo(xpath, false));
                                            }

                                            if (nodeList.Count > xmlFilterListCount)
                                            {
                                                xmlFilterListCount = nodeList.Count;
                                            }
                                        }
                                        #endregion

                                        // Context parameters do not change between iterations, so
                                        // they are replaced once in the template.
                                        query = ReplaceByParams(query, contextDalviVio);
                                        string originalQuery = query;

                                        // New lists for each loop command; the non-loop branch
                                        // leaves them untouched, and they are only read when loop
                                        // is true.
                                        hardcodedCommands = new ArrayList();
                                        hardcodedParameters = new ArrayList();

                                        // Each iteration starts again from the template with its
                                        // own parameter table, so the parameter numbers restart at
                                        // 0 in each statement.
                                        for (int loopPos = 0; loopPos < xmlFilterListCount; loopPos++)
                                        {
                                            query = originalQuery;
                                            queryParameters = new Hashtable();
                                            foreach (XPathInfo xPathInfo in xPathInfoList)
                                            {
                                                xmlNodeList = (XmlNodeList)xmlFilteredXpathListCache[xPathInfo.CompleteXPath];
                                                int currentXmlNodePosition = xPathInfo.IsAbsoluteXPath ? 0 : loopPos;
                                                bool xmlNodeFound = false;

                                                // When the node list is exactly as long as the loop,
                                                // or the XPath is absolute, the node is taken by
                                                // position; otherwise a position-indexed path is
                                                // built so that a missing child in one repeated
                                                // element does not shift the values of the others.
                                                if (xmlNodeList.Count == xmlFilterListCount || xPathInfo.IsAbsoluteXPath)
                                                {
                                                    xmlNodeFound = true;
                                                    xmlNode = xmlNodeList.Item(currentXmlNodePosition);
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        // With the filter "/order/line/" and loopPos 1 this
                                                        // gives "/order/line[2]/", and "/order/line/price"
                                                        // becomes "/order/line[2]/price"; without the
                                                        // trailing slash the filter becomes
                                                        // "/order/line[2]".
                                                        string partialXPath = xmlFilterXpath.EndsWith("/") ? xmlFilterXpath.TrimEnd('/') + "[" + (currentXmlNodePosition + 1) + "]/" : xmlFilterXpath + "[" + (currentXmlNodePosition + 1) + "]";
                                                        partialXPath = xPathInfo.CompleteXPath.Replace(xmlFilterXpath, partialXPath);
                                                        XmlNode node = xmlDoc.SelectSingleNode(partialXPath);

                                                        if (node != null)
                                                        {
                                                            xmlNodeFound = true;
                                                            xmlNode = node;
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // A failed lookup is only logged; the marker then
                                                        // becomes NULL below.
                                                        WriteLog("XmlToDatabase Error: " + ex.Message, LogLevel.Error);
                                                    }
                                                }

                                                if (xmlNodeFound)
                                                {
                                                    // handle {XPATH}
                                                    string xmlValue = xmlNode.InnerText;
                                                    // A node with empty text is treated like a missing
                                                    // node and becomes NULL.
                                                    if (!string.IsNullOrEmpty(xmlValue))
                                                    {
                                                        // Date formatting is checked first, so a node listed
                                                        // as both a date and a number is formatted as a
                                                        // date.
                                                        if (dateFormatXpathsList.Contains(xmlNode))
                                                        {
                                                            xmlValue = FormatDateField(xmlValue, xmlFieldFormatCultureFormatProvider, contextDalviVio);
                                                        }
                                                        else if (numericFormatXpathsList.Contains(xmlNode))
                                                        {
                                                            xmlValue = FormatNumericField(xmlValue, xmlFieldFormatCultureFormatProvider, contextDalviVio);
                                                        }

                                                        // Formatted dates and numbers get a null parameter
                                                        // table; all other values may become parameters of
                                                        // this iteration's statement.
                                                        query = ReplaceByValue(query, "@@" + xPathInfo.CompleteXPath + "@@", xmlValue, dateFormatXpathsList.Contains(xmlNode) || numericFormatXpathsList.Contains(xmlNode) ? null : queryParameters);
                                                    }
                                                    else
                                                    {
                                                        query = ReplaceByNullValues(query, "@@" + xPathInfo.CompleteXPath + "@@");
                                                    }
                                                }
                                                else
                                                {
                                                    query = ReplaceByNullValues(query, "@@" + xPathInfo.CompleteXPath + "@@");
                                                }

                                            }
                                            // The statement and its parameter table are added at
                                            // the same index, which is how they are paired when
                                            // run.
                                            hardcodedCommands.Add(query);
                                            hardcodedParameters.Add(queryParameters);
                                        }
                                    }
                                    else
                                    {
                                        #region 1/2 Look for simple XPaths
                                        // In a plain command each placeholder takes only the first
                                        // matching node; the absolute pass runs first for the same
                                        // reason as in the loop branch.
                                        const string xpathVariablePattern = @"{XPATH::([^}]*)}";
                                        foreach (Match match in Regex.Matches(query, xpathVariablePattern, RegexOptions.IgnoreCase))
                                        {
                                            string xmlValueSqlFormatted = string.Empty;
                                            string xmlPath = Convert.ToString(match.Groups[0]);
                                            string xpath = xmlPath.Replace("XPATH::", "").Replace("{", "").Replace("}", "");
                                            XmlNodeList nodeList;
                                            try
                                            {
                                                nodeList = xmlDoc.SelectNodes(xpath);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(string.Format(Resource.ErrorXmlInvalidXPath + ex.Message, xpath), LogLevel.Error);
                                                throw new Exception(string.Format(Resource.ErrorXmlInvalidXPath + ex.Message, xpath));

                                            }

                                            // With no node the value stays empty and the
                                            // placeholder becomes NULL; a node with empty text
                                            // ends the same way.
                                            if (nodeList.Count > 0)
                                            {
                                                xmlNode = nodeList.Item(0);

                                                xmlValueSqlFormatted = xmlNode.InnerText;

                                                if (dateFormatXpathsList.Contains(xmlNode))
                                                {
                                                    xmlValueSqlFormatted = FormatDateField(xmlValueSqlFormatted, xmlFieldFormatCultureFormatProvider, contextDalviVio);
                                                }
                                                else if (numericFormatXpathsList.Contains(xmlNode))
                                                {
                                                    xmlValueSqlFormatted = FormatNumericField(xmlValueSqlFormatted, xmlFieldFormatCultureFormatProvider, contextDalviVio);
                                                }
                                            }

                                            // xmlNode is read only when a value was found, so it
                                            // is always the node selected for this placeholder.
                                            query = xmlValueSqlFormatted != string.Empty ? ReplaceByValue(query, xmlPath, xmlValueSqlFormatted, dateFormatXpathsList.Contains(xmlNode) || numericFormatXpathsList.Contains(xmlNode) ? null : queryParameters) : ReplaceByNullValues(query, xmlPath);
                                        }
                                        #endregion

                                        #region 2/2 Look for SimpleXPath:
                                        const string xpathFilteredVariablePattern = @"{XPATH:([^}]*)}";

                                        foreach (Match match in Regex.Matches(query, xpathFilteredVariablePattern, RegexOptions.IgnoreCase))
                                        {
                                            string xmlValueSqlFormatted = string.Empty;
                                            string xmlPath = Convert.ToString(match.Groups[0]);
                                            // The xpath attribute is used as a prefix exactly as
                                            // in the loop branch, but only its first match is
                                            // read.
                                            string xpath = xmlPath.Replace("XPATH:", xmlFilterXpath).Replace("{", "").Replace("}", "");
                                            XmlNodeList nodeList;
                                            try
                                            {
                                                nodeList = xmlDoc.SelectNodes(xpath);
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(string.Format(Resource.ErrorXmlInvalidXPath + ex.Message, xpath), LogLevel.Error);
                                                throw new Exception(string.Format(Resource.ErrorXmlInvalidXPath + ex.Message, xpath));

                                            }

                                            if (nodeList.Count > 0)
                                            {
                                                xmlNode = nodeList.Item(0);

                                                xmlValueSqlFormatted = xmlNode.InnerText;

                                                if (dateFormatXpathsList.Contains(xmlNode))
                                                {
                                                    xmlValueSqlFormatted = FormatDateField(xmlValueSqlFormatted, xmlFieldFormatCultureFormatProvider, contextDalviVio);
                                                }
                                                else if (numericFormatXpathsList.Contains(xmlNode))
                                                {
                                                    xmlValueSqlFormatted = FormatNumericField(xmlValueSqlFormatted, xmlFieldFormatCultureFormatProvider, contextDalviVio);
                                                }
                                            }

                                            query = xmlValueSqlFormatted != string.Empty ? ReplaceByValue(query, xmlPath, xmlValueSqlFormatted, dateFormatXpathsList.Contains(xmlNode) || numericFormatXpathsList.Contains(xmlNode) ? null : queryParameters) : ReplaceByNullValues(query, xmlPath);
                                        }
                                        #endregion

                                        // Context parameters are replaced after the XML values.
                                        query = ReplaceByParams(query, contextDalviVio);
                                    }

                                    if (loop)
                                    {
                                        try
                                        {
                                            // Statements run in iteration order; the first failure
                                            // stops the rest and goes to the catch.
                                            for (int commandPos = 0; commandPos < hardcodedCommands.Count; commandPos++)
                                            {
                                                serviceManager.ExecuteSqlQuery((string)hardcodedCommands[commandPos], (Hashtable)hardcodedParameters[commandPos]);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // The log line lists every statement built for the
                                            // command, joined as "A; B; ", not only those that
                                            // ran.
                                            query = "";
                                            foreach (string sqlQuery in hardcodedCommands)
                                            {
                                                query = query + sqlQuery + "; ";
                                            }

                                            // Log lines read
                                            // "name;transaction;command;query;ERROR:message",
                                            // leaving out the name and the command when they are
                                            // empty.
                                            WriteLog((name != "" ? name + ";" : string.Empty) + transaction + ";" + (commandName != "" ? commandName + ";" : string.Empty) + query + ";ERROR:" + ex.Message, LogLevel.Debug);
                                            // The outer catch rolls back all connections after
                                            // this.
                                            throw new Exception(Resource.ErrorSqlExecuteLoop + ex.Message);

                                        }

                                        query = "";
                                        foreach (string sqlQuery in hardcodedCommands)
                                        {
                                            query = query + sqlQuery + "; ";
                                        }

                                        WriteLog((name != "" ? name + ";" : string.Empty) + transaction + ";" + (commandName != "" ? commandName + ";" : string.Empty) + query + ";OK", LogLevel.Debug);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // The parameter table holds any @XML_VALUE_n
                                            // parameters added while the query was filled.
                                            serviceManager.ExecuteSqlQuery(query, queryParameters);
                                            WriteLog((name != "" ? name + ";" : string.Empty) + transaction + ";" + (commandName != "" ? commandName + ";" : string.Empty) + query + ";OK", LogLevel.Debug);
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog((name != "" ? name + ";" : string.Empty) + transaction + ";" + (commandName != "" ? commandName + ";" : string.Empty) + query + ";ERROR:" + ex.Message, LogLevel.Debug);
                                            throw new Exception(Resource.ErrorSqlExecute + ex.Message);

                                        }
                                    }
                                }
                        }
                    }
                #endregion
            }
            catch (Exception ex)
            {
                // Rolls back every connection opened so far, disposes the context and rethrows the
                // original exception unchanged.
                GlobalRollBack(serviceManagers);
                contextDalviVio?.Dispose();
                WriteLog(ex.Message, LogLevel.Debug);
                throw;
            }

            #region Commit or rollback depending on test mode
            // In test mode everything is rolled back even on success, so the commands ran but left
            // no change, and the context is still returned.
            if (testMode)
            {
                GlobalRollBack(serviceManagers);
            }
            else
            {
                try
                {
                    // Connections are committed one by one in the order they were opened; if any
                    // commit throws, all of them are then rolled back.
                    GlobalCommit(serviceManagers);
                }
                catch (Exception ex)
                {
                    GlobalRollBack(serviceManagers);
                    contextDalviVio?.Dispose();
                    WriteLog(Resource.ErrorDbUnableToCommit + ex.Message, LogLevel.Debug);
                    throw new Exception(Resource.ErrorDbUnableToCommit + ex.Message);

                }
            }
            #endregion

            // The serialized context is taken before disposal, logged and returned to the caller.
            contextReturn = contextDalviVio.GetXml();
            contextDalviVio.Dispose();

            WriteLog("XmlToDatabase: contextReturn: " + contextReturn, LogLevel.Debug);

            return contextReturn;
        }

        /// <summary>
        /// Commits each registered ServiceManager in key order, working on a copied list of the
        /// values.
        /// </summary>
        private static void GlobalCommit(KeyedList serviceManagers)
        {
            foreach (ServiceManager serviceManager in serviceManagers.Values.Cast<ServiceManager>().ToList())
            {
                serviceManager.Commit();
            }
        }

        /// <summary>
        /// Calls RollBack on each registered ServiceManager, including those whose database element
        /// did not ask for a transaction.
        /// </summary>
        private static void GlobalRollBack(KeyedList serviceManagers)
        {
            foreach (ServiceManager serviceManager in serviceManagers.Values.Cast<ServiceManager>().ToList())
            {
                serviceManager.RollBack();
            }
        }

        /// <summary>
        /// Turns an XML number into invariant SQL text; without a locale a comma is read as the
        /// decimal point, so "3,5" gives "3.5", while with fr-FR "3,5" is parsed by that culture
        /// and also gives "3.5".
        /// </summary>
        private string FormatNumericField(string value, IFormatProvider xmlFieldFormatCultureFormatProvider, ContextParameters contextDalviVio)
        {
            try
            {
                // Without a locale a value with both separators, such as "1,234.5", becomes
                // "1.234.5" and fails to parse.
                return xmlFieldFormatCultureFormatProvider == null ? double.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) : double.Parse(value, xmlFieldFormatCultureFormatProvider).ToString(CultureInfo.InvariantCulture);
            }
            catch
            {
                // On failure the context is disposed here, and the error then reaches the caller's
                // catch.
                contextDalviVio?.Dispose();
                WriteLog(string.Format(Resource.ErrorXmlNumericFieldWrongValue, value), LogLevel.Debug);
                throw new Exception(string.Format(Resource.ErrorXmlNumericFieldWrongValue, value));
            }
        }

        /// <summary>
        /// Parses an XML date with the locale, or with the current culture when the locale is null,
        /// and writes it as "yyyy-MM-dd HH:mm:ss" for the SQL text.
        /// </summary>
        private string FormatDateField(string value, IFormatProvider xmlFieldFormatCultureFormatProvider, ContextParameters contextDalviVio)
        {
            DateTime xmlDateOrTime;
            try
            {
                // NoCurrentDateDefault makes a time-only value such as "14:30" take the date
                // 0001-01-01, so it gives "0001-01-01 14:30:00" instead of today's date.
                xmlDateOrTime = DateTime.Parse(value, xmlFieldFormatCultureFormatProvider, DateTimeStyles.NoCurrentDateDefault);
            }
            catch
            {
                contextDalviVio?.Dispose();
                WriteLog(string.Format(Resource.ErrorXmlDateFieldWrongValue, value), LogLevel.Debug);
                throw new Exception(string.Format(Resource.ErrorXmlDateFieldWrongValue, value));
            }
            return xmlDateOrTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// Replaces a placeholder with NULL together with its quotes; the order matters, since
        /// replacing the bare text first would leave N'NULL' or 'NULL'. "VALUES (N'@@/a@@',
        /// '@@/b@@')" becomes "VALUES (NULL, NULL)".
        /// </summary>
        private static string ReplaceByNullValues(string query, string stringToMatch)
        {
            query = query.Replace("N'" + stringToMatch + "'", "NULL");
            query = query.Replace("'" + stringToMatch + "'", "NULL");
            query = query.Replace(stringToMatch, "NULL");
            return query;
        }

        /// <summary>
        /// Puts the XML value in place of each occurrence of stringToMatch: inside a quoted literal of the command
        /// with its quotes doubled, elsewhere as a parameter of the command, so that it is always read as a value.
        /// Without parameters (a date or number already formatted for SQL), the value goes in as it is.
        /// </summary>
        private static string ReplaceByValue(string query, string stringToMatch, string value, Hashtable parameters)
        {
            // Ordinal search, so the marker text is matched exactly, with no culture rules.
            int position = query.IndexOf(stringToMatch, StringComparison.Ordinal);
            while (position >= 0)
            {
                string replacement = value.Replace("'", "''");
                // An even count of quotes before the match means it lies outside any literal: in
                // "WHERE a = '@@x@@'" one quote comes before it, so the value goes in as text with
                // doubled quotes, while in "WHERE a = @@x@@" it becomes a parameter.
                if (parameters != null && query.Substring(0, position).Count(c => c == '\'') % 2 == 0)
                {
                    // Names are numbered by the table size, so within one table they run
                    // @XML_VALUE_0, @XML_VALUE_1 and so on without repeating.
                    replacement = "@XML_VALUE_" + parameters.Count;
                    parameters.Add(replacement, value);
                }

                query = query.Substring(0, position) + replacement + query.Substring(position + stringToMatch.Length);
                // The search resumes after the inserted text, so a value that itself contains the
                // marker is not replaced again.
                position = query.IndexOf(stringToMatch, position + replacement.Length, StringComparison.Ordinal);
            }

            return query;
        }

        /// <summary>
        /// Splits a comma-separated list of XPaths and returns every node they select; each comma
        /// starts a new XPath, and an invalid XPath is skipped without error.
        /// </summary>
        private static ArrayList ConstructAllXPathsFromList(XmlDocument dataDoc, string listOfXPaths)
        {
            ArrayList xpathsList = new ArrayList();
            string[] xpaths = listOfXPaths.Split(',');
            foreach (string xpath in xpaths)
            {
                XmlNodeList xmlNodes;
                try
                {
                    // Each entry is trimmed, so "/a/date, /b/date" selects from both paths.
                    xmlNodes = dataDoc.SelectNodes(xpath.Trim());
                }
                catch
                {
                    xmlNodes = null;
                }

                if (xmlNodes != null)
                {
                    foreach (XmlNode xmlNode in xmlNodes)
                    {
                        xpathsList.Add(xmlNode);
                    }
                }
            }

            return xpathsList;
        }

        /// <summary>
        /// Replaces each {PARAM:name} with the context parameter of that name, written as SQL text
        /// according to its type; a name missing from the context stops the whole run.
        /// </summary>
        private string ReplaceByParams(string query, ContextParameters contextDalviVio)
        {
            const string dalviVioParameterVariablePattern = @"{PARAM:([^}]*)}";
            foreach (Match match in Regex.Matches(query, dalviVioParameterVariablePattern, RegexOptions.IgnoreCase))
            {
                // The captured name is trimmed, so "{PARAM: AMOUNT }" looks up "AMOUNT".
                string paramName = Convert.ToString(match.Groups[1]).Trim();
                string wfgenParameter = Convert.ToString(match.Groups[0]);
                if (contextDalviVio.Contains(paramName))
                {
                    if (contextDalviVio[paramName].Type == typeof(string))
                    {
                        // String values have their quotes doubled and are placed as they are, so
                        // the command text is expected to supply the quotes around them.
                        query = query.Replace(wfgenParameter, Convert.ToString(contextDalviVio[paramName].Value).Replace("'", "''"));
                    }
                    else if (contextDalviVio[paramName].Type == typeof(double))
                    {
                        // Doubles are written with the invariant culture, so 3.5 becomes "3.5"
                        // whatever the server culture.
                        query = query.Replace(wfgenParameter, Convert.ToString(contextDalviVio[paramName].Value, CultureInfo.InvariantCulture));
                    }
                    else if (contextDalviVio[paramName].Type == typeof(DateTime))
                    {
                        query = query.Replace(wfgenParameter, ((DateTime)contextDalviVio[paramName].Value).ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                    else
                    {
                        // Any other type becomes NULL, quotes included, in the same order as
                        // ReplaceByNullValues.
                        query = query.Replace("N'" + wfgenParameter + "'", "NULL");
                        query = query.Replace("'" + wfgenParameter + "'", "NULL");
                        query = query.Replace(wfgenParameter, "NULL");
                    }
                }
                else
                {
                    WriteLog(string.Format(Resource.ErrorSqlParameterNotFound, paramName), LogLevel.Error);
                    throw new Exception(string.Format(Resource.ErrorSqlParameterNotFound, paramName));

                }
            }

            return query;
        }

        private void WriteLog(string message, LogLevel messageLogLevel)
        {
            // Line breaks are removed so each entry stays on one line; both the current threshold
            // and the message level are passed on, and the log file helper decides whether the
            // entry is written.
            LogFile.WriteLogEntry(logFilePath, Regex.Replace(message, @"\n|\r", ""), currentLogLevel, messageLogLevel);
        }
    }

    /// <summary>
    /// Pairs the XPath stored in a loop marker, which is also its cache key, with whether it is
    /// absolute and takes its first node in every iteration, or filtered and indexed by the loop
    /// position.
    /// </summary>
    public class XPathInfo
    {
        public XPathInfo(string xPath, bool isAbsoluteXPath)
        {
            CompleteXPath = xPath;
            IsAbsoluteXPath = isAbsoluteXPath;
        }

        public string CompleteXPath { get; }

        public bool IsAbsoluteXPath { get; }
    }
}
