/*
 * Finds a process definition from a table of options, checks that the caller may export it, and
 * returns its XPDL text with its name in a new Hashtable. ExportProcessCore reads the options,
 * looks up the process id by name (narrowed by status or version) when none is given, and loads
 * the row for name, modification time and owning unit. It calls ExportProcessToXPDL only for
 * administrators or for process folder managers of that unit. Errors are raised as plain
 * exceptions whose messages are error keys.
 */
using System;
using System.Data;
using System.Collections;
using System.Globalization;

using Selnotec.My.Data;

using Selnotec.Security;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Processes.Design
{
    #region -- ProcessXPDLManager -----------------------------------------------//

    public partial class ProcessXPDLManager
    {
        /// <summary>
        /// Data access object used by this class's operations and handed to
        /// ProcessDefinitionsManager for lookups.
        /// </summary>
        internal DataAccess jm;

        public ProcessXPDLManager(string providerName, string connectionString)
        {
            jm = new DataAccess(providerName, connectionString);
        }

        /// <summary>
        /// Reuses the caller's DataAccess object rather than creating a new one.
        /// </summary>
        public ProcessXPDLManager(DataAccess parentDataAccess) => jm = parentDataAccess;

        public Hashtable ExportProcessCore(Hashtable processProperties)
        {
            int unitId;
            string xpdl;

            Hashtable browserInfo = new Hashtable();

            // Convert turns a missing key into false or 0, so an absent processId becomes 0, not
            // -1.
            bool isDevelopment = Convert.ToBoolean(processProperties["isDevelopment"]);
            int processId = Convert.ToInt32(processProperties["processId"]);

            int versionHint = Convert.ToInt32(processProperties["versionHint"]);
            string processName = Convert.ToString(processProperties["processName"]);
            string statusHint = Convert.ToString(processProperties["statusHint"]);

            string pwd = Convert.ToString(processProperties["pwd"]);
            string guid = Convert.ToString(processProperties["guid"]);
            WorkflowUserIdentity wfUser = (WorkflowUserIdentity)processProperties["user"];

            ProcessDefinitionsManager ProcessManager = new ProcessDefinitionsManager(jm);

            // Only an explicit -1 triggers the lookup by name; a name is then required.
            if (processId == -1)
            {
                if (!string.IsNullOrEmpty(processName))
                {
                    // A versionHint of -1 means no version: the status narrows the lookup if
                    // given, otherwise the name alone is used.
                    if (versionHint == -1)
                    {
                        if (!string.IsNullOrEmpty(statusHint))
                            processId = ProcessManager.GetProcessIdFromNameAndStatus(processName, statusHint);
                        else
                            processId = ProcessManager.GetProcessIdFromName(processName);
                    }
                    else
                        processId = ProcessManager.GetProcessIdFromNameAndVersion(processName, versionHint);

                    // A -1 from any of the lookups means no match.
                    if (processId == -1)
                        throw new Exception("tcencErrorProcessNotFound");
                }
                else
                    throw new Exception("cencErrorIdOrNameMustBeSpecifiedP");
            }

            DataSet dataSet = ProcessManager.GetProcess(new string[] { "processname", "lastModified", "modifiedByUnit" }, processId, wfUser.LanguageCode.ToUpper());
            DataRow row;

            // Indexing the first row throws when the table is missing or empty, and either case is
            // reported as not found.
            try
            {
                row = dataSet.Tables[Process.ProcessesTableName].Rows[0];
            }
            catch
            {
                throw new Exception("tcencErrorProcessNotFound");
            }

            // The stored name is used only when the caller gave none, so a given name comes back
            // unchanged.
            if (string.IsNullOrEmpty(processName))
                processName = DataAccess.GetStringFieldValue(row, "processname", null);

            DateTime lastModified = DataAccess.GetDateTimeFieldValue(row, "lastModified", DateTime.MinValue);
            // Defaults to -1 when the value is absent; the folder-manager check below tests this
            // unit.
            unitId = DataAccess.GetInt32FieldValue(row, "modifiedByUnit", -1);

            if (wfUser.IsAdministrator || (wfUser.IsProcessFolderManager && wfUser.IsMemberOfProcessFolderManager(unitId)))
            {
                // The timestamp is formatted with a fixed culture, so the text does not depend on
                // the current thread's culture.
                xpdl = ExportProcessToXPDL(processId,
                        wfUser.LanguageCode.ToUpper(),
                        lastModified.ToString("yyyyMMddHHmmssff", new CultureInfo("fr-FR")),
                        pwd,
                        false,
                        isDevelopment,
                        guid);
            }
            else
                throw new Exception("cencErrorUnauthorizedOperation");

            // The caller reads the result through the keys processName and xml.
            browserInfo["processName"] = processName;
            browserInfo["xml"] = xpdl;

            return browserInfo;
        }
    }

    #endregion
}
