/*
 * Gates reads of a participant's user, coordinator, group and directory associations behind the
 * viewer's access rights, and returns null when access is denied. Local variants take
 * args.participantId from the dynamic payload, convert that global id to a numeric id of the
 * local-process-participant schema type, and check access for that one participant. Global
 * variants check a single viewer-wide right with no id. When access is granted, each gate passes
 * the unchanged viewer and payload to a shared GetParticipant…Associations method, so local and
 * global requests use the same lookup and differ only in their check.
 */
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Delegates to the three-argument overload and passes false as its last argument.
        /// </summary>
        private object GetProcessParticipants(WorkflowUserIdentity viewer, dynamic payload)
        {
	        return GetProcessParticipants(viewer, payload, false);
        }

        private object GetLocalProcessParticipantUserAssociations(WorkflowUserIdentity viewer, dynamic payload)
        {
	        // Casting participantId to string lets this call bind at compile time instead of being
	        // dispatched dynamically; the coordinator, group and directory variants below repeat
	        // the same check.
	        if (viewer.HasLocalProcessParticipantAssociationsAccess(FromGlobalIdToNumericId(WorkflowSchemaTypes.LocalProcessParticipant, (string)payload.args.participantId)))
            {
                return this.GetParticipantUserAssociations(viewer, payload);
            }
            else
            {
                // A denied request returns null rather than throwing, so the caller gets null in
                // place of the association list.
                return null;
            }
        }

		private object GetLocalProcessParticipantCoordinatorAssociations(WorkflowUserIdentity viewer, dynamic payload)
		{
			if (viewer.HasLocalProcessParticipantAssociationsAccess(FromGlobalIdToNumericId(WorkflowSchemaTypes.LocalProcessParticipant, (string)payload.args.participantId)))
			{
				return this.GetParticipantCoordinatorAssociations(viewer, payload);
			}
			else
			{
				return null;
			}
		}

	    private object GetLocalProcessParticipantGroupAssociations(WorkflowUserIdentity viewer, dynamic payload)
	    {
		    if (viewer.HasLocalProcessParticipantAssociationsAccess(FromGlobalIdToNumericId(WorkflowSchemaTypes.LocalProcessParticipant, (string)payload.args.participantId)))
		    {
			    return this.GetParticipantGroupAssociations(viewer, payload);
		    }
		    else
		    {
			    return null;
		    }
		}

	    private object GetLocalProcessParticipantDirectoryAssociations(WorkflowUserIdentity viewer, dynamic payload)
	    {
		    if (viewer.HasLocalProcessParticipantAssociationsAccess(FromGlobalIdToNumericId(WorkflowSchemaTypes.LocalProcessParticipant, (string)payload.args.participantId)))
		    {
			    return this.GetParticipantDirectoryAssociations(viewer, payload);
		    }
		    else
		    {
			    return null;
		    }
		}

	    /// <summary>
	    /// The global check takes no participant id, so participantId plays no part in this access
	    /// decision, though the payload still goes through unchanged.
	    /// </summary>
	    private object GetGlobalParticipantUserAssociations(WorkflowUserIdentity viewer, dynamic payload)
        {
            if (viewer.HasGlobalParticipantAssociationsAccess())
            {
                return this.GetParticipantUserAssociations(viewer, payload);
            }
            else
            {
                return null;
            }
        }

		private object GetGlobalParticipantCoordinatorAssociations(WorkflowUserIdentity viewer, dynamic payload)
		{
			if (viewer.HasGlobalParticipantAssociationsAccess())
			{
				return this.GetParticipantCoordinatorAssociations(viewer, payload);
			}
			else
			{
				return null;
			}
		}

	    private object GetGlobalParticipantGroupAssociations(WorkflowUserIdentity viewer, dynamic payload)
	    {
		    if (viewer.HasGlobalParticipantAssociationsAccess())
		    {
			    return this.GetParticipantGroupAssociations(viewer, payload);
		    }
		    else
		    {
			    return null;
		    }
	    }

	    private object GetGlobalParticipantDirectoryAssociations(WorkflowUserIdentity viewer, dynamic payload)
	    {
		    if (viewer.HasGlobalParticipantAssociationsAccess())
		    {
			    return this.GetParticipantDirectoryAssociations(viewer, payload);
		    }
		    else
		    {
			    return null;
		    }
	    }

		/// <summary>
		/// Like the process overload above, this fixes the third argument to false for callers that
		/// pass only the viewer and the payload.
		/// </summary>
		private object GetParticipantUserAssociations(WorkflowUserIdentity viewer, dynamic payload)
        {
            return this.GetParticipantUserAssociations(viewer, payload, false);
        }
    }
}
