/*
 * Serves a paged, filtered and sorted listing of process folders to administrators and process
 * folder managers. The method reads optional name and description filters and the paging and sort
 * settings from the payload. It counts matching folders through a manager bound to the read-only
 * database, and fetches a page only when there is something to return. Each row becomes an
 * anonymous object whose identifiers are converted to global ids, and the rows are wrapped in a
 * list page with the total count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Provides a set of higher-level methods that an AppWeb can use to call into other DalviVio
    /// subsystems.
    /// </summary>
    public partial class ServiceFacade
    {
        #region ProcessFolders

        /// <summary>
        /// Gets the metadata for a (sub)set of process folders.
        /// Maintenance / App Admins and Process Folder Managers only.
        /// <para>Output: List { FolderId, FolderName, FolderDescription, ManagerId }.</para>
        /// </summary>
        private object GetProcessFolders(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Other users get a null result instead of an exception.
            if (!viewer.IsAdministrator && !viewer.IsProcessFolderManager)
                return null;

            string nameContains = null;
            // An absent filter leaves the value null and adds no criterion, but a filter that is
            // present and null or empty throws.
            if (HasProperty(payload.args, "filter.nameContains"))
            {
                nameContains = (string)payload.args.filter.nameContains;
                if (string.IsNullOrEmpty(nameContains))
                    throw new ArgumentException("The nameContains filter cannot be null or empty.");
            }

            string descriptionContains = null;
            if (HasProperty(payload.args, "filter.descriptionContains"))
            {
                descriptionContains = (string)payload.args.filter.descriptionContains;
                if (string.IsNullOrEmpty(descriptionContains))
                    throw new ArgumentException("The descriptionContains filter cannot be null or empty.");
            }

            int pageNumber, pageSize, startIndex;
            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);

            // Only these keys are offered as sortable columns, and NAME ascending is passed as the
            // default.
            Hashtable qualifiedColumns = new Hashtable
            {
                { "NAME", "NAME" },
                { "DESCRIPTION", "DESCRIPTION" }
            };

            KeyedList sortCriteria = GetSortColumns(payload, "NAME", "ASC", qualifiedColumns);

            ProcessFoldersManager foldersManager = new ProcessFoldersManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            FilterCriteriaCollection filters = new FilterCriteriaCollection();
            // Both the value and the column are upper-cased, so the match ignores case: "hr"
            // becomes "HR" and is compared against UPPER(NAME).
            if (nameContains != null)
                filters.Add(new FilterCriteria("NAME", nameContains.ToUpperInvariant(), "UPPER(NAME)", ComparisonOperators.Like));

            if (descriptionContains != null)
                filters.Add(new FilterCriteria("DESCRIPTION", descriptionContains.ToUpperInvariant(), "UPPER(DESCRIPTION)", ComparisonOperators.Like));

            // The count uses the same filters and viewer as the page query, so the reported total
            // matches the rows that can be paged through.
            int totalRecords = foldersManager.CountProcessFolders(filters, viewer);

            List<object> items = new List<object>();
            int fetchedRecords = 0;
            // The page query is skipped when nothing matches or when the page number or page size
            // is zero or negative. The items list then stays empty, while the total is still
            // reported.
            if (totalRecords > 0 && pageSize > 0 && pageNumber > 0)
            {
                DataSet ds = foldersManager.GetProcessFolders(
                    pageNumber,
                    pageSize,
                    new string[] { "ID_FOLDER", "NAME", "DESCRIPTION", "ID_MANAGER", "NB_PROCESSES" },
                    sortCriteria,
                    filters,
                    false,
                    viewer
                );

                foreach (System.Data.DataRowView row in ds.Tables[0].DefaultView)
                {
                    items.Add(GetProcessFolderResponse(row));
                    fetchedRecords++;
                }
            }
            // The number of fetched rows can be below the page size on the last page.
            return GetListPage(totalRecords, fetchedRecords, startIndex, items);
        }

        private static object GetProcessFolderResponse(System.Data.DataRowView row)
        {
            return new
            {
                FolderId = ToGlobalId(WorkflowSchemaTypes.ProcessFolder, row["ID_FOLDER"]),
                FolderName = DataAccess.GetStringFieldValue(row, "NAME"),
                FolderDescription = DataAccess.GetStringFieldValue(row, "DESCRIPTION"),
                ManagerId = ToGlobalId(WorkflowSchemaTypes.GlobalParticipant, row["ID_MANAGER"])
            };
        }
        #endregion ProcessFolders
    }
}
