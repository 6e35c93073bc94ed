/*
 * Builds reporting SQL over process instances, activities and time limits and runs it through one
 * shared DataAccess. Results come back as counts, averages in hours, or DataSets of per-requester,
 * per-participant and per-process figures. Every public query method opens a read-uncommitted
 * transaction only for Access when none is active, and commits it in finally under the same test.
 * Each method forks on isProcessSupervisorWithLimitedAccessRight: that path writes dates as SQL
 * literals and splices the caller's subquery into an IN clause, while the other binds values as
 * Hashtable parameters. Multi-table reports merge their named tables through
 * Helper.CopyResultsSetToTableCollect. DateTime.MinValue means no date bound.
 */
using System;
using System.Data;
using System.Collections;

using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Reports
{
    /// <summary>
    /// A ReportManager whose report queries all go through the dataAccess field. The overridden
    /// ReportDataAccess property reads and replaces that same field, so code using the property and
    /// these methods act on one connection and one transaction state.
    /// </summary>
    public class GeneralReportManager : ReportManager
    {
        /// <summary>
        /// Set by each constructor. The query methods never null-check it and dereference it on
        /// their first statement. Replacing it through ReportDataAccess redirects every later query
        /// of this instance.
        /// </summary>
        internal DataAccess dataAccess;

        /// <summary>
        /// Wraps the provider name and connection string in a new DataAccess and delegates to the
        /// DataAccess constructor, so the field ends up holding an instance created here.
        /// </summary>
        public GeneralReportManager(string providerName, string connectionString) : this(new DataAccess(providerName, connectionString))
        {
        }

        /// <summary>
        /// Reuses a DataAccess supplied by the caller. The query methods open a transaction only
        /// when IsActiveTransaction is false, so they run inside any transaction the caller already
        /// began and never commit it.
        /// </summary>
        public GeneralReportManager(DataAccess parentDataAccess)
        {
            // Assigns through the property setter, which writes the dataAccess field directly.
            ReportDataAccess = parentDataAccess;
        }

        /// <summary>
        /// Chooses which configured source to connect to: the entry at index 1 when
        /// useDistributedDatabaseSource is true and connectionStrings holds more than one item,
        /// otherwise the entry at index 0. For example, two connection strings with the flag true
        /// select index 1, and a single string with the flag true falls back to index 0. Only
        /// connectionStrings is counted, so providerNames needs an entry at the chosen index as
        /// well.
        /// </summary>
        public GeneralReportManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
        {
            if (useDistributedDatabaseSource && (connectionStrings.Count > 1))
            {
                // Convert.ToString turns each KeyedList item into text, and the provider name and
                // connection string taken from the same index are used as a pair.
                dataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
            }
            else
            {
                dataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
            }
        }

        /// <summary>
        /// Overrides the base accessor so it reads and writes this class's dataAccess field, which
        /// makes the property and the field interchangeable throughout the class.
        /// </summary>
        internal override DataAccess ReportDataAccess
        {
            get
            {
                return dataAccess;
            }
            set
            {
                dataAccess = value;
            }
        }

        /// <summary>
        /// Returns distinct creators of process instances (Name, Login, FirstName) whose name,
        /// login or first name matches strRequester case-insensitively through LIKE, in a table
        /// named PROCESSINSTANCEDATA ordered by name. strRequester is itself the LIKE pattern, so
        /// any wildcards come from the caller. Optional narrowing by category, folder, test flag
        /// and start-date range is added clause by clause, and "0" for category or folder means no
        /// filter.
        /// </summary>
        public DataSet GetRequesters(string filterFolder, string filterCategory, string strRequester, string processInTest, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            Hashtable parameters = null;
            DataSet dataset = null;
            bool flag = false;
            // flag records whether a transaction was already open before this call. It is tested
            // again in finally so that only a transaction started here is committed, and one owned
            // by the caller stays open.
            flag = !dataAccess.IsActiveTransaction;
            // Only Access connections get the read-uncommitted wrapper; other providers run the
            // query without any transaction opened here.
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            // Supervisor path: the requester pattern and test flag are bound as parameters.
            // Category, folder and dates are written into the SQL text, and the caller's instance
            // subquery is appended as is.
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                parameters = new Hashtable();
                // Doubled single quotes are collapsed before binding, because a bound value is not
                // parsed as SQL text and would otherwise keep both quotes. For example, O''Brien%
                // becomes O'Brien%.
                parameters.Add("item", strRequester.Replace("''", "'"));
                // The PROCESS join is added only when a real category is selected (non-empty and
                // not "0"), because the CATEGORYID test appended later refers to alias p. The
                // WHERE opens a parenthesised OR group that the next ")" appended closes.
                str = "SELECT DISTINCT pr.Name, pr.Login, pr.FirstName FROM PROCESSINSTANCE PI JOIN PARTICIPANT pr ON PI.USERCREATORID = pr.ID" + ((!string.IsNullOrEmpty(filterCategory) && (filterCategory != "0")) ? " JOIN PROCESS p ON p.ID = PI.PROCESSID" : string.Empty) + " WHERE PR.ISPERSONALIZED = 0 AND (LOWER(pr.Name) LIKE LOWER(@item) OR LOWER(pr.Login) LIKE LOWER(@item)";
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    str = str + " OR LOWER(pr.FirstName) LIKE LOWER(@item)";
                }
                else
                {
                    str = str + " OR LOWER(pr.FirstName) LIKE LOWER(@item)";
                }
                // Closes the name/login/first-name OR group before any AND clause, so the OR
                // cannot absorb later conditions. Convert.ToInt32 runs on filterCategory, so a
                // non-numeric category throws FormatException before the query is sent, and the
                // value reaches the SQL text only as an integer.
                str = str + ")" + ((!string.IsNullOrEmpty(filterCategory) && (filterCategory != "0")) ? " AND p.CATEGORYID = " + Convert.ToInt32(filterCategory) + " " : string.Empty);
                // Only the exact string "0" turns the folder filter off. A null filterFolder
                // passes this test and Convert.ToInt32 turns null into 0, adding ProcessFolderId =
                // 0. An empty string throws FormatException.
                if (filterFolder != "0")
                {
                    str = str + " AND pi.ProcessFolderId = " + Convert.ToInt32(filterFolder) + " ";
                }
                // The test-flag clause is added unless processInTest equals, ignoring case, the
                // decimal string of the constant, so that string switches the filter off. A null
                // processInTest throws NullReferenceException on the Equals call.
                if (!processInTest.Equals(0x9d75.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    str = str + " AND PI.ISPROCESSINTEST = @PIT";
                    parameters.Add("PIT", processInTest);
                }
                // The caller's subquery is concatenated as text into ID IN (...), so it must be a
                // complete SELECT returning instance ids. It is neither parameterised nor altered.
                string[] moduleArray1 = new string[] { str, " AND ID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                // DateTime.MinValue leaves the lower bound out. Otherwise Helper.SQLDateFormat
                // renders the date as a literal in the syntax of the provider named by
                // ReportDataAccess.ProviderName, and both bounds are inclusive.
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND PI.STARTDATE >= " + Helper.SQLDateFormat(ReportDataAccess.ProviderName, dateFrom) + " ";
                }
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " AND PI.STARTDATE <= " + Helper.SQLDateFormat(ReportDataAccess.ProviderName, dateTo) + " ";
                }
                str = str + " ORDER BY pr.Name";
                // The Hashtable carries @item and, when added, @PIT. The result table is named
                // PROCESSINSTANCEDATA in both paths, so callers read the same table name either
                // way.
                dataset = dataAccess.ExecuteQuery(str, parameters, "PROCESSINSTANCEDATA");
            }
            else
            {
                // Standard path: every caller-supplied value, including category, folder and both
                // dates, is bound as a named parameter rather than written into the text.
                parameters = new Hashtable();
                strRequester = strRequester.Replace("''", "'");
                // The ON clause is opened in parentheses so the personalisation test can be placed
                // inside the join condition instead of in WHERE.
                str = "SELECT DISTINCT pr.Name, pr.Login, pr.FirstName FROM PROCESSINSTANCE PI JOIN PARTICIPANT pr ON (PI.USERCREATORID = pr.ID";
                // SQL Server compares ISPERSONALIZED with the number 0, while other providers
                // compare it with the quoted text '0'.
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    str = str + " AND pr.ISPERSONALIZED = 0";
                }
                else
                {
                    str = str + " AND pr.ISPERSONALIZED = '0'";
                }
                parameters.Add("item", strRequester);
                // Closes the join condition, adds the PROCESS join only for a real category, and
                // opens WHERE with the three-way LIKE group, all three bound to the same @item
                // pattern.
                str = str + ")" + ((!string.IsNullOrEmpty(filterCategory) && (filterCategory != "0")) ? " JOIN PROCESS P ON P.Id = PI.ProcessId" : string.Empty) + " WHERE (LOWER(pr.Name) LIKE LOWER(@item) OR LOWER(pr.Login) LIKE LOWER(@item) OR LOWER(pr.FirstName) LIKE LOWER(@item))";
                if (!string.IsNullOrEmpty(filterCategory) && (filterCategory != "0"))
                {
                    // The category id is converted to int before it is bound as @P1, so
                    // non-numeric input throws FormatException here rather than in the database.
                    str += " AND P.CATEGORYID = @P1";
                    parameters.Add("P1", Convert.ToInt32(filterCategory));
                }
                if (filterFolder != "0")
                {
                    str += " AND pi.ProcessFolderId = @F";
                    parameters.Add("F", Convert.ToInt32(filterFolder));
                }
                // Same rule as the supervisor path: the string form of the constant means no
                // test-flag filter, and any other value is bound as @PIT.
                if (!processInTest.Equals(0x9d75.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    str += " AND PI.ISPROCESSINTEST = @PIT";
                    parameters.Add("PIT", processInTest);
                }
                if (dateFrom != DateTime.MinValue)
                {
                    // Each bound date gets its own parameter name, so both bounds can sit in one
                    // Hashtable without a duplicate-key exception from Add.
                    str += " AND PI.STARTDATE >= @DateWithTime";
                    parameters.Add("DateWithTime", dateFrom);
                }
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.STARTDATE <= @DateWithTime2";
                    parameters.Add("DateWithTime2", dateTo);
                }
                str += " ORDER BY pr.Name";
                dataset = dataAccess.ExecuteQuery(str, parameters, "PROCESSINSTANCEDATA");
            }
            }
            finally
            {
            // Mirrors the opening condition exactly, so the commit happens only for the
            // transaction this call began. It also runs when the query throws, and the exception
            // then propagates without a DataSet being returned.
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return dataset;
        }

        /// <summary>
        /// Counts distinct creator ids (USERCREATORID) of process instances whose start date lies
        /// in the optional range and that satisfy the filter collection, returning the number as an
        /// int. num starts at -1, but both paths overwrite it with the converted scalar before
        /// returning.
        /// </summary>
        public int CountNbOfDifferentRequester(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            Hashtable parameters = null;
            int num = -1;
            // Same ownership test as the other report methods: a transaction is opened here, and
            // later committed, only if none was active and the provider is Access.
            bool flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            // WHERE 1=1 is always true, so every optional clause below can begin with AND
            // whichever of them end up present.
            str = "SELECT COUNT(DISTINCT USERCREATORID) FROM PROCESSINSTANCE P WHERE 1=1";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                if (dateFrom != DateTime.MinValue)
                {
                    // Start-date bounds are inclusive at both ends and written as
                    // provider-formatted literals.
                    str = str + " AND P.STARTDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ";
                }
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " AND P.STARTDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ";
                }
                // This overload receives only the provider name and the joining word AND and
                // returns SQL text that is appended as is. With no parameter table, any values it
                // emits are part of the text.
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                // The supervisor subquery is appended after the filter criteria and restricts the
                // counted rows by their ID.
                string[] moduleArray1 = new string[] { str, " AND ID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                str += " LIMIT 1";
                // ExecuteScalarDirect takes SQL text only, which matches the absence of bound
                // parameters in this path. The scalar goes through DataAccess.GetInt32FieldValue
                // with 0 as its second argument.
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(str), 0);
            }
            else
            {
                // A fresh Hashtable per call. Its keys must be unique, and it is also handed to
                // BuildFilterCriterias below.
                parameters = new Hashtable();
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND P.STARTDATE >= @DateWithTime1";
                    parameters.Add("DateWithTime1", dateFrom);
                }
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.STARTDATE <= @DateWithTime2";
                    parameters.Add("DateWithTime2", dateTo);
                }
                // Unlike the Helper overload, this one is given the parameters Hashtable, so
                // filter values can be bound alongside the date parameters instead of being
                // written into the text.
                str += ReportDataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(str, parameters, 0), 0);
            }
            }
            finally
            {
            // Commits only when this call opened the transaction. A transaction the caller had
            // already opened is left for the caller to finish.
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return num;
        }

        /// <summary>
        /// Counts distinct process instances in VW_PROCESSINSTANCE whose PROCESSINSTANCESTATE is 1.
        /// A dateTo, when given, limits them to instances started on or before that moment. The
        /// filter criteria and, for supervisors, the caller's instance subquery narrow the set
        /// further.
        /// </summary>
        public int CountNbOfRunningRequest(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            Hashtable parameters = null;
            int num = -1;
            bool flag = false;
            flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            // The base query already carries a real condition (state 1), so later clauses can
            // start with AND without the 1=1 device used elsewhere.
            str = "SELECT COUNT(DISTINCT PI.ID) FROM VW_PROCESSINSTANCE PI WHERE PI.PROCESSINSTANCESTATE = 1";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " AND PI.STARTDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.PROCESSINSTANCEID NOT IN (SELECT T3.PROCESSINSTANCEID FROM TIMELIMIT T3 WHERE T3.EXPIRYDATE < " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ";
                }
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                string[] moduleArray1 = new string[] { str, " AND PI.PROCESSINSTANCEID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                str += ")";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(str), 0);
            }
            else
            {
                // In this path only the upper start-date bound is used, bound as @DateWithTime2.
                parameters = new Hashtable();
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.STARTDATE <= @DateWithTime2";
                    parameters.Add("DateWithTime2", dateTo);
                }
                // The filter criteria bind into the same Hashtable as the date, so ExecuteScalar
                // receives every placeholder in one table.
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " ";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(str, parameters, 0), 0);
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return num;
        }

        /// <summary>
        /// Counts distinct process instances that have at least one TIMELIMIT row, narrowed by
        /// filters and, for supervisors, the caller's subquery. When dateTo is given, only state-1
        /// instances started on or before dateTo with a time limit expiring on or before dateTo are
        /// counted. Without dateTo no state or expiry test is applied, so any instance with a
        /// time-limit row counts.
        /// </summary>
        public int CountNbOfOverdueRequestInProgress(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            Hashtable parameters = null;
            int num = -1;
            bool flag = false;
            flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            // The join yields one row per time limit, so an instance with three limits appears
            // three times. COUNT(DISTINCT T1.PROCESSINSTANCEID) counts it once.
            str = "SELECT COUNT (DISTINCT T1.PROCESSINSTANCEID) FROM VW_PROCESSINSTANCE PI JOIN TIMELIMIT T1 ON T1.PROCESSINSTANCEID = PI.PROCESSINSTANCEID WHERE 1=1 ";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // Here the filter criteria and the supervisor restriction are added before the
                // date clauses. Because all of them are AND-joined, the order does not change
                // which rows match.
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                string[] moduleArray1 = new string[] { str, " AND PI.PROCESSINSTANCEID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " AND PI.PROCESSINSTANCESTATE=1 AND T1.EXPIRYDATE <=" + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.STARTDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.PROCESSINSTANCEID NOT IN (SELECT T3.PROCESSINSTANCEID FROM TIMELIMIT T3 WHERE T3.EXPIRYDATE < " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + ")";
                }
                str += " LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(str), 0);
            }
            else
            {
                // Non-supervisor path: the filters are bound first, then the date clause and its
                // values are added.
                parameters = new Hashtable();
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                if (dateTo != DateTime.MinValue)
                {
                    // The same dateTo is bound twice under two names: @DLTodEnd for the expiry
                    // bound and @P4 for the start-date bound.
                    str += " AND PI.PROCESSINSTANCESTATE=1 AND T1.EXPIRYDATE <= @DLTodEnd AND PI.STARTDATE <= @P4";
                    parameters.Add("DLTodEnd", dateTo);
                    parameters.Add("P4", dateTo);
                }
                str += " LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(str, parameters, 0), 0);
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return num;
        }

        /// <summary>
        /// Counts distinct process instances joined to their activity instances in
        /// VW_ACTIVITYINSTANCE, with dateTo-dependent state and expiry clauses plus the filter
        /// criteria, and for supervisors the caller's instance subquery.
        /// </summary>
        public int CountNbOfRunningRequestWithOverdueActions(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            Hashtable parameters = null;
            int num = -1;
            bool flag = false;
            flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            // Joining activities produces one row per activity, so COUNT(DISTINCT PI.ID) keeps
            // each process instance from being counted once per activity.
            str = "SELECT COUNT (DISTINCT PI.ID) FROM VW_PROCESSINSTANCE PI JOIN VW_ACTIVITYINSTANCE A ON PI.ID = A.PROCESSINSTANCEID ";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " AND PI.PROCESSINSTANCESTATE=1 AND T1.EXPIRYDATE <=" + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.STARTDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.PROCESSINSTANCEID NOT IN (SELECT T3.PROCESSINSTANCEID FROM TIMELIMIT T3 WHERE T3.EXPIRYDATE < " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + ")";
                }
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                string[] moduleArray1 = new string[] { str, " AND PI.PROCESSINSTANCEID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                str += " LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(str), 0);
            }
            else
            {
                parameters = new Hashtable();
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.PROCESSINSTANCESTATE=1 AND T1.EXPIRYDATE <= @DLTodEnd";
                    parameters.Add("DLTodEnd", dateTo);
                }
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(str, parameters, 0), 0);
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return num;
        }

        /// <summary>
        /// Counts distinct instances in VW_PROCESSINSTANCE whose state is 2 or 3 and whose end date
        /// falls in the optional range, after the filter criteria and, for supervisors, the
        /// caller's subquery. Both range ends are inclusive, so an instance ending exactly at
        /// dateTo is counted.
        /// </summary>
        public int CountNbOfClosedRequests(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            Hashtable parameters = null;
            int num = -1;
            bool flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            // The range below is tested against ENDDATE rather than STARTDATE, so the count
            // reflects when instances finished, not when they began.
            str = "SELECT COUNT(DISTINCT P.ID ) FROM VW_PROCESSINSTANCE p WHERE 1=1";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " AND P.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str = str + " AND P.ENDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ";
                }
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                string[] moduleArray1 = new string[] { str, " AND ID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                // The state test is added last, after the supervisor subquery. Because it is
                // AND-joined, it applies to every row regardless of its position.
                str += " AND P.PROCESSINSTANCESTATE IN (2,3) LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(str), 0);
            }
            else
            {
                parameters = new Hashtable();
                if (dateTo != DateTime.MinValue)
                {
                    // @end and @start name the bounds in this path. Each is added only when its
                    // date is set, so the Hashtable holds exactly the placeholders the text uses.
                    str += " AND p.enddate <= @end";
                    parameters.Add("end", dateTo);
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE >= @start";
                    parameters.Add("start", dateFrom);
                }
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " AND P.PROCESSINSTANCESTATE IN (2,3) LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(str, parameters, 0), 0);
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return num;
        }

        /// <summary>
        /// Counts distinct instances joined to TIMELIMIT, that is, instances with at least one
        /// time-limit row, narrowed by filters and the supervisor subquery. The overdue test (state
        /// 2 or 3, a limit expiring on or before dateTo, an end date on or after dateFrom) applies
        /// in the supervisor path only when both dates are set, and in the other path whenever
        /// dateTo is set.
        /// </summary>
        public int CountNbOfClosedRequestsWithOverdue(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            Hashtable parameters = null;
            int num = -1;
            bool flag = false;
            flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            str = "SELECT COUNT(DISTINCT PI.ID) FROM VW_PROCESSINSTANCE PI JOIN TIMELIMIT T1 ON T1.PROCESSINSTANCEID = PI.PROCESSINSTANCEID WHERE 1=1 ";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                string[] moduleArray1 = new string[] { str, " AND PI.PROCESSINSTANCEID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                // Both bounds are required here. If either is MinValue, the state and expiry
                // clause is left out entirely, and every instance with a time-limit row that
                // passes the filters is counted.
                if ((dateTo != DateTime.MinValue) && (dateFrom != DateTime.MinValue))
                {
                    str = str + " AND PI.PROCESSINSTANCESTATE in (2,3) AND T1.EXPIRYDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.ENDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ";
                }
                str += " LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(str), 0);
            }
            else
            {
                parameters = new Hashtable();
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                // Only dateTo gates this clause. @start is bound from dateFrom whatever its value,
                // DateTime.MinValue included.
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.PROCESSINSTANCESTATE in (2,3) AND T1.EXPIRYDATE <= @DLTodEnd AND PI.ENDDATE >= @start";
                    parameters.Add("start", dateFrom);
                    parameters.Add("DLTodEnd", dateTo);
                }
                str += " LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(str, parameters, 0), 0);
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return num;
        }

        /// <summary>
        /// Counts distinct process instances joined to their activity instances whose state is 2 or
        /// 3, with end-date bounds and filter criteria, and for supervisors the caller's subquery.
        /// </summary>
        public int CountNbOfClosedRequestsWithOverdueActions(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            Hashtable parameters = null;
            int num = -1;
            bool flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            // The activity join returns one row per activity, so DISTINCT P.ID is what keeps the
            // count at one per process instance.
            str = "SELECT COUNT(DISTINCT P.ID ) FROM VW_PROCESSINSTANCE P JOIN VW_ACTIVITYINSTANCE A ON P.ID = A.PROCESSINSTANCEID";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " WHERE P.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str = str + " AND P.ENDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ";
                }
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                string[] moduleArray1 = new string[] { str, " AND P.PROCESSINSTANCEID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                str += "AND P.PROCESSINSTANCESTATE IN (2,3) LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(str), 0);
            }
            else
            {
                parameters = new Hashtable();
                if (dateTo != DateTime.MinValue)
                {
                    str += " where p.enddate <= @end";
                    parameters.Add("end", dateTo);
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE >= @start";
                    parameters.Add("start", dateFrom);
                }
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " AND P.PROCESSINSTANCESTATE IN (2,3) LIMIT 1";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(str, parameters, 0), 0);
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return num;
        }

        /// <summary>
        /// Returns the mean run time, in hours, of instances with state 2 or 3 and a non-null end
        /// date, optionally restricted to end dates in [dateFrom, dateTo] and by the filters and
        /// supervisor subquery. Each instance's duration is measured in seconds, averaged in SQL,
        /// then divided by 3600.00. For example, durations of 1800 s and 5400 s average to 3600 s,
        /// giving 1.0. IFNULL turns the average over no rows into 0.
        /// </summary>
        public double GetAverageOfRealizationDuration(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            string diffSecondFunc = string.Empty;
            Hashtable parameters = null;
            double num = -1.0;
            bool flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            // SQL Server measures seconds with DATEDIFF(SECOND, start, end), and ABS keeps the
            // value non-negative even if an end date precedes its start.
            if (dataAccess.ProviderDbms == Dbms.SqlServer)
            {
                diffSecondFunc = "ABS(ROUND(DATEDIFF(SECOND, P.STARTDATE, P.ENDDATE), 0))";
            }
            else
            {
                // Other providers subtract the timestamps, take the absolute interval and turn it
                // into seconds with EXTRACT(EPOCH ...).
                diffSecondFunc = " EXTRACT (EPOCH from ABS(p.ENDDATE - p.STARTDATE))";
            }
            // The decimal divisor 3600.00 keeps the fraction of an hour: an average of 5400 s
            // yields 1.5 rather than an integer-division 1.
            str = "SELECT  IFNULL(AVG(" + diffSecondFunc + ")/3600.00, 0) from VW_PROCESSINSTANCE P WHERE 1=1";
            // Access gets explicit null checks on both dates in WHERE, so only rows with both
            // timestamps enter the average.
            if (dataAccess.ProviderDbms == Dbms.Access)
            {
                str = str + " AND (p.enddate is not null) AND (p.startdate is not null)";
            }
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " AND P.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str = str + " AND P.ENDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ";
                }
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                string[] moduleArray1 = new string[] { str, " AND ID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                // ENDDATE IS NOT NULL guarantees that every averaged row has a measurable
                // duration. The state test limits the average to states 2 and 3.
                str += " AND P.PROCESSINSTANCESTATE IN(2,3) AND P.ENDDATE IS NOT NULL";
                num = DataAccess.GetDoubleFieldValue(dataAccess.ExecuteScalarDirect(str), 0.0);
            }
            else
            {
                // Same bounds as the supervisor path, but bound as @end and @start and added only
                // for dates that are set.
                parameters = new Hashtable();
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE <= @end";
                    parameters.Add("end", dateTo);
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE >= @start";
                    parameters.Add("start", dateFrom);
                }
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " AND P.PROCESSINSTANCESTATE IN(2,3) AND P.ENDDATE IS NOT NULL";
                num = DataAccess.GetDoubleFieldValue(dataAccess.ExecuteScalar(str, parameters, 0), 0.0);
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return num;
        }

        /// <summary>
        /// Same computation as GetAverageOfRealizationDuration, except that instances which passed
        /// any of their time limits before ending are left out of the average.
        /// </summary>
        public double GetAverageOfRealizationDurationExceptOverdue(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            string diffSecondFunc = string.Empty;
            Hashtable parameters = null;
            double num = -1.0;
            bool flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            if (dataAccess.ProviderDbms == Dbms.SqlServer)
            {
                diffSecondFunc = "ABS(ROUND(DATEDIFF(SECOND, P.STARTDATE, P.ENDDATE), 0))";
            }
            else
            {
                diffSecondFunc = " EXTRACT (EPOCH from ABS(p.ENDDATE - p.STARTDATE))";
            }
            str = "SELECT  IFNULL(AVG(" + diffSecondFunc + ")/3600.00, 0) from VW_PROCESSINSTANCE P WHERE 1=1";
            if (dataAccess.ProviderDbms == Dbms.Access)
            {
                str = str + " AND (p.enddate is not null) AND (p.startdate is not null)";
            }
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " AND P.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str = str + " AND P.ENDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ";
                }
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                string[] moduleArray1 = new string[] { str, " AND ID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                // The correlated subquery compares each instance's own end date with its time
                // limits. An instance that ended at 10:00 with a limit expiring at 09:00 is
                // excluded, while one whose only limit expires at 11:00 stays in the average.
                // Limits with a null expiry never exclude anything.
                str += " AND P.PROCESSINSTANCESTATE IN(2,3) AND P.ENDDATE IS NOT NULL AND P.PROCESSINSTANCEID NOT IN (SELECT T3.PROCESSINSTANCEID FROM TIMELIMIT T3 WHERE T3.EXPIRYDATE < P.ENDDATE AND T3.EXPIRYDATE IS NOT NULL)";
                num = DataAccess.GetDoubleFieldValue(dataAccess.ExecuteScalarDirect(str), 0.0);
            }
            else
            {
                parameters = new Hashtable();
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE <= @end";
                    parameters.Add("end", dateTo);
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE >= @start";
                    parameters.Add("start", dateFrom);
                }
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                // The same exclusion is appended in this path, after the bound date and filter
                // clauses, so both paths average the same population.
                str += " AND P.PROCESSINSTANCESTATE IN(2,3) AND P.ENDDATE IS NOT NULL AND P.PROCESSINSTANCEID NOT IN (SELECT T3.PROCESSINSTANCEID FROM TIMELIMIT T3 WHERE T3.EXPIRYDATE < P.ENDDATE AND T3.EXPIRYDATE IS NOT NULL)";
                num = DataAccess.GetDoubleFieldValue(dataAccess.ExecuteScalar(str, parameters, 0), 0.0);
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return num;
        }

        /// <summary>
        /// Counts closed instances (state 2 or 3 with an end date) that started and ended on the
        /// same calendar day, within an optional start-date range and the filters. Each qualifying
        /// row adds 1 through SUM(CASE ...).
        /// </summary>
        public int CountNbOfRequestsPerDay(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            string str2 = string.Empty;
            Hashtable parameters = null;
            int num = -1;
            bool flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            // Both providers share the SUM(CASE prefix; only the day-difference expression
            // differs.
            if (dataAccess.ProviderDbms == Dbms.SqlServer)
            {
                str = "SELECT SUM(CASE ";
                // DATEDIFF(DAY, ENDDATE, STARTDATE) counts day boundaries crossed from end to
                // start, so its sign is reversed, but the comparison with 0 makes the sign
                // irrelevant.
                str2 = "DATEDIFF(DAY, ENDDATE, STARTDATE)";
            }
            else
            {
                str = "SELECT SUM(CASE ";
                str2 = "(P.ENDDATE::date - P.STARTDATE::date)";
            }
            // Only a difference of 0 scores 1. An instance running 09:00 to 17:00 on one day
            // counts, while one running 23:50 to 00:10 the next day gives 1 and is skipped though
            // only twenty minutes passed.
            str = str + " WHEN " + str2 + " = 0 THEN 1 ELSE 0 END) FROM PROCESSINSTANCE P WHERE P.PROCESSINSTANCESTATE IN (2,3) AND P.ENDDATE IS NOT NULL";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                if (dateFrom != DateTime.MinValue)
                {
                    str = str + " AND P.STARTDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ";
                }
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " AND P.STARTDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ";
                }
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                string[] moduleArray1 = new string[] { str, " AND P.ID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                str = str + ";";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalarDirect(str), 0);
            }
            else
            {
                parameters = new Hashtable();
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND P.STARTDATE >= @start";
                    parameters.Add("start", dateFrom);
                }
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.STARTDATE <= @end";
                    parameters.Add("end", dateTo);
                }
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str = str + ";";
                num = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(str, parameters, 0), 0);
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return num;
        }

        /// <summary>
        /// Builds one DataSet of per-requester counts, each table grouped by P.NAME, P.login and
        /// P.email and ordered by login. The tables are Requesters (all created in range), Running,
        /// InProgress, OpenOverdue, Closed, ClosedOverdue, and Tasks (summed activity count plus
        /// total and average duration). A final overdue-task query stays in its own DataSet, and
        /// Helper.CopyResultsSetToTableCollect merges both into the returned set.
        /// </summary>
        public DataSet GetResultsByRequesterVolume(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            string str2 = null;
            string str3 = null;
            Hashtable parameters = null;
            DataSet dataset = null;
            DataSet dataset2 = null;
            bool flag = false;
            flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // The filter text and supervisor clause are built once here and appended unchanged
                // to every query of this path, so all tables see the same restriction.
                str2 = Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                str3 = " AND ID in (" + sqlQueryProcessInstancesForSupervisor + ")";
                // The email alias passes through DbmsNativeSql.EncloseReservedKeyword and is then
                // wrapped in brackets, while the other aliases are bracketed literally. Requesters
                // counts instances created within the optional range.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Total] FROM VW_PROCESSINSTANCE P WHERE 1=1" + ((dateFrom != DateTime.MinValue) ? (" AND P.CREATEDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ") : " ") + ((dateTo != DateTime.MinValue) ? (" AND P.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataset = dataAccess.ExecuteQueryDirect(str, "Requesters");
                // Running covers instances created on or before dateTo that are either still in
                // state 1 or ended after dateTo, so an instance closed after the cut-off counts as
                // running at that moment. Without dateTo no state test is applied.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Count] FROM VW_PROCESSINSTANCE P WHERE 1=1" + ((dateTo != DateTime.MinValue) ? (" AND P.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND (P.PROCESSINSTANCESTATE = 1 OR P.ENDDATE > " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + ")") : " ") + str2 + str3 + " GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "Running");
                // A DataTable can belong to only one DataSet, so each result is added to dataset
                // as a Copy instead of being moved out of dataset2.
                dataset.Tables.Add(dataset2.Tables["Running"].Copy());
                // InProgress narrows Running to instances started by dateTo, and ENDDATE IS NULL
                // drops any instance that has an end date at all.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Count] FROM VW_PROCESSINSTANCE P WHERE 1=1" + ((dateTo != DateTime.MinValue) ? (" AND P.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND (P.PROCESSINSTANCESTATE = 1 OR P.ENDDATE > " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + ") AND P.STARTDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " AND P.ENDDATE IS NULL GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "InProgress");
                dataset.Tables.Add(dataset2.Tables["InProgress"].Copy());
                // OpenOverdue keeps state-1 instances that have a time limit which expired before
                // dateTo.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Count] FROM VW_PROCESSINSTANCE P WHERE P.PROCESSINSTANCESTATE = 1" + ((dateTo != DateTime.MinValue) ? (" AND P.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND P.PROCESSINSTANCEID IN (SELECT T1.PROCESSINSTANCEID FROM TIMELIMIT T1 WHERE T1.EXPIRYDATE < " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + ")") : " ") + str2 + str3 + " GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "OpenOverdue");
                dataset.Tables.Add(dataset2.Tables["OpenOverdue"].Copy());
                // Closed keeps state 2 or 3 instances whose end date lies inside the optional
                // range.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Count] FROM VW_PROCESSINSTANCE P WHERE 1=1" + ((dateFrom != DateTime.MinValue) ? (" AND P.ENDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ") : " ") + ((dateTo != DateTime.MinValue) ? (" AND P.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " AND P.PROCESSINSTANCESTATE IN (2,3) GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "Closed");
                dataset.Tables.Add(dataset2.Tables["Closed"].Copy());
                // ClosedOverdue additionally requires a time limit expiring before the instance's
                // own end date, compared row by row through the correlated subquery.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Count] FROM VW_PROCESSINSTANCE P WHERE 1=1" + ((dateFrom != DateTime.MinValue) ? (" AND P.ENDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ") : " ") + ((dateTo != DateTime.MinValue) ? (" AND P.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " AND P.PROCESSINSTANCESTATE IN (2,3) AND P.PROCESSINSTANCEID IN (SELECT T2.PROCESSINSTANCEID FROM TIMELIMIT T2 WHERE T2.EXPIRYDATE < P.ENDDATE) GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "ClosedOverdue");
                dataset.Tables.Add(dataset2.Tables["ClosedOverdue"].Copy());
                // Tasks sums NBOFACTIVITY and Duration and averages Duration per requester, with
                // IFNULL turning empty aggregates into 0. With dateTo, open instances (null end
                // date) still qualify through the IS NULL alternative.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], IFNULL(SUM(P.NBOFACTIVITY),0) AS [Rq.NbOfTask], IFNULL(SUM(P.Duration),0) AS [Rq.TotalDuration], IFNULL(AVG(P.Duration),0) AS [Rq.AverageRealDuration] FROM VW_PROCESSINSTANCE P WHERE 1=1" + ((dateFrom != DateTime.MinValue) ? (" AND P.ENDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ") : " ") + ((dateTo != DateTime.MinValue) ? (" AND P.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND (P.ENDDATE IS NULL OR P.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + ") AND P.STARTDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "Tasks");
                dataset.Tables.Add(dataset2.Tables["Tasks"].Copy());
                // NBOFACTIVITYOVERDUE is a grouping column, so a requester yields one row per
                // distinct overdue value. This result stays in dataset2 for the final merge.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name],P.login AS [Rq.Login],IFNULL(P.NBOFACTIVITYOVERDUE ,0) AS [Rq.NbOfOverdueTask] FROM VW_PROCESSINSTANCE P where 1=1 " + str2 + str3 + " GROUP BY P.NAME,P.login,NBOFACTIVITYOVERDUE,P.email ORDER BY P.login";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "REQUESTERS");
            }
            else
            {
                // Standard path: each table uses the bound @DateRequestStart and @DateRequestEnd,
                // and both are added for every query whether or not its text refers to them.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Total] FROM VW_PROCESSINSTANCE P WHERE 1=1";
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND P.CREATEDDATE >= @DateRequestStart";
                }
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.CREATEDDATE <= @DateRequestEnd";
                }
                parameters = new Hashtable();
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataset = dataAccess.ExecuteQuery(str, parameters, "Requesters");
                // Clearing is needed before the next pair of Add calls, because Hashtable.Add
                // throws ArgumentException on an existing key. It also drops whatever
                // BuildFilterCriterias placed there for the previous query.
                parameters.Clear();
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Count] FROM VW_PROCESSINSTANCE P WHERE 1=1";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.CREATEDDATE <= @DateRequestEnd AND (P.PROCESSINSTANCESTATE = 1 OR P.ENDDATE > @DateRequestEnd)";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                // FillTableFromQuery is given the existing dataset and a table name. One call does
                // what ExecuteQueryDirect plus Copy does in the supervisor path.
                dataAccess.FillTableFromQuery(str, parameters, dataset, "Running");
                parameters.Clear();
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Count] FROM VW_PROCESSINSTANCE P WHERE 1=1";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.CREATEDDATE <= @DateRequestEnd AND (P.PROCESSINSTANCESTATE = 1 OR P.ENDDATE > @DateRequestEnd) AND P.STARTDATE <= @DateRequestEnd";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                // ENDDATE IS NULL is appended unconditionally, so InProgress leaves out any
                // instance with an end date even when dateTo is not set.
                str += " AND P.ENDDATE IS NULL GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "InProgress");
                parameters.Clear();
                // OpenOverdue starts from state 1. With dateTo it also needs creation by dateTo
                // and a time limit expiring before it.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Count] FROM VW_PROCESSINSTANCE P WHERE P.PROCESSINSTANCESTATE = 1";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.CREATEDDATE <= @DateRequestEnd AND P.PROCESSINSTANCEID IN (SELECT T1.PROCESSINSTANCEID FROM TIMELIMIT T1 WHERE T1.EXPIRYDATE < @DateRequestEnd)";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "OpenOverdue");
                parameters.Clear();
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Count] FROM VW_PROCESSINSTANCE P WHERE 1=1";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE <= @DateRequestEnd";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE >= @DateRequestStart";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " AND P.PROCESSINSTANCESTATE IN (2,3) GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "Closed");
                parameters.Clear();
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], COUNT(P.ID) AS [Rq.Count] FROM VW_PROCESSINSTANCE P WHERE 1=1";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE <= @DateRequestEnd";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE >= @DateRequestStart";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                // The correlated TIMELIMIT subquery compares each limit with the instance's own
                // ENDDATE, not with the report bounds.
                str += " AND P.PROCESSINSTANCESTATE IN (2,3) AND P.PROCESSINSTANCEID IN (SELECT T2.PROCESSINSTANCEID FROM TIMELIMIT T2 WHERE T2.EXPIRYDATE < P.ENDDATE) GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "ClosedOverdue");
                parameters.Clear();
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name], P.login AS [Rq.Login], IFNULL(SUM(P.NBOFACTIVITY),0) AS [Rq.NbOfTask], IFNULL(SUM(P.Duration),0) AS [Rq.TotalDuration], IFNULL(AVG(P.Duration),0) AS [Rq.AverageRealDuration] FROM VW_PROCESSINSTANCE P WHERE 1=1";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND P.CREATEDDATE <= @DateRequestEnd AND (P.ENDDATE IS NULL OR P.ENDDATE <= @DateRequestEnd)";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND P.ENDDATE >= @DateRequestStart";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " GROUP BY P.NAME,P.login,P.email ORDER BY P.login";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "Tasks");
                // The overdue text is assembled before the Clear that follows, which touches only
                // the parameters. In this path the overdue column is summed per group.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("Rq.Email") + "], P.NAME AS [Rq.Name],P.login AS [Rq.Login],IFNULL(sum(P.NBOFACTIVITYOVERDUE),0) AS [Rq.NbOfOverdueTask] from VW_PROCESSINSTANCE P where 1=1 ";
                parameters.Clear();
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str = str + " GROUP BY P.NAME,P.login,NBOFACTIVITYOVERDUE,P.email ORDER BY P.login";
                // ExecuteQuery returns a separate DataSet, so this table stays out of dataset
                // until the merge.
                dataset2 = dataAccess.ExecuteQuery(str, parameters, "REQUESTERS");
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            // The merge runs after finally, so any Access transaction is already committed. Both
            // source sets are disposed and only the merged set is returned. If a query throws, the
            // exception leaves the method before this point.
            DataSet set3 = Helper.CopyResultsSetToTableCollect(dataset2, dataset, true);
            dataset2.Dispose();
            dataset.Dispose();
            return set3;
        }

        /// <summary>
        /// Builds per-participant activity counts from WIDERESOURCEASSIGN joined to
        /// ACTIVITYINSTANCE and VW_PROCESSINSTANCE, grouped by P.name, P.login and P.email and
        /// ordered by name. The tables are Treated, TakenInCharge (activity state 5 or 6), Unread
        /// (no assignment count or date), Automatic (SOURCETYPE 1), Overdue (activity has a
        /// time-limit row) and Standby (state 4). PARTICIPANTDATA (assigned count above 0) is
        /// merged in last.
        /// </summary>
        public DataSet GetResultsByParticipantVolume(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            string str2 = null;
            string str3 = null;
            Hashtable parameters = null;
            DataSet dataset = null;
            DataSet dataset2 = null;
            bool flag = false;
            flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                // The filter text and supervisor clause are computed once and reused by every
                // query in this path. The clause matches on PI.PROCESSINSTANCEID.
                str2 = Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                str3 = " AND PI.PROCESSINSTANCEID in (" + sqlQueryProcessInstancesForSupervisor + ")";
                // Treated counts assigned activities of instances created by dateTo that are
                // either open or ended by dateTo. Without dateTo, every row passing the filters
                // counts.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1" + ((dateTo != DateTime.MinValue) ? (" AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND (PI.ENDDATE IS NULL OR PI.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + ")") : " ") + str2 + str3 + " GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataset = dataAccess.ExecuteQueryDirect(str, "Treated");
                // TakenInCharge adds a start-date bound and keeps activities in state 5 or 6.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1" + ((dateTo != DateTime.MinValue) ? (" AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.STARTDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND (PI.ENDDATE IS NULL OR PI.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + ")") : " ") + str2 + str3 + " AND A.STATE IN (5,6) GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "TakenInCharge");
                dataset.Tables.Add(dataset2.Tables["TakenInCharge"].Copy());
                // This Unread query joins RESOURCEASSIGN, so an activity with several matching
                // assignment rows is counted once per row. The standard path tests membership with
                // IN instead, which does not multiply rows.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN RESOURCEASSIGN R on A.ID = R.ACTIVITYINSTANCEID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE (R.ASSIGNEDCOUNT = 0 AND r.ASSIGNEDDATE is null)" + ((dateFrom != DateTime.MinValue) ? (" AND PI.CREATEDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ") : " ") + ((dateTo != DateTime.MinValue) ? (" AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "Unread");
                dataset.Tables.Add(dataset2.Tables["Unread"].Copy());
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1" + ((dateFrom != DateTime.MinValue) ? (" AND PI.CREATEDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ") : " ") + ((dateTo != DateTime.MinValue) ? (" AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " AND A.SOURCETYPE = 1 GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "Automatic");
                dataset.Tables.Add(dataset2.Tables["Automatic"].Copy());
                // Overdue counts any activity appearing in TIMELIMIT with a non-null
                // ACTIVITYINSTANCEID. There is no expiry comparison.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1" + ((dateTo != DateTime.MinValue) ? (" AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.STARTDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " AND A.ID IN (SELECT T1.ACTIVITYINSTANCEID from TIMELIMIT T1 where T1.ACTIVITYINSTANCEID is not null) GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "Overdue");
                dataset.Tables.Add(dataset2.Tables["Overdue"].Copy());
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1" + ((dateTo != DateTime.MinValue) ? (" AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.STARTDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " AND A.STATE = 4 GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "Standby");
                dataset.Tables.Add(dataset2.Tables["Standby"].Copy());
                // PARTICIPANTDATA counts activities whose resource assignment has a positive
                // ASSIGNEDCOUNT, with no date bounds. It is kept in dataset2 for the merge.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Assigned] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN RESOURCEASSIGN R on A.ID = R.ACTIVITYINSTANCEID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE (R.ASSIGNEDCOUNT>0) " + str2 + str3 + " GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "PARTICIPANTDATA");
            }
            else
            {
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE <= @DateRequestEnd AND (PI.ENDDATE IS NULL OR PI.ENDDATE <= @DateRequestEnd)";
                }
                // Both date parameters are added regardless of which bounds the text uses, and the
                // same table then goes to BuildFilterCriterias.
                parameters = new Hashtable();
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataset = dataAccess.ExecuteQuery(str, parameters, "Treated");
                // Clearing before every re-add keeps the Add calls from throwing on keys left by
                // the previous query.
                parameters.Clear();
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE <= @DateRequestEnd AND PI.STARTDATE <= @DateRequestEnd AND (PI.ENDDATE IS NULL OR PI.ENDDATE <= @DateRequestEnd)";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " AND A.STATE IN (5,6) GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "TakenInCharge");
                parameters.Clear();
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE <= @DateRequestEnd";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE >= @DateRequestStart";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                // Unread is expressed as an IN subquery on RESOURCEASSIGN, so each joined activity
                // row counts once however many assignment rows match.
                str += " AND A.ID IN (SELECT R.ACTIVITYINSTANCEID FROM RESOURCEASSIGN R WHERE R.ASSIGNEDCOUNT = 0 AND R.ASSIGNEDDATE is null) GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "Unread");
                parameters.Clear();
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE <= @DateRequestEnd";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE >= @DateRequestStart";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " AND A.SOURCETYPE = 1 GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "Automatic");
                parameters.Clear();
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE A.ID IN (SELECT T1.ACTIVITYINSTANCEID from TIMELIMIT T1 where T1.ACTIVITYINSTANCEID is not null)";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE <= @DateRequestEnd AND PI.STARTDATE <= @DateRequestEnd";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "Overdue");
                parameters.Clear();
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Count] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE A.STATE = 4";
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE <= @DateRequestEnd AND PI.STARTDATE <= @DateRequestEnd";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " GROUP BY P.name,P.login,P.email";
                str += " ORDER BY P.name";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "Standby");
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], COUNT(A.ID) AS [PT.Assigned] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN RESOURCEASSIGN R on A.ID = R.ACTIVITYINSTANCEID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE (R.ASSIGNEDCOUNT>0) ";
                // Cleared after the text was built, so only the filter values bound by
                // BuildFilterCriterias travel with this last query.
                parameters.Clear();
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataset2 = dataAccess.ExecuteQuery(str, parameters, "PARTICIPANTDATA");
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            // As in the requester report, the merge follows the commit and both intermediate
            // DataSets are disposed before the merged one is returned.
            DataSet set3 = Helper.CopyResultsSetToTableCollect(dataset2, dataset, true);
            dataset2.Dispose();
            dataset.Dispose();
            return set3;
        }

        /// <summary>
        /// Builds per-participant activity durations. DurationofActivityProcessed and
        /// DurationofActivityTakenInCharge hold sums, AverageRealDuration and
        /// DurationofActivityInDelay hold averages, and PARTICIPANTDATA holds the summed duration
        /// of automatic activities; the first four are gathered in dataset and merged with
        /// PARTICIPANTDATA at the end.
        /// </summary>
        public DataSet GetResultsByParticipantDuration(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            string str2 = null;
            string str3 = null;
            string dataBaseSpecificDurationAverageFunc = string.Empty;
            Hashtable parameters = null;
            DataSet dataset = null;
            DataSet dataset2 = null;
            bool flag = false;
            flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                str2 = Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                str3 = " AND PI.PROCESSINSTANCEID in (" + sqlQueryProcessInstancesForSupervisor + ")";
                // SQL Server maps a null duration or adjustment to 0 on each row before
                // subtracting and leaves the result in the stored unit. For example, durations
                // 7200 and 3600 with adjustments 0 and null give 10800.
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataBaseSpecificDurationAverageFunc = "SUM (CASE WHEN A.DURATION IS NULL THEN 0 ELSE A.DURATION END - CASE WHEN A.ADJUSTMENTDURATION is null then 0 else A.ADJUSTMENTDURATION end)";
                }
                else
                {
                    // Other providers sum each column separately, then divide by 3600.00.
                    // Durations 7200 and 3600 with adjustments 0 and 1800 give (10800 - 1800) /
                    // 3600.00 = 2.5. If every adjustment in a group is null, that SUM is null and
                    // so is the whole expression.
                    dataBaseSpecificDurationAverageFunc = "(sum(a.DURATION) - sum(a.ADJUSTMENTDURATION))/3600.00";
                }
                // Processed covers closed instances (state 2 or 3) with activities in state 5 or
                // 6, created in range. Access also requires A.DURATION IS NOT NULL.
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], " + dataBaseSpecificDurationAverageFunc + " AS [PT.DurationofActivityProcessed] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1" + ((dataAccess.ProviderDbms == Dbms.Access) ? " AND A.DURATION IS NOT NULL" : " ") + ((dateFrom != DateTime.MinValue) ? (" AND PI.CREATEDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ") : " ") + ((dateTo != DateTime.MinValue) ? (" AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " AND PI.PROCESSINSTANCESTATE IN (2,3) AND A.STATE IN (5,6) GROUP BY P.NAME,P.login,P.email ORDER BY P.NAME";
                dataset = dataAccess.ExecuteQueryDirect(str, "DurationofActivityProcessed");
                // TakenInCharge applies the same summed expression to open (state 1) instances.
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], " + dataBaseSpecificDurationAverageFunc + " AS [PT.DurationofActivityTakenInCharge] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE PI.PROCESSINSTANCESTATE =1" + ((dataAccess.ProviderDbms == Dbms.Access) ? " AND A.DURATION IS NOT NULL" : " ") + ((dateFrom != DateTime.MinValue) ? (" AND PI.CREATEDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ") : " ") + ((dateTo != DateTime.MinValue) ? (" AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " AND A.STATE IN (5,6) GROUP BY P.NAME,P.login,P.email ORDER BY P.NAME";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "DurationofActivityTakenInCharge");
                dataset.Tables.Add(dataset2.Tables["DurationofActivityTakenInCharge"].Copy());
                // The expression switches to averages here, so the two sum tables must be built
                // before this point. With durations 7200 and 3600 and adjustments 0 and 1800, SQL
                // Server gives 4500, while other providers give (5400 - 900) / 3600.00 = 1.25.
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataBaseSpecificDurationAverageFunc = "AVG (CASE WHEN A.DURATION IS NULL THEN 0 ELSE A.DURATION END - CASE WHEN A.ADJUSTMENTDURATION is null then 0 else A.ADJUSTMENTDURATION end)";
                }
                else
                {
                    dataBaseSpecificDurationAverageFunc = "(avg(a.DURATION) - avg(a.ADJUSTMENTDURATION))/3600.00";
                }
                // AverageRealDuration keeps instances in state 2 only, with activities in state 5
                // or 6 and end and creation dates bounded.
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], " + dataBaseSpecificDurationAverageFunc + " AS [PT.Duration] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1" + ((dataAccess.ProviderDbms == Dbms.Access) ? " AND A.DURATION IS NOT NULL" : " ") + ((dateFrom != DateTime.MinValue) ? (" AND PI.ENDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ") : " ") + ((dateTo != DateTime.MinValue) ? (" AND PI.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " AND PI.PROCESSINSTANCESTATE = 2 AND (A.STATE = 5 OR A.STATE = 6) GROUP BY P.NAME,P.login,P.email ORDER BY P.NAME";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "AverageRealDuration");
                dataset.Tables.Add(dataset2.Tables["AverageRealDuration"].Copy());
                // DurationofActivityInDelay averages activities in state 4, with no process-state
                // test.
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], " + dataBaseSpecificDurationAverageFunc + " AS [PT.Duration] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1" + ((dataAccess.ProviderDbms == Dbms.Access) ? " AND A.DURATION IS NOT NULL" : " ") + ((dateFrom != DateTime.MinValue) ? (" AND PI.ENDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ") : " ") + ((dateTo != DateTime.MinValue) ? (" AND PI.ENDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ") : " ") + str2 + str3 + " AND A.STATE = 4 GROUP BY P.NAME,P.login,P.email ORDER BY P.NAME";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "DurationofActivityInDelay");
                dataset.Tables.Add(dataset2.Tables["DurationofActivityInDelay"].Copy());
                // Automatic activities (SOURCETYPE 1) get a plain SUM(A.DURATION), with no
                // adjustment subtracted and no hour conversion.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], SUM(A.DURATION) AS [PT.DurationofActivityAutomatic] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE A.SOURCETYPE = 1 " + str2 + str3 + " GROUP BY P.NAME,P.login,P.email ORDER BY P.NAME";
                dataset2 = dataAccess.ExecuteQueryDirect(str, "PARTICIPANTDATA");
            }
            else
            {
                // Standard path: it starts from the same summed expression as the supervisor path
                // and switches it to averages before the third query.
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataBaseSpecificDurationAverageFunc = "SUM (CASE WHEN A.DURATION IS NULL THEN 0 ELSE A.DURATION END - CASE WHEN A.ADJUSTMENTDURATION is null then 0 else A.ADJUSTMENTDURATION end)";
                }
                else
                {
                    dataBaseSpecificDurationAverageFunc = "(sum(a.DURATION) - sum(a.ADJUSTMENTDURATION))/3600.00";
                }
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], " + dataBaseSpecificDurationAverageFunc + " AS [PT.DurationofActivityProcessed] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1";
                if (dataAccess.ProviderDbms == Dbms.Access)
                {
                    str += " AND A.DURATION IS NOT NULL";
                }
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE <= @DateRequestEnd";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE >= @DateRequestStart";
                }
                // Both date parameters are added whatever the dates are; BuildFilterCriterias then
                // receives this same table.
                parameters = new Hashtable();
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " AND PI.PROCESSINSTANCESTATE IN (2,3) AND A.STATE IN (5,6) GROUP BY P.NAME,P.login,P.email ORDER BY P.NAME";
                dataset = dataAccess.ExecuteQuery(str, parameters, "DurationofActivityProcessed");
                parameters.Clear();
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], " + dataBaseSpecificDurationAverageFunc + " AS [PT.DurationofActivityTakenInCharge] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE PI.PROCESSINSTANCESTATE =1";
                if (dataAccess.ProviderDbms == Dbms.Access)
                {
                    str += " AND A.DURATION IS NOT NULL";
                }
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE <= @DateRequestEnd";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE >= @DateRequestStart";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " AND A.STATE IN (5,6) GROUP BY P.NAME,P.login,P.email ORDER BY P.NAME";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "DurationofActivityTakenInCharge");
                // Same switch to averages as the supervisor path, placed after
                // DurationofActivityTakenInCharge has been filled.
                if (dataAccess.ProviderDbms == Dbms.SqlServer)
                {
                    dataBaseSpecificDurationAverageFunc = "AVG (CASE WHEN A.DURATION IS NULL THEN 0 ELSE A.DURATION END - CASE WHEN A.ADJUSTMENTDURATION is null then 0 else A.ADJUSTMENTDURATION end)";
                }
                else
                {
                    dataBaseSpecificDurationAverageFunc = "(avg(a.DURATION) - avg(a.ADJUSTMENTDURATION))/3600.00";
                }
                parameters.Clear();
                str = "SELECT DISTINCT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], " + dataBaseSpecificDurationAverageFunc + " AS [PT.Duration] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1";
                if (dataAccess.ProviderDbms == Dbms.Access)
                {
                    str += " AND A.DURATION IS NOT NULL";
                }
                if (dateTo != DateTime.MinValue)
                {
                    // Here dateTo bounds both ENDDATE and CREATEDDATE, so only instances that
                    // ended by dateTo enter the average.
                    str += " AND PI.ENDDATE <= @DateRequestEnd AND PI.CREATEDDATE <= @DateRequestEnd";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND PI.ENDDATE >= @DateRequestStart";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " AND PI.PROCESSINSTANCESTATE = 2 AND (A.STATE = 5 OR A.STATE = 6) GROUP BY P.NAME,P.login,P.email ORDER BY P.NAME";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "AverageRealDuration");
                parameters.Clear();
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], " + dataBaseSpecificDurationAverageFunc + " AS [PT.Duration] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE 1=1";
                if (dataAccess.ProviderDbms == Dbms.Access)
                {
                    str += " AND A.DURATION IS NOT NULL";
                }
                // For the delay table dateTo bounds creation, while dateFrom bounds the end date.
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE <= @DateRequestEnd";
                }
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND PI.ENDDATE >= @DateRequestStart";
                }
                parameters.Add("DateRequestStart", dateFrom);
                parameters.Add("DateRequestEnd", dateTo);
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " AND A.STATE = 4 GROUP BY P.NAME,P.login,P.email ORDER BY P.NAME";
                dataAccess.FillTableFromQuery(str, parameters, dataset, "DurationofActivityInDelay");
                parameters.Clear();
                // Parameters were cleared just before, so only filter values are bound for this
                // last query.
                str = "SELECT P.email AS [" + dataAccess.DbmsNativeSql.EncloseReservedKeyword("PT.Email") + "], P.name AS [PT.Name], P.login AS [PT.Login], SUM(A.DURATION) AS [PT.DurationofActivityAutomatic] from WIDERESOURCEASSIGN WR JOIN ACTIVITYINSTANCE A ON WR.ACTIVITYINSTANCEID = A.ID JOIN VW_PROCESSINSTANCE PI ON PI.PROCESSINSTANCEID = A.PROCESSINSTANCEID WHERE A.SOURCETYPE = 1 ";
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " GROUP BY P.name,P.login,P.email ORDER BY P.name";
                dataset2 = dataAccess.ExecuteQuery(str, parameters, "PARTICIPANTDATA");
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            // The merge and disposal happen after the transaction is committed, and the caller
            // receives only the merged DataSet.
            DataSet set3 = Helper.CopyResultsSetToTableCollect(dataset2, dataset, true);
            dataset2.Dispose();
            dataset.Dispose();
            return set3;
        }

        /// <summary>
        /// Returns, per process name, the number of running instances (no end date), closed
        /// instances (end date set) and overdue closed instances (a time limit expired before the
        /// end date). Rows are sorted by closed count, then running count, both descending, and
        /// limited to nbOfTopProcess, in a table named PROCESSDATA.
        /// </summary>
        public DataSet GetResultsForTopProcess(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, int nbOfTopProcess, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
        {
            string str = null;
            Hashtable parameters = null;
            DataSet dataset = null;
            bool flag = !dataAccess.IsActiveTransaction;
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            try
            {
            if (dataAccess.ProviderDbms == Dbms.SqlServer)
            {
                // The SQL Server form puts TOP n in the SELECT and quotes aliases with double
                // quotes. n comes from an int, so 5 gives SELECT TOP 5, and 0 returns no rows.
                str = "SELECT TOP " + nbOfTopProcess.ToString() + " P.NAME AS \"P.Name\", SUM(CASE WHEN PI.ENDDATE IS NOT NULL THEN 0 ELSE 1 END) AS \"P.NbOfRunningProcessInstance\", SUM(CASE WHEN PI.ENDDATE IS NOT NULL THEN 1 ELSE 0 END) AS \"P.NbOfClosedProcessInstance\" ,SUM(CASE WHEN PI.ENDDATE IS NOT NULL THEN CASE WHEN EXISTS (SELECT PI.ID FROM TIMELIMIT T WHERE (T.PROCESSINSTANCEID = PI.ID AND T.EXPIRYDATE<PI.ENDDATE AND T.EXPIRYDATE IS NOT NULL)) THEN 1 ELSE 0 END ELSE 0 END) AS \"P.NbOfOverdueProcessInstance\" FROM PROCESSINSTANCE PI JOIN PROCESS P ON PI.PROCESSID=P.ID";
            }
            else
            {
                // Other providers use bracketed aliases and get LIMIT appended after ORDER BY. The
                // correlated EXISTS marks each closed instance at most once however many limits it
                // passed.
                str = "SELECT P.NAME AS [P.Name], SUM(CASE WHEN PI.ENDDATE IS NOT NULL THEN 0 ELSE 1 END) AS [P.NbOfRunningProcessInstance], SUM(CASE WHEN PI.ENDDATE IS NOT NULL THEN 1 ELSE 0 END) AS [P.NbOfClosedProcessInstance], SUM(CASE WHEN PI.ENDDATE IS NOT NULL THEN CASE WHEN EXISTS (SELECT PI.ID FROM TIMELIMIT T WHERE (T.PROCESSINSTANCEID = PI.ID AND T.EXPIRYDATE<PI.ENDDATE AND T.EXPIRYDATE IS NOT NULL)) THEN 1 ELSE 0 END ELSE 0 END) AS [P.NbOfOverdueProcessInstance] FROM PROCESSINSTANCE PI JOIN PROCESS P ON PI.PROCESSID=P.ID ";
            }
            // WHERE 1=1 follows either FROM, so both providers share the AND-prefixed clauses
            // built below.
            str += " WHERE 1=1";
            if (isProcessSupervisorWithLimitedAccessRight)
            {
                if (dateFrom != DateTime.MinValue)
                {
                    str = str + " AND PI.CREATEDDATE >= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateFrom) + " ";
                }
                if (dateTo != DateTime.MinValue)
                {
                    str = str + " AND PI.CREATEDDATE <= " + Helper.SQLDateFormat(dataAccess.ProviderName, dateTo) + " ";
                }
                str += Helper.BuildFilterCriterias(dataAccess.ProviderName, filterCriterias, "AND");
                string[] moduleArray1 = new string[] { str, " AND PI.ID in (", sqlQueryProcessInstancesForSupervisor, ")" };
                str = string.Concat(moduleArray1);
                // ORDER BY uses column positions: 3 is the closed count and 2 the running count.
                // For example, A (closed 10, running 5), B (closed 10, running 9) and C (closed 3,
                // running 20) sort as B, A, C, and nbOfTopProcess 2 returns only B and A.
                str += " GROUP BY P.NAME order by 3 desc, 2 desc";
                // LIMIT is appended only for non-SQL Server providers, since SQL Server already
                // received TOP in the SELECT.
                if (dataAccess.ProviderDbms != Dbms.SqlServer)
                {
                    str = str + " LIMIT " + nbOfTopProcess;
                }
                else
                {
                    str += " ";
                }
                dataset = dataAccess.ExecuteQueryDirect(str, "PROCESSDATA");
            }
            else
            {
                // Creation-date bounds are bound as @start and @end, each added only when its date
                // is set.
                parameters = new Hashtable();
                if (dateFrom != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE >= @start";
                    parameters.Add("start", dateFrom);
                }
                if (dateTo != DateTime.MinValue)
                {
                    str += " AND PI.CREATEDDATE <= @end";
                    parameters.Add("end", dateTo);
                }
                str += dataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                str += " GROUP BY P.NAME ORDER BY 3 DESC, 2 DESC";
                if (dataAccess.ProviderDbms != Dbms.SqlServer)
                {
                    str = str + " LIMIT " + nbOfTopProcess;
                }
                else
                {
                    str += " ";
                }
                // Unlike the volume reports, this result is returned as is, with no merge step.
                dataset = dataAccess.ExecuteQuery(str, parameters, "PROCESSDATA");
            }
            }
            finally
            {
            if (flag && (dataAccess.ProviderDbms == Dbms.Access))
            {
                dataAccess.CommitTransaction();
            }
            }
            return dataset;
        }
    }
}
