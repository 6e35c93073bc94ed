/*
 * Answers a user query carried in a dynamic payload. It reads optional user names, ids, system
 * identifiers, group, directory and filter values from payload.args and turns each one that is
 * present into a filter criterion. It then counts and reads the matching users through a
 * DirectoriesManager built on the read-only connection. The count is taken before any rows are
 * read, so an oversized batch is rejected and an empty page still reports the real total. Each row
 * is converted for the viewer, and the rows are wrapped by GetListPage with the total, the read
 * count and the start index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Security;
using My = Selnotec.My;
using WfGen = Selnotec.Workflow;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region Methods - Private

        #region Methods - Private - ForUsers

        private object GetUsers(WorkflowUserIdentity viewer, dynamic payload)
        {
            dynamic args = payload.args;

            // A batch request asks for every match at once, so it fails below when the match count
            // exceeds the page size instead of returning a partial page.
            bool batch = HasProperty(args, "isBatch") && (bool)args.isBatch;
            string[] userNames = HasProperty(args, "userNames") ? Array.ConvertAll((object[])args.userNames, p => (p ?? string.Empty).ToString()) : null;
            // Each id is turned into a numeric user id by FromGlobalIdToNumericId. A null element
            // is passed on as an empty string.
            int[] ids = HasProperty(args, "ids") ? Array.ConvertAll((object[])args.ids, p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? string.Empty).ToString())) : null;
            string[] systemIdentifiers = HasProperty(args, "systemIdentifiers") ? Array.ConvertAll((object[])args.systemIdentifiers, p => (p ?? string.Empty).ToString()) : null;
            // -1 marks a group or directory that was not supplied, and a criterion is added
            // further down only when the id is not -1.
            int groupId = HasProperty(args, "groupId") ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (string)args.groupId) : -1;
            int directoryId = HasProperty(args, "directoryId") ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Directory, (string)args.directoryId) : -1;
            bool nameContainsFilter = HasProperty(args, "filter.nameContains");
            string nameContains = null;

            if (nameContainsFilter)
            {
                nameContains = (string)args.filter.nameContains;

                // A nameContains filter that is present must hold text. A null or empty value
                // throws instead of being ignored.
                if (string.IsNullOrEmpty(nameContains))
                    throw new System.ArgumentException("The nameContains filter cannot be null or empty.");
            }

            bool isActiveFilter = HasProperty(args, "filter.isActive");
            // When the filter is absent this defaults to false, but the value is only used when
            // isActiveFilter is true.
            bool isActive = isActiveFilter ? (bool)args.filter.isActive : false;
            bool isArchivedFilter = HasProperty(args, "filter.isArchived");
            bool isArchived = isArchivedFilter ? (bool)args.filter.isArchived : false;

            int pageNumber, startIndex, pageSize;

            // Outputs are passed in the order pageNumber, pageSize, startIndex, not the order they
            // are declared in.
            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex, batch);

            FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();

            if (userNames != null)
            {
                // One value becomes an EqualTo criterion. Several values are quoted, with inner
                // single quotes doubled, and comma-joined for In, so O'Neil and ann become
                // 'O''Neil','ann'. An empty array adds nothing.
                if (userNames.Length == 1)
                    filterCriteria.Add(new FilterCriteria("USERNAME", userNames[0], ComparisonOperators.EqualTo));
                else if (userNames.Length > 1)
                    filterCriteria.Add(new FilterCriteria("USERNAME", string.Join(",", Array.ConvertAll(userNames, userName => { return "'" + userName.Replace("'", "''") + "'"; })), ComparisonOperators.In));
            }

            if (ids != null)
            {
                if (ids.Length == 1)
                    filterCriteria.Add(new FilterCriteria("ID_USER", ids[0], ComparisonOperators.EqualTo));
                else if (ids.Length > 1)
                    filterCriteria.Add(new FilterCriteria("USER_IDS", ids, ComparisonOperators.In));
            }

            if (systemIdentifiers != null)
            {
                if (systemIdentifiers.Length == 1)
                    filterCriteria.Add(new FilterCriteria("OBJECTSID", systemIdentifiers[0], ComparisonOperators.EqualTo));
                else if (systemIdentifiers.Length > 1)
                    filterCriteria.Add(new FilterCriteria("OBJECTSID", string.Join(",", Array.ConvertAll(systemIdentifiers, systemIdentifier => { return "'" + systemIdentifier.Replace("'", "''") + "'"; })), ComparisonOperators.In));
            }

            if (groupId != -1)
                filterCriteria.Add(new FilterCriteria("ID_GROUP", groupId, ComparisonOperators.EqualTo));

            if (directoryId != -1)
                filterCriteria.Add(new FilterCriteria("ID_DIRECTORY", directoryId, ComparisonOperators.EqualTo));

            if (nameContainsFilter)
            {
                // The search text is upper-cased and added as two separate criteria, one on
                // FIRSTNAME and one on LASTNAME.
                filterCriteria.Add(new FilterCriteria("FIRSTNAME", nameContains.ToUpperInvariant(), ComparisonOperators.Contains));
                filterCriteria.Add(new FilterCriteria("LASTNAME", nameContains.ToUpperInvariant(), ComparisonOperators.Contains));
            }

            if (isActiveFilter)
                filterCriteria.Add(new FilterCriteria("ACTIVE", isActive ? "Y" : "N", ComparisonOperators.EqualTo));

            if (isArchivedFilter)
                filterCriteria.Add(new FilterCriteria("ARCHIVE", isArchived ? "Y" : "N", ComparisonOperators.EqualTo));
            
            // Only USERNAME and LASTNAME are mapped as sort fields, and the sort defaults to
            // USERNAME ascending.
            System.Collections.Hashtable schemaFieldsToSQLTableColumns = new System.Collections.Hashtable() { { "USERNAME", "USERNAME" }, { "LASTNAME", "LASTNAME" } };

            KeyedList sortByKeys = GetSortColumns(payload, "USERNAME", "ASC", schemaFieldsToSQLTableColumns);

            DirectoriesManager directoriesManager = new DirectoriesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            // The count uses the same filterCriteria as the row read, so the total matches the
            // rows that can be paged.
            int totalUserCount = directoriesManager.CountUsers(filterCriteria);

            // With a page size of 50, a batch matching 51 users throws, while 50 matches are
            // returned in full.
            if (batch && totalUserCount > pageSize)
                throw new System.InvalidOperationException("The maximum batch size limit has been exceeded.");

            List<object> users = new List<object>();

            int readUserCount = 0;

            // Rows are fetched only when a match exists, the page size is positive and the page
            // number is at least 1 (page numbers are 1-based); otherwise an empty page is returned
            // with the real total.
            if (totalUserCount > 0 && pageSize > 0 && pageNumber > 0)
            {
                // The rows of the first table are enumerated through its DefaultView.
                IEnumerator enumerator = directoriesManager.GetUsers(pageNumber, pageSize, GetUserTableColumns(), sortByKeys, filterCriteria).Tables[0].DefaultView.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    users.Add(GetUserResponse((DataRowView)enumerator.Current, viewer));
                    // readUserCount counts the rows actually converted. It can be smaller than the
                    // total when this is not the last page.
                    readUserCount++;
                }
            }


            return GetListPage(totalUserCount, readUserCount, startIndex, users);
        }
        
        #endregion

        #endregion
    }
}
