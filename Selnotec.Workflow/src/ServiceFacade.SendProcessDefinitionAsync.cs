/*
 * Exports one process definition as an XPDL XML file attachment, writing it through response
 * callbacks supplied by the caller. The method checks that the payload has response.write,
 * response.set and an id. It reads the process's update date, name and version from the read-only
 * database, then requires the viewer to be an administrator or a member of the process's manager.
 * Last, it exports the XML, sets three headers and streams the UTF-8 bytes through
 * SendFileFromStreamAsync, with every header set before any body is written.
 */
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private async Task<dynamic> SendProcessDefinitionAsync(WorkflowUserIdentity viewer, dynamic payload)
        {
            dynamic args = payload.args;
            // The response checks run before the id check, so a payload missing both reports the
            // response error.
            if (!HasProperty(args, "response"))
            {
                throw new ArgumentException("response parameter is required");
            }
            else if (!HasProperty(args.response, "write"))
            {
                throw new ArgumentException("response.write parameter is required");
            }
            else if (!HasProperty(args.response, "set"))
            {
                throw new ArgumentException("response.set parameter is required");
            }

            Func<dynamic, Task<dynamic>> writeResponse = args.response.write;
            Func<dynamic, Task<dynamic>> setHeader = args.response.set;

            // Validate arguments.
            if (!HasProperty(args, "id"))
            {
                throw new ArgumentException("A process ID is required.");
            }
            // The global id is turned into the numeric process key that both managers use.
            int id = FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, (string)args.id);

            ProcessDefinitionsManager processDefinitionsManager = new ProcessDefinitionsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            DataSet process = processDefinitionsManager.GetProcess(new string[] { "DATE_UPDATE", "NAME", "VERSION" }, id, viewer.LanguageCode);

            DateTime dateUpdated;
            string name;
            int version;

            if (process.Tables["WFPROCESS"].Rows.Count > 0)
            {
                // A missing DATE_UPDATE falls back to DateTime.MinValue, and a missing VERSION
                // falls back to -1.
                dateUpdated = DataAccess.GetDateTimeFieldValue(process.Tables["WFPROCESS"].Rows[0], "DATE_UPDATE", DateTime.MinValue);
                name = DataAccess.GetStringFieldValue(process.Tables["WFPROCESS"].Rows[0], "NAME");
                version = DataAccess.GetInt32FieldValue(process.Tables["WFPROCESS"].Rows[0], "VERSION", -1);
            }
            else
            {
                throw new ArgumentException("The process does not exist.");
            }

            // This check runs after the existence check, so an unknown id reports "does not exist"
            // even to an unauthorized viewer.
            if (!viewer.IsAdministrator && !viewer.IsMemberOfProcessManager(id))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the process definition file.");
            }

            ProcessXpdlManager processXpdlManager = new ProcessXpdlManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            // The update date uses the en-US "g" pattern, so its text does not depend on the
            // server's culture.
            string xml = processXpdlManager.ExportProcessToXpdl(id, viewer.LanguageCode.ToUpper(), dateUpdated.ToString("g", new CultureInfo("en-US")), settings.EngineXpdlSchemaUrl, false, true, settings);

            var byteArray = Encoding.UTF8.GetBytes(xml);

            // A name "Order" with version 3 gives the file name "Orderv3.xml". The name is
            // inserted without escaping.
            var headerContentDisposition = new { name = "Content-Disposition", value = "attachment; filename=\"" + name + "v" + version + ".xml\"" };
            var headerContentType = new { name = "Content-Type", value = "application/xml" };
            // The length is the encoded byte count, not the string length, because non-ASCII
            // characters take several UTF-8 bytes.
            var headerContentLength = new { name = "Content-Length", value = byteArray.Length };
            await setHeader(headerContentLength);
            await setHeader(headerContentDisposition);
            await setHeader(headerContentType);

            // The stream is disposed only after the awaited send finishes.
            using (MemoryStream stream = new MemoryStream(byteArray))
            {
                return await SendFileFromStreamAsync(stream, writeResponse);
            }
        }
    }
}
