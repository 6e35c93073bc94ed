/*
 * Returns one page of activities for a single process, for a viewer who may be acting for another
 * operation user. The payload supplies paging, sort order and optional filters on activity type
 * and history visibility, which become filter criteria for a count query and then a paged fetch on
 * the read-only database. Each row is shaped by GetActivityResponse, and GetListPage wraps the
 * items with the total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.My.IO;
using Selnotec.My.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private dynamic GetActivities(WorkflowUserIdentity viewer, dynamic payload)
        {
            bool isSameAsViewer;
            WorkflowUserIdentity operationUser = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

            int page;
            int itemsPerPage;
            int firstItem;
            GetPageInfo(payload, out page, out itemsPerPage, out firstItem);

            // Offers NAME, DESCRIPTION and DISP_ORDER as sort keys, each mapped to the same
            // column, with NAME ascending as the default.
            var orderByFields = new System.Collections.Hashtable() {
                {"NAME", "NAME"},
                {"DESCRIPTION", "DESCRIPTION"},
                {"DISP_ORDER", "DISP_ORDER"}
            };
            KeyedList orderByColumns = GetSortColumns(payload, "NAME", "ASC", orderByFields);

            FilterCriteriaCollection filters = new FilterCriteriaCollection();

            string activityType = HasProperty(payload.args, "filter.type") ? (string)payload.args.filter.type : null;
            // A missing or empty filter.type adds no type filter.
            if (!string.IsNullOrEmpty(activityType))
            {
                filters.Add(new FilterCriteria("ID_ACTIVITY_TYPE", activityType, Selnotec.My.Data.ComparisonOperators.Equal));
            }

            // Validacion si solo son actividades visibles
            bool hasVisibilityFilter = HasProperty(payload.args, "filter.isVisibleInHistory");

            bool visibleActivity = hasVisibilityFilter ? (bool)payload.args.filter.isVisibleInHistory : false;
            // The filter is added whenever the property is present, so false narrows results to
            // "N" instead of being ignored.
            if (hasVisibilityFilter)
            {
                filters.Add(new FilterCriteria("VISIBLE", visibleActivity ? "Y" : "N", Selnotec.My.Data.ComparisonOperators.Equal));
            }

            // A missing processId becomes -1, and zero or below leads to the ArgumentException
            // branch.
            int processId = HasProperty(payload.args, "processId") ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, payload.args.processId) : -1;

            if (processId > 0)
            {
                // Access held by either the operation user or the viewer is enough; when neither
                // has it the result is null, not an error.
                if (!operationUser.HasProcessAccess(processId) && !viewer.HasProcessAccess(processId))
                {
                    return null;
                }
                else
                {
                    int[] processIds = new int[] { processId };
                    // The single ID is written as an IN list, so 42 becomes "42".
                    filters.Add(new FilterCriteria("ID_PROCESS", StringsHelper.Join(",", processIds), Selnotec.My.Data.ComparisonOperators.In));

                    // Empieza a construir respuesta
                    ProcessWorkflowsManager activityWorkflows = new ProcessWorkflowsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
                    // The count uses the same filters as the fetch, so the total matches the
                    // pages.
                    int totalItemCount = activityWorkflows.CountProcessWorkflow(filters);

                    List<dynamic> items = new List<dynamic>();
                    int count = 0;

                    // With nothing to show or a non-positive page or page size, items stay empty
                    // and count stays 0, but the total is still returned.
                    if (totalItemCount > 0 && itemsPerPage > 0 && page > 0)
                    {
                        var dv = activityWorkflows.GetProcessWorkflow(page, itemsPerPage, GetActivityTableColumns(), orderByColumns, filters, false).Tables[0].DefaultView;

                        foreach (System.Data.DataRowView rv in dv)
                        {
                            items.Add(GetActivityResponse(rv, payload, viewer));
                            count++;
                        }
                    }

                    // count is the number of rows on this page: with a total of 25 and 10 per
                    // page, page 3 gives a count of 5.
                    return GetListPage(totalItemCount, count, firstItem, items);
                }
            }
            else
            {
                throw new ArgumentException("A process ID is required.");
            }
        }
    }
}
