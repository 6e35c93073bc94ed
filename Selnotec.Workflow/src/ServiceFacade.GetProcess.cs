using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using System;
using System.Data;

namespace Selnotec.Workflow;

/// <summary>
/// Provides methods for facilitating web service operations such as 
/// starting a process, resuming a tracking process and completing an activity.
/// </summary>
public partial class ServiceFacade
{
    private object GetProcess(Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
    {
        dynamic args = payload.args;
        string name = (HasProperty(args, "name") ? (string)args.name : null);
        // -1 marks a missing version, and the version check below uses it to reject a name given
        // without one.
        int version = (HasProperty(args, "version") ? (int)args.version : -1);

        // Read request fields for process identifier retrieval.
        int id = (HasProperty(args, "id") ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, args.id) : -1);

        // Validate args
        if (String.IsNullOrEmpty(name) && id < 0)
        {
            throw new ArgumentException("A process name and version or a process ID are required.");
        }

        // Exactly one way of identifying the process is accepted, so a name and an ID sent
        // together are rejected rather than one of them being picked.
        if (String.IsNullOrEmpty(name) == false && id > 0)
        {
            throw new ArgumentException("A process name and a process ID cannot be set at the same time.");
        }

        if (String.IsNullOrEmpty(name) == false && version < 0)
        {
            throw new ArgumentException("A process version is required when a process name is specified.");
        }

        // Retrieve the current authenticated user
        bool isSameAsViewer = false;
        // The isSameAsViewer flag returned here decides whether the caller's own process access
        // is checked further down.
        var user = (Selnotec.Workflow.Security.WorkflowUserIdentity)GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

        // Get the data sources to use for reading operations
        var dataAccess = new DataAccess(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

        // Workflow process
        if (String.IsNullOrEmpty(name) == false && version > 0)
        {
            // A name and version pair is resolved to the numeric process ID, so the access checks
            // and the filter below always work on an ID.
            id = new Selnotec.Workflow.Engine.ProcessesManager(settings, null).GetProcessId(name, version);

            if (id <= 0)
            {
                throw new InvalidOperationException("The process does not exist.");
            }
        }

        // check if the requesting user has access to the target process
        if (user.HasProcessAccess(id) == false)
        {
            throw new UnauthorizedAccessException("Unauthorized access to the process.");
        }

        // if the viewer acts for another user, then check the viewer's own access too
        if (isSameAsViewer == false && viewer.HasProcessAccess(id) == false)
        {
            throw new UnauthorizedAccessException("Unauthorized access to the process.");
        }

        // Create a process retriever instance
        var processesRetriever = new Selnotec.Workflow.Processes.Design.ProcessesManager(dataAccess);

        FilterCriteriaCollection filter = new FilterCriteriaCollection();
        filter.Add(new FilterCriteria("ID_PROCESS", id, ComparisonOperators.Equal));

        // Retrieve attributes for the process
        var processData = processesRetriever.GetProcesses(1, 1, GetProcessTableColumns(), null, filter, false).Tables[0].DefaultView;

        var processRow = processData.GetEnumerator();

        // An empty view means no process has this ID, even though both access checks have already
        // passed.
        if (processRow.MoveNext() == false)
        {
            throw new InvalidOperationException("The process does not exist.");
        }

        // The acting user, not the caller, is passed on to build the response.
        return GetProcessResponse((DataRowView)processRow.Current, user, payload);
    }
}
