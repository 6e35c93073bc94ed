using System.Collections;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// Processes manager class.
    /// </summary>
    public class ProcessesManager
    {
        /// <summary>
        /// Set once in a constructor; every query goes through it.
        /// </summary>
        private readonly DataAccess myDataAccess = null;
        /// <summary>
        /// Processes manager class constructor.
        /// </summary>
        /// <param name="providerName">Provider name.</param>
        /// <param name="connectionString">Database connection string.</param>
        public ProcessesManager(string providerName, string connectionString)
        {
            myDataAccess = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Processes manager class constructor.
        /// </summary>
        /// <param name="myDataAccess">My.Data data access object.</param>
        public ProcessesManager(DataAccess myDataAccess)
        {
            this.myDataAccess = myDataAccess;
        }

        /// <summary>
        /// Count processes.
        /// </summary>
        /// <param name="filterCriteriaCollection">Filter criteria collection.</param>
        /// <returns>Number of processes.</returns>
        public int CountProcesses(FilterCriteriaCollection filterCriteriaCollection)
        {
            // categoryId is ignored when filterCategory is false, so -1 has no effect.
            return CountProcesses(filterCriteriaCollection, false, -1);
        }

        /// <summary>
        /// Count processes.
        /// </summary>
        /// <param name="filterCriteriaCollection">Filter criteria collection.</param>
        /// <param name="filterCategory">Use a category ID filter criteria (category ID only) or not (all categories).</param>
        /// <param name="categoryId">Category ID.</param>
        /// <returns>Number of processes.</returns>
        public int CountProcesses(FilterCriteriaCollection filterCriteriaCollection, bool filterCategory, int categoryId)
        {
            // Variables

            Hashtable htCredentials = new Hashtable();

            // Prepare the selection of all process columns

            string commandText = "SELECT COUNT(WFPROCESS.ID_PROCESS) FROM WFPROCESS";

            // Prepare the process category subselect if requested; otherwise, append the filter criteria to the normal statement

            if (filterCategory)
            {
                // The category filter is a comma join with WFPROCESS_CATEGORY. COUNT therefore
                // counts joined rows, one per matching link row.
                commandText += ", WFPROCESS_CATEGORY";
                commandText += " WHERE WFPROCESS.ID_PROCESS=WFPROCESS_CATEGORY.ID_PROCESS AND WFPROCESS_CATEGORY.ID_CATEGORY=@ID_CATEGORY";
                // The category parameter goes into the same table the filter builder fills, so
                // both end up in one command. The filter criteria are joined with AND because
                // WHERE is already written.
                htCredentials.Add("@ID_CATEGORY", categoryId);
                commandText += myDataAccess.BuildFilterCriterias(htCredentials, filterCriteriaCollection, "AND");
            }
            else
            {
                // Without a category, the filter builder opens the WHERE clause itself.
                commandText += myDataAccess.BuildFilterCriterias(htCredentials, filterCriteriaCollection, "WHERE");
            }

            // Execute the query and return a Integer to the user

            return DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar(commandText, htCredentials, "WFPROCESS"), 0);
        }

        /// <summary>
        /// Gets be information about processes.
        /// </summary>
        /// <param name="pageNumber">Desired page number. If the value is set to 0, all records are retrieved.</param>
        /// <param name="pageSize">Number of records to retrieve. If the value is set to 0, all records are retrieved.</param>
        /// <param name="selectedColumns">Name of the desired columns. If null value, all columns are retrieved.</param>
        /// <param name="sortColumns">Columns to sort the resulting dataset.</param>
        /// <param name="filterCriteriaCollection">Filter criteria collection.</param>
        /// <param name="includeRelations">Load or not the dataset containing the 1:N related altability tables: folders.</param>
        /// <returns>Process DataSet.</returns>
        public DataSet GetProcesses(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection, bool includeRelations)
        {
            // Delegates without category filtering; -1 has no effect when filterCategory is false.
            return GetProcesses(pageNumber, pageSize, selectedColumns, sortColumns, filterCriteriaCollection, includeRelations, false, -1);
        }

        /// <summary>
        /// Gets be information about processes.
        /// </summary>
        /// <param name="pageNumber">Desired page number. If the value is set to 0, all records are retrieved.</param>
        /// <param name="pageSize">Number of records to retrieve. If the value is set to 0, all records are retrieved.</param>
        /// <param name="selectedColumns">Name of the desired columns. If null value, all columns are retrieved.</param>
        /// <param name="sortColumns">Columns to sort the resulting dataset.</param>
        /// <param name="filterCriteriaCollection">Filter criteria collection.</param>
        /// <param name="includeRelations">Load or not the dataset containing the 1:N related altability tables: folders.</param>
        /// <param name="filterCategory">Use a category ID filter criteria (category ID only) or not (all categories).</param>
        /// <param name="categoryId">Category ID.</param>
        /// <returns>Process DataSet.</returns>
        public DataSet GetProcesses(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection, bool includeRelations, bool filterCategory, int categoryId)
        {
            // Variables

            string commandColumns;
            Hashtable htCredentials = new Hashtable();
            Hashtable htCommandColumns = new Hashtable();

            // Prepare the list of selected columns

            if (selectedColumns == null)
            {
                // Qualified with the table name so that, when joined with WFPROCESS_CATEGORY, only
                // process columns are returned.
                commandColumns = "WFPROCESS.*";
            }
            else
            {
                // These three names are computed columns. Each becomes a correlated subquery with
                // the same alias, so callers request them like ordinary columns. Any other name is
                // passed through as written.
                foreach (string selectedColumn in selectedColumns)
                {
                    switch (selectedColumn)
                    {
                        case "FOLDER_NAME":
                            htCommandColumns.Add("(SELECT NAME FROM WFFOLDER WHERE ID_FOLDER=WFPROCESS.ID_FOLDER) AS FOLDER_NAME", null);
                            break;

                        case "LAST_UPDATE_FIRSTNAME":
                            htCommandColumns.Add("(SELECT FIRSTNAME FROM USERS WHERE ID_USER=ID_USER_UPDATE) AS LAST_UPDATE_FIRSTNAME", null);
                            break;

                        case "LAST_UPDATE_LASTNAME":
                            htCommandColumns.Add("(SELECT LASTNAME FROM USERS WHERE ID_USER=ID_USER_UPDATE) AS LAST_UPDATE_LASTNAME", null);
                            break;

                        default:
                            // htCommandColumns is a Hashtable, so requesting the same column twice
                            // throws ArgumentException.
                            htCommandColumns.Add(selectedColumn, null);
                            break;
                    }
                }
                commandColumns = myDataAccess.BuildSelectStatement(htCommandColumns);
            }

            // Prepare the selection of process columns

            string commandText = "SELECT " + commandColumns + " FROM WFPROCESS";

            // Prepare the process category subselect if requested; otherwise, append the filter criteria to the normal statement

            if (filterCategory)
            {
                // Same join and parameter handling as in CountProcesses. A count and the rows for
                // the same arguments therefore use the same conditions.
                commandText += ", WFPROCESS_CATEGORY";
                commandText += " WHERE WFPROCESS.ID_PROCESS=WFPROCESS_CATEGORY.ID_PROCESS AND WFPROCESS_CATEGORY.ID_CATEGORY=@ID_CATEGORY";
                htCredentials.Add("@ID_CATEGORY", categoryId);
                commandText += myDataAccess.BuildFilterCriterias(htCredentials, filterCriteriaCollection, "AND");
            }
            else
            {
                commandText += myDataAccess.BuildFilterCriterias(htCredentials, filterCriteriaCollection, "WHERE");
            }

            // Apply any sort criteria if specified

            if (sortColumns != null)
            {
                // Without sort columns no ORDER BY is added. Row order, including which rows fall
                // on a given page, is then left to the database.
                commandText += myDataAccess.BuildOrderByStatement(sortColumns);
            }

            // Execute the query and return a DataSet to the user

            return myDataAccess.ExecuteQuery(commandText, htCredentials, "WFPROCESS", pageNumber, pageSize);
        }
        /// <summary>
        /// Gets be information about processes.
        /// </summary>
        /// <param name="processID">Process ID.</param>
        /// <returns>Process DataSet.</returns>
        public DataSet GetProcess(int processId)
        {
            return GetProcess(processId, null, false);
        }
        /// <summary>
        /// Gets be information about processes.
        /// </summary>
        /// <param name="processID">Process ID.</param>
        /// <param name="includeRelations">Load or not the dataset containing the 1:N related altability tables: folders.</param>
        /// <returns>Process DataSet.</returns>
        public DataSet GetProcess(int processId, bool includeRelations)
        {
            return GetProcess(processId, null, includeRelations);
        }
        /// <summary>
        /// Gets be information about processes.
        /// </summary>
        /// <param name="processID">Process ID.</param>
        /// <param name="selectedColumns">Name of the desired columns. If null value, all columns are retrieved.</param>
        /// <param name="includeRelations">Load or not the dataset containing the 1:N related altability tables: folders.</param>
        /// <returns>Process DataSet.</returns>
        public DataSet GetProcess(int processId, string[] selectedColumns, bool includeRelations)
        {
            // The lookup is an ordinary filter on ID_PROCESS, so an unknown id yields no rows
            // rather than an error.
            FilterCriteriaCollection filter = new FilterCriteriaCollection();
            filter.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.Equal));
            // Page 0 and size 0 request every matching row. No category filter and no sort are
            // applied.
            return GetProcesses(0, 0, selectedColumns, null, filter, includeRelations);
        }

        /// <summary>
        /// Gets be information about process status.
        /// </summary>
        /// <param name="selectedColumns">Name of the desired columns. If null value, all columns are retrieved.</param>
        /// <param name="filterCriteriaCollection">Filter criteria collection.</param>
        /// <returns>Process Status DataSet.</returns>
        public DataSet GetProcessStatus(string[] selectedColumns, FilterCriteriaCollection filterCriteriaCollection)
        {
            // Variables

            string commandColumns;
            // Status rows are always sorted by DISP_ORDER. The ORDER BY is appended after the
            // filter so the clauses stay in WHERE, ORDER BY order. No paging is applied.
            Hashtable htCredentials = new Hashtable();
            Hashtable htCommandColumns = new Hashtable();

            // Prepare the list of selected columns

            if (selectedColumns == null)
            {
                commandColumns = "WFPROCESS_STATUS.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    // Duplicate names throw ArgumentException, as in GetProcesses. No computed
                    // columns are offered here.
                    htCommandColumns.Add(selectedColumn, null);
                }
                commandColumns = myDataAccess.BuildSelectStatement(htCommandColumns);
            }

            // Prepare the selection of process status columns
            string commandText = "SELECT " + commandColumns + " FROM WFPROCESS_STATUS";

            // Append the filter criteria to the normal statement
            commandText += myDataAccess.BuildFilterCriterias(htCredentials, filterCriteriaCollection, "WHERE");

            // Apply any sort criteria if specified
            commandText += " ORDER BY DISP_ORDER";

            // Execute the query and return a DataSet to the user
            return myDataAccess.ExecuteQuery(commandText, htCredentials, "WFPROCESS_STATUS");
        }
        /// <summary>
        /// Gets be information about process folders.
        /// </summary>
        /// <param name="selectedColumns">Name of the desired columns. If null value, all columns are retrieved.</param>
        /// <param name="filterCriteriaCollection">Filter criteria collection.</param>
        /// <returns>Process Folders DataSet.</returns>
        public DataSet GetProcessFolders(string[] selectedColumns, FilterCriteriaCollection filterCriteriaCollection)
        {
            // Variables

            string commandColumns;
            // Unlike the status query, no ORDER BY is added, so folder order is left to the
            // database. No paging is applied.
            Hashtable htCredentials = new Hashtable();
            Hashtable htCommandColumns = new Hashtable();

            // Prepare the list of selected columns

            if (selectedColumns == null)
            {
                commandColumns = "WFFOLDER.*";
            }
            else
            {
                foreach (string selectedColumn in selectedColumns)
                {
                    htCommandColumns.Add(selectedColumn, null);
                }
                commandColumns = myDataAccess.BuildSelectStatement(htCommandColumns);
            }

            // Prepare the selection of process folders columns
            string commandText = "SELECT " + commandColumns + " FROM WFFOLDER";

            // Append the filter criteria to the normal statement
            commandText += myDataAccess.BuildFilterCriterias(htCredentials, filterCriteriaCollection, "WHERE");

            // Execute the query and return a DataSet to the user
            return myDataAccess.ExecuteQuery(commandText, htCredentials, "WFFOLDER");
        }
    }
}
