/*
 * Builds and runs the SQL behind workflow statistics read from the vwByGeneral view: request
 * counts and averages, action counts, top-N requesters and participants, and per-process tables of
 * action volume and duration. Each public method first checks the shared dataAccess. When no
 * transaction is active and the provider is SQL Server, it opens a read-uncommitted transaction
 * and commits it in a finally block. Each method then takes one of two paths: a parameterized
 * query that binds @dateFrom, @dateTo and the caller's relevant-data parameters, or, for a limited
 * process supervisor, SQL text with literal dates and the supervisor's instance restriction
 * spliced in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.Workflow.Core.Interface;

namespace Selnotec.Workflow.Reports
{
    /// <summary>
    /// Technical Request :
    /// - CountNbOfDifferentRequester()
    /// - CountNbOfRunningRequest()
    /// - CountNbOfOverdueRequestInProgress()
    /// - CountNbOfRunningRequestWithOverdueActions()
    /// - CountNbOfClosedRequests()
    /// - CountNbOfClosedRequestsWithOverdue()
    /// - CountNbOfClosedRequestsWithOverdueActions()
    /// - GetAverageOfRealizationDuration()
    /// - GetAverageOfRealizationDurationExceptOverdue()
    /// - CountNbOfRequestsPerDay()
    /// - GetResultsForTopRequesters()
    /// 
    /// Technical Actions :
    /// - GetNbOfDifferentParticipant()
    /// - GetNbOfRunningAction()
    /// - GetNbOfOverdueAction()
    /// - GetNbOfClosedAction()
    /// - GetNbOfClosedActionWithOverdue()
    /// - GetNbOfActionToAssign()
    /// - GetNbOfActionToDo()
    /// - GetResultsForTopParticipants()
    /// 
    /// Technical Processes :
    /// - GetResultsByActionVolume()
    /// - GetResultsByActionDuration()
    /// </summary>
    public class ByProcessReportManager : ReportManager
    {
        /// <summary>
        /// Creates and initializes a new instance of the ByProcessReportManager class.
        /// </summary>
        /// <param name="providerName">the provider name</param>
        /// <param name="connectionString">the connection string</param>
        public ByProcessReportManager (string providerName,
                                   string connectionString)
            : this (new DataAccess (providerName, connectionString))
        { }

        /// <summary>
        /// Creates and initializes a new instance of the ByProcessReportManager class.
        /// </summary>
        /// <param name="parentDataAccess">the DataAccess instance from which we build this instance</param>
        public ByProcessReportManager (DataAccess parentDataAccess)
        {
            // Keeps the caller's DataAccess object itself, so this manager shares its state,
            // including any transaction already open on it. While such a transaction is active,
            // every report method below skips opening its own and never commits it.
            dataAccess = parentDataAccess;
        }

        /// <summary>
        /// Creates and initializes a new instance of the ByProcessReportManager class.
        /// </summary>
        /// <param name="providerNames">the providers name</param>
        /// <param name="connectionStrings">the connection string</param>
        /// <param name="useDistributedDatabaseSource">true if the database source to use is distributed i.e. one (eventually) distant to use and one (eventually) local to use.False otherwise.</param>
        public ByProcessReportManager (KeyedList providerNames,
                                   KeyedList connectionStrings,
                                   bool useDistributedDatabaseSource)
        {
            // The second entry (index 1) is used only when the distributed flag is set and there
            // are at least two connection strings; otherwise the first entry is used. For example,
            // flag true with a single connection string falls back to index 0. Only
            // connectionStrings.Count is checked, so providerNames must have an entry at whichever
            // index is chosen.
            if (useDistributedDatabaseSource && connectionStrings.Count > 1)
                dataAccess = new DataAccess (Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
            else
                dataAccess = new DataAccess (Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
        }

        /// <summary>
        /// Handles the data access used by the current report manager.
        /// </summary>
        internal override DataAccess dataAccess { get; set; }

        #region "Functions about Requests"

        /// <summary>
        /// Returns the number of different requester
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int CountNbOfDifferentRequester(FilterCriteriaCollection filterCriterias,
                                            string conditionOnRelevantData,
                                            Hashtable parametersRelevantData,
                                            DateTime dateFrom,
                                            DateTime dateTo,
                                            bool isProcessSupervisorWithLimitedAccessRight,
                                            string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            // Both branches overwrite this -1. If a query throws, the exception leaves the method
            // through the finally block and no value is returned at all.
            int nbOfDifferentRequester = -1;

            bool isTransactionContinued = false;

            // True only when no transaction is open on dataAccess yet. The same flag later decides
            // whether the finally block commits, so a transaction begun by a caller is left for
            // that caller to end.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                // Only SQL Server gets the read-uncommitted transaction, which lets the count see
                // rows other sessions have not committed yet. On other providers the query runs
                // without any transaction opened here, and the finally block also commits only for
                // SQL Server, so begin and commit always pair up.
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // Parameterized path: dates and filter values travel as bound parameters in
            // localParameters rather than inside the SQL text.
            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();

                // Counts distinct non-null requesters among instances whose state differs from
                // Closed. The (Int32) cast writes the enum's numeric value into the SQL text.
                // Filter criteria are added next through dataAccess.BuildFilterCriterias, which
                // receives localParameters, so the table must exist before that call.
                strRequestSql = "select count(distinct requester)"
                             + " from vwByGeneral req1"
                             + " where requester is not null and instanceState <> " + (Int32)ProcessInstanceState.Closed;

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                if (string.IsNullOrEmpty (conditionOnRelevantData) == false)
                    strRequestSql += conditionOnRelevantData;

                // Each date key is added once. Hashtable.Add throws on a key that is already
                // present, so these two lines must not run twice on the same table.
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);
                // Both bounds are inclusive on submissionDate. An instance submitted exactly at
                // dateTo is counted, and one submitted a second before dateFrom is not.
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Runs with the merged table. Only the two dates and the filter parameters are
                // added here, so any parameter named inside conditionOnRelevantData has to come
                // from parametersRelevantData, which MergeHashtables folds in just above.
                nbOfDifferentRequester = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // Supervisor path. Helper.SQLDateFormat turns dates into literals for the current
                // provider, and the static Helper.BuildFilterCriterias builds filter text with no
                // parameter table. sqlQueryProcessInstancesForSupervisor follows " and ", so it
                // must be a complete boolean condition. The relevant-data condition is added only
                // when non-empty, followed by a space before the final null test.
                strRequestSql = "select count(distinct requester)"
                             + " from vwByGeneral req1"
                             + " where submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom)
                             + " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo) + " "
                             + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                             + " and " + sqlQueryProcessInstancesForSupervisor
                             + " and instanceState <> " + (Int32)ProcessInstanceState.Closed
                             + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                             + " and requester is not null";

                // ExecuteScalarDirect takes no parameter table, so on this path every value the
                // query needs must already be written into the text. parametersRelevantData is not
                // passed here.
                nbOfDifferentRequester = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            // Runs whether or not the query threw. The transaction begun above is committed, not
            // rolled back. Only a select ran inside it, so committing ends it without changing any
            // data.
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbOfDifferentRequester;
        }

        /// <summary>
        /// Returns the number of running request (not closed).
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int
        CountNbOfRunningRequest(FilterCriteriaCollection filterCriterias,
                                string conditionOnRelevantData,
                                Hashtable parametersRelevantData,
                                DateTime dateFrom,
                                DateTime dateTo,
                                bool isProcessSupervisorWithLimitedAccessRight,
                                string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbRunningRequest = -1;

            bool isTransactionContinued = false;

            // Same transaction rule as the other report methods: a caller's open transaction is
            // used as is and never committed here, while one opened here is committed in the
            // finally block.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();

                // Counts instances not in the Closed state. The only submissionDate bound is the
                // upper one added next, so an instance opened before dateFrom and still running at
                // dateTo is included.
                strRequestSql = "SELECT count(processInstanceId)"
                              + " FROM vwByGeneral req1"
                              + " where instanceState <> " + (Int32)ProcessInstanceState.Closed;

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);
                // Inclusive upper bound: an instance submitted exactly at dateTo counts as
                // running.
                strRequestSql += " and submissionDate <= @dateTo ";

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");


                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);


                // conditionOnRelevantData was appended with no check and no separator. C#
                // concatenation treats null as empty, so a null condition adds nothing, while a
                // non-empty one must begin with its own connector and leading space, such as " and
                // x = @p".
                nbRunningRequest = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));

            }
            else
            {
                // Supervisor path. Besides the state test, closureDate must fall after dateTo or
                // be null. For example, with dateTo on 31 March, an instance closed on 2 April
                // still passes the date test.
                strRequestSql = "SELECT count(processInstanceId)"
                             + " FROM vwByGeneral req1"
                             + " where submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                             + " and (closureDate > " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                             + " or closureDate is null) and instanceState <> " + (Int32)ProcessInstanceState.Closed
                             + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                             + " and " + sqlQueryProcessInstancesForSupervisor
                             + " "
                             + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // A plain count of matching rows, converted through GetInt32FieldValue; no
                // parameter table is sent on this path.
                nbRunningRequest = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbRunningRequest;
        }

        /// <summary>
        /// Returns the number of overdue request in progress (not closed).
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int
        CountNbOfOverdueRequestInProgress(FilterCriteriaCollection filterCriterias,
                                          string conditionOnRelevantData,
                                          Hashtable parametersRelevantData,
                                          DateTime dateFrom,
                                          DateTime dateTo,
                                          bool isProcessSupervisorWithLimitedAccessRight,
                                          string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbOverdueRequest = -1;

            bool isTransactionContinued = false;

            // True only when dataAccess has no transaction yet, and only then does this method
            // begin and later commit one.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();

                // An instance counts as overdue when its requestDeadLine is on or before @dateTo
                // and it is not Closed. A null deadline makes the comparison unknown in SQL, so
                // such rows are not counted.
                strRequestSql = "select count(processInstanceId)"
                                + " from vwByGeneral req1"
                                + " where requestDeadLine<=@dateTo and instanceState <> " + (Int32)ProcessInstanceState.Closed;

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);
                // Both dates bound submissionDate, so only instances submitted inside the range
                // are counted, even if their deadline passed long before dateTo.
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";


                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Runs with the merged parameters; any placeholder in conditionOnRelevantData must
                // be a key of parametersRelevantData.
                nbOverdueRequest = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));

            }
            else
            {
                // The verbatim string keeps its line break and indentation inside the SQL text,
                // and the database reads them as whitespace. Date literals come from
                // Helper.SQLDateFormat, and the supervisor restriction sits between the filter
                // criteria and the state test.
                strRequestSql = @"select count(processInstanceId) from vwByGeneral req1 
                                  where requestDeadLine<=" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo) +
                                  " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) +
                                  " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo) +
                                  Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and " ) +
                                  " and " + sqlQueryProcessInstancesForSupervisor +
                                  " and instanceState <> " + (Int32)ProcessInstanceState.Closed +
                                  (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // The scalar count is converted through GetInt32FieldValue and becomes the return
                // value.
                nbOverdueRequest = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }


            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbOverdueRequest;
        }

        /// <summary>
        /// Returns the number of running request with overdue actions (not closed).
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int
        CountNbOfRunningRequestWithOverdueActions(FilterCriteriaCollection filterCriterias,
                                                     string conditionOnRelevantData,
                                                     Hashtable parametersRelevantData,
                                                     DateTime dateFrom,
                                                     DateTime dateTo,
                                                     bool isProcessSupervisorWithLimitedAccessRight,
                                                     string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbRunningRequestWithOverdueActions = -1;

            bool isTransactionContinued = false;

            // Decides whether this method owns a transaction; only an owned one is committed in
            // the finally block.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // Tests activityDeadLine rather than the request deadline, and a later line adds
                // remainingTime < 0. A row must pass both the deadline test and have negative
                // remaining time to be counted.
                strRequestSql = "select count(processInstanceId)"
                              + " from vwByGeneral req1"
                              + " where activityDeadLine<=@dateTo and instanceState <> " + (Int32)ProcessInstanceState.Closed;

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);
                // Inclusive range on submissionDate, the same as in the overdue request count.
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";


                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                // Added after the relevant-data condition, so conditionOnRelevantData must end in
                // a way that lets " and remainingTime < 0" follow. A complete clause such as " and
                // x = @p" works; a trailing order by or group by would not.
                strRequestSql += " and remainingTime < 0";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // count(processInstanceId) counts every matching row with a non-null id, with no
                // distinct, unlike the action counts that use count(distinct processInstanceId).
                nbRunningRequestWithOverdueActions = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));

            }
            else
            {
                // Supervisor path with the same tests written as literals. remainingTime < 0 again
                // comes last, after the optional relevant-data condition.
                strRequestSql = "select count(processInstanceId)"
                             + " from vwByGeneral req1"
                             + " where activityDeadLine<=" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                             + " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom)
                             + " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo) + " "
                             + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                             + " and " + sqlQueryProcessInstancesForSupervisor
                             + " and instanceState <> " + (Int32)ProcessInstanceState.Closed
                             + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                             + " and remainingTime < 0";

                // Direct execution; the result replaces the -1 start value.
                nbRunningRequestWithOverdueActions = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbRunningRequestWithOverdueActions;
        }

        /// <summary>
        /// Returns the number of closed requests.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int
        CountNbOfClosedRequests(FilterCriteriaCollection filterCriterias,
                                string conditionOnRelevantData,
                                Hashtable parametersRelevantData,
                                DateTime dateFrom,
                                DateTime dateTo,
                                bool isProcessSupervisorWithLimitedAccessRight,
                                string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbClosedRequests = -1;

            bool isTransactionContinued = false;

            // Only a transaction begun here, on SQL Server, is committed by this method.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // Counts instances in the Closed state whose submissionDate lies in the range.
                // Here it is the state, not a closure date, that marks an instance as closed. The
                // count is on req1.processInstanceId, qualified with the view alias.
                strRequestSql = "select count(req1.processInstanceId)"
                                + " from vwByGeneral req1"
                                + " left join wfprocessInstanceState state1 on req1.instanceState = state1.id"
                                + " where instanceState = "
                                + (Int32)ProcessInstanceState.Closed;

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);
                // Both bounds are inclusive on submissionDate.
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";


                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Runs with the merged parameters and converts the count through
                // GetInt32FieldValue.
                nbClosedRequests = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // Supervisor path: this one bounds closureDate instead of submissionDate, both
                // ends inclusive. For example, a request submitted in January and closed on 5
                // March counts for a March range here, while the parameterized path counts it for
                // a January range.
                strRequestSql = "select count(processInstanceId)"
                              + " from vwByGeneral req1"
                              + " left join wfprocessInstanceState state1 on req1.instanceState = state1.id"
                              + " where instanceState = " + (Int32)ProcessInstanceState.Closed
                              + " and closureDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and closureDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // The scalar count replaces the -1 start value.
                nbClosedRequests = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbClosedRequests;
        }

        /// <summary>
        /// Returns the number of closed requests with at least one overdue action.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int
        CountNbOfClosedRequestsWithOverdue(FilterCriteriaCollection filterCriterias,
                                            string conditionOnRelevantData,
                                            Hashtable parametersRelevantData,
                                            DateTime dateFrom,
                                            DateTime dateTo,
                                            bool isProcessSupervisorWithLimitedAccessRight,
                                            string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbOfClosedRequestsWithDelay = -1;

            bool isTransactionContinued = false;

            // Same ownership rule: an open caller transaction is left alone.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // Selects Closed instances with closureDate on or before @dateTo. The next lines
                // also require submissionDate inside the range, so an instance must be both
                // submitted in the range and closed by its end.
                strRequestSql = "select count(req1.processInstanceId)"
                                + " from vwByGeneral req1"
                                + " left join wfprocessInstanceState state1 on req1.instanceState = state1.id"
                                + " where closureDate<=@dateTo" + " and instanceState = " + (Int32)ProcessInstanceState.Closed;

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";


                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);


                // Runs with the merged table of dates, filter parameters and relevant-data
                // parameters.
                nbOfClosedRequestsWithDelay = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));

            }
            else
            {
                // Supervisor path: closureDate must lie between dateFrom and dateTo inclusive,
                // with no submissionDate bound. The state test is added after the supervisor
                // restriction.
                strRequestSql = "select count(processInstanceId)"
                             + " from vwByGeneral req1"
                             + " left join wfprocessInstanceState state1 on req1.instanceState = state1.id"
                             + " where closureDate<=" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                             + " and closureDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                             + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                             + " and " + sqlQueryProcessInstancesForSupervisor
                             + " and instanceState = " + (Int32)ProcessInstanceState.Closed
                             + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // Direct execution with no parameters; the count is converted through
                // GetInt32FieldValue.
                nbOfClosedRequestsWithDelay = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbOfClosedRequestsWithDelay;
        }

        /// <summary>
        /// Returns the number of closed requests with at least one overdue action.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int
        CountNbOfClosedRequestsWithOverdueActions(FilterCriteriaCollection filterCriterias,
                                                    string conditionOnRelevantData,
                                                    Hashtable parametersRelevantData,
                                                    DateTime dateFrom,
                                                    DateTime dateTo,
                                                    bool isProcessSupervisorWithLimitedAccessRight,
                                                    string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbOfClosedRequestsWithDelay = -1;

            bool isTransactionContinued = false;

            // Only a transaction begun here is committed in the finally block.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // Closed instances whose activityDeadLine is on or before @dateTo. Submission
                // range and remainingTime < 0 are added on the following lines.
                strRequestSql = "select count(req1.processInstanceId)"
                                + " from vwByGeneral req1"
                                + " where activityDeadLine<=@dateTo" + " and instanceState = " + (Int32)ProcessInstanceState.Closed;

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";


                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                // Comes after the relevant-data condition, the same as in the running-request
                // variant, so that condition has to leave room for " and ...".
                strRequestSql += " and remainingTime < 0";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);


                // Runs the parameterized query; the count replaces the -1 start value.
                nbOfClosedRequestsWithDelay = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));

            }
            else
            {
                // Supervisor path: activityDeadLine up to dateTo and closureDate from dateFrom,
                // with no upper closure bound and no submissionDate bound, plus the Closed state
                // and remainingTime < 0.
                strRequestSql = "select count(processInstanceId)"
                             + " from vwByGeneral req1"
                             + " where activityDeadLine<=" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                             + " and closureDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                             + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                             + " and " + sqlQueryProcessInstancesForSupervisor
                             + " and instanceState = " + (Int32)ProcessInstanceState.Closed
                             + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                             + " and remainingTime < 0";

                // Direct execution of the literal query.
                nbOfClosedRequestsWithDelay = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbOfClosedRequestsWithDelay;
        }

        /// <summary>
        /// Returns the average of realization duration.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public double
        GetAverageOfRealizationDuration(FilterCriteriaCollection filterCriterias,
                                        string conditionOnRelevantData,
                                        Hashtable parametersRelevantData,
                                        DateTime dateFrom,
                                        DateTime dateTo,
                                        bool isProcessSupervisorWithLimitedAccessRight,
                                        string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            string strCast = string.Empty;
            Hashtable localParameters = null;
            // Both branches overwrite -1; a failing query throws out of the method rather than
            // returning it.
            double avgRealizationDuration = -1;

            bool isTransactionContinued = false;

            // Decides whether this method opens and later commits its own transaction.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // Both expressions give the realization time in seconds. Subtracting two Oracle dates
            // yields days, so multiplying by 24*60*60 converts it. A request submitted at 08:00
            // and closed at 10:30 the same day gives about 0.1042 days, which is 9000 seconds. SQL
            // Server's datediff(second, ...) returns 9000 directly.
            if (dataAccess.ProviderDbms == Dbms.Oracle)
                strCast = "to_number(to_single_byte (to_char ((closureDate - submissionDate) * 24 * 60*60, 'FM999999999990.00'), 'RN'), '9999999999.99')";
            else
                strCast = "datediff(second, submissionDate, closureDate)";

            // Only Closed instances are averaged. SQL Server also gets an explicit closureDate is
            // not null test, and other providers get a single space. avg skips null values in SQL,
            // so rows with no closure date would add nothing to the average anyway.
            strRequestSql = "select avg("
                         + strCast
                         + ") from vwByGeneral req1"
                         + " where instanceState = "
                         + (Int32)ProcessInstanceState.Closed
                         + (dataAccess.ProviderDbms == Dbms.SqlServer ? " and closureDate is not null" : " ");

            // The base query is shared by both branches; each branch appends only its own date
            // bounds and filters.
            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();

                // The parameterized path bounds submissionDate, so the average covers requests
                // submitted in the range, whenever they were closed.
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // The average, in seconds, is read through GetInt32FieldValue and widened to
                // double on assignment.
                avgRealizationDuration = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // The supervisor path bounds closureDate instead, so here the average covers
                // requests closed in the range.
                strRequestSql += " and closureDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and closureDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // Direct execution; its converted result replaces the -1.
                avgRealizationDuration = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return avgRealizationDuration;
        }

        /// <summary>
        /// Returns the average of realization duration for the requests with at least one overdue action.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public double
        GetAverageOfRealizationDurationExceptOverdue(FilterCriteriaCollection filterCriterias,
                                                        string conditionOnRelevantData,
                                                        Hashtable parametersRelevantData,
                                                        DateTime dateFrom,
                                                        DateTime dateTo,
                                                        bool isProcessSupervisorWithLimitedAccessRight,
                                                        string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            string strCast = string.Empty;
            Hashtable localParameters = null;
            double avgRealizationDuration = -1;

            bool isTransactionContinued = false;

            // Same transaction rule as GetAverageOfRealizationDuration.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // Same seconds-based duration expressions as in GetAverageOfRealizationDuration.
            if (dataAccess.ProviderDbms == Dbms.Oracle)
                strCast = "to_number(to_single_byte (to_char ((closureDate - submissionDate) * 24 * 60*60, 'FM999999999990.00'), 'RN'), '9999999999.99')";
            else
                strCast = "datediff(second, submissionDate, closureDate)";

            // closureDate<=activityDeadLine keeps only instances closed no later than their
            // activity deadline. Rows with a null deadline or closure date make the comparison
            // unknown and drop out. The double space after where does not matter to SQL.
            strRequestSql = "select avg("
                         + strCast
                         + ") from vwByGeneral req1"
                         + " where  closureDate<=activityDeadLine and instanceState = "
                         + (Int32)ProcessInstanceState.Closed
                         + (dataAccess.ProviderDbms == Dbms.SqlServer ? " and closureDate is not null" : " ");

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();

                // Parameterized path: inclusive submissionDate range with bound dates.
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // The average comes back through GetInt32FieldValue and is widened to double.
                avgRealizationDuration = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // Supervisor path: the closure date, not the submission date, must fall in the
                // range.
                strRequestSql += " and closureDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and closureDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // Direct execution of the literal query.
                avgRealizationDuration = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if(isTransactionContinued)
            {
                if(dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return avgRealizationDuration;
        }

        /// <summary>
        /// Returns the number of requests per day.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public double
            CountNbOfRequestsPerDay(FilterCriteriaCollection filterCriterias,
                                    string conditionOnRelevantData,
                                    Hashtable parametersRelevantData,
                                    DateTime dateFrom,
                                    DateTime dateTo,
                                    bool isProcessSupervisorWithLimitedAccessRight,
                                    string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            string strCast = string.Empty;
            // nbOfDays is 0 only until a branch sets it. Both branches raise it to at least 1
            // before dividing, so the division never uses zero.
            int nbOfDays = 0;
            double nbOfRequestsPerDay = 0;
            Hashtable localParameters = null;

            bool isTransactionContinued = false;

            // Decides whether this method owns the transaction it commits later.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // strCast reduces submissionDate to its day. On SQL Server, a datetime converted to
            // float has days as its whole part, so FLOOR drops the time of day: 14 May 15:40
            // becomes 14 May 00:00. The Oracle expression builds a date from pieces of the
            // submissionDate text.
            if (dataAccess.ProviderDbms == Dbms.Oracle)
                strCast = "to_date(substr(submissionDate, 1, 6) || '20' || substr(submissionDate, 7, 2) || ' 00:00:00','DD-MM-YYYY HH24:MI:SS')";
            else
                strCast = "convert(datetime, FLOOR(convert(float, submissionDate)) , 102)";

            // The same day expression appears in the select, cast to integer as the divisor, and
            // in the group by added later. Both copies must stay identical, because a grouped
            // query can only select expressions it groups by or aggregates. where 1 = 1 lets every
            // following clause start with " and".
            strRequestSql = "select count(processInstanceId)/cast("
                         + strCast
                         + " as integer) from vwByGeneral req1"
                         + " where 1 = 1";

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();

                // Inclusive submissionDate range bound to parameters.
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                // The group by must follow the whole where clause, including the relevant-data
                // condition appended just above.
                strRequestSql += " group by " + strCast; //covers the "group by" statement

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // dateTo - dateFrom gives the range as a TimeSpan. If dateTo is before dateFrom,
                // Days is negative, and Math.Max turns that into 1 as well.
                TimeSpan ts = dateTo - dateFrom;
                nbOfDays = Math.Max(1, ts.Days);

                // ts.Days counts whole days only and drops the rest. From the 1st at 00:00 to the
                // 11th at 00:00 gives 10, so a scalar of 25 gives 2.5. A range shorter than 24
                // hours counts as one day.
                nbOfRequestsPerDay = DataAccess.GetDoubleFieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters)) / nbOfDays;
            }
            else
            {
                // Supervisor path: the same submission range written as literals, followed by
                // filters, the supervisor restriction and the optional condition, before the same
                // group by.
                strRequestSql += " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                strRequestSql += " group by " + strCast; //covers the "group by" statement

                // The day count is the same as on the parameterized path. For example, the 1st at
                // 00:00 to the 8th at 12:00 gives Days = 7, because the half day is dropped.
                TimeSpan ts = dateTo - dateFrom;
                nbOfDays = Math.Max(1, ts.Days);

                // The scalar is read as a double before dividing, so the quotient keeps its
                // fraction until the rounding below.
                nbOfRequestsPerDay = DataAccess.GetDoubleFieldValue(dataAccess.ExecuteScalarDirect(strRequestSql)) / nbOfDays;
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            // Rounds to two decimals by formatting and parsing back, both with the current
            // culture, so the group separators that N2 inserts are read back correctly. Under
            // en-US, 1234.567 formats as "1,234.57" and parses to 1234.57.
            nbOfRequestsPerDay = double.Parse (string.Format("{0:N2}", nbOfRequestsPerDay));

            return nbOfRequestsPerDay;
        }

        /// <summary>
        /// Returns the results (2 columns dataset : requester + value) for the top requesters.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="nbOfTopRequester">Number of top requester to get</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public DataSet GetResultsForTopRequesters(FilterCriteriaCollection filterCriterias,
                                                    string conditionOnRelevantData,
                                                    Hashtable parametersRelevantData,
                                                    DateTime dateFrom,
                                                    DateTime dateTo,
                                                    int nbOfTopRequester,
                                                    bool isProcessSupervisorWithLimitedAccessRight,
                                                    string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            // Stays null only if an exception leaves the method; each branch assigns the DataSet
            // its query returns.
            DataSet datasetResults = null;

            bool isTransactionContinued = false;

            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // Top-N is written differently per provider. Every provider except Oracle uses select
            // top N directly. Oracle wraps the grouped, ordered query in a subquery and filters on
            // rownum outside it, because rownum is assigned before an order by in the same query
            // block. nbOfTopRequester is an int, so only digits enter the text.
            if (dataAccess.ProviderDbms == Dbms.Oracle)
                strRequestSql = "select * from ( select ";
            else
                strRequestSql = "select top " + nbOfTopRequester + " ";

            // Each requester's count of requests is the ranking value.
            strRequestSql += "requester,count(processInstanceId) resultValue from vwByGeneral req1"
                          + " where requester is not null";


            // Parameterized path: inclusive submissionDate range, then filters and the
            // relevant-data condition, then grouping.
            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();

                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);


                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                    filterCriterias,
                                                                    " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                // Closes the Oracle subquery. rownum < N+1 keeps rows 1 to N, so nbOfTopRequester
                // = 5 gives "rownum < 6" and five rows. Ordering by resultValue desc puts the
                // largest counts first; rows with equal counts have no defined order.
                if (dataAccess.ProviderDbms == Dbms.Oracle)
                    strRequestSql += " group by requester order by resultValue desc ) where rownum < "
                                + (nbOfTopRequester + 1);
                else
                    strRequestSql += " group by requester order by resultValue desc";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // The result lands in a table named TopRequesters inside the returned DataSet,
                // with the columns requester and resultValue.
                datasetResults = dataAccess.ExecuteQuery(strRequestSql, localParameters, "TopRequesters");
            }
            else
            {
                // Supervisor path: literal dates, static filter text and the supervisor
                // restriction take the place of bound parameters.
                strRequestSql += " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom)
                              + " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // The same provider split as above. On Oracle, the closing parenthesis here pairs
                // with the "select * from (" opened at the start.
                if (dataAccess.ProviderDbms == Dbms.Oracle)
                    strRequestSql += " group by requester order by resultValue desc) where rownum < " + (nbOfTopRequester + 1);
                else
                    strRequestSql += " group by requester order by resultValue desc";

                // No parameter table is sent; the table name matches the parameterized path, so
                // callers read both results the same way.
                datasetResults = dataAccess.ExecuteQueryDirect(strRequestSql, "TopRequesters");
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return datasetResults;
        }

        #endregion

        #region "Functions about Actions"
        /// <summary>
        /// Returns the number of different participants.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int GetNbOfDifferentParticipant(FilterCriteriaCollection filterCriterias,
                                               string conditionOnRelevantData,
                                               Hashtable parametersRelevantData,
                                               DateTime dateFrom,
                                               DateTime dateTo,
                                               bool isProcessSupervisorWithLimitedAccessRight,
                                               string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbOfDifferentParticipant = -1;

            bool isTransactionContinued = false;

            // Only when this is true does the method begin, and later commit, a SQL Server
            // transaction.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // where 1 = 1 is always true and only gives the following clauses a place to start
            // with " and".
            strRequestSql = "select count(distinct participant) from vwByGeneral req1 where 1 = 1";

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();

                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");

                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                // Appended after the relevant-data condition, so that condition is followed by
                // this clause rather than ending the statement. count(distinct participant) skips
                // nulls in SQL in any case.
                strRequestSql += " and participant is not null";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Runs with the merged parameters; the distinct count is converted through
                // GetInt32FieldValue.
                nbOfDifferentParticipant = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // Supervisor path: the submissionDate range and the same participant test, written
                // as literals.
                strRequestSql += " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                              + " and participant is not null";

                // Direct execution; no parameter table is sent.
                nbOfDifferentParticipant = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbOfDifferentParticipant;
        }

        /// <summary> 
        /// Returns the number of running actions (not closed)
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int GetNbOfRunningAction(FilterCriteriaCollection filterCriterias,
                                        string conditionOnRelevantData,
                                        Hashtable parametersRelevantData,
                                        DateTime dateFrom,
                                        DateTime dateTo,
                                        bool isProcessSupervisorWithLimitedAccessRight,
                                        string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbOfRunningAction = -1;

            bool isTransactionContinued = false;

            // Same ownership rule: a caller's transaction is left open and uncommitted.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // Counts distinct instances, not action rows: an instance with three open actions adds
            // 1.
            strRequestSql = "SELECT count(distinct processInstanceId) FROM vwByGeneral req1 where 1 = 1";

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // An action is still running when its cloturedate falls after @dateTo or is null,
                // meaning it was not closed by the end of the range. For example, an action closed
                // one day after dateTo counts as running for that range. The parentheses keep the
                // or from absorbing the submission clauses.
                strRequestSql += " and (cloturedate>@dateTo or cloturedate is null) and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Runs with the merged table and converts the distinct count.
                nbOfRunningAction = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // Supervisor path: the same open-at-dateTo test, with submissionDate bounded only
                // from above.
                strRequestSql += " and (cloturedate>" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " or cloturedate is null) and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // Direct execution of the literal query.
                nbOfRunningAction = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbOfRunningAction;
        }

        /// <summary>
        /// Returns the number of overdue running actions (not closed).
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int GetNbOfOverdueAction(FilterCriteriaCollection filterCriterias,
                                        string conditionOnRelevantData,
                                        Hashtable parametersRelevantData,
                                        DateTime dateFrom,
                                        DateTime dateTo,
                                        bool isProcessSupervisorWithLimitedAccessRight,
                                        string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbOfOverdueAction = -1;

            bool isTransactionContinued = false;

            // Decides whether the finally block has a transaction of its own to commit.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // count(*) counts every matching row, so the result is a number of action rows rather
            // than of instances.
            strRequestSql = "SELECT count(*) FROM vwByGeneral req1 where 1 = 1";

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // Rows with a null activity deadline are not counted as overdue.
                strRequestSql += " and (cloturedate>@dateTo or cloturedate is null) and activitydeadline<@dateTo and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                // The deadline test set above is strict: an action whose deadline equals dateTo
                // exactly is not yet counted as overdue.
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Runs with the merged parameters; the row count replaces -1.
                nbOfOverdueAction = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // Supervisor path: open at dateTo, submitted by dateTo with no lower bound, and
                // deadline strictly before dateTo.
                strRequestSql += " and (cloturedate>" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " or cloturedate is null) and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and activitydeadline<" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // Direct execution with no parameter table.
                nbOfOverdueAction = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }


            return nbOfOverdueAction;
        }

        /// <summary>
        /// Returns the number of closed action.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int GetNbOfClosedAction(FilterCriteriaCollection filterCriterias,
                                       string conditionOnRelevantData,
                                       Hashtable parametersRelevantData,
                                       DateTime dateFrom,
                                       DateTime dateTo,
                                       bool isProcessSupervisorWithLimitedAccessRight,
                                       string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbOfClosedAction = -1;

            bool isTransactionContinued = false;

            // Only a transaction opened here is committed at the end.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // A non-null cloturedate marks an action as closed. Counting distinct
            // processInstanceId turns the result into the number of instances with at least one
            // matching closed action.
            strRequestSql = "SELECT count(distinct processInstanceId) FROM vwByGeneral req1 where cloturedate is not null";

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // The parameterized path bounds the closing date, both ends inclusive.
                strRequestSql += " and cloturedate>=@dateFrom and cloturedate<=@dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Runs with the merged table; the distinct count is converted through
                // GetInt32FieldValue.
                nbOfClosedAction = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // The supervisor path bounds submissionDate instead. For example, an action
                // submitted in February and closed in March counts for a February range here, and
                // for a March range on the parameterized path.
                strRequestSql += " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                               + " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // Direct execution of the literal query.
                nbOfClosedAction = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbOfClosedAction;
        }

        /// <summary>
        /// Returns the number of closed action with overdue.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int GetNbOfClosedActionWithOverdue(FilterCriteriaCollection filterCriterias,
                                                    string conditionOnRelevantData,
                                                    Hashtable parametersRelevantData,
                                                    DateTime dateFrom,
                                                    DateTime dateTo,
                                                    bool isProcessSupervisorWithLimitedAccessRight,
                                                    string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbOfClosedActionWithOverdue = -1;

            bool isTransactionContinued = false;

            // Same transaction ownership rule as the other counts.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction (IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // An action counts when it was closed after its deadline. The comparison is unknown
            // when either date is null, so such rows drop out, and distinct again counts instances
            // rather than rows.
            strRequestSql = "SELECT count(distinct processInstanceId) FROM vwByGeneral req1 where cloturedate > activitydeadline";

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // Parameterized path: the closing date lies in the range, both ends inclusive.
                strRequestSql += " and cloturedate>=@dateFrom and cloturedate<=@dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Runs with the merged parameters.
                nbOfClosedActionWithOverdue = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // Supervisor path: submissionDate bounds take the place of closing-date bounds.
                strRequestSql += " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // Direct execution; the count replaces -1.
                nbOfClosedActionWithOverdue = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbOfClosedActionWithOverdue;
        }

        /// <summary>
        /// Returns the number of actions to assign.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int GetNbOfActionToAssign(FilterCriteriaCollection filterCriterias,
                                         string conditionOnRelevantData,
                                         Hashtable parametersRelevantData,
                                         DateTime dateFrom,
                                         DateTime dateTo,
                                         bool isProcessSupervisorWithLimitedAccessRight,
                                         string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbOfActionToAssign = -1;

            bool isTransactionContinued = false;

            // Only a transaction begun here is committed in the finally block.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction (IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // participant is null marks an action that is not yet assigned. count(assignmentId)
            // counts matching rows whose assignmentId is non-null, without distinct.
            strRequestSql = "SELECT count(assignmentId) FROM vwByGeneral req1 where participant is null";

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // Still open at @dateTo, meaning closed after it or not closed, and submitted
                // inside the range.
                strRequestSql += " and (cloturedate>@dateTo or cloturedate is null) and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Runs with the merged parameters.
                nbOfActionToAssign = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // Supervisor path: the open test is the same, but activityDate up to dateTo
                // replaces the submissionDate range.
                strRequestSql += " and (cloturedate>" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                               + " or cloturedate is null) and activityDate<=" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // Direct execution of the literal query.
                nbOfActionToAssign = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbOfActionToAssign;
        }

        /// <summary>
        /// Returns the number of actions to do.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public int GetNbOfActionToDo(FilterCriteriaCollection filterCriterias,
                                     string conditionOnRelevantData,
                                     Hashtable parametersRelevantData,
                                     DateTime dateFrom,
                                     DateTime dateTo,
                                     bool isProcessSupervisorWithLimitedAccessRight,
                                     string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            int nbOfActionToDo = -1;

            bool isTransactionContinued = false;

            // Same ownership rule: a caller's open transaction is used and left open.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction (IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // participant is not null marks assigned actions. The open test on the next lines also
            // admits rows with isUsefull = 0, whatever their closing date.
            strRequestSql = "SELECT count(assignmentId) FROM vwByGeneral req1 where participant is not null";

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // The three alternatives are joined by or inside parentheses, so the date clauses
                // after them still apply to every row. For example, an action closed before dateTo
                // still counts when isUsefull is 0, provided it was submitted in the range.
                strRequestSql += " and (cloturedate>@dateTo or cloturedate is null or isUsefull = 0) and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Runs with the merged parameters; the count replaces -1.
                nbOfActionToDo = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(strRequestSql, localParameters));
            }
            else
            {
                // Supervisor path: the same three-way open test, with submissionDate bounded only
                // by dateTo.
                strRequestSql += " and (cloturedate>" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                               + " or cloturedate is null or isUsefull = 0) and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                // Direct execution with no parameter table.
                nbOfActionToDo = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(strRequestSql));
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return nbOfActionToDo;
        }

        /// <summary>
        /// Returns the results (2 columns dataset : participant + value) for the top participants.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="nbOfTopParticipant">Number of top participant to get</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public DataSet GetResultsForTopParticipants(FilterCriteriaCollection filterCriterias,
                                                    string conditionOnRelevantData,
                                                    Hashtable parametersRelevantData,
                                                    DateTime dateFrom,
                                                    DateTime dateTo,
                                                    int nbOfTopParticipant,
                                                    bool isProcessSupervisorWithLimitedAccessRight,
                                                    string sqlQueryProcessInstancesForSupervisor
            )
        {
            string strRequestSql = null;
            Hashtable localParameters = null;
            DataSet datasetResults = null;

            bool isTransactionContinued = false;

            // Decides whether this method opens and commits its own transaction.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction (IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // The same provider split as in GetResultsForTopRequesters. Providers other than
            // Oracle get select top N, and Oracle gets a subquery filtered later on rownum.
            if (dataAccess.ProviderDbms == Dbms.Oracle)
                strRequestSql = "select * from (select ";
            else
                strRequestSql = "select top " + nbOfTopParticipant.ToString() + " ";

            // Same plain count as in the top requesters query: a participant with 5 instances
            // reports 5.
            strRequestSql += "participant,count(processInstanceId) resultValue from vwByGeneral req1 where participant is not null";

            if (isProcessSupervisorWithLimitedAccessRight == false)
            {
                localParameters = new Hashtable ();
                // Parameterized path: inclusive submissionDate range with bound dates.
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";

                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                // group by and order by go inside the Oracle subquery, before the closing
                // parenthesis added next, so rownum filters rows that are already ordered.
                strRequestSql += " group by participant order by resultValue desc";

                // Closes the Oracle subquery with rownum < N+1; for example, N = 3 keeps three
                // rows. Other providers only get a trailing space because top already limits them.
                if (dataAccess.ProviderDbms == Dbms.Oracle)
                    strRequestSql += " ) where rownum < "
                                + (nbOfTopParticipant + 1);
                else
                    strRequestSql += " ";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // The table is named TopRequesters here too, with the columns participant and
                // resultValue, so callers look it up under that name.
                datasetResults = dataAccess.ExecuteQuery(strRequestSql, localParameters, "TopRequesters");
            }
            else
            {
                // Supervisor path: literal dates, filters and restriction, then the grouping
                // inside the possible Oracle subquery.
                strRequestSql += " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                              + Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ")
                              + " and " + sqlQueryProcessInstancesForSupervisor
                              + " "
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                              + " group by participant order by resultValue desc";

                // Same Oracle closing as on the parameterized path.
                if (dataAccess.ProviderDbms == Dbms.Oracle)
                    strRequestSql += ") where rownum < " + (nbOfTopParticipant + 1);
                else
                    strRequestSql += " ";

                // Direct execution, using the same table name as the parameterized path.
                datasetResults = dataAccess.ExecuteQueryDirect(strRequestSql, "TopRequesters");
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            return datasetResults;
        }

        #endregion

        #region "Functions about Processes"

        /// <summary>
        /// Returns the results (2 columns dataset : process name + value) for the processes sorted by action volume.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="processesId">List of process id</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public DataSet GetResultsByActionVolume(FilterCriteriaCollection filterCriterias,
                                                string conditionOnRelevantData,
                                                Hashtable parametersRelevantData,
                                                DateTime dateFrom,
                                                DateTime dateTo,
                                                StringCollection processesId,
                                                bool isProcessSupervisorWithLimitedAccessRight,
                                                string sqlQueryProcessInstancesForSupervisor
                                                )
        {
            string request = null;
            string strFilterCriterias = null;
            string strRelevantData = null;
            Hashtable localParameters = null;
            // Starts as an empty DataSet, but each branch replaces it with the DataSet returned by
            // its first query, and the later tables are added to that one.
            DataSet dsResults = new DataSet ();
            DataSet localDataset = null;

            bool isTransactionContinued = false;

            // Same transaction rule as the single-value reports; all queries of this method run
            // inside the one transaction opened here.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction (IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // Supervisor path: the filter text and the supervisor restriction are built once and
            // reused by every grouped query below. Each query counts UniqueId rows per
            // processName.
            if (isProcessSupervisorWithLimitedAccessRight == true)
            {
                strFilterCriterias = Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ");
                strRelevantData = " and " + sqlQueryProcessInstancesForSupervisor + " ";

                // EncloseReservedKeyword quotes processName for the current provider in the select
                // list, and the alias keeps the column named processName. "due" counts actions
                // that were still open at dateTo and submitted by then.
                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                        + " processName, count(UniqueId) resultValue from vwByGeneral req1"
                        + " where (cloturedate>" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                        + " or cloturedate is null) and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                        + " " + strFilterCriterias + strRelevantData
                        + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                        + " group by processName";

                // The first result becomes dsResults itself, with its table named "due".
                dsResults = dataAccess.ExecuteQueryDirect (request, "due");

                // "overdue" adds a strict activitydeadline < dateTo test to the open-at-dateTo
                // rule.
                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                        + " processName, count(UniqueId) resultValue from vwByGeneral req1"
                        + " where (cloturedate > " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                        + " or cloturedate is null) and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                        + " and activitydeadline < " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                        + " " + strFilterCriterias + strRelevantData
                        + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                        + " group by processName";

                localDataset = dataAccess.ExecuteQueryDirect (request, "overdue");
                // Copy() is needed because a DataTable can belong to only one DataSet, and adding
                // the table still owned by localDataset would throw. The copy keeps the name
                // "overdue".
                dsResults.Tables.Add (localDataset.Tables["overdue"].Copy());

                // "closed" counts actions closed by dateTo among those submitted since dateFrom.
                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                        + " processName, count(UniqueId) resultValue from vwByGeneral req1"
                        + " where cloturedate<=" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                        + " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom)
                        + " " + strFilterCriterias + strRelevantData
                        + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                        + " group by processName";

                localDataset = dataAccess.ExecuteQueryDirect (request, "closed");
                // The table is copied into dsResults for the same reason as "overdue".
                dsResults.Tables.Add (localDataset.Tables["closed"].Copy());

                // "submitted" counts actions submitted in the range whose activityDate is no later
                // than dateTo.
                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                        + " processName, count(UniqueId) resultValue from vwByGeneral req1"
                        + " where submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                        + " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom)
                        + " and activityDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                        + " " + strFilterCriterias + strRelevantData
                        + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                        + " group by processName";

                localDataset = dataAccess.ExecuteQueryDirect (request, "submitted");
                dsResults.Tables.Add (localDataset.Tables["submitted"].Copy());

                // "inprogress" counts actions open at dateTo that have an assignationDate.
                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                        + " processName, count(UniqueId) resultValue from vwByGeneral req1"
                        + " where submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                        + " and (cloturedate>" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                        + " or cloturedate is null) and assignationDate is not null "
                        + strFilterCriterias + strRelevantData
                        + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                        + " group by processName";

                localDataset = dataAccess.ExecuteQueryDirect (request, "inprogress");
                dsResults.Tables.Add (localDataset.Tables["inprogress"].Copy());

                // "sumOutprogress" counts rows whose CloseDate differs from dateTo. A null
                // CloseDate makes <> unknown in SQL, so such rows are left out.
                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                + " processName, count(UniqueId) resultValue from vwByGeneral req1"
                + " where submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                + " and CloseDate <> " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                + " " + strFilterCriterias + strRelevantData
                + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                + " group by processName";

                localDataset = dataAccess.ExecuteQueryDirect (request, "sumOutprogress");
                dsResults.Tables.Add (localDataset.Tables["sumOutprogress"].Copy());


                // Lists the process names for the requested ids. BuildProcessIdList checks each id
                // as an integer before it is written into the in (...) list.
                request = "select distinct " + dataAccess.DbmsNativeSql.EncloseReservedKeyword ("processName")
                + " processName from vwByGeneral req1 where processId in ("
                + BuildProcessIdList(processesId)
                + ")";

                // localDataset now holds only processesIdData; the per-status tables were copied
                // into dsResults before this reassignment.
                localDataset = dataAccess.ExecuteQueryDirect (request, "processesIdData");
            }
            else
            {
                // Parameterized path: the same six tables, built with bound dates and the caller's
                // relevant-data parameters.
                localParameters = new Hashtable ();
                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName") + " processName, count(UniqueId) resultValue from vwByGeneral req1 where 1 = 1";
                request += " and (cloturedate>@dateTo or cloturedate is null) and submissionDate >= @dateFrom and submissionDate <= @dateTo";
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                request += dataAccess.BuildFilterCriterias (localParameters,
                                                               filterCriterias,
                                                               " and ");

                // conditionOnRelevantData sits between the where clauses and group by, so it must
                // be a where fragment and cannot carry its own group by.
                request += conditionOnRelevantData + " group by processName";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // The first result becomes dsResults, with its table named "due".
                dsResults = dataAccess.ExecuteQuery(request, localParameters, "due");


                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName") + " processName, count(UniqueId) resultValue from vwByGeneral req1";
                request += " where (cloturedate>@dateTo or cloturedate is null) and activitydeadline<@dateTo and submissionDate >= @dateFrom and submissionDate <= @dateTo";
                // Hashtable.Add throws on a key already present, so the table is cleared before
                // @dateFrom and @dateTo are added again for the next query.
                localParameters.Clear();
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);
                //Add filter criterias
                request += dataAccess.BuildFilterCriterias (localParameters,
                                                               filterCriterias,
                                                               " and ");
                request += conditionOnRelevantData + " group by processName";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // dsResults and the table name "overdue" go to FillTableFromQuery, so this path
                // adds its tables without the Copy step used on the supervisor path.
                dataAccess.FillTableFromQuery(request, localParameters, dsResults, "overdue");


                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName") + " processName, count(UniqueId) resultValue from vwByGeneral req1";
                // "closed" bounds the closing date on both ends and has no submissionDate bound on
                // this path.
                request += " where cloturedate>=@dateFrom and cloturedate<=@dateTo";
                localParameters.Clear();
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);
                //Add filter criterias
                request += dataAccess.BuildFilterCriterias (localParameters,
                                                               filterCriterias,
                                                               " and ");
                request += conditionOnRelevantData + " group by processName";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // The table is named "closed", matching the supervisor path.
                dataAccess.FillTableFromQuery(request, localParameters, dsResults, "closed");


                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName") + " processName, count(UniqueId) resultValue from vwByGeneral req1";
                // "submitted" counts actions submitted in the range.
                request += " where submissionDate >= @dateFrom and submissionDate <= @dateTo";
                localParameters.Clear();
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                request += dataAccess.BuildFilterCriterias (localParameters,
                                                               filterCriterias,
                                                               " and ");
                request += conditionOnRelevantData + " group by processName";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // The result is added to dsResults as "submitted".
                dataAccess.FillTableFromQuery(request, localParameters, dsResults, "submitted");


                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName") + " processName, count(UniqueId) resultValue from vwByGeneral req1";
                // "inprogress" counts actions open at dateTo among those submitted in the range;
                // the assignation test is added with the group by.
                request += " where (cloturedate>@dateTo or cloturedate is null) and submissionDate >= @dateFrom and submissionDate <= @dateTo";
                localParameters.Clear();
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                request += dataAccess.BuildFilterCriterias (localParameters,
                                                               filterCriterias,
                                                               " and ");
                // Only actions that have an assignation date are counted as in progress.
                request += conditionOnRelevantData + " and assignationDate is not null group by processName";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // The result is added to dsResults as "inprogress".
                dataAccess.FillTableFromQuery(request, localParameters, dsResults, "inprogress");


                request = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName") + " processName, count(UniqueId) resultValue from vwByGeneral req1";
                // "sumOutprogress" counts actions submitted in the range whose CloseDate differs
                // from @dateTo.
                request += " where submissionDate >= @dateFrom and submissionDate <= @dateTo and CloseDate <> @dateTo";
                localParameters.Clear();
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                request += dataAccess.BuildFilterCriterias (localParameters,
                                                               filterCriterias,
                                                               " and ");
                request += conditionOnRelevantData + " group by processName";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // The last per-status table is added as "sumOutprogress" before the process-name
                // lookup.
                dataAccess.FillTableFromQuery(request, localParameters, dsResults, "sumOutprogress");
                // The ids are written into the text by BuildProcessIdList, which throws
                // ArgumentException on a non-integer id. That exception passes through the finally
                // block, which still commits.
                request = "select distinct " + dataAccess.DbmsNativeSql.EncloseReservedKeyword ("processName")
                + " processName from vwByGeneral req1 where processId in ("
                + BuildProcessIdList(processesId)
                + ") ";

                localDataset = dataAccess.ExecuteQuery(request, localParameters, "processesIdData");
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            // Merging runs after the finally block, outside the transaction.
            // MergeDataSetResultsForProcess receives the process names first and the per-status
            // tables second, with false as its last argument.
            DataSet mergedDataset = this.MergeDataSetResultsForProcess(localDataset, dsResults, false);

            // Both input DataSets are disposed after the merge; only mergedDataset is returned.
            localDataset.Dispose();
            dsResults.Dispose();

            return mergedDataset;
        }

        /// <summary>
        /// Returns the results (2 columns dataset : process name + value) for the processes sorted by action duration.
        /// </summary>
        /// <param name="filterCriterias">Collection of filter criteria</param>
        /// <param name="conditionOnRelevantData">Condition about relevant datas (WARNING : must match a where close i.e. "where ...")</param>
        /// <param name="parametersRelevantData">The hashtable containing all parameters of the relevant condition</param>
        /// <param name="dateFrom">Start date</param>
        /// <param name="dateTo">Date end</param>
        /// <param name="processesId">List of process id</param>
        /// <param name="isProcessSupervisorWithLimitedAccessRight">Indicates that the current user is a process supervisor with limited access right</param>
        /// <param name="sqlQueryProcessInstancesForSupervisor">the sql query to get process instances concerned by our supervisor (if any)</param>
        public DataSet GetResultsByActionDuration(FilterCriteriaCollection filterCriterias, 
                                                  string conditionOnRelevantData, 
                                                  Hashtable parametersRelevantData,
                                                  DateTime dateFrom,
                                                  DateTime dateTo,
                                                  StringCollection processesId,
                                                  bool isProcessSupervisorWithLimitedAccessRight,
                                                  string sqlQueryProcessInstancesForSupervisor
                                                  )
        {
            string strRequestSql = null;
            string strCast = string.Empty;
            string strCastAlt = string.Empty;
            string strFilterCriterias = null;
            string strRelevantData = null;
            Hashtable localParameters = null;
            // Replaced by the DataSet of the first query on either path; later tables are added to
            // that one.
            DataSet dsResults = new DataSet ();
            DataSet localDataset = null;

            bool isTransactionContinued = false;

            // All queries of this method share the transaction opened here, if any.
            isTransactionContinued = !dataAccess.IsActiveTransaction;

            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.BeginTransaction (IsolationLevel.ReadUncommitted);
                }
            }
            try
            {

            // Supervisor path: the filter text and the supervisor restriction are built once and
            // reused by each average below.
            if (isProcessSupervisorWithLimitedAccessRight == true)
            {
                strFilterCriterias = Helper.BuildFilterCriterias(this.dataAccess.ProviderName, filterCriterias, " and ");
                strRelevantData = " and " + sqlQueryProcessInstancesForSupervisor + " ";

                // Subtracting Oracle dates yields days, so multiplying by 24 gives hours.
                // strCastAlt casts that product to int. On SQL Server, strCast counts days and
                // strCastAlt counts hours between the deadline and the closing date.
                if (dataAccess.ProviderDbms == Dbms.Oracle)
                {
                    strCast = "to_single_byte (to_char ((CloseDate - activitydeadline) * 24, 'FM999999999990.00'), 'RN')";
                    strCastAlt = "cast(((closedate-activitydeadline)*24) as int)";
                }
                else
                {
                    strCast = "datediff(day, activitydeadline,cloturedate)";
                    strCastAlt = "datediff(hour, activitydeadline,cloturedate)";
                }

                // "averageActionOnTime" averages strCast over actions closed by their deadline
                // with a closure other than CancelForSuppression. A date bound is written only
                // when it is not DateTime.MinValue, so passing MinValue as dateFrom removes the
                // lower submission bound.
                strRequestSql = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                              + " processName,avg(" + strCast + ") resultValue from vwByGeneral req1"
                              + " where CloseDate <= activitydeadline and closure is not null and closure <> 'CancelForSuppression'"
                              + (dataAccess.ProviderDbms == Dbms.SqlServer ? " and CloseDate is not null" : " ")
                              + (dateFrom != DateTime.MinValue ? " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " " : " ")
                              + (dateTo != DateTime.MinValue ? " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo) + " " : " ")
                              + strFilterCriterias
                              + strRelevantData
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                              + " group by processName";

                // The first result becomes dsResults, with its table named "averageActionOnTime".
                dsResults = dataAccess.ExecuteQueryDirect (strRequestSql, "averageActionOnTime");

                // "averageActionClosedBeforeDeadLine" keeps only closure = 'Fulfil', and both
                // submission bounds are always written here.
                strRequestSql = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                              + " processName,avg(" + strCast + ") resultValue from vwByGeneral req1"
                              + " where CloseDate <= activitydeadline and closure is not null and closure <> 'CancelForSuppression'"
                              + (dataAccess.ProviderDbms == Dbms.SqlServer ? " and CloseDate is not null" : " ")
                              + " and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom)
                              + " and closure = 'Fulfil' "
                              + strFilterCriterias
                              + strRelevantData
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                              + " group by processName";

                localDataset = dataAccess.ExecuteQueryDirect (strRequestSql, "averageActionClosedBeforeDeadLine");
                // Copied into dsResults because a DataTable can belong to only one DataSet.
                dsResults.Tables.Add (localDataset.Tables["averageActionClosedBeforeDeadLine"].Copy());

                // "averageActionOverdue" averages strCastAlt, in hours, over actions whose
                // activityDate passed the deadline, whose deadline is before dateTo and that are
                // still open at dateTo.
                strRequestSql = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                              + " processName,avg(" + strCastAlt + ") resultValue from vwByGeneral req1"
                              + " where activityDate > activitydeadline"
                              + (dataAccess.ProviderDbms == Dbms.SqlServer ? " and CloseDate is not null" : " ")
                              + " and activityDeadLine<" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and (cloturedate>" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " or cloturedate is null) and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                              + strFilterCriterias
                              + strRelevantData
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                              + " group by processName";

                localDataset = dataAccess.ExecuteQueryDirect (strRequestSql, "averageActionOverdue");
                // Copied into dsResults under the name "averageActionOverdue".
                dsResults.Tables.Add (localDataset.Tables["averageActionOverdue"].Copy());

                // "averageActionClosedAndOverdue" averages strCastAlt over actions closed after
                // their deadline, excluding CancelForSuppression, still open at dateTo and
                // submitted in the range.
                strRequestSql = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                              + " processName,avg(" + strCastAlt + ") resultValue from vwByGeneral req1"
                              + " where CloseDate > activitydeadline and closure <> 'CancelForSuppression' and submissionDate <= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " and (cloturedate>" + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateTo)
                              + " or cloturedate is null) and submissionDate >= " + Helper.SQLDateFormat(this.dataAccess.ProviderName, dateFrom) + " "
                              + strFilterCriterias
                              + strRelevantData
                              + (!string.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ")
                              + " group by processName";

                localDataset = dataAccess.ExecuteQueryDirect (strRequestSql, "averageActionClosedAndOverdue");
                // Copied into dsResults before localDataset is reused.
                dsResults.Tables.Add (localDataset.Tables["averageActionClosedAndOverdue"].Copy());


                // Process names for the requested ids; the list is built and checked by
                // BuildProcessIdList.
                strRequestSql = "select distinct " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                            + " processName from vwByGeneral req1 where processId in ("
                            + BuildProcessIdList(processesId)
                            + ")";

                // localDataset now holds only processesIdData for the merge below.
                localDataset = dataAccess.ExecuteQueryDirect (strRequestSql, "processesIdData");
            }
            else
            {
                // Parameterized path: the four averages are built with bound dates.
                localParameters = new Hashtable();

                // Only SQL Server and Oracle set the two expressions. DATEDIFF counts boundaries
                // crossed, so a deadline at 23:00 and a closure at 01:00 the next day give
                // DATEDIFF(d) = 1. A deadline at 09:00 and an activityDate at 15:00 the same day
                // give DATEDIFF(hh) = 6.
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    strCast = "DATEDIFF(d, activityDeadline, closureDate)";
                    strCastAlt = "DATEDIFF(hh, activityDeadline, activityDate)";
                }
                else if (dataAccess.ProviderDbms == Dbms.Oracle)
                {
                    strCast = "to_number(to_single_byte(to_char((closureDate - req1.activityDeadline) * 24), 'FM999999999990.00'), 'RN')";
                    strCastAlt = "cast((activityDate-activityDeadline)*24 as int)";
                }

                // On time means closed by the deadline with a closure set, and either a Fulfil
                // closed since @dateFrom or any closure other than Fulfil and
                // CancelForSuppression.
                strRequestSql = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                              + " processName,avg(" + strCast + ") resultValue from vwByGeneral req1"
                              + " where (CloseDate <= activitydeadline "
                              + " and closure is not null"
                              + " and ((closure = 'Fulfil' and cloturedate >= @dateFrom) or (closure <> 'Fulfil' and closure <> 'CancelForSuppression')))";
                // SQL Server additionally requires an activityDate.
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                    strRequestSql += " and activityDate is not null";
                // Inclusive submissionDate range added after the grouped condition in parentheses.
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                strRequestSql += " group by processName";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // The first result becomes dsResults, with its table named "averageActionOnTime".
                dsResults = dataAccess.ExecuteQuery(strRequestSql, localParameters, "averageActionOnTime");


                // Cleared because Hashtable.Add throws on a key already present, and @dateFrom and
                // @dateTo are added again below.
                localParameters.Clear();
                // "averageActionClosedBeforeDeadLine" uses the same on-time test, written with
                // CancelForSuppression excluded for every closure value.
                strRequestSql = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName") + " processName,avg(" + strCast + ") resultValue from vwByGeneral req1";
                strRequestSql += " where (CloseDate <= activitydeadline";
                strRequestSql += " and closure is not null";
                strRequestSql += " and ((closure = 'Fulfil' and cloturedate >= @dateFrom) or (closure <> 'Fulfil'))";
                strRequestSql += " and closure <> 'CancelForSuppression')"; 
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                    strRequestSql += " and activityDate is not null";
                strRequestSql += " and submissionDate >= @dateFrom and submissionDate <= @dateTo";
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                strRequestSql += " group by processName";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Added to dsResults as "averageActionClosedBeforeDeadLine".
                dataAccess.FillTableFromQuery(strRequestSql, localParameters, dsResults, "averageActionClosedBeforeDeadLine");


                localParameters.Clear();
                strRequestSql = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName") + " processName,avg(" + strCastAlt + ") resultValue from vwByGeneral req1";
                // "averageActionOverdue" averages strCastAlt over actions whose activityDate
                // passed the deadline.
                strRequestSql += " where activityDate > activitydeadLine";
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                    strRequestSql += " and activityDate is not null";
                // On this path the range applies to activityDate, not submissionDate.
                strRequestSql += " and activityDate >= @dateFrom and activityDate <= @dateTo";
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                strRequestSql += " group by processName";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Added to dsResults as "averageActionOverdue".
                dataAccess.FillTableFromQuery(strRequestSql, localParameters, dsResults, "averageActionOverdue");


                localParameters.Clear();
                // "averageActionClosedAndOverdue" averages strCastAlt over actions closed after
                // their deadline, with cloturedate since @dateFrom.
                strRequestSql = "select " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                              + " processName,avg(" + strCastAlt + ") resultValue from vwByGeneral req1"
                              + " where (cloturedate >= @dateFrom"
                              //Add  closure <> 'CancelForSuppression' to avoid take into acount a close/cancel by the supervisor 
                              + " and closure <> 'CancelForSuppression')"
                              + " and CloseDate > activitydeadline";
                // The activityDate range applies here as well.
                strRequestSql += " and activityDate >= @dateFrom and activityDate <= @dateTo";
                localParameters.Add("@dateFrom", dateFrom);
                localParameters.Add("@dateTo", dateTo);

                //Add filter criterias
                strRequestSql += dataAccess.BuildFilterCriterias (localParameters,
                                                                     filterCriterias,
                                                                     " and ");
                //Add condition on relevant datas
                strRequestSql += conditionOnRelevantData;

                strRequestSql += " group by processName";

                //Merge with parametersRelevantData
                localParameters = Helper.MergeHashtables(localParameters, parametersRelevantData);

                // Added to dsResults as "averageActionClosedAndOverdue".
                dataAccess.FillTableFromQuery(strRequestSql, localParameters, dsResults, "averageActionClosedAndOverdue");

                // Process names for the requested ids; a non-integer id makes BuildProcessIdList
                // throw.
                strRequestSql = "select distinct " + dataAccess.DbmsNativeSql.EncloseReservedKeyword("processName")
                            + " processName from vwByGeneral req1 where processId in ("
                            + BuildProcessIdList(processesId)
                            + ") ";

                localDataset = dataAccess.ExecuteQuery(strRequestSql, localParameters, "processesIdData");
            }

            }
            finally
            {
            if (isTransactionContinued)
            {
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataAccess.CommitTransaction();
                }
            }
            }

            // Merged after the transaction is committed, with the process names first, the
            // averages second and false as the last argument.
            DataSet mergedDataset = this.MergeDataSetResultsForProcess(localDataset, dsResults, false);

            // Both inputs are disposed once merged; only mergedDataset is returned.
            localDataset.Dispose();
            dsResults.Dispose();

            return mergedDataset;
        }

        #endregion

        /// <summary>
        /// Builds the comma separated list of numeric process ids used in an "in (...)" clause.
        /// </summary>
        private static string BuildProcessIdList(StringCollection processesId)
        {
            // An empty collection yields "0", so the surrounding "in (0)" is still valid SQL.
            // processesId itself is read without a null check.
            if (processesId.Count == 0)
                return "0";

            List<string> ids = new List<string>();
            // Only the first element is split on commas; any further elements of the collection
            // are not read.
            foreach (string id in processesId[0].Split(','))
            {
                long value;
                // NumberStyles.Integer allows surrounding whitespace and a leading sign, and the
                // invariant culture fixes the digits. Any token that fails, including the empty
                // one in "12,,7", throws ArgumentException naming processesId.
                if (!long.TryParse(id.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    throw new ArgumentException("Invalid process id.", "processesId");
                // Each id is written back from the parsed value, so "007" becomes "7" and "+7"
                // becomes "7".
                ids.Add(value.ToString(CultureInfo.InvariantCulture));
            }
            // The canonical ids are joined with commas: a first element of " 12, 7 " gives "12,7".
            return string.Join(",", ids);
        }
    }
}
