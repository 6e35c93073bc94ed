using System.Collections;
using System.Data;
using System.Collections.Generic;

namespace Selnotec.Workflow
{
	using Selnotec.My.Data;

	using Selnotec.Workflow.Security;
	using Selnotec.Workflow.Engine;
	using Selnotec.Workflow.Directories;
	using Selnotec.Workflow.Processes.Design;

  partial class ServiceFacade
  {
		/// <summary>
		/// Returns one page of global user ids for users assignable to the action named in the
		/// payload, read from the read-only database.
		/// </summary>
		private object GetActionAssignableUsers(WorkflowUserIdentity viewer, dynamic payload)
		{
			int processId;
			int actionId;

			GetActionNumbersFromPayload(
				payload,
				out processId,
				out actionId);

			int pageNumber;
			int pageSize;
			int startIndex;

			GetPageInfo(
				payload,
				out pageNumber,
				out pageSize,
				out startIndex);

			// Get the super user mode
			//
			bool isSuperUserMode = !HasProperty(payload.args, "isSuperUserMode")
				|| (bool)payload.args.isSuperUserMode;
			// Get the super user mode
			//

			// Get the nameContains filter
			//
			string nameContainsFilter = null;

			// A filter that is present but empty is rejected rather than treated as no filter.
			if (HasProperty(payload.args, "filter.nameContains"))
			{
				nameContainsFilter = (string)payload.args.filter.nameContains;

				if (string.IsNullOrEmpty(nameContainsFilter))
				{
					throw new System.ArgumentException(
						"The nameContains filter cannot be null or empty.");
				}
			}
			// Get the nameContains filter
			//

			// Get the user context
			//
			bool isSameAsViewer;

			WorkflowUserIdentity userContext
				= GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
			// Get the user context
			//

			DataAccess dataAccess
				= new DataAccess(
					readOnlyDataBaseProviderName,
					readOnlyDataBaseConnectionString);

			WorkflowsManager engine
				= new WorkflowsManager(settings, dataAccess);

			// Get the assignable users
			//
			DataSet data = engine.GetActionAssignableUsers(
				processId,
				actionId,
				userContext,
				isSuperUserMode,
				nameContainsFilter,
				0,
				new string[] { "ID_USER" });

			if (data == null)
			{
				// Return an empty page
				return GetEmptyListPage();
			}

			// Counts the rows visible through the default view, which is what the page enumerates.
			int totalCount = data.Tables[0].DefaultView.Count;

			if (totalCount == 0)
			{
				// Return an empty page
				return GetEmptyListPage();
			}

			List<dynamic> userIds = new List<dynamic>();

			int paginationCount = 0;

			// A zero page number or size, or a start index past the last row, yields a page with
			// the total count but no ids.
			if (pageNumber == 0 || pageSize == 0 || startIndex > totalCount - 1)
			{
				// Return the list page for data range not included
				//
				return GetListPage(totalCount, paginationCount, startIndex, userIds);
			}

			// Fill the returned list
			//
			IEnumerator enumerator
				= data.Tables[0].DefaultView.GetEnumerator();

			int i = 0;

			// Rows up to and including startIndex are skipped, then at most pageSize are taken;
			// with startIndex 10 and pageSize 5, rows 11 to 15 are returned.
			while (enumerator.MoveNext() && paginationCount < pageSize)
			{
				i++;

				if (i > startIndex)
				{
					paginationCount++;

					DataRowView record = (DataRowView)enumerator.Current;

					// A row without an ID_USER value is returned as the global id of user -1.
					userIds.Add(
						ToGlobalId(
							WorkflowSchemaTypes.User,
							DataAccess.GetInt32FieldValue(record,
								"ID_USER", -1)));
				}
			}

			return GetListPage(totalCount, paginationCount, startIndex, userIds);
		}
	}
}
