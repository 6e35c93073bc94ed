using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The processes a user may start a new request of, and their categories.
    /// </summary>
    public class NewRequestsManager : RuntimeListManager
    {
        #region Constructors

        public NewRequestsManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public NewRequestsManager(DataAccess dataAccess) : base(dataAccess) { }

        public NewRequestsManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Processes

        /// <summary>
        /// The active and test processes: all of them for an administrator, else those of the
        /// requester ids; of the category when one is selected.
        /// </summary>
        private static string FromWhere(bool isAdministrator, string requesterProcessIds, bool isCategorySelected, string categoryId, Hashtable parameters)
        {
            string sql = "FROM WFPROCESS P WHERE P.ID_PROCESS_STATUS IN ('ACTIVE','TEST')" + (isAdministrator ? string.Empty : " AND P.ID_PROCESS IN (" + IdList(requesterProcessIds) + ")");
            if (isCategorySelected)
            {
                sql += " AND EXISTS (SELECT PC.ID_PROCESS FROM WFPROCESS_CATEGORY PC WHERE PC.ID_PROCESS=P.ID_PROCESS AND PC.ID_CATEGORY=@ID_CATEGORY)";
                int id;
                parameters["@ID_CATEGORY"] = int.TryParse(categoryId, out id) ? id : -1;
            }
            return sql + " ";
        }

        public int CountNewProcesses(bool isAdministrator, string requesterProcessIds, bool isCategorySelected, string categoryId)
        {
            Hashtable parameters = new Hashtable();
            return Count(FromWhere(isAdministrator, requesterProcessIds, isCategorySelected, categoryId, parameters), parameters);
        }

        public DataSet GetProcesses(bool isAdministrator, string requesterProcessIds, bool isCategorySelected, string categoryId, KeyedList sortColumns)
        {
            return GetProcesses(isAdministrator, requesterProcessIds, isCategorySelected, categoryId, sortColumns, 0, 0);
        }

        /// <summary>
        /// One page of the processes (table WFPROCESS_CATEGORY), every row for page 0.
        /// </summary>
        public DataSet GetProcesses(bool isAdministrator, string requesterProcessIds, bool isCategorySelected, string categoryId, KeyedList sortColumns, int pageNumber, int pageSize)
        {
            Hashtable parameters = new Hashtable();
            return Page("P.ID_PROCESS, P.NAME, P.DESCRIPTION, P.VERSION, P.ID_PROCESS_STATUS, P.HELP, P.HELP_LINK, P.HELP_MAIL, P.TEST, P.DATE_UPDATE, P.ID_USER_UPDATE, P.ACCESSLEVEL, P.ID_FOLDER," +
                " P.ARCHIVE_ACTIVITY_RESULT, P.BUILTIN_FORM, P.RELDATA_STOREINDB, P.SUBFLOW, P.LIMIT, P.ID_DURATION_UNIT, P.DURATION_WORKHOUR, P.NOTIFY_COMPLETE",
                FromWhere(isAdministrator, requesterProcessIds, isCategorySelected, categoryId, parameters), OrderBy(sortColumns, "P.VERSION, P.ID_PROCESS"),
                parameters, "WFPROCESS_CATEGORY", pageNumber, pageSize);
        }

        #endregion

        #region Categories

        /// <summary>
        /// One page of the categories (table WFCATEGORY) with the given columns, within the
        /// criteria.
        /// </summary>
        public DataSet GetCategories(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filters)
        {
            Hashtable parameters = new Hashtable();
            List<string> columns = new List<string>();
            foreach (string column in selectedColumns ?? new[] { "ID_CATEGORY", "NAME", "DESCRIPTION" })
                if (SortColumn(column, null) != null) columns.Add(column);
            return Page(string.Join(", ", columns.ToArray()), "FROM WFCATEGORY WHERE 1=1 " + Where(filters, parameters), OrderBy(sortColumns, "ID_CATEGORY"), parameters, "WFCATEGORY", pageNumber, pageSize);
        }

        /// <summary>
        /// The categories of every process (table CATEGORY: ID_PROCESS, ID_CATEGORY, NAME,
        /// DESCRIPTION).
        /// </summary>
        public DataSet GetProcessCategories()
        {
            return dataAccess.ExecuteQuery("SELECT PC.ID_PROCESS, C.ID_CATEGORY, C.NAME, C.DESCRIPTION FROM WFPROCESS_CATEGORY PC, WFCATEGORY C WHERE PC.ID_CATEGORY=C.ID_CATEGORY ORDER BY PC.ID_PROCESS, C.NAME",
                null, "CATEGORY");
        }

        /// <summary>
        /// The category of that name, -1 when there is none.
        /// </summary>
        public int GetCategoryIdByName(string categoryName)
        {
            return DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT ID_CATEGORY FROM WFCATEGORY WHERE NAME=@NAME", new Hashtable { { "@NAME", categoryName } }), -1);
        }

        #endregion
    }
}
