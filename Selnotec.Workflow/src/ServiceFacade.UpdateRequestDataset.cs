/*
 * Updates a request's dataset from a mutation payload. It reads the request number and an optional
 * client mutation id, requires a parameters array, and hands the parameters, converted to a
 * context, to a workflows manager. It returns the request's global id and the same parameters.
 */
using System;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object UpdateRequestDataset(WorkflowUserIdentity viewer, dynamic payload)
        {
            int requestNumber = GetRequestNumberFromField(payload.args.input);
            bool hasMutation = HasProperty(payload.args, "input.clientMutationId");
            // The value stays null when input.clientMutationId is absent, and the result carries
            // it back either way.
            string clientMutationId = !hasMutation ? null : (string)payload.args.input.clientMutationId;
            // This check runs before the manager is built, so a payload without parameters throws
            // and updates nothing.
            if (!HasProperty(payload.args, "input.parameters"))
            {
                throw new System.ArgumentException("The parameters array is required.");
            }

            WorkflowsManager manager = new WorkflowsManager(this.settings, (DataAccess)null);
            manager.UpdateRequestDataset(requestNumber, CreateContextFromParameters(payload.args.input.parameters), viewer);
            return new { clientMutationId, request = ToGlobalId(WorkflowSchemaTypes.Request, requestNumber), parameters = payload.args.input.parameters };
        }
    }
}
