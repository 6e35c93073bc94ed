using System.Collections;
using System.Data;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// The process a new request is started from.
    /// </summary>
    public class ProcessManager : RuntimeListManager
    {
        #region Constructors

        public ProcessManager(string providerName, string connectionString) : base(providerName, connectionString) { }

        public ProcessManager(DataAccess dataAccess) : base(dataAccess) { }

        #endregion

        /// <summary>
        /// The process (table WFPROCESS): the newest version of the named one when a name is
        /// given, of the given test flag when filterOnTest; else the one of the id.
        /// </summary>
        public DataSet GetProcess(int processId, string processName, string test, bool filterOnTest)
        {
            if (string.IsNullOrEmpty(processName))
                return dataAccess.ExecuteQuery("SELECT * FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS", new Hashtable { { "@ID_PROCESS", processId } }, "WFPROCESS");
            Hashtable parameters = new Hashtable { { "@NAME", processName } };
            string sql = "SELECT * FROM WFPROCESS WHERE NAME=@NAME";
            if (filterOnTest)
            {
                sql += " AND TEST=@TEST";
                parameters["@TEST"] = test;
            }
            return dataAccess.ExecuteQuery(sql + " ORDER BY VERSION DESC", parameters, "WFPROCESS", 1, 1);
        }
    }
}
