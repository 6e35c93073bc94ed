/*
 * Resolves a process folder's numeric ID from a payload's global ID or name, and creates a process
 * folder from mutation input, returning the echoed client mutation ID and the new folder's global
 * ID. Name lookups read from the read-only database; creation writes through the main one.
 */
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private int GetProcessFolderNumber(dynamic payload)
        {
            // "id" wins when both "id" and "name" are present.
            if (HasProperty(payload, "id"))
            {
                return FromGlobalIdToNumericId(WorkflowSchemaTypes.ProcessFolder, (string)payload.id);
            }
            else if (HasProperty(payload, "name"))
            {
                ProcessFoldersManager processFoldersManager = new ProcessFoldersManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
                return processFoldersManager.GetProcessFolderId((string)payload.name);
            }
            else
            {
                // Reached only when the payload carries neither property.
                throw new ArgumentException("A process folder ID or name is required.");
            }
        }

        private object CreateProcessFolder(WorkflowUserIdentity viewer, dynamic payload)
        {
            List<string> fieldsToRetrieveFromInput = new List<string> { "name", "description", "managerId" };
            // Stays null when the input has no clientMutationId; it is returned unchanged.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;
            Hashtable fields = GetFieldsFromInput(fieldsToRetrieveFromInput, payload.args.input);

            if (fields.ContainsKey("managerId"))
            {
                // managerId arrives as a global participant ID and is converted before creation.
                fields["managerId"] = FromGlobalId(WorkflowSchemaTypes.GlobalParticipant, (string)fields["managerId"]);
            }

            ProcessFoldersManager processFoldersManager = new ProcessFoldersManager(mainDataBaseProviderName, mainDataBaseConnectionString);

            int processFolderId = processFoldersManager.CreateProcessFolder(fields, viewer, settings.AdministrationRestrictNamesToAnsi);

            // The numeric ID from creation is wrapped back into a process folder global ID.
            return new { clientMutationId, folder = ToGlobalId(WorkflowSchemaTypes.ProcessFolder, processFolderId) };
        }
    }
}
