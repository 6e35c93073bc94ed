using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Globalization;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Provides a public access point for external applications that need to invoke business logic within the workflow engine.
    /// </summary>
    public partial class ServiceFacade
    {
        /// <summary>
        /// Parses the input data and returns the request number and action number it contains, taken either from the action ID
        /// or from the action number and request number.
        /// </summary>
        /// <param name="payload">The invocation payload containing the action ID, or the action number and request number.</param>
        /// <param name="requestNumber">Outputs the request number.</param>
        /// <param name="actionNumber">Outputs the action number.</param>
        private static void GetActionNumbersFromInput(dynamic payload, out int requestNumber, out int actionNumber)
        {
            // -1 marks "not found"; the final check relies on it, since any parsed value of zero
            // or more counts as supplied.
            requestNumber = -1;
            actionNumber = -1;

            if (HasProperty(payload.args, "input.id"))
            {
                try
                {
                    var result = FromGlobalIdToRelativeId(WorkflowSchemaTypes.Action, (string)payload.args.input.id);
                    requestNumber = int.Parse(result[0], CultureInfo.InvariantCulture);
                    actionNumber = int.Parse(result[1], CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Any failure converting or parsing the global ID is reported as one
                    // invalid-ID error, so a malformed ID never falls through to the number
                    // fallback.
                    throw new ArgumentException("The action ID is invalid.");
                }
            }

            // The global ID wins when it yields a valid action number; the separate numbers are
            // read only as a fallback.
            if (actionNumber < 0 && HasProperty(payload.args, "input.number") && HasProperty(payload.args, "input.requestNumber"))
            {
                // Both values are converted to int through the dynamic binder at run time.
                requestNumber = payload.args.input.requestNumber;
                actionNumber = payload.args.input.number;
            }

            // Rejects input that supplies neither form, and negative numbers given explicitly.
            if (actionNumber < 0 || requestNumber < 0)
            {
                throw new ArgumentException("An action ID or an action number, and a request number are required.");
            }
        }
    }
}
