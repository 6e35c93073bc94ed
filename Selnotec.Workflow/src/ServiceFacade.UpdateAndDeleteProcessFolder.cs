/*
 * Handles two process-folder mutations: updating a folder's name, description and manager, and
 * deleting a folder. Both read the folder number from the payload's input and an optional
 * clientMutationId. Each hands the database work to a new ProcessFoldersManager built from the
 * main database provider and connection string. Each echoes the clientMutationId back in an
 * anonymous result object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Security;

namespace Selnotec.Workflow
{
public partial class ServiceFacade
{
        #region Object updateProcessFolder(viewer, payload)
        private object UpdateProcessFolder(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Indentify process folder
            int number = GetProcessFolderNumber(payload.args.input);
            // Fetch inputs
            var fields = new List<string>() { "name", "description", "managerId" };
            // The id is null when the input lacks it, so the result still has a clientMutationId
            // member.
            var inputClientMutationId =
                HasProperty(payload.args, "input.clientMutationId")
                ? (string) payload.args.input.clientMutationId
                : null;
            // Mutation inputs
            Hashtable data = GetFieldsFromInput (fields, payload.args.input);
            // managerId is supplied as a participant global id, so it is converted with
            // FromGlobalId before reaching the manager; this runs only when data holds the key.
            if (data.ContainsKey("managerId")) {
				data["managerId"] = FromGlobalId (WorkflowSchemaTypes.GlobalParticipant, 
					(string) data["managerId"]);
            }

            // Mutation
            var folderManager = new ProcessFoldersManager(
                mainDataBaseProviderName,
                mainDataBaseConnectionString);
			// The ANSI-only name restriction from settings goes along with the new field values.
			folderManager.UpdateProcessFolder (number, data, viewer, settings.AdministrationRestrictNamesToAnsi);

            // Optional client mutation id
            return new {
                clientMutationId = inputClientMutationId,
                folder = ToGlobalId(WorkflowSchemaTypes.ProcessFolder, number)
            };
        }
        #endregion
        #region Object deleteProcessFolder(viewer, payload)
        private object DeleteProcessFolder(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Indentify process folder
            int number = GetProcessFolderNumber(payload.args.input);
            // Fetch optional clientMutationId input
            var inputClientMutationId =
                HasProperty(payload.args, "input.clientMutationId")
                ? (string) payload.args.input.clientMutationId
                : null;
            // Mutation
            var folderManager = new ProcessFoldersManager(this.mainDataBaseProviderName, this.mainDataBaseConnectionString);
            // Unlike the update, the whole settings object is passed here, and the returned object
            // carries only the clientMutationId, with no folder id.
            folderManager.DeleteProcessFolder(number, viewer, this.settings);

            // Optional client mutation id
            return new {
                clientMutationId = inputClientMutationId,
            };
        }
        #endregion
    }
}
