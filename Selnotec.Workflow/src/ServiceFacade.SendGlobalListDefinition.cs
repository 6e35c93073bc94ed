/*
 * Exports one global list as a downloadable XML file through caller-supplied response callbacks.
 * SendGlobalListDefinitionAsync checks the arguments and the viewer's rights, reads the list's
 * name, exports its items to XML and streams the UTF-8 bytes through SendFileFromStreamAsync.
 * ReplaceDangerousCharacters turns the list name into the download filename.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using DalviVio.My;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        private async Task<dynamic> SendGlobalListDefinitionAsync(WorkflowUserIdentity viewer, dynamic payload)
        {
            // The args must carry a response object with write and set callbacks plus an id; each
            // missing one throws ArgumentException before any database work.
            dynamic request = payload.args;

            if (!HasProperty(request, "response"))
            {
                throw new ArgumentException("response parameter is required");
            }

            dynamic response = request.response;
            if (!HasProperty(response, "write"))
            {
                throw new ArgumentException("response.write parameter is required");
            }

            Func<dynamic, Task<dynamic>> writeResponse = request.response.write;

            if (!HasProperty(response, "set"))
            {
                throw new ArgumentException("response.set parameter is required");
            }

            Func<dynamic, Task<dynamic>> setHeader = response.set;

            if (!HasProperty(request, "id"))
            {
                throw new ArgumentException("A global list ID is required.");
            }

            // The incoming id is a global id string; the numeric key it yields drives the
            // permission check, the filter and the export.
            int entityId = FromGlobalIdToNumericId(WorkflowSchemaTypes.GlobalList, (string)request.id);

            // Administrators skip the check; anyone else must be a manager of this specific list
            // or gets UnauthorizedAccessException.
            if (!viewer.IsAdministrator)
            {
                if (!viewer.IsMemberOfGlobalListManager(entityId))
                {
                    throw new UnauthorizedAccessException("Unauthorized access to the global list definition file.");
                }
            }

            ListsManager listsManager = new ListsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            FilterCriteriaCollection filters = new FilterCriteriaCollection();
            filters.Add(new FilterCriteria("ID_LIST", entityId, ComparisonOperators.Equals));
            // Only the name column is requested: this query confirms the list exists and supplies
            // the filename, throwing when no row matches.
            DataSet list = listsManager.GetGlobalLists(0, 0, new String[] { "WFLIST.NAME" }, (KeyedList)null, filters, viewer);
            string listName;
            if (list.Tables["WFLIST"].Rows.Count > 0)
            {
                listName = DataAccess.GetStringFieldValue(list.Tables["WFLIST"].Rows[0], "NAME");
            }
            else
            {
                throw new ArgumentException("The global list does not exist.");
            }

            // Items are fetched with the invariant culture, so the export does not depend on the
            // server's culture.
            WfgList detailedList = listsManager.FetchListWithItemsOnly(entityId, System.Globalization.CultureInfo.InvariantCulture);
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string xml = listsManager.ExportListToXml(detailedList, version.Substring(0, version.LastIndexOf('.')));

            byte[] byteArray = Encoding.UTF8.GetBytes(xml);

            var headerContentDisposition = new { name = "Content-Disposition", value = "attachment; filename=\"" + ReplaceDangerousCharacters(listName) + ".xml\"" };
            var headerContentType = new { name = "Content-Type", value = "application/xml" };
            // Content-Length is the UTF-8 byte count, not the string length, so multi-byte
            // characters are counted correctly.
            var headerContentSize = new { name = "Content-Length", value = byteArray.Length };

            // All headers are set before any body bytes are written.
            await setHeader(headerContentSize);
            await setHeader(headerContentDisposition);
            await setHeader(headerContentType);

            // The send is awaited inside the using block, so the stream is disposed only after it
            // finishes.
            using (var stream = new System.IO.MemoryStream(byteArray))
            {
                return await SendFileFromStreamAsync(stream, writeResponse);
            }
        }

        /// <summary>
        /// Each listed character, space included, becomes an underscore, e.g. "Q1: a/b" gives
        /// "Q1__a_b".
        /// </summary>
        private static string ReplaceDangerousCharacters(string text)
        {
            return text.
                Replace('/', '_').
                Replace('\\', '_').
                Replace(':', '_').
                Replace('?', '_').
                Replace('"', '_').
                Replace('<', '_').
                Replace('>', '_').
                Replace('|', '_').
                Replace(';', '_').
                Replace(' ', '_');
        }

        /// <summary>
        /// Returns a new array of nine column names; the name and participant columns are qualified
        /// with the WFLIST table.
        /// </summary>
        private static string[] GetGlobalListTableColumns()
        {
            return new string[] {
                        "ID_LIST",
                        "WFLIST.NAME",
                        "WFLIST.ID_PARTICIPANT",
                        "DATE_UPDATE",
                        "ID_USER_UPDATE",
                        "CONNECTION_NAME",
                        "CONNECTION_STRING",
                        "PROVIDER_NAME",
                        "SELECT_COMMAND"
            };
        }
    }
}
