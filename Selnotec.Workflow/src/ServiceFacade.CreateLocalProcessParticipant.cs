/*
 * Creates a local process participant from a mutation payload and returns its global ID. Optional
 * user, group, directory and coordinator ID lists and the required process ID arrive as global IDs
 * and are turned into numeric IDs. They are passed, with the name, description and type fields, to
 * a ProcessParticipantsManager on the main database.
 */
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System;
using System.Collections.Generic;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        private object CreateLocalProcessParticipant(WorkflowUserIdentity viewer, dynamic payload)
        {
            // A list that is absent or null stays null rather than becoming an empty array. Null
            // elements become an empty string before they are converted. The cast assumes the list
            // arrives as an object array.
            int[] userIds = HasProperty(payload.args, "input.userIds") && payload.args.input.userIds != null
                ? Array.ConvertAll((object[])payload.args.input.userIds, new Converter<object, int>(p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? string.Empty).ToString())))
                : null;

            int[] groupIds = HasProperty(payload.args, "input.groupIds") && payload.args.input.groupIds != null
                ? Array.ConvertAll((object[])payload.args.input.groupIds, new Converter<object, int>(p => FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (p ?? string.Empty).ToString())))
                : null;

            int[] directoryIds = HasProperty(payload.args, "input.directoryIds") && payload.args.input.directoryIds != null
                ? Array.ConvertAll((object[])payload.args.input.directoryIds, new Converter<object, int>(p => FromGlobalIdToNumericId(WorkflowSchemaTypes.Directory, (p ?? string.Empty).ToString())))
                : null;

            // Coordinators are decoded as User global IDs, the same type as userIds.
            int[] coordinatorIds = HasProperty(payload.args, "input.coordinatorIds") && payload.args.input.coordinatorIds != null
                ? Array.ConvertAll((object[])payload.args.input.coordinatorIds, new Converter<object, int>(p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? string.Empty).ToString())))
                : null;

            int processId;
            // The process ID is the only required input, and it is checked before any database
            // work.
            if (HasProperty(payload.args, "input.processId"))
            {
                processId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, (string)payload.args.input.processId);
            }
            else
            {
                throw new ArgumentException("A process ID is required.");
            }

            // Only these three keys are read through GetFieldsFromInput; the ID lists are passed
            // as separate arguments.
            var fields = new List<string> { "name", "description", "type" };

            string clientMutationId = HasProperty(payload.args, "input.clientMutationId")
                ? (string)payload.args.input.clientMutationId
                : null;

            var manager = new ProcessParticipantsManager(mainDataBaseProviderName, mainDataBaseConnectionString);

            int participantId = manager.CreateLocalProcessParticipant(
                GetFieldsFromInput(fields, payload.args.input),
                viewer,
                processId,
                userIds,
                groupIds,
                directoryIds,
                coordinatorIds,
                settings);

            // The reply echoes clientMutationId, or null if it was not sent, next to the new
            // participant's ID re-encoded as a global ID.
            return new { clientMutationId, localProcessParticipant = ToGlobalId(WorkflowSchemaTypes.LocalProcessParticipant, participantId) };
        }

    }
}
