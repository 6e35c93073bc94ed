/*
 * Builds and runs report queries over workflow process instances through one
 * Selnotec.My.Data.DataAccess held in dataAccessDataReports, which every constructor fills and the
 * overridden parentDataAccessLogManager property reads and replaces. GetAllSubState lists
 * data-dictionary states with a fixed ranking. GetRequestsCount and GetRequests assemble SQL text
 * for process instances: for supervisors with limited rights, values are inlined as literals;
 * otherwise they are sent as named parameters. On SQL Server, when no transaction is already open,
 * both query methods run inside a read-uncommitted transaction that is committed in a finally
 * block, so a caller's own transaction is left alone. GetRequests then reads open tasks and copies
 * their values into the paged main table by primary-key lookup.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace Selnotec.Workflow.Reports
{
	/// <summary>
	/// Report manager whose connection lives in dataAccessDataReports and is exposed to the
	/// ReportManager base through the overridden parentDataAccessLogManager property.
	/// </summary>
	public class DataReportManager : ReportManager
	{
		/// <summary>
		/// Connection used by every query method. It stays null until a constructor or the property
		/// setter assigns it, and the methods dereference it without checking.
		/// </summary>
		internal Selnotec.My.Data.DataAccess dataAccessDataReports;
	
		#region  Construtors  
		
		
		/// <summary>
		/// Initializing DataAccess object
		/// </summary>
		/// <param name="providerName">Provider Name</param>
		/// <param name="connectionString">Connection string</param>
		public DataReportManager(string providerName,string connectionString) : this(new Selnotec.My.Data.DataAccess(providerName,connectionString))
		{
			
		}
		
		/// <summary>
		/// Stores the given DataAccess through the property setter, which writes
		/// dataAccessDataReports. The provider/connection-string constructor chains here after
		/// creating its own DataAccess.
		/// </summary>
		public DataReportManager(Selnotec.My.Data.DataAccess parentDataAccess)
		{
			parentDataAccessLogManager = parentDataAccess;
		}
		
		/// <summary>
		/// Initializing DataAccess object
		/// </summary>
		/// <param name="providerNames">Provider Names</param>
		/// <param name="connectionStrings">Connection strings</param>
		public DataReportManager(Selnotec.My.Collections.KeyedList providerNames,Selnotec.My.Collections.KeyedList connectionStrings,bool useDistributedDatabaseSource)
		{
			
			// Uses entry 1 only when distributed sources are requested and there are at least two
			// connection strings; otherwise entry 0. Example: flag true, Count 2 picks
			// providerNames[1] and connectionStrings[1]; flag true, Count 1 falls back to entry 0.
			// Only connectionStrings.Count is checked, so providerNames needs at least as many
			// entries.
			if ((useDistributedDatabaseSource && connectionStrings.Count > 1)){
				dataAccessDataReports = new Selnotec.My.Data.DataAccess(System.Convert.ToString(providerNames[1]),System.Convert.ToString(connectionStrings[1]));
			}
			else{
				dataAccessDataReports = new Selnotec.My.Data.DataAccess(System.Convert.ToString(providerNames[0]),System.Convert.ToString(connectionStrings[0]));
			}
		}
		#endregion
		
		
		#region  Accessors  
		/// <summary>
		/// Setting parent data access object
		/// </summary>
		internal override Selnotec.My.Data.DataAccess parentDataAccessLogManager{
			// Getter and setter both go straight to dataAccessDataReports, so setting the property
			// swaps the connection that later queries use.
			get{
				return dataAccessDataReports;
			}
			set{
				dataAccessDataReports = value;
			}
		}
		#endregion

		#region  Methods  
		
		
		/// <summary>
		/// Returns a STATENAME table holding a synthetic START row plus one row per matching
		/// dictionary entry, each ranked by StateNumber and returned in descending rank order.
		/// </summary>
		public DataTable GetAllSubState()
		{
			string strSql = null;
			DataSet ds = null;
			DataRow dtr = null;
			DataTable dtb = new DataTable();
			string tmpStateName = "";
			
			
			// Reads only system PROCESS entries whose publishing state is one of the three listed
			// values.
			strSql = "SELECT DataSetName, DataSetInstanceName, Name FROM DataDictionary Where (PublishingState = 'PUBLISHED'or  PublishingState = 'INTERMEDIARY' or PublishingState = 'TOPUBLISH' )  and UsageFlag='SYS' and GroupName= 'PROCESS' ORDER BY DataSetInstanceName,Name";
			
			// Replaces the table created at the declaration. StateNumber is Int32, so the later
			// sort is numeric rather than textual.
			dtb = new DataTable("STATENAME");
			dtb.Columns.Add("DataSetName",System.Type.GetType("System.String"));
			dtb.Columns.Add("DataSetInstanceName",System.Type.GetType("System.String"));
			dtb.Columns.Add("Name",System.Type.GetType("System.String"));
			dtb.Columns.Add("StateNumber",System.Type.GetType("System.Int32"));
			
			ds = dataAccessDataReports.ExecuteQuery(strSql,"STATENAME");
			
			// START is added before the query rows with rank 3, so after the descending sort it
			// lands between TO RESOLVE (4) and REQUEST (2).
			dtr = dtb.NewRow();
			dtr["DataSetName"] = "START";
			dtr["DataSetInstanceName"] = "";
			dtr["Name"] = "START";
			dtr["StateNumber"] = 3;
			dtb.Rows.Add(dtr);
			
			foreach(DataRow row in ds.Tables["STATENAME"].Rows) {
				
				dtr = dtb.NewRow();
				// The display name is DataSetName and DataSetInstanceName joined by a colon, with
				// "" passed as the fallback for each field. For example, WORKPROCESS and PENDING
				// give WORKPROCESS:PENDING.
				tmpStateName = Selnotec.My.Data.DataAccess.GetFieldValue(row,"DataSetName","").ToString() + ":" + Selnotec.My.Data.DataAccess.GetFieldValue(row,"DataSetInstanceName","").ToString();
				dtr["DataSetName"] = Selnotec.My.Data.DataAccess.GetFieldValue(row,"DataSetName","").ToString();
				dtr["DataSetInstanceName"] = Selnotec.My.Data.DataAccess.GetFieldValue(row,"DataSetInstanceName","").ToString();
				dtr["Name"] = tmpStateName;
				// Matching is exact and case-sensitive. Any name not listed gets rank 0 and
				// therefore ends up after all ranked rows.
				switch (tmpStateName) {
					case "WORKPROCESS:REQUEST":
						dtr["StateNumber"] = 2;
						break;
					case "WORKPROCESS:WORKPACKAGE":
						dtr["StateNumber"] = 1;
						break;
					case "WORKPROCESS:TO RESOLVE":
						dtr["StateNumber"] = 4;
						break;
					case "WORKPROCESS:PENDING":
						dtr["StateNumber"] = 5;
						break;
					default:
						dtr["StateNumber"] = 0;
						break;
				}
				dtb.Rows.Add(dtr);
			}
			// ToTable copies rows in view order, so the returned table is already ordered: 5
			// PENDING, 4 TO RESOLVE, 3 START, 2 REQUEST, 1 WORKPACKAGE, then every rank-0 row.
			dtb.DefaultView.Sort = "StateNumber DESC";
			//Return the sorted DataTable
			return dtb.DefaultView.ToTable();
		} //GetAllSubState
		
		
		/// <summary>
		/// Counts process instances under the same process-name, filter, supervisor and
		/// relevant-data conditions that GetRequests uses. 0 is passed as the fallback value when
		/// reading the scalar.
		/// </summary>
		public System.Int32 GetRequestsCount(string processName,Selnotec.My.Data.FilterCriteriaCollection filterCriterias,string conditionOnRelevantData,System.Collections.Hashtable parametersRelevantData,bool isProcessSupervisorWithLimitedAccessRight,string sqlQueryProcessInstancesForSupervisor)
		{
			//Declare all locale variable
			System.Text.StringBuilder strSql = new System.Text.StringBuilder();
			Hashtable objParams = null;
			int total = 0;
			bool mustCommit;
			
			// A transaction is opened only when none is active. mustCommit records this so the
			// finally block commits only what this method began; providers other than SQL Server
			// run without one.
			mustCommit = ! dataAccessDataReports.IsActiveTransaction;
			if (mustCommit && dataAccessDataReports.ProviderDbms == Selnotec.My.Data.Dbms.SqlServer) {
				dataAccessDataReports.BeginTransaction(IsolationLevel.ReadUncommitted);
			}
			try {
			strSql.Append("SELECT Count(*) ");
			strSql.Append("FROM PROCESSINSTANCE PRI ");
			strSql.Append("CROSS APPLY FORMPROCESSINSTANCE FPI ");
			strSql.Append("WHERE (PRI.PROCEXEINST_KEY = FPI.PROCEXEINST_KEY) ");
			
			// The supervisor path inlines values as literals, with single quotes doubled, and runs
			// the text through ExecuteScalarDirect. The other path binds @ProcessName and filter
			// values as parameters.
			if (isProcessSupervisorWithLimitedAccessRight){
				if (!string.IsNullOrEmpty(processName)) {
					strSql.Append("    AND PRI.PROCESSNAME = '" + processName.Replace("'","''") + "'");
				}
				else {
					// With no process name given, the query is limited to names of published
					// system PROCESS entries in Dictionary that do not start with SYS$.
					strSql.Append("    AND PRI.PROCESSNAME IN (");
					strSql.Append("            SELECT Name ");
					strSql.Append("            FROM Dictionary ");
					strSql.Append("            WHERE (");
					strSql.Append("                B2KType='PROCESS' ");
					strSql.Append("                AND PublishingState='PUBLISHED'");
					strSql.Append("                AND UsageFlag='SYS'");
					strSql.Append("                AND Name NOT LIKE 'SYS$%'");
					strSql.Append("            )) ");
				}
				// Helper.BuildFilterCriterias returns null when no criterion applies, and
				// Append(null) adds nothing. It skips criteria with an empty Name, or with a null
				// value when a value is required. The first applied criterion is prefixed with AND
				// and later ones with " AND".
				strSql.Append(Helper.BuildFilterCriterias(dataAccessDataReports.ProviderName,filterCriterias,"AND"));
				// The supervisor query text is inserted verbatim after IN, so it has to be a
				// complete parenthesised subquery or value list.
				strSql.Append(" AND PI_UUID in " + sqlQueryProcessInstancesForSupervisor + " ");
				if (!string.IsNullOrEmpty(conditionOnRelevantData)){
					strSql.Append(" AND " + conditionOnRelevantData);
				}
				total = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dataAccessDataReports.ExecuteScalarDirect(strSql.ToString()),0);
			}
			else{
				objParams = new Hashtable();
				// LIKE with "%" matches every process name when none is given. A supplied name
				// containing % or _ acts as a pattern, not a literal.
				strSql.Append("    AND PRI.PROCESSNAME LIKE @ProcessName ");
				if (!string.IsNullOrEmpty(processName)){
					objParams.Add("@ProcessName",processName);
				}
				else{
					objParams.Add("@ProcessName","%");
				}
				// objParams is passed in as well, and the same table is merged below and sent with
				// the query.
				strSql.Append(dataAccessDataReports.BuildFilterCriterias(objParams,filterCriterias,"AND"));
				if (!string.IsNullOrEmpty(conditionOnRelevantData)){
					strSql.Append(" AND " + conditionOnRelevantData);
				}
				// MergeHashtables copies both tables into a new one with Hashtable.Add. A key
				// present in both, such as a second @ProcessName, therefore throws
				// ArgumentException, and a null parametersRelevantData throws when its keys are
				// enumerated.
				objParams = Helper.MergeHashtables(objParams,parametersRelevantData);
				total = Selnotec.My.Data.DataAccess.GetInt32FieldValue(dataAccessDataReports.ExecuteScalar(strSql.ToString(),objParams),0);
			}
			
			} finally {
			// The commit is skipped when this call did not open the transaction. An exception from
			// the query still reaches the caller once the commit has run.
			if (mustCommit && dataAccessDataReports.ProviderDbms == Selnotec.My.Data.Dbms.SqlServer) {
				dataAccessDataReports.CommitTransaction();
			}
			}
			return total;
		} //GetRequestsCount

		/// <summary>
		/// Returns a DataSet whose paged AYNT_MAIN_TABLE lists process instances. PI_UUID and
		/// INSTANCEDATA are renamed, and one column is added per selected data name found in
		/// AYNT_PROC_DICO, filled from open TASK rows.
		/// </summary>
		public System.Data.DataSet GetRequests(string processName,Selnotec.My.Data.FilterCriteriaCollection filterCriterias,DataSet dataSetProcessData,StringCollection selectedData,string conditionOnRelevantData,Hashtable parametersRelevantData,string sortBy,string sortOrder,int pageNumber,int pageSize,bool isProcessSupervisorWithLimitedAccessRight,string sqlQueryProcessInstancesForSupervisor)
		{
			//Declare all locale variable
			string strSelect = string.Empty;
			string strFrom = string.Empty;
			string strFilterCriterias = string.Empty;
			string strSqlOrderByClause = null;
			StringBuilder strSql = null;
			int tmpCounter = 0;
			bool isFirst = false;
			bool isNotSpecific = false;
			bool mustCommit;
			Hashtable objParams = null;
			DataSet dsResult = null;
			DataSet dsTmp = null;
			DataRow dtrTmp = null;
			DataView dtvTmp = null;
			
			// Same transaction rule as in GetRequestsCount: it is opened only on SQL Server with
			// no active transaction, and committed in the finally block.
			mustCommit = ! dataAccessDataReports.IsActiveTransaction;
			if (mustCommit && dataAccessDataReports.ProviderDbms == Selnotec.My.Data.Dbms.SqlServer) {
				dataAccessDataReports.BeginTransaction(IsolationLevel.ReadUncommitted);
			}
			try {
			
			strSelect = "SELECT PRI.PROCESSINSTANCE_KEY AS ID";
			
			// Four sort keys map to fixed columns. Any sortOrder other than exactly "ASC"
			// (case-sensitive) sorts descending. Example: PROCESSINSTANCE.INSTANCESTATUS with
			// "asc" yields ORDER BY PRI.INSTANCESTATUS DESC, PRI.PI_MODIFDATE DESC.
			if (sortBy == "ID"){
				strSqlOrderByClause = " ORDER BY PRI.PROCEXEINST_KEY " + (sortOrder.Equals("ASC") ? "ASC" : "DESC");
			}
			else if (sortBy == "PROCESSINSTANCE.PROCESSNAME"){
				strSqlOrderByClause = " ORDER BY PRI.PROCESSNAME " + (sortOrder.Equals("ASC") ? "ASC" : "DESC");
			}
			else if (sortBy == "PROCESSINSTANCE.INSTANCESTATUS"){
				strSqlOrderByClause = " ORDER BY PRI.INSTANCESTATUS " + (sortOrder.Equals("ASC") ? "ASC" : "DESC") + ", PRI.PI_MODIFDATE " + (sortOrder.Equals("ASC") ? "ASC" : "DESC");
			}
			else if (sortBy == "PROCESSINSTANCE.PI_MODIFDATE"){
				strSqlOrderByClause = " ORDER BY PRI.PI_MODIFDATE " + (sortOrder.Equals("ASC") ? "ASC" : "DESC") + ", PRI.INSTANCESTATUS " + (sortOrder.Equals("ASC") ? "ASC" : "DESC");
			}
			else{
				// Any other sortBy is treated as a data name. isNotSpecific switches to the nested
				// query built further down, and the entry's type in AYNT_PROC_DICO picks the value
				// column to sort on.
				isNotSpecific = true;
				dtvTmp = dataSetProcessData.Tables["AYNT_PROC_DICO"].DefaultView;
				// Quotes are doubled for the DataView filter expression. The filter is cleared
				// afterwards because this is the table's shared DefaultView, which is reused for
				// the selected columns.
				dtvTmp.RowFilter = "Name = '" + sortBy.Replace("'","''") + "'";
				if (dtvTmp.Count > 0){
					if (dtvTmp[0]["type"].ToString() == "INTEGER"){
						strSelect = strSelect + ", FORMPROCESSINSTANCE.AYNT_INT$VALUE";
						// Oracle gets INNER JOIN and other providers LEFT JOIN; strFrom keeps the
						// choice for the nested query text.
						if (dataAccessDataReports.ProviderDbms == Selnotec.My.Data.Dbms.Oracle){
							strFrom = "INNER JOIN";
						}
						else{
							strFrom = "LEFT JOIN";
						}
						strSqlOrderByClause = " ORDER BY AYNT_INT$VALUE " + (sortOrder.Equals("ASC") ? "ASC" : "DESC");
					}
					else if (dtvTmp[0]["type"].ToString() == "DATETIME"){
						strSelect = strSelect + ", FORMPROCESSINSTANCE.AYNT_DATETIME$VALUE";
						if (dataAccessDataReports.ProviderDbms == Selnotec.My.Data.Dbms.Oracle){
							strFrom = "INNER JOIN";
						}
						else{
							strFrom = "LEFT JOIN";
						}
						strSqlOrderByClause = " ORDER BY AYNT_DATETIME$VALUE " + (sortOrder.Equals("ASC") ? "ASC" : "DESC");
					}
					else{
						strSelect = strSelect + ", FORMPROCESSINSTANCE.AYNT_TXT$VALUE";
						if (dataAccessDataReports.ProviderDbms == Selnotec.My.Data.Dbms.Oracle){
							strFrom = "INNER JOIN";
						}
						else{
							strFrom = "LEFT JOIN";
						}
						strSqlOrderByClause = " ORDER BY AYNT_TXT$VALUE " + (sortOrder.Equals("ASC") ? "ASC" : "DESC");
					}
				}
				else{
					// A data name missing from the dictionary sorts on the text value column, the
					// same as an entry of unrecognised type.
					strSelect = strSelect + ", FORMPROCESSINSTANCE.AYNT_TXT$VALUE";
					if (dataAccessDataReports.ProviderDbms == Selnotec.My.Data.Dbms.Oracle){
						strFrom = "INNER JOIN";
					}
					else{
						strFrom = "LEFT JOIN";
					}
					strSqlOrderByClause = " ORDER BY AYNT_TXT$VALUE " + (sortOrder.Equals("ASC") ? "ASC" : "DESC");
				}
				dtvTmp.RowFilter = string.Empty;
			}
			
			strSql = new StringBuilder();
			
			strSql.Append(strSelect);
			strSql.Append(",PRI.PROCEXEINST_KEY ");
			strSql.Append(",PRI.PROCESSNAME ");
			strSql.Append(",PRI.INSTANCESTATUS ");
			strSql.Append(",PRI.INSTANCEDATA ");
			strSql.Append(",PRI.PI_UUID ");
			strSql.Append(",PRI.PI_CREATDATE ");
			strSql.Append(",PRI.PI_MODIFDATE ");
			strSql.Append(",PRI.PI_SECURLEVEL ");
			strSql.Append(",PRI.PIDATAORIGIN ");
			// Form-instance columns are selected only when sorting by a data name.
			if (isNotSpecific){
				strSql.Append(",FORMPROCESSINSTANCE.FORMPROCINST_KEY ");
				strSql.Append(",FORMPROCESSINSTANCE.AYNT_TXT$TEMPLATENAME ");
				strSql.Append(",FORMPROCESSINSTANCE.AYNT_TXT$ORIGINCARDREF ");
			}
			strSql.Append("FROM PROCESSINSTANCE PRI ");
			strSql.Append("CROSS APPLY FORMPROCESSINSTANCE FPI ");
			strSql.Append("WHERE (PRI.PROCEXEINST_KEY = FPI.PROCEXEINST_KEY) ");
			if (isNotSpecific){
				strSql.Append("LEFT JOIN");
				strSql.Append(" FORMPROCESSINSTANCE ");
				strSql.Append("ON AYNT_MAIN_TABLE.PROCEXEINST_KEY = FORMPROCESSINSTANCE.PROCEXEINST_KEY ");
			}
			
			// Inside each branch, the @SortBy or literal sortBy join condition is written first,
			// because it is only needed in the data-name case.
			if (isProcessSupervisorWithLimitedAccessRight){
				if (isNotSpecific){
					strSql.Append("ON ID = AYNT_MAIN_TABLE.PROCESSINSTANCE_KEY AND AYNT_MAIN_TABLE.PROCEXEINST_KEY = '" + sortBy.Replace("'","''") + "'");
				}
				
				if (!string.IsNullOrEmpty(processName)) {
					strSql.Append("    AND PRI.PROCESSNAME = '" + processName.Replace("'","''") + "'");
				}
				else {
					strSql.Append("    AND PRI.PROCESSNAME IN (");
					strSql.Append("            SELECT Name ");
					strSql.Append("            FROM Dictionary ");
					strSql.Append("            WHERE (");
					strSql.Append("                B2KType='PROCESS' ");
					strSql.Append("                AND PublishingState='PUBLISHED'");
					strSql.Append("                AND UsageFlag='SYS'");
					strSql.Append("                AND Name NOT LIKE 'SYS$%'");
					strSql.Append("            )) ");
				}
				strFilterCriterias = Helper.BuildFilterCriterias(dataAccessDataReports.ProviderName,filterCriterias,"AND");
				strSql.Append(strFilterCriterias);
				strSql.Append(" AND PI_UUID in " + sqlQueryProcessInstancesForSupervisor + " ");
				if (!string.IsNullOrEmpty(conditionOnRelevantData)){
					strSql.Append(" AND " + conditionOnRelevantData);
				}
				// For a fixed sort key the query runs here with ORDER BY and paging. For a
				// data-name sort, execution waits until the nested text is completed below.
				if (! isNotSpecific)
				{
					strSql.Append(strSqlOrderByClause);
					dsResult = dataAccessDataReports.ExecuteQueryDirect(strSql.ToString(),"AYNT_MAIN_TABLE",pageNumber,pageSize);
				}
			}
			else{
				objParams = new Hashtable();
				if (isNotSpecific){
					strSql.Append("ON ID = AYNT_MAIN_TABLE.PROCESSINSTANCE_KEY AND AYNT_MAIN_TABLE.PROCEXEINST_KEY = @SortBy ");
					objParams.Add("@SortBy",sortBy);
				}
				strSql.Append("    AND PRI.PROCESSNAME LIKE @ProcessName ");
				if (!string.IsNullOrEmpty(processName)){
					objParams.Add("@ProcessName",processName);
				}
				else{
					objParams.Add("@ProcessName","%");
				}
				strFilterCriterias = dataAccessDataReports.BuildFilterCriterias(objParams,filterCriterias,"AND");
				strSql.Append(strFilterCriterias);
				if (!string.IsNullOrEmpty(conditionOnRelevantData)){
					strSql.Append(conditionOnRelevantData);
				}
				if (! isNotSpecific){
					strSql.Append(strSqlOrderByClause);
					objParams = Helper.MergeHashtables(objParams,parametersRelevantData);
					dsResult = dataAccessDataReports.ExecuteQuery(strSql.ToString(),objParams,"AYNT_MAIN_TABLE",pageNumber,pageSize);
				}
			}
			
			if (isNotSpecific){
				strSql.Append(") AS AYNT_MAIN_TABLE ");
				strSql.Append(strFrom);
				strSql.Append(",PROCESSINSTANCE.PROCEXEINST_KEY ");
				strSql.Append(",PROCESSINSTANCE.PROCESSNAME ");
				strSql.Append(",PROCESSINSTANCE.INSTANCESTATUS ");
				strSql.Append(",PROCESSINSTANCE.INSTANCEDATA ");
				strSql.Append(",PROCESSINSTANCE.PI_UUID ");
				strSql.Append(",PROCESSINSTANCE.PI_CREATDATE ");
				strSql.Append(",PROCESSINSTANCE.PI_MODIFDATE ");
				strSql.Append(",PROCESSINSTANCE.PI_SECURLEVEL ");
				strSql.Append(",PROCESSINSTANCE.PIDATAORIGIN ");
				strSql.Append("FROM PROCESSINSTANCE PRI ");
				strSql.Append("CROSS APPLY FORMPROCESSINSTANCE FPI ");
				strSql.Append("WHERE (PRI.PROCEXEINST_KEY = FPI.PROCEXEINST_KEY) ");
				if (isProcessSupervisorWithLimitedAccessRight){
					if (!string.IsNullOrEmpty(processName)) {
						strSql.Append("    AND PRI.PROCESSNAME = '" + processName.Replace("'","''") + "'");
					}
					else {
						strSql.Append("    AND PRI.PROCESSNAME IN (");
						strSql.Append("            SELECT Name ");
						strSql.Append("            FROM Dictionary ");
						strSql.Append("            WHERE (");
						strSql.Append("                B2KType='PROCESS' ");
						strSql.Append("                AND PublishingState='PUBLISHED'");
						strSql.Append("                AND UsageFlag='SYS'");
						strSql.Append("                AND Name NOT LIKE 'SYS$%'");
						strSql.Append("            )) ");
					}
					strSql.Append(strFilterCriterias);
					strSql.Append(" AND PI_UUID in " + sqlQueryProcessInstancesForSupervisor + " ");
					if (!string.IsNullOrEmpty(conditionOnRelevantData)){
						strSql.Append(" AND " + conditionOnRelevantData);
					}
					strSql.Append("            SELECT FORMPROCESSINSTANCE.PROCESSINSTANCE_KEY, FORMPROCESSINSTANCE.PROCEXEINST_KEY ");
					strSql.Append("            ,(CASE FORMPROCESSINSTANCE.AYNT_TXT$TEMPLATENAME IS NOT NULL ");
					strSql.Append("                WHEN 1 THEN FORMPROCESSINSTANCE.AYNT_TXT$TEMPLATENAME ");
					strSql.Append("                ELSE FORMPROCESSINSTANCE.AYNT_TXT$ORIGINCARDREF ");
					strSql.Append("             END) AS 'FirstForm' ");
					strSql.Append("            FROM PROCESSINSTANCE PRI ");
					strSql.Append("            INNER JOIN FORMPROCESSINSTANCE ON PRI.PROCEXEINST_KEY = FORMPROCESSINSTANCE.PROCEXEINST_KEY ");
					strSql.Append("WHERE (FORMPROCESSINSTANCE.NAME = '" + sortBy.Replace("'","''") + "'");
					strSql.Append(") ");
					strSql.Append(strSqlOrderByClause);
					dsResult = dataAccessDataReports.ExecuteQueryDirect(strSql.ToString(),"AYNT_MAIN_TABLE",pageNumber,pageSize);
				}else{
					strSql.Append("    AND PRI.PROCESSNAME LIKE @ProcessName ");
					strSql.Append(strFilterCriterias);
					if (!string.IsNullOrEmpty(conditionOnRelevantData)){
						strSql.Append(conditionOnRelevantData);
					}
					strSql.Append("            SELECT FORMPROCESSINSTANCE.PROCESSINSTANCE_KEY, FORMPROCESSINSTANCE.PROCEXEINST_KEY ");
					strSql.Append("            ,(CASE FORMPROCESSINSTANCE.AYNT_TXT$TEMPLATENAME IS NOT NULL ");
					strSql.Append("                WHEN 1 THEN FORMPROCESSINSTANCE.AYNT_TXT$TEMPLATENAME ");
					strSql.Append("                ELSE FORMPROCESSINSTANCE.AYNT_TXT$ORIGINCARDREF ");
					strSql.Append("             END) AS 'FirstForm' ");
					strSql.Append("            FROM PROCESSINSTANCE PRI ");
					strSql.Append("            INNER JOIN FORMPROCESSINSTANCE ON PRI.PROCEXEINST_KEY = FORMPROCESSINSTANCE.PROCEXEINST_KEY ");
					strSql.Append("WHERE (FORMPROCESSINSTANCE.NAME = @SortBy");
					strSql.Append(") ");
					strSql.Append(strSqlOrderByClause);
					objParams = Helper.MergeHashtables(objParams,parametersRelevantData);
					dsResult = dataAccessDataReports.ExecuteQuery(strSql.ToString(),objParams,"AYNT_MAIN_TABLE",pageNumber,pageSize);
				}
				// Removes the second column of the nested result, which in the SELECT list built
				// from strSelect is the sort value column.
				dsResult.Tables["AYNT_MAIN_TABLE"].Columns.RemoveAt(1);
			}
			
			// Renames the columns for callers as SerialNumber and STATENAME; both columns have to
			// exist in the result or these lines throw.
			dsResult.Tables["AYNT_MAIN_TABLE"].Columns["PI_UUID"].ColumnName = "SerialNumber";
			dsResult.Tables["AYNT_MAIN_TABLE"].Columns["INSTANCEDATA"].ColumnName = "STATENAME";
			
			// The second batch reads DATASET rows for the loaded instances, with a task-name
			// value, and then all open TASK rows, into one TasksTable.
			strSql = new StringBuilder();
			strSql.Append("SELECT UUID ");
			strSql.Append("            ,DATASETINSTANCENAME ");
			strSql.Append("            ,DATASETNAME ");
			strSql.Append("            ,(CASE WHEN PUBLICDATA$AYNT_TXT$TaskName IS NOT NULL ");
			strSql.Append("                THEN PUBLICDATA$AYNT_TXT$TaskName ");
			strSql.Append("                ELSE PUBLICDATA$AYNT_TEXT$TaskName ");
			strSql.Append("             END) AS TASKNAME ");
			// pageNumber and pageSize both 0 means no paging. The DATASET rows are then selected
			// again through a subquery repeating the instance filters; otherwise they are selected
			// by the IDs of the page just loaded.
			if (pageNumber == 0 && pageSize == 0){
				strSql.Append("FROM (SELECT * ");
				strSql.Append("            FROM DATASET AS DST_MAIN_TABLE ");
				strSql.Append("WHERE UUID IN ( ");
				strSql.Append("    SELECT PI_UUID ");
				strSql.Append("    FROM PROCESSINSTANCE PRI ");
				strSql.Append("CROSS APPLY FORMPROCESSINSTANCE FPI ");
				strSql.Append("WHERE (PRI.PROCEXEINST_KEY = FPI.PROCEXEINST_KEY) ");
				if (isProcessSupervisorWithLimitedAccessRight){
					if (!string.IsNullOrEmpty(processName)) {
						strSql.Append("    AND PRI.PROCESSNAME = '" + processName.Replace("'","''") + "'");
					}
					else {
						strSql.Append("    AND PRI.PROCESSNAME IN (");
						strSql.Append("            SELECT Name ");
						strSql.Append("            FROM Dictionary ");
						strSql.Append("            WHERE (");
						strSql.Append("                B2KType='PROCESS' ");
						strSql.Append("                AND PublishingState='PUBLISHED'");
						strSql.Append("                AND UsageFlag='SYS'");
						strSql.Append("                AND Name NOT LIKE 'SYS$%'");
						strSql.Append("            )) ");
					}
					strSql.Append(strFilterCriterias);
					strSql.Append(" AND PI_UUID in " + sqlQueryProcessInstancesForSupervisor + " ");
					if (!string.IsNullOrEmpty(conditionOnRelevantData)){
						strSql.Append(" AND " + conditionOnRelevantData);
					}
				}else{
					strSql.Append("    AND PRI.PROCESSNAME LIKE @ProcessName ");
					strSql.Append(strFilterCriterias);
					if (!string.IsNullOrEmpty(conditionOnRelevantData)){
						strSql.Append(conditionOnRelevantData);
					}
				}
				strSql.Append(")) ");
			}else{
				strSql.Append("            FROM (SELECT * ");
				strSql.Append("            FROM DATASET AS DST_MAIN_TABLE ");
				strSql.Append("            WHERE DST_MAIN_TABLE.UUID IN ( ");
				
				// Lists the loaded IDs as a UNION ALL chain, with -1 passed as the fallback for a
				// missing ID. Example: IDs 17 and 18 give "SELECT 17 UNION ALL SELECT 18".
				if (dsResult.Tables["AYNT_MAIN_TABLE"].Rows.Count > 0)
				{
					tmpCounter = 1;
					isFirst = true;
					foreach(DataRow row in dsResult.Tables["AYNT_MAIN_TABLE"].Rows) {
						if (tmpCounter == 1)
						{
							if (isFirst)
							{
								isFirst = false;
								strSql.Append("SELECT ");
							}
							else
							{
								strSql.Append("UNION ALL SELECT ");
							}
							strSql.Append(Selnotec.My.Data.DataAccess.GetInt32FieldValue(row,"ID",-1));
						}
						else{
							strSql.Append(" UNION ALL SELECT " + Selnotec.My.Data.DataAccess.GetInt32FieldValue(row,"ID",-1));
						}
						if (tmpCounter == 1000){
							tmpCounter = 1;
						}
						else{
							tmpCounter += 1;
						}
					}
					strSql.Append(")");
				}
				else{
					// With an empty page, the IN list selects by process-name pattern instead.
					// objParams is created here only when the supervisor path left it null, so
					// @ProcessName always has a value.
					strSql.Append("    SELECT PROCEXEINST_KEY FROM PROCESSINSTANCE WHERE PROCESSNAME LIKE @ProcessName) ");
					if (objParams == null){
						objParams = new Hashtable();
						objParams.Add("@ProcessName",string.IsNullOrEmpty(processName) ? "%" : processName);
					}
				}
				strSql.Append(") ");
			}
			
			dtvTmp = dataSetProcessData.Tables["AYNT_PROC_DICO"].DefaultView;
			isFirst = true;
			strSql.Append("AS DST_FILTERED ");
			// Each selected name found in AYNT_PROC_DICO is added to the IN list and gets an empty
			// result column: Double for INTEGER, DateTime for DATETIME, String otherwise. Unknown
			// names are skipped. A repeated name makes Columns.Add throw DuplicateNameException.
			foreach(string col in selectedData) {
				dtvTmp.RowFilter = "Name = '" + col.Replace("'","''") + "'";
				if (dtvTmp.Count > 0){
					if (isFirst) {
						isFirst = false;
						strSql.Append("LEFT JOIN FORMPROCESSINSTANCE AS FORM_MAIN_TABLE ON FORM_MAIN_TABLE.NAME IN ('" + col.Replace("'","''") + "'");
					}
					else {
						strSql.Append(",'" + col.Replace("'","''") + "'");
					}
					if (dtvTmp[0]["type"].ToString() == "INTEGER"){
						dsResult.Tables["AYNT_MAIN_TABLE"].Columns.Add(col,System.Type.GetType("System.Double"));
					}
					else if (dtvTmp[0]["type"].ToString() == "DATETIME"){
						dsResult.Tables["AYNT_MAIN_TABLE"].Columns.Add(col,System.Type.GetType("System.DateTime"));
					}
					else{
						dsResult.Tables["AYNT_MAIN_TABLE"].Columns.Add(col,System.Type.GetType("System.String"));
					}
				}
			}
			strSql.Append(") ORDER BY PROCEXEINST_KEY");
			strSql.Append("  ");
			strSql.Append("SELECT * ");
			strSql.Append("FROM TASK ");
			strSql.Append("WHERE (CLOSINGDATE IS NULL) ");
			dtvTmp.RowFilter = string.Empty;
			
			// Parameters are sent when the call is unpaged and not by a supervisor, or when it is
			// paged but the page is empty. Example: page 2 of size 20 with 20 rows runs without
			// parameters, since the IDs are inlined.
			if ((pageNumber == 0 && pageSize == 0 && !isProcessSupervisorWithLimitedAccessRight) || (!(pageNumber == 0 && pageSize == 0) && dsResult.Tables["AYNT_MAIN_TABLE"].Rows.Count == 0)){
				dsTmp = dataAccessDataReports.ExecuteQuery(strSql.ToString(),objParams,"TasksTable");
			}else{
				dsTmp = dataAccessDataReports.ExecuteQuery(strSql.ToString(),"TasksTable");
			}
			
			// ID becomes the primary key so Rows.Find can locate an instance from a task's
			// PROCEXEINST_KEY.
			dsResult.Tables["AYNT_MAIN_TABLE"].PrimaryKey = new DataColumn[]{dsResult.Tables["AYNT_MAIN_TABLE"].Columns["ID"]};
			foreach(DataRow row in dsTmp.Tables["TasksTable"].Rows) {
				// The task's type decides which AYNT_TXT$ column supplies the value, with Customer
				// Order mapped to the template-name column.
				string strFormName = row["type"].ToString() == "Customer Order" ? "AYNT_TXT$TEMPLATENAME" : row["type"].ToString();
				// dtrTmp caches the last matched row. Consecutive tasks of the same instance reuse
				// it, and Find runs only when PROCEXEINST_KEY changes. Tasks with no matching row
				// are ignored; the target column named by WORKITEMNAME must exist.
				if (dtrTmp != null){
					if (System.Convert.ToInt32(dtrTmp["ID"]) == System.Convert.ToInt32(row["PROCEXEINST_KEY"])){
						dtrTmp[row["WORKITEMNAME"].ToString()] = row["AYNT_TXT$" + strFormName];
					}
					else{
						dtrTmp = dsResult.Tables["AYNT_MAIN_TABLE"].Rows.Find(System.Convert.ToInt32(row["PROCEXEINST_KEY"]));
						if (dtrTmp != null){
							dtrTmp[row["WORKITEMNAME"].ToString()] = row["AYNT_TXT$" + strFormName];
						}
					}
				}else{
					dtrTmp = dsResult.Tables["AYNT_MAIN_TABLE"].Rows.Find(System.Convert.ToInt32(row["PROCEXEINST_KEY"]));
					if (dtrTmp != null){
						dtrTmp[row["WORKITEMNAME"].ToString()] = row["AYNT_TXT$" + strFormName];
					}
				}
			}
			
			// dsTmp only feeds the copy loop, so it is disposed here; dsResult goes back to the
			// caller undisposed.
			dsTmp.Dispose();
			
			} finally {
			if (mustCommit && dataAccessDataReports.ProviderDbms == Selnotec.My.Data.Dbms.SqlServer) {
				dataAccessDataReports.CommitTransaction();
			}
			}
			return dsResult;
		} //GetRequests
		#endregion
	}
}
