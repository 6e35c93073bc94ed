/*
 * Handles the GraphQL mutation that creates a workflow request. The input is checked first: it
 * must name a process either by global ID or by name, with an optional version and test flag. The
 * acting user is then resolved and the optional parameters are turned into a DataSet before
 * WorkflowsManager creates the request. The returned object gives back the request's global ID and
 * number, and echoes the client mutation ID.
 */
#define TRACE
using System;
using System.Data;
using System.Diagnostics;
using System.Timers;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using DalviVio.My;
namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
        #region Request management methods

        /// <summary>
        /// Creation d'un request
        /// </summary>
        /// <param name="viewer">Session utilisateur</param>
        /// <param name="payload">mutations GraphQL passées en paramètre</param>
        private object CreateRequest(WorkflowUserIdentity viewer, dynamic payload)
        {
            dynamic input = payload.args.input;
            // -1 means no ID was given; any value of 0 or more counts as an ID and later selects
            // the ID-based creation path.
            int processId = HasProperty(input, "processId") ? (int)FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, input.processId) : -1;

            string processName = HasProperty(input, "processName") ? (string)input.processName : null;
            if (processId < 0 && string.IsNullOrEmpty(processName))
                throw new ArgumentException("A process ID or name is required.");
            int processVersion = HasProperty(input, "processVersion") ? (int)input.processVersion : -1;
            string clientMutationId = HasProperty(input, "clientMutationId") ? (string)input.clientMutationId : null;
            bool hasIsTest = HasProperty(input, "isTest");
            bool isTest = hasIsTest && (bool)input.isTest;
            bool hasProcessId = processId > -1;
            bool hasNameAndVersion = !string.IsNullOrEmpty(processName) && processVersion > -1;
            // isTest is accepted only for a name given without a version, for example processName
            // "X" with isTest true; adding processVersion 2 makes the call throw.
            if (hasIsTest && (hasProcessId || hasNameAndVersion))
                throw new ArgumentException("The 'isTest' argument cannot be specified when referring to a process by ID, or name and version.");

            WorkflowUserIdentity currentUser = GetCurrentOperationUserIdentity(viewer, payload, out bool isSameAsViewer);

            WorkflowsManager wfsManager = new WorkflowsManager(this.settings);
            DataSet parameters = CreateContextFromParameters(HasProperty(input, "parameters") ? input.parameters : null);
            // The name overload receives -1 as processVersion when no version was supplied.
            int requestNumber = (processId != -1) ? wfsManager.CreateRequest(processId, currentUser, viewer, parameters) : wfsManager.CreateRequest(processName, processVersion, isTest, currentUser, viewer, parameters);
            // Isswitching carries the acting username only in delegation mode and is null
            // otherwise.
            return new
            {
                clientMutationId = clientMutationId,
                id = ToGlobalId(WorkflowSchemaTypes.Request, requestNumber),
                number = requestNumber,
                onBehalfOf = HasProperty(input, "onBehalfOf") ? (string)input.onBehalfOf : null,
                Isswitching = currentUser.IsDelegationMode ? currentUser.Username : null
            };
        }
        #endregion
	}
}
