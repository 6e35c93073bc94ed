using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.My.Collections;
using Selnotec.Security;
using System.Data;
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Methods to get the user favorites at runtime
    /// </summary>
    public partial class ServiceFacade
    {
        /// <summary>
        /// Returns one page of the user's favorites, or null when the viewer acts for another user
        /// without being an administrator.
        /// </summary>
        private dynamic GetFavorites(WorkflowUserIdentity viewer, dynamic payload)
        {
            // A request without a user ID is rejected before any identity lookup.
            if (!HasProperty(payload.args, "userId"))
                throw new ArgumentException("A user ID is required.");

            WorkflowUserIdentity user;
            bool isSameAsViewer;

            user = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

            // just go back if the request to a have a look to another user identity / list is not allowed
            if (!isSameAsViewer && !viewer.IsAdministrator)
                return null;

            // An absent filter leaves the type empty, which the code below treats the same as no
            // filter.
            bool hasConcreteFilter = HasProperty(payload.args, "filter.type");
            string filterType = hasConcreteFilter ? (string)payload.args.filter.type : "";

            int pageNumber;
            int pageSize;
            int startIndex;
            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);

            // sorting
            Hashtable defaults = new Hashtable();
            defaults["TYPE"] = "ID_FAVORITE_TYPE";
            // The sort defaults to the type column ascending; only the first sort column is passed
            // to the query.
            KeyedList sortInfo = GetSortColumns(payload, "TYPE", "ASC", defaults);

            FavoritesManager favManager = new FavoritesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            FilterCriteriaCollection filterCriterias = new FilterCriteriaCollection();

            int listSize;
            if (!string.IsNullOrEmpty(filterType))
            {
                filterCriterias.Add(new FilterCriteria("ID_FAVORITE_TYPE", filterType, ComparisonOperators.Equal));
                // The count must use the same filter as the fetch so the page totals match the
                // returned rows.
                listSize = favManager.FavoritesCount(user.UserId, filterType);
            }
            else
            {
                // A null collection, not an empty one, is passed when there is no type filter.
                filterCriterias = null;
                listSize = favManager.FavoritesCount(user.UserId);
            }

            // extracting the needed subset from the list of favortites
            var pageEntries = new List<dynamic>();

            var itemCount = 0;
            // No query runs when the list is empty or the fetch size or index is zero or negative;
            // an empty page is returned instead.
            if (listSize > 0 && pageSize > 0 && pageNumber > 0)
            {
                var ds = favManager.GetFavorites(user.UserId, filterCriterias, (string)((List<object>)sortInfo.Keys)[0], (string)((List<object>)sortInfo.Values)[0], pageNumber, pageSize);
                foreach (DataRowView entry in ds.Tables[0].DefaultView)
                {
                    pageEntries.Add(GetFavoriteResponse(entry, payload));
                    itemCount += 1;
                }
            }

            // The total count and the number of rows actually returned are reported separately, so
            // a short last page is allowed.
            return GetListPage(listSize, itemCount, startIndex, pageEntries);
        }
    }
}
