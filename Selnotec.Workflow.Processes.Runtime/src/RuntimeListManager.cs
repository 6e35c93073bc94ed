using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// What the portal's list managers share: the data access chosen from one or two connections,
    /// the process and process data look-ups of their filter forms, and counting and paging a
    /// query.
    /// </summary>
    public abstract class RuntimeListManager : IDisposable
    {
        #region Fields

        protected readonly DataAccess dataAccess;

        private static readonly Regex SqlName = new Regex(@"^[A-Za-z_][A-Za-z0-9_\.]*$");

        #endregion

        #region Constructors

        protected RuntimeListManager(string providerName, string connectionString)
        {
            dataAccess = new DataAccess(providerName, connectionString);
        }

        protected RuntimeListManager(DataAccess dataAccess)
        {
            this.dataAccess = dataAccess;
        }

        /// <summary>
        /// With a distributed source and at least two connection strings, the second pair is used
        /// (the read-only copy); otherwise the first.
        /// </summary>
        protected RuntimeListManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
        {
            int index = useDistributedDatabaseSource && connectionStrings.Count > 1 ? 1 : 0;
            dataAccess = new DataAccess(Convert.ToString(providerNames[index]), Convert.ToString(connectionStrings[index]));
        }

        #endregion

        #region Process look-ups

        public string GetProcessName(int processId)
        {
            return DataAccess.GetStringFieldValue(dataAccess.ExecuteScalar("SELECT NAME FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS", new Hashtable { { "@ID_PROCESS", processId } }), string.Empty);
        }

        /// <summary>
        /// The newest version of the named process, -1 when there is none; test is "Y" or "N" to
        /// keep only test or only real versions, null for both.
        /// </summary>
        public int GetLastVersionProcessIdentifier(string processName, string test)
        {
            Hashtable parameters = new Hashtable { { "@NAME", processName } };
            string sql = "SELECT ID_PROCESS FROM WFPROCESS WHERE NAME=@NAME";
            if (test != null)
            {
                sql += " AND TEST=@TEST";
                parameters.Add("@TEST", test);
            }
            DataSet rows = dataAccess.ExecuteQuery(sql + " ORDER BY VERSION DESC", parameters, "WFPROCESS", 1, 1);
            return rows.Tables[0].Rows.Count == 0 ? -1 : DataAccess.GetInt32FieldValue(rows.Tables[0].Rows[0], "ID_PROCESS", -1);
        }

        public int GetLastVersionProcessIdentifier(string processName)
        {
            return GetLastVersionProcessIdentifier(processName, null);
        }

        /// <summary>
        /// The ids of every version of the named process, comma separated; empty when none.
        /// </summary>
        public string GetProcessesList(string processName)
        {
            DataSet rows = dataAccess.ExecuteQuery("SELECT ID_PROCESS FROM WFPROCESS WHERE NAME=@NAME ORDER BY ID_PROCESS", new Hashtable { { "@NAME", processName } }, "WFPROCESS");
            return JoinColumn(rows.Tables[0], "ID_PROCESS");
        }

        /// <summary>
        /// The processes of the filter list (table WFPROCESS: ID_PROCESS, NAME, DESCRIPTION), sorted
        /// on the shown column: those of the given ids, or all of them for a super user.
        /// </summary>
        public DataSet GetVisibleProcess(string processIds, bool isSuperUser, string sortColumn)
        {
            string sql = "SELECT ID_PROCESS, NAME, DESCRIPTION, VERSION FROM WFPROCESS";
            if (!isSuperUser)
                sql += " WHERE ID_PROCESS IN (" + IdList(processIds) + ")";
            return dataAccess.ExecuteQuery(sql + " ORDER BY " + SortColumn(sortColumn, "NAME") + ", VERSION", null, "WFPROCESS");
        }

        /// <summary>
        /// The process data shown in lists for a process (table WFRELDATA).
        /// </summary>
        public DataSet GetProcessDataList(int processId)
        {
            return GetProcessData(" AND PR.ID_PROCESS=@ID_PROCESS AND PR.DISP_LIST='Y'", new Hashtable { { "@ID_PROCESS", processId } });
        }

        /// <summary>
        /// The process data of the given names in any process, one row per name (table WFRELDATA).
        /// </summary>
        public DataSet GetCommonProcessDataList(List<string> dataNames)
        {
            Hashtable parameters = new Hashtable();
            return GetProcessData(" AND R.NAME IN (" + ParameterList(parameters, "NAME", dataNames) + ")", parameters);
        }

        protected DataSet GetProcessData(string condition, Hashtable parameters, string tableName = "WFRELDATA")
        {
            string sql = "SELECT R.ID_RELDATA, R.NAME, R.DESCRIPTION, R.ID_DATATYPE, PR.ID_PROCESS, PR.DISP_SIZE, PR.DISP_ORDER, PR.DISP_SEARCH" +
                         " FROM WFRELDATA R, WFPROCESS_RELDATA PR WHERE R.ID_RELDATA=PR.ID_RELDATA" + condition +
                         " ORDER BY PR.DISP_ORDER, R.NAME";
            DataSet rows = dataAccess.ExecuteQuery(sql, parameters, tableName);
            // One row per name: the same data name in several processes is one column.
            Hashtable seen = new Hashtable(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in rows.Tables[0].Rows)
            {
                string name = DataAccess.GetStringFieldValue(row, "NAME", string.Empty);
                if (seen.ContainsKey(name)) row.Delete(); else seen.Add(name, null);
            }
            rows.AcceptChanges();
            return rows;
        }

        #endregion

        #region Query helpers

        protected int Count(string fromWhere, Hashtable parameters)
        {
            return DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT COUNT(*) " + fromWhere, parameters), 0);
        }

        protected DataSet Page(string select, string fromWhere, string orderBy, Hashtable parameters, string tableName, int pageNumber, int pageSize)
        {
            return dataAccess.ExecuteQuery("SELECT " + select + " " + fromWhere + " ORDER BY " + orderBy, parameters, tableName, pageNumber, pageSize);
        }

        /// <summary>
        /// " AND c1 AND c2" of the criteria (their values as parameters), empty for none.
        /// </summary>
        protected string Where(FilterCriteriaCollection filterCriterias, Hashtable parameters)
        {
            return Where(filterCriterias, parameters, null, null);
        }

        /// <summary>
        /// Same, where a field named without its table takes the given alias, and IS_DUEDATE_EXCEEDED
        /// (true or false) compares the given time limit column with the present time.
        /// </summary>
        protected string Where(FilterCriteriaCollection filterCriterias, Hashtable parameters, string defaultAlias, string dateLimitColumn)
        {
            if (filterCriterias == null)
                return string.Empty;
            string result = string.Empty;
            foreach (FilterCriteria filterCriteria in filterCriterias)
            {
                if (filterCriteria.Name == "IS_DUEDATE_EXCEEDED" && dateLimitColumn != null)
                {
                    parameters["@NOW"] = DateTime.UtcNow;
                    result += Convert.ToBoolean(filterCriteria.Value)
                        ? " AND " + dateLimitColumn + "<@NOW "
                        : " AND (" + dateLimitColumn + " IS NULL OR " + dateLimitColumn + ">=@NOW) ";
                    continue;
                }
                FilterCriteria criteria = filterCriteria;
                if (defaultAlias != null && criteria.SqlField != null && criteria.SqlField.IndexOfAny(new[] { '.', '(', ' ' }) == -1)
                    criteria = new FilterCriteria(criteria.Name, criteria.Value, defaultAlias + "." + criteria.SqlField, criteria.ComparisonOperator);
                result += dataAccess.BuildFilterCriteria(parameters, criteria, "AND");
            }
            return result;
        }

        /// <summary>
        /// The conditions of the criteria that the assignment and team lists take as a Hashtable
        /// keyed by name (a null value adds nothing). The keys that name the user (ID_USER,
        /// ID_DIRECTORY, ID_GROUP, delegation, IS_ASSIGNED) are read by each list itself.
        /// </summary>
        protected static string HashtableWhere(Hashtable criteria, Hashtable parameters)
        {
            string sql = string.Empty;
            if (criteria == null)
                return sql;
            string[,] equalities =
            {
                { "ID_PROCESS_INST", "AI.ID_PROCESS_INST" }, { "ID_PROCESS", "AI.ID_PROCESS" }, { "ID_STATE", "AI.ID_STATE" }, { "TEST", "PI.TEST" },
                { "ID_USER_ASSIGNEE", "AI.ID_USER_ASSIGNEE" }, { "ACTIVITY_NAME", "UPPER(A.NAME)" }, { "PROCESS_NAME", "WFPROCESS.NAME" },
                { "PROCESS_VERSION", "WFPROCESS.VERSION" }, { "ID_PARTICIPANT", "A.ID_PARTICIPANT" }
            };
            for (int i = 0; i < equalities.GetLength(0); i++)
            {
                if (criteria[equalities[i, 0]] == null) continue;
                sql += " AND " + equalities[i, 1] + "=@H_" + equalities[i, 0] + " ";
                parameters["@H_" + equalities[i, 0]] = criteria[equalities[i, 0]];
            }
            if (criteria["DATE_OPEN"] != null)
            {
                sql += " AND AI.DATE_OPEN>=@H_DATE_OPEN ";
                parameters["@H_DATE_OPEN"] = criteria["DATE_OPEN"];
            }
            if (criteria["DATE_ASSIGN"] != null)
            {
                sql += " AND AI.DATE_ASSIGN>=@H_DATE_ASSIGN ";
                parameters["@H_DATE_ASSIGN"] = criteria["DATE_ASSIGN"];
            }
            // DATE names the date column that DATE_FROM and DATE_TO bound.
            string dateColumn = SortColumn(criteria["DATE"] as string, null);
            if (dateColumn != null && criteria["DATE_FROM"] != null && !DateTime.MinValue.Equals(criteria["DATE_FROM"]))
            {
                sql += " AND " + dateColumn + ">=@H_DATE_FROM ";
                parameters["@H_DATE_FROM"] = criteria["DATE_FROM"];
            }
            if (dateColumn != null && criteria["DATE_TO"] != null && !DateTime.MinValue.Equals(criteria["DATE_TO"]))
            {
                sql += " AND " + dateColumn + "<=@H_DATE_TO ";
                parameters["@H_DATE_TO"] = criteria["DATE_TO"];
            }
            if (criteria["DELEGATE_PROCESS_LIST"] != null)
                sql += " AND AI.ID_PROCESS IN (" + IdList(Convert.ToString(criteria["DELEGATE_PROCESS_LIST"])) + ") ";
            // Sub-states come quoted and joined ('running','completed') or as an array.
            if (criteria["ID_SUBSTATE"] is string subStates)
                sql += " AND AI.ID_SUBSTATE IN (" + subStates + ") ";
            else if (criteria["ID_SUBSTATE"] is IEnumerable subStateList)
                sql += " AND AI.ID_SUBSTATE IN (" + ParameterList(parameters, "H_ID_SUBSTATE", subStateList) + ") ";
            if (criteria["IS_DUEDATE_EXCEEDED"] != null)
            {
                parameters["@NOW"] = DateTime.UtcNow;
                sql += Convert.ToBoolean(criteria["IS_DUEDATE_EXCEEDED"]) ? " AND AI.DATE_LIMIT<@NOW " : " AND (AI.DATE_LIMIT IS NULL OR AI.DATE_LIMIT>=@NOW) ";
            }
            return sql;
        }

        /// <summary>
        /// The viewer's access sub-query (built by WorkflowUserIdentity with @ID_VIEWER markers)
        /// and its values.
        /// </summary>
        protected static string ViewerAccess(string sqlQueryForUserAccess, WorkflowUserIdentity viewer, Hashtable parameters)
        {
            if (string.IsNullOrEmpty(sqlQueryForUserAccess) || viewer == null)
                return string.Empty;
            parameters["@ID_VIEWER"] = viewer.UserId;
            parameters["@ID_VIEWER_DIRECTORY"] = viewer.DirectoryId;
            return " " + sqlQueryForUserAccess + " ";
        }

        protected static void AddUserParameters(Hashtable parameters, WorkflowUserIdentity user, WorkflowUserIdentity viewer)
        {
            parameters["@ID_USER"] = user.UserId;
            parameters["@ID_DIRECTORY"] = user.DirectoryId;
            if (viewer != null)
            {
                parameters["@ID_VIEWER"] = viewer.UserId;
                parameters["@ID_VIEWER_DIRECTORY"] = viewer.DirectoryId;
            }
        }

        /// <summary>
        /// A column name or alias from the request as it is, else the default: sort keys are
        /// written into the SQL.
        /// </summary>
        protected static string SortColumn(string sortBy, string defaultColumn)
        {
            return !string.IsNullOrEmpty(sortBy) && SqlName.IsMatch(sortBy) ? sortBy : defaultColumn;
        }

        protected static string OrderBy(string sortBy, string order, string defaultColumn)
        {
            return SortColumn(sortBy, defaultColumn) + (string.Equals(order, "DESC", StringComparison.OrdinalIgnoreCase) ? " DESC" : " ASC");
        }

        /// <summary>
        /// The sort columns (name and ASC or DESC) that are column names, then the given columns.
        /// </summary>
        protected static string OrderBy(KeyedList sortColumns, string lastColumns)
        {
            List<string> orderBy = new List<string>();
            if (sortColumns != null)
                foreach (DictionaryEntry column in sortColumns)
                    if (SortColumn(Convert.ToString(column.Key), null) != null)
                        orderBy.Add(OrderBy(Convert.ToString(column.Key), Convert.ToString(column.Value), null));
            orderBy.Add(lastColumns);
            return string.Join(", ", orderBy.ToArray());
        }

        /// <summary>
        /// A comma-separated list of numbers as it is; "-1" when it is empty or holds anything else.
        /// </summary>
        protected static string IdList(string ids)
        {
            return !string.IsNullOrEmpty(ids) && Regex.IsMatch(ids, @"^\s*-?\d+(\s*,\s*-?\d+)*\s*$") ? ids : "-1";
        }

        protected static string ParameterList(Hashtable parameters, string name, IEnumerable values)
        {
            List<string> names = new List<string>();
            foreach (object value in values)
            {
                string parameterName = "@" + name + "_" + names.Count;
                parameters[parameterName] = value;
                names.Add(parameterName);
            }
            return names.Count == 0 ? "NULL" : string.Join(",", names.ToArray());
        }

        protected static string JoinColumn(DataTable table, string column)
        {
            List<string> values = new List<string>();
            foreach (DataRow row in table.Rows)
                values.Add(Convert.ToString(row[column]));
            return string.Join(",", values.ToArray());
        }

        #endregion

        public void Dispose()
        {
        }
    }
}
