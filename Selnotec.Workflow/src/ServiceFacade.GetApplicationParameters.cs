/*
 * Serves a paged, sorted list of one application's parameters to administrators and process-folder
 * managers. GetApplicationParameters loads every parameter of the application through
 * ApplicationsManager, sorted by criteria built from the request. It then skips to the requested
 * page and shapes each kept row with GetApplicationParametersResponse. GetParameterNumbers does
 * the reverse of that response's id, splitting a global parameter id back into application and
 * parameter numbers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Web.SessionState;
using System.Security.Principal;

using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;

using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.My.Configuration;
using Selnotec.My.Collections;

using Selnotec.Workflow.Processes.Design;

#pragma warning disable 219, 612, 649, 1591
namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
        #region Applications

        private object GetApplicationParameters(WorkflowUserIdentity viewer, dynamic payload)
        {
            int applicationNumber = GetApplicationNumber(payload.args);

            ApplicationsManager applicationmanager = new ApplicationsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            // check if the login user can access this function.
            if (!viewer.IsAdministrator && !viewer.IsProcessFolderManager)
            {
                // Callers with neither role get null rather than an empty page.
                return null;
            }

            // Get the list of keyed column names that map to the list of field names.
            Hashtable fields = new Hashtable
            {
                { "NAME", "NAME" },
                { "DESCRIPTION", "DESCRIPTION" },
                { "DATATYPE", "ID_DATATYPE" },
                { "DIRECTION", "DIRECTION" }
            };

            // The map's keys are the column names a request may sort by and its values the DataSet
            // columns, so DATATYPE sorts by ID_DATATYPE.
            KeyedList sortCriteria = GetSortColumns(payload, "NAME", "ASC", fields);
            DataSet ds = applicationmanager.GetParameters(applicationNumber, null, sortCriteria, null);

            int pageSize;
            int pageNumber;
            int startIndex;
            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);

            // This is the count across all pages, and GetListPage receives it as the total.
            int numberOfResults = ds.Tables[0].Rows.Count;

            if (numberOfResults == 0)
            {
                // An application without parameters yields the empty page before any paging is
                // done.
                return GetEmptyListPage();
            }

            List<Object> resultset = new List<Object>();
            int resultsAdded = 0;
            int rowIndex = 0;

            // With 45 rows, startIndex 20 and pageSize 10, rows 0 to 19 are skipped, rows 20 to 29
            // are added and the loop breaks at row 30. With startIndex 40, the loop adds 5 rows
            // and ends.
            foreach (DataRowView row in ds.Tables[0].DefaultView)
            {
                // GetPageInfo returns the page number, the page size and the index of the
                // page's first row, in that order; rows before that index are skipped.
                if (rowIndex++ < startIndex)
                {
                    continue;
                }

                // This is checked only after skipping, so the loop stops once a full page is
                // collected.
                if (resultsAdded >= pageSize)
                {
                    break;
                }

                resultset.Add(GetApplicationParametersResponse(row));
                resultsAdded++;
            }

            // Only the rows of the requested page are added, at most pageSize of them.
            return GetListPage(numberOfResults, resultsAdded, startIndex, resultset);
        }

        private static object GetApplicationParametersResponse(DataRowView row)
        {
            // The id joins ID_APPLICATION and NUM_PARAM into one global id, which
            // GetParameterNumbers splits back apart.
            return new
            {
                id = RelativeIdToGlobalId(WorkflowSchemaTypes.ApplicationParameter, row["ID_APPLICATION"], row["NUM_PARAM"]),
                name = DataAccess.GetStringFieldValue(row["NAME"]),
                description = DataAccess.GetStringFieldValue(row["DESCRIPTION"]),
                datatype = DataAccess.GetStringFieldValue(row["ID_DATATYPE"]),
                direction = DataAccess.GetStringFieldValue(row["DIRECTION"]),
                is_required = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["REQUIRED"])),
                is_default = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["DEFAULT"]))
            };
        }

        private static void GetParameterNumbers(dynamic payload, out int applicationNumber, out int parameterNumber)
        {
            applicationNumber = -1;
            parameterNumber = -1;

            if (ServiceFacade.HasProperty(payload, "id"))
            {
                // parts[0] holds the application number and parts[1] the parameter number. Both
                // parse with the invariant culture, and int.Parse throws on text that is not a
                // number or is out of range.
                string[] parts = FromGlobalIdToRelativeId(WorkflowSchemaTypes.ApplicationParameter, (string)payload.id);
                applicationNumber = int.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
                parameterNumber = int.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
                return;
            }

            // A payload without an id property ends here with an exception, so the -1 defaults
            // never reach the caller.
            throw new ArgumentException("An application parameter ID is required.");
        }

        #endregion
	}
}
