/*
 * Runs read-only report queries against the workflow tables (processes, folders, categories,
 * relevant data, instances and requesters) through the abstract DataAccess supplied by a derived
 * class. It shapes the results into DataSets, DataTables, Hashtables or formatted text.
 * Comma-separated ID lists from callers pass through ToIdList, which re-parses each part as an
 * integer before it is spliced into IN clauses. Several queries open a ReadUncommitted transaction
 * only when none is active and commit it in a finally block, leaving a caller's own transaction
 * alone. GetRelevantData relies on GetReldataForProcess, which caches each process's relevant-data
 * ID list in reldataByProcess.
 */
using Selnotec.My.Data;
using Selnotec.My.Text;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;

namespace Selnotec.Workflow.Processes.Runtime
{
    public abstract class ReportManager
    {
        /// <summary>
        /// Created on first use in GetReldataForProcess and never cleared, so it lives as long as
        /// this instance.
        /// </summary>
        private Dictionary<int, string> reldataByProcess;     // list of linked reldataId for each process (processId, reldataIdList)

        #region Protected properties

        /// <summary>
        /// Every query in this class runs through this object, and its IsActiveTransaction state
        /// decides whether a method opens its own read transaction.
        /// </summary>
        internal abstract DataAccess DataAccess { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Flattens a sequence of IDs into a comma-separated list for SQL IN clauses. Each element
        /// is turned into invariant text and split on commas, so one element may hold several IDs.
        /// Every part is trimmed, parsed as an Int32 and written back in invariant form. Example:
        /// elements "3, 7" and 12 give "3,7,12". A part that is not an integer, including the empty
        /// part from null, "" or a trailing comma, makes int.Parse throw FormatException. An empty
        /// sequence returns an empty string.
        /// </summary>
        private static string ToIdList(IEnumerable ids)
        {
            var list = new List<string>();
            foreach (var id in ids)
            {
                foreach (var part in Convert.ToString(id, CultureInfo.InvariantCulture).Split(','))
                {
                    list.Add(int.Parse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                }
            }
            return string.Join(",", list);
        }

        /// <summary>
        /// Turns a duration in seconds into text made of at most two units, largest first. Each
        /// unit is a number followed directly by its label, so the labels carry their own spacing.
        /// Convert.ToInt32 uses banker's rounding, so any value from -0.5 to 0.5 inclusive yields
        /// "0" plus labelSecond. Years, when present, and months always take a slot. Days, hours,
        /// minutes and seconds are added only while fewer than two units have been written.
        /// </summary>
        public string FormatDuration(double duration, string labelSecond, string labelMinute, string labelHour,
            string labelDay, string labelMonth, string labelYear)
        {
            var result = string.Empty;
            var timeMultiple = 1;

            if (Convert.ToInt32(duration) != 0)
            {
                // timeMultiple is 1, so this step only rounds to 15 decimal places, and the value
                // is still treated as seconds below.
                duration = Math.Round(duration, 15) * timeMultiple;

                // The duration is applied to the current UTC time so that months and days can be
                // measured against real calendar dates. AddSeconds throws
                // ArgumentOutOfRangeException if the result falls outside the DateTime range.
                var sinceDate = DateTime.UtcNow;
                var calendarNow = sinceDate.AddSeconds(duration);
                var timeNow = calendarNow - sinceDate;

                // These components come from the whole span. Hours, Minutes and Seconds are the
                // remainders within a day, while Days is recomputed further down after years and
                // months are taken off.
                var seconds = timeNow.Seconds;
                var minutes = timeNow.Minutes;
                var hours = timeNow.Hours;
                var days = timeNow.Days;

                int divider;
                // divider counts months by comparing month numbers only, wrapping across the year
                // end. From November to February it gives 12 - 11 + 2 = 3. The year parts of the
                // two dates are not compared.
                if (calendarNow.Month >= sinceDate.Month)
                    divider = calendarNow.Month - sinceDate.Month;
                else
                    divider = 12 - sinceDate.Month + calendarNow.Month;

                // A month that is not complete yet (end day earlier than start day) is not
                // counted. From 31 January to 2 March the count drops from 2 to 1.
                if (divider > 0 && calendarNow.Day < sinceDate.Day)
                    divider -= 1;

                // Years use a fixed 365-day year of 31,536,000 seconds, not the calendar. For
                // example, 40,000,000 seconds gives floor(1.268...) = 1.
                var years = Convert.ToInt32(Math.Floor(duration / 3.1536e+7));
                var labelCount = 0;

                if (years > 0)
                {
                    result += years.ToString() + labelYear;
                    labelCount += 1;
                }

                if (divider > 0)
                {
                    result += divider.ToString() + labelMonth;
                    labelCount += 1;
                }

                // These are the days left over after the counted years and months are subtracted
                // from the end date. Example for 3,700 seconds within one month: years 0, divider
                // 0, days 0, hours 1, minutes 1, seconds 40. Hour and minute fill the two slots,
                // so the seconds are dropped and the result is "1" + labelHour + "1" +
                // labelMinute.
                days = (calendarNow - sinceDate.AddYears(years).AddMonths(divider)).Days;
                if (days > 0 && labelCount < 2)
                {
                    result += days.ToString() + labelDay;
                    labelCount += 1;
                }

                if (hours > 0 && labelCount < 2)
                {
                    result += hours.ToString() + labelHour;
                    labelCount += 1;
                }

                if (minutes > 0 && labelCount < 2)
                {
                    result += minutes.ToString() + labelMinute;
                    labelCount += 1;
                }

                if (seconds > 0 && labelCount < 2)
                {
                    result += seconds.ToString() + labelSecond;
                }
            }
            else
            {
                result = "0" + labelSecond;
            }
            return result;
        }

        /// <summary>
        /// Returns every WFCATEGORY row with ID, name and description in a table named WFCATEGORY,
        /// with no ordering requested.
        /// </summary>
        public DataSet GetCategories()
        {
            var strQuery = "SELECT ID_CATEGORY, NAME, DESCRIPTION FROM WFCATEGORY";
            return DataAccess.ExecuteQuery(strQuery, "WFCATEGORY");
        }

        public DataSet GetCategory(int categoryId)
        {
            // The ID is bound as the @ID_CATEGORY parameter rather than concatenated into the
            // text.
            var arguments = new Hashtable { { "@ID_CATEGORY", categoryId } };
            var strQuery = "SELECT NAME, DESCRIPTION FROM WFCATEGORY WHERE ID_CATEGORY=@ID_CATEGORY";
            return DataAccess.ExecuteQuery(strQuery, arguments, "WFCATEGORY");
        }

        /// <summary>
        /// Maps every folder ID to its name, reading the rows in name order. A missing ID defaults
        /// to 0 and a missing name to an empty string. Hashtable.Add throws ArgumentException if
        /// two rows give the same ID, including two rows whose ID is null. Hashtable keeps no
        /// order, so the name ordering does not survive into the result.
        /// </summary>
        public Hashtable GetAllFoldersForAdminUser()
        {
            var folders = new Hashtable();
            var sqlSelectFolders = "SELECT ID_FOLDER, NAME FROM WFFOLDER ORDER BY NAME";
            var dsFolders = DataAccess.ExecuteQuery(sqlSelectFolders, "FOLDERS");

            // With no folder rows, the empty Hashtable is returned directly.
            if (dsFolders.Tables["FOLDERS"].Rows.Count <= 0)
                return folders;

            var dvFolders = dsFolders.Tables["FOLDERS"].DefaultView;
            var it = dvFolders.GetEnumerator();
            while (it.MoveNext())
            {
                var currentItem = (DataRowView)it.Current;
                var ID_FOLDER = DataAccess.GetInt32FieldValue(currentItem, "ID_FOLDER", 0);
                var nameFolder = DataAccess.GetStringFieldValue(currentItem, "NAME", string.Empty);

                folders.Add(ID_FOLDER, nameFolder);
            }
            return folders;
        }

        /// <summary>
        /// Lists non-DEV process versions, optionally narrowed by category, folder, visible folders
        /// and visible processes, and returns the WFPROCESS table. Folder and category IDs from the
        /// filters go in as parameters. The visible-ID lists are spliced in after ToIdList has
        /// re-parsed each part as an integer.
        /// </summary>
        public DataTable GetProcessesInFolderOrCategory(string filterFolder, string filterCategory,
            bool isProcessSupervisor, Hashtable visibleProcessCollection, bool isProcessManager,
            Hashtable visibleFoldersCollection, bool isDisplayCodeNames)
        {
            var arguments = new Hashtable();
            var strQuery = new StringBuilder();

            strQuery.Append(" SELECT DISTINCT WFPROCESS.ID_PROCESS, WFPROCESS.NAME, WFPROCESS.DESCRIPTION, WFPROCESS.VERSION ");
            strQuery.Append(" FROM WFPROCESS ");

            // The category test chooses between the join form and a plain WHERE; either way every
            // later filter can start with AND. An empty, null or "--" category means no category
            // filter. Any other value must parse with Convert.ToInt32, or FormatException is
            // thrown.
            if (!string.IsNullOrEmpty(filterCategory) && filterCategory != "--")
            {
                strQuery.Append(", WFPROCESS_CATEGORY ");
                strQuery.Append(" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_CATEGORY.ID_PROCESS ");
                strQuery.Append("   AND WFPROCESS_CATEGORY.ID_CATEGORY=@ID_CATEGORY ");
                strQuery.Append("   AND WFPROCESS.ID_PROCESS_STATUS<>'DEV' ");
                arguments.Add("@ID_CATEGORY", Convert.ToInt32(filterCategory));
            }
            else
            {
                strQuery.Append(" WHERE WFPROCESS.ID_PROCESS_STATUS<>'DEV' ");
            }

            // Only "--" disables the folder filter. A null filterFolder is not "--", and
            // Convert.ToInt32 of a null string returns 0, so null filters on folder 0. The
            // visible-folder list is used only when no folder is chosen and the caller is a
            // process manager.
            if (filterFolder != "--")
            {
                strQuery.Append(" AND WFPROCESS.ID_FOLDER=@ID_FOLDER ");
                arguments.Add("@ID_FOLDER", Convert.ToInt32(filterFolder));
            }
            else if (isProcessManager && visibleFoldersCollection != null)
            {
                var listId = ToIdList(visibleFoldersCollection.Keys);
                // An empty visible-folder collection adds no IN clause, so the query is then not
                // narrowed by folder at all.
                if (!string.IsNullOrEmpty(listId))
                {
                    strQuery.Append(" AND WFPROCESS.ID_FOLDER IN (" + listId + ") ");
                }
            }

            if (isProcessSupervisor)
            {
                // visibleProcessCollection must not be null when isProcessSupervisor is true,
                // since its Keys are read directly. The keys may be numbers or comma-separated ID
                // strings, and an empty collection adds no process filter.
                var listId = ToIdList(visibleProcessCollection.Keys);
                if (!string.IsNullOrEmpty(listId))
                {
                    strQuery.Append(" AND WFPROCESS.ID_PROCESS IN (" + listId + ") ");
                }
            }

            // Sorts by code name or by description as requested, and among equal values puts the
            // highest VERSION first.
            strQuery.Append(" ORDER BY " + (isDisplayCodeNames ? "WFPROCESS.NAME" : "WFPROCESS.DESCRIPTION") + " ASC, WFPROCESS.VERSION DESC ");

            var dataSet = DataAccess.ExecuteQuery(strQuery.ToString(), arguments, "WFPROCESS");
            return dataSet.Tables["WFPROCESS"];
        }

        /// <summary>
        /// Maps the folder IDs in a comma-separated string to their names. Null or empty input
        /// returns an empty Hashtable without running a query. Otherwise each part must be an
        /// integer, or ToIdList throws. Example: " 4, 9" becomes IN (4,9).
        /// </summary>
        public Hashtable GetFoldersFromIds(string foldersId)
        {
            var folders = new Hashtable();

            if (string.IsNullOrEmpty(foldersId))
                return folders;

            // GROUP BY collapses duplicate rows, so the same ID cannot reach Hashtable.Add twice
            // even if it appears twice in the input.
            var sqlQuery = " SELECT WFFOLDER.ID_FOLDER,WFFOLDER.NAME FROM WFFOLDER WHERE WFFOLDER.ID_FOLDER IN (" + ToIdList(new[] { foldersId }) + ") " +
                           "GROUP BY WFFOLDER.ID_FOLDER, WFFOLDER.NAME";

            var dataSet = DataAccess.ExecuteQuery(sqlQuery, "FoldersList");

            var dView = dataSet.Tables["FoldersList"].DefaultView;
            var it = dView.GetEnumerator();
            while (it.MoveNext())
            {
                var currentItem = (DataRowView)it.Current;
                var idFolder = DataAccess.GetInt32FieldValue(currentItem, "ID_FOLDER", 0);
                var nameFolder = DataAccess.GetStringFieldValue(currentItem, "NAME", "");
                folders.Add(idFolder, nameFolder);
            }
            return folders;
        }

        /// <summary>
        /// Returns true when at least one of the given processes has a non-null LIMIT. With one ID
        /// the query uses '=', and with several it uses an IN list. With an empty collection there
        /// is no ID filter at all, so every process is counted. A null collection throws inside
        /// ToIdList.
        /// </summary>
        public bool ProcessWithLeadTimeExists(StringCollection processesId)
        {
            // This flag is true when no transaction is open yet. Only then does this method begin
            // its own ReadUncommitted transaction and commit it in the finally block, so a
            // caller's transaction is neither committed nor changed.
            var transactionAlreadyActive = !DataAccess.IsActiveTransaction;
            if (transactionAlreadyActive)
            {
                // This query can use a large amount of ressources depending on the process count, just to make if a little better
                // with SQL Server we add the no wait flag it can results in error or deadlock
                DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            int res;
            try
            {

            var sqlQuery = "SELECT COUNT(WFPROCESS.LIMIT) AS RES FROM WFPROCESS WHERE WFPROCESS.LIMIT IS NOT NULL ";
            var idList = ToIdList(processesId);

            if (processesId.Count > 1)
                sqlQuery += "AND WFPROCESS.ID_PROCESS IN (" + idList + ") ";
            else if (processesId.Count == 1)
                sqlQuery += "AND WFPROCESS.ID_PROCESS = " + idList;

            // A null count result is read as 0 through the default of GetInt32FieldValue.
            res = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(sqlQuery, 0), 0);

            }
            finally
            {
            if (transactionAlreadyActive)
            {
                DataAccess.CommitTransaction();
            }
            }

            return res != 0;
        }


        /// <summary>
        /// Works like ProcessWithLeadTimeExists but counts activities with a non-null LIMIT that
        /// belong to the given processes. An empty collection again leaves out the ID filter, so
        /// activities of all processes are counted.
        /// </summary>
        public bool ActionWithLeadTimeExists(StringCollection processesId)
        {
            var transactionAlreadyActive = !DataAccess.IsActiveTransaction;
            if (transactionAlreadyActive)
            {
                // This query can use a large amount of ressources depending on the process count, just to make if a little better
                // with SQL Server we add the no wait flag it can results in error or deadlock
                DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            int res;
            try
            {

            var sqlQuery = "SELECT COUNT(WFACTIVITY.LIMIT) AS RES FROM WFPROCESS, WFACTIVITY WHERE WFPROCESS.ID_PROCESS = WFACTIVITY.ID_PROCESS ";
            var idList = ToIdList(processesId);

            if (processesId.Count > 1)
                sqlQuery += "AND WFPROCESS.ID_PROCESS IN (" + idList + ")";
            else if (processesId.Count == 1)
                sqlQuery += "AND WFPROCESS.ID_PROCESS = " + idList;

            // The leading space is required, because with a single ID the previous fragment ends
            // in the number with no trailing space.
            sqlQuery += " AND WFACTIVITY.LIMIT IS NOT NULL";

            res = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(sqlQuery, 0), 0);

            }
            finally
            {
            if (transactionAlreadyActive)
            {
                DataAccess.CommitTransaction();
            }
            }

            return res != 0;
        }

        /// <summary>
        /// Builds a WHERE fragment that keeps only instances whose relevant data matches the rows
        /// of the Conditions table. Each row adds an EXISTS subquery that links
        /// WFPROCESS_INST_RELDATA to the outer joinTable by ID_PROCESS_INST. All subqueries are
        /// wrapped in one " AND ( ... ) ". A null DataSet, or a missing or empty Conditions table,
        /// yields an empty string.
        /// </summary>
        public string GetConditionOnRelevantData(DataSet relevantData, string joinTable)
        {
            var firstCondition = true;
            var query = new StringBuilder();

            if (relevantData == null || !relevantData.Tables.Contains("Conditions"))
            {
                return query.ToString();
            }


            if (relevantData.Tables["Conditions"].Rows.Count > 0)
            {
                query.Append(" AND (");
                foreach (DataRow tabRow in relevantData.Tables["Conditions"].Rows)
                {
                    //if not first add operator
                    if (firstCondition)
                    {
                        firstCondition = false;
                    }
                    else
                    {
                        // The connective is taken from the row it precedes, so the first row's
                        // SQL_FILTER_CONDITION is never used. For two rows whose second holds OR,
                        // the result is " AND (EXISTS (...) OR EXISTS (...)) ".
                        query.Append(" " + tabRow["SQL_FILTER_CONDITION"] + " ");
                    }

                    query.Append("EXISTS (SELECT 1 ");
                    query.Append(" FROM WFPROCESS_INST_RELDATA, WFRELDATA, WFDATASET_VALUE ");
                    query.Append(" WHERE WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA AND ");
                    query.Append(" WFPROCESS_INST_RELDATA.ID_DATASET=WFDATASET_VALUE.ID_DATASET AND ");
                    // joinTable must name a table or alias in the outer query that has an
                    // ID_PROCESS_INST column.
                    query.Append(" WFPROCESS_INST_RELDATA.ID_PROCESS_INST=" + joinTable + ".ID_PROCESS_INST ");
                    // The row's SQL text is appended straight after the join condition with no
                    // connective, so it has to begin with its own AND or a similar clause.
                    query.Append(tabRow["SQL"]);
                    query.Append(")");
                }
                query.Append(") ");
            }
            return query.ToString();
        }

        /// <summary>
        /// Returns the non-FILE relevant data linked to a process, ordered by DISP_ORDER, in a
        /// table named RelevantData. The ID list comes from the per-instance cache in
        /// GetReldataForProcess.
        /// </summary>
        public DataSet GetRelevantData(int idProcess)
        {
            var reldataInString = " IN (" + GetReldataForProcess(idProcess) + ")";
            // An empty ID list cannot be queried as " IN ()". Instead, a DataSet holding an empty
            // RelevantData table with only a DISP_SEARCH column is returned, so callers can still
            // read that column.
            if (reldataInString == " IN ()")
            {
                //empty dataset
                var reldataDataSet = new DataSet();

                //empty datatable
                var reldataSchema = new DataTable("RelevantData");
                reldataSchema.Columns.Add("DISP_SEARCH");

                //finally fill data set with table shema
                reldataDataSet.Tables.Add(reldataSchema);
                return reldataDataSet;
            }

            // Same pattern as the lead-time checks: open a ReadUncommitted transaction only when
            // none is active, and commit it in the finally block.
            var transactionAlreadyActive = !DataAccess.IsActiveTransaction;

            if (transactionAlreadyActive)
                DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            DataSet relevantData;
            try
            {

            var strQuery = "SELECT WFRELDATA.ID_RELDATA, "
                          + " NAME, "
                          + " DESCRIPTION, "
                          + " ID_DATATYPE, "
                          + " FORMAT_STRING, "
                          + " FORMAT_CULTURE, "
                          + " FORMAT_PRECISION, "
                          + " FORMAT_TIMEZONE, "
                          + " DISP_SEARCH, "
                          + " DISP_SIZE "
                          + "  FROM WFRELDATA, WFPROCESS_RELDATA"
                          + "  WHERE WFRELDATA.ID_RELDATA " + reldataInString + " "
                          + "  AND WFRELDATA.ID_RELDATA = WFPROCESS_RELDATA.ID_RELDATA "
                          + "  AND ID_DATATYPE <> 'FILE' "
                          + "  ORDER BY DISP_ORDER";

            relevantData = DataAccess.ExecuteQuery(strQuery, "RelevantData");

            }
            finally
            {
            if (transactionAlreadyActive)
                DataAccess.CommitTransaction();
            }

            return relevantData;
        }

        public DataSet GetCommonProcessDataListForSearch(List<string> listData)
        {
            var index = 0;

            var transactionAlreadyActive = !DataAccess.IsActiveTransaction;

            if (transactionAlreadyActive)
                DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            DataSet relevantData;
            try
            {

            var args = new Hashtable();
            var whereconditions = new List<string>();

            // Hacking a little thing because an important field has been forgotten for this particular search
            var strQuery = "SELECT WFRELDATA.ID_RELDATA, " +
                                    " WFRELDATA.NAME, " +
                                    " WFRELDATA.ID_DATATYPE, " +
                                    " WFRELDATA.DESCRIPTION, " +
                                    " WFPROCESS_RELDATA.DISP_SEARCH " +
                                    " FROM WFPROCESS_RELDATA, WFRELDATA, WFPROCESS " +
                                    " WHERE WFPROCESS_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA " +
                                    "   AND WFPROCESS_RELDATA.ID_PROCESS=WFPROCESS.ID_PROCESS " +
                                    "   AND WFRELDATA.ID_DATATYPE<>'FILE' " +
                                    "   AND WFPROCESS.ID_PROCESS_STATUS<>'DEV' ";


            foreach (string name in listData)
            {
                index += 1;
                whereconditions.Add("WFRELDATA.NAME=@NAME" + index);
                args.Add("@NAME" + index, name);
            }

            // With an empty list no name filter is added, so the query returns all non-FILE
            // relevant data of non-DEV processes. The rebuild below then keeps no rows.
            if (whereconditions.Count > 0)
            {
                strQuery += " AND (" + string.Join(" OR ", whereconditions.ToArray()) + ")";
            }

            // Highest ID_RELDATA comes first, so when several rows share a name, Select below sees
            // that row first and it is the one kept.
            strQuery += " ORDER BY WFRELDATA.ID_RELDATA DESC";

            relevantData = DataAccess.ExecuteQuery(strQuery, args, "RelevantData");

            }
            finally
            {
            if (transactionAlreadyActive)
                DataAccess.CommitTransaction();
            }

            // Copy keeps both schema and rows. The rows are then cleared so the table can be
            // refilled in the caller's order.
            var relevantDataCopy = relevantData.Copy();

            relevantDataCopy.Tables[0].Rows.Clear();
            foreach (string item in listData)
            {
                // Single quotes are doubled for the DataTable filter syntax, and a null item is
                // matched as an empty name. A name listed twice produces two rows, and a name with
                // no match is left out.
                var rows = relevantData.Tables[0].Select("NAME='" + (item ?? string.Empty).Replace("'", "''") + "'");
                if (rows.Length > 0)
                {
                    var newrow = relevantDataCopy.Tables[0].NewRow();
                    newrow.ItemArray = rows[0].ItemArray;
                    // Set to 'Y' whatever DISP_SEARCH holds in the database.
                    newrow["DISP_SEARCH"] = "Y";
                    relevantDataCopy.Tables[0].Rows.Add(newrow);
                }
            }

            // Only the copy leaves the method, so the queried DataSet can be disposed here.
            relevantData.Dispose();

            return relevantDataCopy;
        }

        /// <summary>
        /// Returns the comma-separated ID_RELDATA list for a process. It queries only on the first
        /// request per process and caches the result in reldataByProcess for the life of this
        /// instance, so later database changes are not seen by the same instance. The integer ID is
        /// concatenated into the SQL text.
        /// </summary>
        private string GetReldataForProcess(int idProcess)
        {
            if (reldataByProcess == null)
            {
                reldataByProcess = new Dictionary<int, string>();
            }
            if (reldataByProcess.ContainsKey(idProcess))
            {
                return reldataByProcess[idProcess];
            }
            var sqlQuery = "SELECT ID_RELDATA "
              + "  FROM WFPROCESS_RELDATA, WFPROCESS "
              + "  WHERE WFPROCESS.ID_PROCESS=" + idProcess.ToString() + " "
              + "    AND WFPROCESS.ID_PROCESS = WFPROCESS_RELDATA.ID_PROCESS ";
            // The text is stored and returned as is. GetRelevantData wraps it in IN ( ) and treats
            // an empty string as no data.
            reldataByProcess.Add(idProcess, Reports.Helper.HelperSQLConcat(DataAccess, sqlQuery, false, "WFPROCESS_RELDATA", "ID_RELDATA", "", "", "", ", "));
            return reldataByProcess[idProcess];
        }

        /// <summary>
        /// This method returns the process version for the right given process name
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="visibleProcessIdList"></param>
        /// <param name="removeTest"> True : remove processes in test. False : don't remove process in test </param>
        /// <returns> A datatable with all the version of all the processes with the right process of name</returns>
        public DataSet GetProcessVersionsFromName(string processName, string visibleProcessIdList, bool removeTest)
        {
            // The visible ID list is re-parsed by ToIdList, so an empty or null string throws
            // FormatException rather than returning no rows. Versions come back in ascending
            // order.
            var selectSql = " SELECT VERSION FROM WFPROCESS " +
                " WHERE NAME=@processName AND ID_PROCESS_STATUS<>'DEV' " +
                "   AND ID_PROCESS IN (" + ToIdList(new[] { visibleProcessIdList }) + ") " +
                (removeTest ? " AND ID_PROCESS_STATUS<>'TEST' " : " ") +
                " ORDER BY VERSION ASC ";
            var commandHash = new Hashtable { { "@processName", processName } };
            return DataAccess.ExecuteQuery(selectSql, commandHash, "Versions");
        }
        /// <summary>
        /// This method GetProcessIdByProcessName returns the process id of the right process from the process name.
        /// If the process version is given, it returns this version.
        /// </summary>
        /// <param name="processName"> The process name</param>
        /// <param name="processVersion"> The process version</param>
        /// <param name="removeTest"> True : remove processes in test. False : don't remove process in test </param>
        /// <returns></returns>
        public int GetProcessIdByProcessName(string processName, string processVersion, bool removeTest)
        {
            var commandHash = new Hashtable { { "@NAME", processName } };
            int version;
            string strQuery;
            // A version that parses as an integer selects that exact row with no status filter.
            // DEV or TEST versions can therefore be returned on this path, and removeTest has no
            // effect. If no row matches, -1 is returned.
            if (int.TryParse(processVersion, out version))
            {
                strQuery = "SELECT ID_PROCESS FROM WFPROCESS WHERE NAME=@NAME AND VERSION=@VERSION";
                commandHash.Add("@VERSION", version);
                return DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(strQuery, commandHash), -1);
            }
            else
            {
                // Without a usable version, the candidate rows are read highest version first and
                // then searched in order of preference.
                strQuery = "SELECT ID_PROCESS, VERSION, ID_PROCESS_STATUS FROM WFPROCESS " +
                        " WHERE NAME=@NAME AND ID_PROCESS_STATUS<>'DEV'" +
                        (removeTest ? " AND ID_PROCESS_STATUS<>'TEST'" : "") + " ORDER BY VERSION DESC";
                var returnedDataSet = DataAccess.ExecuteQuery(strQuery, commandHash, "WFPROCESS");

                var tableView = returnedDataSet.Tables["WFPROCESS"].DefaultView;

                // Preference order: the highest ACTIVE version, then the highest ARCHIVE version,
                // then the highest version of any other status that passed the query. Example with
                // version 3 TEST, 2 ACTIVE and 1 ARCHIVE: the ID of version 2 is returned.
                tableView.RowFilter = "ID_PROCESS_STATUS='ACTIVE'";
                if (tableView.Count > 0)
                {
                    return Convert.ToInt32(tableView[0]["ID_PROCESS"]);
                }
                tableView.RowFilter = "ID_PROCESS_STATUS='ARCHIVE'";
                if (tableView.Count > 0)
                {
                    return Convert.ToInt32(tableView[0]["ID_PROCESS"]);
                }
                tableView.RowFilter = string.Empty;
                if (tableView.Count > 0)
                {
                    return Convert.ToInt32(tableView[0]["ID_PROCESS"]);
                }
                // No row matched in any of the three passes.
                return -1;
            }

        }

        /// <summary>
        /// This method gets the process name from a process id
        /// </summary>
        /// <param name="processId"> process id</param>
        /// <returns> the name of the process</returns>
        public string GetProcessNameById(int processId)
        {
            var strQuery = "SELECT NAME FROM WFPROCESS "
               + "  WHERE ID_PROCESS=@processId";
            var commandHash = new Hashtable
                {
                    {"@processId", processId}
                };
            // The scalar is cast directly, so a non-string result such as DBNull throws
            // InvalidCastException.
            return (string)DataAccess.ExecuteScalar(strQuery, commandHash);
        }

        /// <summary>
        /// This method gets the process description from a process id
        /// </summary>
        /// <param name="processId"> process id</param>
        /// <returns> the description of the process</returns>
        public string GetProcessDescriptionById(int processId)
        {
            var strQuery = "SELECT DESCRIPTION FROM WFPROCESS "
               + "  WHERE ID_PROCESS=@processId";
            var commandHash = new Hashtable
                {
                    {"@processId", processId}
                };
            // Uses the same direct cast as GetProcessNameById, with the same exception on a
            // non-string result.
            return (string)DataAccess.ExecuteScalar(strQuery, commandHash);
        }

        /// <summary>
        /// Generic method that build the final data results set from all users and the results data sets corresponding to each selected input processes
        /// A new column called PROCESSNAME ( " (" + name2 + ")" ) is added to the final result data tab only when SameNames parameter is true
        /// </summary>
        /// <param name="usersDataSet"> user data set coming from requester query</param>
        /// <param name="resultByUserDataSet"> results coming from query from all process input by requester. One table for each process input</param>
        /// <param name="isMergeSameNames">if process input name are different from same process name</param>
        /// <returns> final dataset with all requested infos to show in result grid data</returns>
        internal DataSet BuildFinalDataSet(DataSet usersDataSet, DataSet resultByUserDataSet, bool isMergeSameNames, bool isMatchItemByIdAndName = false)
        {
            // Created only when merging. The key is the user name, or the name plus process name,
            // and the inner dictionary maps a result column number 1..N to its running sum.
            Dictionary<string, Dictionary<int, int>> dictUserName = null; // dictionary which contains name as a key and a list of process ( int ) counter value as values
            if (isMergeSameNames)
            {
                dictUserName = new Dictionary<string, Dictionary<int, int>>();
            }

            // First build the datatable with common result !
            var resultDataTable = new DataTable("Result");
            resultDataTable.Columns.Add("ID", typeof(int));
            resultDataTable.Columns.Add("NAME", typeof(string));
            resultDataTable.Columns.Add("FIRSTNAME", typeof(string));
            resultDataTable.Columns.Add("LASTNAME", typeof(string));
            resultDataTable.Columns.Add("r3", typeof(int));
            resultDataTable.Columns.Add("PROCESSNAME", typeof(string));

            // Adds one RESULTn column per table in resultByUserDataSet, numbered in table order
            // from 1, so RESULT1 holds values from Tables[0].
            for (var i = 1; i <= resultByUserDataSet.Tables.Count; i++)
            {
                resultDataTable.Columns.Add("RESULT" + i.ToString(), typeof(int));
            }

            var usersEnum = usersDataSet.Tables[0].DefaultView.GetEnumerator();
            // Set once any user row has r3 'N'. From then on, the merge below keys every row by
            // name and process name, not only those rows.
            var containsUserGroupType = false;
            while (usersEnum.MoveNext())
            {
                var user = (DataRowView)usersEnum.Current;
                var newResultRow = resultDataTable.NewRow();
                newResultRow["ID"] = DataAccess.GetInt32FieldValue(user, "ID", 0);

                // NAME is copied into LASTNAME here, and PROCESSNAME is stored already wrapped as
                // " (name)".
                if (DataAccess.GetFieldValue(user, "r3", "").ToString() == "N") // User has been convert from group : WFG_RESOLVED_GROUP
                {
                    newResultRow["NAME"] = DataAccess.GetStringFieldValue(user, "NAME", "");
                    newResultRow["LASTNAME"] = DataAccess.GetStringFieldValue(user, "NAME", "");
                    newResultRow["PROCESSNAME"] = " (" + DataAccess.GetStringFieldValue(user, "PROCESSNAME", "") + ")";
                    containsUserGroupType = true;
                }
                else if (DataAccess.GetFieldValue(user, "r3", "").ToString() == "H") // User has a supplemental FIRSTNAME coming from task table
                {
                    // NAME becomes "NAME FIRSTNAME", and that combined value is what gets matched
                    // when isMatchItemByIdAndName is true.
                    newResultRow["NAME"] = DataAccess.GetStringFieldValue(user, "NAME", "") + " " + DataAccess.GetStringFieldValue(user, "FIRSTNAME", "");
                    newResultRow["LASTNAME"] = DataAccess.GetStringFieldValue(user, "NAME", "");
                    newResultRow["FIRSTNAME"] = DataAccess.GetStringFieldValue(user, "FIRSTNAME", "");
                }
                else
                {
                    newResultRow["NAME"] = DataAccess.GetStringFieldValue(user, "NAME", "");
                    newResultRow["LASTNAME"] = DataAccess.GetStringFieldValue(user, "NAME", "");
                    // r3 is copied only when it holds text, and GetInt32FieldValue then reads it
                    // as an integer with default 0.
                    if (DataAccess.GetFieldValue(user, "r3", 0).ToString() != "") newResultRow["r3"] = DataAccess.GetInt32FieldValue(user, "r3", 0);
                }

                var j = 1;
                foreach (DataTable dt in resultByUserDataSet.Tables)
                {
                    var viewUser = dt.DefaultView;
                    // Each input table's DefaultView keeps the last filter set here after the
                    // method returns. Matching by ID alone takes the first row with that ID.
                    // Matching by ID and name doubles single quotes for the filter syntax.
                    if (isMatchItemByIdAndName)
                        viewUser.RowFilter = "ID=" + newResultRow["ID"] + " AND NAME='" + newResultRow["NAME"].ToString().Replace("'", "''") + "'";
                    else
                        viewUser.RowFilter = "ID=" + newResultRow["ID"];
                    // Takes RESULTAT from the first matching row, or 0 when the user has no row in
                    // that table, so every RESULT cell holds an int.
                    newResultRow["RESULT" + j.ToString()] = viewUser.Count > 0 ? DataAccess.GetInt32FieldValue(viewUser[0], "RESULTAT", 0) : 0;
                    j += 1;
                }
                resultDataTable.Rows.Add(newResultRow);
            }

            // First create the dataset
            var finalDataSet = new DataSet();

            // Sort result by name
            resultDataTable.DefaultView.Sort = "NAME ASC";

            // Then add the datatable
            finalDataSet.Tables.Add(resultDataTable.DefaultView.ToTable());

            // For each item in resultDataTable fulfil information about process name and counter value!
            if (isMergeSameNames)
            {
                // For each resultDataTable row, we want to identify all the same names and increase the counter by name
                foreach (DataRow rowSourceData in finalDataSet.Tables["Result"].Rows)
                {
                    // Merges rows that share a key by adding their RESULT columns. Example: two
                    // rows named X with RESULT1 2 and 3 become one row with 5. The int casts hold
                    // because every RESULT cell was filled with an int above.
                    if (containsUserGroupType)
                    {

                        // Key format in this mode is NAME + " (" + PROCESSNAME + ")". For 'N' rows
                        // PROCESSNAME already reads " (P)", giving "X ( (P))". For other rows it
                        // is empty, giving "X ()".
                        if (dictUserName.ContainsKey(rowSourceData["NAME"] + " (" + rowSourceData["PROCESSNAME"] + ")"))
                        {
                            for (var j = 1; j <= resultByUserDataSet.Tables.Count; j++)
                            {
                                dictUserName[rowSourceData["NAME"] + " (" + rowSourceData["PROCESSNAME"] + ")"][j] = dictUserName[rowSourceData["NAME"] + " (" + rowSourceData["PROCESSNAME"] + ")"][j] + (int)rowSourceData["RESULT" + j.ToString()];
                            }
                        }
                        else
                        {
                            dictUserName.Add(rowSourceData["NAME"] + " (" + rowSourceData["PROCESSNAME"] + ")", new Dictionary<int, int>());
                            for (var j = 1; j <= resultByUserDataSet.Tables.Count; j++)
                            {
                                dictUserName[rowSourceData["NAME"] + " (" + rowSourceData["PROCESSNAME"] + ")"].Add(j, (int)rowSourceData["RESULT" + j.ToString()]);
                            }
                        }
                    }
                    else
                    {
                        if (dictUserName.ContainsKey(rowSourceData["NAME"].ToString()))
                        {
                            for (var j = 1; j <= resultByUserDataSet.Tables.Count; j++)
                            {
                                dictUserName[rowSourceData["NAME"].ToString()][j] = dictUserName[rowSourceData["NAME"].ToString()][j] + (int)rowSourceData["RESULT" + j.ToString()];
                            }
                        }
                        else
                        {
                            dictUserName.Add(rowSourceData["NAME"].ToString(), new Dictionary<int, int>());
                            for (var j = 1; j <= resultByUserDataSet.Tables.Count; j++)
                            {
                                dictUserName[rowSourceData["NAME"].ToString()].Add(j, (int)rowSourceData["RESULT" + j.ToString()]);
                            }
                        }
                    }
                }

                // The grouped table keeps only NAME, PROCESSNAME (when group rows were present)
                // and the RESULT columns. ID, FIRSTNAME, LASTNAME and r3 are dropped, and no name
                // sort is applied to the new rows.
                var finalDataSetWithNameGrouped = new DataSet();
                resultDataTable = new DataTable("Result");
                resultDataTable.Columns.Add("NAME", typeof(string));
                if (containsUserGroupType)
                {
                    resultDataTable.Columns.Add("PROCESSNAME", typeof(string));
                }

                for (var i = 1; i <= resultByUserDataSet.Tables.Count; i++)
                {
                    resultDataTable.Columns.Add("RESULT" + i.ToString(), typeof(int));
                }

                foreach (var nameElem in dictUserName.Keys)
                {
                    var dtRow = resultDataTable.NewRow();
                    if (containsUserGroupType)
                    {
                        // The key is split back at its first " (", so the name itself must contain
                        // no " (". For "X ( (P))" the first '(' is at index 2 and the length is 8,
                        // so PROCESSNAME is Substring(3, 8 - 2 - 2 = 4) = " (P)". For "X ()" it is
                        // Substring(3, 0) = "".
                        dtRow["NAME"] = nameElem.Substring(0, nameElem.IndexOf(" ("));
                        dtRow["PROCESSNAME"] = nameElem.Substring(nameElem.IndexOf('(') + 1, nameElem.Length - nameElem.IndexOf('(') - 2);
                    }
                    else
                    {
                        dtRow["NAME"] = nameElem;
                    }

                    for (var i = 1; i <= resultByUserDataSet.Tables.Count; i++)
                    {
                        dtRow["RESULT" + i.ToString()] = dictUserName[nameElem][i];
                    }
                    resultDataTable.Rows.Add(dtRow);
                }
                finalDataSetWithNameGrouped.Tables.Add(resultDataTable);
                return finalDataSetWithNameGrouped;
            }
            // Without merging, the name-sorted copy of the full table is returned.
            return finalDataSet;
        }

        /// <summary>
        /// Get all users ( requesters ) who has created our found instances for this process
        /// If no requester and/or no start date and end date are given, we need to return all users for all instances from this process
        /// </summary>
        /// <param name="processId"></param>
        /// <param name="requester">requester name</param>
        /// <param name="processInTest">if process is in test mode or not</param>
        /// <param name="dateFrom">instance start date</param>
        /// <param name="dateTo">instance end date</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">true if supervisor id is not an admin user</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">list of instances that supervisor can access this can be a sqlquery or a list of process instances ids</param>
        /// <returns>Returns all users ( requesters ) from found instances for our process</returns>
        public DataSet GetRequesters(int processId, string requester, string processInTest, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Returns the USERS rows (ID_USER, LASTNAME, FIRSTNAME) that match the requester
            // pattern and requested at least one instance of the process. Results can be narrowed
            // by test flag and open-date range, and for limited supervisors also by an instance
            // list. The limited branch builds its SQL as text and runs it with ExecuteQueryDirect;
            // the other branch binds parameters.
            var transactionAlreadyActive = !DataAccess.IsActiveTransaction;
            if (transactionAlreadyActive)
                DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            DataSet requestersDataSet;
            try
            {

            var strQuery = "";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // Using a total different sql query builder
                var formatedRequester = "%" + requester.Replace("*", "%").Replace("'", "''").ToUpper() + "%";
                // '*' becomes the SQL wildcard, and the term is uppercased and wrapped in %, so
                // "jo*n" becomes "%JO%N%". That pattern can match anywhere in the last name, first
                // name, user name or "LASTNAME FIRSTNAME". Single quotes are doubled because the
                // pattern is spliced into the text, and a null requester throws.
                strQuery = "SELECT ID_USER, LASTNAME, FIRSTNAME FROM USERS WHERE (UPPER(LASTNAME) LIKE '" + formatedRequester + "' " +
                                                                              "    OR UPPER(FIRSTNAME) LIKE '" + formatedRequester + "' " +
                                                                              "    OR UPPER(USERNAME) LIKE '" + formatedRequester + "' ";

                strQuery += " OR UPPER(LASTNAME + ' ' + FIRSTNAME) LIKE '" + formatedRequester + "') ";

                strQuery += " AND USERS.ID_USER IN (" +
                            "  SELECT WFPROCESS_INST.ID_USER_REQUESTER AS RES " +
                            " FROM WFPROCESS_INST, WFPROCESS" +
                            "  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
                            " AND WFPROCESS_INST.ID_PROCESS=" + processId.ToString() + " ";

                // "ALL" in any letter case disables the test filter. Any other value must equal
                // WFPROCESS_INST.TEST.
                if (!processInTest.Equals("ALL", StringComparison.OrdinalIgnoreCase))
                    strQuery += " AND WFPROCESS_INST.TEST='" + processInTest.Replace("'", "''") + "' ";

                // This text is inserted as is. It must be either a subquery returning
                // ID_PROCESS_INST values or a comma-separated list of them.
                strQuery += " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";

                // DateTime.MinValue means no bound. Real dates are rendered as SQL literals by the
                // DBMS-specific formatter.
                if (dateFrom != DateTime.MinValue)
                    strQuery += " AND DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " ";

                if (dateTo != DateTime.MinValue)
                    strQuery += " AND DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " ";

                // Grouping by requester makes the subquery return each requester ID once.
                strQuery += " GROUP BY WFPROCESS_INST.ID_USER_REQUESTER)";

                requestersDataSet = DataAccess.ExecuteQueryDirect(strQuery, "Requesters");
            }
            else
            {
                // Applies the same pattern rules as the other branch, but without quote doubling,
                // since the value is bound as @REQUESTER.
                var formatedRequester = "%" + requester.Replace("*", "%").ToUpper() + "%";
                strQuery = " SELECT ID_USER,LASTNAME,FIRSTNAME FROM USERS " +
                            " WHERE (UPPER(LASTNAME) LIKE @REQUESTER \t OR UPPER(FIRSTNAME) LIKE @REQUESTER \t OR UPPER(USERNAME) LIKE @REQUESTER ";
                strQuery += " OR UPPER(LASTNAME + ' ' + FIRSTNAME) LIKE @REQUESTER " +
                            ") ";
                strQuery += " AND USERS.ID_USER IN (" +
                            "  SELECT WFPROCESS_INST.ID_USER_REQUESTER AS RES " +
                            " FROM WFPROCESS_INST, WFPROCESS" +
                            "  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
                            " AND WFPROCESS_INST.ID_PROCESS=@FILTER_PROCESS ";

                if (!processInTest.Equals("ALL", StringComparison.OrdinalIgnoreCase))
                    strQuery += " AND WFPROCESS_INST.TEST='" + processInTest.Replace("'", "''") + "' ";

                // Both date parameters are always supplied, even when a bound is left out and the
                // query does not reference them.
                var args = new Hashtable
                    {
                        { "@DATE_FROM", dateFrom }, { "@DATE_TO", dateTo },
                        { "@REQUESTER", formatedRequester }, { "@FILTER_PROCESS", processId }
                    };

                if (dateFrom != DateTime.MinValue)
                    strQuery += " AND DATE_OPEN >= @DATE_FROM";

                if (dateTo != DateTime.MinValue)
                    strQuery += " AND DATE_OPEN <= @DATE_TO";

                strQuery += " GROUP BY WFPROCESS_INST.ID_USER_REQUESTER )";

                requestersDataSet = DataAccess.ExecuteQuery(strQuery, args, "Requesters");
            }
            }
            finally
            {
            // Commits only a transaction opened by this method, and does so even when the query
            // throws.
            if (transactionAlreadyActive)
                DataAccess.CommitTransaction();
            }

            return requestersDataSet;
        }
        #endregion
    }
}
