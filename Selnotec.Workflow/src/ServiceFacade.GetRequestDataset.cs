namespace Selnotec.Workflow
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Odbc;
	using System.Linq;
	using System.Security.Principal;
	using Selnotec.My.Collections;
	using Selnotec.Security;
	using Selnotec.Workflow.Directories;
	using Selnotec.Workflow.Processes.Design;
	using Selnotec.Workflow.Processes.Runtime;
	using Selnotec.Workflow.Security;

	/// <summary>
	/// ServiceFacade
	/// </summary>
	public partial class ServiceFacade
	{
		/// <summary>
		/// GetRequestDataset
		/// </summary>
		/// <param name="viewer">The viewer.</param>
		/// <param name="payload">The payload.</param>
		/// <returns>
		/// A DataSet.
		/// </returns>
		private object GetRequestDataset(WorkflowUserIdentity viewer, dynamic payload)
		{
			WorkflowUserIdentity requestCurrentUser = GetCurrentOperationUserIdentity(viewer, payload, out bool isArgUserSameAsViewer);
			RequestDataFilters filters = new RequestDataFilters { IsArgUserSameAsViewer = isArgUserSameAsViewer };

			filters.HasRequestId = HasProperty(payload.args, "requestId");
			filters.RequestId = filters.HasRequestId ? (string)payload.args.requestId : null;
			if (!filters.HasRequestId)
			{
				throw new ArgumentException("A request ID is required.");
			}

			// Access is checked against the numeric request number, so the global ID must be
			// converted before the check.
			filters.RequestNumber = FromGlobalIdToNumericId(WorkflowSchemaTypes.Request, filters.RequestId);

			// validate that the viewer has access to the request for the current operation user
			if (!viewer.HasViewerRequestAccess(filters.RequestNumber, requestCurrentUser))
			{
				// A viewer without access gets null rather than an exception, so callers cannot
				// tell a denied request from one with no data.
				return null;
			}

			// A missing isSuperUserMode argument counts as true; only an explicit false turns
			// super-user mode off.
			filters.IsSuperUserMode = !HasProperty(payload.args, "isSuperUserMode") || (bool)payload.args.isSuperUserMode;
			filters.HasType = HasProperty(payload.args, "filter.type");
			filters.Type = filters.HasType ? (string)payload.args.filter.type : null;
			// Null name entries become empty strings so the filter list never holds nulls.
			filters.Names = HasProperty(payload.args, "filter.names") ? Array.ConvertAll<object, string>((object[])payload.args.filter.names, p => (p ?? string.Empty).ToString()) : null;

			RequestsDataManager manager = new RequestsDataManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
			// Filters are completed here, after access is confirmed, and before the dataset is
			// loaded with them.
			manager.UpdateRequestDataFilters(viewer, requestCurrentUser, filters);

			// loading options from payload
			int pageNumber;
			int size;
			int skip;
			GetPageInfo(payload, out pageNumber, out size, out skip);

			// preparing options
			Hashtable reference = new Hashtable
			{
				{ "NAME", "R.NAME" },
				{ "TYPE", "R.ID_DATATYPE" },
				{ "DISP_ORDER", "PR.DISP_ORDER" }
			};

			KeyedList sort = GetSortColumns(payload, "NAME", "ASC", reference);

			// get full dataset
			DataSet data = manager.GetRequestDataset(viewer, requestCurrentUser, filters, sort);

			// process only the current requested page
			int total = data.Tables[0].Rows.Count;
			// An empty result or a zero page size or page number still reports the full total,
			// with no items.
			if ((total <= 0) || (size <= 0) || (pageNumber <= 0))
			{
				return GetListPage(total, 0, skip, new List<dynamic>());
			}
			else
			{
				// Paging runs in memory over the full dataset; a skip past the end yields an empty
				// page.
				IEnumerable<DataRow> rows = data.Tables[0].AsEnumerable().Skip(skip).Take(size);
				List<dynamic> items = new List<dynamic>();
				int itemCount = 0;

				foreach (DataRow row in rows)
				{
					// transform row to item
					items.Add(GetRequestDataResponse(row, requestCurrentUser, payload));
					// The page can be shorter than size on the last page, so the real item count
					// is passed on.
					itemCount++;
				}

				return GetListPage(total, itemCount, skip, items);
			}
		}
	}
}
