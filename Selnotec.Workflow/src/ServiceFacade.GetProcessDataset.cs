using System;
using System.Linq;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
		/// <summary>
		/// Gets the list of process data associated with a given process. The 
		/// result is wrapped in a list page.
		/// </summary>
		/// <param name="viewer">The current <see cref="WorkflowUserIdentity"/>.</param>
		/// <param name="payload">The request payload.</param>
		/// <exception cref="ArgumentException">Might be thrown if a request JSON parameter is missing.</exception>
		/// <exception cref="DataException">Might be thrown if an database error occures.</exception>
		private object GetProcessDataset(WorkflowUserIdentity viewer, dynamic payload)
		{
			WorkflowUserIdentity wfuser = GetCurrentOperationUserIdentity(viewer, payload, out bool isSameAsViewer);
			if (!HasProperty(payload.args, "processId"))
				throw new ArgumentException("A process ID is required.");
			int processId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, payload.args.processId);
			bool isProcessSuperAdmin = wfuser.IsProcessSuperUser(processId);
			if (!(isProcessSuperAdmin || wfuser.IsMemberOfProcess(processId)))
			{
				return null;
			}

			// Unless the operation runs as the viewer, the viewer must also belong to the process, so acting for
			// another user does not widen access.
			if (!isSameAsViewer && !((viewer.IsProcessSuperUser(processId))) && !((viewer.IsMemberOfProcess(processId))))
			{
				return null;
			}

			// Sorting fields are optional but not pagination fields.
			GetPageInfo(payload, out int requestedPage, out int pageSize, out int startIndex);

			Hashtable processDataTableColumns = new()
			{
				{ "NAME", "NAME" },
				{ "DESCRIPTION", "DESCRIPTION" },
				{ "DISP_ORDER", "DISP_ORDER" }
			};
			KeyedList sortColumns = GetSortColumns(payload, "NAME", "ASC", processDataTableColumns);
			var parameters = new FilterCriteriaCollection();
			parameters.Add(new FilterCriteria("ID_PROCESS", processId, ComparisonOperators.EqualTo));
			// The VISIBLE filter is skipped only when the acting user is process super user and
			// the viewer is too, or the operation runs as the viewer; otherwise hidden fields are excluded.
			if (!(isProcessSuperAdmin && ((isSameAsViewer || viewer.IsProcessSuperUser(processId)))))
				parameters.Add(new FilterCriteria("VISIBLE", "Y", ComparisonOperators.EqualTo));

			var dataManager = new Selnotec.Workflow.Processes.Design.ProcessDataManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
			// Both page arguments are 0 so the full set is fetched; filtering and paging happen in
			// memory.
			DataSet resultDS = dataManager.GetProcessData(0, 0, GetProcessDatasetTableColumns(), sortColumns, parameters, "EN");

			if (resultDS.Tables[0].Rows.Count == 0)
			{
				// Empty list!
				return GetEmptyListPage();
			}

			// Eliminate data that should not be accessed by the current user.
			if (!isProcessSuperAdmin)
			{
				// Delete only marks rows while enumerating; they stay in the collection until
				// AcceptChanges, so the loop is not disturbed by removals.
				foreach (DataRow drow in resultDS.Tables[0].Rows)
				{
					if (!wfuser.HasProcessDataAccess(processId, DataAccess.GetInt32FieldValue(drow["ID_RELDATA"], -1)))
						drow.Delete();
				}
				resultDS.Tables[0].AcceptChanges();
			}

			// Eliminate data that should not be accessed by the viewer.
			if (!(isSameAsViewer || viewer.IsProcessSuperUser(processId)))
			{
				// Second pass: a row kept for the acting user is still dropped here unless the
				// viewer may access it too, so the result is the intersection of both users'
				// rights.
				foreach (DataRow drow in resultDS.Tables[0].Rows)
				{
					if (!viewer.HasProcessDataAccess(processId, DataAccess.GetInt32FieldValue(drow["ID_RELDATA"], -1)))
						drow.Delete();
				}
				resultDS.Tables[0].AcceptChanges();
			}

			// The total counts only rows left after both access filters.
			var totalCount = resultDS.Tables[0].Rows.Count;
			if (totalCount == 0)
			{
				// Empty list!
				return GetEmptyListPage();
			}

			// Convert the result set into our page format.
			var rowsPage = new List<object>();
			var rowCount = 0;
			// A zero or negative page size or page number returns the total count with no rows.
			if (pageSize <= 0 || requestedPage <= 0)
				return GetListPage(totalCount, rowCount, startIndex, rowsPage);
			// startIndex is used as the number of rows skipped, so paging relies on the order the
			// query already applied.
			foreach (DataRow drow in resultDS.Tables[0].AsEnumerable().Skip(startIndex).Take(pageSize))
			{
				rowsPage.Add(GetProcessDataResponse(drow, wfuser, payload));
				rowCount++;
			}

			return GetListPage(totalCount, rowCount, startIndex, rowsPage);
		}

		private static string[] GetProcessDatasetTableColumns()
			=> new string[] { "ID_RELDATA", "ID_PROCESS", "NAME", "ID_DATATYPE", "DIRECTION", "DESCRIPTION", "ID_DATASET_DEFAULT" };
	}
}
