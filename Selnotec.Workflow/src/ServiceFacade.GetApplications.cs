/*
 * Returns one page of applications to administrators or process-folder managers. Optional type,
 * name, description and active filters are read from payload.args and checked, then built into a
 * FilterCriteriaCollection. The same filters drive both the total count and the paged query,
 * sorted by user-facing column names mapped to database columns. Each row is shaped by
 * GetApplicationResponse and wrapped by GetListPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        #region Applications

        object GetApplications(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Need rights to view applications
            if (!(viewer.IsAdministrator || viewer.IsProcessFolderManager))
            {
                // An unauthorized viewer gets null, not an empty list page.
                return null;
            }

            bool filterByType = HasProperty(payload.args, "filter.type");
            // A present type filter is used as given, even if empty; only name and description are
            // rejected when empty.
            string applicationTypeFilter = (filterByType ? (string)(payload.args.filter.type) : String.Empty);

            bool filterByName = HasProperty(payload.args, "filter.nameContains");
            string nameContainsFilter = null;

            if (filterByName)
            {
                nameContainsFilter = (string)payload.args.filter.nameContains;

                // A filter key that is present but blank throws, rather than being treated as "no
                // filter".
                if (String.IsNullOrEmpty(nameContainsFilter))
                {
                    throw new ArgumentException("The nameContains filter cannot be null or empty.");
                }
            }

            bool filterByDescription = HasProperty(payload.args, "filter.descriptionContains");
            string descriptionContainsFilter = null;

            if (filterByDescription)
            {
                descriptionContainsFilter = (string)payload.args.filter.descriptionContains;

                if (String.IsNullOrEmpty(descriptionContainsFilter))
                {
                    throw new ArgumentException("The descriptionContains filter cannot be null or empty.");
                }
            }

            bool filterByActive = HasProperty(payload.args, "filter.isActive");
            // When the filter is absent this is false, but it is only applied if filterByActive is
            // true.
            bool isActive = (filterByActive && (bool)payload.args.filter.isActive);

            int pageNo;
            int pageSize;
            int startIndex;
            // GetPageInfo fills all three values from the payload; startIndex is only passed on to
            // GetListPage.
            this.GetPageInfo(payload, out pageNo, out pageSize, out startIndex);

            //
            // Sort needs to operate on the user-facing equivalent of the column names.
            //

            var userLookup = new Hashtable()
            {
                { "TYPE", "ID_APP_TYPE" },
                { "DISP_ORDER", "DISP_ORDER" },
                { "NAME", "NAME" },
                { "DESCRIPTION", "DESCRIPTION" },
                { "ACTIVE", "ACTIVE" }
            };

            // Sorting defaults to NAME ascending; the lookup turns a requested key such as TYPE
            // into its column, ID_APP_TYPE.
            KeyedList sortCols = GetSortColumns(payload, "NAME", "ASC", userLookup);

            // Queries run against the read-only connection settings.
            ApplicationsManager appsManager = new ApplicationsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);

            //
            // Create a filter.
            //

            FilterCriteriaCollection filters = new FilterCriteriaCollection();

            if (filterByType)
            {
                filters.Add(new FilterCriteria("ID_APP_TYPE", applicationTypeFilter, ComparisonOperators.Equal));
            }

            if (filterByName)
            {
                // Both the search text and the column expression are uppercased, so the match
                // ignores case: "inv" becomes "INV" and matches "Invoices" through UPPER(NAME).
                filters.Add(new FilterCriteria("NAME", nameContainsFilter.ToUpperInvariant(), "UPPER(NAME)", ComparisonOperators.Contains));
            }

            if (filterByDescription)
            {
                filters.Add(new FilterCriteria("DESCRIPTION", descriptionContainsFilter.ToUpperInvariant(), "UPPER(DESCRIPTION)", ComparisonOperators.Contains));
            }

            if (filterByActive)
            {
                // The ACTIVE column is compared against the flag values "Y" and "N".
                filters.Add(new FilterCriteria("ACTIVE", (isActive ? "Y" : "N"), ComparisonOperators.Equal));
            }

            //
            // Get total count of apps with the filtering applied.
            //

            int cntApps = appsManager.CountApplications(filters);

            //
            // Create an object payload.
            //

            List<object> objApps = new List<object>();
            // Counts rows on this page only, while cntApps is the filtered total across all pages.
            int cntAppsAdded = 0;

            //
            // Page only if necessary.
            //
            // NOTE: The filter must be applied before paging is attempted or
            // we may be obtaining incorrect results.
            //

            if ((cntApps > 0) && (pageSize > 0) && (pageNo > 0))
            {
                bool trimBigValue = false;

                // The page number, page size, sort and filters all go to GetApplications with a
                // null column list and the viewer's language code, and only the first table's rows
                // are used.
                DataView apps = appsManager.GetApplications(pageNo, pageSize, (string[])null, sortCols, filters, viewer.LanguageCode, trimBigValue).Tables[0].DefaultView;

                foreach (DataRowView dr in apps)
                {
                    objApps.Add(GetApplicationResponse(dr, viewer));
                    cntAppsAdded += 1;
                }
            }

            //
            // GetListPage must always be used so we never return a null object. Front-end
            // UI's are often caught unprepared for this scenario.
            //

            object payloadApps = GetListPage(cntApps, cntAppsAdded, startIndex, objApps);

            return payloadApps;
        }

        #endregion

    }
}
