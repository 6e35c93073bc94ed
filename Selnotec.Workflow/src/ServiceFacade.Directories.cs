/*
 * Lists workflow directories for administrators and process folder managers as a filtered, sorted,
 * paged result. GetDirectories turns the payload's filter arguments into FilterCriteria. It counts
 * the matching rows through a DirectoriesManager on the read-only database, then fetches one page
 * using the columns from GetDirectoryTableColumns. GetDirectoryResponse shapes each row and hides
 * administrative fields from viewers who are not administrators. The rows and the total then go to
 * GetListPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Returns null rather than throwing when the viewer has neither role, so such a caller
        /// gets no list at all.
        /// </summary>
        private object GetDirectories(WorkflowUserIdentity viewer, dynamic payload)
        {
            if (!viewer.IsAdministrator && !viewer.IsProcessFolderManager)
            {
                return null;
            }

            FilterCriteriaCollection filters = new FilterCriteriaCollection();
            // The filter applies only when the property is present, and a value that is present
            // but null or empty is rejected rather than ignored.
            if (HasProperty(payload.args, "filter.nameContains"))
            {
                string nameContains = (string)payload.args.filter.nameContains;
                if (string.IsNullOrEmpty(nameContains))
                {
                    throw new ArgumentException("The nameContains filter cannot be null or empty.");
                }

                // The value is uppercased before a prefix match, so "fin" is sent as "FIN" with
                // BeginsWith.
                filters.Add(new FilterCriteria("DIRNAME", nameContains.ToUpperInvariant(), ComparisonOperators.BeginsWith));
            }

            if (HasProperty(payload.args, "filter.synchronizationConnector"))
            {
                string type = (string)payload.args.filter.synchronizationConnector;
                // An explicit null asks for directories without a connector and is sent to TYPE as
                // the NullOrNone value.
                if (type == null)
                {
                    filters.Add(new FilterCriteria("TYPE", "NullOrNone", ComparisonOperators.Equal));
                }
                else
                {
                    // Only these four exact spellings are accepted, and any other string,
                    // including a lowercase one such as "ldap", throws.
                    switch (type)
                    {
                        case "TEXT":
                        case "LDAP":
                        case "ADS":
                        case "AZURE_SCIM_V2":
                            filters.Add(new FilterCriteria("TYPE", type.ToUpperInvariant(), ComparisonOperators.Equal));
                            break;
                        default:
                            throw new ArgumentException("Unknown synchronization connector type.");
                    }
                }
            }

            GetPageInfo(payload, out int pageNumber, out int pageSize, out int startIndex);
            // Maps the sort names a caller may use to table columns: NAME sorts by DIRNAME, and
            // DISP_ORDER ascending is the default.
            Hashtable columns = new Hashtable()
            {
                { "NAME", "DIRNAME" },
                { "DISP_ORDER", "DISP_ORDER" }
            };
            KeyedList sortColumns = GetSortColumns(payload, "DISP_ORDER", "ASC", columns);
            DirectoriesManager manager = new DirectoriesManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);
            // The count uses the same filters as the page query, so the reported total counts only
            // the filtered rows.
            int recordsCount = manager.CountDirectories(filters);
            List<object> data = new List<object>();
            int recordsToReturn = 0;
            // A page with pageNumber or pageSize of zero or less, or an empty count, skips the row query.
            // The total is still reported, so a caller can ask for the count alone.
            if (recordsCount > 0 && pageNumber > 0 && pageSize > 0)
            {
                foreach (DataRowView row in manager.GetDirectories(pageNumber, pageSize, GetDirectoryTableColumns(), sortColumns, filters).Tables[0].DefaultView)
                {
                    data.Add(GetDirectoryResponse(row, viewer));
                    recordsToReturn++;
                }
            }

            return GetListPage(recordsCount, recordsToReturn, startIndex, data);
        }

        private static string[] GetDirectoryTableColumns()
        {
            return new string[] { "ID_DIRECTORY", "DIRNAME", "DESCRIPTION", "DEFAULTDIR", "AUTH", "TYPE" };
        }

        private static object GetDirectoryResponse(DataRowView row, WorkflowUserIdentity viewer)
        {
            string id = ToGlobalId(WorkflowSchemaTypes.Directory, row["ID_DIRECTORY"]);
            string name = DataAccess.GetStringFieldValue(row["DIRNAME"]);
            string description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]);
            // These three fields are null for viewers who are not administrators, such as process
            // folder managers who reach this method.
            bool? isDefaultDirectory = viewer.IsAdministrator ? ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["DEFAULTDIR"])) : (bool?)null;
            bool? hasAuthentication = viewer.IsAdministrator ? ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["AUTH"])) : (bool?)null;
            // A stored TYPE of NONE is reported as null, so a directory without a connector shows
            // no connector value.
            string synchronizationConnector = viewer.IsAdministrator ? DataAccess.GetStringFieldValue(row["TYPE"]) == "NONE" ? null : DataAccess.GetStringFieldValue(row["TYPE"]) : null;
            return new
            {
                id = id,
                name = name,
                description = description,
                isDefaultDirectory = isDefaultDirectory,
                hasAuthentication = hasAuthentication,
                synchronizationConnector = synchronizationConnector
            };
        }
    }
}
