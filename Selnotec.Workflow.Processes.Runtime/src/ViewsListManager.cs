using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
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

        /// <summary>
        /// The user's views (table USERS_VIEWS) and the participants they are shared with (table
        /// USERS_VIEWS_MAPTO, with the given participant columns) when withParticipants.
        /// </summary>
        public DataSet GetViewInformationWithNoSecurityCheck(string[] participantColumns, int userId, bool withParticipants)
        {
            Hashtable parameters = new Hashtable { { "@ID_USER", userId } };
            DataSet views = dataAccess.ExecuteQuery("SELECT ID_USER, NUM_VIEW, DESCRIPTION, QUERY, PORTAL, SHARED, FILTER_ID_PROCESS FROM USERS_VIEWS WHERE ID_USER=@ID_USER ORDER BY NUM_VIEW", parameters, "USERS_VIEWS");
            if (!withParticipants)
                return views;
            string columns = string.Empty;
            foreach (string column in participantColumns ?? new string[0])
                columns += ", P." + SortColumn(column, "NAME");
            dataAccess.FillTableFromQuery("SELECT UVM.ID_USER, UVM.NUM_VIEW, UVM.ID_PARTICIPANT" + columns + " FROM USERS_VIEWS_MAPTO UVM LEFT JOIN WFPARTICIPANT P ON P.ID_PARTICIPANT=UVM.ID_PARTICIPANT" +
                " WHERE UVM.ID_USER=@ID_USER ORDER BY UVM.NUM_VIEW, UVM.ID_PARTICIPANT", parameters, views, "USERS_VIEWS_MAPTO");
            return views;
        }

        #endregion

        #region Lists

        /// <summary>
        /// The views the user sees: all of them for an administrator, else the user's own and
        /// those shared with a participant the user is a member of (directly, by directory or by
        /// group).
        /// </summary>
        private static string VisibleViews(int userId, int directoryId, bool isAdministrator, Hashtable parameters)
        {
            parameters["@ID_USER"] = userId;
            parameters["@ID_DIRECTORY"] = directoryId;
            return "FROM USERS_VIEWS UV LEFT JOIN USERS U ON U.ID_USER=UV.ID_USER WHERE 1=1" + (isAdministrator ? string.Empty :
                " AND (UV.ID_USER=@ID_USER OR (UV.SHARED='Y' AND EXISTS (SELECT UVM.ID_USER FROM USERS_VIEWS_MAPTO UVM, WFPARTICIPANT_MAPTO PM" +
                " WHERE UVM.ID_USER=UV.ID_USER AND UVM.NUM_VIEW=UV.NUM_VIEW AND PM.ID_PARTICIPANT=UVM.ID_PARTICIPANT" +
                " AND (PM.ID_USER=@ID_USER OR PM.ID_DIRECTORY=@ID_DIRECTORY OR PM.ID_GROUP IN (SELECT UG.ID_GROUP FROM USERS_GROUPS UG WHERE UG.ID_USER=@ID_USER)))))") + " ";
        }

        /// <summary>
        /// Without selected columns: the view's columns and its owner's user columns, as the web
        /// service lists them.
        /// </summary>
        private const string ViewAndOwnerColumns =
            "UV.ID_USER, UV.NUM_VIEW, UV.NAME, UV.DESCRIPTION, UV.[DEFAULT], UV.QUERY, UV.VALUE, UV.PORTAL, UV.SHARED, UV.FILTER_ID_PROCESS, U.ACTIVE, U.ARCHIVE, U.DATE_CREATION, U.DATE_UPDATE," +
            " U.USERNAME, U.PASSWORD, U.FIRSTNAME, U.LASTNAME, U.EMAIL, U.PHONE, U.MOBILE, U.PAGER, U.FAX, U.OFFICE, U.COMPANY, U.DEPARTMENT, U.JOBTITLE, U.INITIALS, U.PERSONALTITLE," +
            " U.EMPLOYEENUMBER, U.EMPLOYEETYPE, U.POSTALADDRESS, U.POSTALCODE, U.CITY, U.STATE, U.COUNTRY, U.EXTATT_1, U.EXTATT_2, U.EXTATT_3, U.EXTATT_4, U.EXTATT_5, U.LANGUAGE, U.LANGUAGE_PREF";

        /// <summary>
        /// One page of the views the user sees (table USERS_VIEWS), the given columns (UV the
        /// view, U its owner), sorted on the given columns.
        /// </summary>
        public DataSet GetListOfViews(int pageNumber, int pageSize, string[] selectedColumns, KeyedList sortColumns, FilterCriteriaCollection filters, int userId, int directoryId, bool isAdministrator)
        {
            Hashtable parameters = new Hashtable();
            string columns = ViewAndOwnerColumns;
            if (selectedColumns != null)
                columns = string.Join(", ", Array.FindAll(selectedColumns, column => SortColumn(column, null) != null));
            return Page(columns, VisibleViews(userId, directoryId, isAdministrator, parameters) + Where(filters, parameters),
                OrderBy(sortColumns, "UV.ID_USER, UV.NUM_VIEW"), parameters, "USERS_VIEWS", pageNumber, pageSize);
        }

        public int CountListOfView(FilterCriteriaCollection filters, int userId, int directoryId, bool isAdministrator)
        {
            Hashtable parameters = new Hashtable();
            return Count(VisibleViews(userId, directoryId, isAdministrator, parameters) + Where(filters, parameters), parameters);
        }

        /// <summary>
        /// The screens (QUERY) of the views the user sees, once each (table USERS_VIEWS).
        /// </summary>
        public DataSet GetListOfScreens(int userId, int directoryId, bool isAdministrator)
        {
            Hashtable parameters = new Hashtable();
            return dataAccess.ExecuteQuery("SELECT DISTINCT UV.QUERY " + VisibleViews(userId, directoryId, isAdministrator, parameters) + " ORDER BY UV.QUERY", parameters, "USERS_VIEWS");
        }

        /// <summary>
        /// The views the user sees, but home page views, for the save window; the user may
        /// replace the own ones (all of them for an administrator).
        /// </summary>
        public List<View> GetListOfSerializableViews(int userId, int directoryId, bool isAdministrator)
        {
            return SerializableViews(" AND UV.QUERY<>'WELCOME' ", userId, directoryId, isAdministrator);
        }

        /// <summary>
        /// The same for the home page views.
        /// </summary>
        public List<View> GetListOfSerializableHomeViews(int userId, int directoryId, bool isAdministrator)
        {
            return SerializableViews(" AND UV.QUERY='WELCOME' ", userId, directoryId, isAdministrator);
        }

        private List<View> SerializableViews(string condition, int userId, int directoryId, bool isAdministrator)
        {
            Hashtable parameters = new Hashtable();
            DataSet rows = dataAccess.ExecuteQuery("SELECT UV.ID_USER, UV.NUM_VIEW, UV.DESCRIPTION, UV.PORTAL, UV.SHARED " + VisibleViews(userId, directoryId, isAdministrator, parameters) + condition +
                " ORDER BY UV.DESCRIPTION, UV.NUM_VIEW", parameters, "USERS_VIEWS");
            dataAccess.FillTableFromQuery("SELECT UVM.ID_USER, UVM.NUM_VIEW, UVM.ID_PARTICIPANT FROM USERS_VIEWS_MAPTO UVM WHERE UVM.ID_USER=@ID_USER ORDER BY UVM.ID_PARTICIPANT", parameters, rows, "USERS_VIEWS_MAPTO");
            List<View> views = new List<View>();
            foreach (DataRow row in rows.Tables["USERS_VIEWS"].Rows)
            {
                int ownerId = DataAccess.GetInt32FieldValue(row, "ID_USER");
                View view = new View
                {
                    Id = DataAccess.GetInt32FieldValue(row, "NUM_VIEW"), Name = DataAccess.GetStringFieldValue(row, "DESCRIPTION", string.Empty),
                    IsShowOnPortal = DataAccess.GetStringFieldValue(row, "PORTAL", "N") == "Y", IsShared = DataAccess.GetStringFieldValue(row, "SHARED", "N") == "Y",
                    IsCurrentUserAllowToReplaceSave = ownerId == userId || isAdministrator
                };
                foreach (DataRow participant in rows.Tables["USERS_VIEWS_MAPTO"].Select("ID_USER=" + ownerId + " AND NUM_VIEW=" + view.Id))
                    view.ParticipantsOfSharing.Add(DataAccess.GetInt32FieldValue(participant, "ID_PARTICIPANT"));
                views.Add(view);
            }
            return views;
        }

        /// <summary>
        /// The participants a view on the process may be shared with: those of the process, or
        /// the global ones for no process (-1).
        /// </summary>
        public List<Participant> GetParticipantsAvailableForSharing(int processId, ManageInstancesManager manageInstancesManager)
        {
            string sql = processId > 0
                ? "SELECT P.ID_PARTICIPANT, P.NAME FROM WFPARTICIPANT P, WFPROCESS_PARTICIPANT PP WHERE P.ID_PARTICIPANT=PP.ID_PARTICIPANT AND PP.ID_PROCESS=@ID_PROCESS ORDER BY P.NAME"
                : "SELECT P.ID_PARTICIPANT, P.NAME FROM WFPARTICIPANT P WHERE P.GLOBAL_SCOPE='Y' ORDER BY P.NAME";
            List<Participant> participants = new List<Participant>();
            foreach (DataRow row in dataAccess.ExecuteQuery(sql, new Hashtable { { "@ID_PROCESS", processId } }, "WFPARTICIPANT").Tables[0].Rows)
                participants.Add(new Participant(DataAccess.GetInt32FieldValue(row, "ID_PARTICIPANT"), DataAccess.GetStringFieldValue(row, "NAME", string.Empty)));
            return participants;
        }

        /// <summary>
        /// The ids of every version of the process, comma separated; null when it does not exist.
        /// </summary>
        public string GetProcessIdList(int processId)
        {
            string ids = JoinColumn(dataAccess.ExecuteQuery("SELECT ID_PROCESS FROM WFPROCESS WHERE NAME=(SELECT NAME FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS) ORDER BY ID_PROCESS",
                new Hashtable { { "@ID_PROCESS", processId } }, "WFPROCESS").Tables[0], "ID_PROCESS");
            return ids.Length == 0 ? null : ids;
        }

        #endregion

        #region Import and export

        /// <summary>
        /// The user's view as an XML document (View: its description, screen, value, flags, the
        /// name of its process and of the participants it is shared with).
        /// </summary>
        public string ExportListToXml(int viewNumber, string productVersion, int userId)
        {
            DataSet view = GetViewInformationWithNoSecurityCheck(userId, viewNumber, userId);
            if (view.Tables["USERS_VIEWS"].Rows.Count == 0)
                return string.Empty;
            DataRow row = view.Tables["USERS_VIEWS"].Rows[0];
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("View");
            root.SetAttribute("version", productVersion);
            document.AppendChild(root);
            foreach (string column in new[] { "DESCRIPTION", "QUERY", "VALUE", "PORTAL", "SHARED" })
                root.AppendChild(document.CreateElement(column)).InnerText = DataAccess.GetStringFieldValue(row, column, string.Empty);
            int processId = DataAccess.GetInt32FieldValue(row, "FILTER_ID_PROCESS", -1);
            root.AppendChild(document.CreateElement("PROCESS")).InnerText = processId > 0 ? GetProcessName(processId) : string.Empty;
            XmlNode participants = root.AppendChild(document.CreateElement("PARTICIPANTS"));
            foreach (DataRow participant in view.Tables["USERS_VIEWS_MAPTO"].Rows)
                participants.AppendChild(document.CreateElement("PARTICIPANT")).InnerText = DataAccess.GetStringFieldValue(dataAccess.ExecuteScalar("SELECT NAME FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT",
                    new Hashtable { { "@ID_PARTICIPANT", DataAccess.GetInt32FieldValue(participant, "ID_PARTICIPANT") } }), string.Empty);
            return document.OuterXml;
        }

        /// <summary>
        /// Saves the exported view as a new view of the user, on the newest version of its
        /// process, shared with the participants of the same names; returns the label of the
        /// outcome.
        /// </summary>
        public string ImportListFromXml(XmlDocument document, int userId)
        {
            XmlNode root = document.SelectSingleNode("/View");
            string processName = root.SelectSingleNode("PROCESS")?.InnerText ?? string.Empty;
            int processId = -1;
            if (processName.Length > 0 && (processId = GetLastVersionProcessIdentifier(processName)) == -1)
                return "ImportViewErrorNonExistingProcess";
            List<int> participants = new List<int>();
            bool missingParticipant = false;
            foreach (XmlNode participant in root.SelectNodes("PARTICIPANTS/PARTICIPANT"))
            {
                Hashtable parameters = new Hashtable { { "@NAME", participant.InnerText }, { "@ID_PROCESS", processId } };
                int participantId = DataAccess.GetInt32FieldValue(dataAccess.ExecuteScalar(processId > 0
                    ? "SELECT P.ID_PARTICIPANT FROM WFPARTICIPANT P, WFPROCESS_PARTICIPANT PP WHERE P.ID_PARTICIPANT=PP.ID_PARTICIPANT AND PP.ID_PROCESS=@ID_PROCESS AND P.NAME=@NAME"
                    : "SELECT ID_PARTICIPANT FROM WFPARTICIPANT WHERE GLOBAL_SCOPE='Y' AND NAME=@NAME", parameters), -1);
                if (participantId == -1) missingParticipant = true; else participants.Add(participantId);
            }
            SaveView(userId, Text(root, "DESCRIPTION"), Text(root, "QUERY"), Text(root, "VALUE"), processId, Text(root, "PORTAL") == "Y", Text(root, "SHARED") == "Y", participants);
            return missingParticipant ? "ImportViewSuccessErrorParticipant" : "ImportViewSuccess";
        }

        private static string Text(XmlNode root, string name)
        {
            return root.SelectSingleNode(name)?.InnerText ?? string.Empty;
        }

        #endregion
    }
}
