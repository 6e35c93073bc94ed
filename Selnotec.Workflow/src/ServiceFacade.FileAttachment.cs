/*
 * Serves a file attachment request. It first checks that the caller supplied response callbacks,
 * then resolves the file data for the viewer and payload, and derives a process id from the file's
 * id. A read-only database query decides, per process, where that process's workflow data is
 * stored, which selects whether the file is sent from the database or from the file system through
 * the same set and write callbacks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Selnotec.My;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;
using W = Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Concrete system facade, routes incoming requests.
    /// </summary>
    public partial class ServiceFacade
    {
       
        /// <summary>
        /// Sends a file attachment through the response callbacks, reading it from the database or the file system.
        /// </summary>
        public async Task<object> file(dynamic payload, WorkflowUserIdentity viewer)
        {
            dynamic args = payload.args;

            // These checks fail fast, before any data lookup, because the casts below need
            // response.write and response.set to exist.
            if (!HasProperty(args, "response"))
                throw new ArgumentException("response parameter is required");

            if (!HasProperty(args.response, "write"))
                throw new ArgumentException("response.write parameter is required");

            if (!HasProperty(args.response, "set"))
                throw new ArgumentException("response.set parameter is required");

            // A callback of any other delegate shape fails this cast at runtime.
            Func<object, Task<object>> write = (Func<object, Task<object>>)args.response.write;
            Func<object, Task<object>> set = (Func<object, Task<object>>)args.response.set;
            dynamic fileData = GetFileData(viewer, payload);
            int processId;
            int attachmentId;
            // Only processId matters for the storage decision below.
            GetFileDataRelativeIds(fileData.id, out processId, out attachmentId);

            DataAccess dbAccess = new DataAccess(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            // The storage location is decided per process, not per attachment.
            if (new WorkflowDataManager(settings, dbAccess).IsWorkflowDataStoredInDatabase(processId))
            {
                // Whichever sender runs, its result becomes this method's result.
                return await SendFileAsync(fileData, set, write);
            }
            else
            {
                return await SendFileFromFileSystemAsync(fileData, set, write);
            }
        }
    }
}
