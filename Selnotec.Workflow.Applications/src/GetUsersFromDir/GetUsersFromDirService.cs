/*
 * Runs one or more caller-defined user lookups for a workflow step and writes the results back
 * into the step's context. GetUsers parses the incoming context and reads the log level, log
 * folder and database connection from configuration. It then copies the numbered QUERYn parameters
 * into a Hashtable, replacing @name pseudo variables in each command with quoted context values.
 * That table goes to ServiceManager.GetUsers, and each returned list or count is copied back only
 * into context parameters the caller already declared. logFilePath and currentLogLevel are set at
 * the start of GetUsers and read by WriteLog, so WriteLog depends on GetUsers having set them
 * first.
 */
namespace Selnotec.Workflow.Applications.GetUsersFromDir
{
    using Selnotec.My.Convertion;
    using Selnotec.My.Logs;
    using static Selnotec.My.Logs.LogsHelper;
    using System;
    using System.Collections;
    using System.Text.RegularExpressions;
    using DalviVio.My.Data;

    /// <summary>
    /// Class GetUsersFromDirService.
    /// </summary>
    public class GetUsersFromDirService
    {
        /// <summary>
        /// The default log level.
        /// </summary>
        private const LogsHelper.LogLevel DefaultLogLevel = LogsHelper.LogLevel.Low;

        /// <summary>
        /// The log path
        /// </summary>
        private const string LogPath = "\\LogFiles\\GetUsersFromDir";

        /// <summary>
        /// The pattern
        /// </summary>
        private const string Pattern = @"([^A-Za-z0-9_']@[^\W]*)";

        /// <summary>
        /// The log file path
        /// </summary>
        private string logFilePath;

        /// <summary>
        /// The current log level
        /// </summary>
        private LogsHelper.LogLevel currentLogLevel;

        /// <summary>
        /// Gets the users.
        /// </summary>
        /// <param name="WFGEN_CONTEXT">The WFGE n_ context.</param>
        /// <returns>System.String.</returns>
        public string GetUsers(string WFGEN_CONTEXT)
        {
            var context = new ContextParameters(WFGEN_CONTEXT);
            System.Configuration.Configuration configFile;
            string dalviVioPath;
            // Fills configFile and dalviVioPath, which the log level, log path, connection string
            // and result limit below all read from.
            Helper.InitConfiguration(ref context, out configFile, out dalviVioPath);

            // A missing GetUsersFromDirLogLevel setting yields a null value, and DefaultLogLevel
            // (Low) is passed as the fallback for that case.
            this.currentLogLevel = (LogsHelper.LogLevel)ConvertHelper.Parse(configFile.AppSettings.Settings["GetUsersFromDirLogLevel"]?.Value, (int)GetUsersFromDirService.DefaultLogLevel);

            var today = DateTime.UtcNow;
            // One log file per UTC day, named yyyy-MM-dd.log with zero-padded month and day, under
            // the LogFiles\GetUsersFromDir folder of dalviVioPath.
            this.logFilePath = dalviVioPath + GetUsersFromDirService.LogPath +
                      $"\\{today.Year:D4}-{today.Month:D2}-{today.Day:D2}.log";

            var queryParameters = new Hashtable();
            // Starts false and only ever becomes true below; ServiceManager looks up the default
            // directory only when it ends up true.
            queryParameters["IS_DEFAULT_DIR"] = false;
            Hashtable queryReturn;

            var serviceManager = new ServiceManager(configFile.ConnectionStrings.ConnectionStrings["MainDbSource"].ProviderName, configFile.ConnectionStrings.ConnectionStrings["MainDbSource"].ConnectionString);

            // RESULT_SEPARATOR
            queryParameters.Add("RESULT_SEPARATOR", context.Contains("RESULT_SEPARATOR") ? (string)context["RESULT_SEPARATOR"].Value : ",");

            // NB_QUERIES
            context.ApplyFilter("_CMD", ContextParameters.ComparisonOperators.NotNull);
            // This count is the upper bound of every QUERYn loop, so queries are only reached when
            // numbered 1, 2, 3 and so on without gaps; with QUERY1 and QUERY3 the count is 2 and
            // QUERY3 is never read.
            var countQueries = context.Count;
            context.RemoveFilter();
            queryParameters.Add("NB_QUERIES", countQueries);

            string parameterName;
            // Builds the keys ServiceManager expects: QUERYn_CMD always, and QUERYn_DIR,
            // QUERYn_TOP and QUERYn_DEFAULT_VALUE only when the context declares them.
            for (var queryNumber = 1; queryNumber <= countQueries; queryNumber++)
            {
                parameterName = string.Concat("QUERY", queryNumber.ToString(), "_CMD");
                if (context.Contains(parameterName))
                {
                    var query = (string)context[parameterName].Value;
                    // An empty command skips the optional keys and the substitution, but is still
                    // stored under QUERYn_CMD below; ServiceManager ignores such a query.
                    if (!string.IsNullOrEmpty(query))
                    {
                        parameterName = string.Concat("QUERY", queryNumber.ToString(), "_DIR");
                        if (context.Contains(parameterName))
                        {
                            // ReSharper disable once PossibleNullReferenceException
                            var directory = (string)context[parameterName].Value;
                            queryParameters.Add(parameterName, directory);
                            // OR-ed across queries: a single non-empty query whose directory is
                            // empty makes the default directory required for the whole call.
                            queryParameters["IS_DEFAULT_DIR"] = string.IsNullOrEmpty(directory) || (bool)queryParameters["IS_DEFAULT_DIR"];
                        }
                        else
                        {
                            // A query with no QUERYn_DIR parameter at all also runs against the
                            // default directory.
                            queryParameters["IS_DEFAULT_DIR"] = true;
                        }

                        parameterName = string.Concat("QUERY", queryNumber.ToString(), "_TOP");
                        if (context.Contains(parameterName))
                        {
                            queryParameters.Add(parameterName, (string)context[parameterName].Value);
                        }

                        parameterName = string.Concat("QUERY", queryNumber.ToString(), "_DEFAULT_VALUE");
                        if (context.Contains(parameterName))
                        {
                            queryParameters.Add(parameterName, (string)context[parameterName].Value);
                        }

                        // CMD: Replace pseudo variables by their values
                        parameterName = string.Concat("QUERY", queryNumber.ToString(), "_CMD");
                        // Each match is a non-word, non-quote character followed by @ and a word,
                        // such as " @APPROVER"; Substring(2) gives the context parameter name
                        // APPROVER and Substring(1) gives the "@APPROVER" text to replace.
                        foreach (Match match in Regex.Matches(query, Pattern, RegexOptions.IgnoreCase))
                        {
                            // Replaces pseudo variable by value of received parameter
                            if (context.Contains(match.Value.Substring(2)))
                            {
                                // A null value is treated as an empty string, so the pseudo
                                // variable becomes '' rather than being left in the query.
                                string value = (string)context[match.Value.Substring(2)].Value;
                                if (value == null)
                                {
                                    value = string.Empty;
                                }
                                // Doubles embedded quotes before wrapping in quotes: a value a'b
                                // becomes 'a''b'. Replace affects every occurrence of the same
                                // @name in the query.
                                query = query.Replace(match.Value.Substring(1), "'" + value.Replace("'", "''") + "'");
                            }
                        }
                    }

                    // parameterName holds QUERYn_CMD on both paths, since it was reset to that key
                    // before substitution; a pseudo variable with no matching context parameter
                    // stays in the text.
                    queryParameters.Add(parameterName, query);

                    WriteLog("GetUsersFromDir: " + parameterName + ": " + query, LogsHelper.LogLevel.Maximum);
                }
            }

            try
            {
                // GetUsersFromDirMaxResultNb caps the number of distinct user names over all
                // queries, with 100 used when the setting is absent.
                queryReturn = serviceManager.GetUsers(queryParameters, ConvertHelper.Parse(configFile.AppSettings.Settings["GetUsersFromDirMaxResultNb"]?.Value, 100));
            }
            catch (Exception ex)
            {
                // The context is disposed before rethrowing because the normal path that disposes
                // it further down is skipped.
                context.Dispose();

                // The rethrown exception carries the resource prefix plus the formatted inner
                // message, so callers see a single flattened message rather than the original
                // exception.
                var errorMessage = Resource.ErrorGetUsersFromDir + ExceptionManager.GetFormattedExceptionMessage(ex);
                WriteLog(errorMessage, LogsHelper.LogLevel.Maximum);
                throw new Exception(errorMessage);
            }

            // RESULT_LIST
            parameterName = "RESULT_LIST";
            // Outputs are written only when the caller declared the parameter and the service
            // produced the key; an undeclared output is silently dropped.
            if (context.Contains(parameterName) && queryReturn.ContainsKey(parameterName))
            {
                // Counts come back as integers and lists as joined strings; both are stored in the
                // context as strings.
                context[parameterName].Value = Convert.ToString(queryReturn[parameterName]);
                WriteLog($"GetUsersFromDir: {parameterName}: {context[parameterName].Value}", LogsHelper.LogLevel.Maximum);
            }

            // RESULT_LIST_EMAIL
            parameterName = "RESULT_LIST_EMAIL";
            if (context.Contains(parameterName) && queryReturn.ContainsKey(parameterName))
            {
                context[parameterName].Value = Convert.ToString(queryReturn[parameterName]);
                WriteLog($"GetUsersFromDir: {parameterName}: {context[parameterName].Value}", LogsHelper.LogLevel.Maximum);
            }

            // RESULT_COUNT
            parameterName = "RESULT_COUNT";
            if (context.Contains(parameterName) && queryReturn.ContainsKey(parameterName))
            {
                context[parameterName].Value = Convert.ToString(queryReturn[parameterName]);
                WriteLog($"GetUsersFromDir: {parameterName}: {context[parameterName].Value}", LogsHelper.LogLevel.Maximum);
            }

            // QUERYn_RESULT_LIST
            for (var queryNumber = 1; queryNumber <= countQueries; queryNumber++)
            {
                parameterName = string.Concat("QUERY", queryNumber.ToString(), "_RESULT_LIST");
                if (context.Contains(parameterName) && queryReturn.ContainsKey(parameterName))
                {
                    context[parameterName].Value = Convert.ToString(queryReturn[parameterName]);
                    WriteLog($"GetUsersFromDir: {parameterName}: {context[parameterName].Value}", LogsHelper.LogLevel.Maximum);
                }
            }

            // QUERYn_RESULT_LIST_EMAIL
            for (var queryNumber = 1; queryNumber <= countQueries; queryNumber++)
            {
                parameterName = string.Concat("QUERY", queryNumber.ToString(), "_RESULT_LIST_EMAIL");
                if (context.Contains(parameterName) && queryReturn.ContainsKey(parameterName))
                {
                    context[parameterName].Value = Convert.ToString(queryReturn[parameterName]);
                    WriteLog($"GetUsersFromDir: {parameterName}: {context[parameterName].Value}", LogsHelper.LogLevel.Maximum);
                }
            }

            // QUERYn_RESULT_COUNT
            for (var queryNumber = 1; queryNumber <= countQueries; queryNumber++)
            {
                parameterName = string.Concat("QUERY", queryNumber.ToString(), "_RESULT_COUNT");
                if (context.Contains(parameterName) && queryReturn.ContainsKey(parameterName))
                {
                    context[parameterName].Value = Convert.ToString(queryReturn[parameterName]);
                    WriteLog($"GetUsersFromDir: {parameterName}: {context[parameterName].Value}", LogsHelper.LogLevel.Maximum);
                }
            }

            // Changes are applied to the context before it is serialized; the XML is captured
            // before Dispose, so the string stays usable for logging and return.
            context.Update();
            var contextReturn = context.GetXml();
            context.Dispose();

            WriteLog("GetUsersFromDir: contextReturn: " + contextReturn, LogsHelper.LogLevel.Maximum);
            // The returned XML is the caller's whole context with any declared result parameters
            // filled in.
            return contextReturn;
        }

        /// <summary>
        /// Writes the log.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="messageLogLevel">The message log level.</param>
        private void WriteLog(string message, LogsHelper.LogLevel messageLogLevel)
        {
            // Carriage returns and line feeds are stripped so every message, including multi-line
            // SQL or exception text, stays on one log line; the message's own level and the
            // configured level are both passed on.
            LogFile.WriteLogEntry(this.logFilePath, Regex.Replace(message, @"\n|\r", string.Empty), this.currentLogLevel, messageLogLevel);
        }
    }
}
