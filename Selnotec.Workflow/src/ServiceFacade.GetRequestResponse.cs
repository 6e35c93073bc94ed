/*
 * Turns one database row describing a process instance into an anonymous request object, adding
 * the calling user's delegation and superuser status and arguments from a dynamic payload. Ids
 * become global ids and dates become ISO values through helper converters. Four portal URLs are
 * built from two templates.
 */
#region Using Directives
using System;
using System.Data;
using System.Globalization;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using DalviVio.My;
#endregion

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{

		#region helper methods 

		dynamic GetRequestResponse(DataRow row, WorkflowUserIdentity user, dynamic payload)
		{
			int processInstanceId = DataAccess.GetInt32FieldValue(row["ID_PROCESS_INST"]);
			int processId = DataAccess.GetInt32FieldValue(row["ID_PROCESS"]);
			// Only in delegation mode is this the user's own id; otherwise -1 goes into
			// ID_USER_DELEGATOR.
			int delegatorId = user.IsDelegationMode ? ((UserIdentity)user).UserId : -1;            
			// Superuser rights are checked only outside delegation mode, so a delegating user
			// always gets SUPERUSER=N.
			bool isSuperUser = !user.IsDelegationMode ? user.IsProcessSuperUser(processId) : false;
			// The SUPERUSER flag and the delegator are fixed here, while {0}–{2} are filled later
			// by string.Format. Example: instance 42, process 7, no delegation, not superuser
			// gives
			// "?QUERY=PROCESS_INSTANCE_FORM&ID_PROCESS_INST=42&ID_PROCESS=7&SUPERUSER=N&INLINE=Y&ID_USER_DELEGATOR=-1".
			string formPageUrl = settings.PortalUrl + "?QUERY={0}&ID_PROCESS_INST={1}&ID_PROCESS={2}&SUPERUSER=" + (isSuperUser ? "Y" : "N") + "&INLINE=Y&ID_USER_DELEGATOR=" + delegatorId.ToString();
			// This template opens QUERY=CONTEXT and passes the target query in REQUEST_QUERY.
			string linkBackPageUrl = settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY={0}&ID_PROCESS_INST={1}&ID_PROCESS={2}&SUPERUSER=" + (isSuperUser ? "Y" : "N") + "&INLINE=Y&ID_USER_DELEGATOR=" + delegatorId.ToString();

			var requestId = ToGlobalId(WorkflowSchemaTypes.Request, processInstanceId);

			var requestNumber = DataAccess.GetStringFieldValue(row["NAME"]);
			var requestName = DataAccess.GetStringFieldValue(row["DESCRIPTION"]);
			var instanceId = processInstanceId;
			var instanceState = DataAccess.GetStringFieldValue(row["ID_STATE"]).ToUpperInvariant();
			// Example: a substate "wait.approval" becomes "WAIT_APPROVAL".
			var instanceSubstate = DataAccess.GetStringFieldValue(row["ID_SUBSTATE"]).Replace(".", "_").ToUpperInvariant();
			var test = ConvertLiteralToBoolean(DataAccess.GetStringFieldValue(row["TEST"]));
			var dateLimit = ToIsoDate(row["DATE_LIMIT"]);
			var dateOpen = ToIsoDate(row["DATE_OPEN"]);
			var dateStart = ToIsoDate(row["DATE_START"]);
			var dateClose = ToIsoDate(row["DATE_CLOSE"]);
			var formUrl = string.Format(CultureInfo.InvariantCulture, formPageUrl, "PROCESS_INSTANCE_FORM", processInstanceId, processId);
			var globalLinkBackUrl = string.Format(CultureInfo.InvariantCulture, linkBackPageUrl, "PROCESS_INSTANCE_FORM", processInstanceId, processId);
			// Both graphical-request URLs use the same arguments; linkBackUrl uses the direct
			// template and globalLinkBackLoop the CONTEXT one.
			var linkBackUrl = string.Format(CultureInfo.InvariantCulture, formPageUrl, "PROCESS_WORKFLOW_GRAPHICAL_REQUEST", processInstanceId, processId);
			var globalLinkBackLoop = string.Format(CultureInfo.InvariantCulture, linkBackPageUrl, "PROCESS_WORKFLOW_GRAPHICAL_REQUEST", processInstanceId, processId);
			var requestorId = ToGlobalId(WorkflowSchemaTypes.User, row["ID_USER_REQUESTER"]);
			var requestorDelegatorId = ToGlobalIdOrNull(WorkflowSchemaTypes.User, row["ID_USER_REQUESTER_REAL"]);
			var abortedById = ToGlobalIdOrNull(WorkflowSchemaTypes.User, row["ID_USER_ABORTED"]);
			var applicationId = ToGlobalId(WorkflowSchemaTypes.Process, processId);
			// The parent is an Action id built from the parent instance and parent activity pair,
			// and stays null when the row has no parent instance.
			var parentId = row["ID_PARENTPROCESS_INST"] != DBNull.Value ? RelativeIdToGlobalId(WorkflowSchemaTypes.Action, row["ID_PARENTPROCESS_INST"], row["ID_PARENTACTIVITY_INST"]) : null;
			// HasProperty keeps access to a missing dynamic member from throwing, so absent
			// arguments yield null.
			var userId = (HasProperty(payload.args, "userId")) ? (string)(payload.args.userId) : null;
			var onBehalfOf = (HasProperty(payload.args, "onBehalfOf")) ? (string)(payload.args.onBehalfOf) : null;

			// The anonymous property names come from the local variable names, so renaming a local
			// renames the response field.
			return new {
				requestId,
				requestNumber,
				requestName,
				instanceId,
				instanceState,
				instanceSubstate,
				test,
				dateLimit,
				dateOpen,
				dateStart,
				dateClose,
				formUrl,
				globalLinkBackUrl,
				linkBackUrl,
				globalLinkBackLoop,
				requestorId,
				requestorDelegatorId,
				abortedById,
				applicationId,
				parentId,
				userId,
				onBehalfOf
			};
		}
		#endregion
	}
}
