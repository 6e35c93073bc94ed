using Selnotec.Workflow.Security;
using Selnotec.Workflow.Engine;
using System.Data.SqlClient;
using Selnotec.Workflow.Processes.Design;
using System.Diagnostics.CodeAnalysis;
using Selnotec.Security;
using Selnotec.Workflow.Processes;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Functionality related to retrieving JSON request data and
    /// calling the appropriate runtime services.
    /// </summary>
    public partial class ServiceFacade
    {
        #region Private Methods

        // Validation Services
        // --------------------

        private object CanCancelActionAssignment( WorkflowUserIdentity viewer, dynamic payload )
        {
            // Validate basic args
            int processSerialNumber, actionSerialNumber;
            // Fills both serial numbers from the payload before anything else, so the identity
            // lookup and the engine call below only run once the action has been located in the
            // request.
            GetActionNumbersFromPayload( payload, out processSerialNumber, out actionSerialNumber );

            // Determine whether we should check for current assignment to the viewer:
            // always, unless the args carry an isSuperUserMode flag that is false.
            bool checkForAssignment =
                !HasProperty( payload.args, "input.isSuperUserMode" ) ||
                (bool)payload.args.input.isSuperUserMode;

            // Establish viewer context
            WorkflowUserIdentity operationUser = GetCurrentOperationUserIdentity( viewer, payload, out bool isSameAsViewer );

            // Call service and return
            return operationUser.CanCancelActionAssignment( processSerialNumber, actionSerialNumber, checkForAssignment );
        }

        /// <summary>
        /// Unlike CanCancelActionAssignment, this check reads no super-user flag from the args; any
        /// payload is handled the same way.
        /// </summary>
        private object CanCompleteAction( WorkflowUserIdentity viewer, dynamic payload )
        {
            // Validate basic args
            int processSerialNumber, actionSerialNumber;
            // Uses the same payload parsing as the cancel check, so both checks read the process
            // and action numbers from the same place in the request.
            GetActionNumbersFromPayload( payload, out processSerialNumber, out actionSerialNumber );

            // Establish viewer context
            WorkflowUserIdentity operationUser = GetCurrentOperationUserIdentity( viewer, payload, out bool isSameAsViewer );

            // Call service and return
            return operationUser.CanCompleteAction( processSerialNumber, actionSerialNumber, settings.EngineDataProtectionLockTimeout );
        }
        #endregion
    }
}
