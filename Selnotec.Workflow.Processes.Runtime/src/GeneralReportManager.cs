/*
 * Computes workflow monitoring figures (counts, averages, per-participant tables, requester lists,
 * top processes) from process, activity and participant tables through one DataAccess that the
 * constructors set. Each report method opens a read-uncommitted transaction only when DataAccess
 * has none active, builds SQL text step by step, runs it and commits in a finally block. For a
 * supervisor with limited access, values are written into the SQL as literals and an IN clause
 * confines instances to a caller-supplied subquery; otherwise values travel as @ parameters in a
 * Hashtable. DateTime.MinValue on either date skips that bound. Per-participant reports gather
 * named tables and merge them through BuildFinalDataSet.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

using Selnotec.My.Data;
using Selnotec.My.Collections;

namespace Selnotec.Workflow.Processes.Runtime
{
	/// <summary>
	/// This is the internal MyBPM component that 
	/// implements Business Process Monitoring and 
	/// Reporting.
	/// </summary>
	public class GeneralReportManager : ReportManager
	{
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="providerName"></param>
		/// <param name="connectionString"></param>
		public GeneralReportManager(string providerName, string connectionString) : this(new DataAccess(providerName, connectionString)) { }

		/// <summary>
		/// Data access used by the report queries
		/// </summary>
		internal sealed override DataAccess DataAccess { get; set; }
			
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parentDataAccess"></param>
		public GeneralReportManager(DataAccess parentDataAccess)
		{
			// Every report method reads IsActiveTransaction from this object. If a caller passes
			// in a DataAccess that already has a transaction open, the reports run inside that
			// transaction and leave beginning and committing to the caller. The string-based
			// constructor reaches this point with a freshly created DataAccess, so its reports
			// open and commit their own transactions.
			DataAccess = parentDataAccess;
		}

		/// <summary>
		/// Surcharge du CTOR pour reporting distribue
		/// </summary>
		/// <param name="providerNames"></param>
		/// <param name="connectionStrings"></param>
		/// <param name="useDistributedDatabaseSource"></param>
		public GeneralReportManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
		{
			// With the flag set and more than one connection string, the entry at index 1 is used;
			// in every other case the entry at index 0 is used. Example: two entries with
			// useDistributedDatabaseSource true give index 1. The same lists with the flag false,
			// or a single entry with the flag true, give index 0. The Count test keeps index 1
			// from being read when only one connection string exists. providerNames is read at the
			// same index but its own Count is not checked.
			if(useDistributedDatabaseSource && connectionStrings.Count>1)
			{
				DataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
			}
			else
			{
				// The first entries of both lists are read here, so each list needs at least one
				// entry for this path.
				DataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
			}
		}
		#endregion

		#region Requester

		/// <summary>
		/// This method returns data for each requester.
		/// </summary>
		/// <param name="filterFolder"></param>
		/// <param name="filterCategory"></param>
		/// <param name="strRequester"></param>
		/// <param name="processInTest"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public DataSet GetRequesters(string filterFolder, string filterCategory,
			string strRequester, string processInTest, DateTime dateFrom,
			DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			// inTransaction is true when no transaction is open, which means this method owns the
			// transaction it is about to start. When the caller already has one open, the queries
			// run inside it, and this method neither begins nor commits. Every report method below
			// opens with the same pattern.
			bool inTransaction = !DataAccess.IsActiveTransaction;
			// ReadUncommitted lets the report read rows that other sessions have written but not
			// yet committed. The figures can therefore include work that is later rolled back, and
			// in exchange the reads do not wait on locks held by writers.
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			DataSet result;
			try
			{

			string query;

			// Selon si c'est un superviseur ayant accès limité ou non
			// Attention ordre des paramètres de la requête 
			// car l'ODBC uniquement ne marche pas par nom de param
			if (isProcessSupervisorWithLimitedAccessRight)
			{
				// The requester text becomes a LIKE pattern. Each '*' turns into the SQL wildcard
				// '%', the whole value is wrapped in '%', and single quotes are doubled so the
				// value stays inside its quoted literal. Example: "O'Br*n" becomes "%O''Br%n%",
				// which matches a last name such as O'Brien. A null strRequester throws at
				// Replace.
				strRequester = "%" + strRequester.Replace("*", "%").Replace("'","''") + "%";
				// A user matches when the pattern fits the last name, the first name, or LASTNAME
				// and FIRSTNAME joined by one space, so "Doe J*" can match across both columns.
				// The IN subquery then keeps only users who requested at least one instance that
				// passes the filters added below. WFPROCESS_CATEGORY enters FROM only when a
				// category is given, and its join condition is appended under the same test. A
				// category that is neither empty nor "--" must be an integer string, because
				// Convert.ToInt32 throws FormatException on anything else.
				query = "SELECT ID_USER, LASTNAME, FIRSTNAME FROM USERS WHERE (LASTNAME LIKE '" + strRequester + "' OR FIRSTNAME LIKE '" + strRequester + "' "
					+ " OR LASTNAME + ' ' + FIRSTNAME LIKE '" + strRequester + "') "
					+ " AND USERS.ID_USER IN ("
					+ "    SELECT WFPROCESS_INST.ID_USER_REQUESTER AS RES"
					+ "    FROM WFPROCESS_INST, WFPROCESS " + ((!String.IsNullOrEmpty(filterCategory) && filterCategory != "--") ? ", WFPROCESS_CATEGORY " : String.Empty)
					+ "   WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS "
					+

						((!String.IsNullOrEmpty(filterCategory) && filterCategory != "--") ? " AND WFPROCESS.ID_PROCESS=WFPROCESS_CATEGORY.ID_PROCESS AND WFPROCESS_CATEGORY.ID_CATEGORY=" + Convert.ToInt32(filterCategory) + " " : String.Empty);

				// "--" means no folder filter. The test does not check for null or empty:
				// Convert.ToInt32 returns 0 for a null string, which writes ID_FOLDER=0, and it
				// throws FormatException for an empty or non-numeric string.
				if (filterFolder != "--")
				{
					query = query + " AND WFPROCESS.ID_FOLDER=" + Convert.ToInt32(filterFolder) + " ";
				}

				// "ALL", in any letter case, turns the TEST filter off. Any other value is
				// compared as text with WFPROCESS_INST.TEST, with its quotes doubled. A null
				// processInTest throws NullReferenceException at Equals.
				if (!processInTest.Equals("ALL", StringComparison.OrdinalIgnoreCase))
				{
					query = query + " AND WFPROCESS_INST.TEST='" + processInTest.Replace("'", "''") + "' ";
				}
				// The caller's SQL is placed unchanged inside IN (...), so it must be a SELECT
				// that returns a single column of process instance ids. This clause is the only
				// thing that limits a restricted supervisor to their own instances. An empty
				// string would leave "IN ()", which the database rejects.
				query = query + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";

				// Both date bounds are inclusive. They are written as literals through
				// DbmsNativeSql.FormatDateTime, so the date syntax follows the provider that
				// DataAccess was created for.
				if (dateFrom != DateTime.MinValue)
				{
					query = query + " AND DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " ";
				}

				if (dateTo != DateTime.MinValue)
				{
					query = query + " AND DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " ";
				}

				// This GROUP BY also supplies the parenthesis that closes the IN subquery. It
				// yields one row per requester id, whatever number of instances each requester
				// opened.
				query += " GROUP BY WFPROCESS_INST.ID_USER_REQUESTER)";

				// ExecuteQueryDirect runs the finished text without a parameter table, because
				// every value is already inside the SQL. The returned table is named "Requesters"
				// and holds ID_USER, LASTNAME and FIRSTNAME.
				result = DataAccess.ExecuteQueryDirect(query, "Requesters");

			}
			else // Superviseur ayant accès global et admin
			{
				Hashtable queryParams = new Hashtable();
				// The wildcard handling matches the restricted path, but quotes are not doubled
				// here because the value travels as the @REQUESTER parameter rather than inside
				// the SQL text. Example: "dup*" becomes "%dup%".
				strRequester = "%" + strRequester.Replace("*", "%") + "%";
				// @REQUESTER appears three times in the text but goes into the Hashtable only
				// once, so all three LIKE tests share one value.
				query = "SELECT ID_USER,LASTNAME,FIRSTNAME FROM USERS WHERE (LASTNAME LIKE @REQUESTER OR FIRSTNAME LIKE @REQUESTER ";
				query += " OR LASTNAME + ' ' + FIRSTNAME LIKE @REQUESTER) ";
				
				queryParams.Add("@REQUESTER", strRequester);

				// The subquery joins instances to their process definitions so that the folder and
				// category filters, which are columns of WFPROCESS and WFPROCESS_CATEGORY, can be
				// applied to each instance.
				query = query + " AND USERS.ID_USER IN ("
					+ "    SELECT WFPROCESS_INST.ID_USER_REQUESTER AS RES"
					+ "    FROM WFPROCESS_INST, WFPROCESS " + ((!String.IsNullOrEmpty(filterCategory) && filterCategory != "--") ? ", WFPROCESS_CATEGORY " : String.Empty)
					+ "   WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS ";

				// This test must stay the same as the one that adds WFPROCESS_CATEGORY to FROM
				// above. Otherwise the join condition would point at a table that is not in FROM,
				// or the extra table would be cross-joined with every row.
				if (!String.IsNullOrEmpty(filterCategory) && filterCategory != "--")
				{
					
					query += " AND WFPROCESS.ID_PROCESS=WFPROCESS_CATEGORY.ID_PROCESS AND WFPROCESS_CATEGORY.ID_CATEGORY=@ID_CATEGORY ";
					// Convert.ToInt32 runs while the query is being built, so a non-numeric
					// category throws FormatException here, before the database is reached.
					queryParams.Add("@ID_CATEGORY", Convert.ToInt32(filterCategory));
				}

				// As on the restricted path, a null folder is bound as 0 and an empty folder
				// throws.
				if (filterFolder != "--")
				{
					query += " AND WFPROCESS.ID_FOLDER=@FILTER_FOLDER ";
					queryParams.Add("@FILTER_FOLDER", Convert.ToInt32(filterFolder));
				}

				// The raw processInTest value is bound as @TEST. A parameter carries quotes as
				// they are, so no doubling is needed.
				if (!processInTest.Equals("ALL", StringComparison.OrdinalIgnoreCase))
				{
					query += " AND WFPROCESS_INST.TEST=@TEST ";
					queryParams.Add("@TEST", processInTest);
				}

				// Each parameter is added only when its clause is appended, so the Hashtable holds
				// exactly the names that the query text uses.
				if (dateFrom != DateTime.MinValue)
				{
					query += " AND DATE_OPEN >= @DATE_FROM";
					queryParams.Add("@DATE_FROM", dateFrom);
				}

				if (dateTo != DateTime.MinValue)
				{
					query += " AND DATE_OPEN <= @DATE_TO";
					queryParams.Add("@DATE_TO", dateTo);
				}

				// This GROUP BY closes the IN subquery, just as on the restricted path.
				query += " GROUP BY WFPROCESS_INST.ID_USER_REQUESTER)";

				// ExecuteQuery binds the Hashtable entries to the @ names. This path adds no
				// supervisor IN clause, so a requester of any matching instance can appear.
				result = DataAccess.ExecuteQuery(query, queryParams, "Requesters");
			}
			}
			finally
			{
			// The commit sits in finally, so a transaction this method began is ended even when
			// building or running the query throws. The transaction is committed rather than
			// rolled back; the statements here are only SELECTs.
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion

		#region Run Activities
		/// <summary>
		/// Counts the distinct requesters of the process instances opened in the period.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public int CountNbOfDifferentRequester(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			int result;
			try
			{
			// The outer COUNT runs over a subquery grouped by requester, so each requester is
			// counted once. Example: instances requested by users 7, 7 and 9 form groups 7 and 9,
			// giving 2. A group whose requester is NULL is not counted, because COUNT(column)
			// skips nulls.
			string query = "SELECT COUNT(ID_USER_REQUESTER) AS RESULTAT FROM (" +
				"  SELECT WFPROCESS_INST.ID_USER_REQUESTER" +
				"  FROM WFPROCESS_INST, WFPROCESS" +
				"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS ";
			
			// On the restricted path, dates are written as provider literals and the filter
			// criteria come back as finished SQL text from Reports.Helper. The supervisor subquery
			// then limits the instances, and no parameter table is used.
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				if(dateFrom != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " ";
				}
				if(dateTo != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " ";
				}
				// The filter text is appended after the date clauses and before the closing GROUP
				// BY, so it lands inside the subquery's WHERE clause and narrows which instances
				// are grouped.
				query += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				query = query + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				// T1 names the derived table, because SQL Server requires an alias on a subquery
				// in FROM. The closing parenthesis before it ends the subquery that the opening
				// SELECT started.
				query += " GROUP BY WFPROCESS_INST.ID_USER_REQUESTER) T1";
				// ExecuteScalarDirect returns the single RESULTAT value, and GetInt32FieldValue
				// turns it into the int result, with 0 passed as its second argument.
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
			}
			else
			{
				Hashtable queryParams = new Hashtable();
				// On the open path, each bound adds its clause and its parameter together, so the
				// text and the Hashtable stay in step.
				if(dateFrom != DateTime.MinValue)
				{
					query += "  AND WFPROCESS_INST.DATE_OPEN >= @DATE_FROM ";
					queryParams.Add("@DATE_FROM", dateFrom);
				}
				if(dateTo != DateTime.MinValue)
				{
					query += "  AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				// DataAccess.BuildFilterCriterias receives the same Hashtable the query will run
				// with, so any entries it places there are bound together with the date
				// parameters.
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP by WFPROCESS_INST.ID_USER_REQUESTER) T1";

				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, queryParams, 0), 0);
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion

		#region Count NbOfRunningRequest
		/// <summary>
		/// Counts the process instances still running at the end date.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public int CountNbOfRunningRequest(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			int result;
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			try
			{
			// An instance counts as running at dateTo when it opened on or before dateTo and
			// either closed on or after dateTo or has no close date. Example with dateTo = 31
			// March: opened 1 March and closed 2 April counts; opened 1 March and closed 30 March
			// does not; opened 1 April does not. dateFrom is accepted but plays no part in this
			// count.
			string query = "SELECT COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
				"  SELECT WFPROCESS_INST.ID_PROCESS_INST" +
				"  FROM WFPROCESS_INST, WFPROCESS" +
				"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS ";
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				// Without dateTo no date clause is written, so the count covers every instance
				// that passes the other filters, whether open or closed.
				if(dateTo != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + 
						"  AND (WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFPROCESS_INST.DATE_CLOSE IS NULL) ";
				}
				query += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				query = query + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				// Grouping by instance id keeps each instance once before COUNT, even if the
				// filter criteria bring in joined rows.
				query += " GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
			}
			else
			{
				Hashtable queryParams = new Hashtable();
				if(dateTo != DateTime.MinValue)
				{
					// @DATE_TO appears twice in the text, but a single Hashtable entry serves both
					// uses.
					query += " AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO " +
						" AND (WFPROCESS_INST.DATE_CLOSE >= @DATE_TO OR WFPROCESS_INST.DATE_CLOSE IS NULL) ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, queryParams, 0), 0);
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion

		#region Count NbOf OverdueRequest in Progress
		/// <summary>
		/// Counts the running process instances whose deadline is passed at the end date.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public int CountNbOfOverdueRequestInProgress(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo,
			bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			int result;
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			try
			{
			// An instance is overdue in progress when it is running at dateTo, by the same open
			// and close test as CountNbOfRunningRequest, and its deadline DATE_LIMIT is on or
			// before dateTo. Example with dateTo = 31 March: a running instance with a deadline of
			// 15 March counts; one with a deadline of 10 April does not.
			string query = "SELECT COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
				"  SELECT WFPROCESS_INST.ID_PROCESS_INST" +
				"  FROM WFPROCESS_INST, WFPROCESS" +
				"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS ";

			if(isProcessSupervisorWithLimitedAccessRight)
			{
				query += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				query = query + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				// Here the filter text and the supervisor clause come before the date clauses. All
				// the pieces are joined with AND, so their order does not change the result.
				if(dateTo != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
						"  AND WFPROCESS_INST.DATE_OPEN  <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
						"  AND (WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFPROCESS_INST.DATE_CLOSE IS NULL) ";
				}
				// DATE_LIMIT IS NOT NULL is added even without dateTo, so instances with no
				// deadline never count. Without dateTo the result is the number of instances that
				// have a deadline, whether running or closed.
				query += " AND WFPROCESS_INST.DATE_LIMIT IS NOT NULL " +
					" GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
			}
			else
			{
				Hashtable queryParams = new Hashtable();
				// The open path follows the restricted path's order, with filters first and dates
				// second, and binds @DATE_TO once for its three uses.
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				if(dateTo != DateTime.MinValue)
				{
					query += "  AND WFPROCESS_INST.DATE_LIMIT <= @DATE_TO " +
						"   AND WFPROCESS_INST.DATE_OPEN  <= @DATE_TO " +
						"   AND (WFPROCESS_INST.DATE_CLOSE  >= @DATE_TO OR WFPROCESS_INST.DATE_CLOSE IS NULL) ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				query += " AND WFPROCESS_INST.DATE_LIMIT IS NOT NULL " +
					" GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, queryParams, 0), 0);
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion

		#region Count NbOf RunningReq WithOverdueActions
		/// <summary>
		/// Counts the running process instances having overdue actions at the end date.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public int CountNbOfRunningRequestWithOverdueActions(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			int result;
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			try
			{
			// Joining WFACTIVITY_INST gives one row per activity instance of each process
			// instance, and only activities that have a deadline are kept. Grouping by process
			// instance then folds those rows together. Example: a running instance with three
			// overdue activities yields three joined rows, one group and a count of 1.
			string query = "SELECT COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
				"  SELECT WFPROCESS_INST.ID_PROCESS_INST" +
				"  FROM WFPROCESS_INST, WFACTIVITY_INST, WFPROCESS" +
				"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
				"   AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
				"   AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL ";
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				if(dateTo != DateTime.MinValue)
				{
					// The activity's deadline, not the process instance's, is compared with
					// dateTo. The running test still uses the process instance's own open and
					// close dates.
					query = query + " AND WFACTIVITY_INST.DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
						"  AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
						"  AND (WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFPROCESS_INST.DATE_CLOSE IS NULL) ";
				}
				query += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				query = query + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				query += " GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
			}
			else
			{
				Hashtable queryParams = new Hashtable();
				// This applies the same three conditions as the restricted path, sharing one
				// @DATE_TO entry.
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_TO " +
						" AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO " +
						" AND (WFPROCESS_INST.DATE_CLOSE >= @DATE_TO OR WFPROCESS_INST.DATE_CLOSE IS NULL) ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, queryParams, 0), 0);
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion 

		#region Count NbOf ClosedRequests

		/// <summary>
		/// Counts the process instances closed in the period.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public int CountNbOfClosedRequests(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			int result;
			try
			{
			// An instance is closed in the period when its DATE_CLOSE lies between dateFrom and
			// dateTo, with both ends inclusive. Example with March as the period: closed on 31
			// March counts; closed on 1 April does not.
			string query = "SELECT COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
				"  SELECT WFPROCESS_INST.ID_PROCESS_INST" +
				"  FROM WFPROCESS_INST, WFPROCESS" +
				"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS ";
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				// With neither bound set, DATE_CLOSE is not tested at all. Since only DATE_OPEN IS
				// NOT NULL is added below, instances that are still open are counted as well.
				if(dateTo != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " ";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " ";
				}
				query += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				query = query + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				// DATE_OPEN IS NOT NULL drops instances that never received an opening date.
				query += " AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
			}
			else
			{
				// The open path uses the same bounds as @ parameters, and each parameter is added
				// only when its clause is.
				Hashtable queryParams = new Hashtable();
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_CLOSE <= @DATE_TO ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += "	AND WFPROCESS_INST.DATE_CLOSE >= @DATE_FROM ";
					queryParams.Add("@DATE_FROM", dateFrom);
				}
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, queryParams, 0), 0);
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion 

		#region Count NbOf ClosedRequests WithOverdue
		/// <summary>
		/// Counts the process instances closed in the period after their deadline.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public int CountNbOfClosedRequestsWithOverdue(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			int result;
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			try
			{
			// A closure is late when DATE_LIMIT <= DATE_CLOSE, so an instance closed exactly at
			// its deadline counts as overdue. Example: with a deadline of 10:00, a close at 10:00
			// counts and a close at 09:59 does not. A comparison with a NULL date is never true,
			// so instances missing either date drop out.
			string query = "SELECT COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
				"  SELECT WFPROCESS_INST.ID_PROCESS_INST" +
				"  FROM WFPROCESS_INST, WFPROCESS" +
				"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS ";
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				query += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				query = query + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				// This comparison uses two columns of the same row, so it needs no parameter or
				// literal. It applies whether or not a period is given.
				query = query + " AND WFPROCESS_INST.DATE_LIMIT <= WFPROCESS_INST.DATE_CLOSE ";
				if(dateTo != DateTime.MinValue)
				{
					// The period is tested on the close date, as in CountNbOfClosedRequests, so
					// both counts cover the same time window.
					query = query + " AND WFPROCESS_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " ";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " ";
				}
				query += " AND WFPROCESS_INST.DATE_LIMIT IS NOT NULL " +
					" GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
			}
			else
			{
				Hashtable queryParams = new Hashtable();
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				// This is the open path's copy of the lateness test. It must stay inclusive so
				// that both paths agree on an instance closed at its deadline.
				query += " AND WFPROCESS_INST.DATE_LIMIT<= WFPROCESS_INST.DATE_CLOSE ";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_CLOSE <= @DATE_TO ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_CLOSE >= @DATE_FROM ";
					queryParams.Add("@DATE_FROM", dateFrom);
				}
				query += " AND WFPROCESS_INST.DATE_LIMIT IS NOT NULL " +
					" GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, queryParams, 0), 0);
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion 

		#region Count NbOf ClosedRequests WithOverdueActions
		/// <summary>
		/// Counts the process instances closed in the period having actions closed after their deadline.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public int CountNbOfClosedRequestsWithOverdueActions(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			int result;
			try
			{
			// Activity instances are matched to their definitions in WFACTIVITY by process id and
			// activity id, so an activity instance without a definition row drops out of the inner
			// join. An instance counts when any of its activities closed at or after that
			// activity's deadline. Grouping by instance id counts it once, however many of its
			// activities were late.
			string query = "SELECT COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
				"  SELECT WFPROCESS_INST.ID_PROCESS_INST" +
				"  FROM WFPROCESS_INST, WFACTIVITY, WFACTIVITY_INST, WFPROCESS" +
				"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
				"   AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
				"   AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
				"   AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY ";
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				if(dateTo != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " ";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query = query + "	AND WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " ";
				}
				query += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				query = query + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				// The lateness test uses activity dates, while the period test above uses the
				// process instance's close date. An activity that closed late long before still
				// counts if its process instance closed within this period.
				query += " AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" AND WFACTIVITY_INST.DATE_LIMIT <= WFACTIVITY_INST.DATE_CLOSE  GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
			}
			else
			{
				Hashtable queryParams = new Hashtable();
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_CLOSE <= @DATE_TO ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += "	AND WFPROCESS_INST.DATE_CLOSE >= @DATE_FROM ";
					queryParams.Add("@DATE_FROM", dateFrom);
				}
				// The open path appends the filter after the dates, and then applies the same
				// DATE_OPEN and activity lateness tests.
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" AND WFACTIVITY_INST.DATE_LIMIT<= WFACTIVITY_INST.DATE_CLOSE " +
					" GROUP BY WFPROCESS_INST.ID_PROCESS_INST) T1 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, queryParams, 0), 0);
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion

		#region Get Average Of Realization Duration
		/// <summary>
		/// Returns the average duration in seconds of the process instances closed in the period.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public double GetAverageOfRealizationDuration(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			double result;
			try
			{
			// DATEDIFF(s, ...) gives each duration in seconds. Converting to decimal before AVG
			// keeps the fraction, because SQL Server's AVG over integers returns an integer.
			// Example: durations of 1 and 2 seconds average to 1.5 as decimal but 1 as int;
			// instances lasting 3600 and 7200 seconds average to 5400.
			string select = " AVG(CONVERT(decimal,DATEDIFF(s,DATE_OPEN,DATE_CLOSE))) AS RESULTAT ";
			string qry = "SELECT " + select + " FROM (" +
				"  SELECT WFPROCESS_INST.ID_PROCESS_INST, WFPROCESS_INST.DATE_CLOSE, WFPROCESS_INST.DATE_OPEN" +
				"  FROM WFPROCESS_INST, WFPROCESS" +
				"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS ";
			// DATEDIFF(s, ...) returns an int, whose maximum of 2,147,483,647 seconds is just over
			// 68 years. Keeping only spans with fewer than 68 year boundaries keeps every seconds
			// value within that range. A NULL DATE_CLOSE makes this test unknown, so instances
			// that are still open are already dropped here.
			qry += " AND DATEDIFF(yy, WFPROCESS_INST.DATE_OPEN, WFPROCESS_INST.DATE_CLOSE) < 68 ";
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				if(dateTo != DateTime.MinValue)
				{
					qry = qry + "   AND WFPROCESS_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " ";
				}
				if(dateFrom != DateTime.MinValue)
				{
					qry = qry + "	 AND WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " ";
				}
				qry += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				qry = qry + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				// The inner GROUP BY on id, close date and open date yields one row per instance,
				// so AVG weighs each instance once. When no row qualifies, AVG returns NULL, and
				// that NULL is what GetDoubleFieldValue receives.
				qry += " AND WFPROCESS_INST.DATE_CLOSE IS NOT NULL" +
				" AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
				" GROUP BY WFPROCESS_INST.ID_PROCESS_INST, WFPROCESS_INST.DATE_CLOSE, WFPROCESS_INST.DATE_OPEN) T1 ";
				result = DataAccess.GetDoubleFieldValue(DataAccess.ExecuteScalarDirect(qry), 0);
			}
			else
			{
				// The open path applies the same period on DATE_CLOSE through parameters. The
				// 68-year guard was already added before the branch, so it applies to both paths.
				Hashtable queryParams = new Hashtable();
				if(dateTo != DateTime.MinValue)
				{
					qry += " AND WFPROCESS_INST.DATE_CLOSE <= @DATE_TO ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				if(dateFrom != DateTime.MinValue)
				{
					qry += "	AND WFPROCESS_INST.DATE_CLOSE >= @DATE_FROM ";
					queryParams.Add("@DATE_FROM", dateFrom);
				}
				qry += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				qry += " AND WFPROCESS_INST.DATE_CLOSE IS NOT NULL" +
					" AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" GROUP BY WFPROCESS_INST.ID_PROCESS_INST, WFPROCESS_INST.DATE_CLOSE, WFPROCESS_INST.DATE_OPEN) T1 ";
				result = DataAccess.GetDoubleFieldValue(DataAccess.ExecuteScalar(qry, queryParams, 0), 0);
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion 

		#region Get Average Of Realization Duration Except Overdue
		/// <summary>
		/// Returns the average duration in seconds of the process instances closed in the period without overdue.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public double GetAverageOfRealizationDurationExceptOverdue(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			double result;
			try
			{
			// This is the same average as GetAverageOfRealizationDuration, restricted to instances
			// closed on or before their deadline or having no deadline.
			string select = " AVG(CONVERT(decimal,DATEDIFF(s,DATE_OPEN,DATE_CLOSE))) AS RESULTAT ";
			string qry = "SELECT " + select + " FROM (" +
				"  SELECT WFPROCESS_INST.ID_PROCESS_INST, WFPROCESS_INST.DATE_CLOSE, WFPROCESS_INST.DATE_OPEN" +
				"  FROM WFPROCESS_INST, WFPROCESS" +
				"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS ";
			qry += " AND DATEDIFF(yy, WFPROCESS_INST.DATE_OPEN, WFPROCESS_INST.DATE_CLOSE) < 68 ";
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				if(dateTo != DateTime.MinValue)
				{
					qry = qry + " AND WFPROCESS_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " ";
				}
				if(dateFrom != DateTime.MinValue)
				{
					qry = qry + "	AND WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " ";
				}
				qry += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				qry = qry + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				// DATE_LIMIT >= DATE_CLOSE is inclusive, like the <= test in
				// CountNbOfClosedRequestsWithOverdue. An instance closed exactly at its deadline
				// is therefore counted as overdue there and also included here as on time.
				qry += " AND WFPROCESS_INST.DATE_CLOSE IS NOT NULL" +
					" AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" AND (WFPROCESS_INST.DATE_LIMIT >= WFPROCESS_INST.DATE_CLOSE OR WFPROCESS_INST.DATE_LIMIT IS NULL) " +
					" GROUP BY WFPROCESS_INST.ID_PROCESS_INST, WFPROCESS_INST.DATE_CLOSE, WFPROCESS_INST.DATE_OPEN) T1 ";
				result = DataAccess.GetDoubleFieldValue(DataAccess.ExecuteScalarDirect(qry), 0);
			}
			else
			{
				Hashtable queryParams = new Hashtable();
				if(dateTo != DateTime.MinValue)
				{
					qry += "   AND WFPROCESS_INST.DATE_CLOSE <= @DATE_TO ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				if(dateFrom != DateTime.MinValue)
				{
					qry += "	 AND WFPROCESS_INST.DATE_CLOSE >= @DATE_FROM ";
					queryParams.Add("@DATE_FROM", dateFrom);
				}
				qry += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				// Both paths share the same lateness condition; the open path only differs in
				// carrying the dates as parameters.
				qry += " AND WFPROCESS_INST.DATE_CLOSE IS NOT NULL" +
					" AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" AND (WFPROCESS_INST.DATE_LIMIT>=WFPROCESS_INST.DATE_CLOSE OR WFPROCESS_INST.DATE_LIMIT IS NULL) " +
					" GROUP BY WFPROCESS_INST.ID_PROCESS_INST, WFPROCESS_INST.DATE_CLOSE, WFPROCESS_INST.DATE_OPEN) T1 ";
				result = DataAccess.GetDoubleFieldValue(DataAccess.ExecuteScalar(qry, queryParams, 0), 0);
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion

		#region Count NbOf Requests Per Day
		/// <summary>
		/// Returns the average number of process instances opened per day in the period.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public int CountNbOfRequestsPerDay(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			int result;
			try
			{
			// The query has three levels. The innermost makes one row per instance with its
			// opening day, the middle one counts instances per day, and the outer AVG averages
			// those daily counts. Example: days with 3, 5 and 1 instances give (3+5+1)/3 = 3. Days
			// with no instance have no row, so they do not lower the average. The counts are
			// integers, so AVG truncates: daily counts of 3 and 4 give 3, not 3.5.
			string query = "SELECT AVG(t2.res) AS RES FROM ( ";
			// CONVERT with style 111 renders DATE_OPEN as yyyy/mm/dd and drops the time, so all
			// instances opened on one calendar day share a key. varchar(12) leaves room for those
			// ten characters.
			string select = " CONVERT(varchar(12),DATE_OPEN,111) ";
			// The middle query counts the rows of T1 for each day. Because T1 has one row per
			// instance, that count is the number of instances opened on that day.
			query = query + " SELECT t1.r2, count(ID_PROCESS) as res FROM (" +
							"   SELECT WFPROCESS_INST.ID_PROCESS,WFPROCESS_INST.ID_PROCESS_INST as r1, " + select + " AS r2 , COUNT(WFPROCESS_INST.ID_PROCESS) AS RESULTAT" +
							"   FROM WFPROCESS_INST, WFPROCESS" +
							"   WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS ";
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				if(dateFrom != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " ";
				}
				if(dateTo != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " ";
				}
				query += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				query = query + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				// The CONVERT expression is repeated in GROUP BY because SQL Server does not allow
				// grouping by the alias r2. Both copies come from the same select variable, so
				// they stay identical.
				query = query	+ " GROUP BY WFPROCESS_INST.ID_PROCESS, WFPROCESS_INST.ID_PROCESS_INST, " + select + ") T1 GROUP BY t1.r2) T2 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalarDirect(query), 0);
			}
			else
			{
				Hashtable queryParams = new Hashtable();
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_OPEN >= @DATE_FROM ";
					queryParams.Add("@DATE_FROM", dateFrom);
				}
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				// The open path closes the same two nested levels, T1 and then T2, after its
				// parameterized date and filter clauses.
				query = query	+ " GROUP by WFPROCESS_INST.ID_PROCESS, WFPROCESS_INST.ID_PROCESS_INST, " + select + ") T1 GROUP BY t1.r2) T2 ";
				result = DataAccess.GetInt32FieldValue(DataAccess.ExecuteScalar(query, queryParams, 0), 0);
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion 

		#region Get Results By RequesterVolume

		/// <summary>
		/// Returns the request volumes for each requester participant.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public DataSet GetResultsByRequesterVolume(FilterCriteriaCollection filterCriterias,
			DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			// temp collects the per-requester count tables, one named table per figure, each with
			// an ID column and a RESULTAT column. participants holds the list of ids, names and
			// processes. Both are handed to BuildFinalDataSet after the transaction ends and are
			// then disposed.
			DataSet temp, participants;
			try
			{

			string query;
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				// The filter text and the supervisor clause are built once and reused in all eight
				// queries of this path, so every table is computed over the same set of instances.
				string filterCriteriasString = Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				string sqlQueryProcessInstancesForSupervisorAsQueryCriteria = " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				
				// STARTED holds the instances opened in the period, counted per participant with
				// the REQUESTER role in the process definition. COUNT counts joined rows, so an
				// instance of a process with two REQUESTER participants adds 1 to each of them.
				// The ID alias passes through EncloseReservedKeyword so that the provider quotes
				// it as an identifier.
				query = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT FROM WFPROCESS_INST, WFPROCESS, WFPROCESS_PARTICIPANT "
					+ "WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS "
					+ " AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFPROCESS_INST.ID_PROCESS "
					+ " AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' "
					+ (dateFrom != DateTime.MinValue ? " AND WFPROCESS_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ")
					+ (dateTo != DateTime.MinValue ? " AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ " GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT "
					+ " ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT ";

				// The first result DataSet becomes temp, and the later results are copied into it.
				temp = DataAccess.ExecuteQueryDirect(query, "STARTED");

				// RUNNING holds the instances running at dateTo under the usual open and close
				// test; dateFrom plays no part.
				query = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT FROM " +
					" WFPROCESS_INST, WFPROCESS, WFPROCESS_PARTICIPANT " +
					" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " +
					(dateTo != DateTime.MinValue ? " AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + 
						" AND (WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFPROCESS_INST.DATE_CLOSE IS NULL) " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ " GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT ";

				DataSet temp2 = DataAccess.ExecuteQueryDirect(query, "RUNNING");


				// Copy() is needed because a DataTable can belong to only one DataSet at a time,
				// and adding temp2's own table would throw. Only the copy is kept.
				temp.Tables.Add(temp2.Tables["RUNNING"].Copy());
				// RUNNINGOVERDUE holds the instances running at dateTo whose process deadline is
				// on or before dateTo. DATE_LIMIT IS NOT NULL applies even without dateTo.
				query = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT FROM " +
					" WFPROCESS_INST, WFPROCESS, WFPROCESS_PARTICIPANT " +
					" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " +
					(dateTo != DateTime.MinValue ? " AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
						" AND (WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFPROCESS_INST.DATE_CLOSE IS NULL) " +
						" AND WFPROCESS_INST.DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
						+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ " AND DATE_LIMIT IS NOT NULL "
					+ " GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT ";

				DataSet temp3 = DataAccess.ExecuteQueryDirect(query, "RUNNINGOVERDUE"); //RUNNINGOVERDUE

				temp.Tables.Add(temp3.Tables["RUNNINGOVERDUE"].Copy());
				// For RUNNINGOVERDUEACTION, the inner query yields each process instance once,
				// with its process id as r0, when it has an activity deadline on or before dateTo
				// and is not closed before dateTo. The outer query joins those rows to the
				// REQUESTER participants of process r0 and counts them. Example: one instance with
				// four overdue activities adds 1, not 4, to its requester participant.
				query = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(r0) AS RESULTAT FROM (" +
					"  SELECT WFPROCESS_INST.ID_PROCESS as r0, WFPROCESS_INST.ID_PROCESS_INST " +
					"  FROM WFPROCESS_INST, WFPROCESS, WFACTIVITY_INST " +
					"  WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					"   AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
					"   AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL " +
					(dateTo != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
						"  AND (WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFPROCESS_INST.DATE_CLOSE IS NULL) " : " ")
						+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ " GROUP BY WFPROCESS_INST.ID_PROCESS,WFPROCESS_INST.ID_PROCESS_INST " +
					"  ) T1, WFPROCESS_PARTICIPANT " +
					"  WHERE WFPROCESS_PARTICIPANT.ID_PROCESS=r0 " +
					"   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " +
					" GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT ";
				
				DataSet temp4 = DataAccess.ExecuteQueryDirect(query, "RUNNINGOVERDUEACTION"); //RUNNINGOVERDUEACTION
				temp.Tables.Add(temp4.Tables["RUNNINGOVERDUEACTION"].Copy());

				// CLOSED holds the instances whose close date falls in the period and that have an
				// opening date.
				query = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT FROM " +
					" WFPROCESS_INST, WFPROCESS, WFPROCESS_PARTICIPANT " +
					" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " +
					(dateFrom != DateTime.MinValue ? " AND WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ")
					+ (dateTo != DateTime.MinValue ? " AND WFPROCESS_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ " AND WFPROCESS_INST.DATE_OPEN IS NOT NULL "
					+ " GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT ";

				DataSet temp5 = DataAccess.ExecuteQueryDirect(query, "CLOSED"); //CLOSED
				temp.Tables.Add(temp5.Tables["CLOSED"].Copy());

				// CLOSEDOVERDUE holds the instances closed in the period at or after their
				// deadline, with both dates required.
				query = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT FROM " +
					" WFPROCESS_INST, WFPROCESS, WFPROCESS_PARTICIPANT " +
					" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " +
					(dateFrom != DateTime.MinValue ? " AND WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ")
					+ (dateTo != DateTime.MinValue ? " AND WFPROCESS_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ " AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" AND WFPROCESS_INST.DATE_LIMIT<=WFPROCESS_INST.DATE_CLOSE " +
					" AND WFPROCESS_INST.DATE_LIMIT IS NOT NULL " +
					" GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT ";

				DataSet temp6 = DataAccess.ExecuteQueryDirect(query, "CLOSEDOVERDUE"); //CLOSEDOVERDUE
				temp.Tables.Add(temp6.Tables["CLOSEDOVERDUE"].Copy());

				// CLOSEDOVERDUEACTION holds the instances closed in the period that have at least
				// one activity closed at or after its deadline. With dateTo, that activity must
				// also have opened and reached its deadline by dateTo. As with
				// RUNNINGOVERDUEACTION, each instance counts once per requester participant.
				query = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(r0) AS RESULTAT FROM (" +
					"  SELECT WFPROCESS_INST.ID_PROCESS as r0,WFPROCESS_INST.ID_PROCESS_INST " +
					"  FROM WFPROCESS_INST, WFPROCESS, " +
					"  WFACTIVITY_INST " +
					"  WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					"  AND WFPROCESS_INST.ID_PROCESS_INST = WFACTIVITY_INST.ID_PROCESS_INST " +
					"  AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL " +
					(dateFrom != DateTime.MinValue ? " AND WFPROCESS_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ")
					+ (dateTo != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
						"  AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
						"  AND WFPROCESS_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
						+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ "  AND WFACTIVITY_INST.DATE_LIMIT<=WFACTIVITY_INST.DATE_CLOSE " +
					"  AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					"  GROUP BY  WFPROCESS_INST.ID_PROCESS,WFPROCESS_INST.ID_PROCESS_INST " +
					"  ) T1, WFPROCESS_PARTICIPANT " +
					"  WHERE WFPROCESS_PARTICIPANT.ID_PROCESS=r0 " +
					"  AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " +
					" GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT ";

				DataSet temp7 = DataAccess.ExecuteQueryDirect(query, "CLOSEDOVERDUEACTION"); //CLOSEDOVERDUEACTION
				temp.Tables.Add(temp7.Tables["CLOSEDOVERDUEACTION"].Copy());

				// PARTICIPANTS lists each requester participant with its name and process name.
				// The GROUP BY includes WFPROCESS.NAME, so a participant used by two processes
				// appears twice. The constant 'N' fills column r3 on every row. The join with
				// WFPROCESS_INST and the filters keep only processes whose instances pass the same
				// criteria.
				query = "SELECT WFPARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFPARTICIPANT.NAME AS NAME, WFPROCESS.NAME as PROCESSNAME, 'N' as r3 FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT, WFPROCESS, WFPROCESS_INST " +
					" WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT=WFPARTICIPANT.ID_PARTICIPANT " +
					"   AND WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS " +
					"   AND WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
					"   AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " +
					filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ "GROUP BY WFPARTICIPANT.ID_PARTICIPANT, WFPARTICIPANT.NAME,WFPROCESS.NAME ,WFPARTICIPANT.GLOBAL_SCOPE " +
					"ORDER BY WFPARTICIPANT.ID_PARTICIPANT ";
				participants = DataAccess.ExecuteQueryDirect(query, "PARTICIPANTS"); //PARTICIPANTS


			}
			else
			{
				// The open path builds the same eight tables with @ parameters. The first result
				// becomes temp, and later results are added through FillTableFromQuery under their
				// table names, so no copying is needed.
				query = "SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
					" FROM WFPROCESS_INST, WFPROCESS, WFPROCESS_PARTICIPANT " +
					" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PROCESS=WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' ";
				if(dateFrom != DateTime.MinValue)
				{
					query += "	AND WFPROCESS_INST.DATE_OPEN >= @DATE_FROM";
				}
				if(dateTo != DateTime.MinValue)
				{
					query += "	AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO";
				}
				// Both dates go into the Hashtable whether or not the text refers to them; the two
				// tests above decide which clauses the query actually contains.
				Hashtable queryParams = new Hashtable(){
														{"@DATE_FROM", dateFrom},
														{"@DATE_TO", dateTo}
													  };
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT  ";

				temp = DataAccess.ExecuteQuery(query, queryParams, "STARTED");

				// Clearing before each query is required, because Hashtable.Add throws
				// ArgumentException on a key that is already present, and @DATE_FROM and @DATE_TO
				// are added again for every query.
				queryParams.Clear();
				query = " SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ",  COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
					" FROM  WFPROCESS_INST, WFPROCESS, WFPROCESS_PARTICIPANT " +
					" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS" +
					" AND WFPROCESS_PARTICIPANT.ID_PROCESS =WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' ";
				if(dateTo != DateTime.MinValue)
				{
					query += "	AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO" +
						"	AND (WFPROCESS_INST.DATE_CLOSE >= @DATE_TO OR WFPROCESS_INST.DATE_CLOSE IS NULL)";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT  ";
				// The result is added to temp as a table named RUNNING, the same name the
				// restricted path uses, so both paths hand the same set of tables to
				// BuildFinalDataSet.
				DataAccess.FillTableFromQuery(query, queryParams, temp, "RUNNING"); //RUNNING

				queryParams.Clear();
				query = " SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ",  COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
					" FROM  WFPROCESS_INST, WFPROCESS, WFPROCESS_PARTICIPANT " +
					" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS" +
					" AND WFPROCESS_PARTICIPANT.ID_PROCESS =WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' ";
				if(dateTo != DateTime.MinValue)
				{
					query += "	AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO" +
						"	AND (WFPROCESS_INST.DATE_CLOSE >= @DATE_TO OR WFPROCESS_INST.DATE_CLOSE IS NULL)" +
						"	AND WFPROCESS_INST.DATE_LIMIT <= @DATE_TO";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				// DATE_LIMIT IS NOT NULL is appended after the filter text, outside the dateTo
				// test, so instances without a deadline are left out whether or not a bound is
				// set.
				query += " AND DATE_LIMIT IS NOT NULL " +
					" GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT  ";
				DataAccess.FillTableFromQuery(query, queryParams, temp, "RUNNINGOVERDUE"); //RUNNINGOVERDUE

				queryParams.Clear();
				query = " SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(r0) AS RESULTAT FROM(" +
					"  SELECT WFPROCESS_INST.ID_PROCESS as r0,WFPROCESS_INST.ID_PROCESS_INST FROM WFPROCESS_INST, WFPROCESS, " +
					"  WFACTIVITY_INST " +
					"  WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_INST = WFACTIVITY_INST.ID_PROCESS_INST " +
					"  AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL ";
				if(dateTo != DateTime.MinValue)
				{
					query += "	AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_TO" +
						"	AND (WFPROCESS_INST.DATE_CLOSE >= @DATE_TO OR WFPROCESS_INST.DATE_CLOSE IS NULL)";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				// The derived table is closed and aliased t1 before WFPROCESS_PARTICIPANT is
				// joined on r0. Grouping the inner rows by process and instance is what keeps
				// several overdue activities from raising the count.
				query += " GROUP BY  WFPROCESS_INST.ID_PROCESS,WFPROCESS_INST.ID_PROCESS_INST " +
					"  )t1, WFPROCESS_PARTICIPANT " +
					"  WHERE WFPROCESS_PARTICIPANT.ID_PROCESS = r0 " +
					"  AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " +
					" GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT ";
				DataAccess.FillTableFromQuery(query, queryParams, temp, "RUNNINGOVERDUEACTION"); //RUNNINGOVERDUEACTION


				queryParams.Clear();
				query = " SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ",  COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
					" FROM  WFPROCESS_INST, WFPROCESS, WFPROCESS_PARTICIPANT " +
					" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS" +
					" AND WFPROCESS_PARTICIPANT.ID_PROCESS =WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' ";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_CLOSE <= @DATE_TO";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_CLOSE >= @DATE_FROM";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT  ";

				// CLOSED on the open path uses the same inclusive close-date window and requires
				// an opening date.
				DataAccess.FillTableFromQuery(query, queryParams, temp, "CLOSED"); //CLOSED


				queryParams.Clear();
				query = " SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ",  COUNT(WFPROCESS.ID_PROCESS) AS RESULTAT " +
					" FROM  WFPROCESS_INST, WFPROCESS, WFPROCESS_PARTICIPANT " +
					" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS" +
					" AND WFPROCESS_PARTICIPANT.ID_PROCESS =WFPROCESS_INST.ID_PROCESS " +
					" AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' ";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_CLOSE <= @DATE_TO";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_CLOSE >= @DATE_FROM";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" AND WFPROCESS_INST.DATE_LIMIT<= WFPROCESS_INST.DATE_CLOSE" +
					" AND WFPROCESS_INST.DATE_LIMIT IS NOT NULL" +
					" GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT  ";

				// CLOSEDOVERDUE requires both DATE_LIMIT and DATE_CLOSE, with equality counted as
				// late, as on the restricted path.
				DataAccess.FillTableFromQuery(query, queryParams, temp, "CLOSEDOVERDUE"); //CLOSEDOVERDUE


				queryParams.Clear();
				query = " SELECT WFPROCESS_PARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(r0) AS RESULTAT FROM(" +
					"  SELECT WFPROCESS_INST.ID_PROCESS as r0,WFPROCESS_INST.ID_PROCESS_INST FROM WFPROCESS_INST, WFPROCESS,  " +
					"  WFACTIVITY_INST " +
					"  WHERE WFPROCESS.ID_PROCESS=WFPROCESS_INST.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_INST = WFACTIVITY_INST.ID_PROCESS_INST " +
					"  AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL ";
				if(dateTo != DateTime.MinValue)
				{
					// With dateTo, the late activity must have opened and reached its deadline by
					// dateTo, and its process instance must also be closed by then.
					query += " AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_TO AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO AND WFPROCESS_INST.DATE_CLOSE <= @DATE_TO";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_CLOSE >= @DATE_FROM";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND WFACTIVITY_INST.DATE_LIMIT<=WFACTIVITY_INST.DATE_CLOSE " +
					" AND WFPROCESS_INST.DATE_OPEN IS NOT NULL " +
					" GROUP BY  WFPROCESS_INST.ID_PROCESS,WFPROCESS_INST.ID_PROCESS_INST " +
					")t1, WFPROCESS_PARTICIPANT " +
					" WHERE WFPROCESS_PARTICIPANT.ID_PROCESS = r0 " +
					" AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' " +
					" GROUP BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					" ORDER BY WFPROCESS_PARTICIPANT.ID_PARTICIPANT ";

				DataAccess.FillTableFromQuery(query, queryParams, temp, "CLOSEDOVERDUEACTION"); //CLOSEDOVERDUEACTION



				query = " SELECT WFPARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFPARTICIPANT.NAME AS NAME,WFPROCESS.NAME as PROCESSNAME,'N' as r3 " +
					"  FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT, WFPROCESS, WFPROCESS_INST " +
					"  WHERE WFPROCESS_PARTICIPANT.ID_PARTICIPANT= WFPARTICIPANT.ID_PARTICIPANT " +
					"	AND WFPROCESS.ID_PROCESS = WFPROCESS_PARTICIPANT.ID_PROCESS " +
					"	AND WFPROCESS_INST.ID_PROCESS = WFPROCESS.ID_PROCESS " +
					"    AND WFPROCESS_PARTICIPANT.ID_PARTICIPANT_ROLE='REQUESTER' ";
				// The table is cleared here because the previous query's dates are still in it;
				// the participant list binds only what BuildFilterCriterias supplies.
				queryParams.Clear();
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP BY WFPARTICIPANT.ID_PARTICIPANT, WFPARTICIPANT.NAME,WFPROCESS.NAME ,WFPARTICIPANT.GLOBAL_SCOPE " +
					" ORDER BY WFPARTICIPANT.ID_PARTICIPANT ";

				participants = DataAccess.ExecuteQuery(query, queryParams, "PARTICIPANTS"); //PARTICIPANTS
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			// BuildFinalDataSet runs after the commit, on data already in memory. Its flags are
			// passed as true and false, exactly as in the other per-participant reports.
			DataSet result = BuildFinalDataSet(participants, temp, true, false);
			// The intermediate DataSets are disposed once the final one is built, and only result
			// is returned to the caller.
			participants.Dispose();
			temp.Dispose();

			return result;
		}
		#endregion

		#region Get Results By Participant Volume

		/// <summary>
		/// Returns the action volumes for each participant.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public DataSet GetResultsByParticipantVolume(FilterCriteriaCollection filterCriterias, DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			DataSet temp, participants;
			try
			{

			string query;
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				string filterCriteriasString = Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				string sqlQueryProcessInstancesForSupervisorAsQueryCriteria = " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				
				// For RUNNING, the inner query yields one row per activity instance, with the
				// participant of its activity definition as r1, and the outer query counts those
				// rows per participant. These are activity counts: a process instance with three
				// open activities for participant P adds 3 to P. The running test at dateTo uses
				// the activity instance's own open and close dates.
				query = "SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT as r1 " +
					"  FROM WFPROCESS_INST, WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
					"   AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
					"   AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
					"   AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY " +
					(dateTo != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
					"  AND (WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFACTIVITY_INST.DATE_CLOSE IS NULL) " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ " GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT) T1 " +
					" GROUP BY t1.r1 " +
					" ORDER BY t1.r1 ";

				temp = DataAccess.ExecuteQueryDirect(query, "RUNNING"); //RUNNING

				// RUNNINGOVERDUE holds the activities running at dateTo whose own deadline is on
				// or before dateTo. Activities without a deadline never count.
				query = "SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT as r1 " +
					"  FROM WFPROCESS_INST, WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
					"   AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
					"   AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
					"   AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY " +
					(dateTo != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_LIMIT <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
					"  AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
					"  AND (WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " OR WFACTIVITY_INST.DATE_CLOSE IS NULL) " : " ")
						+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ "  AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL " +
					"  GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT) T1 " +
					"  GROUP BY t1.r1 " +
					"  ORDER BY t1.r1 ";

				DataSet temp2 = DataAccess.ExecuteQueryDirect(query, "RUNNINGOVERDUE"); //RUNNINGOVERDUE
				temp.Tables.Add(temp2.Tables["RUNNINGOVERDUE"].Copy());

				// CLOSED holds the activities whose close date is in the period and that have an
				// opening date. With no bounds, open activities are included as well.
				query = "SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT as r1 " +
					"  FROM WFPROCESS_INST, WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
					"   AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_INST " +
					"   AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
					"   AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY " +
					(dateFrom != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ")
					+ (dateTo != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ "  AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL " +
					"  GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT) T1 " +
					" GROUP BY t1.r1 " +
					" ORDER BY t1.r1 ";

				DataSet temp3 = DataAccess.ExecuteQueryDirect(query, "CLOSED"); //CLOSED
				temp.Tables.Add(temp3.Tables["CLOSED"].Copy());

				// CLOSEDOVERDUE holds the activities closed in the period at or after their own
				// deadline, with equality counted as late.
				query = "SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT as r1 " +
					"  FROM WFPROCESS_INST, WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
					"   AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
					"   AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
					"   AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY " +
					(dateFrom != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ")
					+ (dateTo != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ "  AND WFACTIVITY_INST.DATE_LIMIT<= WFACTIVITY_INST.DATE_CLOSE  " +
					"  AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL " +
					"  GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT ) T1 " +
					"GROUP BY t1.r1 " +
					"ORDER BY t1.r1 ";

				DataSet temp4 = DataAccess.ExecuteQueryDirect(query, "CLOSEDOVERDUE"); //CLOSEDOVERDUE
				temp.Tables.Add(temp4.Tables["CLOSEDOVERDUE"].Copy());

				// TOASSIGN holds the activities of the three push assignment types that were open
				// at dateTo but not yet assigned, meaning assigned on or after dateTo or having no
				// assignee. Without dateTo no date test applies, and every push-type activity
				// counts.
				query = "SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT as r1 " +
					"  FROM WFPROCESS_INST, WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
					"   AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
					"   AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
					"   AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY " +
					(dateTo != DateTime.MinValue ? " AND (WFACTIVITY_INST.DATE_ASSIGN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + 
					" OR WFACTIVITY_INST.ID_USER_ASSIGNEE IS NULL) " +
					"   AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ "  AND (WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYINITIATOR' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_AUTO_HUMAN' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYCOORD') " +
					"  GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT ) T1 " +
					"GROUP BY t1.r1 " +
					"ORDER BY t1.r1 ";

				DataSet temp5 = DataAccess.ExecuteQueryDirect(query, "TOASSIGN");
				temp.Tables.Add(temp5.Tables["TOASSIGN"].Copy());

				// TOACCEPT holds the PULL activities not yet taken at dateTo, meaning assigned on
				// or after dateTo or never. Rows with an assignee but no assignment date are
				// excluded. DATE_ASSIGN <= DATE_CLOSE is not true when DATE_CLOSE is NULL, so a
				// pull activity with an assignment date that is still open drops out, while one
				// with no assignment date stays in.
				query = " SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT as r1 " +
					"  FROM WFPROCESS_INST, WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS " +
					"   AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
					"   AND WFACTIVITY.ID_PROCESS=WFACTIVITY_INST.ID_PROCESS " +
					"   AND WFACTIVITY.ID_ACTIVITY=WFACTIVITY_INST.ID_ACTIVITY " +
					(dateTo != DateTime.MinValue ? " AND (WFACTIVITY_INST.DATE_ASSIGN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + 
					" OR WFACTIVITY_INST.DATE_ASSIGN IS NULL) " +
					"   AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ "  AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
					"  AND WFACTIVITY.ID_ASSIGN_TYPE='PULL' " +
					"  AND NOT (WFACTIVITY_INST.DATE_ASSIGN IS NULL AND WFACTIVITY_INST.ID_USER_ASSIGNEE IS NOT NULL) " +
					"  AND (WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_ASSIGN IS NULL) " +
					"  GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT) T1 " +
					"GROUP BY t1.r1 " +
					"ORDER BY t1.r1 ";

				DataSet temp6 = DataAccess.ExecuteQueryDirect(query, "TOACCEPT");
				temp.Tables.Add(temp6.Tables["TOACCEPT"].Copy());

				// Unlike the requester report, this participant list has no role filter. Every
				// participant tied to a process with matching instances is listed, once per
				// process name.
				query = "SELECT WFPARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFPARTICIPANT.NAME AS NAME, WFPROCESS.NAME AS PROCESSNAME, 'N' as r3" +
					" FROM WFPROCESS_PARTICIPANT, WFPROCESS, WFPROCESS_INST , WFPARTICIPANT " +
					" WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS " +
					"  AND WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS " +
					"  AND WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ "GROUP BY WFPARTICIPANT.ID_PARTICIPANT, WFPARTICIPANT.NAME,WFPROCESS.NAME, WFPARTICIPANT.GLOBAL_SCOPE " +
					"ORDER BY WFPARTICIPANT.ID_PARTICIPANT ";

				participants = DataAccess.ExecuteQueryDirect(query, "PARTICIPANTS"); //PARTICIPANTS

			}
			else
			{
				// The open path builds the same six count tables with @ parameters. The first
				// becomes temp, and the rest are filled into it by name after the Hashtable is
				// cleared.
				query = " SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(id_process_inst) AS RESULTAT FROM (" +
						"  SELECT WFACTIVITY_INST.id_process_inst, WFACTIVITY_INST.id_activity_inst, WFACTIVITY.id_participant as r1" +
						"  FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
						"  WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
						"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst " +
						"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
						"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY ";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO AND (WFACTIVITY_INST.DATE_CLOSE >= @DATE_TO OR WFACTIVITY_INST.DATE_CLOSE IS NULL)";
				}
				Hashtable queryParams = new Hashtable(){
														{"@DATE_FROM", dateFrom},
														{"@DATE_TO", dateTo}
													  };
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT " +
						" ) T1" +
						"	GROUP BY t1.r1 ORDER BY t1.r1";

				temp = DataAccess.ExecuteQuery(query, queryParams, "RUNNING"); //RUNNING

				queryParams.Clear();

				query = " SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(id_process_inst) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.id_process_inst, WFACTIVITY_INST.id_activity_inst, WFACTIVITY.id_participant as r1" +
					"  FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY ";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_LIMIT <= @DATE_TO AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO AND (WFACTIVITY_INST.DATE_CLOSE >= @DATE_TO OR WFACTIVITY_INST.DATE_CLOSE IS NULL)";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL" +
						" GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT " +
						" ) T1" +
						"	GROUP BY t1.r1 ORDER BY t1.r1";

				// The table name RUNNINGOVERDUE matches the restricted path, so BuildFinalDataSet
				// receives the same set of tables on either path.
				DataAccess.FillTableFromQuery(query, queryParams, temp, "RUNNINGOVERDUE"); //RUNNINGOVERDUE

				queryParams.Clear();

				query = " SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(id_process_inst) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.id_process_inst, WFACTIVITY_INST.id_activity_inst, WFACTIVITY.id_participant as r1" +
					"  FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY ";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_CLOSE <= @DATE_TO";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_CLOSE >= @DATE_FROM";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL" +
						" GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT " +
						" ) T1" +
						"	GROUP BY t1.r1 ORDER BY t1.r1";
				DataAccess.FillTableFromQuery(query, queryParams, temp, "CLOSED"); //CLOSED

				queryParams.Clear();
				query = " SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(id_process_inst) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.id_process_inst, WFACTIVITY_INST.id_activity_inst, WFACTIVITY.id_participant as r1" +
					"  FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY ";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_CLOSE <= @DATE_TO";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_CLOSE >= @DATE_FROM";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += "	AND WFACTIVITY_INST.DATE_LIMIT<=WFACTIVITY_INST.DATE_CLOSE" +
						" AND WFACTIVITY_INST.DATE_LIMIT IS NOT NULL" +
						" GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT " +
						" ) t1" +
						"	group by t1.r1 ORDER BY t1.r1 ";

				DataAccess.FillTableFromQuery(query, queryParams, temp, "CLOSEDOVERDUE"); //CLOSEDOVERDUE

				queryParams.Clear();
				query = " SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT as r1" +
					"  FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS " +
					"  AND WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY ";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND (WFACTIVITY_INST.DATE_ASSIGN >= @DATE_TO OR WFACTIVITY_INST.ID_USER_ASSIGNEE IS NULL ) AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND (WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYINITIATOR' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_AUTO_HUMAN' OR WFACTIVITY.ID_ASSIGN_TYPE='PUSH_MANUAL_BYCOORD') " +
						" GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT " +
						" ) t1" +
						"	group by t1.r1 ORDER BY t1.r1 ";

				// TOASSIGN on the open path applies the same push-type and not-yet-assigned
				// conditions, with @DATE_TO bound once for both comparisons.
				DataAccess.FillTableFromQuery(query, queryParams, temp, "TOASSIGN");

				queryParams.Clear();

				query = " SELECT t1.r1 AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", COUNT(ID_PROCESS_INST) AS RESULTAT FROM (" +
					"  SELECT WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT as r1" +
					"  FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_INST=WFACTIVITY_INST.ID_PROCESS_INST " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS " +
					"  AND WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY ";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND (WFACTIVITY_INST.DATE_ASSIGN >= @DATE_TO OR WFACTIVITY_INST.DATE_ASSIGN IS NULL) AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				// These conditions mirror the restricted TOACCEPT query and come after the filter
				// text, so they apply whether or not dateTo is given.
				query += " AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS AND WFACTIVITY.ID_ASSIGN_TYPE='PULL'" +
					" AND NOT (WFACTIVITY_INST.DATE_ASSIGN IS NULL and  WFACTIVITY_INST.ID_USER_ASSIGNEE IS NOT NULL) " +
					" AND (WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_ASSIGN IS NULL) ";
				query += " GROUP BY WFACTIVITY_INST.ID_PROCESS_INST, WFACTIVITY_INST.ID_ACTIVITY_INST, WFACTIVITY.ID_PARTICIPANT " +
						" ) t1" +
						"	group by t1.r1 ORDER BY t1.r1 ";

				DataAccess.FillTableFromQuery(query, queryParams, temp, "TOACCEPT"); //TOACCEPT

				query = " SELECT WFPARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFPARTICIPANT.NAME AS NAME,WFPROCESS.NAME  AS PROCESSNAME,  'N' as r3 " +
					"	FROM WFPROCESS_PARTICIPANT, WFPROCESS, WFPROCESS_INST , WFPARTICIPANT  " +
					"    WHERE WFPROCESS.ID_PROCESS = WFPROCESS_PARTICIPANT.ID_PROCESS " +
					"	AND WFPROCESS_INST.ID_PROCESS= WFPROCESS.id_process " +
					"	AND WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT ";
				// The table is cleared so that the participant list, which has no date clause,
				// binds only the filter's entries.
				queryParams.Clear();
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP BY WFPARTICIPANT.ID_PARTICIPANT, WFPARTICIPANT.NAME,WFPROCESS.NAME,  WFPARTICIPANT.GLOBAL_SCOPE" +
					"  ORDER BY WFPARTICIPANT.ID_PARTICIPANT ";

				participants = DataAccess.ExecuteQuery(query, queryParams, "PARTICIPANTS"); //PARTICIPANTS
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			DataSet result = BuildFinalDataSet(participants, temp, true, false);
			participants.Dispose();
			temp.Dispose();

			return result;
		}
		#endregion

		#region Get Results By ParticipantDuration

		/// <summary>
		/// Returns the average action durations for each participant.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public DataSet GetResultsByParticipantDuration(FilterCriteriaCollection filterCriterias,
			DateTime dateFrom, DateTime dateTo, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			DataSet temp, participants;
			try
			{

			string query, select;

			if(isProcessSupervisorWithLimitedAccessRight)
			{
				string filterCriteriasString = Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				string sqlQueryProcessInstancesForSupervisorAsQueryCriteria = " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				
				// REALIZATION is the average number of seconds from activity open to activity
				// close, per participant, over activities closed in the period. The decimal
				// conversion keeps fractions, and the 68-year test keeps DATEDIFF(s) within int
				// range, as in the process averages.
				select = " AVG(CONVERT(decimal,DATEDIFF(s,WFACTIVITY_INST.DATE_OPEN,WFACTIVITY_INST.DATE_CLOSE))) AS RESULTAT ";
				query = "SELECT WFACTIVITY.ID_PARTICIPANT as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", " + select +
					"FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY " +
					"  AND WFACTIVITY_INST.DATE_CLOSE IS NOT NULL " +
					"  AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68 " +
					(dateFrom != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ")
					+ (dateTo != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
				    + filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ " AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
					"  AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL"+
					" GROUP BY  WFACTIVITY.ID_PARTICIPANT ORDER BY WFACTIVITY.ID_PARTICIPANT ";

				temp = DataAccess.ExecuteQueryDirect(query, "REALIZATION"); //REALIZATION

				// REALIZATION2 is the same average limited to activities closed on or before their
				// deadline or having no deadline, so late activities are left out.
				query = "SELECT WFACTIVITY.ID_PARTICIPANT as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", " + select +
					"FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY " +
					"  AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68 " +
					(dateFrom != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_CLOSE >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ")
					+ (dateTo != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_CLOSE <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ " AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
					"   AND WFACTIVITY_INST.DATE_CLOSE IS NOT NULL AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL " +
					"  AND (WFACTIVITY_INST.DATE_LIMIT>=WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_LIMIT IS NULL) " +
					" GROUP BY WFACTIVITY.ID_PARTICIPANT ORDER BY WFACTIVITY.ID_PARTICIPANT ";

				DataSet temp2 = DataAccess.ExecuteQueryDirect(query, "REALIZATION2");
				temp.Tables.Add(temp2.Tables["REALIZATION2"].Copy());

				// select is reassigned here: ACCEPTED and ACCEPTED2 measure from assignment to
				// close instead of from open to close. Example: opened 08:00, assigned 09:00,
				// closed 10:00 gives 3600 seconds here and 7200 in REALIZATION.
				select = " AVG(CONVERT(decimal,DATEDIFF(s,WFACTIVITY_INST.DATE_ASSIGN,WFACTIVITY_INST.DATE_CLOSE))) AS RESULTAT ";
				// ACCEPTED bounds the period on the activity's open date at the start, and on both
				// its assignment and open dates at the end, not on the close date as REALIZATION
				// does. DATE_ASSIGN <= DATE_CLOSE requires both dates to be present.
				query = "SELECT WFACTIVITY.ID_PARTICIPANT as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", " + select +
					"FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst  " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
					"  AND WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE " +
					"  AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68 " +
					(dateFrom != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ")
					+ (dateTo != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_ASSIGN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
							" AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+"GROUP BY WFACTIVITY.ID_PARTICIPANT ORDER BY WFACTIVITY.ID_PARTICIPANT ";

				DataSet temp3 = DataAccess.ExecuteQueryDirect(query, "ACCEPTED"); //ACCEPTED
				temp.Tables.Add(temp3.Tables["ACCEPTED"].Copy());

				// ACCEPTED2 is ACCEPTED restricted to activities closed by their deadline or
				// having no deadline, with the same inclusive comparison as REALIZATION2.
				query = "SELECT WFACTIVITY.ID_PARTICIPANT as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", " + select +
					"FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst  " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
					"  AND WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE " +
					"  AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68 " +
					(dateFrom != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " " : " ")
					+ (dateTo != DateTime.MinValue ? " AND WFACTIVITY_INST.DATE_ASSIGN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) +
						" AND WFACTIVITY_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " " : " ")
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ " AND (WFACTIVITY_INST.DATE_LIMIT>=WFACTIVITY_INST.DATE_CLOSE " +
					"  OR WFACTIVITY_INST.DATE_LIMIT IS NULL) " +
					"GROUP BY WFACTIVITY.ID_PARTICIPANT ORDER BY WFACTIVITY.ID_PARTICIPANT ";

				DataSet temp4 = DataAccess.ExecuteQueryDirect(query, "ACCEPTED2");
				temp.Tables.Add(temp4.Tables["ACCEPTED2"].Copy());

				// The participant list has no role filter: one row per participant and process
				// name, restricted to processes whose instances pass the filters.
				query = "SELECT WFPARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFPARTICIPANT.NAME AS NAME, WFPROCESS.NAME AS PROCESSNAME, 'N' as r3 " +
					"FROM WFPROCESS_PARTICIPANT, WFPARTICIPANT, WFPROCESS, WFPROCESS_INST " +
					"WHERE WFPROCESS.ID_PROCESS=WFPROCESS_PARTICIPANT.ID_PROCESS " +
					"  AND WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT " +
					"  AND WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS "
					+ filterCriteriasString + sqlQueryProcessInstancesForSupervisorAsQueryCriteria
					+ "GROUP BY WFPARTICIPANT.ID_PARTICIPANT, WFPARTICIPANT.NAME, WFPROCESS.NAME, WFPARTICIPANT.GLOBAL_SCOPE " +
					"ORDER BY WFPARTICIPANT.ID_PARTICIPANT ";

				participants = DataAccess.ExecuteQueryDirect(query, "PARTICIPANTS"); //PARTICIPANTS


			}
			else
			{
				// The open path computes the same four tables. The REALIZATION query creates temp,
				// and the other three are filled into it by name.
				select = " AVG(CONVERT(decimal,DATEDIFF(s, WFACTIVITY_INST.DATE_OPEN,WFACTIVITY_INST.DATE_CLOSE))) AS RESULTAT ";
				query = " SELECT WFACTIVITY.ID_PARTICIPANT as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", " + select + " FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY " +
					"  AND WFACTIVITY_INST.DATE_CLOSE IS NOT NULL ";
				// The 68-year guard is added before the date clauses, and its NULL behavior
				// already excludes activities that are not closed.
				query += " AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_CLOSE <= @DATE_TO ";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_CLOSE >= @DATE_FROM ";
				}
				Hashtable queryParams = new Hashtable(){
														{"@DATE_FROM", dateFrom},
														{"@DATE_TO", dateTo}
													  };
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
					"  AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL " +
					"  GROUP BY  WFACTIVITY.id_participant ORDER BY WFACTIVITY.ID_PARTICIPANT ";

				temp = DataAccess.ExecuteQuery(query, queryParams, "REALIZATION"); //REALIZATION

				queryParams.Clear();
				query = " SELECT WFACTIVITY.ID_PARTICIPANT as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", " + select + " FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY";
				query += " AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_CLOSE <= @DATE_TO";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_CLOSE >= @DATE_FROM";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
					"   AND WFACTIVITY_INST.DATE_CLOSE IS NOT NULL AND WFACTIVITY_INST.DATE_OPEN IS NOT NULL " +
					"   AND (WFACTIVITY_INST.DATE_LIMIT>=WFACTIVITY_INST.DATE_CLOSE OR WFACTIVITY_INST.DATE_LIMIT IS NULL) " +
					" GROUP BY  WFACTIVITY.ID_PARTICIPANT ORDER BY WFACTIVITY.ID_PARTICIPANT ";

				DataAccess.FillTableFromQuery(query, queryParams, temp, "REALIZATION2");

				// select switches to the assign-to-close span before the ACCEPTED queries, so the
				// two REALIZATION queries above must run first because they use the earlier value.
				select =" AVG(CONVERT(decimal, DATEDIFF(s, WFACTIVITY_INST.DATE_ASSIGN,WFACTIVITY_INST.DATE_CLOSE))) AS RESULTAT ";
				queryParams.Clear();
				query = " SELECT WFACTIVITY.ID_PARTICIPANT as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", " + select + " FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
					"  AND WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE";
				query += " AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_ASSIGN <= @DATE_TO " +
							" AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_OPEN >= @DATE_FROM";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP BY WFACTIVITY.ID_PARTICIPANT ORDER BY WFACTIVITY.ID_PARTICIPANT ";

				DataAccess.FillTableFromQuery(query, queryParams, temp, "ACCEPTED");

				queryParams.Clear();
				query = " SELECT WFACTIVITY.id_participant as " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", " + select + " FROM WFPROCESS_INST , WFACTIVITY, WFACTIVITY_INST, WFPROCESS " +
					"  WHERE WFPROCESS_INST.ID_PROCESS= WFPROCESS.ID_PROCESS" +
					"  AND WFPROCESS_INST.ID_PROCESS_inst=WFACTIVITY_INST.ID_PROCESS_inst " +
					"  AND WFACTIVITY.ID_PROCESS = WFACTIVITY_INST.ID_PROCESS" +
					"  and WFACTIVITY.ID_ACTIVITY = WFACTIVITY_INST.ID_ACTIVITY AND WFACTIVITY_INST.ID_PROCESS=WFACTIVITY.ID_PROCESS " +
					"  AND WFACTIVITY_INST.DATE_ASSIGN<=WFACTIVITY_INST.DATE_CLOSE ";
				query += " AND DATEDIFF(yy, WFACTIVITY_INST.DATE_OPEN, WFACTIVITY_INST.DATE_CLOSE) < 68";
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_ASSIGN <= @DATE_TO AND WFACTIVITY_INST.DATE_OPEN <= @DATE_TO";
				}
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFACTIVITY_INST.DATE_OPEN >= @DATE_FROM";
				}
				queryParams.Add("@DATE_FROM", dateFrom);
				queryParams.Add("@DATE_TO", dateTo);
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " AND (WFACTIVITY_INST.DATE_LIMIT>=WFACTIVITY_INST.DATE_CLOSE " +
					" Or WFACTIVITY_INST.DATE_LIMIT IS NULL) " +
					" GROUP BY  WFACTIVITY.Id_Participant ORDER BY WFACTIVITY.ID_PARTICIPANT ";

				DataAccess.FillTableFromQuery(query, queryParams, temp, "ACCEPTED2");

				queryParams.Clear();
				query = " SELECT WFPARTICIPANT.ID_PARTICIPANT AS " + DataAccess.DbmsNativeSql.EncloseReservedKeyword("ID") + ", WFPARTICIPANT.NAME AS NAME,WFPROCESS.NAME  AS PROCESSNAME,  'N' as r3 " +
					"  	FROM WFPROCESS_PARTICIPANT, WFPROCESS, WFPROCESS_INST , WFPARTICIPANT " +
					"      WHERE WFPROCESS.ID_PROCESS = WFPROCESS_PARTICIPANT.ID_PROCESS " +
					"     AND WFPARTICIPANT.ID_PARTICIPANT=WFPROCESS_PARTICIPANT.ID_PARTICIPANT" +
					"	AND WFPROCESS_INST.id_process= WFPROCESS.id_process ";
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP BY WFPARTICIPANT.ID_PARTICIPANT, WFPARTICIPANT.NAME,WFPROCESS.NAME,  WFPARTICIPANT.GLOBAL_SCOPE " +
					" ORDER BY WFPARTICIPANT.ID_PARTICIPANT ";
				// The participant query reuses the Hashtable cleared before it, which holds only
				// the filter's entries.
				participants = DataAccess.ExecuteQuery(query, queryParams, "PARTICIPANTS");
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			// The merge and disposal are the same as in the other per-participant reports: the
			// final DataSet is built after commit, and the intermediate sets are disposed.
			DataSet result = BuildFinalDataSet(participants, temp, true, false);
			participants.Dispose();
			temp.Dispose();

			return result;
		}
		#endregion 

		#region Get Results For Top Process
		/// <summary>
		/// Returns the processes with the most instances opened in the period.
		/// </summary>
		/// <param name="filterCriterias"></param>
		/// <param name="dateFrom"></param>
		/// <param name="dateTo"></param>
		/// <param name="nbOfTopProcess"></param>
		/// <param name="isProcessSupervisorWithLimitedAccessRight"></param>
		/// <param name="sqlQueryProcessInstancesForSupervisor"></param>
		/// <returns></returns>
		public DataSet GetResultsForTopProcess(FilterCriteriaCollection filterCriterias,
			DateTime dateFrom, DateTime dateTo, int nbOfTopProcess, bool isProcessSupervisorWithLimitedAccessRight, string sqlQueryProcessInstancesForSupervisor)
		{
			bool inTransaction = !DataAccess.IsActiveTransaction;
			if(inTransaction) { DataAccess.BeginTransaction(IsolationLevel.ReadUncommitted); }
			DataSet result;
			try
			{
			// nbOfTopProcess is an int, so ToString produces only digits and a sign, and TOP 0
			// returns no rows. The innermost query groups by process id, instance name and process
			// name. The middle query counts those groups per process name, and the outer query
			// keeps the first N by that count. Instances of one process that share a name form one
			// group: three instances named "Order" and one named "Refund" give 2.
			string query = " SELECT TOP " + nbOfTopProcess.ToString() + " RES AS RES, t2.n2 FROM ( " +
				" SELECT  T1.n2 as n2, COUNT(T1.reslt) AS res FROM (" +
				"   SELECT WFPROCESS_INST.ID_PROCESS, WFPROCESS_INST.NAME as n1, WFPROCESS.NAME as n2, Count(*) as reslt" +
				"   FROM WFPROCESS_INST, WFPROCESS" +
				"   WHERE WFPROCESS_INST.ID_PROCESS=WFPROCESS.ID_PROCESS ";
			if(isProcessSupervisorWithLimitedAccessRight)
			{
				if(dateFrom != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_OPEN >= " + DataAccess.DbmsNativeSql.FormatDateTime(dateFrom) + " ";
				}
				if(dateTo != DateTime.MinValue)
				{
					query = query + " AND WFPROCESS_INST.DATE_OPEN <= " + DataAccess.DbmsNativeSql.FormatDateTime(dateTo) + " ";
				}
				query += Reports.Helper.BuildFilterCriterias(DataAccess.ProviderName, filterCriterias, "AND");
				query = query + " AND WFPROCESS_INST.ID_PROCESS_INST IN (" + sqlQueryProcessInstancesForSupervisor + ") ";
				query += " GROUP BY  WFPROCESS_INST.ID_PROCESS, WFPROCESS_INST.NAME, WFPROCESS.NAME) T1 ";
				// ORDER BY RES DESC belongs to the outer query, so it decides which N rows TOP
				// keeps. Ties at the cut-off have no further ordering, so which of the tied
				// processes appears is left to the database.
				query += " GROUP BY T1.n2 ) T2  ORDER BY RES DESC ";
				// The result table is named RESULT and holds RES, the count, and n2, the process
				// name.
				result = DataAccess.ExecuteQueryDirect(query, "RESULT"); //RESULT
			}
			else
			{
				Hashtable queryParams = new Hashtable();
				if(dateFrom != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_OPEN >= @DATE_FROM ";
					queryParams.Add("@DATE_FROM", dateFrom);
				}
				if(dateTo != DateTime.MinValue)
				{
					query += " AND WFPROCESS_INST.DATE_OPEN <= @DATE_TO ";
					queryParams.Add("@DATE_TO", dateTo);
				}
				query += DataAccess.BuildFilterCriterias(queryParams, filterCriterias, "AND");
				query += " GROUP BY WFPROCESS_INST.ID_PROCESS, WFPROCESS_INST.NAME, WFPROCESS.NAME) T1 ";
				query += " GROUP BY T1.n2 ) T2  ORDER BY RES DESC ";
				// The open path runs the same nested query with @ date parameters and returns a
				// table of the same shape under the same name.
				result = DataAccess.ExecuteQuery(query, queryParams, "RESULT"); //RESULT
			}
			}
			finally
			{
			if(inTransaction) { DataAccess.CommitTransaction(); }
			}
			return result;
		}
		#endregion
	}
}
