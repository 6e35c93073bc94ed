/*
 * Runs report queries over the workflow tables. Each public method builds a SQL string, runs it
 * through the `_dataAccess` that a subclass supplies, and returns a DataSet, a DataTable, a
 * Hashtable of id to name, a scalar or a flag. Several methods open a read-uncommitted transaction
 * on SQL Server when none is active, then commit it in a finally block, so only a transaction they
 * started is ended. Id lists go through ToIdList before they are written into IN clauses.
 * GetRelevantData builds on the per-process text that GetPlatformIdQuery caches in
 * `_connexionStringDic`. FormatDuration turns a stored duration into at most two labelled units,
 * scaling by provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.My.Web;

namespace Selnotec.Workflow.Reports
{
    /// <summary>
    /// Abstract base: a subclass supplies `_dataAccess`, and every query in the class runs through
    /// it. The provider it reports, Oracle or SQL Server, decides both the transaction handling and
    /// some of the SQL text built below.
    /// </summary>
    public abstract class ReportManager
    {
        /// <summary>
        /// Cache of platform-id subquery text, keyed by process id. GetPlatformIdQuery fills it on
        /// first use, and this class never clears it, so the text for each id is built once per
        /// instance.
        /// </summary>
        internal Dictionary<int, string> _connexionStringDic;

        /// <summary>
        /// Each subclass provides the data access object. ProviderDbms, IsActiveTransaction,
        /// BeginTransaction and CommitTransaction are all read or called through it below.
        /// </summary>
        internal abstract DataAccess _dataAccess
        {
            get;
            set;
        }

        /// <summary>
        /// Internal, so only code in this assembly can derive from the class.
        /// </summary>
        internal ReportManager()
        {
        }

        /// <summary>
        /// Returns at most two labelled units, biggest first, each number followed directly by its
        /// label. For example, 90061 seconds on SQL Server (1 day, 1 hour, 1 minute, 1 second) with
        /// labels d, h, m, s yields "1d1h": years and months are 0, days and hours fill the two
        /// slots, and minutes and seconds are dropped.
        /// </summary>
        public string FormatDuration(double duration, string labelSecond, string labelMinute, string labelHour, string labelDay, string labelMonth, string labelYear)
        {
            int conversionFactor = -1;
            DateTime dtNow = DateTime.MinValue;
            DateTime dtTmp = DateTime.MinValue;
            string durationResult = string.Empty;
            int result = -1;
            TimeSpan tsDuration = TimeSpan.MinValue;
            int seconds = -1;
            int minutes = -1;
            int hours = -1;
            int days = -1;
            int months = -1;
            int years = -1;
            //number of seconds: *1 for SQL Server, *3600*24 for Oracle because Duration/TaskDuration is a fraction of day
            if (this._dataAccess.ProviderDbms == Dbms.Oracle)
            {
                // 86400 is the number of seconds in a day, so an Oracle value of 0.5 of a day
                // becomes 43200 seconds. SQL Server values are already seconds.
                conversionFactor = 86400;
            }
            else
            {
                conversionFactor = 1;
            }
            //if duration is not equal to 0, the processing is done
            if (duration != 0)
            {
                // From here on duration is in seconds. The span is measured by adding it to the
                // current UTC time and reading the components of the difference.
                duration = Math.Round(duration, 15) * conversionFactor;
                //current date and time                            
                dtNow = DateTime.UtcNow;
                //current date and time + the duration
                dtTmp = dtNow.AddSeconds(duration);
                //time interval between "now" and date added
                tsDuration = dtTmp - dtNow;
                //Get the seconds
                seconds = tsDuration.Seconds;
                //Get the minutes
                minutes = tsDuration.Minutes;
                //Get the hours
                hours = tsDuration.Hours;
                //Get the days
                days = tsDuration.Days;
                //Get the months
                if (dtTmp.Month >= dtNow.Month)
                {
                    // Months come from the calendar positions of the two dates, not from the
                    // length of the span.
                    months = dtTmp.Month - dtNow.Month;
                }
                else
                {
                    // Wraps across the year end. Now in November (11) and the end in February (2)
                    // give 12 - 11 + 2 = 3.
                    months = 12 - dtNow.Month + dtTmp.Month;
                }

                //If months == 1 and we have days, then months == 0
                if (months > 0 && dtTmp.Day < dtNow.Day)
                {
                    // A month boundary crossed without a full month passing is not counted. From
                    // 31 January to 1 February gives 2 - 1 = 1, then drops to 0 because day 1
                    // comes before day 31.
                    months -= 1;
                }

                //Get the years
                years = Convert.ToInt32(Math.Floor(duration / 31536000));
                //Days remaining after the years and months
                days = (dtTmp - dtNow.AddYears(years).AddMonths(months)).Days;
                //If there are at least 2 units (months, days ...), the duration is displayed with them
                result = 0;
                // years is the second count divided by 31536000 (365 × 86400) and floored. days
                // was recomputed as what remains after adding those years and months to now. Years
                // and months skip the two-unit test, but each adds at most one unit, so the total
                // never passes two.
                if (years > 0)
                {
                    durationResult += years + labelYear;
                    result++;
                }

                if (months > 0)
                {
                    durationResult += months + labelMonth;
                    result += 1;
                }

                // From days down, a unit is appended only while fewer than two units have been
                // written and only when its value is above zero. Zero units in between are
                // skipped, not shown.
                if (days > 0 && result < 2)
                {
                    durationResult += days + labelDay;
                    result += 1;
                }

                if (hours > 0 && result < 2)
                {
                    durationResult += hours + labelHour;
                    result += 1;
                }

                if (minutes > 0 && result < 2)
                {
                    durationResult += minutes + labelMinute;
                    result += 1;
                }

                if (seconds > 0 && result < 2)
                {
                    durationResult += seconds + labelSecond;
                    result += 1;
                }
            }
            //Duration == 0
            else
            {
                // Zero returns a bare 0 with no unit label.
                durationResult = "0";
            }

            // No separator is placed between units, so any spacing must come from the labels. A
            // nonzero duration whose units are all zero, such as 0.4 seconds, returns an empty
            // string.
            return durationResult;
        }

        /// <summary>
        /// Retreive all the categories from the database
        /// </summary>
        /// <returns>A dataset containing the categories</returns>
        /// This dataset contains the table "CATEGORY_LIST".
        public DataSet GetCategories()
        {
            // Returns every category, ordered by name, in the table CATEGORY_LIST.
            return _dataAccess.ExecuteQuery("SELECT CAT_ID,CAT_NAME FROM WDF_CATEGORY ORDER BY CAT_NAME","CATEGORY_LIST");
        }

        /// <summary>
        /// Retreive one category from the database by using the category id
        /// </summary>
        /// <param name="categoryId">The id of the category we want to get</param>
        /// <returns>A dataset containing the categories</returns>
        /// This dataset contains the table "CATEGORY_LIST".
        public DataSet GetCategory(int categoryId)
        {
            Hashtable htSqlParams = new Hashtable();
            htSqlParams.Add(Const.PARAM_CATEGORY_ID, categoryId);
            // The placeholder is a colon followed by the same constant used as the parameter key,
            // so the SQL text and the Hashtable always name the same parameter.
            return _dataAccess.ExecuteQuery("SELECT CAT_ID,CAT_NAME FROM WDF_CATEGORY WHERE CAT_ID = :" + Const.PARAM_CATEGORY_ID, htSqlParams, "CATEGORY_LIST");
        }

        /// <summary>
        /// Retreive from the database all the folders of the processes visibles by the process manager
        /// </summary>
        /// <returns>The folders of the processes visibles by the process manager</returns>
        /// /!\ By default the query is based on the admin user but we could manage the rights by using
        /// the access tables.        
        public Hashtable GetAllFoldersForAdminUser()
        {
            string query = null;
            DataSet dsFolderOfProcesses = null;
            IEnumerator enumerator = null;
            DataRowView row = null;
            Hashtable foldersOfProcess = null;

            foldersOfProcess = new Hashtable();
            // Every folder is read whatever the user; this query applies no access-rights filter.
            query = ("SELECT FLD_ID, FLD_NAME FROM WDF_PROCESS_FLD ORDER BY FLD_NAME");
            dsFolderOfProcesses = _dataAccess.ExecuteQuery(query, "PROCESS_FLD");
            // An empty result leaves the Hashtable empty.
            if (dsFolderOfProcesses.Tables["PROCESS_FLD"].Rows.Count > 0)
            {
                enumerator = dsFolderOfProcesses.Tables["PROCESS_FLD"].DefaultView.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    row = (DataRowView)enumerator.Current;
                    // Keys are FLD_ID, with 0 for a null id, and values are names, with an empty
                    // string for a null name. Hashtable.Add throws on a repeated key, so two rows
                    // with the same id, or two null ids, stop the method.
                    foldersOfProcess.Add(DataAccess.GetInt32FieldValue(row, "FLD_ID", 0), DataAccess.GetStringFieldValue(row, "FLD_NAME", string.Empty));
                }
            }

            return foldersOfProcess;
        }

        /// <summary>
        /// Retreive from the database the processes in the specified folder if the category
        /// of the processes is the same as the specified category id
        /// </summary>
        /// <param name="filterFolder">The id of the folder to use as a filter</param>
        /// <param name="filterCategory">The id of the category to use as a filter</param>
        /// <param name="isProcessSupervisor">TRUE if the current user is a process supervisor, FALSE otherwise</param>
        /// <param name="visibleProcessCollection">The collection of the processes that the current user is supervisor</param>
        /// <param name="isProcessManager">TRUE if the current user is a process manager, FALSE otherwise</param>
        /// <param name="visibleFoldersCollection">The collection of the folders that the current user is manager</param>
        /// <param name="isDisplayCodeNames">TRUE if the process information should be displayed by their code and not by name</param>
        /// <returns>The processes of the specified folder and category</returns>
        /// If parameter categoryId equals to -1, then all the processes in the
        /// specified folder are returned
        public DataTable GetProcessesInFolderOrCategory(string filterFolder, string filterCategory, bool isProcessSupervisor, Hashtable visibleProcessCollection, bool isProcessManager, Hashtable visibleFoldersCollection, bool isDisplayCodeNames)
        {
            string filterProcess = string.Empty;
            string filterVisibleFoldersIds = string.Empty;
            StringBuilder sqlQueryProcessesInFldOrCat = null;
            Hashtable htSqlParams = null;

            // Parameters are added only for the filters that are actually written into the SQL.
            htSqlParams = new Hashtable();
            sqlQueryProcessesInFldOrCat = new StringBuilder();
            sqlQueryProcessesInFldOrCat.Append("SELECT PROCESS_ID,Version,");
            sqlQueryProcessesInFldOrCat.Append("MAX(PROCESS_NAME) AS PROCESS_NAME ");
            // Filtering by category needs the folder table, because CAT_ID is read from
            // WDF_PROCESS_FLD. This branch also keeps only STD_NAME 'MAIN' rows, which the
            // all-categories branch does not.
            if (!string.IsNullOrEmpty(filterCategory) && filterCategory != Const.RADIOBUTTON_COLLECTION_FILTER_CAT_FLD_ALL)
            {
                sqlQueryProcessesInFldOrCat.Append("FROM WDF_PROCESS INNER JOIN WDF_PROCESS_FLD ON WDF_PROCESS.FLD_ID=WDF_PROCESS_FLD.FLD_ID ");
                sqlQueryProcessesInFldOrCat.Append("WHERE STD_NAME = 'MAIN' ");
                sqlQueryProcessesInFldOrCat.Append("AND WDF_PROCESS.DEL_DATE IS NULL ");
                sqlQueryProcessesInFldOrCat.Append("AND WDF_PROCESS_FLD.CAT_ID=:");
                sqlQueryProcessesInFldOrCat.Append(Const.PARAM_CATEGORY_ID + " ");
                // Convert.ToInt32 throws FormatException for category text that is not a number.
                htSqlParams.Add(Const.PARAM_CATEGORY_ID, System.Convert.ToInt32(filterCategory));
            }
            else
            {
                sqlQueryProcessesInFldOrCat.Append("FROM WDF_PROCESS ");
                // Both branches end inside a WHERE clause, so every later filter can start with
                // AND.
                sqlQueryProcessesInFldOrCat.Append("WHERE WDF_PROCESS.DEL_DATE IS NULL ");
            }

            // An explicit folder takes precedence. A process manager's visible-folder list applies
            // only when all folders are requested.
            if (filterFolder != Const.RADIOBUTTON_COLLECTION_FILTER_CAT_FLD_ALL)
            {
                sqlQueryProcessesInFldOrCat.Append("AND FLD_ID=:");
                sqlQueryProcessesInFldOrCat.Append(Const.PARAM_FOLDER_ID + " ");
                htSqlParams.Add(Const.PARAM_FOLDER_ID, System.Convert.ToInt32(filterFolder));
            }
            else if (isProcessManager && visibleFoldersCollection != null)
            {
                // The folder ids are the Hashtable keys. When the joined list is empty, no folder
                // restriction is added.
                filterVisibleFoldersIds = StringsHelper.Join(",", visibleFoldersCollection.Keys);
                if (!string.IsNullOrEmpty(filterVisibleFoldersIds))
                {
                    sqlQueryProcessesInFldOrCat.Append("AND FLD_ID IN (" + filterVisibleFoldersIds + ") ");
                }
            }

            // visibleProcessCollection must be non-null here, since its Keys are read without a
            // check. An empty key list adds no restriction.
            if (isProcessSupervisor)
            {
                filterProcess = StringsHelper.Join(",", visibleProcessCollection.Keys);
                if (!string.IsNullOrEmpty(filterProcess))
                {
                    sqlQueryProcessesInFldOrCat.Append("AND PROCESS_ID IN (" + filterProcess + ") ");
                }
            }

            // Grouping by STD_NAME instead of PROCESS_NAME folds rows that share process id, code
            // and version but differ in name into one row. MAX(PROCESS_NAME) then picks the name
            // shown.
            sqlQueryProcessesInFldOrCat.Append("GROUP BY PROCESS_ID, " + (isDisplayCodeNames ? "STD_NAME" : "PROCESS_NAME") + ", Version ");
            // Rows sort by name, with the highest version first within each name.
            sqlQueryProcessesInFldOrCat.Append("ORDER BY MAX(PROCESS_NAME), Version DESC");
            // Only the PROCESS_INFORMATION table is returned, not the DataSet around it.
            return _dataAccess.ExecuteQuery(sqlQueryProcessesInFldOrCat.ToString(), htSqlParams, "PROCESS_INFORMATION").Tables["PROCESS_INFORMATION"];
        }

        /// <summary>
        /// Retreive from the database the folders where the specified processes are
        /// </summary>
        /// <param name="processesId">The id of the processes to check</param>
        /// <returns>The folders where are the specified processes</returns>
        /// This dataset contains the table "PROCESS_FLD".
        public Hashtable GetFolderOfProcesses(StringCollection processesId)
        {
            string query = null;
            IEnumerator enumProcessesFolder = null;
            DataRowView currentRow = null;
            Hashtable visibleFolders = new  Hashtable();

            // An empty collection returns an empty Hashtable without running a query.
            if (processesId.Count > 0)
            {
                // Only ids that parse as integers reach the IN list (see ToIdList). DISTINCT makes
                // each folder appear once, however many of the processes it holds.
                query = "SELECT DISTINCT WDF_PROCESS_FLD.FLD_ID AS FLD_ID, FLD_NAME FROM WDF_PROCESS_FLD JOIN WDF_PROCESS ON WDF_PROCESS_FLD.FLD_Id = WDF_PROCESS.FLD_ID WHERE PROCESS_ID IN (" + ToIdList(processesId) + ")";
                enumProcessesFolder = _dataAccess.ExecuteQuery(query, "PROCESS_FLD").Tables["PROCESS_FLD"].DefaultView.GetEnumerator();
                while (enumProcessesFolder.MoveNext())
                {
                    currentRow = (DataRowView)enumProcessesFolder.Current;
                    visibleFolders.Add(DataAccess.GetInt32FieldValue(currentRow,"FLD_ID", 0),DataAccess.GetStringFieldValue(currentRow,"FLD_NAME",""));
                }
            }

            return visibleFolders;
        }

        /// <summary>
        /// Get folders from the specified ids
        /// </summary>
        /// <param name="FoldersId">The ids of the folders</param>
        /// <returns>The folders where are the specified processes</returns>
        /// This dataset contains the table "PROCESS_FLD".
        public Hashtable GetFoldersFromIds(string FoldersId)
        {
            string query = null;
            IEnumerator enumFolders = null;
            DataRowView currentRow = null;
            Hashtable folders = new Hashtable();

            // A null or empty string returns an empty Hashtable without running a query.
            if (!string.IsNullOrEmpty(FoldersId))
            {
                // The text is split on commas and each piece is filtered by ToIdList, so "4, 7,x"
                // becomes "4,7".
                query = "SELECT FLD_ID, FLD_NAME FROM WDF_PROCESS_FLD WHERE FLD_Id IN (" + ToIdList(FoldersId.Split(',')) + ")";
                enumFolders = _dataAccess.ExecuteQuery(query, "PROCESS_FLD").Tables["PROCESS_FLD"].DefaultView.GetEnumerator();
                while (enumFolders.MoveNext())
                {
                    currentRow = (DataRowView)enumFolders.Current;
                    folders.Add(DataAccess.GetInt32FieldValue(currentRow, "FLD_ID", 0), DataAccess.GetStringFieldValue(currentRow, "FLD_NAME", ""));
                }
            }

            return folders;
        }

        /// <summary>
        /// Check if the processes have at least one lead
        /// </summary>
        /// <param name="processesId">The id of the processes to check</param>
        /// <returns>True if there's at least one, False otherwise</returns>
        /// This dataset contains the field "NB_LEAD".
        public bool ProcessWithLeadTimeExists(StringCollection processesId)
        {
            string query = null;
            bool initiateTransaction = false;

            // A transaction opens only when none is active and the provider is SQL Server. The
            // same test in the finally block ensures only a transaction started here is committed,
            // even when the query throws.
            initiateTransaction = !_dataAccess.IsActiveTransaction;
            if (initiateTransaction && _dataAccess.ProviderDbms == Dbms.SQLServer)
            {
                _dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            int resultCount;
            try
            {

            query = "SELECT COUNT(WDF_LEAD.LDT_ID) AS NB_LEAD FROM WDF_LEAD JOIN WDF_PROCESS ON WDF_LEAD.PROCESS_ID = WDF_PROCESS.PROCESS_ID";
            // More than one id uses an IN list, and exactly one uses an equality. An empty
            // collection adds no WHERE clause, so leads of every process are counted.
            if (processesId.Count > 1)
            {
                query += " WHERE WDF_PROCESS.PROCESS_ID IN (" + ToIdList(processesId) + ")";
            }
            else if (processesId.Count == 1)
            {
                query += " WHERE WDF_PROCESS.PROCESS_ID=" + ToIdList(processesId);
            }

            // A null result maps to 0 through the fallback, which gives false.
            resultCount = DataAccess.GetInt32FieldValue(_dataAccess.ExecuteScalar(query, 0), 0);

            }
            finally
            {
            if (initiateTransaction && _dataAccess.ProviderDbms == Dbms.SQLServer)
            {
                _dataAccess.CommitTransaction();
            }
            }

            return resultCount != 0;
        }

        /// <summary>
        /// Check if the actions have at least one lead per action
        /// </summary>
        /// <param name="processesId">The id of the processes to check</param>
        /// <returns>True if there's at least one, False otherwise</returns>
        /// This dataset contains the field "NB_ACTION_LEAD".
        /// /!\ For some reasons we can't use the LDT_PROCESS_ITEMID to join on the field WDF_UA
        /// /!\ because some leads don't have their IDWDF_UA. BUT since we don't edit the tables WDF_ACTION
        /// and WDF_LEAD manually, we can assume that if an action doesn't have its IDWDF_UA, it doesn't 
        /// have a lead (except if someones uses the TestWDFActionType.exe software in a bad way :@).
        /// In this software, all the leads are cleaned up before deleting the actions.
        public bool ActionWithLeadTimeExists(StringCollection processesId)
        {
            string query = null;
            bool initiateTransaction = false;

            // Uses the same SQL Server read-uncommitted pattern as ProcessWithLeadTimeExists,
            // committed in the finally block below.
            initiateTransaction = !_dataAccess.IsActiveTransaction;
            if (initiateTransaction && _dataAccess.ProviderDbms == Dbms.SQLServer)
            {
                _dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            int resultCount;
            try
            {

            // The LEFT JOIN pairs each action with WDF_UA where ACT_ID equals IDWDF_UA. The IS NOT
            // NULL test added below keeps only actions that found a match, so only those are
            // counted.
            query = "SELECT COUNT(WDF_ACTION.ACT_ID) AS NB_ACTION_LEAD FROM WDF_ACTION LEFT JOIN WDF_UA ON WDF_ACTION.ACT_ID=WDF_UA.IDWDF_UA INNER JOIN WDF_PROCESS ON WDF_ACTION.PROCESS_ID=WDF_PROCESS.PROCESS_ID";
            if (processesId.Count > 1)
            {
                query += " WHERE WDF_PROCESS.PROCESS_ID IN (" + ToIdList(processesId) + ")";
            }
            else if (processesId.Count == 1)
            {
                query += " WHERE WDF_PROCESS.PROCESS_ID=" + ToIdList(processesId);
            }

            query += " AND WDF_UA.IDWDF_UA IS NOT NULL";

            resultCount = DataAccess.GetInt32FieldValue(_dataAccess.ExecuteScalar(query, 0), 0);

            }
            finally
            {
            if (initiateTransaction && _dataAccess.ProviderDbms == Dbms.SQLServer)
            {
                _dataAccess.CommitTransaction();
            }
            }

            return resultCount != 0;
        }

        /// <summary>
        /// Generate the condition plugged into the queries based on the relevant data.
        /// </summary>
        /// <param name="relevantData">The relevant data.</param>
        /// <param name="joinTable">The table where the relevant data will be associated with.</param>
        /// <returns>A condition to plug into the queries.</returns>
        public string GetConditionOnRelevantData(DataSet relevantData, string joinTable)
        {
            bool currentRdIsFirst = true;
            StringBuilder sqlQueryReqRd = new StringBuilder();

            // A null DataSet, a missing RELEVANT_DATA table or an empty one gives an empty string,
            // so a caller can append the result to a WHERE clause without checking.
            if (relevantData != null && relevantData.Tables.Contains("RELEVANT_DATA") && relevantData.Tables["RELEVANT_DATA"].Rows.Count > 0)
            {
                sqlQueryReqRd.Append(" AND ( ");
                foreach (DataRow row in relevantData.Tables["RELEVANT_DATA"].Rows)
                {
                    // The first row's LOGICAL_OPERATOR is never used. Each later row's operator
                    // joins that row to the condition before it.
                    if (currentRdIsFirst)
                    {
                        currentRdIsFirst = false;
                    }
                    else
                    {
                        sqlQueryReqRd.Append(" " + row["LOGICAL_OPERATOR"].ToString() + " ");
                    }

                    sqlQueryReqRd.Append(" (");
                    sqlQueryReqRd.Append(" ( ( SELECT ");
                    sqlQueryReqRd.Append(" COALESCE ( ( ");
                    sqlQueryReqRd.Append(" SELECT IDWDF_DTV_INT FROM WDF_DTV_INT ");
                    // The subquery reads the integer value stored for the PROCESS_DATAITEMID of
                    // the joinTable row. joinTable must therefore name a table or alias present in
                    // the outer query.
                    sqlQueryReqRd.Append(" WHERE IDWDF_DATA_ITEM = " + joinTable + ".PROCESS_DATAITEMID ) ) FROM DUAL ) ");
                    // VALUE is appended right after the subquery, so it must carry both the
                    // comparison and the operand, such as "= 5". Rows "= 5" and "> 3", with OR on
                    // the second, give AND ( (... = 5) OR (... > 3) ).
                    sqlQueryReqRd.Append(row["VALUE"].ToString());
                    sqlQueryReqRd.Append(" ) ");
                }

                sqlQueryReqRd.Append(" ) ");
            }

            return sqlQueryReqRd.ToString();
        }

        /// <summary>
        /// Get the relevant data value already defined for a specific process.
        /// </summary>
        /// <param name="idProcess">The id of the process.</param>
        /// <returns>The relevant data value already defined</returns>
        /// This dataset contains the table "RELEVANT_DATA".
        public DataSet GetRelevantData(int idProcess)
        {
            string query = null;
            string idPred = null;
            DataTable relevantData = null;
            bool initiateTransaction = false;

            // idPred is subquery text, not a value. It embeds the platform text from
            // GetPlatformIdQuery and is nested into the main query below.
            idPred = "SELECT WDF_PREDICATE.IDWDF_PREDICATE FROM WDF_PREDICATE INNER JOIN WDF_PREDICATE_CATEGORY WHERE WDF_PREDICATE.PLATFORM_ID = " + GetPlatformIdQuery(idProcess) + " ORDER BY WDF_PREDICATE.IDWDF_PREDICATE ASC LIMIT 1";
            // When that platform text is the word null, an empty RELEVANT_DATA table with only its
            // id column is returned, and no query or transaction runs.
            if (idPred == "SELECT WDF_PREDICATE.IDWDF_PREDICATE FROM WDF_PREDICATE INNER JOIN WDF_PREDICATE_CATEGORY WHERE WDF_PREDICATE.PLATFORM_ID = null ORDER BY WDF_PREDICATE.IDWDF_PREDICATE ASC LIMIT 1")
            {
                DataSet relevantDataSet = new DataSet();
                relevantData = new DataTable("RELEVANT_DATA");
                relevantData.Columns.Add("IDPRD_RELEVANT_DATA");
                relevantDataSet.Tables.Add(relevantData);
                return relevantDataSet;
            }

            initiateTransaction = !_dataAccess.IsActiveTransaction;
            if (initiateTransaction && _dataAccess.ProviderDbms == Dbms.SQLServer)
            {
                _dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            DataSet dsRelevantData;
            try
            {
            query = "SELECT WDF_PREDICATE_OPERANDS.IDWDF_PREDICATE_RELEVANTDATA AS IDPRD_RELEVANT_DATA, LOGICAL_OPERATOR, ";
            // Reads the operands of the chosen predicate, ordered by relevant data and then by
            // operand. The result has the RELEVANT_DATA shape, with LOGICAL_OPERATOR and VALUE,
            // that GetConditionOnRelevantData reads.
            query += " VALUE, OPERATOR FROM WDF_PREDICATE_OPERANDS INNER JOIN WDF_PREDICATE_OPERATOR_CONDITIONS ON WDF_PREDICATE_OPERANDS.IDWDF_PREDICATE_OPERAND = WDF_PREDICATE_OPERATOR_CONDITIONS.IDWDF_PREDICATE_OPERAND WHERE WDF_PREDICATE_OPERANDS.IDWDF_PREDICATE = (" + idPred + ")";
            query += " ORDER BY WDF_PREDICATE_OPERANDS.IDWDF_PREDICATE_RELEVANTDATA ASC, WDF_PREDICATE_OPERANDS.IDWDF_PREDICATE_OPERAND ASC";
            dsRelevantData = _dataAccess.ExecuteQuery(query, "RELEVANT_DATA");
            }
            finally
            {
            if (initiateTransaction && _dataAccess.ProviderDbms == Dbms.SQLServer)
            {
                _dataAccess.CommitTransaction();
            }
            }
            return dsRelevantData;
        }

        public DataSet GetCommonProcessDataListForSearch(List<string> listData)
        {
            string query = null;
            Hashtable htSqlParams = null;
            List<string> paramsList = null;
            int i = 0;
            DataSet dsTmp = null;
            DataSet dsResult = null;
            bool initiateTransaction = false;

            initiateTransaction = !_dataAccess.IsActiveTransaction;
            if (initiateTransaction && _dataAccess.ProviderDbms == Dbms.SQLServer)
            {
                _dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {

            htSqlParams = new Hashtable();
            paramsList = new List<string>();

            // PMV merges process ids and names from WDF_PROCESS and WDFPRO_FORENSIC, so a data
            // item gets a process name from whichever table holds its process.
            query = "SELECT MAX(PMV.PROCESS_NAME), WDF_PROCESS_DATA_PER_CPI.PROCESS_DATAITEMID, WDF_PRC_DATA_ITEM.DATAITEM_NAME, WDF_PRC_DATA_ITEM.DATAITEM_DATATYPE FROM WDF_PROCESS_DATA_PER_CPI JOIN WDF_PRC_DATA_ITEM ON (WDF_PROCESS_DATA_PER_CPI.PROCESS_DATAITEMID=WDF_PRC_DATA_ITEM.DATAITEM_ID) ";
            query += "JOIN WDF_PROCESS_PER_CPI ON (WDF_PROCESS_PER_CPI.PROCESS_ID=WDF_PROCESS_DATA_PER_CPI.PROCESS_ID) ";
            query += "JOIN ( SELECT PROCESS_ID, PROCESS_NAME FROM WDF_PROCESS UNION SELECT PROCESS_ID, PROCESS_NAME FROM WDFPRO_FORENSIC ) AS PMV ON (PMV.PROCESS_ID=WDF_PROCESS_PER_CPI.PROCESS_ID) ";
            query += "WHERE WDF_PROCESS_DATA_PER_CPI.PROCESS_DATAITEMID IN ";

            // Adds one numbered placeholder per requested id, counting from 1, so the ids travel
            // as parameters rather than as SQL text.
            foreach (string dataitemId in listData)
            {
                i++;
                paramsList.Add(Const.DYN_PARAM_LEAD_RD_ID + i);
                htSqlParams.Add(Const.DYN_PARAM_LEAD_RD_IDPREFIX + i, dataitemId);
            }

            if (paramsList.Count > 0)
            {
                query += "( " + String.Join(",", paramsList.ToArray()) + ") ";
            }

            query += " GROUP BY WDF_PROCESS_DATA_PER_CPI.PROCESS_DATAITEMID, DATAITEM_NAME, WDF_PRC_DATA_ITEM.DATAITEM_DATATYPE ORDER BY MAX(PROCESS_NAME) ASC";
            dsTmp = _dataAccess.ExecuteQuery(query, htSqlParams, "COMMON_RD_LIST");

            }
            finally
            {
            if (initiateTransaction && _dataAccess.ProviderDbms == Dbms.SQLServer)
            {
                _dataAccess.CommitTransaction();
            }
            }

            // Copy keeps schema and rows. Clearing the rows leaves an empty table with the same
            // columns, ready to refill in request order.
            dsResult = dsTmp.Copy();
            dsResult.Tables[0].Rows.Clear();

            // Rows are re-added in the order of listData, so the result follows the caller's
            // order, not the query's name order. An id with no row is skipped, and a repeated id
            // yields a repeated row.
            foreach (string dataitemId in listData)
            {
                // The id is written unquoted into the DataTable.Select filter expression.
                DataRow[] row = dsTmp.Tables[0].Select("PROCESS_DATAITEMID = " + dataitemId + "");
                if (row.Length != 0)
                {
                    DataRow duplicateRow = dsResult.Tables[0].NewRow();
                    duplicateRow.ItemArray = row[0].ItemArray;
                    duplicateRow["MAX(PROCESS_NAME)"] = "0";
                    dsResult.Tables[0].Rows.Add(duplicateRow);
                }
            }

            dsTmp.Dispose();
            return dsResult;
        }

        private string GetPlatformIdQuery(int idProcess)
        {
            string idPlatform = null;
            if (_connexionStringDic == null)
            {
                _connexionStringDic = new Dictionary<int, string>();
            }
            // Cached text is returned as it is, so the subquery for a given id is built at most
            // once per instance.
            if (_connexionStringDic.ContainsKey(idProcess))
            {
                return _connexionStringDic[idProcess];
            }
            // Selects the platform data id of the newest WDF_PROCESS_PER_CPI row for this process.
            // The process id is an int, so it is written into the text directly.
            idPlatform = "SELECT WDF_PROCESS_PER_CPI.IDWDF_UMODEL_PLATFORMDATA FROM WDF_PROCESS_PER_CPI WHERE WDF_PROCESS_PER_CPI.PROCESS_ID = " + idProcess.ToString() + " ORDER BY WDF_PROCESS_PER_CPI.DATECREATION DESC LIMIT 1";
            // What is cached and returned is the text Helper.HelperSQLConcat produces from this
            // query, not the query itself.
            _connexionStringDic.Add(idProcess, Helper.HelperSQLConcat(_dataAccess, idPlatform, false, null, null, "", "", "", ""));
            return _connexionStringDic[idProcess];
        }

        /// <summary>
        /// Retreive from the database the history of the processes with a specified name
        /// </summary>
        /// <param name="processName">Name of the process</param>
        /// <param name="visibleProcessIdList">List of visible process for the process sueprvisor</param>
        /// <param name="removeTest">if true, don't list test processes</param>
        /// <returns>The list of the specified process version</returns>
        /// This dataset contains the table "PROCESS_HISTORIC".
        public DataSet GetProcessVersionsFromName(string processName, string visibleProcessIdList, bool removeTest)
        {
            string query = null;
            Hashtable htSqlParams = new Hashtable();

            // A null list counts as empty, and pieces that are not numbers are dropped. With no id
            // left the list becomes IN (NULL), which matches no row, so the result table is empty.
            string idList = ToIdList((visibleProcessIdList ?? string.Empty).Split(','));
            // VISIBLE is YES for versions that sit in a folder (FLD_ID not null) and NO otherwise.
            // Rows come back oldest version first.
            query = "SELECT PROCESS_ID AS HIST_PROCESS_ID,Version,PROCESS_NAME,DESCRIPTION,DECODE(FLD_ID,NULL,'NO','YES') AS VISIBLE FROM WDF_PROCESS WHERE PROCESS_ID IN (" + (idList.Length > 0 ? idList : "NULL") + ") " + (removeTest ? "AND STD_NAME <> 'TEST' " : "") + "AND PROCESS_NAME=:PROCESS_NAME ORDER BY Version";
            htSqlParams.Add(Const.PARAM_PROCESS_NAME, processName);
            return _dataAccess.ExecuteQuery(query, htSqlParams, "PROCESS_HISTORIC");
        }

        /// <summary>
        /// Retreive the process id by the process name and version
        /// </summary>
        /// <param name="processName">The name of the process</param>
        /// <param name="processVersion">The version of the process</param>
        /// <param name="removeTest">TRUE if we remove the processes with the STD_NAME='TEST', FALSE otherwise</param>
        /// <returns>The process id if it exists, -1 otherwise</returns>
        public int GetProcessIdByProcessName(string processName, string processVersion, bool removeTest)
        {
            string query = null;
            int intProcessVersion = 0;
            DataView viewProcessVersion = null;
            Hashtable htSqlParams = new Hashtable();

            htSqlParams.Add(Const.PARAM_PROCESS_NAME, processName);
            // A numeric version triggers an exact name-and-version lookup, which returns -1 when
            // nothing matches. removeTest is not applied on this path.
            if (Int32.TryParse(processVersion, out intProcessVersion))
            {
                query = "SELECT PROCESS_ID FROM WDF_PROCESS WHERE PROCESS_NAME=:PROCESS_NAME AND Version=:Version";
                htSqlParams.Add(Const.PARAM_PROCESS_VERSION, intProcessVersion);
                return DataAccess.GetInt32FieldValue(_dataAccess.ExecuteScalar(query, htSqlParams), -1);
            }

            // Otherwise every version of the name is read, newest first, and the first row that
            // meets a status rule wins.
            query = "SELECT PROCESS_ID,Version,STD_NAME FROM WDF_PROCESS WHERE PROCESS_NAME=:PROCESS_NAME " + (removeTest ? "AND STD_NAME <> 'TEST' " : "") + "ORDER BY Version DESC";
            viewProcessVersion = _dataAccess.ExecuteQuery(query, htSqlParams, "PROCESS_INFORMATION").Tables["PROCESS_INFORMATION"].DefaultView;
            // Priority runs ENACTIVE, then ACTIVE, then any version, taking the highest version
            // each time. Versions 3 (TEST), 2 (ACTIVE) and 1 (ENACTIVE) return version 1's id.
            // With no ENACTIVE or ACTIVE row and removeTest false, version 3's id is returned.
            viewProcessVersion.RowFilter = "STD_NAME='ENACTIVE'";
            if (viewProcessVersion.Count > 0)
            {
                return System.Convert.ToInt32(viewProcessVersion[0]["PROCESS_ID"]);
            }
            viewProcessVersion.RowFilter = "STD_NAME='ACTIVE'";
            if (viewProcessVersion.Count > 0)
            {
                return System.Convert.ToInt32(viewProcessVersion[0]["PROCESS_ID"]);
            }
            // Clearing the filter restores all rows, still newest first.
            viewProcessVersion.RowFilter = string.Empty;
            if (viewProcessVersion.Count > 0)
            {
                return System.Convert.ToInt32(viewProcessVersion[0]["PROCESS_ID"]);
            }
            // Returns -1 when the name has no version at all.
            return -1;
        }

        /// <summary>
        /// Retreive the process name by the process id
        /// </summary>
        /// <param name="processId">The id of the process</param>
        /// <returns>The name of the process</returns>
        /// This dataset contains the field "processname".
        public string GetProcessNameById(int processId)
        {
            string query = "";
            Hashtable htSqlParams = new Hashtable();

            query = "SELECT PROCESS_NAME FROM WDF_PROCESS WHERE PROCESS_ID=:PROCESS_ID";
            htSqlParams.Add(Const.PARAM_PROCESS_ID, processId);
            // The direct cast accepts only a string or null; any other result type throws
            // InvalidCastException.
            return (string) _dataAccess.ExecuteScalar(query, htSqlParams);
        }

        /// <summary>
        /// Retreive the process description by the process id
        /// </summary>
        /// <param name="processId">The id of the process</param>
        /// <returns>The description of the process</returns>
        /// This dataset contains the field "description".
        public string GetProcessDescriptionById(int processId)
        {
            string query = "";
            Hashtable htSqlParams = new Hashtable();

            query = "SELECT DESCRIPTION FROM WDF_PROCESS WHERE PROCESS_ID=:PROCESS_ID";
            htSqlParams.Add(Const.PARAM_PROCESS_ID, processId);
            // as string turns any non-string result, DBNull included, into null, where
            // GetProcessNameById would throw.
            return _dataAccess.ExecuteScalar(query, htSqlParams) as string;
        }

        /// <summary>
        /// Retreive the informations about an operator
        /// </summary>
        /// <param name="userId">The id of the user</param>
        /// <param name="firstName">The first name of the user</param>
        /// <param name="lastName">The last name of the user</param>
        /// <returns>The informations about an operator</returns>
        public DataSet GetUserInformations(string[] selectedColumns, int userId, string firstName, string lastName)
        {
            string sqlSelect = null;
            string query = null;
            Hashtable htSelectedColumns = null;
            Hashtable htSqlParams = null;

            htSelectedColumns = new Hashtable();
            htSqlParams = new Hashtable();
            if (selectedColumns == null)
            {
                // With no column list, every column of the view is selected.
                sqlSelect = "*";
            }
            else
            {
                foreach (string columnName in selectedColumns)
                {
                    // A requested NAME column becomes the * key. A repeated column name, or NAME
                    // given twice, makes Hashtable.Add throw.
                    if (columnName == "NAME")
                    {
                        htSelectedColumns.Add("*", null);
                    }
                    else
                    {
                        htSelectedColumns.Add(columnName, null);
                    }
                }
                sqlSelect = _dataAccess.BuildSelectStatement(htSelectedColumns);
            }

            query = "SELECT " + sqlSelect + " FROM WDFVIW_RS_USERINFO WHERE ID = :" + Const.PARAM_USER_ID + " ";
            // A null name is matched with IS NULL rather than LIKE. A non-null name is used as a
            // LIKE pattern as given, so it matches exactly unless it carries its own wildcards.
            if (lastName == null)
            {
                query += "AND LAST_NAME IS NULL ";
            }
            else
            {
                query += "AND LAST_NAME LIKE :LAST_NAME ";
            }

            if (firstName == null)
            {
                query += "AND FIRST_NAME IS NULL ";
            }
            else
            {
                query += "AND FIRST_NAME LIKE :FIRST_NAME";
            }

            // All three parameters are added even when a name is null and its placeholder was left
            // out of the SQL.
            htSqlParams.Add(Const.PARAM_USER_ID, userId);
            htSqlParams.Add(Const.PARAM_FIRSTNAME, firstName);
            htSqlParams.Add(Const.PARAM_LASTNAME, lastName);

            return _dataAccess.ExecuteQuery(query, htSqlParams, "USER_INFO");
        }

        /// <summary>
        /// Builds COMMON_RD_LIST from the data items in selectedRd's first table, with one count
        /// column, DTL1 to DTLn, per table in rdOfProcess. With isGroupedByName, rows with the same
        /// display key are merged and their counts summed per column.
        /// </summary>
        internal DataSet GetCommonProcessDataList(DataSet selectedRd, DataSet rdOfProcess, bool isGroupedByName)
        {
            DataTable dtDataList = null;
            DataSet dataSet = null;
            DataSet commonRdList = null;
            DataRow row;
            IEnumerator ie, ie2;
            DataRowView rd, rdop;
            // Created only when grouping. Maps a display key to its counts, indexed by table
            // number starting at 1.
            Dictionary<string, Dictionary<int, int>> dategories = null;
            int i = -1;
            bool isFindOp = false;
            // Set as soon as any selected item has data type 17. From then on the grouping treats
            // every row's key as carrying enum text.
            bool presence = false;

            if (isGroupedByName)
            {
                dategories = new Dictionary<string, Dictionary<int, int>>();
            }

            dtDataList = new DataTable("COMMON_RD_LIST");
            dtDataList.Columns.Add("PROCESS_DATAITEMID", typeof(Int32));
            dtDataList.Columns.Add("DATAITEM_NAME", typeof(System.String));
            dtDataList.Columns.Add("DATAITEM_ID", typeof(System.String));
            dtDataList.Columns.Add("MAX(PROCESS_NAME)", typeof(System.String));
            dtDataList.Columns.Add("DATAITEM_DATATYPE", typeof(Int32));
            dtDataList.Columns.Add("DATAITEM_ENUM_VALUES", typeof(System.String));

            // DTL columns are numbered from 1 up to the table count, matching each table's
            // position in rdOfProcess.
            i = 1;
            while (i <= rdOfProcess.Tables.Count)
            {
                dtDataList.Columns.Add("DTL" + i, typeof(Int32));
                i++;
            }

            ie = selectedRd.Tables[0].DefaultView.GetEnumerator();
            while (ie.MoveNext())
            {
                rd = (DataRowView)ie.Current;
                row = dtDataList.NewRow();
                row["PROCESS_DATAITEMID"] = DataAccess.GetInt32FieldValue(rd, "PROCESS_DATAITEMID", 0);
                // Type 17 keeps the enum values wrapped as " (values)". Type 18 appends
                // DATAITEM_ID to the shown name. Other types keep the plain name and copy the data
                // type. DATAITEM_DATATYPE stays null for types 17 and 18.
                if (DataAccess.GetFieldValue(rd, "DATAITEM_DATATYPE", "").ToString() == "17")
                {
                    row["DATAITEM_NAME"] = DataAccess.GetStringFieldValue(rd, "DATAITEM_NAME", "");
                    row["MAX(PROCESS_NAME)"] = DataAccess.GetStringFieldValue(rd, "DATAITEM_NAME", "");
                    row["DATAITEM_ENUM_VALUES"] = " (" + DataAccess.GetStringFieldValue(rd, "DATAITEM_ENUM_VALUES", "") + ")";
                    presence = true;
                }
                else if (DataAccess.GetFieldValue(rd, "DATAITEM_DATATYPE", "").ToString() == "18")
                {
                    row["DATAITEM_NAME"] = DataAccess.GetStringFieldValue(rd,"DATAITEM_NAME","") + " " + DataAccess.GetStringFieldValue(rd,"DATAITEM_ID","");
                    row["MAX(PROCESS_NAME)"] = DataAccess.GetStringFieldValue(rd, "DATAITEM_NAME", "");
                    row["DATAITEM_ID"] = DataAccess.GetStringFieldValue(rd,"DATAITEM_ID","");
                }
                else
                {
                    row["DATAITEM_NAME"] = DataAccess.GetStringFieldValue(rd, "DATAITEM_NAME", "");
                    row["MAX(PROCESS_NAME)"] = DataAccess.GetStringFieldValue(rd, "DATAITEM_NAME", "");
                    if (DataAccess.GetFieldValue(rd, "DATAITEM_DATATYPE", 0).ToString() != "")
                    {
                        row["DATAITEM_DATATYPE"] = DataAccess.GetInt32FieldValue(rd, "DATAITEM_DATATYPE", 0);
                    }
                }

                i = 1;
                // For each table, the count comes from the row with the same PROCESS_DATAITEMID,
                // read from its WDFCOUNT(PROCESS_DATAITEMID) column.
                foreach (DataTable rdop_dataTable in rdOfProcess.Tables)
                {
                    ie2 = rdop_dataTable.DefaultView.GetEnumerator();
                    isFindOp = false;
                    while (ie2.MoveNext())
                    {
                        rdop = (DataRowView)ie2.Current;
                        if (DataAccess.GetInt32FieldValue(rdop, "PROCESS_DATAITEMID", 0) == (int)row["PROCESS_DATAITEMID"])
                        {
                            row["DTL" + i] = DataAccess.GetInt32FieldValue(rdop, "WDFCOUNT(PROCESS_DATAITEMID)", 0);
                            isFindOp = true;
                            break;
                        }
                        else if (DataAccess.GetInt32FieldValue(rdop, "PROCESS_DATAITEMID", 0) > (int)row["PROCESS_DATAITEMID"])
                        {
                            break;
                        }
                    }
                    // A missing id gets 0, so every DTL cell holds an int and the (int) casts in
                    // the grouping below never meet DBNull.
                    if (!isFindOp)
                    {
                        row["DTL" + i] = 0;
                    }
                    i++;
                }

                dtDataList.Rows.Add(row);
            }
            dataSet = new DataSet();
            // ToTable copies the rows in DATAITEM_NAME order and keeps the table name
            // COMMON_RD_LIST, which the grouping step looks up by name.
            dtDataList.DefaultView.Sort = "DATAITEM_NAME";
            dataSet.Tables.Add(dtDataList.DefaultView.ToTable());

            if (isGroupedByName)
            {
                foreach (DataRow rcData in dataSet.Tables["COMMON_RD_LIST"].Rows)
                {
                    // With presence set, the key joins name and enum text. Name Color with enum "
                    // (red,blue)" gives "Color ( (red,blue))", and a row without enum values gives
                    // "Size ()".
                    if (presence)
                    {
                        if (dategories.ContainsKey(rcData["DATAITEM_NAME"].ToString() + " (" + rcData["DATAITEM_ENUM_VALUES"].ToString() + ")"))
                        {
                            for (int kkk = 1; kkk <= rdOfProcess.Tables.Count; kkk++)
                            {
                                // Counts for a repeated key are summed per table: two rows named
                                // Amount with DTL1 of 2 and 3 yield 5.
                                dategories[rcData["DATAITEM_NAME"].ToString() + " (" + rcData["DATAITEM_ENUM_VALUES"].ToString() + ")"][kkk] = dategories[rcData["DATAITEM_NAME"].ToString() + " (" + rcData["DATAITEM_ENUM_VALUES"].ToString() + ")"][kkk] + (int)rcData["DTL" + kkk];
                            }
                        }
                        else
                        {
                            dategories.Add(rcData["DATAITEM_NAME"].ToString() + " (" + rcData["DATAITEM_ENUM_VALUES"].ToString() + ")", new Dictionary<int, int>());
                            for (int j = 1; j <= rdOfProcess.Tables.Count; j++)
                            {
                                dategories[rcData["DATAITEM_NAME"].ToString() + " (" + rcData["DATAITEM_ENUM_VALUES"].ToString() + ")"].Add(j, (int)rcData["DTL" + j]);
                            }
                        }
                    }
                    else
                    {
                        if (dategories.ContainsKey(rcData["DATAITEM_NAME"].ToString()))
                        {
                            for (int kkk = 1; kkk <= rdOfProcess.Tables.Count; kkk++)
                            {
                                dategories[rcData["DATAITEM_NAME"].ToString()][kkk] = dategories[rcData["DATAITEM_NAME"].ToString()][kkk] + (int)rcData["DTL" + kkk];
                            }
                        }
                        else
                        {
                            dategories.Add(rcData["DATAITEM_NAME"].ToString(), new Dictionary<int, int>());
                            for (int j = 1; j <= rdOfProcess.Tables.Count; j++)
                            {
                                dategories[rcData["DATAITEM_NAME"].ToString()].Add(j, (int)rcData["DTL" + j]);
                            }
                        }
                    }
                }
                commonRdList = new DataSet();
                dtDataList = new DataTable("COMMON_RD_LIST");
                dtDataList.Columns.Add("DATAITEM_NAME", typeof(System.String));
                // The enum column appears in the grouped table only when presence is set.
                if (presence)
                {
                    dtDataList.Columns.Add("DATAITEM_ENUM_VALUES", typeof(System.String));
                }
                i = 1;
                while (i <= rdOfProcess.Tables.Count)
                {
                    dtDataList.Columns.Add("DTL" + i, typeof(Int32));
                    i++;
                }

                foreach (string k in dategories.Keys)
                {
                    row = dtDataList.NewRow();
                    if (presence)
                    {
                        // The key is split back apart. The name runs up to the first space, so a
                        // name containing a space keeps only its first word. The enum text starts
                        // after the first "(" and stops before the last character, so "Color (
                        // (red,blue))" gives " (red,blue)" and "Size ()" gives an empty string.
                        row["DATAITEM_NAME"] = k.Substring(0, k.IndexOf(' '));
                        row["DATAITEM_ENUM_VALUES"] = k.Substring(k.IndexOf('(') + 1, k.Length - k.IndexOf('(') - 2);
                    }
                    else
                    {
                        row["DATAITEM_NAME"] = k;
                    }

                    i = 1;
                    while (i <= rdOfProcess.Tables.Count)
                    {
                        row["DTL" + i] = dategories[k][i];
                        i++;
                    }
                    dtDataList.Rows.Add(row);
                }

                commonRdList.Tables.Add(dtDataList);
                // The grouped table replaces the ungrouped one in the returned DataSet.
                dataSet = commonRdList;
            }
            return dataSet;
        }

        #region "Queries for supervisor filters"

        /// <summary>
        /// Apply supervisor filters and retrieve the requesters.
        /// </summary>
        /// <param name="processId">The process.</param>
        /// <param name="requester">The requester.</param>
        /// <param name="processInTest">The period of the test/genuine processes instances.</param>
        /// <param name="dateFrom">To arrival date.</param>
        /// <param name="dateTo">From arrival date.</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">True if the process supervisor has no access on some of the process the user is supervisor .</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">The SQL query to get the process that the supervisor user has access</param>
        /// <returns>
        /// The requesters.
        /// </returns>
        /// This dataset contains the table "PROCESS_REQUESTER".
        public DataSet GetRequesters(int processId, string requester, string processInTest, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string upperRequester = null;
            string sqlQueryProcessSuperList = null;
            Hashtable htSqlParams = null;
            DataSet dsResult = null;
            bool initiateTransaction = false;

            // Uses the same SQL Server read-uncommitted pattern as the lead checks, committed in
            // the finally block.
            initiateTransaction = !_dataAccess.IsActiveTransaction;
            if (initiateTransaction && _dataAccess.ProviderDbms == Dbms.SQLServer)
            {
                _dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {

            // Both branches look for the same requester rows. The limited-access branch also
            // matches the combined "LAST FIRST" name, writes every value into the SQL text and
            // adds the caller's supervisor condition.
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // "*" becomes the SQL wildcard, and the text is uppercased and wrapped in %...%,
                // so "du*nd" becomes "%DU%ND%". Quotes are doubled because the value goes straight
                // into string literals. requester must be non-null.
                upperRequester = "%" + requester.Replace("*", "%").Replace("'", "''").ToUpper() + "%";

                sqlQueryProcessSuperList = "SELECT UPPER(COALESCE(USER_INFORMATION.LAST_NAME,'') || ' ' || COALESCE(USER_INFORMATION.FIRST_NAME,'')) AS REQUESTER, COUNT(WDF_PROCESS_INSTANCE.PI_INSTANCE_ID) AS prCount ,MIN(WDF_PROCESS_INSTANCE.STARTDATE) AS DATING_DEBUT FROM WDF_PROCESS_INSTANCE LEFT OUTER JOIN USER_INFORMATION ON USER_INFORMATION.ID=WDF_PROCESS_INSTANCE.REQUESTERID WHERE (((UPPER(USER_INFORMATION.LAST_NAME) LIKE '" + upperRequester + "') OR (UPPER(USER_INFORMATION.FIRST_NAME) LIKE '" + upperRequester + "')) OR (UPPER(COALESCE(USER_INFORMATION.LAST_NAME,'') || ' ' || COALESCE(USER_INFORMATION.FIRST_NAME,'')) LIKE '" + upperRequester + "'";
                // The two provider branches build the same condition and differ only in the
                // whitespace before OR.
                if (_dataAccess.ProviderDbms == Dbms.Oracle)
                {
                    sqlQueryProcessSuperList += " OR (WDF_PROCESS_INSTANCE.REQUESTERID=-1 AND UPPER(WDF_PROCESS_INSTANCE.REQUESTER) LIKE '" + upperRequester + "')))";
                }
                else
                {
                    sqlQueryProcessSuperList += "OR (WDF_PROCESS_INSTANCE.REQUESTERID=-1 AND UPPER(WDF_PROCESS_INSTANCE.REQUESTER) LIKE '" + upperRequester + "')))";
                }

                sqlQueryProcessSuperList += " AND WDF_PROCESS_INSTANCE.PROCESS_ID=" + processId.ToString() + " ";
                // A processInTest of A, in any case, applies no GENUINE filter; any other value is
                // matched against GENUINE. processInTest must be non-null.
                if (!processInTest.Equals("A", StringComparison.OrdinalIgnoreCase))
                {
                    sqlQueryProcessSuperList += " AND WDF_PROCESS_INSTANCE.GENUINE='" + processInTest.Replace("'", "''") + "'";
                }
                // sqlQueryProcessInstancesForSupervisor is placed inside parentheses as a
                // condition, so it must be a complete boolean SQL expression.
                sqlQueryProcessSuperList += " AND (" + sqlQueryProcessInstancesForSupervisor + ") ";
                // DateTime.MinValue leaves a bound open. The start bound is inclusive and the end
                // bound exclusive.
                if (dateFrom != DateTime.MinValue)
                {
                    sqlQueryProcessSuperList += " AND WDF_PROCESS_INSTANCE.STARTDATE >= " + Helper.SQLDateFormat(_dataAccess.ProviderName, dateFrom) + " ";
                }
                if (dateTo != DateTime.MinValue)
                {
                    sqlQueryProcessSuperList += " AND WDF_PROCESS_INSTANCE.STARTDATE < " + Helper.SQLDateFormat(_dataAccess.ProviderName, dateTo) + " ";
                }
                // Rows are grouped per requester name, each with its instance count and earliest
                // start date.
                sqlQueryProcessSuperList += " GROUP BY REQUESTER ORDER BY REQUESTER ASC";
                // Everything is already written into the text, so the query runs without
                // parameters.
                dsResult = _dataAccess.ExecuteQueryDirect(sqlQueryProcessSuperList, "PROCESS_REQUESTER");
            }
            else
            {
                // Quotes are not doubled here, because the pattern is passed as a parameter rather
                // than written into the SQL.
                upperRequester = "%" + requester.Replace("*", "%").ToUpper() + "%";

                sqlQueryProcessSuperList = "SELECT UPPER(COALESCE(USER_INFORMATION.LAST_NAME,'') || ' ' || COALESCE(USER_INFORMATION.FIRST_NAME,'')) AS REQUESTER";
                sqlQueryProcessSuperList += ", COUNT(WDF_PROCESS_INSTANCE.PI_INSTANCE_ID) AS prCount";
                sqlQueryProcessSuperList += " ,MIN(WDF_PROCESS_INSTANCE.STARTDATE) AS DATING_DEBUT";
                sqlQueryProcessSuperList += " FROM WDF_PROCESS_INSTANCE LEFT OUTER JOIN USER_INFORMATION ON USER_INFORMATION.ID=WDF_PROCESS_INSTANCE.REQUESTERID WHERE (((UPPER(USER_INFORMATION.LAST_NAME) LIKE :RequesterName) OR (UPPER(USER_INFORMATION.FIRST_NAME) LIKE :RequesterName)) OR (WDF_PROCESS_INSTANCE.REQUESTERID=-1 ";
                if (_dataAccess.ProviderDbms == Dbms.Oracle)
                {
                    sqlQueryProcessSuperList += " AND UPPER(WDF_PROCESS_INSTANCE.REQUESTER) LIKE  :RequesterName ))";
                }
                else
                {
                    sqlQueryProcessSuperList += " AND UPPER(WDF_PROCESS_INSTANCE.REQUESTER) LIKE :RequesterName))";
                }

                sqlQueryProcessSuperList += " AND WDF_PROCESS_INSTANCE.PROCESS_ID=:ProcessId ";
                htSqlParams = new Hashtable();
                if (!processInTest.Equals("A", StringComparison.OrdinalIgnoreCase))
                {
                    sqlQueryProcessSuperList += " AND WDF_PROCESS_INSTANCE.GENUINE=:Genuine";
                    htSqlParams.Add("Genuine", processInTest);
                }
                // Both date parameters are added even when a bound is open and its placeholder is
                // absent from the SQL.
                htSqlParams.Add(Const.PARAM_DATE_FROM, dateFrom);
                htSqlParams.Add(Const.PARAM_DATE_TO, dateTo);
                htSqlParams.Add(Const.PARAM_REQUESTER_NAME, upperRequester);
                htSqlParams.Add("ProcessId", processId);
                if (dateFrom != DateTime.MinValue)
                {
                    sqlQueryProcessSuperList += " AND WDF_PROCESS_INSTANCE.STARTDATE >=:dateFrom";
                }
                if (dateTo != DateTime.MinValue)
                {
                    sqlQueryProcessSuperList += " AND WDF_PROCESS_INSTANCE.STARTDATE <:dateTo";
                }
                sqlQueryProcessSuperList += " GROUP BY REQUESTER ORDER BY REQUESTER ASC";
                dsResult = _dataAccess.ExecuteQuery(sqlQueryProcessSuperList, htSqlParams, "PROCESS_REQUESTER");
            }

            }
            finally
            {
            if (initiateTransaction && _dataAccess.ProviderDbms == Dbms.SQLServer)
            {
                _dataAccess.CommitTransaction();
            }
            }
            return dsResult;
        }
        #endregion

        /// <summary>
        /// Keeps only the numeric ids of the list, joined by commas, so they can be put into a query.
        /// </summary>
        private static string ToIdList(IEnumerable ids)
        {
            List<string> numericIds = new List<string>();
            if (ids != null)
            {
                foreach (object id in ids)
                {
                    int value;
                    // Each element is trimmed and parsed as Int32, so {"3", " 10 ", "x", null}
                    // gives "3,10", and values outside the Int32 range are dropped too. A null or
                    // all-invalid input returns an empty string.
                    if (id != null && Int32.TryParse(id.ToString().Trim(), out value))
                    {
                        // Writing the parsed number rather than the input turns " 007" into "7".
                        numericIds.Add(value.ToString());
                    }
                }
            }
            return String.Join(",", numericIds.ToArray());
        }
    }
}
