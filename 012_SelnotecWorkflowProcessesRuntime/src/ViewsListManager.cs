using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The users' saved views (USERS_VIEWS, numbered per owner) and the participants they are
    /// shared with (USERS_VIEWS_MAPTO).
    /// </summary>
    public class ViewsListManager : RuntimeListManager
    {
        #region Constructors

        public ViewsListManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public ViewsListManager(DataAccess dataAccess) : base(dataAccess) { }

        public ViewsListManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource) : base(providerNames, connectionStrings, useDistributedDatabaseSource) { }

        #endregion

        #region Save and delete

        /// <summary>
        /// Saves a new view of the owner and returns its number.
        /// </summary>
        public int SaveView(int ownerId, string description, string query, string value, int processId, bool portal, bool shared, List<int> participants)
        {
            int viewNumber = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar("SELECT MAX(NUM_VIEW) FROM USERS_VIEWS WHERE ID_USER=@ID_USER", new Hashtable { { "@ID_USER", ownerId } }), 0) + 1;
            dataAccess.ExecuteNonQuery("INSERT INTO USERS_VIEWS (ID_USER, NUM_VIEW, DESCRIPTION, QUERY, VALUE, FILTER_ID_PROCESS, PORTAL, SHARED)" +
                " VALUES (@ID_USER, @NUM_VIEW, @DESCRIPTION, @QUERY, @VALUE, @FILTER_ID_PROCESS, @PORTAL, @SHARED)",
                ViewParameters(ownerId, viewNumber, description, query, value, processId, portal, shared));
            SaveParticipants(ownerId, viewNumber, shared, participants);
            return viewNumber;
        }

        /// <summary>
        /// Updates the owner's view; a null query or value keeps the saved one.
        /// </summary>
        public void SaveView(int ownerId, int viewNumber, string description, string query, string value, int processId, bool portal, bool shared, List<int> participants, int userId)
        {
            dataAccess.ExecuteNonQuery("UPDATE USERS_VIEWS SET DESCRIPTION=@DESCRIPTION, PORTAL=@PORTAL, SHARED=@SHARED, FILTER_ID_PROCESS=@FILTER_ID_PROCESS" +
                (query == null ? string.Empty : ", QUERY=@QUERY") + (value == null ? string.Empty : ", VALUE=@VALUE") + " WHERE ID_USER=@ID_USER AND NUM_VIEW=@NUM_VIEW",
                ViewParameters(ownerId, viewNumber, description, query, value, processId, portal, shared));
            SaveParticipants(ownerId, viewNumber, shared, participants);
        }

        /// <summary>
        /// Updates the description, portal and sharing of the owner's view.
        /// </summary>
        public void SaveView(int ownerId, int viewNumber, string description, bool portal, bool shared, List<int> participants, int userId)
        {
            dataAccess.ExecuteNonQuery("UPDATE USERS_VIEWS SET DESCRIPTION=@DESCRIPTION, PORTAL=@PORTAL, SHARED=@SHARED WHERE ID_USER=@ID_USER AND NUM_VIEW=@NUM_VIEW",
                ViewParameters(ownerId, viewNumber, description, null, null, -1, portal, shared));
            SaveParticipants(ownerId, viewNumber, shared, participants);
        }

        private static Hashtable ViewParameters(int ownerId, int viewNumber, string description, string query, string value, int processId, bool portal, bool shared)
        {
            return new Hashtable { { "@ID_USER", ownerId }, { "@NUM_VIEW", viewNumber }, { "@DESCRIPTION", description }, { "@QUERY", query }, { "@VALUE", value },
                { "@FILTER_ID_PROCESS", processId > 0 ? (object)processId : null }, { "@PORTAL", portal ? "Y" : "N" }, { "@SHARED", shared ? "Y" : "N" } };
        }

        private void SaveParticipants(int ownerId, int viewNumber, bool shared, List<int> participants)
        {
            Hashtable parameters = new Hashtable { { "@ID_USER", ownerId }, { "@NUM_VIEW", viewNumber } };
            dataAccess.ExecuteNonQuery("DELETE FROM USERS_VIEWS_MAPTO WHERE ID_USER=@ID_USER AND NUM_VIEW=@NUM_VIEW", parameters);
            if (!shared || participants == null)
                return;
            foreach (int participantId in new HashSet<int>(participants))
            {
                parameters["@ID_PARTICIPANT"] = participantId;
                dataAccess.ExecuteNonQuery("INSERT INTO USERS_VIEWS_MAPTO (ID_USER, NUM_VIEW, ID_PARTICIPANT) VALUES (@ID_USER, @NUM_VIEW, @ID_PARTICIPANT)", parameters);
            }
        }

        /// <summary>
        /// Deletes the view (with its sharing and the favourites on it) when the user owns it or
        /// is an administrator; UnauthorizedAccessException otherwise.
        /// </summary>
        public void DeleteView(int ownerId, int viewNumber, int userId, bool isAdministrator, bool isProcessFolderManager, bool isProcessSupervisor)
        {
            if (ownerId != userId && !isAdministrator)
                throw new UnauthorizedAccessException("Unauthorized access to the view.");
            Hashtable parameters = new Hashtable { { "@ID_USER", ownerId }, { "@NUM_VIEW", viewNumber } };
            dataAccess.ExecuteNonQuery("DELETE FROM USERS_FAVORITES WHERE ID_FAVORITE_TYPE='VIEW' AND ID_USER=@ID_USER AND NUM_VIEW=@NUM_VIEW", parameters);
            dataAccess.ExecuteNonQuery("DELETE FROM USERS_VIEWS_MAPTO WHERE ID_USER=@ID_USER AND NUM_VIEW=@NUM_VIEW", parameters);
            dataAccess.ExecuteNonQuery("DELETE FROM USERS_VIEWS WHERE ID_USER=@ID_USER AND NUM_VIEW=@NUM_VIEW", parameters);
        }

        #endregion

        #region Read

        /// <summary>
        /// The view (table USERS_VIEWS, with its participants in USERS_VIEWS_MAPTO) when the user
        /// owns it, is an administrator, or is a member of a participant it is shared with;
        /// UnauthorizedAccessException otherwise.
        /// </summary>
        public DataSet GetViewInformation(int ownerId, int viewNumber, int userId, bool isAdministrator, bool isProcessFolderManager, bool isProcessSupervisor, Hashtable participants)
        {
            DataSet view = GetViewInformationWithNoSecurityCheck(ownerId, viewNumber, userId);
            if (view.Tables["USERS_VIEWS"].Rows.Count == 0 || ownerId == userId || isAdministrator)
                return view;
            bool isShared = DataAccess.GetStringFieldValue(view.Tables["USERS_VIEWS"].Rows[0], "SHARED", "N") == "Y";
            foreach (DataRow row in view.Tables["USERS_VIEWS_MAPTO"].Rows)
                if (isShared && participants != null && participants.ContainsKey(DataAccess.GetInt32FieldValue(row, "ID_PARTICIPANT")))
                    return view;
            throw new UnauthorizedAccessException("Unauthorized access to the view.");
        }

        public DataSet GetViewInformationWithNoSecurityCheck(int ownerId, int viewNumber, int userId)
        {
            Hashtable parameters = new Hashtable { { "@ID_USER", ownerId }, { "@NUM_VIEW", viewNumber } };
            DataSet view = dataAccess.ExecuteQuery("SELECT UV.ID_USER, UV.NUM_VIEW, UV.DESCRIPTION, UV.VALUE, UV.QUERY, UV.PORTAL, UV.EDIT, UV.SHARED, UV.FILTER_ID_PROCESS, U.FIRSTNAME, U.LASTNAME" +
                " FROM USERS_VIEWS UV LEFT JOIN USERS U ON U.ID_USER=UV.ID_USER WHERE UV.ID_USER=@ID_USER AND UV.NUM_VIEW=@NUM_VIEW", parameters, "USERS_VIEWS");
            dataAccess.FillTableFromQuery("SELECT ID_USER, NUM_VIEW, ID_PARTICIPANT FROM USERS_VIEWS_MAPTO WHERE ID_USER=@ID_USER AND NUM_VIEW=@NUM_VIEW ORDER BY ID_PARTICIPANT", parameters, view, "USERS_VIEWS_MAPTO");
            return view;
        }

        #endregion

        #region List

        /// <summary>
        /// The views the user sees: their own, those shared with a participant the user is a member
        /// of, and every view for an administrator; with their authors' USERS columns.
        /// </summary>
        private string ListOfViews(FilterCriteriaCollection filterCriterias, int userId, int directoryId, bool isAdministrator, Hashtable parameters)
        {
            parameters["@ID_USER"] = userId;
            parameters["@ID_DIRECTORY"] = directoryId;
            return "FROM USERS_VIEWS UV LEFT JOIN USERS U ON U.ID_USER=UV.ID_USER WHERE (UV.ID_USER=@ID_USER" + (isAdministrator ? " OR 1=1" : string.Empty) +
                " OR (UV.SHARED='Y' AND EXISTS (SELECT VM.ID_PARTICIPANT FROM USERS_VIEWS_MAPTO VM, WFPARTICIPANT_MAPTO M WHERE VM.ID_USER=UV.ID_USER AND VM.NUM_VIEW=UV.NUM_VIEW AND M.ID_PARTICIPANT=VM.ID_PARTICIPANT" +
                " AND (M.ID_USER=@ID_USER OR M.ID_DIRECTORY=@ID_DIRECTORY OR M.ID_GROUP IN (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER=@ID_USER)))))" + Where(filterCriterias, parameters);
        }

        /// <summary>
        /// A page of the views the user sees (table USERS_VIEWS); no column list selects every column
        /// of the view and of its author.
        /// </summary>
        public DataSet GetListOfViews(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filterCriterias, int userId, int directoryId, bool isAdministrator)
        {
            Hashtable parameters = new Hashtable();
            string fromWhere = ListOfViews(filterCriterias, userId, directoryId, isAdministrator, parameters);
            return dataAccess.ExecuteQuery("SELECT " + (selectedColumns == null ? "UV.*, U.*" : dataAccess.BuildSelectStatement(selectedColumns)) + " " + fromWhere + dataAccess.BuildOrderByStatement(sortColumns),
                parameters, "USERS_VIEWS", pageNumber, pageSize);
        }

        public int CountListOfView(FilterCriteriaCollection filterCriterias, int userId, int directoryId, bool isAdministrator)
        {
            Hashtable parameters = new Hashtable();
            return Count(ListOfViews(filterCriterias, userId, directoryId, isAdministrator, parameters), parameters);
        }

        #endregion
    }
}
