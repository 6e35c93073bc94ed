/*
 * Returns one page of global lists, sorted, and optionally filtered by a case-insensitive
 * substring of the name. GetGlobalLists reads paging and sort settings from the payload. It then
 * queries a read-only ListsManager twice: once for the page rows and once for the full match
 * count. Each row is converted with GetGlobalListResponse, and GetListPage wraps the result. Both
 * queries use the same filter criteria and viewer.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using Selnotec;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.My.Diagnostics;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Directories;
using System.Collections.Generic;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        // methods

        private object GetGlobalLists(WorkflowUserIdentity viewer, dynamic payload)
        {

            int currentPage;
            int pageSize;
            int startIndex;
            int totalRecordCount;

            GetPageInfo(payload, out currentPage, out pageSize, out startIndex);

            // The name filter is optional; when it is absent, no criterion is added to the
            // collection.
            bool filterOnNameContains = HasProperty(payload.args, "filter.nameContains");

            var filterCriteria = new FilterCriteriaCollection();

            if (filterOnNameContains)
            {
                string searchFilterValue = (string)payload.args.filter.nameContains;

                // A nameContains that is present but empty is rejected rather than treated as no
                // filter.
                if (String.IsNullOrEmpty(searchFilterValue))
                {
                    throw new ArgumentException("The nameContains filter cannot be null or empty.");
                }

                // The value and the column are both upper-cased, so the Contains match ignores
                // case; "inv" becomes "INV" and matches a NAME of "Invoices".
                filterCriteria.Add(
                    new FilterCriteria("NAME", searchFilterValue.ToUpper(), "UPPER(WFLIST.NAME)", ComparisonOperators.Contains));

            }

            var propertyKeyCrossMapping = new Hashtable
            {
                { "NAME", "WFLIST.NAME" },
                { "UPDATED_AT", "DATE_UPDATE" }
            };

            // The cross-mapping goes to GetSortColumns together with the default sort of NAME
            // ascending.
            KeyedList sortColumns = GetSortColumns(payload, "NAME", "ASC", propertyKeyCrossMapping);

            DataSet approvedListsDataSet = new ListsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString)
                .GetGlobalLists(currentPage, pageSize, GetGlobalListTableColumns(), sortColumns, filterCriteria, viewer);

            // The total counts every list the filters and the viewer reach, not only this page's rows.
            totalRecordCount = new ListsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString)
                .GetGlobalLists(0, 0, new String[] { "WFLIST.ID_LIST" }, null, filterCriteria, viewer).Tables[0].Rows.Count;

            var data = new List<object>();

            int recordsProcessed = 0;

            // Rows are converted only when matches exist and the page request is positive;
            // otherwise data stays empty and recordsProcessed stays 0.
            if (totalRecordCount > 0 && pageSize > 0 && currentPage > 0)
            {
                foreach (DataRow dataRow in approvedListsDataSet.Tables[0].Rows)
                {
                    data.Add(GetGlobalListResponse(dataRow, payload, ((UserIdentity)viewer).IsAdministrator));

                    recordsProcessed++;
                }
            }

            // The startIndex from GetPageInfo and both counts are handed to GetListPage to build
            // the returned page.
            return GetListPage(totalRecordCount, recordsProcessed, startIndex, data);

        }
    }
}
