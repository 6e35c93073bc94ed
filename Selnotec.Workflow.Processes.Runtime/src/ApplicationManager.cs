using System.Collections;
using System.Data;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// What the portal reads to start and complete the application of an action.
    /// </summary>
    public class ApplicationManager : RuntimeListManager
    {
        #region Constructors

        public ApplicationManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public ApplicationManager(DataAccess dataAccess) : base(dataAccess) { }

        #endregion

        /// <summary>
        /// The action of the criteria (on AI) with its activity and process (table WFACTIVITY_INST).
        /// </summary>
        public DataSet GetExistingProcessActivityInformation(FilterCriteriaCollection filters)
        {
            Hashtable parameters = new Hashtable();
            return dataAccess.ExecuteQuery("SELECT " + ActionsListManager.Columns + ", A.ID_EXEC_TYPE, A.ID_RELDATA_ASSIGN, A.ID_ACTIVITY_ASSIGN_AS, PI.ID_STATE AS PI_ID_STATE " +
                ActionsListManager.From + Where(filters, parameters, "AI", "AI.DATE_LIMIT"), parameters, "WFACTIVITY_INST");
        }

        public DataSet GetExistingActivityInformation(FilterCriteriaCollection filters)
        {
            return GetExistingProcessActivityInformation(filters);
        }

        /// <summary>
        /// The application and where it is reached (table WFAPPLICATION).
        /// </summary>
        public DataSet GetApplicationRedirectionInformation(int applicationId)
        {
            return dataAccess.ExecuteQuery("SELECT ID_APPLICATION, NAME, DESCRIPTION, ID_APP_TYPE, URL, ENCTYPE, CONTEXT_SCHEMA, CONTEXT_SCHEMA_EMBEDDED FROM WFAPPLICATION WHERE ID_APPLICATION=@ID_APPLICATION",
                new Hashtable { { "@ID_APPLICATION", applicationId } }, "WFAPPLICATION");
        }

        /// <summary>
        /// The number of the request's data that the action writes and that are locked (table LOCK,
        /// column NBLOCK).
        /// </summary>
        public DataSet CountNumberOfLock(int processInstanceId, int activityInstanceId)
        {
            return dataAccess.ExecuteQuery("SELECT COUNT(*) AS NBLOCK FROM WFPROCESS_INST_RELDATA PIR, WFACTIVITY_INST_RELDATA AIR WHERE PIR.ID_PROCESS_INST=@ID_PROCESS_INST" +
                " AND AIR.ID_PROCESS_INST=PIR.ID_PROCESS_INST AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST AND AIR.ID_RELDATA=PIR.ID_RELDATA AND AIR.DIRECTION='OUT' AND PIR.DATALOCK='Y'",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_ACTIVITY_INST", activityInstanceId } }, "LOCK");
        }

        public DataSet GetUserInfosFromId(int userId)
        {
            return RequestsFollowUpManager.UserInfos(dataAccess, userId);
        }
    }
}
