using System;
using System.Collections;
using System.Data;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// Queries of the diagnostic tab (DiagnosticConfigPages): sizes of the stored files, requests
    /// left open with no open action, system actions running past the engine's timeout, and
    /// actions closed on an unexpected error.
    /// </summary>
    public class DiagnosticManager
    {
        private readonly DataAccess myDataAccess;

        public DiagnosticManager(string providerName, string connectionString)
        {
            myDataAccess = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// FILE_SIZES: one row with the total, average and largest size in bytes of the files
        /// stored with the requests' data.
        /// </summary>
        public DataSet GetFileSizes()
        {
            return myDataAccess.ExecuteQuery("SELECT SUM(VALUE_FILE_SIZE) AS TOTAL_SIZE, AVG(VALUE_FILE_SIZE) AS AVERAGE_SIZE, MAX(VALUE_FILE_SIZE) AS MAX_SIZE " +
                " FROM WFDATASET_VALUE WHERE VALUE_FILE_NAME IS NOT NULL", "FILE_SIZES");
        }

        /// <summary>
        /// STUCK_REQUESTS: open requests (not tests) that have no open action left to move them on.
        /// </summary>
        public DataSet GetStuckRequests()
        {
            return myDataAccess.ExecuteQuery("SELECT PI.ID_PROCESS_INST, P.NAME AS PROCESS_NAME, PI.NAME, U.USERNAME, PI.DATE_OPEN " +
                " FROM WFPROCESS_INST PI INNER JOIN WFPROCESS P ON P.ID_PROCESS=PI.ID_PROCESS LEFT JOIN USERS U ON U.ID_USER=PI.ID_USER_REQUESTER " +
                " WHERE PI.ID_STATE='open' AND PI.TEST='N' " +
                " AND NOT EXISTS (SELECT AI.ID_ACTIVITY_INST FROM WFACTIVITY_INST AI WHERE AI.ID_PROCESS_INST=PI.ID_PROCESS_INST AND AI.ID_STATE='open') " +
                " ORDER BY PI.DATE_OPEN", "STUCK_REQUESTS");
        }

        /// <summary>
        /// TIMEOUT_ACTIVITIES: system actions still running that started more than timeOut
        /// seconds ago.
        /// </summary>
        public DataSet GetTimeoutActivities(int timeOut)
        {
            Hashtable parameters = new Hashtable();
            parameters.Add("@DATE_TIMEOUT", DateTime.UtcNow.AddSeconds(timeOut * -1));
            return myDataAccess.ExecuteQuery("SELECT WAI.ID_PROCESS_INST, P.NAME AS PROCESS_NAME, WAI.DESCRIPTION, U.USERNAME, WAI.DATE_START " +
                " FROM WFACTIVITY_INST WAI INNER JOIN WFACTIVITY WA ON WA.ID_PROCESS=WAI.ID_PROCESS AND WA.ID_ACTIVITY=WAI.ID_ACTIVITY " +
                " INNER JOIN WFPROCESS P ON P.ID_PROCESS=WAI.ID_PROCESS LEFT JOIN USERS U ON U.ID_USER=WAI.ID_USER_REQUESTER " +
                " WHERE WA.ID_ASSIGN_TYPE='PUSH_AUTO_SYSTEM' AND WAI.ID_STATE='open' AND WAI.ID_SUBSTATE='running' " +
                " AND WAI.DATE_START < @DATE_TIMEOUT ORDER BY WAI.DATE_START", parameters, "TIMEOUT_ACTIVITIES");
        }

        /// <summary>
        /// ERROR_ACTIVITIES: actions of open requests that ended on an application error, with
        /// the error message the engine recorded.
        /// </summary>
        public DataSet GetErrorsActivities()
        {
            return myDataAccess.ExecuteQuery("SELECT WAI.ID_PROCESS_INST, P.NAME AS PROCESS_NAME, WAI.DESCRIPTION, U.USERNAME, WAI.DATE_START, WAI.APP_ERROR_MSG " +
                " FROM WFACTIVITY_INST WAI INNER JOIN WFPROCESS P ON P.ID_PROCESS=WAI.ID_PROCESS " +
                " INNER JOIN WFPROCESS_INST PI ON PI.ID_PROCESS_INST=WAI.ID_PROCESS_INST LEFT JOIN USERS U ON U.ID_USER=WAI.ID_USER_REQUESTER " +
                " WHERE PI.ID_STATE='open' AND WAI.APP_ERROR_MSG IS NOT NULL ORDER BY WAI.DATE_START", "ERROR_ACTIVITIES");
        }
    }
}
