/*
 * Deletes one comment on a process instance: it checks that comments are enabled, reads the
 * instance and comment numbers from the payload input, checks that the viewer may remove that
 * comment, deletes it, and returns the client mutation id.
 */
using System;
using System.Web;

using Selnotec.Workflow.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;


namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        object RemoveComment(WorkflowUserIdentity viewer, dynamic payload)
        {
            if (!settings.PortalEnableComments)
                throw new System.InvalidOperationException(message: "Comments service is disabled.");

            GetCommentNumbers(payload.args.input, out int processInstanceId, out int commentNumber);

            // The client mutation id is optional; when it is absent, null is returned in its
            // place.
            string clientMutationID = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;
            // Permission is checked before the delete, so a refused request changes nothing.
            if (viewer.CanRemoveRequestComment(processInstanceId, commentNumber) == false)
                throw new UnauthorizedAccessException(message: "Comment deletion not authorized.");

            new CommentsManager(mainDataBaseProviderName, mainDataBaseConnectionString)
                .DeleteComment(processInstanceId, commentNumber);
            return new { clientMutationId = clientMutationID };
        }
    }
}
