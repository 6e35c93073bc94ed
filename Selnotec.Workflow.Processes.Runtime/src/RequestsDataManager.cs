/*
 * Loads the data rows attached to a workflow request and checks access for two identities: the
 * user whose data is read and the viewer who looks at it. GetRequestData checks both identities
 * and returns the one row for a single related-data number. For lists, GetRequestDataset uses the
 * process number, flags and criteria that UpdateRequestDataFilters puts on a RequestDataFilters
 * object, so that call comes first. GetRequestDataset then drops rows the user or viewer may not
 * see.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Security.Principal;
using System.Web;
using Selnotec.My.Security;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Runtime
{
    public class RequestsDataManager
    {
        #region Private Variables        
        private readonly DataAccess dataAccess;
        #endregion

        #region Constructors


        
        public RequestsDataManager(string providerName, string connectionString)
        {
            dataAccess = new DataAccess(providerName, connectionString);
        }

        
        public RequestsDataManager(DataAccess dataAccess)
        {
            this.dataAccess = dataAccess;
        }

        
        /// <summary>
        /// The second provider and connection pair is used only when the distributed source is
        /// requested and there is more than one connection string. For example, two strings with
        /// the flag set pick index 1, while one string picks index 0.
        /// </summary>
        public RequestsDataManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
        {
            if (useDistributedDatabaseSource && connectionStrings.Count > 1)
                dataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
            else
                dataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
        }

        #endregion
        
        #region Public methods


        
        public DataRow GetRequestData(WorkflowUserIdentity viewer, WorkflowUserIdentity user, RequestDataFilters filters)
        {
            // The viewer's right to the request is checked before any process lookup.
            if (!viewer.HasViewerRequestAccess(filters.RequestNumber, user))
                throw new UnauthorizedAccessException("Unauthorized access to the request.");

            int processNumber;
            // The out parameter gives the request's process, and the checks below and the later
            // calls on these filters depend on it.
            filters.IsProcessSuperUser = user.IsRequestSuperUser(filters.RequestNumber, out processNumber);
            filters.ProcessNumber = processNumber;
            if (!filters.IsProcessSuperUser && !user.HasProcessDataAccess(filters.ProcessNumber, filters.RelDataNumber))
                throw new UnauthorizedAccessException("Unauthorized access to the request data.");
            // The viewer check is skipped when the viewer is the user, because the user check
            // above already covers it.
            if (!filters.IsArgUserSameAsViewer && !viewer.IsProcessSuperUser(filters.ProcessNumber) && !viewer.HasProcessDataAccess(filters.ProcessNumber, filters.RelDataNumber))
                throw new UnauthorizedAccessException("Unauthorized access to the request data.");

            filters.FilterCriterias = new FilterCriteriaCollection();
            // Limits the query to the single related-data number named in the filters.
            filters.FilterCriterias.Add(new FilterCriteria("ID_RELDATA", filters.RelDataNumber, "R.ID_RELDATA"));

            var cManager = new RequestsFollowUpManager(dataAccess);
            var dsData = cManager.GetAssociatedData(filters.RequestNumber, filters.FilterCriterias, null, 0, 0);

            // An empty result is an error here, and only the first row is returned.
            if (dsData.Tables[0].Rows.Count == 0)
                throw new InvalidOperationException("The request data does not exist.");

            return dsData.Tables[0].Rows[0];
        }

        
        public void UpdateRequestDataFilters(WorkflowUserIdentity viewer, WorkflowUserIdentity user, RequestDataFilters filters)
        {
            int processNumber;
            filters.IsProcessSuperUser = user.IsRequestSuperUser(filters.RequestNumber, out processNumber);
            filters.ProcessNumber = processNumber;
            // Super-user mode is cleared when the user is not a super user of the request's
            // process, so a caller cannot force it on.
            if (filters.IsSuperUserMode && !filters.IsProcessSuperUser)
                filters.IsSuperUserMode = false;

            filters.FilterCriterias = new FilterCriteriaCollection();
            // Hidden rows are also filtered out in super-user mode when a different viewer is not
            // a super user of the process.
            if (!filters.IsSuperUserMode || (!filters.IsArgUserSameAsViewer && !viewer.IsProcessSuperUser(filters.ProcessNumber)))
                filters.FilterCriterias.Add(new FilterCriteria("VISIBLE", "Y", "PR.VISIBLE"));

            if (filters.HasType)
                filters.FilterCriterias.Add(new FilterCriteria("ID_DATATYPE", filters.Type));

            // Without names, only the visibility and type criteria apply.
            if (filters.Names == null)
                return;

            // One name becomes an equality test. Several names are quoted with apostrophes doubled
            // and joined for an In test, so ["a","O'K"] becomes 'a','O''K'.
            if (filters.Names.Length == 1)
                filters.FilterCriterias.Add(new FilterCriteria("NAME", filters.Names[0]));
            else if (filters.Names.Length > 1)
                filters.FilterCriterias.Add(new FilterCriteria("NAME", string.Join(",", Array.ConvertAll(filters.Names, delegate(string name) { return "'" + (name == null ? null : name.Replace("'", "''")) + "'"; })), ComparisonOperators.In));
        }

        
        public DataSet GetRequestDataset(WorkflowUserIdentity viewer, WorkflowUserIdentity user, RequestDataFilters filters, KeyedList sortColumns)
        {
            var cManager = new RequestsFollowUpManager(dataAccess);
            var dsData = cManager.GetAssociatedData(filters.RequestNumber, filters.FilterCriterias, sortColumns, 0, 0);

            // An empty result goes back unchanged.
            if (dsData.Tables[0].Rows.Count == 0)
                return dsData;

            if (!filters.IsSuperUserMode)
            {
                // Deleting marks each row, and AcceptChanges then removes the marked rows. A
                // missing ID_RELDATA is read as -1 before the access check.
                foreach (DataRow row in dsData.Tables[0].Rows)
                {
                    if (!user.HasProcessDataAccess(filters.ProcessNumber, DataAccess.GetInt32FieldValue(row["ID_RELDATA"], -1)))
                        row.Delete();
                }
                dsData.Tables[0].AcceptChanges();
            }

            // The viewer pass is skipped when the viewer is the user or a super user of the
            // process.
            if (filters.IsArgUserSameAsViewer || viewer.IsProcessSuperUser(filters.ProcessNumber))
                return dsData;

            foreach (DataRow row in dsData.Tables[0].Rows)
            {
                if (!viewer.HasProcessDataAccess(filters.ProcessNumber, DataAccess.GetInt32FieldValue(row["ID_RELDATA"], -1)))
                    row.Delete();
            }
            dsData.Tables[0].AcceptChanges();

            return dsData;
        }

        #endregion
    }


    /// <summary>
    /// State shared between UpdateRequestDataFilters and the two read methods, which set the
    /// process number, super-user flags and criteria on it.
    /// </summary>
    public class RequestDataFilters
    {
        public bool IsArgUserSameAsViewer { get; set; }

        public bool HasRequestId { get; set; }

        public string RequestId { get; set; }

        public int RequestNumber { get; set; }

        public int RelDataNumber { get; set; }

        public bool IsProcessSuperUser { get; set; }

        public int ProcessNumber { get; set; }

        public bool IsSuperUserMode { get; set; }

        public bool HasType { get; set; }

        public string Type { get; set; }

        public string[] Names { get; set; }
        
        public FilterCriteriaCollection FilterCriterias { get; set; }
    }
}
