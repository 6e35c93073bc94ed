/*
 * Answers whether the user behind an operation may add comments to a request, and turns a
 * comment's global ID into its request and comment numbers. The request is identified by a global
 * id or by a plain number in the payload's args.
 */
using System;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object CanWriteRequestComments(WorkflowUserIdentity viewer, dynamic payload)
        {
            int requestNumber = -1;
            // When args has both id and number, id wins; with neither, an ArgumentException is
            // thrown, so -1 never reaches the permission check.
            if (HasProperty(payload.args, "id"))
                requestNumber = FromGlobalIdToNumericId(WorkflowSchemaTypes.Request, (string)payload.args.id);
            else if (HasProperty(payload.args, "number"))
                requestNumber = (int)payload.args.number;
#pragma warning disable
            else 
                throw new ArgumentException("A request ID or number is required.");
#pragma warning restore
            // The check runs against the identity chosen for this operation, which may differ from
            // the viewer.
            WorkflowUserIdentity identity = GetCurrentOperationUserIdentity(viewer, payload, out bool isSameAsViewer);
            return identity.CanAddRequestComments(requestNumber);
        }

        private static void GetCommentNumbers(dynamic payload, out int requestNumber, out int commentNumber)
        {
            requestNumber = -1;
            commentNumber = -1;

            if (HasProperty(payload, "id"))
            {
                string[] tokens = FromGlobalIdToRelativeId(WorkflowSchemaTypes.Comment, (string)payload.id);
                // The first token is the request number and the second the comment number;
                // invariant-culture parsing keeps results independent of the thread culture, and
                // malformed tokens make Int32.Parse throw.
                requestNumber = Int32.Parse(tokens[0], System.Globalization.CultureInfo.InvariantCulture);
                commentNumber = Int32.Parse(tokens[1], System.Globalization.CultureInfo.InvariantCulture);
            }
#pragma warning disable
            else
                throw new ArgumentException("A comment ID is required.");
#pragma warning restore
        }
    }
}
