/*
 * Edits the message of an existing comment on a workflow request. It first checks that comments
 * are enabled and reads the request and comment numbers and the new message from the dynamic
 * payload. Next it checks that the viewer may edit that comment, then loads the comment row and
 * overwrites it. The stored author and post date are replaced by the editing viewer and the
 * current UTC time. The result echoes the caller's client mutation id alongside the comment's
 * global id.
 */
using System;
using System.Data;
using System.Dynamic;
using System.Web;

using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region --- Object Updates (Mutations) ---

        #region --- Update Comment ---

        #region --- UpdateComment ---

        private object UpdateComment(WorkflowUserIdentity viewer, dynamic payload)
        {
            int requestNumber;
            int commentNumber;

            if (!this.settings.PortalEnableComments)
            {
                throw new InvalidOperationException("Comments service is disabled.");
            }
            // Parsed before the permission check, which needs both numbers.
            GetCommentNumbers(payload.args.input, out requestNumber, out commentNumber);

            if (!HasProperty(payload.args, "input.message"))
            {
                throw new ArgumentException("A comment message is required.");
            }
            string message = (string)payload.args.input.message;
            // Stays null when the payload omits it, and is returned that way.
            string clientMutationId = null;
            if (HasProperty(payload.args, "input.clientMutationId"))
            {
                clientMutationId = (string)payload.args.input.clientMutationId;
            }

            if (!viewer.CanUpdateRequestComment(requestNumber, commentNumber))
            {
                throw new UnauthorizedAccessException("Comment update not authorized.");
            }
            // -- load and update the comment record

            CommentsManager commentsDb = new CommentsManager(
                  this.mainDataBaseProviderName
                , this.mainDataBaseConnectionString
                );

            DataSet comment = commentsDb.Comment(requestNumber, commentNumber);
            // Assumes the load found the comment; an empty table throws here.
            DataRow comRow = comment.Tables["WFPROCESS_INST_COMMENT"].Rows[0];
            comRow["ID_USER_AUTHOR"] = viewer.UserId;
            comRow["DATE_POST"] = DateTime.UtcNow;
            comRow["MESSAGE"] = message;

            commentsDb.UpdateComment(comment);

            // -- build and return

            return new { ClientMutationId = clientMutationId, Comment = RelativeIdToGlobalId(ServiceFacade.WorkflowSchemaTypes.Comment, requestNumber, commentNumber) };
        }
        #endregion
        #endregion

        #endregion
    }
}
