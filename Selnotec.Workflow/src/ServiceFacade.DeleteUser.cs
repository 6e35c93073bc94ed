/*
 * Deletes a user for an administrator viewer. It reads the optional client mutation id and the
 * required user id from payload.args.input, looks the user up by numeric id to get the username,
 * and deletes by that username. The client mutation id is echoed back.
 */
using System;
using System.Data;
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object DeleteUser(WorkflowUserIdentity viewer, dynamic payload)
        {
            if (viewer.IsAdministrator == false)
            {
                // Non-administrators are rejected before the payload is read.
                throw new UnauthorizedAccessException("User deletion not authorized.");
            }

            string clientMutationId = null;
            if (HasProperty(payload.args, "input.clientMutationId"))
            {
                clientMutationId = (string)payload.args.input.clientMutationId;
            }
            if (!HasProperty(payload.args, "input.id"))
            {
                throw new ArgumentException("A user ID is required.");
            }

            int id = FromGlobalIdToNumericId(ServiceFacade.WorkflowSchemaTypes.User, (string)payload.args.input.id);

            DirectoriesManager dir = new DirectoriesManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            DataSet users = dir.GetUser(id);
            // An empty result means no user has this id, so nothing is deleted.
            if (users.Tables[0].Rows.Count <= 0)
            {
                throw new InvalidOperationException("The user does not exist.");
            }

            string username = DataAccess.GetStringFieldValue(users.Tables[0].DefaultView[0]["USERNAME"]);

            dir.DeleteUserWithBusinessLogic(username);

            // clientMutationId is null when the input omitted it.
            return new { clientMutationId };
        }
    }
}
