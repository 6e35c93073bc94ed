/*
 * Handles request deletion, ghost-request deletion and single-comment lookup, each taking the
 * caller identity and a dynamic payload. Deletions delegate to a WorkflowsManager built from
 * settings and echo back clientMutationId, or null when the input lacks it; comment lookup reads
 * from the read-only database.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;
namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
		private object DeleteRequest(WorkflowUserIdentity viewer, dynamic payload)
		{
			dynamic input = payload.args.input;
			int requestNumber = GetRequestNumberFromField(input);
			string clientMutationId = HasProperty(input, "clientMutationId") ? ((string)input.clientMutationId) : null;
			new WorkflowsManager(settings, null).DeleteRequest(requestNumber, viewer);
			return new
			{
				clientMutationId = clientMutationId
			};
		}
		private object DeleteGhostRequests(WorkflowUserIdentity viewer, dynamic payload)
		{
			new WorkflowsManager(settings, null).DeleteGhostRequests(viewer);
			string clientMutationId = (!HasProperty(payload.args.input, "clientMutationId")) ? null : ((string)payload.args.input.clientMutationId);
			return new
			{
				clientMutationId = clientMutationId
			};
		}
		private object GetComment(WorkflowUserIdentity viewer, dynamic payload)
		{
			if (!settings.PortalEnableComments)
			{
				throw new InvalidOperationException("Comments service is disabled.");
			}
			GetCommentNumbers(payload.args, out int requestNumber, out int commentNumber);
			// Read rights are checked against this operation identity rather than against viewer
			// directly; the out flag is discarded.
			WorkflowUserIdentity currentOperationUserIdentity = GetCurrentOperationUserIdentity(viewer, payload, out bool _);
			DataSet dataSet = new CommentsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString).Comment(requestNumber, commentNumber);
			// Existence is checked before read rights, so a missing comment is reported as
			// nonexistent to any caller.
			if (dataSet.Tables[0].Rows.Count <= 0)
			{
				throw new InvalidOperationException("The comment does not exist.");
			}
			if (!currentOperationUserIdentity.CanReadRequestComments(requestNumber))
			{
				throw new UnauthorizedAccessException("Unauthorized access to the comment.");
			}
			// Only the first row is used if several rows match.
			return GetCommentResponse(dataSet.Tables[0].DefaultView[0], payload);
		}
	}
}
