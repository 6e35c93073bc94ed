using System;
using System.Data;
using Selnotec.My.Data;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
		/// <summary>
		/// Create delegation
		/// </summary>
		private dynamic CreateDelegation(WorkflowUserIdentity viewer, dynamic payload)
		{
			// Checked before any input is read, so a disabled service rejects every request
			// whatever its payload.
			if (!this.settings.PortalEnableDelegation) throw new InvalidOperationException("Delegation service is disabled.");

			bool notifyDelegatee = HasProperty(payload.args, "input.notifyDelegatee") ? (bool)payload.args.input.notifyDelegatee : false;

			bool hasDelegatorId = HasProperty(payload.args, "input.delegatorId");
			// Without an explicit delegator the viewer delegates their own tasks.
			int delegatorId = hasDelegatorId ?
				(int)FromGlobalIdToNumericId(WorkflowSchemaTypes.User, payload.args.input.delegatorId) :
				viewer.UserId;

			if (!HasProperty(payload.args, "input.delegateeId")) throw new System.ArgumentException("A delegatee is required.");
			int delegateeId = (int)FromGlobalIdToNumericId(WorkflowSchemaTypes.User, payload.args.input.delegateeId);

			int? processId = HasProperty(payload.args, "input.processId") && payload.args.input.processId != null ?
				(int?)FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, payload.args.input.processId) : null;

			int? participantId = HasProperty(payload.args, "input.participantId") && payload.args.input.participantId != null ?
				(int?)FromParticipantGlobalIdToNumericId(payload.args.input.participantId) : null;

			DateTime? start = null;
			if (HasProperty(payload.args, "input.start") && payload.args.input.start != null)
			{
				// Parsed values are stored as UTC, so an input such as "2024-01-01T00:00:00+02:00"
				// is saved as 22:00 on the previous day.
				var reference = System.DateTimeOffset.MinValue;
				if (System.DateTimeOffset.TryParse((string)payload.args.input.start, out reference))
				{
					start = reference.UtcDateTime;
				}
				else throw new System.ArgumentException("The start date does not contain a valid DateTime.");
			}

			DateTime? end = null;
			if (HasProperty(payload.args, "input.end") && payload.args.input.end != null)
			{
				var reference = System.DateTimeOffset.MinValue;
				if (System.DateTimeOffset.TryParse((string)payload.args.input.end, out reference))
				{
					end = reference.UtcDateTime;
				}
				else throw new System.ArgumentException("The end date does not contain a valid DateTime.");
			}

			// Start and end form one optional range: both must be given or neither, otherwise the
			// delegation is rejected.
			if ((!start.HasValue && end.HasValue) || (start.HasValue && !end.HasValue)) throw new System.ArgumentException("The start and end dates must be specified and valid.");
			// Equal start and end are accepted; only a start later than the end is refused.
			if (start.HasValue && start > end) throw new System.ArgumentException("The start date must be before the end date.");

			string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;

			#region business rules

			// get the delegator's information based on the delegatorId
			bool isViewerTheDelegator;
			WorkflowUserIdentity delegator = GetCurrentOperationUserIdentity(viewer, delegatorId, out isViewerTheDelegator);

			// Delegating for another user needs administrator rights; otherwise the viewer must
			// be the delegator.
			if (!isViewerTheDelegator && !viewer.IsAdministrator) throw new UnauthorizedAccessException("The viewer must be the delegator or have Administrator rights.");

			// make sure that the delegator is not archived
			if (hasDelegatorId && delegator.Archived) throw new System.InvalidOperationException("The specified delegator cannot be an archived user.");

			// get the delegatee's information based on the delegateeId
			DataAccess dataAccess = new DataAccess(mainDataBaseProviderName, mainDataBaseConnectionString);
			WorkflowUserIdentity delegatee = new WorkflowUserIdentity(delegateeId, dataAccess);

			// verify if the delegatee is a valid Workflow user 
			if (!delegatee.IsIdentified) throw new System.InvalidOperationException("The user ID does not exist.");

			// verify if the delegatee is active and not archived
			if (!delegatee.IsAPossibleDelegatee) throw new System.InvalidOperationException("The specified delegatee must be an active and not archived user.");

			// make sure that delegator and delegatee are two distinct user
			if (delegatorId == delegateeId) throw new System.ArgumentException("The delegator and delegatee must be different users.");

			// make sure that the processId and participantId are either undefined, or both defined and valid
			if ((processId.HasValue && !participantId.HasValue) || (!processId.HasValue && participantId.HasValue)) throw new System.ArgumentException("The process and the participant must either both be null or both contain valid identifiers.");

			var delegationsManager = new DelegationsManager(dataAccess);

			// make sure that there is no ambiguous delegation (defined by a duplicated entry) in the database
			bool alreadyExists = delegationsManager.IsDelegationExists(-1, processId, participantId, delegator.UserId, delegateeId, start, end);
			// The -1 is passed as the identifier to exclude, since a new delegation has no
			// identifier yet to skip in the duplicate check.
			if (alreadyExists) throw new System.InvalidOperationException("The delegation already exists.");

			// if those parameters are defined...
			if (processId.HasValue && participantId.HasValue)
			{
				// ... make sure that the specified process exists, it is Active or Archive, and the delegator is in it
				if (!delegationsManager.IsProcessExists(processId.Value) || !delegator.IsMemberOfProcessParticipant(processId.Value) || !delegationsManager.IsProcessActiveOrArchive(processId.Value)) throw new System.InvalidOperationException("The process must exist and be in Active or Archive state, and the delegator must be a member of the process participant.");

				// ... make sure that the participant is part of the process and that the delegator belongs to the participant
				if (!delegationsManager.IsParticipantExists(participantId.Value) || !delegationsManager.IsProcessParticipantExists(processId.Value, participantId.Value) || !delegator.IsMemberOfParticipant(participantId.Value)) throw new System.InvalidOperationException("The participant must exist, must be part of the specified process, and must include the delegator as a member.");
			}

			#endregion

			// Loading with -1 gives a DataSet holding the WFDELEGATE table layout, into which the
			// new row is added.
			DataSet dsDelegate = delegationsManager.GetDelegation(-1);
			DataRow row = dsDelegate.Tables["WFDELEGATE"].NewRow();
			int delegationId = delegationsManager.GetNewDelegationIdentifier();

			row["ID_DELEGATE"] = delegationId;
			// When no process and participant are given, these columns stay unset and the
			// delegation covers all of the delegator's tasks.
			if (processId.HasValue && participantId.HasValue)
			{
				row["ID_PROCESS"] = processId;
				row["ID_PARTICIPANT"] = participantId;
			}
			// Uses the resolved delegator's UserId rather than the raw input, so a missing
			// delegatorId stores the viewer.
			row["ID_USER"] = delegator.UserId;
			row["ID_USER_DELEGATE"] = delegateeId;
			// Dates are written only as a pair, matching the earlier rule that both or neither are
			// given.
			if (start.HasValue && end.HasValue)
			{
				row["DATE_BEGIN"] = start;
				row["DATE_END"] = end;
			}
			dsDelegate.Tables["WFDELEGATE"].Rows.Add(row);

			delegationsManager.CreateOrUpdateDelegation(dsDelegate);

			// The notification goes out only after the delegation is saved, so it can refer to the
			// stored identifier.
			if (notifyDelegatee)
			{
				// No DataAccess is passed, so the notifications manager does not reuse this
				// request's data access.
				var notificationsManager = new Engine.NotificationsManager(this.settings, viewer, (DataAccess)null);
				notificationsManager.SendDelegationNotification(delegationId);
			}

			// The clientMutationId is echoed back unchanged, or null when it was not supplied.
			return new
			{
				clientMutationId = clientMutationId,
				id = ToGlobalId(WorkflowSchemaTypes.Delegation, delegationId)
			};
		}
	}
}
