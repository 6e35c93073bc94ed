using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// What the portal's lists read beside the rows they show: the process data values of the
    /// listed requests, and the help of a process or action.
    /// </summary>
    public class Helper : RuntimeListManager
    {
        #region Constructors

        public Helper(string providerName, string connectionString) : base(providerName, connectionString) { }

        #endregion

        #region Process data of requests

        public DataSet GetRequestData(FilterCriteriaCollection filters, Hashtable parameters)
        {
            return GetRequestData(filters, parameters, null, null);
        }

        /// <summary>
        /// The first values of the process data of the requests (table DATA: ID_PROCESS_INST,
        /// ID_PROCESS, ID_RELDATA, ID_DATASET, DATA_NUM_VALUE, DATA_NAME, DATA_TYPE and the
        /// DATA_VALUE_ columns), of the given data names (comma separated, all for none).
        /// </summary>
        /// <remarks>
        /// The requests are those of the id list when there is one; the criterion
        /// EXISTS_PROCESS_DATA holds a sub-query of request ids (values in parameters); other
        /// criteria name the request as PI2.
        /// </remarks>
        public DataSet GetRequestData(FilterCriteriaCollection filters, Hashtable parameters, string dataNames, List<int> requestIds)
        {
            parameters = new Hashtable(parameters ?? new Hashtable());
            string sql = "SELECT PI2.ID_PROCESS_INST, PI2.ID_PROCESS, PIR.ID_RELDATA, PIR.ID_DATASET, DV.NUM_VALUE AS DATA_NUM_VALUE, R.NAME AS DATA_NAME, R.ID_DATATYPE AS DATA_TYPE," +
                         " DV.VALUE_TEXT AS DATA_VALUE_TEXT, DV.VALUE_NUMERIC AS DATA_VALUE_NUMERIC, DV.VALUE_DATETIME AS DATA_VALUE_DATETIME, DV.VALUE_FILE_NAME AS DATA_VALUE_FILENAME" +
                         " FROM WFPROCESS_INST PI2, WFPROCESS_INST_RELDATA PIR, WFRELDATA R, WFDATASET_VALUE DV" +
                         " WHERE PIR.ID_PROCESS_INST=PI2.ID_PROCESS_INST AND R.ID_RELDATA=PIR.ID_RELDATA AND DV.ID_DATASET=PIR.ID_DATASET AND DV.NUM_VALUE=1 ";
            FilterCriteriaCollection others = new FilterCriteriaCollection();
            foreach (FilterCriteria criteria in filters ?? new FilterCriteriaCollection())
            {
                if (criteria.Name == "EXISTS_PROCESS_DATA")
                    sql += " AND PI2.ID_PROCESS_INST IN (" + criteria.Value + ") ";
                else
                    others.Add(criteria);
            }
            sql += Where(others, parameters, "PI2", null);
            if (!string.IsNullOrEmpty(dataNames))
            {
                List<string> names = new List<string>();
                foreach (string name in dataNames.Split(','))
                    if (name.Trim().Length > 0) names.Add(name.Trim());
                sql += " AND R.NAME IN (" + ParameterList(parameters, "DATA_NAME", names) + ") ";
            }
            if (requestIds != null)
                sql += " AND PI2.ID_PROCESS_INST IN (" + ParameterList(parameters, "ID_PROCESS_INST", requestIds) + ") ";
            return dataAccess.ExecuteQuery(sql + " ORDER BY PI2.ID_PROCESS_INST, R.NAME", parameters, "DATA");
        }

        #endregion

        #region Help

        /// <summary>
        /// The process's name, description, version and help (table INSTANCE_INFO).
        /// </summary>
        public DataSet GetProcessInformation(int processId)
        {
            return dataAccess.ExecuteQuery("SELECT ID_PROCESS, NAME, DESCRIPTION, VERSION, HELP, HELP_LINK, HELP_MAIL FROM WFPROCESS WHERE ID_PROCESS=@ID_PROCESS",
                new Hashtable { { "@ID_PROCESS", processId } }, "INSTANCE_INFO");
        }

        /// <summary>
        /// The action's name, description and help, with its process's version (table
        /// INSTANCE_INFO).
        /// </summary>
        public DataSet GetActivityInformation(int processId, int activityId)
        {
            return dataAccess.ExecuteQuery("SELECT A.ID_PROCESS, A.ID_ACTIVITY, A.NAME, A.DESCRIPTION, P.VERSION, A.HELP, A.HELP_LINK, A.HELP_MAIL FROM WFACTIVITY A, WFPROCESS P" +
                " WHERE A.ID_PROCESS=P.ID_PROCESS AND A.ID_PROCESS=@ID_PROCESS AND A.ID_ACTIVITY=@ID_ACTIVITY",
                new Hashtable { { "@ID_PROCESS", processId }, { "@ID_ACTIVITY", activityId } }, "INSTANCE_INFO");
        }

        #endregion
    }
}
