/*
 * Handles a GraphQL mutation that updates a global participant. It decodes the global participant
 * ID and the optional user, group, directory and coordinator ID lists from the payload into
 * numeric IDs. It then hands these, with the name, description and type fields, to a
 * ParticipantsManager. The numeric ID the manager returns is encoded back into a global ID, and
 * the client's mutation ID is echoed in the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selnotec.Workflow;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using DalviVio.My.Resources;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region GlobalParticipant
        private object UpdateGlobalParticipant(WorkflowUserIdentity viewer, dynamic payload)
        {
            // first get the input arguments from the GraphQL query
            int role;
            // The participant ID is the only required input; without it nothing is decoded and the
            // call fails.
            if (HasProperty(payload.args, "input.id"))
            {
                role = FromGlobalIdToNumericId(WorkflowSchemaTypes.GlobalParticipant, (string)payload.args.input.id);
            }
            else
            {
                throw new ArgumentException("A global participant ID is required.");
            }
            // Each list has three states: key absent means flag false and array null; key present
            // but null means flag true with a null array; otherwise the IDs are converted, with
            // null elements turned into empty strings first.
            bool updateUsers = HasProperty(payload.args, "input.userIds");
            int[] users = updateUsers && payload.args.input.userIds != null
                ? Array.ConvertAll<object, int>((object[])payload.args.input.userIds,
                   p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? string.Empty).ToString())
                   )
                : null;
            bool updateGroups = HasProperty(payload.args, "input.groupIds");
            int[] groups = updateGroups && payload.args.input.groupIds != null
                ? Array.ConvertAll<object, int>((object[])payload.args.input.groupIds,
                    p => FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (p ?? string.Empty).ToString())
                    )
                : null;
            bool updateDirectories = HasProperty(payload.args, "input.directoryIds");
            int[] directories = updateDirectories && payload.args.input.directoryIds != null
                ? Array.ConvertAll<object, int>((object[])payload.args.input.directoryIds,
                    p => FromGlobalIdToNumericId(WorkflowSchemaTypes.Directory, (p ?? string.Empty).ToString())
                    )
                : null;
            bool updateCoordinators = HasProperty(payload.args, "input.coordinatorIds");
            // Coordinators are users, so their global IDs are decoded with the User schema type
            // rather than a separate type.
            int[] coordinators = updateCoordinators && payload.args.input.coordinatorIds != null
                ? Array.ConvertAll<object, int>((object[])payload.args.input.coordinatorIds,
                    p => FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (p ?? string.Empty).ToString())
                    )
                : null;

            // Only these three input fields are copied into the field set passed to the manager.
            var coreFieldElementNames = new List<string>
            {
                "name", "description", "type"
            };

            // Next we get the input to the service.
            var clientMutationId = HasProperty(payload.args, "input.clientMutationId")
                ? (string)payload.args.input.clientMutationId
                : null;

            // A new manager is built for each call from the main database provider name and
            // connection string.
            var participantsManager = new ParticipantsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            // Finally, we ask the participants manager to do the work and evaluate the result.
            role = participantsManager.UpdateGlobalParticipant(
                GetFieldsFromInput(coreFieldElementNames, payload.args.input),
                viewer,
                role,
                updateUsers, users,
                updateGroups, groups,
                updateDirectories, directories,
                updateCoordinators, coordinators,
                settings);
            // Here role holds the manager's returned ID, not the decoded input ID, and it is
            // re-encoded as a GlobalParticipant global ID.
            var outputPayload = new
            {
                clientMutationId,
                role = ToGlobalId(WorkflowSchemaTypes.GlobalParticipant, role)
            };
            return outputPayload;
        }
        #endregion
    }
}
