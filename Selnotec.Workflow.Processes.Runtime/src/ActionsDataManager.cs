/*
 * Reads action-related data for a request through ActionFollowUpManager on the DataAccess chosen
 * at construction, and checks access for both the acting user and the viewer. GetActionData checks
 * access up front and fetches one row by ID_RELDATA. UpdateActionDataFilters resolves the process
 * number and super-user state and builds the visibility, type and name criteria on the filters
 * object. GetActionDataset reads those same fields, so it expects them filled first, and then
 * drops rows the user or viewer may not see.
 */
using System;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Processes.Runtime
{
    public class ActionsDataManager
    {
        private readonly DataAccess dataAccess;

        public ActionsDataManager(string providerName, string connectionString) => this.dataAccess = new DataAccess(providerName, connectionString);

        public ActionsDataManager(DataAccess dataAccess) => this.dataAccess = dataAccess;

        /// <summary>
        /// Index 1 is used only when the distributed flag is set and there are at least two
        /// connection strings; with one entry, index 0 is used even if the flag is set. Provider
        /// names are read at the same index.
        /// </summary>
        public ActionsDataManager(KeyedList providerNames, KeyedList connectionStrings, bool useDistributedDatabaseSource)
        {
            if (useDistributedDatabaseSource && connectionStrings.Count > 1)
            {
                this.dataAccess = new DataAccess(Convert.ToString(providerNames[1]), Convert.ToString(connectionStrings[1]));
            }
            else
            {
                this.dataAccess = new DataAccess(Convert.ToString(providerNames[0]), Convert.ToString(connectionStrings[0]));
            }
        }

        /// <summary>
        /// Checks the viewer's access to the request first, then the user's and the viewer's access to this item.
        /// Throws UnauthorizedAccessException when any check fails, and
        /// InvalidOperationException when no row matches. Returns only the first row.
        /// </summary>
        public DataRow GetActionData(WorkflowUserIdentity viewer, WorkflowUserIdentity user, ActionDataFilters filters)
        {
            if (!viewer.HasViewerRequestAccess(filters.RequestNumber, user))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the request.");
            }

            // The out value is the request's process number, stored on filters because the later
            // checks and the caller use it.
            filters.IsProcessSuperUser = user.IsRequestSuperUser(filters.RequestNumber, out var processNumber);
            filters.ProcessNumber = processNumber;
            // A request super user skips the user's own related-data check.
            if (!filters.IsProcessSuperUser && !user.HasProcessDataAccess(filters.ProcessNumber, filters.RelDataNumber))
                throw new UnauthorizedAccessException("Unauthorized access to the action data.");
            // The viewer check is skipped when the user is the viewer or the viewer is a super
            // user of the process.
            if (!filters.IsArgUserSameAsViewer && !viewer.IsProcessSuperUser(filters.ProcessNumber) && !viewer.HasProcessDataAccess(filters.ProcessNumber, filters.RelDataNumber))
                throw new UnauthorizedAccessException("Unauthorized access to the action data.");

            // Replaces any criteria already on filters, so this lookup matches by related-data
            // number alone.
            filters.FilterCriterias = new FilterCriteriaCollection();
            ComparisonOperators comparisonOperators = ComparisonOperators.Equal;
            FilterCriteria filterCriteria = new FilterCriteria("ID_RELDATA", (object)filters.RelDataNumber, "R.ID_RELDATA", comparisonOperators);
            filters.FilterCriterias.Add(filterCriteria);
            ActionFollowUpManager actionFollowUpManager = new ActionFollowUpManager(this.dataAccess);
            DataSet associatedData = actionFollowUpManager.GetAssociatedData(filters.RequestNumber, filters.ActionNumber, filters.FilterCriterias, (KeyedList)null, 0, 0);
            if (associatedData.Tables[0].Rows.Count == 0)
                throw new InvalidOperationException("The action data does not exist.");
            return associatedData.Tables[0].Rows[0];
        }

        public void UpdateActionDataFilters(WorkflowUserIdentity viewer, WorkflowUserIdentity user, ActionDataFilters filters) {
            filters.IsProcessSuperUser = user.IsRequestSuperUser(filters.RequestNumber, out var processNumber);
            filters.ProcessNumber = processNumber;
            // Super-user mode is kept only when the user really is a super user for this request's
            // process.
            if (filters.IsSuperUserMode && !filters.IsProcessSuperUser)
                filters.IsSuperUserMode = false;
            filters.FilterCriterias = new FilterCriteriaCollection();

            // Hidden items are filtered out unless super-user mode is on and the viewer is either
            // the user or a process super user too.
            if (!filters.IsSuperUserMode || (!filters.IsArgUserSameAsViewer && !viewer.IsProcessSuperUser(filters.ProcessNumber))) {
                filters.FilterCriterias.Add(new FilterCriteria("VISIBLE", (object)"Y", "PR.VISIBLE", ComparisonOperators.Equal));
            }
            if (filters.HasType)
                filters.FilterCriterias.Add(new FilterCriteria("ID_DATATYPE", (object)filters.Type, "R.ID_DATATYPE", ComparisonOperators.Equal));
            if (filters.Names == null)
                return;
            // One name compares with Equal; several names are quoted, with embedded quotes doubled
            // and null as empty, then joined for an In criterion, e.g. {"a", "O'Brien"} becomes
            // 'a','O''Brien'.
            if (filters.Names.Length == 1)
                filters.FilterCriterias.Add(new FilterCriteria("NAME", (object)filters.Names[0], ComparisonOperators.Equal));
            else if (filters.Names.Length > 1)
                filters.FilterCriterias.Add(new FilterCriteria("NAME", (object)string.Join(",", Array.ConvertAll<string, string>(filters.Names, (Converter<string, string>)(name => "'" + (name ?? string.Empty).Replace("'", "''") + "'"))), ComparisonOperators.In));
        }

        /// <summary>
        /// Uses FilterCriterias, ProcessNumber and IsSuperUserMode as they stand, so
        /// UpdateActionDataFilters is expected to have run on the same filters.
        /// </summary>
        public DataSet GetActionDataset(WorkflowUserIdentity viewer, WorkflowUserIdentity user, ActionDataFilters filters, KeyedList sortColumns) {
            ActionFollowUpManager actionFollowUpManager = new ActionFollowUpManager(this.dataAccess);
            DataSet associatedData = actionFollowUpManager.GetAssociatedData(filters.RequestNumber, filters.ActionNumber, filters.FilterCriterias, sortColumns, 0, 0);
            // An empty result returns without any access filtering.
            if (associatedData.Tables[0].Rows.Count == 0)
                return associatedData;
            // Outside super-user mode, rows whose related data the user cannot access are deleted,
            // with -1 passed as the fallback value for ID_RELDATA.
            if (!filters.IsSuperUserMode)
            {
                foreach (DataRow row in (InternalDataCollectionBase)associatedData.Tables[0].Rows)
                {
                    if (!user.HasProcessDataAccess(filters.ProcessNumber, DataAccess.GetInt32FieldValue(row["ID_RELDATA"], -1)))
                        row.Delete();
                }
                // Commits the deletions so the viewer pass and the caller see only the kept rows.
                associatedData.Tables[0].AcceptChanges();
            }
            // Same pruning for the viewer, unless the viewer is the user or a process super user.
            if (!filters.IsArgUserSameAsViewer && !viewer.IsProcessSuperUser(filters.ProcessNumber))
            {
                foreach (DataRow row in (InternalDataCollectionBase)associatedData.Tables[0].Rows)
                {
                    if (!viewer.HasProcessDataAccess(filters.ProcessNumber, DataAccess.GetInt32FieldValue(row["ID_RELDATA"], -1)))
                        row.Delete();
                }
                associatedData.Tables[0].AcceptChanges();
            }
            return associatedData;
        }
    }
}
