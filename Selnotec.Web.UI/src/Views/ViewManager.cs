/*
 * Reads saved user views from USERS_VIEWS and process ids from WFPROCESS through one DataAccess
 * object chosen at construction. GetViews and GetPortalViews build a SELECT from an optional
 * column list, filter criteria and sort columns, and return one page of rows. GetPortalViews also
 * limits rows to views the user owns or may see as shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Web.UI.Views
{
    public class ViewManager
    {

        #region Fields
        private readonly DataAccess myDataAccess;


        #endregion





        #region Constructors

        public ViewManager(string providerName, string connectionString)
        {
            myDataAccess = new DataAccess(providerName, connectionString);
        }


        /// <summary>
        /// Uses entry 1 of both lists only when the distributed source is requested and more than
        /// one connection string exists; otherwise it uses entry 0. Only connectionStrings.Count is
        /// tested.
        /// </summary>
        public ViewManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
        {

            if (useDistributedDatabaseSource && (connectionStrings.Count>1))
                myDataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
            else
                myDataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
        }
        #endregion




        #region Methods

        /// <summary>
        /// A null selectedColumns selects every column. Otherwise each name becomes a Hashtable
        /// key, with "*" mapped to USERS_VIEWS.*, so a repeated column name makes Hashtable.Add
        /// throw.
        /// </summary>
        public DataSet GetViews(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection)
        {

            #region Declarations
            string selectStatement;
            var parameters = new Hashtable();
            var columns = new Hashtable();
            string myQuery;
            #endregion




            if (selectedColumns == null)
                selectStatement = "USERS_VIEWS.*";
            else
            {

                foreach (string selectedColumn in selectedColumns)
                {
                    if (selectedColumn == "*")
                        columns.Add("USERS_VIEWS.*", null);
                    else
                        columns.Add(selectedColumn, null);
                }

                selectStatement = myDataAccess.BuildSelectStatement(columns);
            }

            // construct an SQL statement to fetch a page of data.
            myQuery = "SELECT " + selectStatement + " FROM USERS_VIEWS";
            // The filter builder adds its parameters to the same table that is later passed to
            // ExecuteQuery. Its clause is led by WHERE because the query has none yet.
            myQuery += myDataAccess.BuildFilterCriterias(parameters, filterCriteriaCollection, "WHERE");

            if (sortColumns != null)
                myQuery += myDataAccess.BuildOrderByStatement(sortColumns);

            // return the page of data.
            return myDataAccess.ExecuteQuery(myQuery, parameters, "USERS_VIEWS", pageNumber, pageSize);
        }



        /// <summary>
        /// Returns the views userId owns. It also returns other users' views marked SHARED = 'Y'
        /// that are mapped through USERS_VIEWS_MAPTO and WFPARTICIPANT_MAPTO to a participant
        /// matching the user, the directory, or one of the user's groups in USERS_GROUPS.
        /// </summary>
        public DataSet GetPortalViews(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriteriaCollection, int userId, int directoryId)
        {

            #region Declarations
            string selectStatement;
            var parameters = new Hashtable();
            var columns = new Hashtable();
            string myQuery;
            #endregion




            if (selectedColumns == null)
                selectStatement = "UV.*";
            else
            {

                foreach (string selectedColumn in selectedColumns)
                {
                    if (selectedColumn == "*")
                        columns.Add("UV.*", null);
                    else
                        columns.Add(selectedColumn, null);
                }

                selectStatement = myDataAccess.BuildSelectStatement(columns);
            }

            // construct an SQL statement to fetch a page of data.
            myQuery = "SELECT " + selectStatement + " FROM USERS_VIEWS UV  WHERE (UV.ID_USER=@ID_USER    OR  (UV.ID_USER!=@ID_USER AND UV.SHARED=@SHARED         AND EXISTS (SELECT UVM.ID_USER               FROM USERS_VIEWS_MAPTO UVM               WHERE UVM.ID_USER=UV.ID_USER                 AND UVM.NUM_VIEW=UV.NUM_VIEW                 AND EXISTS (                    SELECT PM.ID_PARTICIPANT                     FROM WFPARTICIPANT_MAPTO PM WHERE UVM.ID_PARTICIPANT = PM.ID_PARTICIPANT                         AND ( PM.ID_USER=@ID_USER OR PM.ID_DIRECTORY=@ID_DIRECTORY                         OR EXISTS (                        SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE PM.ID_GROUP = UG.ID_GROUP AND UG.ID_USER=@ID_USER)))))) " + myDataAccess.BuildFilterCriterias(parameters, filterCriteriaCollection, "AND");

            // These are added to the Hashtable after BuildFilterCriterias has filled it. The
            // filter clause was joined with AND because the base query already contains a WHERE.
            parameters.Add("@ID_USER", userId);
            parameters.Add("@ID_DIRECTORY", directoryId);
            parameters.Add("@SHARED", "Y");

            if (sortColumns != null)
                myQuery += myDataAccess.BuildOrderByStatement(sortColumns);

            // return the page of data.
            return myDataAccess.ExecuteQuery(myQuery, parameters, "USERS_VIEWS", pageNumber, pageSize);
        }



        /// <summary>
        /// Returns a comma-separated list of the ids of every process that shares the given
        /// process's NAME, the given id included, for example "4,9". Duplicates are skipped, and
        /// null is returned when no row matches, such as for an unknown id.
        /// </summary>
        public string GetProcessIdList(int processId)
        {
            string myQuery = "SELECT ID_PROCESS FROM WFPROCESS WHERE NAME=(SELECT NAME FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS)";
            Hashtable parameters= new Hashtable {{ "@ID_PROCESS",processId}};
            DataSet dsIdProcess=myDataAccess.ExecuteQuery(myQuery, parameters, "WFPROCESS");

            if (dsIdProcess.Tables["WFPROCESS"].Rows.Count > 0)
            {
                var processIdCollection = new List<string>();

                foreach (DataRow drow in dsIdProcess.Tables["WFPROCESS"].Rows)
                {
                    if (!processIdCollection.Contains(drow["ID_PROCESS"].ToString()))
                    {
                        processIdCollection.Add(drow["ID_PROCESS"].ToString());
                    }
                }

                return String.Join(",", processIdCollection.ToArray());
            }
            else
            {
                return null;
            }
        }
        #endregion

    }
}
