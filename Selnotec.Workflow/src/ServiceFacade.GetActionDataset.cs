/*
 * Returns one page of the data items attached to a workflow action. It resolves the acting user,
 * turns the global action ID into request and action numbers, and checks the viewer's access to
 * that request. It then builds filters from the payload, loads all matching rows in sorted order,
 * and slices out the requested page, converting each row to a response object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Globalization;

using Microsoft.CSharp;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.Web.UI;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
        private object GetActionDataset(WorkflowUserIdentity viewer, dynamic payload)
        {
            WorkflowUserIdentity wfContext = GetCurrentOperationUserIdentity(viewer, payload, out bool isArgUserSameAsViewer);
            var filters = new ActionDataFilters
            {
                IsArgUserSameAsViewer = isArgUserSameAsViewer,
                HasActionId = HasProperty(payload.args, "actionId")
            };
            if (filters.HasActionId)
            {
                filters.ActionId = (string)payload.args.actionId;
            }

            // A missing actionId throws an ArgumentException, before any lookup is done.
            if (!filters.HasActionId)
                throw new ArgumentException("An action ID is required.");

            // The first part is the request number and the second is the action number.
            // Invariant-culture parsing keeps this independent of the server locale, and
            // non-numeric parts throw.
            var actionTKs = FromGlobalIdToRelativeId(WorkflowSchemaTypes.Action, filters.ActionId);
            filters.RequestNumber = int.Parse(actionTKs[0], CultureInfo.InvariantCulture);
            filters.ActionNumber = int.Parse(actionTKs[1], CultureInfo.InvariantCulture);

            // A denied viewer gets null instead of an exception.
            if (!viewer.HasViewerRequestAccess(filters.RequestNumber, wfContext))
                return null;

            // If isSuperUserMode is absent, it defaults to true.
            filters.IsSuperUserMode = !HasProperty(payload.args, "isSuperUserMode") || (bool)payload.args.isSuperUserMode;
            filters.HasType = HasProperty(payload.args, "filter.type");
            filters.Type = filters.HasType ? (string)payload.args.filter.type : null;
            // Null name entries become empty strings.
            filters.Names = HasProperty(payload.args, "filter.names") ? Array.ConvertAll<object, string>((object[])payload.args.filter.names, p => (p ?? string.Empty).ToString()) : null;
            var manager = new ActionsDataManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            manager.UpdateActionDataFilters(viewer, wfContext, filters);

            GetPageInfo(payload, out int pageNumber, out int pageSize, out int numberOfRows);

            // Maps client sort keys to database columns. Sorting defaults to NAME ascending.
            var columnMap = new Hashtable
            {
                { "NAME"      , "R.NAME" },
                { "TYPE"      , "R.ID_DATATYPE" },
                { "DISP_ORDER", "PR.DISP_ORDER" }
            };

            KeyedList sortColumns = GetSortColumns(payload, "NAME", "ASC", columnMap);
            var allRows = manager.GetActionDataset(viewer, wfContext, filters, sortColumns);
            int totalCount = allRows.Tables[0].Rows.Count;

            // If there are no rows or the paging values are not positive, an empty page is
            // returned that still reports the total count.
            if (totalCount <= 0 || pageSize <= 0 || pageNumber <= 0)
                return GetListPage(totalCount, 0, numberOfRows, new List<object>());

            
            // The full result set is paged in memory, using numberOfRows as the skip offset.
            var pageRows = allRows.Tables[0].AsEnumerable().Skip(numberOfRows).Take(pageSize);
            List<dynamic> pageItems = new List<dynamic>();
            int count = 0;

            foreach (var row in pageRows)
            {
                pageItems.Add(GetActionDatasetResponse(row, wfContext, payload));
                count++;
            }

            // On the last page, count can be lower than pageSize.
            return GetListPage(totalCount, count, numberOfRows, pageItems);
        }
	}
}
