/*
 * Computes workflow report figures over a date window: counts, average durations, rankings and
 * per-activity tables, read from the process instance, activity instance, activity definition,
 * participant and user tables. Every public report checks whether the shared DataAccess already
 * has a transaction. Only when none is active does it begin a read-uncommitted one, and it commits
 * that one in a finally block, so a report can run inside a caller's transaction. Each report
 * builds one of two SQL variants chosen by isProcessSupervisorWithLimitedAccessRight. One writes
 * formatted dates, filter text and the caller's instance subquery into the text and runs its main
 * queries directly; the other binds @DATE_FROM and @DATE_TO and the filter values as parameters.
 * The two per-activity reports collect several tables into one DataSet and hand them, with the
 * activity list selected through BuildProcessIdFilter, to the inherited BuildFinalDataSet.
 */
using System;
using System.Data;
using System.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.My.Collections;
using System.Collections.Specialized;
namespace Selnotec.Workflow.Processes.Runtime
{

   
	/// <summary>
	/// Report queries over process and activity instances. The DataAccess property is the only
	/// state; the constructors set it and every report uses it, so all reports on one instance
	/// share its connection and any transaction open on it.
	/// </summary>
	public class ByProcessReportManager : ReportManager
    {
        /// <summary>
        /// Builds a DataAccess from the provider name and connection string and passes it to the
        /// DataAccess overload, so both routes end with the same assignment.
        /// </summary>
        public ByProcessReportManager(string providerName, string connectionString )
            : this(new DataAccess(providerName, connectionString))
        {
        }

        /// <summary>
        /// Reuses an existing DataAccess, so reports run on that object's connection and can join a
        /// transaction the caller already began on it; the object is stored as given.
        /// </summary>
        public ByProcessReportManager(DataAccess parentDataAccess )
        {
            DataAccess = parentDataAccess;
        }

        /// <summary>
        /// Overrides the ReportManager member and is sealed, so no further subclass can replace it;
        /// the auto-property holds the one DataAccess that every query in this class runs through.
        /// </summary>
        internal override sealed DataAccess DataAccess
        {
            get;
            set;
        }

        /// <summary>
        /// Uses the pair at index 1 only when useDistributedDatabaseSource is true and
        /// connectionStrings holds more than one entry; in every other case index 0 is used. With
        /// two entries and the flag set the second pair is chosen; with one entry and the flag set
        /// it falls back to the first. Only connectionStrings.Count is checked, so providerNames is
        /// expected to have an entry at whichever index is chosen.
        /// </summary>
        public ByProcessReportManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource )
        {
            if (useDistributedDatabaseSource && (connectionStrings.Count > 1))
            {
                DataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
            }
            else
            {
                DataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
            }
        }

        #region Functions
        // Compter le nombre de demandeur différents pour chaque demande sur la période donnée
        public int CountNbOfDifferentRequester(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts distinct requesters whose instances were opened between dateFrom and dateTo,
            // both ends included. The inner query groups by ID_USER_REQUESTER so each requester
            // yields one row, and the outer COUNT counts those rows: instances opened by
            // requesters A, A and B give the groups A and B and a result of 2. A group formed by a
            // NULL requester is ignored by the outer COUNT of that column.
            string query;
            int nbResult;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            // needCommit records whether this call owns the transaction. When an outer caller
            // already has one active, none is started here and the finally block leaves committing
            // to that caller; when none is active, this method begins and later commits its own.
            if (needCommit)
            {
                // ReadUncommitted lets the report read rows that other transactions have written
                // but not yet committed, without waiting on their locks, so the figures can
                // include changes that are later rolled back.
                DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            // The try covers the whole query work, and the finally commits the transaction this
            // call began even when building or running a query throws, so no transaction it opened
            // is left pending on the shared DataAccess.
            try
            {
            // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // Supervisor variant: the dates are written into the text by
                // DbmsNativeSql.FormatDateTime, Reports.Helper returns the filter criteria as SQL
                // text, and sqlQueryProcessInstancesForSupervisor is pasted inside IN (...) to
                // restrict the count to the instances that subquery returns. For the IN to be
                // valid SQL that subquery has to return a single column of process instance ids.
                query = "SELECT COUNT(ID_USER_REQUESTER) AS RESULTAT " +
                        "FROM ( " +
                            "SELECT ID_USER_REQUESTER" +
                            " FROM WFPROCESS_INST" +
                            " WHERE WFPROCESS_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) +
                               "  AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " +
                               Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                               " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                               (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                            " GROUP BY ID_USER_REQUESTER" +
                            ") T1 ";

                // ExecuteScalarDirect receives only the query text, so parametersRelevantData is
                // not bound on this path and conditionOnRelevantData has to carry any values it
                // compares against directly in its text.
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                // Parameter variant: the dates and filter values travel in the hashtable instead
                // of the text. BuildFilterCriterias receives that same table, so whatever it binds
                // ends up alongside the dates.
                var parameters = new Hashtable();
                query = " SELECT COUNT(ID_USER_REQUESTER) AS RESULTAT" +
                        "  FROM (SELECT ID_USER_REQUESTER FROM WFPROCESS_INST";
                query += "  WHERE WFPROCESS_INST.DATE_OPEN >= @DATE_FROM" +
                    "  AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO";
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                // The relevant-data condition is appended straight after the filter text with no
                // connector of its own added, so it has to begin with AND (or another connector)
                // to form valid SQL after the existing WHERE conditions.
                if (!String.IsNullOrEmpty(conditionOnRelevantData))
                {
                    query += conditionOnRelevantData;
                }
                // The date parameters are added after BuildFilterCriterias has run; Hashtable.Add
                // throws on a key already present, so the filter builder must not have used these
                // names.
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                // Closes the derived table and aliases it T1, which the outer SELECT needs because
                // a derived table in the FROM clause must be named.
                query += " GROUP BY ID_USER_REQUESTER)T1";
                // Merges the caller's relevant-data values into the date and filter parameters;
                // the merged table replaces the local one and is what ExecuteScalar binds.
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            // nbResult is set on both paths before the finally runs; a throwing query leaves
            // through the finally and never reaches this return.
            return nbResult;
        }

        // Compter le nombre de Demandes En cours sur la période donnée
        public int CountNbOfRunningRequest(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts instances still running at dateTo: opened on or before dateTo and either
            // closed on or after dateTo or not closed at all. dateFrom does not enter any
            // condition, so the figure is a snapshot at the end of the window. An instance opened
            // long before the window and closed after dateTo counts; one closed a minute before
            // dateTo does not.
            string query;
            int nbResult;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // COUNT(ID_PROCESS) counts each matching instance row with a non-null ID_PROCESS,
                // so several instances of the same process each add one.
                query = "SELECT COUNT(ID_PROCESS) AS RESULTAT FROM WFPROCESS_INST" +
                        " WHERE DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                           "  AND (DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR DATE_CLOSE IS NULL) " +
                           Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                           " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                           (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                var parameters = new Hashtable();
                // The explicit OR DATE_CLOSE IS NULL matters: comparing a NULL DATE_CLOSE with
                // @DATE_TO yields unknown, so without it every instance that is still open would
                // be dropped from the running count.
                query = " SELECT COUNT(ID_PROCESS) AS RESULTAT FROM WFPROCESS_INST ";
                query += "  WHERE DATE_OPEN <= @DATE_TO" +
                        "  AND (DATE_CLOSE >= @DATE_TO OR DATE_CLOSE IS NULL)";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                // conditionOnRelevantData is appended without a null check; concatenating a null
                // string in C# adds nothing, so a null condition leaves the query unchanged.
                query += conditionOnRelevantData;
                // The merged table is what ExecuteScalar binds, so relevant-data parameters
                // referenced by the condition are supplied here.
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return nbResult;
        }

        // Compter le nombre de Demandes En Retard en Cours sur la période donnée
        public int CountNbOfOverdueRequestInProgress(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts instances running at dateTo, using the same open and close snapshot as
            // CountNbOfRunningRequest, whose DATE_LIMIT is set and falls on or before dateTo. An
            // open instance with a deadline a day before dateTo counts; the same instance with no
            // DATE_LIMIT is left out by the IS NOT NULL test.
            string query;
            int nbResult;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // The deadline, open and close bounds are all compared with the formatted dateTo;
                // the supervisor IN clause and relevant-data text follow the filter criteria.
                query = "SELECT COUNT(ID_PROCESS) AS RESULTAT FROM WFPROCESS_INST" +
                        " WHERE DATE_LIMIT IS NOT NULL" +
                        "  AND DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                           " AND (DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR DATE_CLOSE IS NULL) " +
                        "  AND DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                        "  AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                var parameters = new Hashtable();
                // Parameter variant with @DATE_TO referenced three times, for the open, close and
                // deadline bounds; one bound value serves every reference to the name.
                query = " SELECT COUNT(ID_PROCESS) AS RESULTAT FROM WFPROCESS_INST WHERE DATE_LIMIT IS NOT NULL";
                query += "  AND DATE_OPEN <= @DATE_TO" +
                        "  AND (DATE_CLOSE >= @DATE_TO OR DATE_CLOSE IS NULL)" +
                        "  AND DATE_LIMIT <= @DATE_TO";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return nbResult;
        }

        // Compter le nombre de Demandes En Cours mais avec des actions En Retard sur la période donnée 
        public int CountNbOfRunningRequestWithOverdueActions(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts instances running at dateTo that have at least one activity instance whose
            // DATE_LIMIT is set and on or before dateTo. The join gives one row per matching
            // activity instance, so the inner GROUP BY ID_PROCESS_INST folds them back to one row
            // per process instance before the outer COUNT: an instance with three late activities
            // counts as 1, not 3.
            string query;
            int nbResult;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // The comma join on ID_PROCESS_INST pairs each process instance with its activity
                // instances; the deadline test reads the activity instance while the open and
                // close snapshot reads the process instance.
                query = "SELECT COUNT(ID_PROCESS_INST) AS RESULTAT" +
                        " FROM (" +
                        "  SELECT WFPROCESS_INST.ID_PROCESS_INST" +
                        "  FROM WFPROCESS_INST, WFACTIVITY_INST" +
                        "  WHERE WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST" +
                        "   AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL" +
                        "   AND WFACTIVITY_INST.DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                        "  AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                        "  AND (WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFPROCESS_INST.DATE_CLOSE IS NULL) " +
                           Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                        " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                        " GROUP BY WFPROCESS_INST.ID_PROCESS_INST" +
                        ") T1 ";
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                var parameters = new Hashtable();
                // Parameter variant with the same shape; the derived table is closed and aliased
                // t1 only after the filter and relevant-data text, so both apply inside the
                // grouping query rather than to the outer count.
                query = " SELECT COUNT(ID_PROCESS_INST) AS RESULTAT FROM("+      
                        " 	SELECT WFPROCESS_INST.ID_PROCESS_INST " +
                        " 	FROM WFPROCESS_INST, WFACTIVITY_INST " +
                        "   WHERE WFPROCESS_INST.ID_PROCESS_INST = WFACTIVITY_INST.ID_PROCESS_INST" +
                        " 	AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL ";
                query += "  AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_TO" +
                        "  AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO" +
                        "  AND (WFPROCESS_INST.DATE_CLOSE >= @DATE_TO OR WFPROCESS_INST.DATE_CLOSE IS NULL)";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                query += " 	GROUP BY WFPROCESS_INST.ID_PROCESS_INST "+
                         " 	)t1 ";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return nbResult;
        }


        // Compter le nombre de Demandes Terminées sur la période donnée
        public int CountNbOfClosedRequests(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts instances closed between dateFrom and dateTo, both ends included, that have
            // an opening date. A NULL DATE_CLOSE fails both range comparisons, so instances that
            // are still running drop out without an explicit test.
            string query;
            int nbResult;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // Supervisor variant: dateTo and dateFrom bound DATE_CLOSE here, unlike the
                // running counts, which look only at dateTo.
                query = "SELECT COUNT(ID_PROCESS) AS RESULTAT FROM WFPROCESS_INST" +
                        " WHERE DATE_OPEN IS NOT NULL" +
                        "  AND DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                        "  AND DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                        Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                        " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                query = " SELECT COUNT(ID_PROCESS) AS RESULTAT" +
                        "  FROM WFPROCESS_INST" +
                        "  WHERE DATE_OPEN IS NOT NULL ";
                query += "  AND DATE_CLOSE <= @DATE_TO" +
                        "  AND DATE_CLOSE >= @DATE_FROM";
                // The collection initializer calls Add once per pair, so the table starts with
                // @DATE_FROM and @DATE_TO, the same content the separate Add calls in other
                // reports produce.
                var parameters = new Hashtable { { "@DATE_FROM", dateFrom }, { "@DATE_TO", dateTo } };
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                // A null condition adds nothing to the text, as with the other reports that append
                // it unchecked.
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return nbResult;
        }

        // Compter le nombre de Demandes Terminées avec le flag Delai dépassé sur la période donnée
        public int CountNbOfClosedRequestsWithOverdue(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts instances closed inside the window whose deadline was set and not later than
            // the close: DATE_LIMIT <= DATE_CLOSE. With a deadline at noon, a close at 14:00
            // counts and a close at 10:00 does not; an instance with no deadline is excluded by
            // the IS NOT NULL test.
            string query;
            int nbResult;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // COUNT(*) counts every matching row; no join is made, so each instance appears
                // once.
                query = "SELECT COUNT(*) AS RESULTAT FROM WFPROCESS_INST" +
                        " WHERE DATE_OPEN IS NOT NULL" +
                        "  AND DATE_LIMIT<= DATE_CLOSE" +
                        "  AND DATE_LIMIT IS NOT NULL" +
                        "  AND DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                        "  AND DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                        Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                        " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                // Parameter variant; the deadline comparison is between two columns of the same
                // row, so only the window bounds need parameters.
                query = " SELECT COUNT(*) AS RESULTAT" +
                        "  FROM WFPROCESS_INST" +
                        "  WHERE DATE_OPEN IS NOT NULL" +
                        "  AND DATE_LIMIT<= DATE_CLOSE AND DATE_LIMIT IS NOT NULL";
                query += "  AND DATE_CLOSE <= @DATE_TO" +
                        "  AND DATE_CLOSE >= @DATE_FROM";
                var parameters = new Hashtable();
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return nbResult;
        }

        // Compter le nombre de Demandes Terminées avec une action en retard sur la période donnée 
        public int CountNbOfClosedRequestsWithOverdueActions(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts instances closed within the window that contain at least one activity
            // instance closed on or after its own deadline. WFACTIVITY is matched on both
            // ID_PROCESS and ID_ACTIVITY, as every activity join in this class is. The inner GROUP
            // BY keeps one row per process instance, so an instance with two late activities
            // counts once.
            string query;
            int nbResult;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // The activity test DATE_LIMIT <= DATE_CLOSE reads the activity instance; an
                // activity missing either date gives an unknown comparison and does not make its
                // instance count.
                query = "SELECT COUNT(*) AS RESULTAT" +
                        "  FROM (" +
                        "  SELECT WFPROCESS_INST.ID_PROCESS_INST" +
                        "  FROM WFPROCESS_INST, WFACTIVITY, WFACTIVITY_INST" +
                        "  WHERE WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST" +
                        "   AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                        "   AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                        "   AND WFPROCESS_INST.DATE_OPEN IS NOT NULL" +
                        "   AND WFACTIVITY_INST.DATE_LIMIT<=WFACTIVITY_INST.DATE_CLOSE" +
                        "   AND WFPROCESS_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                        "  AND WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                        Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                        "  AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                        " GROUP BY WFPROCESS_INST.ID_PROCESS_INST" +
                        ") T1 ";
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                // Parameter variant with the same join and grouping; the alias t1 is closed after
                // the filter and relevant-data text.
                query =          " SELECT COUNT(*) AS RESULTAT FROM(" +
                                 "  SELECT WFPROCESS_INST.ID_PROCESS_INST" +
                                 "  FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST" +
                                 "  WHERE WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST" +
                                 "  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
                                 "  AND WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY" +
                                 "  AND WFPROCESS_INST.DATE_OPEN IS NOT NULL" +
                                 "  AND WFACTIVITY_INST.DATE_LIMIT<= WFACTIVITY_INST.DATE_CLOSE"; 
                query += "  AND WFPROCESS_INST.DATE_CLOSE <= @DATE_TO" +
                        "  AND WFPROCESS_INST.DATE_CLOSE >= @DATE_FROM";
                var parameters = new Hashtable();
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                query += "  GROUP BY WFPROCESS_INST.ID_PROCESS_INST" +
                         "  )t1 ";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                nbResult = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return nbResult;
        }

        // Calculer la durée moyenne de traitement d'une demande sur la période donnée
        public double GetAverageOfRealizationDuration(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Averages, in seconds, the time from DATE_OPEN to DATE_CLOSE over instances closed
            // within the window. An instance open for two hours contributes 7200; instances of
            // 7200 and 3600 seconds average 5400.
            double result;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // Microsoft SQL Only (No MySQL / Oracle Implementation)
            var resultDurationSec = " AVG(CONVERT(decimal,DATEDIFF(s,DATE_OPEN,DATE_CLOSE))) AS RESULTAT ";
            // CONVERT to decimal before AVG keeps the fractional part, since SQL Server's AVG over
            // an int returns an int. DATEDIFF returns an int: 68 years is about 2,145,916,800
            // seconds, just under the int maximum 2,147,483,647. Keeping only spans of fewer than
            // 68 year boundaries holds the seconds difference inside that range, so longer spans
            // are left out of the average instead of making DATEDIFF overflow.
            var query = "SELECT " + resultDurationSec + "FROM WFPROCESS_INST WHERE DATE_CLOSE IS NOT NULL AND DATE_OPEN IS NOT NULL " +
                        " AND DATEDIFF(yy, DATE_OPEN, DATE_CLOSE) < 68 ";

            // Both variants share the SELECT and base conditions built above and differ only in
            // how the window, filters and supervisor restriction are appended.
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                query += " AND DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                         " AND DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                         Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                         " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                         (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                // The window applies to DATE_CLOSE, so the average covers instances finished in
                // the window whatever their opening date.
                query += "  AND DATE_CLOSE <= @DATE_TO" +
                         "  AND DATE_CLOSE >= @DATE_FROM";
                var parameters = new Hashtable { { "@DATE_FROM", dateFrom }, { "@DATE_TO", dateTo } };
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return result;
        }

        // Calculer la durée moyenne de traitement d'une demande hors retard sur la période donnée
        public double GetAverageOfRealizationDurationExceptOverdue(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Same average as GetAverageOfRealizationDuration, limited to instances finished on
            // time: DATE_LIMIT on or after DATE_CLOSE, or no deadline at all. With 3600 seconds on
            // time, 9000 seconds late and 1800 seconds without a deadline, the result is (3600 +
            // 1800) / 2 = 2700.
            double result;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // Microsoft SQL Only (No MySQL / Oracle Implementation)
            var resultDurationSec = " AVG(CONVERT(decimal,DATEDIFF(s,DATE_OPEN,DATE_CLOSE))) AS RESULTAT ";
            // The on-time test needs its DATE_LIMIT IS NULL branch: comparing a NULL deadline
            // yields unknown and would drop instances that never had one.
            var query = "SELECT " + resultDurationSec +
                        "FROM WFPROCESS_INST WHERE DATE_CLOSE IS NOT NULL AND DATE_OPEN IS NOT NULL " +
                        " AND (DATE_LIMIT>=DATE_CLOSE OR DATE_LIMIT IS NULL) " +
                        " AND DATEDIFF(yy, DATE_OPEN, DATE_CLOSE) < 68 ";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                query += " AND DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                         " AND DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                         Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                         " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                         (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                query += "  AND DATE_CLOSE <= @DATE_TO" +
                        "  AND DATE_CLOSE >= @DATE_FROM";
                var parameters = new Hashtable { { "@DATE_FROM", dateFrom }, { "@DATE_TO", dateTo } };
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return result;
        }

        // Calculer le nombre moyen de demandes par jour sur la période donnée
        public double CountNbOfRequestsPerDay(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Returns the mean number of instances opened per day in the window, rounded to two
            // decimals. The derived table counts instances per calendar day and the outer SUM adds
            // those counts back up, giving the total opened in the window; the division by the day
            // count is done in C#.
            int nbDays;
            double nbResult;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // CONVERT style 111 renders DATE_OPEN as yyyy/mm/dd text, so grouping on it buckets
            // instances by calendar day and drops the time of day.
            var resultCreateDate = " CONVERT(varchar(12),DATE_OPEN,111) ";
            var query = "SELECT SUM(T1.RESULTAT) AS RES FROM ( " +
                        " SELECT " + resultCreateDate + " AS RESUL, COUNT(ID_PROCESS) AS RESULTAT " +
                        " FROM WFPROCESS_INST ";

            // Both variants wrap the per-day grouping in T1 and sum it; only the way the window
            // and filters reach the text differs.
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                query += " WHERE DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                         " AND DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                         Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                         " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                         (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                         " GROUP BY " + resultCreateDate + ") T1 ";
                // TimeSpan.Days is the whole-day part, truncated: a window of 9 days 23 hours
                // gives 9. Math.Max keeps the divisor at least 1, so a window shorter than a day,
                // or one where dateTo precedes dateFrom, divides by 1 instead of by zero or a
                // negative number. 45 requests over 9 days give 5.
                TimeSpan spDays = dateTo - dateFrom;
                nbDays = Math.Max(1, spDays.Days);
                 nbResult = DataAccess.GetDoubleFieldValue(DataAccess.ExecuteScalarDirect(query), 0) / nbDays;
            }
            else
            {
                query += "  WHERE DATE_OPEN <= @DATE_TO" +
                        "  AND DATE_OPEN >= @DATE_FROM";
                var parameters = new Hashtable { { "@DATE_FROM", dateFrom }, { "@DATE_TO", dateTo } };
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                query += " GROUP BY " + resultCreateDate + ")T1";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                // Same day count as the supervisor variant, computed from the raw DateTime
                // difference.
                TimeSpan spDays = dateTo - dateFrom;
                nbDays = Math.Max(1, spDays.Days);
                nbResult = DataAccess.GetDoubleFieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0) / nbDays;
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            // round the float with a precision of 2
            nbResult = double.Parse(String.Format("{0:F2}", nbResult));
            // The value returned has passed through the F2 format and double.Parse, both using the
            // current culture, so 5.4567 comes back as 5.46.
            return nbResult;
        }

        // Calculer le classement des top n demandeur (avec n fonction de l'entrée) 
        public DataSet GetResultsForTopRequesters(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, int nbOfTopRequester, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Returns a DataSet whose RESULT table lists the nbOfTopRequester users who opened the
            // most instances in the window, highest first, with RES (their count), LASTNAME,
            // FIRSTNAME and REQUESTER (last and first name joined by a space). With n = 3 and
            // counts 10, 7, 7 and 2, the first three rows come back; the query does not fix the
            // order between the two users at 7.
            DataSet dsResult;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // TOP, + for string concatenation and the [REQUESTER] brackets are SQL Server syntax.
            // n is written into the text through ToString rather than bound. The inner GROUP BY on
            // requester id and names yields one row per requester, and TOP then takes the first n
            // rows of the outer ORDER BY RES DESC.
            var query = "SELECT TOP " + nbOfTopRequester.ToString() + " RES AS RES, LASTNAME, FIRSTNAME, LASTNAME + ' ' + FIRSTNAME as [REQUESTER] FROM ( ";
            // The comma join with USERS keeps only instances whose requester has a matching USERS
            // row.
            query += " SELECT ID_USER_REQUESTER, LASTNAME, FIRSTNAME, COUNT( WFPROCESS_INST.ID_USER_REQUESTER) as res " +
                      " FROM WFPROCESS_INST, USERS " +
                      " WHERE WFPROCESS_INST.ID_USER_REQUESTER=USERS.ID_USER ";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
                query = query + "  AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                                "  AND WFPROCESS_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                                Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                                "  AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                                (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");
                query += " GROUP BY ID_USER_REQUESTER, LASTNAME, FIRSTNAME ) T2 " +
                         " ORDER BY RES DESC ";

                // The result table is named RESULT here and in the parameter variant, so callers
                // read one table name whichever variant ran.
                dsResult = DataAccess.ExecuteQueryDirect(query, "RESULT");
            }
            else
            {
                var parameters = new Hashtable();
                query += "  AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO" +
                        "  AND WFPROCESS_INST.DATE_OPEN >= @DATE_FROM";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                query += " GROUP BY ID_USER_REQUESTER, LASTNAME, FIRSTNAME ) t2 ORDER BY RES DESC";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                dsResult = DataAccess.ExecuteQuery(query, parameters, "RESULT");                    
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return dsResult;
        }

        // Compter le nombre de participants différents dans les actions sur la période donnée
        public int GetNbOfDifferentParticipant(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts distinct assignees of activity instances opened within the window. The joins
            // run from activity instance to activity definition, participant and process instance,
            // so only activities whose participant belongs to the same process are considered, and
            // GROUP BY ID_USER_ASSIGNEE gives one row per user for the outer COUNT. Unassigned
            // activities are excluded by the IS NOT NULL test.
            int result;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // The window here applies to WFACTIVITY_INST.DATE_OPEN, the activity's own opening
            // time, not to the process instance's.
            var query = "SELECT COUNT(ID_USER_ASSIGNEE) AS RESULT " +
                        "FROM ( SELECT ID_USER_ASSIGNEE " +
                            " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_PARTICIPANT, WFPROCESS_INST " +
                            " WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST" +
                            "  AND WFACTIVITY_INST.ID_ACTIVITY=WFACTIVITY.ID_ACTIVITY" +
                            "  AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS" +
                            "  AND WFACTIVITY.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT" +
                            "  AND WFACTIVITY_INST.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                            "  AND ID_USER_ASSIGNEE IS NOT NULL ";

            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
                query = query + "  AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                                "  AND WFACTIVITY_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                                Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                                "  AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                                (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                           " GROUP BY ID_USER_ASSIGNEE) T1 ";
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                // Parameter variant; the GROUP BY and alias T1 close the subquery after the
                // relevant-data text.
                var parameters = new Hashtable();
                query += "  AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_OPEN >= @DATE_FROM";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                query += " GROUP BY ID_USER_ASSIGNEE) T1 ";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return result;
        }

        // Compter le nombre d'actions En Cours sur la période donnée
        public int GetNbOfRunningAction(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts activity instances running at dateTo: opened by then and closed on or after
            // it or not closed. The join to WFPROCESS_INST brings that table into scope, which the
            // supervisor IN clause needs because it names WFPROCESS_INST.ID_PROCESS_INST.
            int result;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // COUNT(WFACTIVITY_INST.ID_PROCESS_INST) counts activity rows, not distinct processes:
            // one instance with four running activities adds 4.
            var query = "SELECT COUNT(WFACTIVITY_INST.ID_PROCESS_INST) AS RESULT " +
                        "FROM WFACTIVITY_INST, WFPROCESS_INST " +
                        "WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST ";

            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
                query = query + " AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                                " AND (WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFACTIVITY_INST.DATE_CLOSE IS NULL) " +
                                Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                                " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                                (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                var parameters = new Hashtable();
                // OR DATE_CLOSE IS NULL keeps activities that are still open; without it a NULL
                // close time would make the comparison unknown and drop them.
                query += "  AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO" +
                        "  AND (WFACTIVITY_INST.DATE_CLOSE >= @DATE_TO OR WFACTIVITY_INST.DATE_CLOSE IS NULL)";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return result;
        }

        // Compter le nombre d'actions En Retard sur la période donnée
        public int GetNbOfOverdueAction(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts activity instances running at dateTo whose DATE_LIMIT is set and on or before
            // dateTo: the activity-level counterpart of CountNbOfOverdueRequestInProgress, with
            // each activity row counted once.
            int result;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            var query = "SELECT COUNT(WFACTIVITY_INST.ID_PROCESS_INST) AS RESULT" +
                        " FROM WFACTIVITY_INST, WFPROCESS_INST" +
                        " WHERE WFACTIVITY_INST.DATE_LIMIT IS NOT NULL " +
                        " AND WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST ";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
                query = query + " AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                                " AND (WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFACTIVITY_INST.DATE_CLOSE IS NULL)" +
                                " AND WFACTIVITY_INST.DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " +
                                Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                                " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                                (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                var parameters = new Hashtable();
                // Parameter variant; @DATE_TO bounds the open time, the close time and the
                // deadline.
                query += "  AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO" +
                        "  AND (WFACTIVITY_INST.DATE_CLOSE >= @DATE_TO OR WFACTIVITY_INST.DATE_CLOSE IS NULL)" +
                        "  AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_TO ";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return result;
        }

        // Compter le nombre d'actions Terminées sur la période donnée
        public int GetNbOfClosedAction(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts activity instances closed within the window, both ends included. A NULL
            // DATE_CLOSE fails the range test, so open activities drop out; the DATE_OPEN IS NOT
            // NULL test also excludes activities with no opening time.
            int result;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            var query = "SELECT COUNT(WFACTIVITY_INST.ID_PROCESS_INST) AS RESULT" +
                        " FROM WFACTIVITY_INST, WFPROCESS_INST" +
                        " WHERE WFACTIVITY_INST.DATE_OPEN IS NOT NULL " +
                        " AND WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST ";

            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
                query = query + " AND WFACTIVITY_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                                " AND WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                                Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                                " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                                (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                var parameters = new Hashtable();
                // The window bounds are applied to the activity close time, so the process
                // instance dates play no part here.
                query += "  AND WFACTIVITY_INST.DATE_CLOSE <= @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_CLOSE >= @DATE_FROM ";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return result;
        }

        // Compter le nombre d'actions Terminées mais en retard sur la période donnée 
        public int GetNbOfClosedActionWithOverdue(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts activity instances closed within the window with a deadline at or before
            // their close time. A deadline of 09:00 with a close at 09:30 counts; a close at 08:45
            // does not, and an activity without a deadline is excluded.
            int result;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            var query = "SELECT COUNT(WFACTIVITY_INST.ID_PROCESS_INST) AS RESULT" +
                        " FROM WFACTIVITY_INST, WFPROCESS_INST" +
                        " WHERE WFACTIVITY_INST.DATE_OPEN IS NOT NULL " + 
                        " AND WFACTIVITY_INST.DATE_LIMIT<=WFACTIVITY_INST.DATE_CLOSE " +
                        " AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL " +
                        " AND WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST ";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
                query = query + " AND WFACTIVITY_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                                " AND WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                                Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                                " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                                (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                query += "  AND WFACTIVITY_INST.DATE_CLOSE <= @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_CLOSE >= @DATE_FROM ";
                // The initializer adds both dates with Add, so the table holds the same two keys
                // as in the other reports before filters are appended.
                var parameters = new Hashtable { { "@DATE_FROM", dateFrom }, { "@DATE_TO", dateTo } };
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return result;
        }

        // Compter le nombre d'actions à attribuer sur la période donnée
        public int GetNbOfActionToAssign(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts activity instances of manually pushed types (PUSH_MANUAL_BYINITIATOR,
            // PUSH_MANUAL_BYACTION_ASSIGNEE, PUSH_MANUAL_BYCOORD) still waiting for assignment at
            // dateTo: opened by dateTo and either with no assignee or assigned on or after dateTo.
            int result;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // WFACTIVITY is joined to read ID_ASSIGN_TYPE for each activity instance, matched on
            // both process and activity id; WFPROCESS_INST is joined for the filters and the
            // supervisor restriction.
            var query = "SELECT COUNT(WFACTIVITY.ID_PROCESS) AS RESULT" +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST" +
                        " WHERE WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS" +
                        "  AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                        "  AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                        "  AND WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST ";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
                query = query + " AND (WFACTIVITY_INST.DATE_ASSIGN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                                " OR WFACTIVITY_INST.ID_USER_ASSIGNEE IS NULL) " +
                                " AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                                " AND (WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYINITIATOR'" +
                                "    OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYACTION_ASSIGNEE'" +
                                "    OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYCOORD') " +
                                Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                                " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                                (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                var parameters = new Hashtable();
                // The two OR branches cover different cases: DATE_ASSIGN >= @DATE_TO catches
                // activities assigned only at or after the end of the window, and ID_USER_ASSIGNEE
                // IS NULL catches those never assigned. A row with an assignee but a NULL
                // DATE_ASSIGN matches neither and is not counted.
                query += "  AND (WFACTIVITY_INST.DATE_ASSIGN >= @DATE_TO OR WFACTIVITY_INST.ID_USER_ASSIGNEE IS NULL )" +
                        "  AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO" +
                        "  AND (WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYINITIATOR'" +
                        "       OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYACTION_ASSIGNEE'" +
                        "       OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYCOORD') ";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return result;
        }

        // Compter le nombre d'actions à faire sur la période donnée
        public int GetNbOfActionToDo(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Counts PULL activity instances not yet taken at dateTo. Rows that have an assignee
            // but no DATE_ASSIGN are dropped. The rest count when DATE_ASSIGN is NULL or on or
            // after dateTo, the assignment is not later than the close, and the activity opened by
            // dateTo.
            int result;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // IS NULL and IS NOT NULL never yield unknown, so this NOT keeps every row except the
            // one combination of an assignee with no assignment time.
            var query = "SELECT COUNT(WFACTIVITY.ID_PROCESS) AS RESULT" +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST" +
                        " WHERE WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                        "  AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                        "  AND WFACTIVITY.ID_ASSIGN_TYPE='PULL'" +
                        "  AND NOT (WFACTIVITY_INST.DATE_ASSIGN IS NULL AND WFACTIVITY_INST.ID_USER_ASSIGNEE IS NOT NULL)" +
                        "  AND WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST ";

            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
                query = query + " AND (WFACTIVITY_INST.DATE_ASSIGN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                                " OR WFACTIVITY_INST.DATE_ASSIGN IS NULL) " +
                                " AND (WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_ASSIGN IS NULL)" +
                                " AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " +
                                Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                                " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                                (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");

                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
            }
            else
            {
                var parameters = new Hashtable();
                // An activity with a DATE_ASSIGN but no DATE_CLOSE makes DATE_ASSIGN<=DATE_CLOSE
                // unknown, and the OR branch does not rescue it, so such an activity is not
                // counted.
                query += "  AND (WFACTIVITY_INST.DATE_ASSIGN >= @DATE_TO OR WFACTIVITY_INST.DATE_ASSIGN  IS NULL )" +
                        "  AND (WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_ASSIGN IS NULL)" +
                        "   AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO ";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, parameters, 0), 0);
            }
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return result;
        }

        // Calculer le classement des top n participant (avec n fonction de l'entrée) 
        public DataSet GetResultsForTopParticipants(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, int nbOfTopParticipant, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Returns a RESULT table of the nbOfTopParticipant users handling the most activity
            // instances in processes opened within the window, with LASTNAME, FIRSTNAME and RES,
            // sorted by RES descending.
            DataSet dsResult;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // TOP n * takes every column of t2, which are LASTNAME, FIRSTNAME and RES; n is
            // written into the text.
            var query = "SELECT TOP " + nbOfTopParticipant.ToString() + " * FROM ( ";
            // The innermost query joins five tables and groups by assignee, process instance and
            // activity instance, so each activity instance appears once per assignee however many
            // rows the joins produce. The next level joins USERS on r1 and groups by user,
            // counting those rows: a user assigned to 5 activity instances gets RES = 5.
            // COUNT(USERS.FIRSTNAME) ignores rows whose FIRSTNAME is NULL.
            query += " SELECT USERS.LASTNAME, USERS.FIRSTNAME, COUNT(USERS.FIRSTNAME) as RES " +
                      " FROM ( " +
                      "  SELECT WFACTIVITY_INST.ID_USER_ASSIGNEE as r1, WFACTIVITY_INST.ID_PROCESS_INST as r2, WFACTIVITY_INST.ID_ACTIVITY_INST as r3 " +
                      "  FROM WFPROCESS_INST, WFACTIVITY, WFACTIVITY_INST, WFPROCESS, WFPROCESS_PARTICIPANT" +
                      "  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS" +
                      "   AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST" +
                      "   AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                      "   AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                      "   AND WFACTIVITY.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT" +
                      "   AND WFACTIVITY_INST.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS" +
                      "   AND WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST ";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
                query = query + " AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                                " AND WFPROCESS_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                                Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND") +
                                " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " +
                                (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ");
                // Rows whose ID_USER_ASSIGNEE is NULL form a group in t1 but match no USERS row on
                // ID_USER = t1.r1, so unassigned activities never reach the ranking.
                query += " GROUP BY WFACTIVITY_INST.ID_USER_ASSIGNEE, WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST " +
                          " ) t1, USERS WHERE ID_USER = t1.r1 ";
                query += " GROUP BY T1.R1, USERS.LASTNAME, USERS.FIRSTNAME) t2 " +
                         " ORDER BY RES DESC ";
                dsResult = DataAccess.ExecuteQueryDirect(query, "RESULT");
            }
            else
            {
                var parameters = new Hashtable();
                // The window applies to the process instance's DATE_OPEN, as in the supervisor
                // variant.
                query += "  AND WFPROCESS_INST.DATE_OPEN >= @DATE_FROM" +
                         "  AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO ";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query += conditionOnRelevantData;
                query += " GROUP BY WFACTIVITY_INST.ID_USER_ASSIGNEE ,WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST " +
                         " ) t1, USERS WHERE ID_USER = t1.r1 ";
                query += " GROUP BY T1.R1,USERS.LASTNAME, USERS.FIRSTNAME)t2 " +
                        " ORDER BY RES DESC";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                dsResult = DataAccess.ExecuteQuery(query, parameters, "RESULT");                    
            }
            //Close the transaction
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            return dsResult;
        }

        // Calculer le volume d'action par nome d'action sur la période donnée  
        public DataSet GetResultsByActionVolume(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, System.Collections.Specialized.StringCollection processesId, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Builds, per activity, counts of activity instances in six states and returns them
            // through BuildFinalDataSet with the activity list of the selected processes.
            // dsResult1 collects RUNNING, RUNNINGOVERDUE, CLOSED, CLOSEDOVERDUE, TOASSIGN and
            // TOACCEPT, each with ID, NAME and RESULTAT grouped by activity id and name; dsResult2
            // ends up holding the ACTIONS table.
            string query;
            DataSet dsResult1, dsResult2;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            // Both variants produce the same table names in the same order, so BuildFinalDataSet
            // receives one layout whichever variant ran.
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // The filter text and the supervisor IN clause are built once and reused in all
                // six queries, so every state is counted over the same set of instances.
                var filterCriteriasForSupervisor = Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
                var sqlQueryProcessInstancesForSupervisor2 = " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir ! 
                // En cours
                query = "SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, COUNT(WFACTIVITY_INST.ID_PROCESS_INST) AS RESULTAT" +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST" +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST " +
                        "  AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                        "  AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                        "  AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                        "  AND (WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFACTIVITY_INST.DATE_CLOSE IS NULL) " +
                        filterCriteriasForSupervisor +
                        sqlQueryProcessInstancesForSupervisor2 +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                        "GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                // RUNNING: activities opened by dateTo and closed on or after it or still open.
                // Every query here aliases the activity id as ID through EncloseReservedKeyword,
                // and the ACTIONS query does too, giving all tables a common column name.
                dsResult1 = DataAccess.ExecuteQueryDirect(query, "RUNNING");

                // En cours et en retard
                query = "SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, COUNT(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT" +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST" +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST " +
                        "  AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                        "  AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                        "  AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL" +
                        "  AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                        "  AND (WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFACTIVITY_INST.DATE_CLOSE IS NULL) " +
                        "  AND WFACTIVITY_INST.DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " +
                        filterCriteriasForSupervisor +
                        sqlQueryProcessInstancesForSupervisor2 +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                        "GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                // RUNNINGOVERDUE: running at dateTo with a deadline set and not after dateTo.
                dsResult2 = DataAccess.ExecuteQueryDirect(query, "RUNNINGOVERDUE");
                // A DataTable can belong to only one DataSet, so the table is copied before being
                // added to dsResult1; adding the original would throw because it still belongs to
                // dsResult2.
                dsResult1.Tables.Add(dsResult2.Tables["RUNNINGOVERDUE"].Copy());

                // Terminée
                query = "SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, COUNT(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT" +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST" +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST " +
                        "  AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                        "  AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                        "  AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL" +
                        "  AND WFACTIVITY_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                        "  AND WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                        filterCriteriasForSupervisor +
                        sqlQueryProcessInstancesForSupervisor2 +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                        "GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                // CLOSED: activities with an opening time and a close time within the window.
                dsResult2 = DataAccess.ExecuteQueryDirect(query, "CLOSED");
                dsResult1.Tables.Add(dsResult2.Tables["CLOSED"].Copy());

                // Terminée en retard
                query = "SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, COUNT(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT" +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST" +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST " +
                        "  AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                        "  AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                        "  AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL" +
                        "  AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL" +
                        "  AND WFACTIVITY_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                        "  AND WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) +
                        "  AND WFACTIVITY_INST.DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " +
                        filterCriteriasForSupervisor +
                        sqlQueryProcessInstancesForSupervisor2 +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                        "GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                // CLOSEDOVERDUE: closed within the window with a deadline not after dateTo. The
                // deadline is compared with dateTo, so an activity due at 10:00 and closed at
                // 09:00, both before dateTo, is counted here.
                dsResult2 = DataAccess.ExecuteQueryDirect(query, "CLOSEDOVERDUE");
                // dsResult2 is reassigned for each query; only the copies added to dsResult1 are
                // kept.
                dsResult1.Tables.Add(dsResult2.Tables["CLOSEDOVERDUE"].Copy());

                // En attente d'attribution
                query = "SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, COUNT(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT" +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST" +
                        " WHERE (WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYINITIATOR' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_AUTO_HUMAN' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYCOORD')" +
                        "  AND WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST " +
                        "  AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                        "  AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                        "  AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                        "  AND (WFACTIVITY_INST.DATE_ASSIGN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFACTIVITY_INST.ID_USER_ASSIGNEE IS NULL) " +
                        filterCriteriasForSupervisor +
                        sqlQueryProcessInstancesForSupervisor2 +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                        "GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                // TOASSIGN: activities of the PUSH_MANUAL_BYINITIATOR, PUSH_AUTO_HUMAN and
                // PUSH_MANUAL_BYCOORD types opened by dateTo and either unassigned or assigned on
                // or after dateTo.
                dsResult2 = DataAccess.ExecuteQueryDirect(query, "TOASSIGN");
                dsResult1.Tables.Add(dsResult2.Tables["TOASSIGN"].Copy());

                // a accepter
                query = "SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, COUNT(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT" +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST" +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST " +
                        "  AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                        "  AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                        "  AND WFACTIVITY.ID_ASSIGN_TYPE='PULL'" +
                        "  AND NOT (WFACTIVITY_INST.DATE_ASSIGN IS NULL AND WFACTIVITY_INST.ID_USER_ASSIGNEE IS NOT NULL)" +
                        "  AND (WFACTIVITY_INST.DATE_ASSIGN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFACTIVITY_INST.DATE_ASSIGN IS NULL)" +
                        "  AND (WFACTIVITY_INST.DATE_ASSIGN <= WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_ASSIGN IS NULL)" +
                        "  AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " +
                        filterCriteriasForSupervisor +
                        sqlQueryProcessInstancesForSupervisor2 +
                        (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                        " GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME " +
                        " ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                // TOACCEPT: PULL activities not yet taken at dateTo, with the same conditions as
                // GetNbOfActionToDo, grouped per activity.
                dsResult2 = DataAccess.ExecuteQueryDirect(query, "TOACCEPT");
                dsResult1.Tables.Add(dsResult2.Tables["TOACCEPT"].Copy());

                // Informations sur les actions : Identifiant Nom et numéro d'ordre dans le processus
                var actionParameters = new Hashtable();
                // The activity list is bound through BuildProcessIdFilter and its own hashtable
                // even on this path; it yields one row per activity with ID, NAME and DISP_ORDER
                // as r3. An empty processesId makes the filter ID_PROCESS=-1.
                query = "SELECT ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", NAME, DISP_ORDER as r3 " +
                        " FROM WFACTIVITY " +
                        " WHERE ID_PROCESS" + BuildProcessIdFilter(processesId, actionParameters) +
                        " GROUP BY ID_ACTIVITY, NAME, DISP_ORDER " +
                        " ORDER BY ID_ACTIVITY ";

                // This ACTIONS DataSet is dsResult2, the first argument given to
                // BuildFinalDataSet.
                dsResult2 = DataAccess.ExecuteQuery(query, actionParameters, "ACTIONS");
            }
            else
            {
                // Parameter variant: the first query creates dsResult1 through ExecuteQuery and
                // each later query is loaded into it by FillTableFromQuery under its own table
                // name, so no copying is needed.
                var parameters = new Hashtable();
                // Calcul du nombre d'actions En Cours

                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ",  WFACTIVITY.NAME, COUNT(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT " +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS ";
                query += "  AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO" +
                         "  AND (WFACTIVITY_INST.DATE_CLOSE >= @DATE_TO OR WFACTIVITY_INST.DATE_CLOSE IS NULL)";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query = query + conditionOnRelevantData + " GROUP BY WFACTIVITY_INST.ID_ACTIVITY,  WFACTIVITY.NAME " +
                        " ORDER BY  WFACTIVITY_INST.ID_ACTIVITY";
                // The merge includes the relevant-data values so the condition appended above can
                // bind them.
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                dsResult1 = DataAccess.ExecuteQuery(query, parameters, "RUNNING");

                // Calcul du nombre d'actions En Cours avec le flag retard

                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, COUNT(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT " +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                        " AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL";
                query += "  AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO" +
                         "  AND (WFACTIVITY_INST.DATE_CLOSE >= @DATE_TO OR WFACTIVITY_INST.DATE_CLOSE IS NULL)" +
                         "  AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_TO";

                // parameters now holds the merged table from the previous query, so it is cleared
                // before the dates are added again; Hashtable.Add would otherwise throw on the
                // @DATE_FROM key left from the previous round, and stale filter values would still
                // be bound.
                parameters.Clear();
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query = query + conditionOnRelevantData + " GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME " +
                        " ORDER BY WFACTIVITY_INST.ID_ACTIVITY";

                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                // FillTableFromQuery adds RUNNINGOVERDUE to dsResult1 alongside RUNNING.
                DataAccess.FillTableFromQuery(query, parameters, dsResult1, "RUNNINGOVERDUE");

                // Calcul du nombre d'actions terminées

                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, count(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT " +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                        " AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL ";
                query += "  AND WFACTIVITY_INST.DATE_CLOSE <= @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_CLOSE >= @DATE_FROM";
                // Cleared again for the same reason as before RUNNINGOVERDUE; each of the later
                // states follows the same clear, add, filter, merge, fill order.
                parameters.Clear();
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query = query + conditionOnRelevantData + " GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME " +
                        " ORDER BY WFACTIVITY_INST.ID_ACTIVITY";

                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                // CLOSED is added to dsResult1 with the same ID, NAME and RESULTAT columns.
                DataAccess.FillTableFromQuery(query, parameters, dsResult1, "CLOSED");

                // Calcul du nombre d'actions terminées en retard
                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, count(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT " +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                        " AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL " +
                        " AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL ";
                query += "  AND WFACTIVITY_INST.DATE_CLOSE <= @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_CLOSE >= @DATE_FROM" +
                        "  AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_TO";
                parameters.Clear();
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query = query + conditionOnRelevantData + " GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME " +
                        " ORDER BY WFACTIVITY_INST.ID_ACTIVITY";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                // CLOSEDOVERDUE uses the same deadline-before-dateTo test as the supervisor
                // variant.
                DataAccess.FillTableFromQuery(query, parameters, dsResult1, "CLOSEDOVERDUE");

                //Calcul du nombre d'actions en cours d'attribution

                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, count(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT " +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                        " WHERE (WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYINITIATOR' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_AUTO_HUMAN' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYCOORD') " +
                        " AND WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS ";
                // TOASSIGN uses the same three assign types as the supervisor variant; the OR
                // excludes rows that have an assignee but no assignment time.
                query += "  AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO" +
                        "  AND (WFACTIVITY_INST.DATE_ASSIGN >= @DATE_TO OR WFACTIVITY_INST.ID_USER_ASSIGNEE IS NULL ) ";
                parameters.Clear();
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query = query + conditionOnRelevantData + " GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME " +
                        " ORDER BY  WFACTIVITY_INST.ID_ACTIVITY";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                DataAccess.FillTableFromQuery(query, parameters, dsResult1, "TOASSIGN");

                // Calcul du nombre d'actions à accepter

                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME , count(WFACTIVITY_INST.ID_PROCESS_INST) as RESULTAT " +
                        " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS" +
                        " AND WFACTIVITY.ID_ASSIGN_TYPE='PULL' AND NOT (WFACTIVITY_INST.DATE_ASSIGN IS NULL AND " +
                        " WFACTIVITY_INST.ID_USER_ASSIGNEE IS NOT NULL) ";
                // An activity with a DATE_ASSIGN but no DATE_CLOSE makes the middle test unknown
                // and is not counted in TOACCEPT.
                query += "  AND (WFACTIVITY_INST.DATE_ASSIGN >= @DATE_TO OR " +
                        "  WFACTIVITY_INST.DATE_ASSIGN IS NULL)" +
                        "  AND (WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_ASSIGN IS NULL)" +
                        "   AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO ";
                parameters.Clear();
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query = query + conditionOnRelevantData + " GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME " +
                        " ORDER BY WFACTIVITY_INST.ID_ACTIVITY";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                DataAccess.FillTableFromQuery(query, parameters, dsResult1, "TOACCEPT");

                // Information sur les actions 

                var actionParameters = new Hashtable();
                // Same activity list as the supervisor variant, bound through a separate hashtable
                // so it carries none of the date or filter values.
                query = " SELECT ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", NAME, DISP_ORDER as r3" +
                        " FROM WFACTIVITY " +
                        " WHERE ID_PROCESS" + BuildProcessIdFilter(processesId, actionParameters) +
                        " GROUP BY ID_ACTIVITY, NAME, DISP_ORDER " +
                        " ORDER BY ID_ACTIVITY";

                dsResult2 = DataAccess.ExecuteQuery(query, actionParameters, "ACTIONS");
            }
            //Close the transaction
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            // on limite les résultats aux actions choisies dans l'éditeur : 
            // attention on met false et true en paramètre car on ne veut pas du reformatage des action (cela impact les données en les modifiants)
            var dsFinal = BuildFinalDataSet(dsResult2, dsResult1, false, true);
            // on supprime les tables de données en mémoires
            dsResult2.Dispose();
            dsResult1.Dispose();

            return dsFinal;
        }

        // Calculer la durée moyenne des actions par nom d'action sur la période donnée  
        public DataSet GetResultsByActionDuration(Selnotec.My.Data.FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, System.Collections.Hashtable parametersRelevantData, System.DateTime dateFrom, System.DateTime dateTo, System.Collections.Specialized.StringCollection processesId, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            // Returns per-activity average durations in seconds through BuildFinalDataSet:
            // REALIZATION (open to close), REALIZATION2 (open to close, on time or without
            // deadline), ACCEPTED (assign to close) and ACCEPTED2 (assign to close, on time or
            // without deadline), plus the activity list as ACTIONS2. The realization tables bound
            // DATE_CLOSE by the window; the accepted tables bound DATE_OPEN and require
            // DATE_ASSIGN no later than dateTo.
            string query,resultDurationSec,resultDurationSecFromAssign;
            DataSet dsResult1, dsResult2;
            // Start a transaction if not already in one
            var needCommit = !DataAccess.IsActiveTransaction;
            if (needCommit)
            {
                DataAccess.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
            }
            try
            {
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // As in the volume report, the filter text and supervisor IN clause are built once
                // and shared by the four duration queries.
                var filterCriteriasForSupervisor = Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
                var sqlQueryProcessInstancesForSupervisor2 = " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
                // si le supeur de process a des droit limité sur les process, alors on ne prend en compte que ce qu'il a le droit de voir !
                // Microsoft SQL Only (No MySQL / Oracle Implementation)
                resultDurationSec = " AVG(CONVERT(decimal,DATEDIFF(s,WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE))) AS RESULTAT";
                // resultDurationSecFromAssign measures from DATE_ASSIGN instead of DATE_OPEN: an
                // activity opened at 08:00, assigned at 09:00 and closed at 11:00 gives 10800
                // seconds in REALIZATION but 7200 in ACCEPTED.
                resultDurationSecFromAssign = " AVG(CONVERT(decimal,DATEDIFF(s,WFACTIVITY_INST.DATE_ASSIGN, WFACTIVITY_INST.DATE_CLOSE))) AS RESULTAT";

                // In this query each window bound is added only when it differs from
                // DateTime.MinValue, so passing MinValue leaves that side of the window open; the
                // other duration queries always apply both bounds.
                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, " + resultDurationSec + "" +
                       " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                       " WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                       " AND WFACTIVITY_INST.DATE_CLOSE IS NOT NULL " +
                       " AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL " +
                       " AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68" +
                       (dateFrom != System.DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ") +
                       (dateTo != System.DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ") +
                       filterCriteriasForSupervisor +
                       sqlQueryProcessInstancesForSupervisor2 +
                       (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                       "GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                dsResult1 = DataAccess.ExecuteQueryDirect(query, "REALIZATION");

                // REALIZATION2 adds the on-time test, DATE_LIMIT on or after DATE_CLOSE or no
                // deadline, to the REALIZATION conditions.
                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, " + resultDurationSec + "" +
                     " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                     " WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST" +
                     " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                     " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                     " AND WFACTIVITY_INST.DATE_CLOSE IS NOT NULL " +
                     " AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL " +
                     " AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68 " +
                     " AND WFACTIVITY_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                     " AND WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) +
                     " AND (WFACTIVITY_INST.DATE_LIMIT >= WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_LIMIT IS NULL) " +
                       filterCriteriasForSupervisor +
                       sqlQueryProcessInstancesForSupervisor2 +
                       (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                     "GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                dsResult2 = DataAccess.ExecuteQueryDirect(query, "REALIZATION2");
                dsResult1.Tables.Add(dsResult2.Tables["REALIZATION2"].Copy());

                // ACCEPTED keeps rows where DATE_ASSIGN <= DATE_CLOSE; a row missing either time
                // makes that comparison unknown and is dropped, so the average only sees assigned
                // and closed activities.
                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, " + resultDurationSecFromAssign + "" +
                       " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                       " WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                       " AND WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE" +
                       " AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68" +
                       " AND WFACTIVITY_INST.DATE_ASSIGN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                       " AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                       " AND WFACTIVITY_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                       filterCriteriasForSupervisor +
                       sqlQueryProcessInstancesForSupervisor2 +
                       (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                       "GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                dsResult2 = DataAccess.ExecuteQueryDirect(query, "ACCEPTED");
                dsResult1.Tables.Add(dsResult2.Tables["ACCEPTED"].Copy());

                // ACCEPTED2 adds to ACCEPTED the explicit not-null tests on the close and open
                // times and the on-time deadline test.
                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, " + resultDurationSecFromAssign + "" +
                      " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                      " WHERE WFACTIVITY_INST.ID_PROCESS_INST=WFPROCESS_INST.ID_PROCESS_INST" +
                      " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                      " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                      " AND WFACTIVITY_INST.DATE_CLOSE IS NOT NULL" +
                      " AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL " +
                      " AND WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE " +
                      " AND (WFACTIVITY_INST.DATE_LIMIT>=WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_LIMIT IS NULL)" +
                      " AND WFACTIVITY_INST.DATE_ASSIGN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                      " AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
                      " AND WFACTIVITY_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " +
                       filterCriteriasForSupervisor +
                       sqlQueryProcessInstancesForSupervisor2 +
                       (!String.IsNullOrEmpty(conditionOnRelevantData) ? conditionOnRelevantData + " " : " ") +
                      "GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                dsResult2 = DataAccess.ExecuteQueryDirect(query, "ACCEPTED2");
                dsResult1.Tables.Add(dsResult2.Tables["ACCEPTED2"].Copy());

                // Information sur les actions 
                var actionParameters = new Hashtable();
                // Same activity list as in the volume report, stored under the table name
                // ACTIONS2.
                query = "SELECT ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", NAME, DISP_ORDER as r3" +
                        " FROM WFACTIVITY " +
                        " WHERE ID_PROCESS" + BuildProcessIdFilter(processesId, actionParameters) +
                        " GROUP BY ID_ACTIVITY, NAME, DISP_ORDER " +
                        " ORDER BY ID_ACTIVITY";

                dsResult2 = DataAccess.ExecuteQuery(query, actionParameters, "ACTIONS2");
            }
            else
            {
                // Parameter variant with the same four queries and the same clear-and-refill of
                // parameters between them as GetResultsByActionVolume.
                var parameters = new Hashtable();
                resultDurationSec = " AVG(CONVERT(decimal,DATEDIFF(s,WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE))) AS RESULTAT";
                resultDurationSecFromAssign = " AVG(CONVERT(decimal,DATEDIFF(s,WFACTIVITY_INST.DATE_ASSIGN, WFACTIVITY_INST.DATE_CLOSE))) AS RESULTAT";
                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, " + resultDurationSec + " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                        " AND WFACTIVITY_INST.DATE_CLOSE IS NOT NULL " +
                        " AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL ";
                query += " AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68";
                query += "  AND WFACTIVITY_INST.DATE_CLOSE <= @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_CLOSE >=  @DATE_FROM";
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query = query + conditionOnRelevantData + " GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME " +
                        " ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                // ExecuteQuery creates dsResult1 with the REALIZATION table; the later queries are
                // filled into it.
                dsResult1 = DataAccess.ExecuteQuery(query, parameters, "REALIZATION");

                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, " + resultDurationSec + " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                        " AND WFACTIVITY_INST.DATE_CLOSE IS NOT NULL " +
                        " AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL  ";
                query += " AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68";
                query += "  AND WFACTIVITY_INST.DATE_CLOSE <= @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_CLOSE >=  @DATE_FROM" +
                        "  AND (WFACTIVITY_INST.DATE_LIMIT>= WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_LIMIT IS NULL) ";
                // Cleared because the previous merge left the dates and filter values in the
                // table, and Add would throw on the repeated date keys.
                parameters.Clear();
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query = query + conditionOnRelevantData + " GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME " +
                        " ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                // REALIZATION2 is filled into the DataSet created by the first query.
                DataAccess.FillTableFromQuery(query, parameters, dsResult1, "REALIZATION2");


                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, " + resultDurationSecFromAssign + " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                        " AND WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE";
                query += " AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68";
                query += "  AND WFACTIVITY_INST.DATE_ASSIGN <= @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_OPEN <=  @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_OPEN >= @DATE_FROM ";
                parameters.Clear();
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query = query + conditionOnRelevantData + " GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME " +
                        " ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";
                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                // ACCEPTED measures from assignment to close, with the window on the activity's
                // opening time.
                DataAccess.FillTableFromQuery(query, parameters, dsResult1, "ACCEPTED");

                query = " SELECT WFACTIVITY_INST.ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFACTIVITY.NAME, " + resultDurationSecFromAssign + " FROM WFACTIVITY_INST, WFACTIVITY, WFPROCESS_INST " +
                        " WHERE WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST" +
                       " AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY" +
                       " AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
                        " AND WFACTIVITY_INST.DATE_CLOSE IS NOT NULL " +
                        " AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL " +
                        "   AND WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE" +
                        "  AND (WFACTIVITY_INST.DATE_LIMIT>=WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_LIMIT IS NULL) ";
                query += "  AND WFACTIVITY_INST.DATE_ASSIGN <= @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_OPEN <=  @DATE_TO" +
                        "  AND WFACTIVITY_INST.DATE_OPEN >= @DATE_FROM ";
                parameters.Clear();
                parameters.Add("@DATE_FROM", dateFrom);
                parameters.Add("@DATE_TO", dateTo);
                query += DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                query = query + conditionOnRelevantData + " GROUP BY WFACTIVITY_INST.ID_ACTIVITY, WFACTIVITY.NAME " +
                        " ORDER BY WFACTIVITY_INST.ID_ACTIVITY ";

                parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                // ACCEPTED2 completes the four duration tables in dsResult1 before the activity
                // list is read.
                DataAccess.FillTableFromQuery(query, parameters, dsResult1, "ACCEPTED2");

                // Information sur les actions 
                var actionParameters = new Hashtable();
                query = " SELECT ID_ACTIVITY as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", NAME, DISP_ORDER as r3" +
                        " FROM WFACTIVITY " +
                        " WHERE ID_PROCESS" + BuildProcessIdFilter(processesId, actionParameters) +
                        " GROUP BY ID_ACTIVITY, NAME, DISP_ORDER " +
                        " ORDER BY ID_ACTIVITY";

                // The activity list table is named ACTIONS2 here, as in the supervisor variant,
                // rather than ACTIONS as in the volume report.
                dsResult2 = DataAccess.ExecuteQuery(query, actionParameters, "ACTIONS2");
            }
            //Close the transaction
            }
            finally
            {
            if (needCommit)
            {
                DataAccess.CommitTransaction();
            }
            }
            // on limite les résultats aux actions choisies dans l'éditeur : 
            // attention on met false et true en paramètre car on ne veut pas du reformatage des action (cela impact les données en les modifiants)
            var dsFinal = BuildFinalDataSet(dsResult2, dsResult1, false, true);
            // on supprime les tables de données en mémoires
            dsResult2.Dispose();
            dsResult1.Dispose();

            return dsFinal;
        }

        private static string BuildProcessIdFilter(StringCollection processesId, Hashtable parameters)
        {
            if (processesId.Count == 0)
            {
                return "=-1";
            }
            var names = new string[processesId.Count];
            for (var i = 0; i < processesId.Count; i++)
            {
                names[i] = "@ID_PROCESS_" + i;
                // The indexer setter replaces an entry with the same key instead of throwing as
                // Add would, so a table that already holds one of these names has it overwritten.
                parameters[names[i]] = processesId[i];
            }
            // String.Join places commas only between names, so the IN list has no trailing
            // separator.
            return processesId.Count > 1 ? " IN (" + String.Join(",", names) + ")" : "=" + names[0];
        }

        #endregion
    }
}
