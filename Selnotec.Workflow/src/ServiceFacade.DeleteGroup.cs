/*
 * Deletes a directory group for an administrator and echoes the caller's client mutation id. The
 * optional client mutation id and the required global group id are read from payload.args.input.
 * The group id is turned into a numeric id and passed in a Hashtable to a directories manager
 * built on the main database.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using Selnotec;
using Selnotec.My;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object DeleteGroup(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Non-administrators are rejected before the payload is read, so they never reach the
            // input checks.
            if (!viewer.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Group deletion not authorized.");
            }

            // Stays null when absent, and the result then carries a null clientMutationId.
            string clientMutationId = null;
            if (HasProperty(payload.args, "input.clientMutationId"))
            {
                clientMutationId = (string)payload.args.input.clientMutationId;
            }

            if (!HasProperty(payload.args, "input.id"))
            {
                throw new ArgumentException("A group ID is required.");
            }

            var groupId = FromGlobalIdToNumericId(WorkflowSchemaTypes.Group, (string)payload.args.input.id);
            var input = new Hashtable { { "groupId", groupId } };
            // A new manager is created on each call from the facade's main database provider and
            // connection string.
            var workflowDirectories = new DirectoriesManager(mainDataBaseProviderName, mainDataBaseConnectionString); 
            workflowDirectories.DeleteGroupWithBusinessLogic(input);
            // The response holds only the client mutation id.
            return new
            {
                clientMutationId
            };
        }
    }
}
