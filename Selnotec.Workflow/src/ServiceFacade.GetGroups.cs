/*
 * Builds one page of directory groups for a request payload, after checking the viewer's rights.
 * The payload's args become filter criteria on user membership, system identifiers, directory and
 * name. The same criteria drive a count and then a paged fetch through a DirectoriesManager on the
 * read-only database. Each fetched row is shaped by GetGroupResponse, and GetListPage assembles
 * the page together with the total count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow
{
    /// <summary>
    /// The purpose of the ServiceFacade class is to expose core DalviVio item 
    /// fetching algorithms to external components.
    /// </summary>
    public partial class ServiceFacade
    {
        private object GetGroups(WorkflowUserIdentity viewer, object payload)
        {
            dynamic args = ((dynamic)payload).args;

            WorkflowUserIdentity userIdentity = GetCurrentOperationUserIdentity(viewer, (dynamic)payload, out bool isSameAsViewer);

            // When the operation runs for another user, only administrators may call this at all.
            if (!isSameAsViewer && !viewer.IsAdministrator) return null;
            
            // The flag is false when the property is absent, so a request without it never takes
            // the administrator-only membership path.
            bool userAsMember = HasProperty(args, "userAsMember") && (bool)args.userAsMember;

            if (userAsMember && !viewer.IsAdministrator) return null;

            // Listing groups without the member filter needs administrator or process folder
            // manager rights, while a member listing needs administrator rights.
            if (!userAsMember && !viewer.IsAdministrator && !viewer.IsProcessFolderManager) return null;

            GetPageInfo((dynamic)payload, out int pageNumber, out int pageSize, out int startIndex);

            var filterCriteria = new FilterCriteriaCollection();

            // The member filter also applies to every call for another user, so those calls only return
            // groups of the current operation user.
            if (userAsMember || !isSameAsViewer)
            {
                filterCriteria.Add(new FilterCriteria("ID_USER",
                    userIdentity.UserId, My.Data.ComparisonOperators.EqualsTo));
            }

            // Null entries become empty strings, so the Replace call below never sees a null.
            string[] systemIdentifiers = HasProperty(args, "systemIdentifiers")
                ? Array.ConvertAll(((object[])args.systemIdentifiers), p => (p ?? string.Empty).ToString()) : null;

            if (systemIdentifiers != null)
            {
                if (systemIdentifiers.Length == 1)
                {
                    filterCriteria.Add(new FilterCriteria("OBJECTSID",
                        systemIdentifiers[0], My.Data.ComparisonOperators.EqualsTo));
                }
                else if (systemIdentifiers.Length > 1)
                {
                    // Each identifier is quoted and any embedded quote is doubled, so a and o'b
                    // become 'a','o''b' for the IN list; an empty array adds no criterion.
                    filterCriteria.Add(new FilterCriteria("OBJECTSID", string.Join(",",
                        Array.ConvertAll(systemIdentifiers, systemIdentifier => "'" + systemIdentifier.Replace("'", "''") + "'")),
                            My.Data.ComparisonOperators.In));
                }
            }

            // -1 marks that no directoryId was given and skips the criterion below.
            int directoryId = HasProperty(args, "directoryId")
                ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Directory, ((string)args.directoryId)) : -1;

            if (directoryId != -1)
            {
                filterCriteria.Add(new FilterCriteria("ID_DIRECTORY", directoryId, My.Data.ComparisonOperators.EqualsTo));
            }

            if (HasProperty(args, "name"))
            {
                var name = (string)args.name;

                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException("The group name filter cannot be null or empty.");
                }

                // Both the value and the column are upper-cased, so the name match ignores case.
                filterCriteria.Add(new FilterCriteria("GROUPNAME", name.ToUpperInvariant(),
                    "UPPER(GROUPNAME)", My.Data.ComparisonOperators.EqualsTo));
            }

            var columnsMapping = new Hashtable
                { { "NAME", "GROUPNAME" } };

            // Callers sort by the public name NAME, which the mapping turns into the GROUPNAME
            // column; with no sort given, NAME ascending is used.
            KeyedList sortColumns = GetSortColumns((dynamic)payload, "NAME", "ASC", columnsMapping); // "NAME" as a default ORDER BY column

            var directoryManager = new DirectoriesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString); //for groups

            // The count uses the same criteria as the fetch below, so the total agrees with the
            // pages.
            var totalRowCount = directoryManager.CountGroups(filterCriteria);

            var entries = new List<object>();

            int rowCount = 0;

            // No matches, or a page size or page number of zero or less, skips the fetch and
            // returns an empty page that still carries the total.
            if (totalRowCount > 0 && pageSize > 0 && pageNumber > 0)
            {
                foreach (DataRowView row in directoryManager.GetGroups(pageNumber, pageSize,
                    GetGroupTableColumns(), sortColumns, filterCriteria).Tables[0].DefaultView)
                {
                    entries.Add(GetGroupResponse(row, viewer));

                    // This counts only the rows on this page and is kept apart from totalRowCount.
                    rowCount++;
                }
            }

            return GetListPage(totalRowCount, rowCount, startIndex, entries);
        }
    }
}
