/*
 * Handles an update mutation for a local process participant from a dynamic payload. Global IDs in
 * payload.args.input become numeric IDs, and each optional ID list is paired with a flag saying
 * whether its key was present. A ProcessParticipantsManager on the main database gets these with
 * the name, description and type fields. The ID it returns is encoded back into a global ID beside
 * the echoed clientMutationId.
 */
using System;
using System.Collections.Generic;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
  public partial class ServiceFacade
  {
    /// <summary>
    /// Returns an anonymous mutation result and throws ArgumentException when input.id is absent.
    /// </summary>
    private object UpdateLocalProcessParticipant(Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
    {
      int localProcessParticipantId;
      if (HasProperty(payload.args, "input.id"))
      {
        localProcessParticipantId = FromGlobalIdToNumericId(WorkflowSchemaTypes.LocalProcessParticipant, (string)payload.args.input.id);
      }
      else
      {
        throw new ArgumentException("A local process participant ID is required.");
      }
      // Flag and array stay separate: a present key holding null gives hasUsers true with userIds
      // null, while an absent key gives false and null. Null entries turn into empty strings
      // before conversion.
      bool hasUsers = HasProperty(payload.args, "input.userIds");
      int[] userIds = hasUsers && payload.args.input.userIds != null
        ? Array.ConvertAll<object, int>((object[])payload.args.input.userIds, p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? string.Empty).ToString()))
        : null;
      bool hasGroups = HasProperty(payload.args, "input.groupIds");
      int[] groupIds = hasGroups && payload.args.input.groupIds != null
        ? Array.ConvertAll<object, int>((object[])payload.args.input.groupIds, p => FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (p ?? string.Empty).ToString()))
        : null;
      bool hasDirectories = HasProperty(payload.args, "input.directoryIds");
      int[] directoryIds = hasDirectories && payload.args.input.directoryIds != null
        ? Array.ConvertAll<object, int>((object[])payload.args.input.directoryIds, p => FromGlobalIdToNumericId(WorkflowSchemaTypes.Directory, (p ?? string.Empty).ToString()))
        : null;
      bool hasCoordinators = HasProperty(payload.args, "input.coordinatorIds");
      // Coordinators decode with the User schema type, as user IDs.
      int[] coordinatorIds = hasCoordinators && payload.args.input.coordinatorIds != null
        ? Array.ConvertAll<object, int>((object[])payload.args.input.coordinatorIds, p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? string.Empty).ToString()))
        : null;
      // Only these input fields are gathered for the update; the ID lists travel as separate
      // arguments.
      List<string> fields = new List<string>()
      {
        "name",
        "description",
        "type"
      };
      string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;
      ProcessParticipantsManager manager = new ProcessParticipantsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
      // The manager's returned ID overwrites the decoded one, and that returned value is what the
      // response encodes.
      localProcessParticipantId = manager.UpdateLocalProcessParticipant(GetFieldsFromInput(fields, payload.args.input), viewer, localProcessParticipantId, hasUsers, userIds, hasGroups, groupIds, hasDirectories, directoryIds, hasCoordinators, coordinatorIds, settings);
      return new { clientMutationId = clientMutationId, localProcessParticipant = ToGlobalId(WorkflowSchemaTypes.LocalProcessParticipant, localProcessParticipantId) };
    }
  }
}
