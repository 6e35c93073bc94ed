/*
 * Resolves directory identifiers and runs each caller query against the USERS table, merging the
 * matching user names and emails into per-query and overall result lists. GetUsers walks QUERY1 to
 * QUERYn from the parameter table built by GetUsersFromDirService, rejecting commands that still
 * reference reserved parameter names and expanding {ISMEMBER(...)}, {ISMANAGER(...)} and
 * {ISSTAFFMEMBER(...)} macros into SQL through ReplaceMacro. Results are de-duplicated in
 * first-seen order, a default value can stand in for an empty query, and the cumulative count is
 * checked against a limit after every query. Failures surface as exceptions built by
 * ExceptionManager.
 */
namespace Selnotec.Workflow.Applications.GetUsersFromDir
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using Selnotec.My.Data;

    /// <summary>
    /// Holds one DataAccess for a single provider and connection string; GetUsersFromDirService
    /// creates a new instance for each GetUsers call.
    /// </summary>
    public class ServiceManager
    {
        /// <summary>
        /// The data access.
        /// </summary>
        private readonly DataAccess dataAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceManager"/> class.
        /// </summary>
        /// <param name="providerName">The database provider name.</param>
        /// <param name="connectionString">The database connection string.</param>
        public ServiceManager(string providerName, string connectionString)
        {
            this.dataAccess = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Gets the users.
        /// </summary>
        /// <param name="queryParameters">The query parameters.</param>
        /// <param name="queryResultNumber">The query result number.</param>
        /// <returns>Hashtable.</returns>
        public Hashtable GetUsers(Hashtable queryParameters, int queryResultNumber)
        {
            // Stays 0 unless the default directory is required; 0 is the not-found value
            // throughout, since the field readers fall back to 0.
            int directoryIdentifier = 0;
            var queryReturn = new Hashtable();
            var queryResultSeparator = Convert.ToString(queryParameters["RESULT_SEPARATOR"]);
            // An absent or empty separator falls back to a comma, matching the default the service
            // sets.
            queryResultSeparator = string.IsNullOrEmpty(queryResultSeparator) ? "," : queryResultSeparator;

            try
            {
                if (Convert.ToBoolean(queryParameters["IS_DEFAULT_DIR"]))
                {
                    // Resolved once before the loop and shared by every query whose QUERYn_DIR is
                    // empty.
                    directoryIdentifier = this.GetDefaultDirectoryIdentifier();
                    if (directoryIdentifier == 0)
                    {
                        throw ExceptionManager.BuildFormattedException((int)ExceptionManager.ErrorCodes.MissingDefaultDirectory);
                    }
                }

                // These lists accumulate over all queries, while the per-query lists below restart
                // for each query number.
                var listResultOfAllQueries = new List<string>();
                var listResultOfAllQueriesEmail = new List<string>();
                var queriesCount = Convert.ToInt32(queryParameters["NB_QUERIES"]);
                for (var queryNumber = 1; queryNumber <= queriesCount; queryNumber++)
                {
                    var listQueryReturn = new List<string>();
                    var listQueryReturnEmail = new List<string>();
                    var atLeastOneRow = false;

                    // CMD: query
                    var query = queryParameters.ContainsKey("QUERY" + queryNumber.ToString() + "_CMD")
                                    ? Convert.ToString(queryParameters["QUERY" + queryNumber.ToString() + "_CMD"])
                                    : null;
                    // Queries with an empty command produce no output keys; if every command is
                    // empty the returned table is empty.
                    if (!string.IsNullOrEmpty(query))
                    {
                        // Forbidden pseudo variables check
                        var pseudoVariablesChecked = (query.Contains("@QUERY" + queryNumber.ToString() + "_CMD") ? "@QUERY" + queryNumber.ToString() + "_CMD," : string.Empty) +
                                                     (query.Contains("@QUERY" + queryNumber.ToString() + "_DIR") ? "@QUERY" + queryNumber.ToString() + "_DIR," : string.Empty) +
                                                     (query.Contains("@QUERY" + queryNumber.ToString() + "_TOP") ? "@QUERY" + queryNumber.ToString() + "_TOP," : string.Empty) +
                                                     (query.Contains("@QUERY" + queryNumber.ToString() + "_RESULT_COUNT") ? "@QUERY" + queryNumber.ToString() + "_RESULT_COUNT," : string.Empty) +
                                                     (query.Contains("@QUERY" + queryNumber.ToString() + "_RESULT_LIST") ? "@QUERY" + queryNumber.ToString() + "_RESULT_LIST, " : string.Empty) +
                                                     (query.Contains("@RESULT_COUNT") ? "@RESULT_COUNT," : string.Empty) +
                                                     (query.Contains("@RESULT_LIST") ? "@RESULT_LIST," : string.Empty) +
                                                     (query.Contains("@RESULT_SEPARATOR") ? "@RESULT_SEPARATOR," : string.Empty);
                        // Any reserved name left in the command, whether the query's own
                        // parameters or an output name, is an error; names are collected
                        // comma-terminated and the last character is cut before they go into the
                        // message.
                        if (!string.IsNullOrEmpty(pseudoVariablesChecked))
                        {
                            throw ExceptionManager.BuildFormattedException((int)ExceptionManager.ErrorCodes.Query, queryNumber, pseudoVariablesChecked.Substring(0, pseudoVariablesChecked.Length - 1));
                        }

                        // DIR: directory
                        var dirKey = "QUERY" + queryNumber.ToString() + "_DIR";
                        var directory = queryParameters.ContainsKey(dirKey) ? Convert.ToString(queryParameters[dirKey]) : null;
                        // A named directory is looked up by its DIRNAME; an empty one uses the
                        // default identifier resolved earlier.
                        var currentDirectoryIdentifier = string.IsNullOrEmpty(directory) ? directoryIdentifier : this.GetDirectoryIdentifier(directory);
                        // Both an unknown directory name and an unresolved default end here as
                        // DirectoryNotExist for this query number.
                        if (currentDirectoryIdentifier == 0)
                        {
                            throw ExceptionManager.BuildFormattedException((int)ExceptionManager.ErrorCodes.DirectoryNotExist, queryNumber);
                        }

                        // Query report definition (without ordering since we want distinct result)
                        string queryReport = " SELECT USERNAME,EMAIL FROM USERS U WHERE ID_DIRECTORY = " + currentDirectoryIdentifier + " AND (" + ReplaceMacro(query) + ") AND U.ACTIVE <> 'N' AND U.ARCHIVE <> 'Y'";

                        // QUERY TOP (ex. for AD max group members)
                        DataSet dataTable;
                        var topKey = "QUERY" + queryNumber.ToString() + "_TOP";
                        // Only a positive TOP value selects the row-limited call; zero, negative
                        // or absent runs the query unbounded, and a non-numeric value throws and
                        // is wrapped in the catch below.
                        if (queryParameters.ContainsKey(topKey) && Convert.ToInt32(queryParameters[topKey]) > 0)
                        {
                            dataTable = this.dataAccess.ExecuteQueryDirect(queryReport, "USERS", 1, Convert.ToInt32(queryParameters[topKey]));
                        }
                        else
                        {
                            dataTable = this.dataAccess.ExecuteQueryDirect(queryReport, "USERS");
                        }

                        IEnumerator rowsEnumerator = dataTable.Tables["USERS"].DefaultView.GetEnumerator();
                        dataTable.Dispose();

                        while (rowsEnumerator.MoveNext())
                        {
                            var dataRowView = (DataRowView)rowsEnumerator.Current;

                            var userName = DataAccess.GetStringFieldValue(dataRowView, "USERNAME");
                            var email = DataAccess.GetStringFieldValue(dataRowView, "EMAIL");

                            // List.Contains keeps each user name once per query and once overall,
                            // preserving first-seen order; the same user found by two queries
                            // counts once in RESULT_COUNT but appears in both per-query lists.
                            if (!listQueryReturn.Contains(userName))
                            {
                                listQueryReturn.Add(userName);
                            }

                            if (!listResultOfAllQueries.Contains(userName))
                            {
                                listResultOfAllQueries.Add(userName);
                            }

                            // Users without an email contribute a name but no email, so email
                            // lists can be shorter than name lists.
                            if (!string.IsNullOrEmpty(email))
                            {
                                if (!listQueryReturnEmail.Contains(email))
                                {
                                    listQueryReturnEmail.Add(email);
                                }

                                if (!listResultOfAllQueriesEmail.Contains(email))
                                {
                                    listResultOfAllQueriesEmail.Add(email);
                                }
                            }

                            // Set for any row, so the default value below is used only when the
                            // query returned nothing.
                            atLeastOneRow = true;
                        }

                        // Replace empty result value by a default value if requested
                        if (!atLeastOneRow)
                        {
                            // The default value is added to the name lists only, never to the
                            // email lists, and is de-duplicated like a real user name.
                            dirKey = "QUERY" + queryNumber.ToString() + "_DEFAULT_VALUE";
                            directory = queryParameters.ContainsKey(dirKey) ? Convert.ToString(queryParameters[dirKey]) : null;
                            if (!string.IsNullOrEmpty(directory))
                            {
                                if (!listQueryReturn.Contains(directory))
                                {
                                    listQueryReturn.Add(directory);
                                }
                                if (!listResultOfAllQueries.Contains(directory))
                                {
                                    listResultOfAllQueries.Add(directory);
                                }
                            }
                        }

                        // QUERYn_RESULT_COUNT
                        queryReturn["QUERY" + queryNumber.ToString() + "_RESULT_COUNT"] = listQueryReturn.Count;

                        // RESULT_COUNT
                        if (listResultOfAllQueries.Count > queryResultNumber)
                        {
                            // Checked after every query against the running overall total: with a
                            // limit of 100, a first query with 60 distinct names and a second
                            // adding 50 new ones gives 110 and throws, even if later queries would
                            // add nothing.
                            throw ExceptionManager.BuildFormattedException((int)ExceptionManager.ErrorCodes.TooManyValues);
                        }

                        // The overall keys are rewritten on every query, so after the loop they
                        // hold the totals over all processed queries.
                        queryReturn["RESULT_COUNT"] = listResultOfAllQueries.Count;

                        // RESULT_LIST
                        queryReturn["RESULT_LIST"] = string.Join(queryResultSeparator, listResultOfAllQueries);

                        // RESULT_LIST_EMAIL
                        queryReturn["RESULT_LIST_EMAIL"] = string.Join(queryResultSeparator, listResultOfAllQueriesEmail);

                        // QUERYn_RESULT_LIST
                        queryReturn["QUERY" + queryNumber.ToString() + "_RESULT_LIST"] = string.Join(queryResultSeparator, listQueryReturn);

                        // QUERYn_RESULT_LIST_EMAIL
                        queryReturn["QUERY" + queryNumber.ToString() + "_RESULT_LIST_EMAIL"] = string.Join(queryResultSeparator, listQueryReturnEmail);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exception can be thrown inside Catch, so ensure it's an unhandled exception
                if (ExceptionManager.IsApplicationException(ex))
                {
                    // Exceptions already built by ExceptionManager, such as the ones thrown above,
                    // pass through unchanged.
                    throw;
                }

                // Any other failure, including database errors and malformed macros, keeps only
                // its message inside a formatted exception.
                throw ExceptionManager.BuildFormattedException(ex.Message);
            }

            // Keys present: RESULT_COUNT, RESULT_LIST and RESULT_LIST_EMAIL, plus
            // QUERYn_RESULT_COUNT, QUERYn_RESULT_LIST and QUERYn_RESULT_LIST_EMAIL for each query
            // with a command.
            return queryReturn;
        }

        /// <summary>
        /// Gets the default directory identifier.
        /// </summary>
        /// <returns>System.Int32.</returns>
        private int GetDefaultDirectoryIdentifier()
        {
            // Returns 0 when no directory is flagged DEFAULTDIR = 'Y', which GetUsers reports as a
            // missing default directory.
            return DataAccess.GetInt32FieldValue(this.dataAccess.ExecuteScalar(" SELECT ID_DIRECTORY FROM DIRECTORY WHERE DEFAULTDIR = 'Y'", 0), 0);
        }

        /// <summary>
        /// Gets the directory identifier.
        /// </summary>
        /// <param name="directoryName">Name of the directory.</param>
        /// <returns>System.Int32.</returns>
        private int GetDirectoryIdentifier(string directoryName)
        {
            var sqlParams = new Hashtable
            {
                { "@DIRNAME", directoryName }
            };

            // The directory name is bound as the @DIRNAME parameter rather than concatenated into
            // the SQL text.
            return DataAccess.GetInt32FieldValue(this.dataAccess.ExecuteScalar(" SELECT ID_DIRECTORY FROM DIRECTORY WHERE DIRNAME = @DIRNAME", sqlParams, 0), 0);
        }

        /// <summary>
        /// Replaces the macro.
        /// </summary>
        /// <param name="sqlCommand">The SQL command.</param>
        /// <returns>System.String.</returns>
        private static string ReplaceMacro(string sqlCommand)
        {
            // Expands each macro kind in turn; every macro must have the form {NAME(argument)}
            // with "(" directly after the keyword and ")}" closing it.
            int startIndex = 0;
            int genericStartIndex;
            string extractedIdentity;
            string identity;
            string monoUserMacro;
            bool containsPercent;

            while (sqlCommand.IndexOf("ISMEMBER", startIndex, StringComparison.OrdinalIgnoreCase) > -1)
            {
                // The +9 skips "ISMEMBER(" so identityStartIndex points at the first character of
                // the argument.
                var identityStartIndex = sqlCommand.IndexOf("ISMEMBER", startIndex, StringComparison.OrdinalIgnoreCase) + 9;
                // Replaces the keyword as written, in any casing, with upper case, so the exact
                // "{ISMEMBER(...)}" replacement below matches; for example {IsMember('Sales')}
                // becomes {ISMEMBER('Sales')}.
                sqlCommand = sqlCommand.Replace(sqlCommand.Substring(identityStartIndex - 9, 8), "ISMEMBER");
                // The argument runs up to the next ")}"; if none follows, IndexOf returns -1,
                // Substring throws, and GetUsers wraps that as a formatted error.
                extractedIdentity = sqlCommand.Substring(identityStartIndex, sqlCommand.IndexOf(")}", identityStartIndex, StringComparison.Ordinal) - identityStartIndex);
                // A % anywhere in the argument switches the comparison from = to like, so 'Sal%'
                // matches every group name starting with Sal.
                containsPercent = extractedIdentity.Contains("%");
                // A quoted argument is unquoted and its doubled quotes collapsed; an unquoted one
                // is used as written, and in both cases quotes are doubled again when embedded.
                if (extractedIdentity.StartsWith("'") && extractedIdentity.EndsWith("'"))
                {
                    identity = extractedIdentity.Substring(1, extractedIdentity.Length - 2);
                    identity = identity.Replace("''", "'");
                }
                else
                {
                    identity = extractedIdentity;
                }

                // Tests true when the current USERS row (alias U) belongs to at least one group
                // whose name matches the argument.
                monoUserMacro = " (SELECT COUNT(*) FROM USERS_GROUPS UG, GROUPS G WHERE UG.ID_GROUP=G.ID_GROUP AND GROUPNAME" + (containsPercent ? " like '" : "='") + identity.Replace("'", "''") + "' AND UG.ID_USER = U.ID_USER)>0";
                // Replaces every identical macro at once, so repeating the same macro in a query
                // is expanded in one pass.
                sqlCommand = sqlCommand.Replace("{ISMEMBER(" + extractedIdentity + ")}", monoUserMacro);
                // Moves the search to the end of the inserted SQL so the next IndexOf looks only
                // at text after it.
                startIndex = sqlCommand.IndexOf(monoUserMacro, StringComparison.Ordinal) + monoUserMacro.Length - 1;
            }

            startIndex = 0;
            while (sqlCommand.IndexOf("ISMANAGER", startIndex, StringComparison.OrdinalIgnoreCase) > -1)
            {
                // +10 skips "ISMANAGER(" to the argument; unlike the ISMEMBER loop, the argument
                // is read before the keyword casing is normalised.
                genericStartIndex = sqlCommand.IndexOf("ISMANAGER", startIndex, StringComparison.OrdinalIgnoreCase) + 10;
                extractedIdentity = sqlCommand.Substring(genericStartIndex, sqlCommand.IndexOf(")}", genericStartIndex, StringComparison.Ordinal) - genericStartIndex);
                containsPercent = extractedIdentity.Contains("%");
                if (extractedIdentity.StartsWith("'") && extractedIdentity.EndsWith("'"))
                {
                    identity = extractedIdentity.Substring(1, extractedIdentity.Length - 2);
                    identity = identity.Replace("''", "'");
                }
                else
                {
                    identity = extractedIdentity;
                }

                sqlCommand = sqlCommand.Replace(sqlCommand.Substring(genericStartIndex - 10, 9), "ISMANAGER");

                // Tests true when the current user is the manager of the user named by the
                // argument.
                monoUserMacro = " (U.ID_USER=(SELECT ID_USER_MANAGER FROM USERS WHERE USERNAME" + (containsPercent ? " like '" : "='") + identity.Replace("'", "''") + "'))";
                sqlCommand = sqlCommand.Replace("{ISMANAGER(" + extractedIdentity + ")}", monoUserMacro);
                startIndex = sqlCommand.IndexOf(monoUserMacro, StringComparison.Ordinal) + monoUserMacro.Length - 1;
            }

            startIndex = 0;
            while (sqlCommand.IndexOf("ISSTAFFMEMBER", startIndex, StringComparison.OrdinalIgnoreCase) > -1)
            {
                // +14 skips "ISSTAFFMEMBER(" to the argument.
                genericStartIndex = sqlCommand.IndexOf("ISSTAFFMEMBER", startIndex, StringComparison.OrdinalIgnoreCase) + 14;
                extractedIdentity = sqlCommand.Substring(genericStartIndex, sqlCommand.IndexOf(")}", genericStartIndex, StringComparison.Ordinal) - genericStartIndex);
                containsPercent = extractedIdentity.Contains("%");
                if (extractedIdentity.StartsWith("'") && extractedIdentity.EndsWith("'"))
                {
                    identity = extractedIdentity.Substring(1, extractedIdentity.Length - 2);
                    identity = identity.Replace("''", "'");
                }
                else
                {
                    identity = extractedIdentity;
                }

                sqlCommand = sqlCommand.Replace(sqlCommand.Substring(genericStartIndex - 14, 13), "ISSTAFFMEMBER");
                // Tests true when the current user's manager is the user named by the argument,
                // that is, the current user reports directly to them.
                monoUserMacro = " (U.ID_USER_MANAGER=(SELECT ID_USER FROM USERS WHERE USERNAME" + (containsPercent ? " like '" : "='") + identity.Replace("'", "''") + "'))";
                sqlCommand = sqlCommand.Replace("{ISSTAFFMEMBER(" + extractedIdentity + ")}", monoUserMacro);
                startIndex = sqlCommand.IndexOf(monoUserMacro, StringComparison.Ordinal) + monoUserMacro.Length - 1;
            }

            // The result is inserted inside parentheses in the WHERE clause of the USERS query
            // built by GetUsers.
            return sqlCommand;
        }
    }
}
