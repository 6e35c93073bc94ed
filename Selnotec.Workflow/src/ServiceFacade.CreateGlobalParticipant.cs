/*
 * Handles the create-global-participant mutation. It reads optional user, group, directory and
 * coordinator global ids from payload.args.input and converts each to a numeric id. It then passes
 * them, with the name, description and type input fields, to ParticipantsManager, which returns
 * the new participant's numeric id. The response echoes the client mutation id beside that id as a
 * global id.
 */
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System;
using System.Collections.Generic;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region security

        //Create-Global-participant
        private Object CreateGlobalParticipant(WorkflowUserIdentity viewer, dynamic payload)
        {
            // An absent or null list yields null, not an empty array. A null element is turned
            // into an empty string before conversion. The cast requires the list to arrive as an
            // object array.
            int[] internalIdUsers = HasProperty(payload.args, "input.userIds") && payload.args.input.userIds != null
                ? Array.ConvertAll((Object[])payload.args.input.userIds,
                    p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? String.Empty).ToString()))
                : null;

            int[] internalIdGroups = HasProperty(payload.args, "input.groupIds") && payload.args.input.groupIds != null
                ? Array.ConvertAll((Object[])payload.args.input.groupIds,
                    p => FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (p ?? String.Empty).ToString()))
                : null;

            int[] internalIdDirectories = HasProperty(payload.args, "input.directoryIds") && payload.args.input.directoryIds != null
                ? Array.ConvertAll((Object[])payload.args.input.directoryIds,
                    p => FromGlobalIdToNumericId(WorkflowSchemaTypes.Directory, (p ?? String.Empty).ToString()))
                : null;

            // Coordinator ids are decoded with the User schema type, so callers must send user
            // global ids here.
            int[] internalIdDelegates = HasProperty(payload.args, "input.coordinatorIds") && payload.args.input.coordinatorIds != null
                ? Array.ConvertAll((Object[])payload.args.input.coordinatorIds,
                    p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? String.Empty).ToString()))
                : null;

            List<String> fields = new List<string>() { "name", "description", "type" };
            // Left null when the input omits it, and returned unchanged.
            String clientMutationId = HasProperty(payload.args, "input.clientMutationId")
                ? (String)payload.args.input.clientMutationId
                : null;


            var participantsManager = new ParticipantsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            int id = participantsManager.CreateGlobalParticipant(GetFieldsFromInput(fields, payload.args.input), viewer, internalIdUsers, internalIdGroups, internalIdDirectories, internalIdDelegates, settings);

            // The numeric id is re-encoded as a GlobalParticipant global id.
            return new
            {
                clientMutationId,
                entityId = ToGlobalId(WorkflowSchemaTypes.GlobalParticipant, id)
            };
        }
        #endregion
    }
}
