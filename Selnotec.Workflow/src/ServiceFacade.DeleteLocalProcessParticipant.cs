/*
 * Deletes a local process participant from a dynamic mutation payload, converting its global ID to
 * a numeric one and echoing back the caller's client mutation ID.
 */
using System;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
        // Mutation for DeleteLocalProcessParticipant
        private object DeleteLocalProcessParticipant(WorkflowUserIdentity viewer, object payload)
        {
            // A missing input.id throws before any database work is done.
            int id = HasProperty(((dynamic)payload).args, "input.id") ? FromGlobalIdToNumericId(WorkflowSchemaTypes.LocalProcessParticipant, (string)((dynamic)payload).args.input.id) : throw new ArgumentException("A local process participant ID is required.");

            // Optional; stays null when the payload omits it.
            string clientMutationId = HasProperty(((dynamic)payload).args, "input.clientMutationId") ? (string)((dynamic)payload).args.input.clientMutationId : null;
                
            new ProcessParticipantsManager(mainDataBaseProviderName, mainDataBaseConnectionString).DeleteLocalProcessParticipant(id, viewer, settings);
                
            // The result carries only the echoed client mutation ID, with no deleted data.
            return new { clientMutationId = clientMutationId };
        }
	}
}
