/*
 * Builds the data tables behind the request-monitoring report pages, running SQL through one
 * DataAccess object chosen at construction. GetAllSubState turns the state/substate rows into a
 * ranked list and adds an extra 'closed' entry. GetRequestsCount and GetRequests apply the same
 * process-name, filter-criteria, relevant-data and supervisor restrictions. A limited-rights
 * supervisor gets literal SQL run directly, and every other caller gets a parameterised query.
 * GetRequests first fetches one page of instances, optionally ordered by a relevant-data value,
 * then runs a second query for the selected relevant-data values and spreads them into typed
 * columns of that page. Both request methods open a read-uncommitted transaction only when none is
 * active, and commit only the one they opened.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// Provides data for the reporting pages.
    /// For the different pages, this class may use one or the other public constructor.
    /// (for instance, the Monitoring Requests page may use the constructor with two string
    /// parameters when the DB is not distributed, but it will use the constructor with three
    /// KeyedList parameters when the DB is distributed -and the page would containg AZAM archive
    /// sources also):
    /// </summary>
    public class DataReportManager : ReportManager
    {
        #region public methods
        /// <summary>
        /// Class constructor: do not use when the DB is distributed
        /// </summary>
        public DataReportManager(string providerName, string connectionString): this(new DataAccess(providerName, connectionString))
        {
        }
        /// <summary>
        /// Class constructor: do not use when the DB is distributed
        /// </summary>
        public DataReportManager(DataAccess parentDataAccess)
        {
            // The caller's DataAccess is shared, so a transaction already open on it is seen by
            // the request methods, which then neither begin nor commit their own.
            this.DataAccess = parentDataAccess;
        }
        /// <summary>
        /// Every query in the class goes through this object, and whichever constructor runs
        /// assigns it once.
        /// </summary>
        internal sealed override DataAccess DataAccess { get; set; }

        /// <summary>
        /// Class constructor: use when the DB is distributed (in this case, we could have
        /// also used the constructor: ReportManager(string providerName, string connectionString)
        /// However, the page would also contain the archive sources.
        /// When the constructor is called with a keyedlist, the connection is to be used IS NOT
        /// necessarily the first one.
        /// </summary>
        public DataReportManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
        {
            // With the distributed flag set and more than one connection string, the entry at
            // index 1 is used; otherwise index 0. The provider name is read from the same index as
            // its connection string. Example: two connection strings with the flag true give index
            // 1; one string with the flag true falls back to index 0.
            if (useDistributedDatabaseSource == true && connectionStrings.Count > 1)
            {
                this.DataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
            }
            else
            {
                this.DataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
            }
        }
        /// <summary>
        /// Returns one row per state/substate pair plus a synthetic 'closed' row, each with
        /// ID_STATE, ID_SUBSTATE, the combined 'state.substate' text and a DISPLAY_ORDER rank,
        /// sorted by that rank. Unlike the request methods, it runs without opening a transaction
        /// of its own.
        /// </summary>
        public DataTable GetAllSubState()
        {
            // The query itself leaves out rows whose ID_SUBSTATE is 'not_running.not_started'.
            string sql = "SELECT ID_STATE, ID_SUBSTATE FROM WFSUBSTATE WHERE ID_SUBSTATE <> 'not_running.not_started' ";

            DataTable result = new DataTable("Substates");
            result.Columns.Add("ID_STATE", typeof(string));
            result.Columns.Add("ID_SUBSTATE", typeof(string));
            result.Columns.Add("STATE_SUBSTATE", typeof(string));
            result.Columns.Add("DISPLAY_ORDER", typeof(int));
            DataSet dataSetRes = this.DataAccess.ExecuteQuery(sql, "Substates");
            // The 'closed' row has no database row behind it. It has an empty substate and rank 3,
            // so it sorts after ranks 1 and 2 and before the closed.completed and closed.aborted
            // ranks.
            DataRow row = result.NewRow();
            row["ID_STATE"] = "closed";
            row["ID_SUBSTATE"] = "";
            row["STATE_SUBSTATE"] = "closed";
            row["DISPLAY_ORDER"] = 3;
            result.Rows.Add(row);

            foreach (DataRow dataRow in dataSetRes.Tables["Substates"].Rows)
            {
                row = result.NewRow();
                // State and substate are joined with a dot. Example: ID_STATE 'open' and
                // ID_SUBSTATE 'running' give 'open.running', which the switch below ranks as 1.
                string substate = DataAccess.GetFieldValue(dataRow, "ID_STATE", "")?.ToString() + "." + DataAccess.GetFieldValue(dataRow, "ID_SUBSTATE", "")?.ToString();
                row["ID_STATE"] = DataAccess.GetFieldValue(dataRow, "ID_STATE", "").ToString();
                row["ID_SUBSTATE"] = DataAccess.GetFieldValue(dataRow, "ID_SUBSTATE", "").ToString();
                row["STATE_SUBSTATE"] = substate;
                switch (substate)
                {
                    case "open.not_running.not_started":
                        row["DISPLAY_ORDER"] = 2;
                        break;
                    case "open.running":
                        row["DISPLAY_ORDER"] = 1;
                        break;
                    case "closed.completed":
                        row["DISPLAY_ORDER"] = 4;
                        break;
                    case "closed.aborted":
                        row["DISPLAY_ORDER"] = 5;
                        break;
                    // Combinations not listed get rank 0, so they sort ahead of every listed one.
                    default:
                        row["DISPLAY_ORDER"] = 0;
                        break;
                }
                result.Rows.Add(row);
            }
            // Sorting the default view and copying it with ToTable yields a new table in rank
            // order; the table filled above is not returned.
            result.DefaultView.Sort = "DISPLAY_ORDER ASC";
            return result.DefaultView.ToTable();
        }
        /// <summary>
        /// Gets the count of requests based on conditions set as parameters..
        /// </summary>
        /// <param name="processName"> name of the process.</param>
        /// <param name="filterCriterias"> Filter criteria to apply.</param>
        /// <param name="conditionOnRelevantData"> Condition to apply on relevant data.</param>
        /// <param name="parametersRelevantData"> Parameter on relevant data.</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight"> Whether the user has process supervisor roles with access right.</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor"> Query on process list for process supervisor.</param>
        /// <returns>Get requests count</returns>
        public int GetRequestsCount(string processName, FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            StringBuilder sql = new StringBuilder();
            // If the caller already has a transaction open on the shared DataAccess, the count
            // runs inside it and the commit is left to the caller. Otherwise a read-uncommitted
            // transaction starts here and the finally block commits it, even when the query
            // throws.
            bool beginTransaction = !this.DataAccess.IsActiveTransaction;
            if (beginTransaction)
            {
                this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            int countRequests;
            try
            {

            // The joins and conditions built here mirror the instance query in GetRequests when
            // that method sorts on a fixed column.
            sql.Append("SELECT COUNT(*) ");
            sql.Append("FROM WFPROCESS_INST, WFPROCESS, USERS ");
            sql.Append("WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS AND ");
            sql.Append("  USERS.ID_USER=WFPROCESS_INST.ID_USER_REQUESTER ");

            // For a limited-rights supervisor every value is written into the SQL text: the
            // process name with single quotes doubled and the supervisor subquery as given. The
            // statement then runs through ExecuteScalarDirect with no parameter table.
            if (isProcessSupervisorWithLimitedAccessRight == true)
            {
                if (!string.IsNullOrEmpty(processName))
                {
                    sql.Append(" AND WFPROCESS.NAME='" + processName.Replace("'", "''") + "' ");
                }
                else
                {
                    // A null or empty process name still adds a name condition, compared against
                    // the empty string.
                    sql.Append(" AND WFPROCESS.NAME='' ");
                }

                //Generate filter criterias
                sql.Append(Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND"));
                // The supervisor subquery limits the count to the instance IDs it returns.
                sql.Append(" AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ");
                if (!string.IsNullOrEmpty(conditionOnRelevantData))
                {
                    sql.Append(" " + conditionOnRelevantData);
                }
                // The scalar is read through GetInt32FieldValue, with 0 as its fallback.
                countRequests = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalarDirect(sql.ToString()), 0);
            }
            else
            {
                // Outside the supervisor case the process name is bound as @PROCESS_NAME.
                // BuildFilterCriterias receives the same table, so its SQL fragment and any values
                // it adds stay together.
                Hashtable parameters = new Hashtable();
                sql.Append(" AND WFPROCESS.NAME=@PROCESS_NAME ");
                parameters.Add("@PROCESS_NAME", !string.IsNullOrEmpty(processName) ? processName : string.Empty);

                //Generate filter criterias
                sql.Append(this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND"));
                if (!string.IsNullOrEmpty(conditionOnRelevantData))
                {
                    sql.Append(" " + conditionOnRelevantData);
                }
                // The caller's relevant-data parameters are merged in before execution, so one
                // table carries every value the statement binds.
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                countRequests = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalar(sql.ToString(), parameters), 0);
            }

            }
            finally
            {
            // Only a transaction begun above is committed here; one inherited from the caller
            // stays open.
            if (beginTransaction)
            {
                DataAccess.CommitTransaction();
            }
            }

            return countRequests;
        }
        /// <summary>
        /// Gets the getrequests in descending order.
        /// </summary>
        /// <param name="processName">name of the process.</param>
        /// <param name="filterCriterias"> Filter criteria to apply.</param>
        /// <param name="dataSetProcessData"> Dataset of the process with relevant data with it's name, datatype and definition.</param>
        /// <param name="selectedData"> Selectd data to display for the process.</param>
        /// <param name="conditionOnRelevantData"> Condition to apply on relevant data.</param>
        /// <param name="parametersRelevantData"> Parameter on relevant data.</param>
        /// <param name="sortBy"> Relveant data selected on which to sort the request list.</param>
        /// <param name="sortOrder"> Sort order.</param>
        /// <param name="pageNumber"> Page number in pagination.</param>
        /// <param name="pageSize"> Page size in pagination.</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight"> Whether the user has process supervisor roles with access right.</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor"> Query on process list for process supervisor.</param>
        /// <returns> Get Requests as Dataset.</returns>
        public DataSet GetRequests(string processName, FilterCriteriaCollection filterCriterias, DataSet dataSetProcessData, StringCollection selectedData, string conditionOnRelevantData, Hashtable parametersRelevantData, string sortBy, string sortOrder, int pageNumber, int pageSize, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // The switch below builds unionSql and sortSql. sortBySQL marks a sort on relevant
            // data: that case changes the joins, adds a UNION, and holds back execution until the
            // union half is appended.
            string unionSql = string.Empty;
            string sortSql = string.Empty;
            bool sortBySQL = false;
            Hashtable parameters = null;
            DataSet dataSetRes = null;
            DataSet dataSetValues;
            DataRow currentRow = null;
            // The transaction rule is the same as in GetRequestsCount: begin read-uncommitted only
            // if none is active, and commit in the finally block only what was begun here.
            bool beginTransaction = !this.DataAccess.IsActiveTransaction;
            if (beginTransaction)
            {
                this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {

            //###########################################################################
            //### STEP 0: we retrieve all process instances (ID and other information): no relevant data yet
            //###########################################################################
            string sqlAdd = "SELECT ";
            // Every branch calls sortOrder.Equals, so sortOrder must not be null, and any value
            // other than exactly 'DESC' sorts ascending. The four named keys sort on instance or
            // requester columns; any other key is taken as the name of a relevant data item.
            switch (sortBy)
            {
                case "PROCESS_INST_ID":
                    sortSql = " ORDER BY WFPROCESS_INST.ID_PROCESS_INST " + ((sortOrder.Equals("DESC")) ? "DESC" : "ASC");
                    break;
                case "PROCESS_INST_DATE_OPEN":
                    sortSql = " ORDER BY WFPROCESS_INST.DATE_OPEN " + ((sortOrder.Equals("DESC")) ? "DESC" : "ASC");
                    break;
                // Requester keys sort on two columns in the same direction: first name then last
                // name here, and the reverse order in the next case.
                case "PROCESS_INST_REQUESTER_FIRSTNAME,PROCESS_INST_REQUESTER_NAME":
                    sortSql = " ORDER BY USERS.FIRSTNAME " + ((sortOrder.Equals("DESC")) ? "DESC" : "ASC") + ", USERS.LASTNAME " + ((sortOrder.Equals("DESC")) ? "DESC" : "ASC");
                    break;
                case "PROCESS_INST_REQUESTER_NAME,PROCESS_INST_REQUESTER_FIRSTNAME":
                    sortSql = " ORDER BY USERS.LASTNAME " + ((sortOrder.Equals("DESC")) ? "DESC" : "ASC") + ", USERS.FIRSTNAME " + ((sortOrder.Equals("DESC")) ? "DESC" : "ASC");
                    break;
                default: // items corresponding to relevant data
                    sortBySQL = true;
                    // The item's datatype, looked up in the RelevantData table of
                    // dataSetProcessData, decides which WFDATASET_VALUE column is selected first
                    // and sorted on; for example, NUMERIC sorts on VALUE_NUMERIC. A name not found
                    // there falls back to VALUE_TEXT. The union half selects NULL under the same
                    // alias, so both halves have the same columns.
                    DataView ViewRelevantData = dataSetProcessData.Tables["RelevantData"].DefaultView;
                    ViewRelevantData.RowFilter = "NAME='" + sortBy.Replace("'", "''") + "'";
                    if (ViewRelevantData.Count > 0)
                    {
                        switch (ViewRelevantData[0]["ID_DATATYPE"].ToString())
                        {
                            case "NUMERIC":
                                sqlAdd += " WFDATASET_VALUE.VALUE_NUMERIC, ";
                                unionSql = "SELECT NULL AS VALUE_NUMERIC, ";
                                sortSql = " ORDER BY VALUE_NUMERIC " + ((sortOrder.Equals("DESC")) ? "DESC" : "ASC");
                                break;
                            case "DATETIME":
                                sqlAdd += " WFDATASET_VALUE.VALUE_DATETIME, ";
                                unionSql = "SELECT NULL AS VALUE_DATETIME, ";
                                sortSql = " ORDER BY VALUE_DATETIME " + ((sortOrder.Equals("DESC")) ? "DESC" : "ASC");
                                break;
                            default:
                                sqlAdd += " WFDATASET_VALUE.VALUE_TEXT, ";
                                unionSql = "SELECT NULL AS VALUE_TEXT, ";
                                sortSql = " ORDER BY VALUE_TEXT " + ((sortOrder.Equals("DESC")) ? "DESC" : "ASC");
                                break;
                        } // switch dataSetProcessData...
                    }
                    else
                    {
                        sqlAdd += " WFDATASET_VALUE.VALUE_TEXT, ";
                        unionSql = "SELECT NULL AS VALUE_TEXT, ";
                        sortSql = " ORDER BY VALUE_TEXT " + ((sortOrder.Equals("DESC")) ? "DESC" : "ASC");
                    }
                    // The filter is cleared so that the later use of this shared default view
                    // starts from all rows again.
                    ViewRelevantData.RowFilter = string.Empty;
                    break;
            }

            // The instance query selects each instance's ID, requester and open date. When sorting
            // on relevant data, the value column comes first and the relevant-data tables are
            // joined in, so this half only returns instances that hold a value for that item.
            StringBuilder sql = new StringBuilder();
            sql.Append(sqlAdd);
            sql.Append("  WFPROCESS_INST.ID_PROCESS_INST AS PROCESS_INST_ID, ");
            sql.Append("  USERS.LASTNAME AS REQUESTER_NAME, ");
            sql.Append("  USERS.FIRSTNAME AS REQUESTER_FIRSTNAME, ");
            sql.Append("  USERS.ID_USER AS PROCESS_INST_ID_USER, ");
            sql.Append("  WFPROCESS_INST.DATE_OPEN AS PROCESS_INST_DATE_OPEN ");
            sql.Append("FROM ");
            sql.Append("  WFPROCESS_INST, ");
            sql.Append("  WFPROCESS, ");
            sql.Append("  USERS ");
            if (sortBySQL)
            {
                sql.Append("  , WFPROCESS_INST_RELDATA, ");
                sql.Append("  WFRELDATA, ");
                sql.Append("  WFDATASET_VALUE ");
            }
            sql.Append("WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS AND ");
            sql.Append("  WFPROCESS_INST.ID_USER_REQUESTER=USERS.ID_USER ");
            if (sortBySQL)
            {
                sql.Append("  AND WFPROCESS_INST.ID_PROCESS_INST=WFPROCESS_INST_RELDATA.ID_PROCESS_INST ");
                sql.Append("  AND WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA ");
                sql.Append("  AND WFPROCESS_INST_RELDATA.ID_DATASET=WFDATASET_VALUE.ID_DATASET ");
            }
            string sqlFilterCriterias;
            // The supervisor branch writes values in as literals and runs with ExecuteQueryDirect;
            // the other branch binds @WFRELDATA_NAME and @PROCESS_NAME. In both branches a
            // fixed-column sort runs at once with paging, while a relevant-data sort waits for the
            // UNION below.
            if (isProcessSupervisorWithLimitedAccessRight == true)
            {
                if (sortBySQL)
                {
                    sql.Append(" AND WFRELDATA.NAME='" + sortBy.Replace("'", "''") + "' ");
                }
                if (!string.IsNullOrEmpty(processName))
                {
                    sql.Append(" AND WFPROCESS.NAME='" + processName.Replace("'", "''") + "' ");
                }
                else
                {
                    sql.Append(" AND WFPROCESS.NAME='' ");
                }

                //Generate filter criterias
                sqlFilterCriterias = Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND");
                sql.Append(sqlFilterCriterias);

                sql.Append(" AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ");
                if (!string.IsNullOrEmpty(conditionOnRelevantData))
                {
                    sql.Append(" " + conditionOnRelevantData);
                }
                if (!sortBySQL)
                {
                    sql.Append(sortSql);
                    dataSetRes = this.DataAccess.ExecuteQueryDirect(sql.ToString(), "RESULT", pageNumber, pageSize);
                }
            }
            else
            {
                parameters = new Hashtable();
                if (sortBySQL)
                {
                    sql.Append(" AND WFRELDATA.NAME=@WFRELDATA_NAME ");
                    parameters.Add("@WFRELDATA_NAME", sortBy);
                }
                sql.Append(" AND WFPROCESS.NAME=@PROCESS_NAME ");
                parameters.Add("@PROCESS_NAME", !string.IsNullOrEmpty(processName) ? processName : string.Empty);

                //Generate filter criterias
                sqlFilterCriterias = this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                sql.Append(sqlFilterCriterias);

                if (!string.IsNullOrEmpty(conditionOnRelevantData))
                {
                    sql.Append(conditionOnRelevantData);
                }
                if (!sortBySQL)
                {
                    sql.Append(sortSql);
                    parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                    dataSetRes = this.DataAccess.ExecuteQuery(sql.ToString(), parameters, "RESULT", pageNumber, pageSize);
                }
            }

            // The second half lists instances with no value for the sort item and selects NULL as
            // their first column. ORDER BY and paging then apply to the combined rows.
            if (sortBySQL)
            {
                // we add an UNION, to get all instances with no value for the data to sort on
                sql.Append(" UNION ALL ");
                sql.Append(unionSql);
                sql.Append("  WFPROCESS_INST.ID_PROCESS_INST AS PROCESS_INST_ID, ");
                sql.Append("  USERS.LASTNAME AS REQUESTER_NAME, ");
                sql.Append("  USERS.FIRSTNAME AS REQUESTER_FIRSTNAME, ");
                sql.Append("  USERS.ID_USER AS PROCESS_INST_ID_USER, ");
                sql.Append("  WFPROCESS_INST.DATE_OPEN AS PROCESS_INST_DATE_OPEN ");
                sql.Append("FROM ");
                sql.Append("  WFPROCESS_INST, ");
                sql.Append("  WFPROCESS, ");
                sql.Append("  USERS ");

                sql.Append("WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS AND ");
                sql.Append("  WFPROCESS_INST.ID_USER_REQUESTER=USERS.ID_USER ");
                if (isProcessSupervisorWithLimitedAccessRight == true)
                {
                    if (!string.IsNullOrEmpty(processName))
                    {
                        sql.Append(" AND WFPROCESS.NAME='" + processName.Replace("'", "''") + "' ");
                    }
                    else
                    {
                        sql.Append(" AND WFPROCESS.NAME='' ");
                    }
                    sql.Append(sqlFilterCriterias);

                    sql.Append(" AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ");
                    if (!string.IsNullOrEmpty(conditionOnRelevantData))
                    {
                        sql.Append(" " + conditionOnRelevantData);
                    }
                    // NOT IN drops instances that hold a value for the sort item, so no instance
                    // appears in both halves.
                    sql.Append("  AND WFPROCESS_INST.ID_PROCESS_INST NOT IN ");
                    sql.Append("  ( ");
                    sql.Append("    SELECT WFPROCESS_INST_RELDATA.ID_PROCESS_INST ");
                    sql.Append("    FROM WFPROCESS_INST_RELDATA, WFRELDATA, WFDATASET_VALUE ");
                    sql.Append("    WHERE WFPROCESS_INST_RELDATA.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST AND ");
                    sql.Append("      WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA AND ");
                    sql.Append("      WFPROCESS_INST_RELDATA.ID_DATASET=WFDATASET_VALUE.ID_DATASET AND ");
                    sql.Append("      WFRELDATA.NAME='" + sortBy.Replace("'", "''") + "' ");
                    sql.Append("  ) ");
                    sql.Append(sortSql);
                    dataSetRes = this.DataAccess.ExecuteQueryDirect(sql.ToString(), "RESULT", pageNumber, pageSize);
                }
                else
                {
                    // @PROCESS_NAME and @WFRELDATA_NAME are already in parameters from the first
                    // half, so the union half reuses them.
                    sql.Append(" AND WFPROCESS.NAME=@PROCESS_NAME ");
                    sql.Append(sqlFilterCriterias);
                    if (!string.IsNullOrEmpty(conditionOnRelevantData))
                    {
                        sql.Append(conditionOnRelevantData);
                    }
                    sql.Append("  AND WFPROCESS_INST.ID_PROCESS_INST NOT IN ");
                    sql.Append("  ( ");
                    sql.Append("    SELECT WFPROCESS_INST_RELDATA.ID_PROCESS_INST ");
                    sql.Append("    FROM WFPROCESS_INST_RELDATA, WFRELDATA, WFDATASET_VALUE ");
                    sql.Append("    WHERE WFPROCESS_INST_RELDATA.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST AND ");
                    sql.Append("      WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA AND ");
                    sql.Append("      WFPROCESS_INST_RELDATA.ID_DATASET=WFDATASET_VALUE.ID_DATASET AND ");
                    sql.Append("      WFRELDATA.NAME=@WFRELDATA_NAME ");
                    sql.Append("  ) ");
                    sql.Append(sortSql);
                    parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                    dataSetRes = this.DataAccess.ExecuteQuery(sql.ToString(), parameters, "RESULT", pageNumber, pageSize);
                }

                // The leading sort-value column only serves ORDER BY and is removed, so every sort
                // mode returns the same columns.
                dataSetRes.Tables["RESULT"].Columns.RemoveAt(0);
            }

            // The requester columns are renamed to the PROCESS_INST_ keys that sortBy uses for
            // requester sorting.
            dataSetRes.Tables["RESULT"].Columns["REQUESTER_NAME"].ColumnName = "PROCESS_INST_REQUESTER_NAME";
            dataSetRes.Tables["RESULT"].Columns["REQUESTER_FIRSTNAME"].ColumnName = "PROCESS_INST_REQUESTER_FIRSTNAME";

            //###########################################################################
            //### STEP 1: we retrieve relevant data for all process instances with NUMERIC or DATETIME or TEXT type
            //###########################################################################
            sql = new StringBuilder();
            // Step 1 fetches one row per instance and relevant data item, with all three value
            // columns; the copy loop later uses the datatype to pick one.
            sql.Append("SELECT WFPROCESS_INST_RELDATA.ID_PROCESS_INST,  ");
            sql.Append("  WFRELDATA.NAME, ");
            sql.Append("  WFRELDATA.ID_DATATYPE, ");
            sql.Append("  WFDATASET_VALUE.VALUE_TEXT, ");
            sql.Append("  WFDATASET_VALUE.VALUE_DATETIME, ");
            sql.Append("  WFDATASET_VALUE.VALUE_NUMERIC ");
            // When pageNumber and pageSize are both 0, the instance conditions are repeated
            // through joins. Otherwise the query is limited to the instance IDs on the fetched
            // page.
            if (pageNumber == 0 && pageSize == 0)
            {
                sql.Append("FROM WFPROCESS_INST_RELDATA, WFRELDATA, WFDATASET_VALUE, WFPROCESS_INST, WFPROCESS, USERS ");
                sql.Append("WHERE WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA AND ");
                sql.Append("  WFPROCESS_INST_RELDATA.ID_DATASET=WFDATASET_VALUE.ID_DATASET AND ");
                sql.Append("  WFPROCESS_INST_RELDATA.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST AND ");
                sql.Append("  WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS AND ");
                sql.Append("  WFPROCESS_INST.ID_USER_REQUESTER=USERS.ID_USER ");
                if (isProcessSupervisorWithLimitedAccessRight == true)
                {
                    if (!string.IsNullOrEmpty(processName))
                    {
                        sql.Append(" AND WFPROCESS.NAME='" + processName.Replace("'", "''") + "' ");
                    }
                    else
                    {
                        sql.Append(" AND WFPROCESS.NAME='' ");
                    }
                    sql.Append(sqlFilterCriterias);

                    sql.Append(" AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ");
                    if (!string.IsNullOrEmpty(conditionOnRelevantData))
                    {
                        sql.Append(" " + conditionOnRelevantData);
                    }
                }
                else
                {
                    sql.Append(" AND WFPROCESS.NAME=@PROCESS_NAME ");
                    sql.Append(sqlFilterCriterias);
                    if (!string.IsNullOrEmpty(conditionOnRelevantData))
                    {
                        sql.Append(conditionOnRelevantData);
                    }
                }
            }
            else
            {
                sql.Append("FROM WFPROCESS_INST_RELDATA, WFRELDATA, WFDATASET_VALUE ");
                sql.Append("WHERE WFPROCESS_INST_RELDATA.ID_RELDATA=WFRELDATA.ID_RELDATA AND ");
                sql.Append("  WFPROCESS_INST_RELDATA.ID_DATASET=WFDATASET_VALUE.ID_DATASET ");
                sql.Append("  AND (");
                if (dataSetRes.Tables["RESULT"].Rows.Count > 0)
                {
                    // IDs go into IN lists of at most 1000 entries joined by OR. i counts
                    // positions in the current list, and a new list opens when i wraps back to 1.
                    // Example: 2,500 rows give lists of 1000, 1000 and 500 IDs. GetInt32FieldValue
                    // is given -1 as its fallback.
                    int i = 1;
                    bool bFirst = true;
                    foreach (DataRow dataRow in dataSetRes.Tables["RESULT"].Rows)
                    {
                        if (i == 1)
                        {
                            if (bFirst == true)
                            {
                                bFirst = false;
                                sql.Append("ID_PROCESS_INST IN (");
                            }
                            else
                            {
                                sql.Append(") OR ID_PROCESS_INST IN (");
                            }
                            sql.Append(DataAccess.GetInt32FieldValue(dataRow, "PROCESS_INST_ID", -1));
                        }
                        else
                        {
                            sql.Append("," + DataAccess.GetInt32FieldValue(dataRow, "PROCESS_INST_ID", -1).ToString());
                        }

                        if (i == 1000)
                        {
                            i = 1;
                        }
                        else
                        {
                            i++;
                        }
                    }
                    sql.Append(")");
                }
                else
                {
                    // An empty page still writes a condition inside the AND ( ) group, so the
                    // statement stays complete.
                    sql.Append("ID_PROCESS_INST=-1");
                }
                sql.Append("  )");
            }
            DataView viewRelevantData = dataSetProcessData.Tables["RelevantData"].DefaultView;
            bool isFirst = true;
            sql.Append("  AND (");
            // Each selected name found in RelevantData adds an OR condition and a result column
            // typed from its datatype; names not found there are skipped. A name repeated in
            // selectedData, or equal to an existing result column, makes Columns.Add throw
            // DuplicateNameException.
            foreach (string relevantDataName in selectedData)
            {
                viewRelevantData.RowFilter = "NAME='" + relevantDataName.Replace("'", "''") + "'";
                if (viewRelevantData.Count > 0)
                {
                    if (isFirst == true)
                    {
                        isFirst = false;
                        sql.Append("WFRELDATA.NAME='" + relevantDataName.Replace("'", "''") + "'");
                    }
                    else
                    {
                        sql.Append(" OR WFRELDATA.NAME='" + relevantDataName.Replace("'", "''") + "'");
                    }

                    switch (viewRelevantData[0]["ID_DATATYPE"].ToString())
                    {
                        case "NUMERIC":
                            dataSetRes.Tables["RESULT"].Columns.Add(relevantDataName, typeof(double));
                            break;
                        case "DATETIME":
                            dataSetRes.Tables["RESULT"].Columns.Add(relevantDataName, typeof(DateTime));
                            break;
                        default:
                            dataSetRes.Tables["RESULT"].Columns.Add(relevantDataName, typeof(string));
                            break;
                    }
                }
            } // foreach selectedData...
            // When no selected name matched, this condition keeps the AND ( ) group from being
            // empty.
            if (isFirst == true)
            {
                sql.Append("WFRELDATA.NAME IS NULL");
            }
            sql.Append("  )");

            // Ordering by instance ID lets the copy loop below reuse the current result row until
            // the ID changes.
            sql.Append("  ORDER BY WFPROCESS_INST_RELDATA.ID_PROCESS_INST ASC");
            viewRelevantData.RowFilter = string.Empty;

            // Parameters are passed only on the unpaged, non-supervisor path, the one case whose
            // text contains @PROCESS_NAME. The paged query has the IDs written in, and the
            // supervisor query has its values written in as literals.
            if (pageNumber == 0 && pageSize == 0 && isProcessSupervisorWithLimitedAccessRight == false)
            {
                dataSetValues = DataAccess.ExecuteQuery(sql.ToString(), parameters, "WFDATASET_VALUE");
            }
            else
            {
                dataSetValues = DataAccess.ExecuteQuery(sql.ToString(), "WFDATASET_VALUE");
            }
            // Keying RESULT on PROCESS_INST_ID lets Rows.Find locate each instance's row.
            dataSetRes.Tables["RESULT"].PrimaryKey = new DataColumn[] { dataSetRes.Tables["RESULT"].Columns["PROCESS_INST_ID"] };

            foreach (DataRow dataRow in dataSetValues.Tables["WFDATASET_VALUE"].Rows)
            {
                // File type values are stored as text
                string dataType = dataRow["ID_DATATYPE"].ToString() == "FILE" ? "TEXT" : dataRow["ID_DATATYPE"].ToString();
                // Each value goes into the column named after its item, read from VALUE_ plus the
                // datatype; for example, NUMERIC reads VALUE_NUMERIC. Consecutive value rows for
                // the same instance reuse currentRow. A new ID triggers a Find, and a value whose
                // instance is not in RESULT is skipped.
                if (currentRow != null)
                {
                    if (Convert.ToInt32(currentRow["PROCESS_INST_ID"]) == Convert.ToInt32(dataRow["ID_PROCESS_INST"]))
                    {
                        currentRow[dataRow["NAME"].ToString()] = dataRow["VALUE_" + dataType];
                    }
                    else
                    {
                        currentRow = dataSetRes.Tables["RESULT"].Rows.Find(Convert.ToInt32(dataRow["ID_PROCESS_INST"]));
                        if (currentRow != null)
                        {
                            currentRow[dataRow["NAME"].ToString()] = dataRow["VALUE_" + dataType];
                        }
                    }
                }
                else
                {
                    currentRow = dataSetRes.Tables["RESULT"].Rows.Find(Convert.ToInt32(dataRow["ID_PROCESS_INST"]));
                    if (currentRow != null)
                    {
                        currentRow[dataRow["NAME"].ToString()] = dataRow["VALUE_" + dataType];
                    }
                }
            } // foreach dataRow...

            // All value rows have been copied by now, so their data set is released before the
            // transaction is committed.
            dataSetValues.Dispose();

            }
            finally
            {
            // As in GetRequestsCount, only a transaction begun here is committed.
            if (beginTransaction)
            {
                DataAccess.CommitTransaction();
            }
            }
            // The returned data set holds table RESULT: one row per instance on the page, with the
            // renamed requester columns and one typed column per matched selected item. A column
            // stays DBNull where an instance has no value for that item.
            return dataSetRes;
        }
        #endregion public methods
    } // class DataReportManager
} // namespace Selnotec.Workflow.Processes.Runtime
