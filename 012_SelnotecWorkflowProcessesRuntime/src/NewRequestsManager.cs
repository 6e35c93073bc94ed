using System;
using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The processes a user may start a new request of (WFPROCESS, active or test versions) and
    /// their categories (WFCATEGORY through WFPROCESS_CATEGORY).
    /// </summary>
    public class NewRequestsManager : RuntimeListManager
    {
        #region Constructors

        public NewRequestsManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public NewRequestsManager(DataAccess dataAccess) : base(dataAccess) { }

        public NewRequestsManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Categories

        /// <summary>
        /// The category's id, -1 when no category has that name.
        /// </summary>
        public int GetCategoryIdByName(string categoryName)
        {
            return DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT ID_CATEGORY FROM WFCATEGORY WHERE NAME=@NAME", new Hashtable { { "@NAME", categoryName } }), -1);
        }

        /// <summary>
        /// One row per process and category it belongs to (table CATEGORY: ID_PROCESS, ID_CATEGORY,
        /// NAME, DESCRIPTION), by category name.
        /// </summary>
        public DataSet GetProcessCategories()
        {
            return dataAccess.ExecuteQuery("SELECT PC.ID_PROCESS, C.ID_CATEGORY, C.NAME, C.DESCRIPTION FROM WFPROCESS_CATEGORY PC, WFCATEGORY C WHERE PC.ID_CATEGORY=C.ID_CATEGORY ORDER BY C.NAME",
                new Hashtable(), "CATEGORY");
        }

        #endregion

        #region Processes

        /// <summary>
        /// The active and test processes the user may start (table WFPROCESS_CATEGORY): every one
        /// under full administration, else those of processIds (ids joined by commas, the
        /// processes where the user is a requester); of the category when qualifyCategory. Page 0
        /// and size 0 return every row.
        /// </summary>
        public DataSet GetProcesses(bool isFullAdministration, string processIds, bool qualifyCategory, string categoryId, KeyedList sortColumns, int pageNumber = 0, int pageSize = 0)
        {
            Hashtable parameters = new Hashtable();
            string sql = "SELECT P.ID_PROCESS, P.ID_FOLDER, P.NAME, P.DESCRIPTION, P.VERSION, P.ID_PROCESS_STATUS, P.HELP, P.HELP_LINK, P.HELP_MAIL FROM WFPROCESS P WHERE P.ID_PROCESS_STATUS IN ('ACTIVE','TEST')";
            if (!isFullAdministration)
            {
                string[] ids = processIds.Split(',');
                sql += " AND P.ID_PROCESS IN (";
                for (int i = 0; i < ids.Length; i++)
                {
                    sql += (i > 0 ? "," : string.Empty) + "@ID_PROCESS_" + i;
                    parameters.Add("@ID_PROCESS_" + i, Convert.ToInt32(ids[i].Trim()));
                }
                sql += ")";
            }
            if (qualifyCategory)
            {
                sql += " AND P.ID_PROCESS IN (SELECT ID_PROCESS FROM WFPROCESS_CATEGORY WHERE ID_CATEGORY=@ID_CATEGORY)";
                parameters.Add("@ID_CATEGORY", Convert.ToInt32(categoryId));
            }
            return dataAccess.ExecuteQuery(sql + dataAccess.BuildOrderByStatement(sortColumns), parameters, "WFPROCESS_CATEGORY", pageNumber, pageSize);
        }

        #endregion
    }
}
