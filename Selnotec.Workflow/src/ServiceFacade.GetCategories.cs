using Selnotec.My.Collections;
using Selnotec.My.Configuration;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.ServiceModel;
using System.Timers;
using DalviVio.My;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Looks up and returns the list of Categories specified in the requested RangeCriteria.
        /// Handles paging and filtering.
        /// </summary>
        /// <param name="viewer">used for Security mainly and therefor hidden to the API caller.</param>
        /// <param name="payload">The user provided arguments hashes (named hashes)</param>
        private object GetCategories(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Paging and filtering may be explicitly forbidden.
            bool sendAll = HasProperty(payload.args, "isBatch") && (bool)payload.args.isBatch;

            // The requested category ids.
            int[] categoryIds = HasProperty(payload.args, "ids") ? Array.ConvertAll((object[])payload.args.ids, p => FromGlobalIdToNumericId(ServiceFacade.WorkflowSchemaTypes.Category, (p ?? string.Empty).ToString())) : null;

            // Package the arguments.
            int pageNumber, startIndex, pageSize;
            // sendAll is passed so that the page values can be worked out differently for a batch
            // request.
            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex, sendAll);

            // Create the filter object. 
            var filter = new FilterCriteriaCollection();

            // Check for security vulnerabilities. In this case, this takes the form of a processId domain violation.
            // We check the process ID if one was provided.
            int requestedProcessId = HasProperty(payload.args, "filter.processId") ? FromGlobalIdToNumericId(ServiceFacade.WorkflowSchemaTypes.Process, payload.args.filter.processId) : -1;
            // Only a positive id counts as a requested process. When one is given, the id list is
            // never applied as a filter and only the process restriction narrows the results.
            var processIdDefined = requestedProcessId > 0;

            // Verify that the current viewer has access to the applicative domain corresponding to the requested process.
            if (processIdDefined)
            {
                if (!viewer.HasProcessAccess(requestedProcessId))
                {
                    // A viewer without access to the requested process gets null rather than an
                    // error, so callers cannot tell a denied process from an absent one.
                    return null;
                }
            }
            else if (categoryIds != null)
            {
                // If no process Id was provided, we filter on the requested category ids.
                if (categoryIds.Length == 1)
                {
                    // A single id uses an equality test instead of the list comparison.
                    filter.Add(new FilterCriteria("ID_CATEGORY", categoryIds[0], ComparisonOperators.isEqual));
                }
                else if (categoryIds.Length > 1)
                {
                    // Ids are joined unquoted, so ids 3 and 7 become "3,7" for the belongsTo
                    // comparison.
                    filter.Add(new FilterCriteria("ID_CATEGORY", string.Join<int>(",", categoryIds), ComparisonOperators.belongsTo));
                }
            }

            // The category names.
            string[] argsCategoryNames = HasProperty(payload.args, "names") ? Array.ConvertAll((object[])payload.args.names, p => (p ?? string.Empty).ToString()) : null;
            if (argsCategoryNames != null)
            {
                if (argsCategoryNames.Length == 1)
                {
                    filter.Add(new FilterCriteria("NAME", argsCategoryNames[0], ComparisonOperators.isEqual));
                }
                else if (argsCategoryNames.Length > 1)
                {
                    // Each name is quoted and any embedded quote is doubled before joining. For
                    // example, the names O'Hara and Ann become 'O''Hara','Ann'.
                    filter.Add(new FilterCriteria("NAME", string.Join(",", Array.ConvertAll(argsCategoryNames, catName => "'" + catName.Replace("'", "''") + "'")), ComparisonOperators.belongsTo));
                }
            }

            // String filters.
            if (HasProperty(payload.args, "filter.nameContains"))
            {
                string value = ((string)payload.args.filter.nameContains);
                
                // check for empty filter
                if(string.IsNullOrEmpty(value))
                {
                    // An empty value is refused instead of being added as a filter that would
                    // match every name.
                    throw new ArgumentException("The nameContains filter cannot be null or empty.");
                }

                // The value is upper-cased and compared against UPPER(NAME), which makes the
                // contains match case-insensitive.
                filter.Add(new FilterCriteria("NAME", value.ToUpperInvariant(), "UPPER(NAME)", ComparisonOperators.contains));
            }

            if (HasProperty(payload.args, "filter.descriptionContains"))
            {
                string value = ((string)payload.args.filter.descriptionContains);

                // check for empty filter
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("The descriptionContains filter cannot be null or empty.");
                }

                // The description match is case-insensitive in the same way as the name filter
                // above.
                filter.Add(new FilterCriteria("DESCRIPTION", value.ToUpperInvariant(), "UPPER(DESCRIPTION)", ComparisonOperators.contains));
            }

            // Query the sorting.
            var acceptableSortArguments = new Hashtable() { { "NAME", "NAME" }, { "DESCRIPTION", "DESCRIPTION" } };
            // Sorting falls back to NAME ascending. Only keys listed in the acceptable table can
            // be used as sort columns.
            KeyedList sorting = GetSortColumns(payload, "NAME", "ASC", acceptableSortArguments);

            // Count categories.
            var categoriesManager = new CategoriesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            // The count uses the same filter and process restriction as the fetch, so the total
            // and the batch check reflect the full result set and not just one page.
            var totalCount = categoriesManager.CountCategories(filter, processIdDefined, requestedProcessId);

            // Check for batch size violation.
            if (sendAll && totalCount > pageSize)
            {
                // This check runs before any rows are fetched, so a batch request gets either
                // every matching category or nothing.
                throw new InvalidOperationException("The maximum batch size limit has been exceeded.");
            }
            
            // Retrieve a page of categories.
            var categoriesList = new List<object>();
            int fetchedCount = 0;

            // Skip the request if the list size is zero.
            if ((totalCount > 0) && (pageSize > 0) && pageNumber > 0)
            {
                var fieldSet = new string[] {"WFCATEGORY.ID_CATEGORY", "WFCATEGORY.NAME", "WFCATEGORY.DESCRIPTION"};
                var categoriesEnumerator = categoriesManager.GetCategories(pageNumber, pageSize, fieldSet, sorting, filter, processIdDefined, requestedProcessId).Tables[0].DefaultView.GetEnumerator();
                while (categoriesEnumerator.MoveNext())
                {
                    categoriesList.Add(GetCategoryResponse((DataRowView)categoriesEnumerator.Current, payload));
                    // On the last page this count can be smaller than pageSize, which lets the
                    // page response show a partial page.
                    fetchedCount++;
                }
            }

            // The total is reported even when no rows were fetched, for example when pageNumber or
            // pageSize is zero.
            return GetListPage(totalCount, fetchedCount, startIndex, categoriesList);
        }
    }
}
