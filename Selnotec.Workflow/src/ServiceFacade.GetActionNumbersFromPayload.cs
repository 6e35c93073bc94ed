/*
 * Reads request and action numbers from a dynamic payload's args, preferring a global action id
 * split into relative parts, then explicit requestNumber and number fields, and throwing when
 * neither is present.
 */
using System;
using System.Globalization;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private static void GetActionNumbersFromPayload(dynamic payload, out int requestNumber, out int actionNumber)
        {
            if (HasProperty(payload.args, "id"))
            {
                string[] array = FromGlobalIdToRelativeId(WorkflowSchemaTypes.Action, (string)payload.args.id);
                // Index 0 is read as the request number and index 1 as the action number;
                // int.Parse throws on non-numeric parts.
                requestNumber = int.Parse(array[0], CultureInfo.InvariantCulture);
                actionNumber = int.Parse(array[1], CultureInfo.InvariantCulture);
                return;
            }
            // Both fields must be present; either one alone falls through to the exception.
            if (HasProperty(payload.args, "requestNumber") && HasProperty(payload.args, "number"))
            {
                requestNumber = (int)payload.args.requestNumber;
                actionNumber = (int)payload.args.number;
                return;
            }
            throw new ArgumentException("An action ID or request/action number is required.");
        }
    }
}
