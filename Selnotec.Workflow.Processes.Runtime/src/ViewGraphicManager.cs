using System.Collections;
using System.Data;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The requests and sub-requests the graphical follow-up draws.
    /// </summary>
    public class ViewGraphicManager : RuntimeListManager
    {
        #region Constructors

        public ViewGraphicManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public ViewGraphicManager(DataAccess dataAccess) : base(dataAccess) { }

        #endregion

        /// <summary>
        /// The action of the request that started a sub-request: ID_SUBPROCESS_INST and the
        /// sub-request's process ID_PROCESS; null when there is no such action.
        /// </summary>
        public DataRow GetActionSubRequest(int processInstanceId, int activityInstanceId)
        {
            DataSet rows = dataAccess.ExecuteQuery("SELECT AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST, AI.ID_SUBPROCESS_INST, SPI.ID_PROCESS FROM WFACTIVITY_INST AI" +
                " LEFT JOIN WFPROCESS_INST SPI ON SPI.ID_PROCESS_INST=AI.ID_SUBPROCESS_INST WHERE AI.ID_PROCESS_INST=@ID_PROCESS_INST AND AI.ID_ACTIVITY_INST=@ID_ACTIVITY_INST",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_ACTIVITY_INST", activityInstanceId } }, "WFACTIVITY_INST");
            return rows.Tables[0].Rows.Count == 0 ? null : rows.Tables[0].Rows[0];
        }

        /// <summary>
        /// The request (table WFPROCESS_INST).
        /// </summary>
        public DataSet GetRequest(int processInstanceId)
        {
            return dataAccess.ExecuteQuery("SELECT ID_PROCESS_INST, ID_PROCESS, NAME, DESCRIPTION, ID_STATE, ID_SUBSTATE, ID_PARENTPROCESS_INST, ID_PARENTACTIVITY_INST FROM WFPROCESS_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }, "WFPROCESS_INST");
        }

        /// <summary>
        /// The actions of the request that started a sub-request (table WFACTIVITY_INST).
        /// </summary>
        public DataSet GetRequestSubProcessActions(int processInstanceId)
        {
            return dataAccess.ExecuteQuery("SELECT ID_PROCESS_INST, ID_ACTIVITY_INST, ID_ACTIVITY, ID_SUBPROCESS_INST FROM WFACTIVITY_INST WHERE ID_PROCESS_INST=@ID_PROCESS_INST AND ID_SUBPROCESS_INST IS NOT NULL ORDER BY ID_ACTIVITY_INST",
                new Hashtable { { "@ID_PROCESS_INST", processInstanceId } }, "WFACTIVITY_INST");
        }
    }
}
