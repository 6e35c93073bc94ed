/*
 * Handles a mutation that adds or updates a process participant's profile. It converts the global
 * process and participant IDs in payload.args.input to numeric IDs and passes the selected profile
 * fields to ProcessParticipantsManager. It returns the client mutation ID together with the
 * profile's global ID.
 */
using System;
using System.Collections.Generic;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object AddProcessParticipantProfile(WorkflowUserIdentity viewer, dynamic payload)
{
    // Each required ID is checked before the database manager is created, so a missing ID throws
    // ArgumentException without touching storage.
    int processId = HasProperty(payload.args, "input.processId")
    ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, (string)payload.args.input.processId)
    : throw new ArgumentException("A process ID is required.");
                
    int participantId = HasProperty(payload.args, "input.participantId")
    ? FromGlobalIdToNumericId(WorkflowSchemaTypes.LocalProcessParticipant, (string)payload.args.input.participantId)
    : throw new ArgumentException("A participant ID is required.");
                
    // These property names are passed to GetFieldsFromInput with the input; the process and
    // participant IDs are not among them.
    var participantProfileProperties = new List<string>
    {
        "role",
        "canViewGraphicalFollowUp",
        "canAccessAllRequests",
        "canReassignActions",
        "canCancelRequests",
        "canViewStatistics",
        "canReadComments",
        "canWriteComments",
        "query"
    };

    // The mutation ID is optional; it is echoed back unchanged, or null when absent.
    var clientMutationId = HasProperty(payload.args, "input.clientMutationId")
        ? (string)payload.args.input.clientMutationId
        : null;

    var processParticipantsManager = new ProcessParticipantsManager(
            this.mainDataBaseProviderName, 
            this.mainDataBaseConnectionString
    );
    
    processParticipantsManager.AddOrUpdateProcessParticipantProfile(
            GetFieldsFromInput(participantProfileProperties, payload.args.input),
            viewer,
            processId,
            participantId,
            settings,
            false
    );
    
    // The profile's global ID is built from the process and participant numeric IDs, so the pair
    // identifies the profile.
    return new
    {
        clientMutationId,
        participantProfile = RelativeIdToGlobalId(
                WorkflowSchemaTypes.ProcessParticipantProfile, 
                processId, 
                participantId
        )
    };
}
    }
}
