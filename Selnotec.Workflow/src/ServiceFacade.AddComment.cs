/*
 * Handles the add-comment request. It checks that comments are enabled, that the subject ID is
 * present and is a Request global ID, and that the viewer may comment on that process instance. It
 * then inserts a comment row and returns the new comment's global ID together with the caller's
 * clientMutationId.
 */
namespace Selnotec.Workflow
{
	using System;
	using System.Data;
	using Selnotec.Workflow.Engine;
	using Selnotec.Workflow.Processes.Runtime;
	using Selnotec.Workflow.Security;

    public partial class ServiceFacade {
        private object AddComment(WorkflowUserIdentity viewer, dynamic payload) {
            // Checks run in this order, and any failure throws before the database is touched.
            if (!this.settings.PortalEnableComments) {
                throw new InvalidOperationException("Comments service is disabled.");
            }

            if (!HasProperty(payload.args, "input.subjectId")) {
                throw new ArgumentException("A subject ID is required.");
            }

            if (GetTypeFromGlobalId((string)payload.args.input.subjectId) != WorkflowSchemaTypes.Request) {
                throw new ArgumentException("The subject ID must be Request type.");
            }

            int processInstanceId =
                FromGlobalIdToNumericId(WorkflowSchemaTypes.Request, (string)payload.args.input.subjectId);
            
            // A missing message or clientMutationId becomes null rather than an error.
            string message = HasProperty(payload.args, "input.message") ? (string)payload.args.input.message : null;
            
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId")
                ? (string)payload.args.input.clientMutationId
                : null;

            if (!viewer.CanAddRequestComments(processInstanceId)) {
                throw new UnauthorizedAccessException("Comment creation not authorized.");
            }

            var manager = new CommentsManager(this.mainDataBaseProviderName, this.mainDataBaseConnectionString);
            // The returned DataSet supplies the WFPROCESS_INST_COMMENT table that the new row is
            // built from and saved through.
            DataSet comments = manager.Comment(-1, -1);

            DataRow newComment = comments.Tables["WFPROCESS_INST_COMMENT"].NewRow();
            // The comment number is requested for this process instance, so a row is identified by
            // the instance ID and this number together.
            int newCommentIdentifier = manager.CommentNewIdentifier(processInstanceId);

            newComment["ID_PROCESS_INST"] = processInstanceId;
            newComment["NUM_COMMENT"] = newCommentIdentifier;
            newComment["ID_USER_AUTHOR"] = viewer.UserId;
            newComment["DATE_POST"] = DateTime.UtcNow;
            newComment["MESSAGE"] = message;

            comments.Tables["WFPROCESS_INST_COMMENT"].Rows.Add(newComment);
            manager.UpdateComment(comments);

            // The global ID is built from both keys, for example instance 42 and comment 3.
            return new {
                clientMutationId,
                addCommentPayload = RelativeIdToGlobalId(
                    WorkflowSchemaTypes.Comment,
                    processInstanceId,
                    newCommentIdentifier)
            };
        }
    }
}
