/*
 * Builds and runs the scoreboard report queries over process instances, activity instances,
 * process definitions and users. It returns either a single count or a DataSet of counts per
 * requester, per process or per participant. Every query method works in the same order: it reads
 * IsActiveTransaction on the shared DataAccess, opens a read-uncommitted transaction only if none
 * is active, builds the SQL, executes it, and in a finally block commits only a transaction it
 * opened itself. Each method has two branches. For a process supervisor with limited rights,
 * filter criteria and any current-time cut-off are written into the SQL text, and the query runs
 * direct with an extra IN subquery. Otherwise, filter values and the @DATE_LIMIT time go into a
 * parameter Hashtable that is merged with the caller's relevant-data parameters. The DataSet
 * methods run several grouped queries into named tables and then either hand them to
 * BuildFinalDataSet or join them in memory.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
       /// <summary>
       /// Data access layer for the Scoreboard feature
       /// </summary>
       public class ScoreboardManager : ReportManager
       {
              /// <summary>
              /// Constructor when there is only one AWF database connection
              /// </summary>
              /// <param name="providerName">Provider name</param>
              /// <param name="connectionString">Connection string</param>
              public ScoreboardManager(string providerName, string connectionString) : this(new DataAccess(providerName, connectionString))
              {
              }

              /// <summary>
              /// Constructor
              /// </summary>
              /// <param name="parentDataAccess">Parent DataAccess object</param>
              public ScoreboardManager(DataAccess parentDataAccess)
              {
                     // Every query method checks IsActiveTransaction on this object. Passing a
                     // parent's DataAccess therefore lets the queries run inside a transaction the
                     // parent already opened, instead of each starting and committing its own
                     // read-uncommitted one.
                     this.DataAccess = parentDataAccess;
              }

              /// <summary>
              ///     Constructor to use when the distributed database source is defined as the source for report
              ///     information
              /// </summary>
              /// <param name="providerNames">List of provider names</param>
              /// <param name="connectionStrings">List of connection strings</param>
              /// <param name="useDistributedDatabaseSource">True if the distributed database source must be used</param>
              public ScoreboardManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
              {
                     // The second connection is chosen only when the distributed source is
                     // requested and at least two connection strings exist. For example, two
                     // connection strings with true select index 1. Two connection strings with
                     // false, or one connection string with true, select index 0.
                     if (useDistributedDatabaseSource && connectionStrings.Count > 1)
                     {
                            // The provider name is read from the same index as the connection
                            // string, so providerNames must hold an entry at index 1 whenever this
                            // branch runs.
                            this.DataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
                     }
                     else
                     {
                            // This is the single-database path, the same one the two-string
                            // constructor takes, with the provider and connection read from the
                            // first entry of each list.
                            this.DataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
                     }
              }


              /// <summary>
              /// Gets the data access object
              /// </summary>
              internal sealed override DataAccess DataAccess { get; set; }
              /// <summary>
              /// Counts the number of running requests
              /// </summary>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              public int CountNbOfRunningRequest(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {
                     // The fixed SELECT, FROM and WHERE text is appended to this builder before
                     // the branch. Each branch then extends the same builder with its own filter
                     // and limiting conditions.
                     StringBuilder querySQl = new StringBuilder();
                     // This flag records ownership. It is true only when no transaction is open on
                     // the shared DataAccess, so the method begins and later commits a transaction
                     // only when it did not inherit one from the caller. When the caller already
                     // has a transaction, the count runs inside it at the caller's isolation
                     // level.
                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            // Read-uncommitted isolation lets the count read rows without waiting
                            // on locks held by concurrent writers. As a result, changes that are
                            // not yet committed may be included in the number.
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }

                     // Counts instance rows in the open state, each joined to its process
                     // definition through ID_PROCESS. The filters and limiting conditions appended
                     // below only narrow this set further, because each is added after the base
                     // WHERE conditions.
                     querySQl.Append("SELECT COUNT(WFPROCESS.ID_PROCESS) as RESULTAT ");
                     querySQl.Append("FROM WFPROCESS_INST, WFPROCESS ");
                     querySQl.Append("WHERE ID_STATE='open' ");
                     querySQl.Append(" AND WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ");
                     // Both branches inside the try assign this value, so it is definitely set
                     // when the return after the finally is reached. An exception skips that
                     // return altogether after the finally has run.
                     int returnSqlResult;
                     try
                     {

                     // The supervisor branch builds all its SQL as text and runs it with
                     // ExecuteScalarDirect, which takes no parameter table. Because of this,
                     // parametersRelevantData is not sent with the query in this branch.
                     if (isProcessSupervisorWithLimitedAccessRight)
                     {
                            // Reports.Helper receives only the provider name and no parameter
                            // table, so the criteria it returns are used directly as SQL text. The
                            // "AND" argument is the connector passed to the builder.
                            querySQl.Append(Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND"));
                            // sqlQueryProcessInstancesForSupervisor is embedded as a subquery
                            // inside IN, so it must be a SELECT returning a single column of
                            // process instance ids. The count then covers only instances in that
                            // set.
                            querySQl.Append(" AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ");
                            // conditionOnRelevantData is pasted in verbatim after a single space.
                            // It must therefore be empty or a complete condition that starts with
                            // its own connector, or the WHERE clause will not parse.
                            querySQl.Append(" " + conditionOnRelevantData);
                            // ExecuteScalarDirect returns the single COUNT value, and
                            // GetInt32FieldValue converts it to the int that the method returns.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalarDirect(querySQl.ToString()));
                     }
                     else
                     {
                            // Starts empty. BuildFilterCriterias is given this table, and the same
                            // table is later merged and sent with the query, so the filter values
                            // travel as parameters rather than as SQL text.
                            Hashtable originalParameters = new Hashtable();
                            querySQl.Append(this.DataAccess.BuildFilterCriterias(originalParameters, filterCriterias, "AND"));
                            querySQl.Append(" " + conditionOnRelevantData);

                            //Merge the queries parameters
                            originalParameters = Reports.Helper.MergeHashtables(originalParameters, parametersRelevantData);
                            // The merged table has to supply every placeholder used by both the
                            // filter text and conditionOnRelevantData. The method gets its result
                            // by converting the scalar COUNT to int, with 0 passed through as the
                            // last ExecuteScalar argument.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalar(querySQl.ToString(), originalParameters, 0));
                     }

                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            // The commit is reached whether or not an exception was thrown. The flag
                            // guarantees that a transaction owned by the caller is never committed
                            // here.
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     return returnSqlResult;
              }

              /// <summary>
              /// Counts the running requests having an action whose limit date is reached
              /// </summary>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              public int GetNbOfRequestInProgress(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {
                     // Each call builds a fresh builder, so nothing carries over between calls.
                     // The only state shared with the other methods is the DataAccess and its
                     // transaction.
                     StringBuilder querySQl = new StringBuilder();
                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }
                     int returnSqlResult;
                     try
                     {


                     // Counts open process instances that have at least one activity instance
                     // whose DATE_LIMIT is at or before the current UTC time. The inner query
                     // groups by ID_PROCESS_INST, so an instance with several overdue activities
                     // appears once, and the outer COUNT counts instances. For example, one
                     // instance with three overdue activities plus another with one gives 2, not
                     // 4.
                     if (isProcessSupervisorWithLimitedAccessRight)
                     {
                            querySQl.Append("SELECT COUNT(ID_PROCESS_INST) AS RESULTAT ");
                            querySQl.Append(" FROM ( ");
                            querySQl.Append(" SELECT WFPROCESS_INST.ID_PROCESS_INST ");
                            querySQl.Append(" FROM WFPROCESS_INST, WFACTIVITY_INST,WFPROCESS ");
                            querySQl.Append(" WHERE WFPROCESS_INST.ID_STATE='open' ");
                            querySQl.Append(" AND WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ");
                            // DbmsNativeSql formats the current UTC time as a literal for this
                            // provider. A limit exactly equal to now counts as reached because the
                            // test is <=. An activity whose limit passed an hour ago is counted;
                            // one due in an hour is not.
                            querySQl.Append(" AND WFACTIVITY_INST.DATE_LIMIT <= " + this.DataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) + " ");
                            querySQl.Append(" AND WFPROCESS_INST.ID_PROCESS_INST = WFACTIVITY_INST.ID_PROCESS_INST ");

                            // The filter, supervisor set and relevant-data conditions are placed
                            // inside the subquery, before GROUP BY, so they restrict activity rows
                            // before instances are collapsed to one row each.
                            querySQl.Append(Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND"));
                            querySQl.Append(" AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ");
                            querySQl.Append(" " + conditionOnRelevantData);
                            querySQl.Append(" GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1");
                            // The outer query returns one row holding the instance count, which is
                            // converted to int. With no matching instances the COUNT is 0.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalarDirect(querySQl.ToString()));
                     }
                     else
                     {
                            // The same query shape as the supervisor branch, except that the
                            // cut-off time is bound as @DATE_LIMIT instead of being formatted into
                            // the text.
                            Hashtable originalParameters = new Hashtable();

                            querySQl.Append("SELECT COUNT(ID_PROCESS_INST) AS RESULTAT ");
                            querySQl.Append(" FROM ( ");
                            querySQl.Append(" SELECT WFPROCESS_INST.ID_PROCESS_INST ");
                            querySQl.Append(" FROM WFPROCESS_INST, WFACTIVITY_INST,WFPROCESS ");
                            querySQl.Append(" WHERE WFPROCESS_INST.ID_STATE='open' ");
                            querySQl.Append(" AND WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ");
                            querySQl.Append(" AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_LIMIT ");
                            querySQl.Append(" AND WFPROCESS_INST.ID_PROCESS_INST = WFACTIVITY_INST.ID_PROCESS_INST ");
                            // @DATE_LIMIT is added before BuildFilterCriterias writes into the
                            // same table. The placeholder already in the SQL text is bound from
                            // this entry when the query executes.
                            originalParameters.Add("@DATE_LIMIT", DateTime.UtcNow);
                            querySQl.Append(this.DataAccess.BuildFilterCriterias(originalParameters, filterCriterias, "AND"));
                            querySQl.Append(" " + conditionOnRelevantData);
                            // The GROUP BY and the closing parenthesis come after
                            // conditionOnRelevantData, so that condition also applies inside the
                            // subquery rather than to the outer count.
                            querySQl.Append(" GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1");

                            //Merge the queries parameters
                            originalParameters = Reports.Helper.MergeHashtables(originalParameters, parametersRelevantData);
                            // The merged table carries @DATE_LIMIT, the filter values and the
                            // caller's relevant-data parameters together in one ExecuteScalar
                            // call.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalar(querySQl.ToString(), originalParameters, 0));
                     }

                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     return returnSqlResult;
              }


              /// <summary>
              /// Summarizes all running process with an overdue limit reached
              /// </summary>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              public int CountNbOfOverdueRequestInProgress(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {
                     // Counts open requests that are past their own deadline. The test is on the
                     // process instance's DATE_LIMIT, not on its activities, so no activity join
                     // and no grouping are needed.
                     StringBuilder querySQl = new StringBuilder();
                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }
                     int returnSqlResult;
                     try
                     {


                     if (isProcessSupervisorWithLimitedAccessRight)
                     {
                            // Unlike GetNbOfRequestInProgress, this compares
                            // WFPROCESS_INST.DATE_LIMIT directly. An open instance whose own limit
                            // has passed counts even if all of its activities are within their
                            // limits, and the reverse case does not count.
                            querySQl.Append("SELECT COUNT(WFPROCESS.ID_PROCESS) as RESULTAT ");
                            querySQl.Append("FROM WFPROCESS_INST, WFPROCESS ");
                            querySQl.Append("WHERE ID_STATE='open' ");
                            querySQl.Append(" AND WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ");
                            // The cut-off is formatted into the text because the direct execution
                            // call carries no parameters. A limit equal to the current UTC time
                            // counts as overdue.
                            querySQl.Append(" AND WFPROCESS_INST.DATE_LIMIT <= " + this.DataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) + " ");
                            querySQl.Append(Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND"));
                            querySQl.Append(" AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ");
                            querySQl.Append(" " + conditionOnRelevantData);
                            // The single COUNT value becomes the method's result. With no overdue
                            // open instances it is 0.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalarDirect(querySQl.ToString()));
                     }
                     else
                     {
                            Hashtable originalParameters = new Hashtable();
                            querySQl.Append("SELECT COUNT(WFPROCESS.ID_PROCESS) as RESULTAT ");
                            querySQl.Append("FROM WFPROCESS_INST, WFPROCESS ");
                            querySQl.Append("WHERE ID_STATE='open' ");
                            querySQl.Append("AND WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ");
                            querySQl.Append("AND WFPROCESS_INST.DATE_LIMIT <= @DATE_LIMIT ");
                            // The cut-off is read when the query is built, so it reflects the
                            // moment this line runs, not the moment the transaction began.
                            originalParameters.Add("@DATE_LIMIT", DateTime.UtcNow);
                            querySQl.Append(this.DataAccess.BuildFilterCriterias(originalParameters, filterCriterias, "AND"));
                            querySQl.Append(" " + conditionOnRelevantData);

                            //Merge the queries parameters
                            originalParameters = Reports.Helper.MergeHashtables(originalParameters, parametersRelevantData);
                            // @DATE_LIMIT, the filter values and the merged relevant-data entries
                            // all go with the query in one parameter table.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalar(querySQl.ToString(), originalParameters, 0));
                     }

                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     return returnSqlResult;
              }

              /// <summary>
              /// Method to retrieve the number of action that are running for the suppled filter criteria
              /// </summary>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              public int GetNbOfRunningAction(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {
                     // Counts open actions, meaning activity instances in the open state, across
                     // the process instances that match the filters.
                     StringBuilder querySQl = new StringBuilder();
                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }
                     int returnSqlResult;
                     try
                     {

                     // The state test is on WFACTIVITY_INST, and COUNT runs over joined rows
                     // without grouping. A process instance with three open activities therefore
                     // adds 3 to the result.
                     querySQl.Append("SELECT COUNT(WFPROCESS.ID_PROCESS) AS RES ");
                     querySQl.Append("FROM WFPROCESS_INST, WFACTIVITY_INST, WFPROCESS ");
                     querySQl.Append("WHERE  WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ");
                     querySQl.Append(" AND WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST ");
                     querySQl.Append(" AND WFACTIVITY_INST.ID_STATE='open' ");



                     // Only the filter and limiting conditions differ between the branches. The
                     // base SQL above is shared because it was appended before the branch.
                     if (isProcessSupervisorWithLimitedAccessRight)
                     {

                            querySQl.Append(Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND"));
                            querySQl.Append(" AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ");
                            querySQl.Append(" " + conditionOnRelevantData);
                            // The supervisor set is applied on WFPROCESS_INST.ID_PROCESS_INST, so
                            // only activities of instances in that set are counted.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalarDirect(querySQl.ToString()));
                     }
                     else
                     {
                            Hashtable originalParameters = new Hashtable();
                            querySQl.Append(this.DataAccess.BuildFilterCriterias(originalParameters, filterCriterias, "AND"));
                            querySQl.Append(" " + conditionOnRelevantData);

                            //Merge the queries parameters
                            originalParameters = Reports.Helper.MergeHashtables(originalParameters, parametersRelevantData);
                            // Returns the count of joined activity rows that pass the base
                            // conditions, the filter criteria and conditionOnRelevantData.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalar(querySQl.ToString(), originalParameters, 0));
                     }

                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     return returnSqlResult;
              }

              /// <summary>
              /// Method to retrieve the number of action to assign that are running for the supplied filter criteria
              /// </summary>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              public int GetNbOfActionToAssign(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {
                     // Counts open actions that have no assignee and whose activity definition
                     // uses a push assignment type, built from four joined tables.
                     StringBuilder querySQl = new StringBuilder();
                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }
                     int returnSqlResult;
                     try
                     {

                     // The join to WFACTIVITY matches on both ID_PROCESS and ID_ACTIVITY, which
                     // selects the definition of that activity within its own process. The
                     // assignment type can then be read from the definition rather than from the
                     // instance.
                     querySQl.Append("SELECT COUNT(WFPROCESS.ID_PROCESS) AS RES ");
                     querySQl.Append("FROM WFPROCESS_INST, WFACTIVITY_INST,WFACTIVITY, WFPROCESS ");
                     querySQl.Append("WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ");
                     querySQl.Append(" AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS ");
                     querySQl.Append(" AND WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST ");
                     querySQl.Append(" AND WFACTIVITY_INST.ID_ACTIVITY = WFACTIVITY.ID_ACTIVITY ");
                     // Together with the open-state test, IS NULL keeps only activity instances
                     // that have not been given to a user. Once ID_USER_ASSIGNEE is set, the
                     // instance drops out of this count.
                     querySQl.Append(" AND WFACTIVITY_INST.ID_USER_ASSIGNEE IS NULL ");
                     querySQl.Append(" AND WFACTIVITY_INST.ID_STATE= 'open' ");
                     // Only these four assignment types qualify; any other value, including PULL,
                     // is excluded. PULL activities are counted by GetNbOfActionToDo instead, so
                     // the two methods split unassigned open actions by assignment type.
                     querySQl.Append(" AND (WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYINITIATOR' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYACTION_ASSIGNEE' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYCOORD' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_AUTO_HUMAN') ");


                     if (isProcessSupervisorWithLimitedAccessRight)
                     {
                            querySQl.Append(Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND"));
                            querySQl.Append(" AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ");
                            querySQl.Append(" " + conditionOnRelevantData);
                            // The supervisor branch applies the same push-type test, with the
                            // instance set added as an IN condition and the text run direct.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalarDirect(querySQl.ToString()));
                     }
                     else
                     {
                            Hashtable originalParameters = new Hashtable();
                            querySQl.Append(this.DataAccess.BuildFilterCriterias(originalParameters, filterCriterias, "AND"));
                            querySQl.Append(" " + conditionOnRelevantData);

                            //Merge the queries parameters
                            originalParameters = Reports.Helper.MergeHashtables(originalParameters, parametersRelevantData);
                            // The result is the number of joined rows satisfying the push,
                            // unassigned and open conditions plus the filters.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalar(querySQl.ToString(), originalParameters, 0));
                     }

                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     return returnSqlResult;
              }

              /// <summary>
              /// Method to retrieve the number of action to do that are running for the supplied filter criteria
              /// </summary>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              public int GetNbOfActionToDo(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {

                     // Counts open, unassigned actions whose activity definition uses PULL
                     // assignment, counting each activity instance once.
                     StringBuilder querySQl = new StringBuilder();

                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }
                     int returnSqlResult;
                     try
                     {

                     // The outer COUNT runs over a derived table grouped by process instance and
                     // activity instance. Each qualifying activity instance contributes exactly
                     // one row, even if the joins produce several rows for it.
                     querySQl.Append("SELECT COUNT(ID_PROCESS_INST) AS RES FROM ( ");
                     querySQl.Append(" SELECT WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST ");
                     querySQl.Append(" FROM WFPROCESS_INST, WFACTIVITY_INST, WFACTIVITY, WFPROCESS ");
                     querySQl.Append(" WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ");
                     querySQl.Append("  AND WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST ");
                     querySQl.Append("  AND WFACTIVITY_INST.ID_PROCESS_INST = WFACTIVITY_inst.ID_pROCESS_INST ");
                     querySQl.Append("  AND WFACTIVITY.ID_ACTIVITY= WFACTIVITY_INST.ID_ACTIVITY ");
                     querySQl.Append("  AND WFACTIVITY.ID_PROCESS= WFACTIVITY_INST.ID_PROCESS ");
                     querySQl.Append("  AND WFACTIVITY_INST.ID_STATE='open' ");
                     // Only PULL activities are counted here, the counterpart of the four PUSH
                     // types tested in GetNbOfActionToAssign.
                     querySQl.Append("  AND WFACTIVITY.ID_ASSIGN_TYPE='PULL' ");
                     querySQl.Append("  AND WFACTIVITY_INST.ID_USER_ASSIGNEE IS NULL ");


                     if (isProcessSupervisorWithLimitedAccessRight)
                     {
                            querySQl.Append(Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND"));
                            querySQl.Append(" AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ");
                            querySQl.Append(" " + conditionOnRelevantData);
                            // The filter, supervisor and relevant-data conditions come before this
                            // GROUP BY, so they filter the inner rows before they are collapsed to
                            // one per activity instance.
                            querySQl.Append(" GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST ) T1 ");
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalarDirect(querySQl.ToString()));
                     }
                     else
                     {
                            Hashtable originalParameters = new Hashtable();
                            querySQl.Append(this.DataAccess.BuildFilterCriterias(originalParameters, filterCriterias, "AND"));
                            querySQl.Append(" " + conditionOnRelevantData);
                            querySQl.Append(" GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST )t1 ");

                            //Merge the queries parameters
                            originalParameters = Reports.Helper.MergeHashtables(originalParameters, parametersRelevantData);
                            // The outer query returns one row with the number of distinct activity
                            // instances, which is converted to int.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalar(querySQl.ToString(), originalParameters, 0));
                     }

                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     return returnSqlResult;
              }


              /// <summary>
              /// Method to retrieve the running, overdue and in progress requests by requester
              /// </summary>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              /// <returns>The result of the request</returns>
              public DataSet GetResultByRequester(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {
                     // Builds four result sets. Three are count tables (open requests per
                     // requester, requests past their own limit per requester, and requests having
                     // an overdue activity per requester) collected in returnDataSet. The fourth
                     // is the requester label table, left in tempDataSet.
                     string querySQl = string.Empty;
                     DataSet returnDataSet, tempDataSet;

                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }

                     try
                     {

                     if (isProcessSupervisorWithLimitedAccessRight)
                     {
                            // Computed once and reused in each of the four supervisor queries, so
                            // every table is limited by the same criteria and the same instance
                            // set.
                            string filterCriteriasQuery = Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND");
                            string filterProcessInstanceQuery = " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";

                            // Each query aliases its key as ID, wrapped by EncloseReservedKeyword
                            // for the current provider, so every table shares a common key column
                            // name. The join to USERS is an inner join, so only requesters with a
                            // USERS row appear in this table.
                            querySQl = "SELECT WFPROCESS_INST.ID_USER_REQUESTER as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                       "FROM WFPROCESS_INST, WFPROCESS, USERS " +
                                       "WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
                                       " AND WFPROCESS_INST.ID_USER_REQUESTER = USERS.ID_USER " +
                                       " AND WFPROCESS_INST.ID_STATE='open' " +
                                       filterCriteriasQuery +
                                       filterProcessInstanceQuery + conditionOnRelevantData +
                                       " GROUP BY WFPROCESS_INST.ID_USER_REQUESTER, LASTNAME, FIRSTNAME " +
                                       " ORDER BY WFPROCESS_INST.ID_USER_REQUESTER ";

                            // The DataSet returned by the first query becomes returnDataSet. The
                            // later count tables are added to it beside RunningRequestRequester.
                            returnDataSet = this.DataAccess.ExecuteQueryDirect(querySQl, "RunningRequestRequester");

                            // Here, overdue means that the instance's own DATE_LIMIT is at or
                            // before now. USERS is not joined in this query, so the counts are
                            // grouped purely by requester id.
                            querySQl =
                                   " SELECT WFPROCESS_INST.ID_USER_REQUESTER as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ",  COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                   " FROM WFPROCESS_INST, WFPROCESS " +
                                   " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " + filterCriteriasQuery + filterProcessInstanceQuery +
                                   conditionOnRelevantData +
                                   " AND WFPROCESS_INST.ID_STATE='open' " +
                                   " AND WFPROCESS_INST.DATE_LIMIT <= " + this.DataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) + " " +
                                   " GROUP BY WFpROCESS_INST.ID_USER_REQUESTER " +
                                   " ORDER BY WFpROCESS_INST.ID_USER_REQUESTER ";

                            tempDataSet = this.DataAccess.ExecuteQueryDirect(querySQl, "InprogressWithOverdue");
                            // A DataTable can belong to only one DataSet, so the table is copied
                            // out of the temporary set before being added to returnDataSet. Adding
                            // the original table would fail.
                            returnDataSet.Tables.Add(tempDataSet.Tables["InprogressWithOverdue"].Copy());

                            // Counts, per requester, the open instances having at least one
                            // activity past its DATE_LIMIT. The inner GROUP BY collapses each
                            // instance to one row, and the outer GROUP BY counts those rows per
                            // requester. For example, a requester with one instance holding two
                            // overdue activities and another holding one gets 2.
                            querySQl =
                                   " SELECT ID_USER_REQUESTER as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT " +
                                   " FROM (  " +
                                   " SELECT WFPROCESS_INST.ID_PROCESS_INST, WFPROCESS_INST.ID_USER_REQUESTER, LASTNAME, FIRSTNAME " +
                                   "  FROM WFPROCESS_INST, WFACTIVITY_INST, WFPROCESS, USERS " +
                                   "  WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                   "   AND WFPROCESS_INST.ID_USER_REQUESTER = USERS.ID_USER " +
                                   "   AND WFPROCESS_INST.ID_STATE='open' " +
                                   "   AND WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST " +
                                   "   AND WFACTIVITY_INST.DATE_LIMIT <= " + this.DataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) + " " + filterCriteriasQuery +
                                   filterProcessInstanceQuery + conditionOnRelevantData +
                                   " GROUP BY WFPROCESS_INST.ID_PROCESS_INST, WFPROCESS_INST.ID_USER_REQUESTER, LASTNAME, FIRSTNAME " +
                                   " ) T1 " +
                                   " GROUP BY ID_USER_REQUESTER " +
                                   " ORDER BY ID_USER_REQUESTER ";

                            tempDataSet = this.DataAccess.ExecuteQueryDirect(querySQl, "InProgressRequester");
                            returnDataSet.Tables.Add(tempDataSet.Tables["InProgressRequester"].Copy());

                            // Label query: one row per requester of an open instance, with the
                            // last name exposed as NAME, the first name, and the constant 'H' in
                            // column r3.
                            querySQl =
                                   " SELECT ID_USER as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + " , LASTNAME as NAME, FIRSTNAME, 'H' as r3 " +
                                   " FROM WFPROCESS_INST, USERS, WFPROCESS " +
                                   " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS "
                                   + filterCriteriasQuery + filterProcessInstanceQuery +
                                   " AND WFPROCESS_INST.ID_USER_REQUESTER = USERS.ID_USER " +
                                   " AND WFPROCESS_INST.ID_STATE='open' " +
                                   " GROUP BY ID_USER, LASTNAME, FIRSTNAME " +
                                   " ORDER BY ID_USER ";

                            // tempDataSet now holds only the USERS table, which BuildFinalDataSet
                            // receives as its first argument. The earlier temporary sets were only
                            // used to copy tables from.
                            tempDataSet = this.DataAccess.ExecuteQueryDirect(querySQl, "USERS");
                     }
                     else
                     {
                            // One Hashtable serves all four queries. It is cleared between them so
                            // that each query receives only the keys from its own filter build and
                            // @DATE_LIMIT, plus the merged relevant-data entries.
                            Hashtable parameters = new Hashtable();

                            querySQl = " SELECT WFPROCESS_INST.ID_USER_REQUESTER as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                        " FROM WFPROCESS_INST, WFPROCESS , USERS " +
                                        " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_USER_REQUESTER = USERS.ID_USER " +
                                        " AND WFPROCESS_INST.ID_STATE='open' ";
                            querySQl += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySQl += conditionOnRelevantData +
                                        " GROUP BY WFPROCESS_INST.ID_USER_REQUESTER, LASTNAME,FIRSTNAME " +
                                        " ORDER BY WFPROCESS_INST.ID_USER_REQUESTER ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                            // ExecuteQuery creates the DataSet, holding RunningRequestRequester,
                            // that the next two queries fill into.
                            returnDataSet = this.DataAccess.ExecuteQuery(querySQl, parameters, "RunningRequestRequester");

                            querySQl = " SELECT WFPROCESS_INST.ID_USER_REQUESTER as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ",  COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                        " FROM WFPROCESS_INST, WFPROCESS " +
                                        " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ";
                            // Clear drops the first query's filter and relevant-data entries, so
                            // BuildFilterCriterias starts again from a table holding only
                            // @DATE_LIMIT.
                            parameters.Clear();
                            parameters.Add("@DATE_LIMIT", DateTime.UtcNow);
                            querySQl += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySQl += conditionOnRelevantData + " AND WFPROCESS_INST.ID_STATE='open' " +
                                        " AND WFPROCESS_INST.DATE_LIMIT <= @DATE_LIMIT" +
                                        " GROUP BY WFpROCESS_INST.ID_USER_REQUESTER " +
                                        " ORDER BY WFpROCESS_INST.ID_USER_REQUESTER ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                            // FillTableFromQuery adds its result as InprogressWithOverdue directly
                            // to returnDataSet, so this branch needs no copy step.
                            this.DataAccess.FillTableFromQuery(querySQl, parameters, returnDataSet, "InprogressWithOverdue");

                            querySQl =
                                   " SELECT ID_USER_REQUESTER as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT " +
                                   " FROM (  " +
                                   " SELECT WFPROCESS_INST.ID_PROCESS_INST,WFPROCESS_INST.ID_USER_REQUESTER,LASTNAME,FIRSTNAME " +
                                   " FROM WFPROCESS_INST, WFACTIVITY_INST, WFPROCESS, USERS " +
                                   " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                   " AND WFPROCESS_INST.ID_USER_REQUESTER = USERS.ID_USER " +
                                   " AND WFPROCESS_INST.ID_STATE='open' " +
                                   " AND WFACTIVITY_INST.ID_PROCESS_INST= WFPROCESS_INST.ID_PROCESS_INST " +
                                   " AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_LIMIT ";
                            // Hashtable.Add throws on a duplicate key, and @DATE_LIMIT is still in
                            // the table from the previous query, so it must be cleared before the
                            // Add. DateTime.UtcNow is read again here, so this cut-off can be
                            // slightly later than the previous query's.
                            parameters.Clear();
                            parameters.Add("@DATE_LIMIT", DateTime.UtcNow);
                            querySQl += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySQl += conditionOnRelevantData +
                                        " GROUP BY WFPROCESS_INST.ID_PROCESS_INST,WFPROCESS_INST.ID_USER_REQUESTER,LASTNAME,FIRSTNAME " +
                                        " ) t1 GROUP BY ID_USER_REQUESTER ORDER BY ID_USER_REQUESTER ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                            // The third count table is added to returnDataSet under
                            // InProgressRequester, matching the name used in the supervisor
                            // branch.
                            this.DataAccess.FillTableFromQuery(querySQl, parameters, returnDataSet, "InProgressRequester");

                            querySQl =
                                   " SELECT ID_USER as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + " , LASTNAME as NAME, FIRSTNAME,'H' as r3 " +
                                   " FROM WFPROCESS_INST, USERS, WFPROCESS " +
                                   " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ";
                            // Cleared with no @DATE_LIMIT added, because the label query has no
                            // time test.
                            parameters.Clear();
                            querySQl += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySQl +=
                                   " AND WFPROCESS_INST.ID_USER_REQUESTER = USERS.ID_USER " + " AND WFPROCESS_INST.ID_STATE='open' "
                                   +
                                   " GROUP BY ID_USER, LASTNAME, FIRSTNAME " +
                                   " ORDER BY ID_USER ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                            // As in the supervisor branch, tempDataSet ends up holding just the
                            // USERS label table, while returnDataSet holds the three count tables.
                            tempDataSet = this.DataAccess.ExecuteQuery(querySQl, parameters, "USERS");
                     }
                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     // Runs after the finally block, outside the transaction. This method passes
                     // false for both flags, while the two by-process methods pass true as the
                     // third argument.
                     DataSet finalDataSet = BuildFinalDataSet(tempDataSet, returnDataSet, false, false);

                     // Both source sets are released once BuildFinalDataSet has produced its
                     // result. Only finalDataSet leaves the method.
                     tempDataSet.Dispose();
                     returnDataSet.Dispose();

                     return finalDataSet;
              }

              /// <summary>
              /// Data access method to retrieve the results by process id
              /// </summary>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              public DataSet GetResultForRequestByProcess(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData,
                                                          bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {
                     string querySql = string.Empty;
                     DataSet returnDataSet, tempDataSet;

                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }
                     try
                     {

                     if (isProcessSupervisorWithLimitedAccessRight)
                     {

                            string filterCriteriasQuery = Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND");
                            string filterProcessInstanceQuery = " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";

                            // Same four-table pattern as GetResultByRequester, but keyed by
                            // process definition. ID is WFPROCESS.ID_PROCESS, and NAME is selected
                            // and carried in every GROUP BY so it can be returned alongside the
                            // count.
                            querySql = " SELECT WFPROCESS.NAME, WFPROCESS.ID_PROCESS  as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                        " FROM WFPROCESS_INST, WFPROCESS " +
                                        " WHERE  WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_STATE='open' "
                                       + filterCriteriasQuery + filterProcessInstanceQuery +
                                        conditionOnRelevantData +
                                        " GROUP BY WFPROCESS.ID_PROCESS, WFPROCESS.NAME " +
                                        " ORDER BY WFPROCESS.ID_PROCESS, WFPROCESS.NAME ";

                            returnDataSet = this.DataAccess.ExecuteQueryDirect(querySql, "RunningRequestProcess");

                            // Overdue requests per process: open instances whose own DATE_LIMIT is
                            // at or before the current UTC time, grouped by definition id and
                            // name.
                            querySql = " SELECT WFPROCESS.NAME, WFPROCESS.ID_PROCESS  as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                        " FROM WFPROCESS_INST, WFPROCESS " +
                                        " WHERE  WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " + filterCriteriasQuery + filterProcessInstanceQuery + conditionOnRelevantData +
                                        " AND WFPROCESS_INST.ID_STATE='open' " +
                                        " AND WFPROCESS_INST.DATE_LIMIT <= " + this.DataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) + " " +
                                        " GROUP BY WFPROCESS.ID_PROCESS,WFPROCESS.NAME " +
                                        " ORDER BY WFPROCESS.ID_PROCESS,WFPROCESS.NAME ";

                            tempDataSet = this.DataAccess.ExecuteQueryDirect(querySql, "InprogressOverdue");
                            // Copied into returnDataSet under InprogressOverdue, because the
                            // original table still belongs to the temporary set.
                            returnDataSet.Tables.Add(tempDataSet.Tables["InprogressOverdue"].Copy());

                            // Counts, per process, the instances having at least one overdue
                            // activity. The inner query yields one row per instance, and the outer
                            // query counts those rows per T1.ID_PROCESS and NAME. For example, a
                            // process with two instances, one holding three overdue activities,
                            // gets 2.
                            querySql = " SELECT NAME,T1.ID_PROCESS as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT " +
                                        " FROM (  " +
                                        " SELECT WFPROCESS.NAME, WFPROCESS.ID_PROCESS, WFPROCESS_INST.ID_PROCESS_INST " +
                                        " FROM WFPROCESS_INST, WFACTIVITY_INST, WFPROCESS " +
                                        " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_STATE='open' " +
                                        " AND WFACTIVITY_INST.ID_PROCESS_INST= WFPROCESS_INST.ID_PROCESS_INST " +
                                        " AND WFACTIVITY_INST.DATE_LIMIT <= " + this.DataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) + " "
                                       + filterCriteriasQuery + filterProcessInstanceQuery +
                                        conditionOnRelevantData + " GROUP BY WFPROCESS.NAME,WFPROCESS.ID_PROCESS, WFPROCESS_INST.ID_PROCESS_INST " +
                                        " ) T1 " +
                                        " GROUP BY T1.ID_PROCESS, NAME " +
                                        " ORDER BY T1.ID_PROCESS, NAME ";

                            tempDataSet = this.DataAccess.ExecuteQueryDirect(querySql, "InProgressProcess");
                            returnDataSet.Tables.Add(tempDataSet.Tables["InProgressProcess"].Copy());

                            // Label table PROCESS2: one row per process with open instances
                            // matching the filters. It selects NAME twice and adds an empty r3
                            // column.
                            querySql = " SELECT WFPROCESS.NAME,WFPROCESS.ID_PROCESS AS " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFPROCESS.NAME as NAME , '' as r3 " +
                                        " FROM WFPROCESS_INST, WFPROCESS " +
                                        " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_STATE='open' " + filterCriteriasQuery + filterProcessInstanceQuery + conditionOnRelevantData +
                                        " GROUP BY WFPROCESS.ID_PROCESS, WFPROCESS.NAME " +
                                        " ORDER BY WFPROCESS.ID_PROCESS, WFPROCESS.NAME ";

                            // tempDataSet is reassigned to the label set, which is the one passed
                            // first to BuildFinalDataSet.
                            tempDataSet = this.DataAccess.ExecuteQueryDirect(querySql, "PROCESS2");
                     }
                     else
                     {
                            Hashtable parameters = new Hashtable();

                            querySql = " SELECT WFPROCESS.NAME, WFPROCESS.ID_PROCESS  as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                        " FROM WFPROCESS_INST, WFPROCESS " +
                                        " WHERE  WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_STATE='open' ";
                            querySql += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySql += conditionOnRelevantData + " GROUP BY WFPROCESS.ID_PROCESS,WFPROCESS.NAME " +
                                        " ORDER BY WFPROCESS.ID_PROCESS,WFPROCESS.NAME ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                            returnDataSet = this.DataAccess.ExecuteQuery(querySql, parameters, "RunningRequestProcess");

                            querySql = " SELECT WFPROCESS.NAME,WFPROCESS.ID_PROCESS  as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                        " FROM WFPROCESS_INST, WFPROCESS " +
                                        " WHERE  WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ";
                            parameters.Clear();
                            // The time is added after Clear and before the filter build, the same
                            // order used in the other parameterised @DATE_LIMIT queries.
                            parameters.Add("@DATE_LIMIT", DateTime.UtcNow);

                            querySql += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySql += conditionOnRelevantData +
                                        " AND WFPROCESS_INST.ID_STATE='open' " +
                                        " AND WFPROCESS_INST.DATE_LIMIT <= @DATE_LIMIT " +
                                        " GROUP BY WFPROCESS.ID_PROCESS,WFPROCESS.NAME " +
                                        " ORDER BY WFPROCESS.ID_PROCESS,WFPROCESS.NAME ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                            // Adds InprogressOverdue to the set created by the first ExecuteQuery,
                            // beside RunningRequestProcess.
                            this.DataAccess.FillTableFromQuery(querySql, parameters, returnDataSet, "InprogressOverdue");

                            querySql = " SELECT NAME,T1.ID_PROCESS as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT " +
                                        " FROM ( SELECT WFPROCESS.NAME, WFPROCESS.ID_PROCESS, WFPROCESS_INST.ID_PROCESS_INST " +
                                        " FROM WFPROCESS_INST, WFACTIVITY_INST, WFPROCESS " +
                                        " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_STATE='open' " +
                                        " AND WFACTIVITY_INST.ID_PROCESS_INST= WFPROCESS_INST.ID_PROCESS_INST " +
                                        " AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_LIMIT ";
                            parameters.Clear();
                            // Added again after Clear, because Hashtable.Add would throw on a
                            // duplicate @DATE_LIMIT key.
                            parameters.Add("@DATE_LIMIT", DateTime.UtcNow);

                            querySql += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySql += conditionOnRelevantData + " GROUP BY WFPROCESS.NAME,WFPROCESS.ID_PROCESS, WFPROCESS_INST.ID_PROCESS_INST " +
                                        " )t1 GROUP BY T1.ID_PROCESS,NAME ORDER BY T1.ID_PROCESS,NAME ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                            // The in-progress table joins returnDataSet under InProgressProcess,
                            // the same name as in the supervisor branch.
                            this.DataAccess.FillTableFromQuery(querySql, parameters, returnDataSet, "InProgressProcess");

                            querySql = " SELECT WFPROCESS.NAME,WFPROCESS.ID_PROCESS AS " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFPROCESS.NAME as NAME ,'' as r3 " +
                                        " FROM WFPROCESS_INST, WFPROCESS " +
                                        " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_STATE='open'";
                            parameters.Clear();

                            querySql += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySql += conditionOnRelevantData + " GROUP BY WFPROCESS.ID_PROCESS, WFPROCESS.NAME " +
                                        " ORDER BY WFPROCESS.ID_PROCESS, WFPROCESS.NAME";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                            // The label query returns its own DataSet, kept in tempDataSet for
                            // BuildFinalDataSet.
                            tempDataSet = this.DataAccess.ExecuteQuery(querySql, parameters, "PROCESS2");
                     }

                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     // Passes true as the third flag, unlike GetResultByRequester. The label table
                     // comes first and the count tables second.
                     DataSet finalDataSet = BuildFinalDataSet(tempDataSet, returnDataSet, true, false);

                     tempDataSet.Dispose();
                     returnDataSet.Dispose();

                     return finalDataSet;
              }


              /// <summary>
              /// Method to retrieve the nb of action with an overdue limite reached.
              /// </summary>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              public int GetNbOfOverdueAction(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {
                     // Counts overdue actions: open activity instances at or past their
                     // DATE_LIMIT, counted per activity row rather than per request.
                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }
                     int returnSqlResult;
                     try
                     {

                     string querySQl;

                     if (isProcessSupervisorWithLimitedAccessRight)
                     {
                            // No grouping is done, so one process instance with two overdue
                            // activities adds 2. GetNbOfRequestInProgress, by contrast, counts
                            // such an instance once.
                            querySQl =
                                   "SELECT COUNT(WFPROCESS.ID_PROCESS) AS RES " +
                                   "FROM WFPROCESS_INST, WFACTIVITY_INST, WFPROCESS " +
                                   "WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS  " +
                                   "AND WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST  " +
                                   "AND WFACTIVITY_INST.ID_STATE='open'  " +
                                   "AND WFACTIVITY_INST.DATE_LIMIT <= " + this.DataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) + " ";

                            querySQl += Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND");
                            // The supervisor instance set and conditionOnRelevantData are appended
                            // after the filter text, all as SQL text run direct.
                            querySQl = querySQl + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") " + conditionOnRelevantData;
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalarDirect(querySQl));
                     }
                     else
                     {
                            // The same query shape as the supervisor branch, with the cut-off
                            // bound as @DATE_LIMIT.
                            Hashtable originalParameters = new Hashtable();
                            querySQl = " SELECT COUNT(WFPROCESS.ID_PROCESS) AS RES " +
                                        " FROM WFPROCESS_INST, WFACTIVITY_INST, WFPROCESS " +
                                        " WHERE  WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                        "AND WFACTIVITY_INST.ID_PROCESS_INST = WFPROCESS_INST.ID_PROCESS_INST " +
                                        "AND WFACTIVITY_INST.ID_STATE='open' " +
                                        "AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_LIMIT ";
                            originalParameters.Add("@DATE_LIMIT", DateTime.UtcNow);

                            // In this branch conditionOnRelevantData comes before the filter
                            // criteria text. Each must therefore be a complete condition that
                            // starts with its own connector.
                            querySQl = querySQl + conditionOnRelevantData;
                            querySQl = querySQl + this.DataAccess.BuildFilterCriterias(originalParameters, filterCriterias, "AND");

                            //Merge the queries parameters
                            originalParameters = Reports.Helper.MergeHashtables(originalParameters, parametersRelevantData);
                            // The merged table supplies @DATE_LIMIT, the filter values and the
                            // relevant-data parameters for the scalar count.
                            returnSqlResult = DataAccess.GetInt32FieldValue(this.DataAccess.ExecuteScalar(querySQl, originalParameters, 0));
                     }

                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     return returnSqlResult;
              }

              /// <summary>
              /// Method to retrieve the number of action by participant
              /// </summary>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              public DataSet GetResultByParticipant(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {
                     string querySql = string.Empty;
                     DataSet returnDataSet;

                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }

                     // The result table is created before the try with a fixed schema. RESULT1
                     // holds a user's open actions and RESULT2 their overdue actions, filled by
                     // the in-memory merge after the queries run.
                     DataSet finalDataSet = new DataSet();
                     finalDataSet.Tables.Add("Result");
                     finalDataSet.Tables["Result"].Columns.Add("ID", typeof(int));
                     finalDataSet.Tables["Result"].Columns.Add("NAME", typeof(string));
                     finalDataSet.Tables["Result"].Columns.Add("LASTNAME", typeof(string));
                     finalDataSet.Tables["Result"].Columns.Add("FIRSTNAME", typeof(string));
                     finalDataSet.Tables["Result"].Columns.Add("RESULT1", typeof(int));
                     finalDataSet.Tables["Result"].Columns.Add("RESULT2", typeof(int));

                     try
                     {
                     if (isProcessSupervisorWithLimitedAccessRight)
                     {
                            string filterCriteriasQuery = Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND");
                            string filterProcessInstanceQuery = " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";

                            // Counts open, assigned activity instances per user under the key
                            // alias r1. NAME is built in SQL as LASTNAME, a space and FIRSTNAME
                            // joined with +.
                            querySql = "SELECT USERS.ID_USER as r1, FIRSTNAME, LASTNAME, (LASTNAME + ' ' + FIRSTNAME) AS NAME, COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT ";
                            querySql = querySql + "FROM WFPROCESS_INST , WFACTIVITY_INST, USERS, WFPROCESS " + "WHERE  WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " + "AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " + "AND WFACTIVITY_INST.ID_USER_ASSIGNEE= USERS.ID_USER " +
                                       "AND WFACTIVITY_INST.ID_STATE='open' " +
                                       "AND WFACTIVITY_INST.ID_USER_ASSIGNEE IS NOT NULL " + filterCriteriasQuery + filterProcessInstanceQuery + conditionOnRelevantData +
                                       " GROUP BY USERS.ID_USER, LASTNAME, FIRSTNAME " + "ORDER BY USERS.ID_USER ";
                            returnDataSet = this.DataAccess.ExecuteQueryDirect(querySql, "RunningActionPrtcpnt");

                            // Counts overdue assigned actions per user. Although there is no IS
                            // NOT NULL test, the equality join on ID_USER_ASSIGNEE already leaves
                            // out null assignees, because a null never compares equal.
                            querySql = "SELECT USERS.ID_USER as r1, LASTNAME, FIRSTNAME, LASTNAME+' '+FIRSTNAME AS NAME, COUNT(WFPROCESS.ID_PROCESS) as RESULTAT ";
                            querySql = querySql + "FROM WFPROCESS_INST , WFACTIVITY_INST, USERS, WFPROCESS " + "WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " + "AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " + "AND WFACTIVITY_INST.ID_USER_ASSIGNEE= USERS.ID_USER " +
                                       "AND WFACTIVITY_INST.ID_STATE='open' " + "AND WFACTIVITY_INST.DATE_LIMIT <= " + this.DataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) + " " + filterCriteriasQuery + filterProcessInstanceQuery + conditionOnRelevantData +
                                       " GROUP BY USERS.ID_USER, LASTNAME, FIRSTNAME " + "ORDER BY USERS.ID_USER ";
                            // The overdue table is copied into returnDataSet so that both
                            // participant tables can be found there by name during the merge.
                            DataSet tempDataSet = this.DataAccess.ExecuteQueryDirect(querySql, "OverdueActionPrtcpnt");
                            returnDataSet.Tables.Add(tempDataSet.Tables["OverdueActionPrtcpnt"].Copy());
                     }
                     else
                     {
                            // In this branch the two queries share one parameter table, cleared
                            // between them.
                            Hashtable parameters = new Hashtable();

                            querySql = "SELECT USERS.ID_USER as r1, FIRSTNAME, LASTNAME, (LASTNAME + ' ' + FIRSTNAME) AS NAME, COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT ";
                            querySql += " FROM WFPROCESS_INST , WFACTIVITY_INST, USERS, WFPROCESS " +
                                        " WHERE  WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
                                        " AND WFACTIVITY_INST.ID_USER_ASSIGNEE= USERS.ID_USER " +
                                        " AND WFACTIVITY_INST.ID_STATE='open' " +
                                        " AND WFACTIVITY_INST.ID_USER_ASSIGNEE IS NOT NULL ";
                            querySql += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");

                            querySql = querySql + conditionOnRelevantData + " GROUP BY USERS.ID_USER,LASTNAME,FIRSTNAME " + "ORDER BY USERS.ID_USER ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                            returnDataSet = this.DataAccess.ExecuteQuery(querySql, parameters, "RunningActionPrtcpnt");

                            querySql = "SELECT USERS.ID_USER as r1, LASTNAME, FIRSTNAME, LASTNAME+' '+FIRSTNAME AS NAME, COUNT(WFPROCESS.ID_PROCESS) as RESULTAT ";
                            querySql += " FROM WFPROCESS_INST , WFACTIVITY_INST, USERS, WFPROCESS " +
                                        " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
                                        " AND WFACTIVITY_INST.ID_USER_ASSIGNEE= USERS.ID_USER " +
                                        " AND WFACTIVITY_INST.ID_STATE='open' " +
                                        " AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_LIMIT ";
                            // Clear drops the first query's entries, so this query's table holds
                            // only @DATE_LIMIT, its own filter values and the merged relevant-data
                            // entries.
                            parameters.Clear();
                            parameters.Add("@DATE_LIMIT", DateTime.UtcNow);

                            querySql += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySql += conditionOnRelevantData + " GROUP BY USERS.ID_USER, LASTNAME,FIRSTNAME " +
                                        " ORDER BY USERS.ID_USER ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);

                            // Adds OverdueActionPrtcpnt to returnDataSet, the set that already
                            // holds RunningActionPrtcpnt, so the merge below finds both tables by
                            // name.
                            this.DataAccess.FillTableFromQuery(querySql, parameters, returnDataSet, "OverdueActionPrtcpnt");
                     }
                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     // The merge runs after the commit, on in-memory tables only. The outer loop
                     // walks the running-action rows through a default view with no sort set, so
                     // it follows the order returned by ORDER BY USERS.ID_USER.
                     IEnumerator enumReturnDataSet = returnDataSet.Tables["RunningActionPrtcpnt"].DefaultView.GetEnumerator();

                     while (enumReturnDataSet.MoveNext())
                     {
                            DataRowView currentRow = (DataRowView)enumReturnDataSet.Current;

                            DataRow tempDataRow = finalDataSet.Tables["Result"].NewRow();
                            // Each read gives GetInt32FieldValue or GetStringFieldValue a fallback
                            // argument, 0 or an empty string. The ID column is filled from the r1
                            // alias.
                            tempDataRow["ID"] = DataAccess.GetInt32FieldValue(currentRow, "r1", 0);
                            tempDataRow["NAME"] = DataAccess.GetStringFieldValue(currentRow, "NAME", "");
                            tempDataRow["LASTNAME"] = DataAccess.GetStringFieldValue(currentRow, "LASTNAME", "");
                            tempDataRow["FIRSTNAME"] = DataAccess.GetStringFieldValue(currentRow, "FIRSTNAME", "");
                            tempDataRow["RESULT1"] = DataAccess.GetInt32FieldValue(currentRow, "RESULTAT", 0);

                            // For each running row the whole overdue table is scanned, so the work
                            // grows with the product of the two row counts. A user found only in
                            // the overdue table gets no output row, because output rows are
                            // created only from running rows.
                            IEnumerator enumReturnDataSet2 = returnDataSet.Tables["OverdueActionPrtcpnt"].DefaultView.GetEnumerator();

                            while (enumReturnDataSet2.MoveNext())
                            {
                                   DataRowView overdueRow = (DataRowView)enumReturnDataSet2.Current;

                                   // Rows are matched on r1, the user id. When no overdue row
                                   // matches, RESULT2 stays DBNull, its default in a new row. For
                                   // example, running rows (7, 5) and (9, 2) with the overdue row
                                   // (7, 3) give 5 and 3 for user 7, and 2 and DBNull for user 9.
                                   if (DataAccess.GetInt32FieldValue(currentRow, "r1", 0) == DataAccess.GetInt32FieldValue(overdueRow, "r1", 0))
                                   {
                                          // When several overdue rows share the id, each
                                          // assignment overwrites the one before, so the last
                                          // matching row wins.
                                          tempDataRow["RESULT2"] = DataAccess.GetInt32FieldValue(overdueRow, "RESULTAT", 0);
                                   }
                            }

                            // The row is added only after the inner scan, so RESULT2 is final when
                            // it enters the table.
                            finalDataSet.Tables["Result"].Rows.Add(tempDataRow);
                     }

                     // BuildFinalDataSet is not used here. The Result table assembled above is the
                     // entire output.
                     return finalDataSet;
              }

              /// <summary>
              /// Data access method to retrieve the results by process id
              /// </summary>
              /// <param name="filterCriterias">SQl filter criteria</param>
              /// <param name="conditionOnRelevantData"> Will limit the report regarding to logged user rights</param>
              /// <param name="parametersRelevantData">Parameters linked to the  conditionOnRelevantData parameter</param>
              /// <param name="isProcessSupervisorWithLimitedAccessRight">
              /// Flag that indicate if user is a process supervisor with limited
              /// right
              /// </param>
              /// <param name="sqlQueryProcessInstancesForSupervisor"> Calculated value to get the process instance visibility of a process supervisor</param>
              public DataSet GetResultForActionByProcess(FilterCriteriaCollection filterCriterias, string conditionOnRelevantData, Hashtable parametersRelevantData,
                                                         bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
              {
                     // Builds three tables keyed by process definition: open actions per process,
                     // overdue actions per process, and a process label table. BuildFinalDataSet
                     // then combines them.
                     string querySql;
                     DataSet returnDataSet, tempDataSet;

                     var initializeReadUncommitedTransaction = ( ! this.DataAccess.IsActiveTransaction );

                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted);
                     }
                     try
                     {

                     if (isProcessSupervisorWithLimitedAccessRight)
                     {

                            string filterCriteriasQuery = Reports.Helper.BuildFilterCriterias(this.DataAccess.ProviderName, filterCriterias, "AND");
                            var filterProcessInstanceQuery = " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";

                            // Counts open activity instances per process definition, so a process
                            // with two instances holding three open activities in all gets 3.
                            querySql = "SELECT WFPROCESS.NAME, WFPROCESS.ID_PROCESS  as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                        "FROM WFPROCESS_INST, WFACTIVITY_INST, WFPROCESS " +
                                        "WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS " +
                                        "AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
                                        "AND WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " + "AND WFACTIVITY_INST.ID_STATE='open' " +
                                        filterCriteriasQuery + filterProcessInstanceQuery
                                       + conditionOnRelevantData +
                                        " GROUP BY WFPROCESS.NAME, WFPROCESS.ID_PROCESS " + "ORDER BY WFPROCESS.ID_PROCESS ";

                            // The first query's DataSet, holding RunningActionProcess, becomes
                            // returnDataSet.
                            returnDataSet = this.DataAccess.ExecuteQueryDirect(querySql, "RunningActionProcess");

                            // Overdue actions per process are open activity instances whose
                            // DATE_LIMIT is at or before the current UTC time.
                            querySql = "SELECT WFPROCESS.NAME, WFPROCESS.ID_PROCESS as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                        "FROM WFPROCESS_INST, WFACTIVITY_INST, WFPROCESS " +
                                        "WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS " +
                                        "AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
                                        "AND WFACTIVITY_INST.ID_STATE='open' " +
                                        "AND WFACTIVITY_INST.DATE_LIMIT <= " + this.DataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) + " "
                                       + filterCriteriasQuery + filterProcessInstanceQuery + conditionOnRelevantData +
                                        " GROUP BY WFPROCESS.NAME, WFPROCESS.ID_PROCESS " +
                                        "ORDER BY WFPROCESS.ID_PROCESS ";

                            tempDataSet = this.DataAccess.ExecuteQueryDirect(querySql, "OverdueActionProcess");
                            // Copied for the same reason as in the other supervisor branches: the
                            // table still belongs to tempDataSet.
                            returnDataSet.Tables.Add(tempDataSet.Tables["OverdueActionProcess"].Copy());

                            // Label table PROCESS2. It repeats the process name as res, adds an
                            // empty r3 column, and groups to one row per process.
                            querySql = "SELECT WFPROCESS.NAME,WFPROCESS.ID_PROCESS as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFPROCESS.NAME as res, '' as r3 " +
                                        "FROM WFPROCESS_INST, WFPROCESS " +
                                        "WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " + filterCriteriasQuery + filterProcessInstanceQuery +
                                        "GROUP BY WFPROCESS.NAME, WFPROCESS.ID_PROCESS " +
                                        "ORDER BY WFPROCESS.ID_PROCESS ";

                            // tempDataSet ends as the label set, which is passed first to
                            // BuildFinalDataSet.
                            tempDataSet = this.DataAccess.ExecuteQueryDirect(querySql, "PROCESS2");
                     }
                     else
                     {
                            querySql = " SELECT WFPROCESS.NAME,WFPROCESS.ID_PROCESS  as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                        " FROM WFPROCESS_INST , WFACTIVITY_INST, WFPROCESS " +
                                        " WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
                                        " AND WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
                                        " AND WFACTIVITY_INST.ID_STATE='open' ";


                            // Created after the first SQL text so that BuildFilterCriterias can
                            // fill it with this query's filter values.
                            Hashtable parameters = new Hashtable();

                            querySql += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySql += conditionOnRelevantData +
                                        " GROUP BY WFPROCESS.NAME,WFPROCESS.ID_PROCESS " +
                                        " ORDER BY WFPROCESS.ID_PROCESS ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                            // ExecuteQuery creates returnDataSet holding RunningActionProcess,
                            // which the next query fills beside.
                            returnDataSet = this.DataAccess.ExecuteQuery(querySql, parameters, "RunningActionProcess");

                            querySql = " SELECT WFPROCESS.NAME,WFPROCESS.ID_PROCESS  as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + " , COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
                                        " FROM WFPROCESS_INST , WFACTIVITY_INST, WFPROCESS " +
                                        " WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS " +
                                        " AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
                                        " AND WFACTIVITY_INST.ID_STATE='open' " +
                                        " AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_LIMIT ";
                            parameters.Clear();
                            // Added after Clear, because the table still holds the first query's
                            // entries and Hashtable.Add throws on a duplicate key.
                            parameters.Add("@DATE_LIMIT", DateTime.UtcNow);

                            querySql += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySql += conditionOnRelevantData + " GROUP BY WFPROCESS.NAME,WFPROCESS.ID_PROCESS " +
                                        " ORDER BY WFPROCESS.ID_PROCESS ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                            // FillTableFromQuery places OverdueActionProcess straight into
                            // returnDataSet, so no copy is needed here.
                            this.DataAccess.FillTableFromQuery(querySql, parameters, returnDataSet, "OverdueActionProcess");

                            querySql = " SELECT WFPROCESS.NAME,WFPROCESS.ID_PROCESS  as " + this.DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ",WFPROCESS.NAME as res ,'' as r3 " +
                                        " FROM WFPROCESS_INST, WFPROCESS " +
                                        " WHERE WFPROCESS.ID_PROCESS = WFPROCESS_INST.ID_PROCESS ";
                            // The label query has no time test, so the table is cleared and no
                            // @DATE_LIMIT is added.
                            parameters.Clear();

                            querySql += this.DataAccess.BuildFilterCriterias(parameters, filterCriterias, "AND");
                            querySql += " GROUP BY WFPROCESS.NAME,WFPROCESS.ID_PROCESS " +
                                        " ORDER BY WFPROCESS.ID_PROCESS ";

                            //Merge the queries parameters
                            parameters = Reports.Helper.MergeHashtables(parameters, parametersRelevantData);
                            tempDataSet = this.DataAccess.ExecuteQuery(querySql, parameters, "PROCESS2");
                        }

                     }
                     finally
                     {
                     if (initializeReadUncommitedTransaction)
                     {
                            this.DataAccess.CommitTransaction();
                     }
                     }

                     // Same call shape as GetResultForRequestByProcess: the label table first, the
                     // count tables second, and true as the third flag.
                     DataSet finalDataSet = BuildFinalDataSet(tempDataSet, returnDataSet, true, false);

                     // The source sets are released after the final set is built, and only
                     // finalDataSet is returned.
                     tempDataSet.Dispose();
                     returnDataSet.Dispose();
                     return finalDataSet;
              }
       }
}
