/*
 * Runs read-only SELECT queries about workflow delegations, processes, participants, folders and
 * global lists, all through one DataAccess instance built from the provider name and connection
 * string. The filter-based methods append the clause that BuildFilterCriterias produces from a
 * FilterCriteriaCollection to a fixed query and collect the bound values in a Hashtable. The
 * user-based methods instead match participant mappings for a user, for the user's directory, or
 * for any of a comma-separated list of group ids, each bound as its own numbered parameter. Each
 * method names the table of the DataSet it returns in its ExecuteQuery call.
 */
using System;
using Selnotec.My.Data;
using System.Collections;
using System.Data;
using Selnotec.My;
using System.Security.Cryptography;


namespace Selnotec.Workflow.Directories
{
    public class ReportManager
    {
        /// <summary>
        /// Shared by every query; it is created once in the constructor and never replaced.
        /// </summary>
        private readonly DataAccess myDataAccess;

        #region construction 

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportManager"/> class.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="connectionString">The connection string.</param>
        public ReportManager(string providerName, string connectionString)
        {
            myDataAccess = new DataAccess(providerName, connectionString);
        }
        #endregion construction

        #region public implementation

        /// <summary>
        /// get the user's delegue
        /// </summary>
        /// <param name="filterCriteria">filters list</param>
        /// <returns>DataSet</returns>
        public DataSet GetUserDelegators(FilterCriteriaCollection filterCriteria)
        {
            Hashtable parameters = new Hashtable();
            string query = @"SELECT WFDELEGATE.ID_USER,USERS.LASTNAME,USERS.FIRSTNAME, WFDELEGATE.ID_PROCESS, WFDELEGATE.ID_PARTICIPANT, WFDELEGATE.DATE_BEGIN, WFDELEGATE.DATE_END FROM WFDELEGATE, USERS";

            //delegators list
            if (!filterCriteria.Contains("ID_USER_DELEGATE"))
            {
                query = query + @" WHERE WFDELEGATE.ID_USER_DELEGATE=USERS.ID_USER";
            }
            //delegue-users list
            else
            {
                query = query + @" WHERE WFDELEGATE.ID_USER=USERS.ID_USER";
            }

            // AND is passed as the connector because this query already has a WHERE clause. The
            // methods below, which have no condition of their own, pass WHERE instead.
            query = query + myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "AND");
            // Grouping by every selected column removes duplicate rows, and the rows are sorted by
            // last name and then first name.
            query = query + @" GROUP BY WFDELEGATE.ID_USER,USERS.LASTNAME,USERS.FIRSTNAME, WFDELEGATE.ID_PROCESS, WFDELEGATE.ID_PARTICIPANT, WFDELEGATE.DATE_BEGIN, WFDELEGATE.DATE_END ORDER BY USERS.LASTNAME,USERS.FIRSTNAME";
            return myDataAccess.ExecuteQuery(query, parameters, "WFDELEGATE_USERS");
        }

        /// <summary>
        /// Gets the process information.
        /// </summary>
        /// <param name="filterCriteria">The filter criteria.</param>
        /// <returns></returns>
        public DataSet GetProcessInformation(FilterCriteriaCollection filterCriteria)
        {
            Hashtable parameters = new Hashtable();
            string query = @"SELECT WFPROCESS.NAME,WFPROCESS.VERSION, WFPROCESS.ID_FOLDER FROM WFPROCESS ";
            query += myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "WHERE");
            return myDataAccess.ExecuteQuery(query, parameters, "WFPROCESS");
        }


        /// <summary>
        /// Gets the participant information.
        /// </summary>
        /// <param name="filterCriteria">The filter criteria.</param>
        /// <returns></returns>
        public DataSet GetParticipantInformation(FilterCriteriaCollection filterCriteria)
        {
            Hashtable parameters = new Hashtable();
            string query = @"SELECT WFPARTICIPANT.NAME, WFPARTICIPANT.GLOBAL_SCOPE FROM WFPARTICIPANT ";
            query += myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "WHERE");
            return myDataAccess.ExecuteQuery(query, parameters, "WFPARTICIPANT");
        }

        /// <summary>
        /// Gets the managed folders.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="groupsList">The groups list.</param>
        /// <param name="directoryId">The directory id.</param>
        /// <returns></returns>
        public DataSet GetManagedFolders(int userId, string groupsList, int directoryId)
        {
            Hashtable parameters = new Hashtable();
            // groupsList must not be null. An empty string or stray commas produce empty entries,
            // which the loop skips.
            string[] groups = groupsList.Split(',');

            // The OR list opened by "AND((" is left unclosed so the loop can add group conditions
            // inside it; the closing parenthesis is added together with GROUP BY.
            string query = @"SELECT DISTINCT WF.NAME AS FOLDER_NAME, P.NAME AS PARTICIPANT_NAME,PM.ID_GROUP, PM.ID_DIRECTORY, PM.ID_USER AS USERID FROM WFPARTICIPANT_MAPTO PM, WFPARTICIPANT P, WFFOLDER_PERM WFP, WFFOLDER WF WHERE PM.ID_PARTICIPANT=WFP.ID_PARTICIPANT AND WF.ID_FOLDER=WFP.ID_FOLDER AND PM.ID_PARTICIPANT=P.ID_PARTICIPANT AND WFP.ID_PERM_TYPE = 'MANAGER' AND((PM.ID_USER = @ID_USER) OR (PM.ID_DIRECTORY=@ID_DIRECTORY) ";

            for (int i = 0; i < groups.Length; i++)
            {
                // Parameter names use the original split index, so "3,,7" binds @ID_GROUP0 to "3"
                // and @ID_GROUP2 to "7". The values stay strings.
                if (groups[i] != "")
                {
                    query += "OR (PM.ID_GROUP = @ID_GROUP" + i + ")";
                    parameters.Add("@ID_GROUP" + i, groups[i]);
                }
            }

            query += ")GROUP BY WF.NAME, P.NAME, PM.ID_GROUP, PM.ID_DIRECTORY, PM.ID_USER";

            // These two parameters are always added, so a user with no groups can still match by
            // user id or by directory id.
            parameters.Add("@ID_USER", userId);
            parameters.Add("@ID_DIRECTORY", directoryId);
            return myDataAccess.ExecuteQuery(query, parameters, "WFFOLDERS");
        }

        /// <summary>
        /// Gets the process participant.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="groupsList">The groups list.</param>
        /// <param name="directoryId">The directory id.</param>
        /// <returns></returns>
        public DataSet GetProcessParticipant(int userId, string groupsList, int directoryId)
        {
            Hashtable parameters = new Hashtable();
            string[] groups = groupsList.Split(',');

            // Same shape as GetManagedFolders, but it joins participants to processes and their
            // roles instead of to folder permissions. The rows include both role descriptions and
            // the mapping's COORDINATOR column.
            string query = @"SELECT DISTINCT PR.NAME AS PROCESS_NAME, P.NAME AS PARTICIPANT_NAME, PR.VERSION,P.GLOBAL_SCOPE,PR.ID_FOLDER,PP.ID_PARTICIPANT_ROLE, PM.ID_GROUP, PM.ID_DIRECTORY, PM.ID_USER, WFR.DESCRIPTION_FR, WFR.DESCRIPTION_EN, PM.COORDINATOR FROM WFPARTICIPANT_MAPTO PM, WFPARTICIPANT P, WFPROCESS PR, WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_ROLE WFR WHERE PP.ID_PARTICIPANT=P.ID_PARTICIPANT AND PP.ID_PARTICIPANT=PM.ID_PARTICIPANT AND WFR.ID_PARTICIPANT_ROLE = PP.ID_PARTICIPANT_ROLE AND PR.ID_PROCESS=PP.ID_PROCESS AND PM.ID_PARTICIPANT=P.ID_PARTICIPANT AND ((PM.ID_USER = @ID_USER) OR (PM.ID_DIRECTORY=@ID_DIRECTORY) ";

            for (int i = 0; i < groups.Length; i++)
            {
                if (groups[i] != "")
                {
                    query += "OR (PM.ID_GROUP = @ID_GROUP" + i + ")";
                    parameters.Add("@ID_GROUP" + i, groups[i]);
                }
            }

            query += ") GROUP BY PR.NAME, PM.ID_PARTICIPANT, P.NAME, PR.VERSION, P.GLOBAL_SCOPE,PR.ID_FOLDER,PP.ID_PARTICIPANT_ROLE, PM.ID_GROUP, PM.ID_DIRECTORY, PM.ID_USER, WFR.DESCRIPTION_FR, WFR.DESCRIPTION_EN,PM.COORDINATOR ";

            parameters.Add("@ID_USER", userId);
            parameters.Add("@ID_DIRECTORY", directoryId);
            return myDataAccess.ExecuteQuery(query, parameters, "WFPARTICIPANT");
        }

        /// <summary>
        /// Gets the folders information.
        /// </summary>
        /// <param name="filterCriteria">The filter criteria.</param>
        /// <returns></returns>
        public DataSet GetFolderInformation(FilterCriteriaCollection filterCriteria)
        {
            Hashtable parameters = new Hashtable();
            string query = @"SELECT WFFOLDER.NAME FROM WFFOLDER ";
            query += myDataAccess.BuildFilterCriterias(parameters, filterCriteria, "WHERE");
            return myDataAccess.ExecuteQuery(query, parameters, "WFFOLDER");
        }

        /// <summary>
        /// Gets the list of global lists for whom the given user or one of its group is participant.
        /// </summary>
        /// <param name="userId"> The user id.</param>
        /// <param name="groupsList"> The list of group id to which belongs the user.</param>
        /// <param name="directoryId"> The user's directory id</param>
        /// <returns></returns>
        public DataSet GetGlobalListManagers(int userId, string groupsList, int directoryId)
        {
            Hashtable parameters = new Hashtable();
            string[] groups = groupsList.Split(',');

            // Global lists are matched through the participant that owns each list, using the same
            // user, directory and group conditions as the methods above.
            string query = @"SELECT DISTINCT L.NAME AS LIST_NAME, P.NAME AS PARTICIPANT_NAME, PM.ID_GROUP, PM.ID_DIRECTORY, PM.ID_USER FROM WFLIST L, WFPARTICIPANT P, WFPARTICIPANT_MAPTO PM WHERE L.ID_PARTICIPANT=P.ID_PARTICIPANT   AND P.ID_PARTICIPANT=PM.ID_PARTICIPANT   AND ((PM.ID_USER=@ID_USER) OR (PM.ID_DIRECTORY=@ID_DIRECTORY)";

            for (int i = 0; i < groups.Length; i++)
            {
                // IsNullOrEmpty behaves here like the != "" test in the other methods, because
                // Split never returns null entries.
                if (!String.IsNullOrEmpty(groups[i]))
                {
                    query += " OR (PM.ID_GROUP=@ID_GROUP" + i + ")";
                    parameters.Add("@ID_GROUP" + i, groups[i]);
                }
            }

            query += ") GROUP BY L.NAME, P.NAME, PM.ID_GROUP, PM.ID_DIRECTORY, PM.ID_USER";

            parameters.Add("@ID_USER", userId);
            parameters.Add("@ID_DIRECTORY", directoryId);
            return myDataAccess.ExecuteQuery(query, parameters, "WFLIST");
        }

        #endregion public implementation
    }
}
