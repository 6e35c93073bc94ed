using System;
using System.Data;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Updates one delegation row; a field left out of the input keeps its stored value, while
        /// a field sent as null clears it. Process and participant must end up both set or both
        /// empty, and so must the start and end dates.
        /// </summary>
        private object UpdateDelegation(WorkflowUserIdentity viewer, dynamic payload)
        {
            DateTimeOffset start, end;

            // If the service is disabled, an exception is thrown.
            if (!settings.PortalEnableDelegation)
            {
                throw new InvalidOperationException("Delegation service is disabled.");
            }

            // Notification is off unless the input asks for it.
            bool notifyDelegatee = HasProperty(payload.args, "input.notifyDelegatee") ? (bool)payload.args.input.notifyDelegatee : false;

            // Check the input payload.
            if (!HasProperty(payload.args, "input.id"))
            {
                throw new ArgumentException("A delegation ID is required.");
            }

            // The global id must be of the delegation type; it is converted to the numeric key
            // used by the database.
            int objectId = (int)FromGlobalIdToNumericId(WorkflowSchemaTypes.Delegation, payload.args.input.id);
            bool overrideDelegator = HasProperty(payload.args, "input.delegatorId");
            int delegator = !overrideDelegator ? -1 : (int)FromGlobalIdToNumericId(WorkflowSchemaTypes.User, payload.args.input.delegatorId);
            bool overrideDelegatee = HasProperty(payload.args, "input.delegateeId");
            int delegatee = !overrideDelegatee ? -1 : (int)FromGlobalIdToNumericId(WorkflowSchemaTypes.User, payload.args.input.delegateeId);

            bool overrideProcess = HasProperty(payload.args, "input.processId");
            int? process = null;
            if (overrideProcess && payload.args.input.processId != null)
            {
                process = (int)FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, payload.args.input.processId);
            }

            bool overrideParticipant = HasProperty(payload.args, "input.participantId");
            int? participant = null;
            if (overrideParticipant && payload.args.input.participantId != null)
            {
                participant = (int)FromParticipantGlobalIdToNumericId(payload.args.input.participantId);
            }

            // Same partial check for process and participant; a pair formed from one new value and
            // one stored value is checked after the merge.
            if (overrideProcess && overrideParticipant)
            {
                if ((process.HasValue && !participant.HasValue) || (!process.HasValue && participant.HasValue))
                {
                    throw new ArgumentException("The process and the participant must either both be null or both contain valid identifiers.");
                }
            }

            bool overrideStart = HasProperty(payload.args, "input.start");
            DateTime? begin = null;
            if (overrideStart && payload.args.input.start != null)
            {
                // The offset is honoured and the value is stored as UTC, so
                // "2024-03-01T10:00+02:00" becomes 08:00 UTC.
                if (DateTimeOffset.TryParse(payload.args.input.start, out start))
                {
                    begin = start.UtcDateTime;
                }
                else
                {
                    throw new ArgumentException("The start date does not contain a valid DateTime.");
                }
            }

            bool overrideEnd = HasProperty(payload.args, "input.end");
            DateTime? end2 = null;
            if (overrideEnd && payload.args.input.end != null)
            {
                if (DateTimeOffset.TryParse(payload.args.input.end, out end))
                {
                    end2 = end.UtcDateTime;
                }
                else
                {
                    throw new ArgumentException("The end date does not contain a valid DateTime.");
                }
            }

            // Only applies when both dates arrive in the same request; when just one is sent, the
            // pair is checked again after the stored value is merged in.
            if (overrideStart && overrideEnd)
            {
                if ((begin.HasValue && !end2.HasValue) || (!begin.HasValue && end2.HasValue))
                {
                    throw new ArgumentException("The start and end dates must be specified and valid.");
                }
            }

            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;

            #region Check existing delegation data

            // Check that the specified delegation exists.
            DelegationsManager delegationsManager = new DelegationsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));
            DataSet ds = delegationsManager.GetDelegation(objectId);
            // The lookup returns a table rather than failing, so an unknown id shows up as zero
            // rows.
            if (ds.Tables["WFDELEGATE"].Rows.Count == 0)
            {
                throw new InvalidOperationException("The delegation does not exist.");
            }

            DataRow dr = ds.Tables["WFDELEGATE"].Rows[0];
            // -1 stands for a missing or null stored value, here and in the other field reads.
            int existingDelegator = DataAccess.GetInt32FieldValue(dr, "ID_USER", -1);

            // If the delegator is not to be overwritten, then keep the value from the existing delegation.
            if (!overrideDelegator)
            {
                delegator = existingDelegator;
            }

            // Get the current user identity inside the process, user or service context, where process exceptions are handled.
            WorkflowUserIdentity user = GetCurrentOperationUserIdentity(viewer, delegator, out bool isViewerTheDelegator);
            if (user.Archived)
            {
                throw new InvalidOperationException("The specified delegator cannot be an archived user.");
            }

            // If the delegatee is not to be overwritten, then keep the value from the existing delegation.
            if (!overrideDelegatee)
            {
                delegatee = DataAccess.GetInt32FieldValue(dr, "ID_USER_DELEGATE", -1);
            }

            // Ensure that the selected delegatee is a valid user.
            DataAccess da = new DataAccess(mainDataBaseProviderName, mainDataBaseConnectionString);
            WorkflowUserIdentity delegateeUser = new WorkflowUserIdentity(delegatee, da);
            if (!delegateeUser.IsIdentified)
            {
                throw new InvalidOperationException("The user ID does not exist.");
            }

            // Ensure that the selected delegatee is has the needed security clearance.
            if (!delegateeUser.IsAPossibleDelegatee)
            {
                throw new InvalidOperationException("The specified delegatee must be an active and not archived user.");
            }

            // The caller identity must be the delegator or an administrator.
            if (!isViewerTheDelegator && !viewer.IsAdministrator)
            {
                throw new UnauthorizedAccessException("The viewer must be the delegator or have Administrator rights.");
            }

            // When the delegator changes, the caller identity must also be the current delegator of the delegation or an administrator.
            if (overrideDelegator && existingDelegator != delegator && !viewer.IsAdministrator)
            {
                // Only the impersonation flag is used here; the returned identity is ignored.
                GetCurrentOperationUserIdentity(viewer, existingDelegator, out bool isViewerTheExistingDelegator);
                if (!isViewerTheExistingDelegator)
                {
                    throw new UnauthorizedAccessException("The viewer must be the delegator or have Administrator rights.");
                }
            }

            // Ensure that the delegator and the delegatee are not the same user.
            if (delegator == delegatee)
            {
                throw new ArgumentException("The delegator and delegatee must be different users.");
            }

            // Check and update the process identifier.
            if (overrideProcess)
            {
                if (process.HasValue)
                {
                    // Ensure that the process exists, that the delegator is part of the process, and the process is either in Active or in Archive state.
                    if (!delegationsManager.IsProcessExists(process.Value) || 
                        !user.IsMemberOfProcessParticipant(process.Value) ||
                        !delegationsManager.IsProcessActiveOrArchive(process.Value))
                    {
                        throw new InvalidOperationException("The process must exist and be in Active or Archive state, and the delegator must be a member of the process participant.");
                    }
                }

            }
            else
            {
                // Restore the old process ID.
                process = DataAccess.GetInt32FieldValue(dr, "ID_PROCESS", -1);
            }

            // Check and update the participant identifier.
            if (overrideParticipant)
            {
                if (participant.HasValue)
                {
                    // Ensure that the participant exists, that it is part of the process, and that the delegator is one of its members.
                    if (process > -1 &&
                        (!delegationsManager.IsParticipantExists(participant.Value) || 
                        !delegationsManager.IsProcessParticipantExists(process.Value, participant.Value) ||
                        !user.IsMemberOfParticipant(participant.Value)))
                    {
                        throw new InvalidOperationException("The participant must exist, must be part of the specified process, and must include the delegator as a member.");
                    }
                }
            }
            else
            {
                // Restore the old participant ID.
                participant = DataAccess.GetInt32FieldValue(dr, "ID_PARTICIPANT", -1);
            }

            // Check and update the start date.
            if (!overrideStart)
            {
                // Restore the old start date.
                begin = DataAccess.GetDateTimeFieldValue(dr["DATE_BEGIN"], DateTime.MinValue);
            }

            // Check and update the end date.
            if (!overrideEnd)
            {
                // Restore the old end date.
                end2 = DataAccess.GetDateTimeFieldValue(dr["DATE_END"], DateTime.MinValue);
            }

            // Either both the start and end dates are set to correct, and end-of-time respecting, values or they are both null.
            if (begin.HasValue && end2.HasValue && begin.Value != DateTime.MinValue && end2.Value != DateTime.MinValue)
            {
                if (begin > end2)
                {
                    throw new ArgumentException("The start date must be before the end date.");
                }

                dr["DATE_BEGIN"] = begin;
                dr["DATE_END"] = end2;
            }
            else if ((begin.HasValue || end2.HasValue) && (begin != DateTime.MinValue || end2 != DateTime.MinValue))
            {
                throw new ArgumentException("The start and end dates must either both be null or both contain valid DateTime values.");
            }
            else
            {
                dr["DATE_BEGIN"] = DBNull.Value;
                dr["DATE_END"] = DBNull.Value;
            }

            // Either both the process and participant identifiers are set or they are both null.
            if (process > -1 && participant > -1)
            {
                dr["ID_PROCESS"] = process;
                dr["ID_PARTICIPANT"] = participant;
            }
            else if ((process.HasValue || participant.HasValue) && (process != -1 || participant != -1))
            {
                throw new ArgumentException("The process and the participant must either both be null or both contain valid identifiers.");
            }
            else
            {
                dr["ID_PROCESS"] = DBNull.Value;
                dr["ID_PARTICIPANT"] = DBNull.Value;
            }

            // Update the delegator if needed.
            if (delegator > -1)
            {
                // Writes the id of the resolved identity, not the raw number from the input.
                dr["ID_USER"] = user.UserId;
            }

            // Update the delegatee if needed.
            if (delegatee > -1)
            {
                dr["ID_USER_DELEGATE"] = delegatee;
            }

            // Check that a delegation already exists for this code, process, participant, delegator and delegatee.
            if (delegationsManager.IsDelegationExists(
                objectId, 
                DataAccess.GetNullableInt32FieldValue(dr, "ID_PROCESS"),
                DataAccess.GetNullableInt32FieldValue(dr, "ID_PARTICIPANT"),
                DataAccess.GetInt32FieldValue(dr, "ID_USER"),
                DataAccess.GetInt32FieldValue(dr, "ID_USER_DELEGATE"),
                DataAccess.GetNullableDateTimeFieldValue(dr, "DATE_BEGIN"),
                DataAccess.GetNullableDateTimeFieldValue(dr, "DATE_END")))
            {
                throw new InvalidOperationException("The delegation already exists.");
            }

            #endregion //Check existing delegation data

            // Update the data.
            delegationsManager.CreateOrUpdateDelegation(ds);
            // Sent only after the save, so the notice reflects the stored record.
            if (notifyDelegatee)
            {
                // Create the notification mechanism and send the notification.
                NotificationsManager notificationsManager = new NotificationsManager(settings, viewer, null);
                notificationsManager.SendDelegationNotification(objectId);
            }

            // The client mutation id is echoed back unchanged, or null when it was not sent.
            return new
            {
                clientMutationId = clientMutationId,
                delegation = ToGlobalId(WorkflowSchemaTypes.Delegation, objectId)
            };
        }
    }
}
