using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Microsoft.CSharp.RuntimeBinder;
using DalviVio.My;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Runtime.CompilerServices;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
		/// <summary>
		/// Returns a page of processes the resolved identity may start requests in. It returns an
		/// empty page when the category name is unknown or no process applies, and null when a
		/// non-administrator acts for another user.
		/// </summary>
		private object GetLaunchableProcesses(WorkflowUserIdentity viewer, dynamic payload)
		{
			dynamic args = payload.args;
			WorkflowUserIdentity identity = default(WorkflowUserIdentity);
			bool isSameAsViewer = default(bool);

			identity = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
			int pageNumber = default(int), pageSize = default(int), startIndex = default(int);
			GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);
			Hashtable fieldMapping = new Hashtable();
			fieldMapping.Add("NAME", "NAME");
			fieldMapping.Add("UPDATED_AT", "DATE_UPDATE");
			KeyedList sorting = GetSortColumns(payload, "NAME", "ASC", fieldMapping);
			// Sorting by name also sorts by version in the same direction, so several versions of
			// one process come out in a stable order.
			if (sorting.Contains("NAME")) {
				sorting.Add("VERSION", sorting["NAME"]);
			}
			NewRequestsManager manager = new NewRequestsManager(new DataAccess(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString));
			// A category id of -1 means no id filter was given. Only a positive id narrows the
			// query, so 0 also counts as no filter.
			int categoryId = (int)(HasProperty(args, "filter.categoryId") ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Category, args.filter.categoryId) : -1);
			if (categoryId < 0) {
				string categoryName = (string)(HasProperty(args, "filter.categoryName") ? args.filter.categoryName : null);
				if (!string.IsNullOrEmpty(categoryName)) {
					categoryId = manager.GetCategoryIdByName(categoryName);
					// A category name that matches nothing yields an empty page rather than
					// falling back to all categories.
					if (categoryId < 0) {
						return GetEmptyListPage();
					}
				}
			}
			bool qualifyCategoryId = categoryId > 0;
			string candidateOwnerIds = null;
			if (identity.ProcessesAsRequester.Count > 0) {
				// When the viewer acts for itself, the identity's requester process ids are used
				// as they are. Otherwise only an administrator viewer may act for the identity,
				// and only for the processes the viewer is authorized on.
				if (isSameAsViewer) {
					candidateOwnerIds = StringsHelper.Join(",", identity.ProcessesAsRequester.Keys);
				} else {
					if (viewer.IsAdministrator) {
						int[] authorizedProcessIds = viewer.AuthorizeProcesses(identity.ProcessesAsRequester.Keys);
						candidateOwnerIds = authorizedProcessIds.Length > 0 ? string.Join(",", authorizedProcessIds) : null;
					} else {
						return null;
					}
				}
			}
			if (candidateOwnerIds == null) {
				// If the identity cannot submit requests in any process then return
				// an empty collection.
				return GetEmptyListPage();
			}
			// Unrestricted listing needs an administrator or process-folder-manager identity. When
			// acting for another user, the viewer must also be an administrator.
			bool allProcesses;
			if (isSameAsViewer) {
				allProcesses = identity.IsAdministrator || identity.IsProcessFolderManager;
			} else {
				allProcesses = viewer.IsAdministrator && (identity.IsAdministrator || identity.IsProcessFolderManager);
			}
			int totalRowCount = manager.CountNewProcesses(allProcesses, candidateOwnerIds, qualifyCategoryId, categoryId.ToString(CultureInfo.InvariantCulture));
			List<object> copyOfListOfProcesses = new List<object>();
			int readPos = 0;
			// The rows are fetched only when something exists and the paging values are positive.
			// Otherwise the page carries the count with no items.
			if (totalRowCount > 0 && pageSize > 0 && pageNumber > 0) {
				var rows = manager.GetProcesses(allProcesses, candidateOwnerIds, qualifyCategoryId, categoryId.ToString(CultureInfo.InvariantCulture), sorting, pageNumber, pageSize).Tables[0].DefaultView.GetEnumerator();
				while (rows.MoveNext()) {
					copyOfListOfProcesses.Add(GetProcessResponse((DataRowView)rows.Current, identity, payload));
					readPos += 1;
				}
			}
			return GetListPage(totalRowCount, readPos, startIndex, copyOfListOfProcesses);
		}
	}
}
