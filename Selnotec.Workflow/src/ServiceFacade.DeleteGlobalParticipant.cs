/*
 * Handles a delete-global-participant mutation by converting the payload's global ID to a numeric
 * ID, deleting it through the main database for the viewer, and echoing the optional
 * clientMutationId.
 */
namespace Selnotec.Workflow
{
    using Selnotec.Workflow.Processes.Design;
    using Selnotec.Workflow.Security;
    using System;

    public partial class ServiceFacade
    {
        private object DeleteGlobalParticipant(WorkflowUserIdentity viewer, dynamic payload)
        {
            int intId;
            // A missing input.id throws before any database work is done.
            if (HasProperty(payload.args, "input.id"))
                intId = FromGlobalIdToNumericId(WorkflowSchemaTypes.GlobalParticipant, (string)payload.args.input.id);
            else
                throw new System.ArgumentException("A global participant ID is required.");

            // Null when absent; it is returned unchanged.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ?
                (string)payload.args.input.clientMutationId :
                null;

            var manager = new ParticipantsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            manager.DeleteGlobalParticipant(intId, viewer);

            return new { clientMutationId };
        }
    }
}
