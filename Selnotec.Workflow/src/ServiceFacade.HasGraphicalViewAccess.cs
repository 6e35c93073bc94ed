/*
 * Checks process identifiers and filters from dynamic request payloads and answers whether a user
 * may see a process's graphical view. The access check turns a global id from the payload's args
 * into a numeric process id, resolves the identity for the operation from the viewer and payload,
 * and asks that identity. The filter validator checks name and version rules, then confirms the
 * named process exists through a new ProcessesManager.
 */
using System;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using ProcessesManager = Selnotec.Workflow.Engine.ProcessesManager;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        dynamic HasGraphicalViewAccess(WorkflowUserIdentity viewer, dynamic payload)
        {
            var args = payload.args;

            int id;

            // A missing id becomes -1, so the single check below rejects it along with any
            // negative converted id.
            if (HasProperty(args, "id"))
            {
                id = (int)FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, args.id);
            }
            else
            {
                id = -1;
            }

            if (id < 0)
            {
                throw new ArgumentException("A process ID is required.");
            }

            bool isSameAsViewer;

            WorkflowUserIdentity userIdentity = GetCurrentOperationUserIdentity(viewer, payload,
                out isSameAsViewer);

            return userIdentity.HasProcessGraphicalViewAccess(id);
        }


        void ValidateProcessNameAndVersionFilters(bool hasProcessName, bool hasProcessVersion, string processName,
            int processVersion)
        {
            if (hasProcessVersion && processVersion < 1)
            {
                throw new ArgumentException("A process version must be greater or equal to 1.");
            }

            // This tests processVersion > 0 whether or not hasProcessVersion is set, so a positive
            // version with an empty name is rejected, e.g. name "" with version 2.
            if (string.IsNullOrEmpty(processName) && processVersion > 0)
            {
                throw new ArgumentException("A process name is required when a process version is specified.");
            }

            // Without a name there is nothing to look up, so the existence check is skipped.
            if (!hasProcessName)
            {
                return;
            }

            var processesManager = new ProcessesManager(settings, null);

            // With a version, the lookup checks that exact name and version; otherwise it checks
            // the name alone.
            bool processExists = hasProcessVersion
                ? processesManager.ProcessExists(processName, processVersion)
                : processesManager.ProcessExists(processName);

            if (!processExists)
            {
                throw new InvalidOperationException("The specified process does not exist.");
            }
        }

        /// <summary>
        /// Reads id straight from the payload rather than from payload.args, and throws when the
        /// property is absent.
        /// </summary>
        static int GetProcessNumber(dynamic payload)
        {
            int id;

            if (HasProperty(payload, "id"))
            {
                id = FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, (string)payload.id);
            }
            else
            {
                throw new ArgumentException("A process ID is required.");
            }

            return id;
        }
    }
}
