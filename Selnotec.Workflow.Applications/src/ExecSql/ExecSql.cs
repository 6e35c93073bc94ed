/*
 * Runs one or more SQL commands described by a workflow context XML string and returns the updated
 * context XML. Execute parses the context, checks that a query and a connection are given, and
 * sets up a shared connection, timeout and transaction when an unprefixed CONNECTION_NAME is
 * present. It then runs either the single unprefixed QUERY or the numbered CMD1_, CMD2_, …
 * commands through LaunchQuery. LaunchQuery builds the SQL parameters from the context, picks a
 * ServiceManager and dispatches on TYPE to the Sql* helpers, which write their results back into
 * the context. CurrentParameterNamePrefix and CurrentQuery are shared state that must be set
 * before LaunchQuery, because parameter lookups, result names and log lines are all built from
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using DalviVio.My.Data;
using Selnotec.My.Convertion;
using Selnotec.My.IO;
using Selnotec.My.Logs;
using Newtonsoft.Json;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data.Common;

namespace Selnotec.Workflow.Applications.ExecSql
{
    /// <summary>
    ///  Executes a SQL query : INSERT / UPDATE / DELETE / SELECT / SCALAR / PROCEDURE
    /// </summary>
    public class ExecSql
    {
        /// <summary>
        /// Format for a command prefix, e.g. string.Format(CmdParam, 2) gives "CMD2_"; Execute also
        /// formats it with "x" to build the generic name used in error messages.
        /// </summary>
        private const string CmdParam = "CMD{0}_";
        private const string ConnectionNameParam = "CONNECTION_NAME";
        private const string QueryParam = "QUERY";
        private const string TypeParam = "TYPE";
        private const string QueryParamParam = "QUERY_PARAM";
        private const string ResultRowParam = "RESULT_ROW";
        /// <summary>
        /// Numbered row prefix, e.g. string.Format(ResultRowXParam, 3) gives "RESULT_ROW3", to
        /// which SqlSelect appends "_" and a column name.
        /// </summary>
        private const string ResultRowXParam = "RESULT_ROW{0}";
        private const string ResultJsonParam = "RESULT_JSON";
        private const string ResultJsonFileParam = "RESULT_JSON_FILE";
        private const string ResultXmlParam = "RESULT_XML";
        private const string ResultXmlFileParam = "RESULT_XML_FILE";
        private const string ResultCsvSeparatorParam = "RESULT_CSV_SEPARATOR";
        private const string ResultCsvParam = "RESULT_CSV";
        private const string ResultCsvFileParam = "RESULT_CSV_FILE";
        private const string ScalarResultParam = "RESULT";
        private const string TransactionParam = "TRANSACTION";
        private const string FormDataParam = "FORM_DATA";
        private const string GridViewParam = "FORM_DATA_GRIDVIEW";
        private const string CommitParam = "RESULT_COMMIT";
        private const string OnErrorParam = "ON_ERROR";
        private const string ErrorMessageParam = "ERROR_MESSAGE";
        private const string TimeOutParam = "TIMEOUT";
        /// <summary>
        /// The enum's zero value, passed as the fallback when the ExecSqlLogLevel app setting is
        /// read in Execute.
        /// </summary>
        private const LogsHelper.LogLevel DefaultLogLevel = default(LogsHelper.LogLevel);
        /// <summary>
        /// Appended to the application data path to form the root under which result and form-data
        /// files are written.
        /// </summary>
        private const string FilePath = "\\Files\\ExecSql";
        private const string LogPath = "\\LogFiles\\ExecSql";
        private const string LogAppSettingsName = "ExecSqlLogLevel";
        /// <summary>
        /// Passed as the default to GetParameterValue when a TIMEOUT value is read; the unit is
        /// seconds, as ServiceManager.SetCommandTimeOut documents.
        /// </summary>
        private const int TimeOutDefaultValue = 30;
        /// <summary>
        /// Parsed once per Execute call and shared by every method, which read parameters from it
        /// and write results to it.
        /// </summary>
        private DalviVio.My.Data.ContextParameters contextDalviVio;
        private Configuration config;
        private string applicationDataPath;
        private string tempFolderPath;
        /// <summary>
        /// These three flags are set only in Execute, and only while a global CONNECTION_NAME is
        /// being handled; LaunchQuery reads them to choose between shared and per-command settings.
        /// </summary>
        private bool isConnectionGlobal;
        private bool isTransactionGlobal;
        private bool isTimeoutGlobal;
        /// <summary>
        /// Reused for every command when the connection is global, so a global transaction covers
        /// all the commands run on it.
        /// </summary>
        private ServiceManager globalServiceManager;

        //Infos logs
        private LogsHelper.LogLevel CurrentLogLevel { get; set; }
        /// <summary>
        /// Path of the file in which log should be written
        /// </summary>
        private string LogFilePath { get; set; }
        /// <summary>
        /// Caller process number. 0 if not provided by the WFGEN context
        /// </summary>
        private int RequestNumber { get; set; }
        /// <summary>
        /// Caller activity number. 0 if not provided by the WFGEN context
        /// </summary>
        private int ActionNumber { get; set; }
        /// <summary>
        /// WFGEN context parameters prefix for the query currently read : '' for not sub query(CMDx_)
        /// </summary>
        private string CurrentParameterNamePrefix { get; set; }
        /// <summary>
        /// Current SQL query being processed (for logs only)
        /// </summary>
        private string CurrentQuery { get; set; }

        /// <summary>
        /// Executes the query and updates the WFGEN context
        /// </summary>
        /// <param name="WFGEN_CONTEXT">The WFGEN context</param>
        /// <returns>The WFGEN context</returns>
        public string Execute(string WFGEN_CONTEXT)
        {
            //Parse the WFGEN context
            contextDalviVio = new DalviVio.My.Data.ContextParameters(WFGEN_CONTEXT);

            //Init the configuration
            Helper.InitConfiguration(ref contextDalviVio, out config, out applicationDataPath);
            //Temps folder path
            tempFolderPath = applicationDataPath + FilePath;

            //Log
            CurrentLogLevel = (LogsHelper.LogLevel)ConvertHelper.Parse(config.AppSettings.Settings[LogAppSettingsName]?.Value, (int)DefaultLogLevel);
            // One log file per UTC day, named year-month-day.log with four-, two- and two-digit
            // zero-padded fields.
            var utc = DateTime.UtcNow;
            LogFilePath = $@"{applicationDataPath}{LogPath}\{utc.Year:D4}-{utc.Month:D2}-{utc.Day:D2}.log";

            // These ids are stored once here and written into every log line by WriteLog.
            RequestNumber = contextDalviVio.ProcessInstanceId;
            ActionNumber = contextDalviVio.ActivityInstanceId;

            //Check requirements
            #region requirements
            if (!contextDalviVio.Contains(QueryParam) && !contextDalviVio.Contains($"{string.Format(CmdParam, 1)}{QueryParam}"))
            {
                // A batch must either have an unprefixed QUERY or start at CMD1_QUERY; a batch
                // whose first command is CMD2_ fails here.
                WriteLog(string.Format(Resource.MissingParameter, QueryParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.MissingParameter, QueryParam));
            }
            //Check connection
            if (!contextDalviVio.Contains(ConnectionNameParam) && !contextDalviVio.Contains($"{string.Format(CmdParam, 1)}{ConnectionNameParam}"))
            {
                // Only the first command is checked here; a later CMDn_ without its own connection
                // and without a global one is rejected inside the loop instead.
                WriteLog(string.Format(Resource.MissingParameter, ConnectionNameParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.MissingParameter, ConnectionNameParam));
            }
            #endregion requirements

            #region Global parameters
            //Is connection global ?
            if (contextDalviVio.Contains(ConnectionNameParam))
            {
                // Duplicate check: after the global name itself is set aside, the filter selects
                // the remaining parameters that match CONNECTION_NAME, such as
                // CMD1_CONNECTION_NAME. Any match means a command overrides the global value, and
                // that is refused.
                contextDalviVio.Remove(ConnectionNameParam);
                contextDalviVio.ApplyFilter(ConnectionNameParam);
                if (contextDalviVio.Count > 0)
                {
                    WriteLog(string.Format(Resource.DuplicatedParameters, ConnectionNameParam, $"{string.Format(CmdParam, "x")}{ConnectionNameParam}"), LogsHelper.LogLevel.Error);
                    throw new Exception(string.Format(Resource.DuplicatedParameters, ConnectionNameParam, $"{string.Format(CmdParam, "x")}{ConnectionNameParam}"));
                }
                contextDalviVio.RemoveFilter();
                // Remise en place du paramètre CONNECTION_NAME
                isConnectionGlobal = true;
                string globalConnectionName = contextDalviVio.GetParameterValue(ConnectionNameParam, "");
                // The configuration indexer returns null for an unknown name, so a misspelled
                // connection name fails here with a NullReferenceException.
                var connectionString = config.ConnectionStrings.ConnectionStrings[globalConnectionName].ConnectionString;
                var providerName = config.ConnectionStrings.ConnectionStrings[globalConnectionName].ProviderName;
                // The ServiceManager constructor opens and closes a connection, so an unreachable
                // database fails here before any query runs.
                globalServiceManager = new ServiceManager(providerName, connectionString);

                //Timeout
                if (contextDalviVio.Contains(TimeOutParam))
                {
                    // TIMEOUT and TRANSACTION are treated as global only when a global connection
                    // exists. Without one, an unprefixed TIMEOUT or TRANSACTION is read by
                    // LaunchQuery for the unprefixed query alone.
                    contextDalviVio.Remove(TimeOutParam);
                    contextDalviVio.ApplyFilter(TimeOutParam);
                    if (contextDalviVio.Count > 0)
                    {
                        WriteLog(string.Format(Resource.DuplicatedParameters, TimeOutParam, $"{string.Format(CmdParam, "x")}{TimeOutParam}"), LogsHelper.LogLevel.Error);
                        throw new Exception(string.Format(Resource.DuplicatedParameters, TimeOutParam, $"{string.Format(CmdParam, "x")}{TimeOutParam}"));
                    }
                    contextDalviVio.RemoveFilter();

                    // Once this is set, isTimeoutGlobal makes LaunchQuery ignore any per-command
                    // TIMEOUT.
                    globalServiceManager.SetCommandTimeOut(contextDalviVio.GetParameterValue(TimeOutParam, TimeOutDefaultValue));
                    isTimeoutGlobal = true;
                }

                //Is transaction global ?
                if (contextDalviVio.Contains(TransactionParam))
                {
                    contextDalviVio.Remove(TransactionParam);
                    contextDalviVio.ApplyFilter(TransactionParam);
                    if (contextDalviVio.Count > 0)
                    {
                        WriteLog(string.Format(Resource.DuplicatedParameters, TransactionParam, $"{string.Format(CmdParam, "x")}{TransactionParam}"), LogsHelper.LogLevel.Error);
                        throw new Exception(string.Format(Resource.DuplicatedParameters, TransactionParam, $"{string.Format(CmdParam, "x")}{TransactionParam}"));
                    }
                    contextDalviVio.RemoveFilter();
                    // Only the exact value "Y" enables the global transaction; "y" or "YES" leave
                    // it off.
                    isTransactionGlobal = contextDalviVio.GetParameterValue(TransactionParam, "N") == "Y";
                }
            }
            #endregion Global parameters

            #region Queries
            // Runs once for an unprefixed QUERY, or once per numbered command plus one final pass
            // that finds no further command.
            bool loop = true;
            int num = 0;
            while (loop)
            {
                // Reset on every pass so the unprefixed branch and the catch block read unprefixed
                // names, unless the numbered branch sets a CMDn_ prefix first.
                CurrentParameterNamePrefix = "";
                try
                {
                    if (isTransactionGlobal)
                    {
                        globalServiceManager.StartTransaction();
                        WriteLog("Start global transaction", LogsHelper.LogLevel.Information);
                    }

                    // An unprefixed QUERY takes precedence: when it exists, no CMDn_ command is
                    // run.
                    if (contextDalviVio.Contains(QueryParam))
                    {
                        // Cleared before LaunchQuery, so a failure caught with ON_ERROR=CATCH
                        // still ends the loop.
                        loop = false; // Fin de boucle
                        CurrentQuery = contextDalviVio.GetParameterValue(QueryParam, "");
                        LaunchQuery(
                            contextDalviVio.GetParameterValue(ConnectionNameParam, ""),
                            contextDalviVio.GetParameterValue(TypeParam, "SELECT"),
                            CurrentQuery
                            );
                        // RESULT_COMMIT is written to the context before the commit is issued.
                        if (isTransactionGlobal)
                        {
                            contextDalviVio.SetParameterValue(CommitParam, "Y");
                            contextDalviVio.Update();
                            globalServiceManager.Commit();
                            WriteLog("Global transaction commit", LogsHelper.LogLevel.Information);
                        }
                    }
                    else
                    {
                        // Commands are numbered from 1, and the loop stops at the first gap: with
                        // CMD1_, CMD2_ and CMD4_, CMD4_ never runs.
                        num++;
                        CurrentParameterNamePrefix = string.Format(CmdParam, num);
                        if (contextDalviVio.Contains($"{CurrentParameterNamePrefix}{QueryParam}"))
                        {
                            string currentConnectionName = "";
                            if (isConnectionGlobal)
                            {
                                // The global name wins; a CMDn_CONNECTION_NAME alongside it has
                                // already been refused by the duplicate check in Execute.
                                currentConnectionName = contextDalviVio.GetParameterValue(ConnectionNameParam, "");
                            }
                            else if (contextDalviVio.Contains($"{CurrentParameterNamePrefix}{ConnectionNameParam}"))
                            {
                                currentConnectionName = contextDalviVio.GetParameterValue($"CMD{num}_{ConnectionNameParam}", "");
                            }
                            else
                            {
                                // Thrown inside the try block, so this command's ON_ERROR=CATCH
                                // still applies to it.
                                throw new ArgumentException($"{CurrentParameterNamePrefix}CONNECTION_NAME parameter is missing");
                            }
                            CurrentQuery = contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}{QueryParam}", "");
                            LaunchQuery(
                                currentConnectionName,
                                contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}{TypeParam}", "SELECT"),
                                CurrentQuery,
                                num
                                );
                        }
                        else
                        {
                            // No CMDn_QUERY was found for this number, which ends the batch and
                            // commits the global transaction.
                            loop = false;
                            if (isTransactionGlobal)
                            {
                                contextDalviVio.SetParameterValue(CommitParam, "Y");
                                contextDalviVio.Update();
                                globalServiceManager.Commit();
                                WriteLog("Global transaction commit", LogsHelper.LogLevel.Information);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The error mode is read with the current prefix, e.g. CMD2_ON_ERROR, and only
                    // the exact value "CATCH" suppresses the error. ERROR_MESSAGE is set in both
                    // cases.
                    var ignoreError = contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}{OnErrorParam}", "THROW") == "CATCH";
                    contextDalviVio.SetParameterValue($"{CurrentParameterNamePrefix}{ErrorMessageParam}", e.Message);
                    // On rethrow, the error is logged and any global transaction is rolled back
                    // with RESULT_COMMIT set to N before the exception leaves Execute.
                    if (!ignoreError)
                    {
                        WriteLog(e.Message, LogsHelper.LogLevel.Error, CurrentQuery);
                        WriteLog(e.StackTrace, LogsHelper.LogLevel.Debug, CurrentQuery);
                        if (isTransactionGlobal)
                        {
                            contextDalviVio.SetParameterValue(CommitParam, "N");
                            contextDalviVio.Update();
                            globalServiceManager.RollBack();
                            WriteLog("Global transaction rollback", LogsHelper.LogLevel.Information);
                        }
                        throw;
                    }
                    // Caught errors are only logged; the loop then moves on to the next command
                    // number.
                    WriteLog(e.Message, LogsHelper.LogLevel.Error, CurrentQuery);
                }
            }
            #endregion Queries

            // The serialized context, including all result and error parameters, is read out
            // before the context is disposed.
            string xml = contextDalviVio.GetXml();
            contextDalviVio.Dispose();
            return xml;
        }

        /// <summary>
        /// cmdNumber is 0 for the unprefixed query and n for CMDn_. Steps, in order: pick the
        /// connection, apply the timeout, collect parameters, then run the command, optionally
        /// inside its own transaction.
        /// </summary>
        private void LaunchQuery(string connectionName, string queryType, string query, int cmdNumber = 0)
        {
            ServiceManager currentManager;
            if (!isConnectionGlobal)
            {
                // Without a global connection, each command builds its own ServiceManager, which
                // tests connectivity again through its constructor.
                var connectionString = config.ConnectionStrings.ConnectionStrings[connectionName].ConnectionString;
                currentManager = new ServiceManager(config.ConnectionStrings.ConnectionStrings[connectionName].ProviderName, connectionString);
            }
            else
            {
                currentManager = globalServiceManager;
            }

            // The per-command timeout applies only when no global timeout exists. With an empty
            // prefix this reads the unprefixed TIMEOUT for the unprefixed query.
            if (!(isTimeoutGlobal) && contextDalviVio.Contains($"{CurrentParameterNamePrefix}{TimeOutParam}"))
            {
                currentManager.SetCommandTimeOut(contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}{TimeOutParam}", TimeOutDefaultValue));
            }

            //Paramètres
            List<Tuple<string, Type>> atParamList = new List<Tuple<string, Type>>();
            List<Tuple<string, Type>> queryParamList = new List<Tuple<string, Type>>();
            // Collects "@" parameters with the prefix stripped, e.g. "CMD2_@id" becomes "id".
            contextDalviVio.ApplyFilter($"{CurrentParameterNamePrefix}@");
            foreach (ContextParameter x in contextDalviVio)
            {
                atParamList.Add(new Tuple<string, Type>(x.Name.Replace($"{CurrentParameterNamePrefix}@", ""), x.Type));
            }
            contextDalviVio.RemoveFilter();
            // The second form, "CMD2_QUERY_PARAM_id", also becomes "id"; both forms are later
            // bound as "@id".
            contextDalviVio.ApplyFilter($"{CurrentParameterNamePrefix}{QueryParamParam}_");
            foreach (ContextParameter x in contextDalviVio)
            {
                queryParamList.Add(new Tuple<string, Type>(x.Name.Replace($"{CurrentParameterNamePrefix}{QueryParamParam}_", ""), x.Type));
            }
            contextDalviVio.RemoveFilter();

            //On vérifie que les paramètres @ n'ont pas de doublon dans QUERY_PARAM_
            if (atParamList.Count > 0 && queryParamList.Count > 0)
            {
                // Tuples compare by both name and type, so a name given in both forms with
                // different types passes this check, and Hashtable.Add then throws on the
                // duplicate key "@name".
                foreach (var p in atParamList.Where(atParam => queryParamList.Contains(atParam)))
                {
                    WriteLog(string.Format(Resource.DuplicatedParameters, $"{CurrentParameterNamePrefix}@{p}", $"{CurrentParameterNamePrefix}{QueryParamParam}_{p}"), LogsHelper.LogLevel.Error, CurrentQuery);
                    throw new Exception(string.Format(Resource.DuplicatedParameters, $"{CurrentParameterNamePrefix}@{p}", $"{CurrentParameterNamePrefix}{QueryParamParam}_{p}"));
                }
            }

            Hashtable parameters = new Hashtable();
            string name;
            Type type;
            foreach (var (item1, item2) in atParamList)
            {
                name = item1;
                type = item2;
                // Only Double and DateTime parameters keep their type, read with 0.0 or
                // DateTime.Now as defaults; every other type is read and bound as a string.
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Double:
                        parameters.Add($"@{name}", contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}@{name}", 0.0));
                        break;
                    case TypeCode.DateTime:
                        parameters.Add($"@{name}", contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}@{name}", DateTime.Now));
                        break;
                    default:
                        parameters.Add($"@{name}", contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}@{name}", ""));
                        break;
                }
            }
            foreach (var (item1, item2) in queryParamList)
            {
                name = item1;
                type = item2;
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Double:
                        parameters.Add($"@{name}", contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}{QueryParamParam}_{name}", 0.0));
                        break;
                    case TypeCode.DateTime:
                        parameters.Add($"@{name}", contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}{QueryParamParam}_{name}", DateTime.Now));
                        break;
                    default:
                        parameters.Add($"@{name}", contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}{QueryParamParam}_{name}", ""));
                        break;
                }
            }

            // Per-command transaction flag, e.g. CMD2_TRANSACTION; only the exact value "Y"
            // enables it.
            var isTransaction = contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}{TransactionParam}", "N") == "Y";
            // Recomputed from cmdNumber so the result parameters written by the Sql* methods carry
            // the same CMDn_ prefix, or none for the unprefixed query.
            CurrentParameterNamePrefix = (cmdNumber == 0) ? "" : $"{string.Format(CmdParam, cmdNumber)}";
            try
            {
                if (isTransaction)
                {
                    currentManager.StartTransaction();
                    WriteLog("Start " + queryType + " command transaction", LogsHelper.LogLevel.Information, CurrentQuery);
                }
                WriteLog("Launch " + queryType + " command", LogsHelper.LogLevel.Information, CurrentQuery);
                // The match is case-sensitive, so "select" falls to the default branch and throws
                // BadQueryType.
                switch (queryType)
                {
                    case "SELECT":
                        SqlSelect(currentManager, query, parameters);
                        break;
                    case "INSERT":
                    case "UPDATE":
                    case "DELETE":
                        SqlExecute(currentManager, query, parameters);
                        break;
                    case "SCALAR":
                        SqlScalar(currentManager, query, parameters);
                        break;
                    case "PROCEDURE":
                        SqlProcedure(currentManager, query, parameters);
                        break;
                    default:
                        throw new ArgumentException(Resource.BadQueryType);
                }

                WriteLog(queryType + " command success", LogsHelper.LogLevel.Information, CurrentQuery);
                // Commits only after the helper has written its results, then records
                // RESULT_COMMIT=Y under the command's prefix.
                if (isTransaction)
                {
                    currentManager.Commit();
                    WriteLog(queryType + " command transaction commit", LogsHelper.LogLevel.Information, CurrentQuery);
                    contextDalviVio.SetParameterValue($"{CurrentParameterNamePrefix}{CommitParam}", "Y");
                    contextDalviVio.Update();
                }
            }
            catch (Exception)
            {
                // Rolls back this command's own transaction and records RESULT_COMMIT=N, then
                // rethrows so Execute applies ON_ERROR.
                if (isTransaction)
                {
                    contextDalviVio.SetParameterValue($"{CurrentParameterNamePrefix}{CommitParam}", "N");
                    contextDalviVio.Update();
                    currentManager.RollBack();
                    WriteLog(queryType + " command transaction rollback", LogsHelper.LogLevel.Information, CurrentQuery);
                }
                throw;
            }
        }
        /// <summary>
        /// Writes a SELECT result back in several forms, JSON, XML and CSV, plus per-row parameters
        /// and an optional merge into form data. An empty Hashtable selects the overload without
        /// parameters; both use the "TABLE" identifier by default.
        /// </summary>
        private void SqlSelect(ServiceManager currentManager, string query, Hashtable parameters)
        {
            //Query execute
            var dataset = parameters.Count > 0
                ? currentManager.ExecuteSelectSqlQuery(query, parameters)
                : currentManager.ExecuteSelectSqlQuery(query);

            // Newtonsoft serializes a DataSet as an object keyed by table name, each holding an
            // array of row objects.
            var jsonResultString = JsonConvert.SerializeObject(dataset, Newtonsoft.Json.Formatting.Indented);

            // A file is produced only when the RESULT_JSON_FILE parameter already exists in the
            // context; the RESULT_JSON string is always set.
            if (contextDalviVio.Contains($"{CurrentParameterNamePrefix}{ResultJsonFileParam}"))
            {
                SetContextFileParameter($"{CurrentParameterNamePrefix}{ResultJsonFileParam}", jsonResultString, "result.json");
            }
            //Save the result
            contextDalviVio.SetParameterValue($"{CurrentParameterNamePrefix}{ResultJsonParam}", jsonResultString);

            // DataSet.GetXml returns the data without a schema.
            var xmlResultString = dataset.GetXml();
            if (contextDalviVio.Contains($"{CurrentParameterNamePrefix}{ResultXmlFileParam}"))
            {
                SetContextFileParameter($"{CurrentParameterNamePrefix}{ResultXmlFileParam}", xmlResultString, "result.xml");
            }
            //Save the result
            contextDalviVio.SetParameterValue($"{CurrentParameterNamePrefix}{ResultXmlParam}", xmlResultString);

            // Comma is the separator unless RESULT_CSV_SEPARATOR is given.
            var csvSeparator = contextDalviVio.GetParameterValue($"{CurrentParameterNamePrefix}{ResultCsvSeparatorParam}", ",");
            var csvResultString = ConvertToCsv(dataset, csvSeparator);

            if (contextDalviVio.Contains($"{CurrentParameterNamePrefix}{ResultCsvFileParam}"))
            {
                SetContextFileParameter($"{CurrentParameterNamePrefix}{ResultCsvFileParam}", csvResultString, "result.csv");
            }

            //Save the result
            contextDalviVio.SetParameterValue($"{CurrentParameterNamePrefix}{ResultCsvParam}", csvResultString);

            // Only the first result table feeds the row parameters and the grid merge.
            DataTable myDataTable = dataset.Tables[0];

            //Resultants parameters
            int i = 0;
            // With columns ID and NAME and two rows, this sets RESULT_ROW1_ID, RESULT_ROW1_NAME,
            // RESULT_ROW2_ID and RESULT_ROW2_NAME. RESULT_ROW_ID and RESULT_ROW_NAME are copied
            // from row 1. DBNull is stored as null, and a CMD2_ prefix gives names such as
            // CMD2_RESULT_ROW1_ID.
            foreach (DataRow dataRow in myDataTable.Rows)
            {
                i++;
                foreach (DataColumn dataColumn in myDataTable.Columns)
                {
                    contextDalviVio.SetParameterValue($"{CurrentParameterNamePrefix}" + string.Format(ResultRowXParam, i) + "_" + dataColumn.ColumnName, dataRow[dataColumn] == DBNull.Value ? null : dataRow[dataColumn]);
                    if (i == 1)
                    {
                        contextDalviVio.SetParameterValue($"{CurrentParameterNamePrefix}" + "RESULT_ROW_" + dataColumn.ColumnName, dataRow[dataColumn] == DBNull.Value ? null : dataRow[dataColumn]);
                    }
                }
            }

            #region Datagrid 
            // The grid parameter is prefixed, but FORM_DATA is always read unprefixed and must
            // hold a file reference.
            var gridviewParam = $"{CurrentParameterNamePrefix}{GridViewParam}";
            if (contextDalviVio.Contains(gridviewParam)
                && contextDalviVio.Contains(FormDataParam)
                && contextDalviVio[FormDataParam].Type == typeof(ContextFileReference))
            {
                string tablename = contextDalviVio.GetParameterValue(gridviewParam, "");
                myDataTable.TableName = tablename;
                // Setting XmlResolver to null stops the reader from resolving external resources
                // referenced by the form XML.
                XmlTextReader xmlTextReader = new XmlTextReader(((ContextFileReference)contextDalviVio[FormDataParam].Value).Path);
                xmlTextReader.XmlResolver = null;
                DataSet formdataDataSet = new DataSet();

                formdataDataSet.ReadXml(xmlTextReader);
                xmlTextReader.Close();

                // The grid parameter must name a table present in the form data, since a missing
                // table yields null here.
                DataTable dt_formdata = formdataDataSet.Tables[tablename];

                // Values are copied by column name; a result row sharing no column with the form
                // table is not added.
                foreach (DataRow x in myDataTable.Rows)
                {
                    var addRow = false;
                    DataRow y = dt_formdata.NewRow();
                    foreach (DataColumn z in myDataTable.Columns)
                    {
                        if (dt_formdata.Columns.Contains(z.ColumnName))
                        {
                            y[z.ColumnName] = x[z.ColumnName];
                            addRow = true;
                        }
                    }
                    if (addRow)
                    {
                        dt_formdata.Rows.Add(y);
                    }
                }
                // Marks the appended rows as unchanged before the dataset is written out.
                dt_formdata.AcceptChanges();
                // Writes the whole form dataset, with its schema, to a new file and replaces the
                // FORM_DATA reference with it.
                SetContextFileParameter(FormDataParam, null, "dataOut.xml", true, formdataDataSet);
            }
            #endregion
            contextDalviVio.Update();
        }

        /// <summary>
        /// Runs INSERT, UPDATE or DELETE; nothing, not even an affected-row count, is written to
        /// the context.
        /// </summary>
        private static void SqlExecute(ServiceManager currentManager, string query, Hashtable parameters)
        {
            if (parameters.Count > 0)
            {
                currentManager.ExecuteSqlQuery(query, parameters);
            }
            else
            {
                currentManager.ExecuteSqlQuery(query);
            }
        }

        /// <summary>
        /// Runs a stored procedure by name; no output is written to the context.
        /// </summary>
        private static void SqlProcedure(ServiceManager currentManager, string query, Hashtable parameters)
        {
            if (parameters.Count > 0)
            {
                currentManager.ExecuteSqlProc(query, parameters);
            }
            else
            {
                currentManager.ExecuteSqlProc(query);
            }
        }

        private void SqlScalar(ServiceManager currentManager, string query, Hashtable parameters)
        {
            //Query execute
            var result = Convert.ToDouble(parameters.Count > 0
                ? currentManager.ExecuteScalar(query, parameters)
                : currentManager.ExecuteScalar(query));

            //Save the result
            contextDalviVio.SetParameterValue($"{CurrentParameterNamePrefix}{ScalarResultParam}", result);
            contextDalviVio.Update();
        }

        /// <summary>
        /// Does nothing unless the caller already declared the parameter. Name is set to the
        /// logical file name, e.g. "result.csv", while the file on disk has a GUID name; the MIME
        /// type comes from the file extension.
        /// </summary>
        private void SetContextFileParameter(string name, string fileContent, string fileName, bool isFormData = false, DataSet formDataSet = null)
        {
            if (!contextDalviVio.Contains(name))
                return;
            // Fichiers
            var file = new FileInfo(isFormData ? CreateTempFormData(formDataSet) : CreateTempFile(fileContent, Path.GetExtension(fileName)));
            // SetParameterValue par sécurité pour "répercuter" le contexte instancié dans un context coté client
            var cfr = new ContextFileReference
            {
                Name = fileName,
                Size = file.Length,
                ContentType = MimeMapping.GetMimeMapping(file.Name), // si vide ou erreur à l'insertion pour fichier attaché en base
                Description = file.Name,
                OriginalPath = file.FullName,
                Path = file.FullName,
                DateLastModified = file.LastWriteTime
            };
            contextDalviVio.SetParameterValue(name, cfr);
        }

        /// <summary>
        /// Path is a dated folder under tempFolderPath plus a GUID and the extension, e.g. ".json".
        /// Encoding.UTF8 writes a byte-order mark. Failures are logged with their stack trace and
        /// rethrown as a plain Exception naming the path.
        /// </summary>
        private string CreateTempFile(string contentFile, string fileExtension)
        {
            // Création du chemin de sauvegarde
            var tempFilepath = IOHelper.CreateTemporalFolders(tempFolderPath, DateTime.UtcNow) + $@"\{Guid.NewGuid()}{fileExtension}";
            try
            {
                File.WriteAllText(tempFilepath, contentFile, Encoding.UTF8 );
                return tempFilepath;
            }
            catch (Exception ex)
            {
                WriteLog("Error on creating the file " + tempFilepath, LogsHelper.LogLevel.Error);
                WriteLog(ex.StackTrace, LogsHelper.LogLevel.Debug);
                throw new Exception("Error on creating the file " + tempFilepath);
            }
        }

        /// <summary>
        /// XmlWriteMode.WriteSchema stores column types with the data, so the file can be read back
        /// with the same structure.
        /// </summary>
        private string CreateTempFormData(DataSet formDataSet)
        {
            // Création du chemin de sauvegarde
            var tempFilepath = IOHelper.CreateTemporalFolders(tempFolderPath, DateTime.UtcNow) + $@"\{Guid.NewGuid()}.xml";
            try
            {
                formDataSet.WriteXml(tempFilepath, XmlWriteMode.WriteSchema);
                return tempFilepath;
            }
            catch (Exception ex)
            {
                WriteLog("Error on creating the file " + tempFilepath, LogsHelper.LogLevel.Error);
                WriteLog(ex.StackTrace, LogsHelper.LogLevel.Debug);
                throw new Exception("Error on creating the file " + tempFilepath);
            }
        }

        /// <summary>
        /// Returns an empty string, without even a header, when there is no table or the first
        /// table has no rows.
        /// </summary>
        private static string ConvertToCsv(DataSet objDataSet, string csvSeparator)
        {
            StringBuilder sb = new StringBuilder();
            if (objDataSet.Tables.Count < 1)
            {
                return sb.ToString();
            }
            var dt = objDataSet.Tables[0];
            if (dt.Rows.Count <= 0)
            {
                return sb.ToString();
            }
            var csvHeader = dt.Rows[0];
            var columnCount = csvHeader.Table.Columns.Count;
            var index = 1;
            foreach (DataColumn dc in csvHeader.Table.Columns)
            {
                sb.Append("\"" + dc.ColumnName + "\"");
                // Separator between columns and CRLF after the last one: with ID and NAME and ";"
                // the header is "ID";"NAME" followed by CRLF.
                sb.Append(index < columnCount ? csvSeparator : "\r\n");
                index++;
            }

            foreach (DataRow dr in dt.Rows)
            {
                string csvRow = string.Empty;
                for (int j = 0; j <= columnCount - 1; j++)
                {
                    // Each value is quoted as its ToString() text, so DBNull gives "" and a row
                    // (1, A) gives "1";"A".
                    csvRow = csvRow + "\"" + dr[j] + "\"";
                    if ((j < (columnCount - 1)) && (j >= 0))
                    {
                        csvRow += csvSeparator;
                    }
                }
                sb.Append(csvRow + "\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes a log file
        /// </summary>
        /// <param name="message">The message to be written</param>
        /// <param name="messageLogLevel">The log level</param>
        /// <param name="query">The SQL query currently handled</param>
        private void WriteLog(string message, LogsHelper.LogLevel messageLogLevel, string query = "")
        {
            // Line format is level;request;action;message;query, with every CR and LF removed so
            // multi-line queries and stack traces stay on one log line.
            string logLine = Regex.Replace(
                string.Format("{0};{1};{2};{3};{4}", messageLogLevel, RequestNumber, ActionNumber, message, query),
                @"\n|\r", "");
            // Both the configured level and the message level are passed, leaving any filtering to
            // LogsHelper.
            LogsHelper.LogFile.WriteLogEntry(LogFilePath, logLine, CurrentLogLevel, messageLogLevel);
        }
    }
}
