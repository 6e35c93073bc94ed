/*
 * Extracts the request number and relative data number from the dynamic payload's args.id, and
 * throws ArgumentException when args has no id.
 */
using System;
using System.Globalization;

namespace Selnotec.Workflow
{
  public partial class ServiceFacade
  {
    private static void GetRequestDataNumbersFromPayload(dynamic payload, out int requestNumber, out int relDataNumber)
    {
      requestNumber = -1;
      relDataNumber = -1;
      if (HasProperty(payload.args, "id"))
      {
        string[] numbers = FromGlobalIdToRelativeId(ServiceFacade.WorkflowSchemaTypes.RequestData, (string)payload.args.id);
        // Element 0 of the split ID is the request number and element 1 the relative data number;
        // Parse throws if either text is not an integer.
        requestNumber = Int32.Parse(numbers[0], CultureInfo.InvariantCulture);
        relDataNumber = Int32.Parse(numbers[1], CultureInfo.InvariantCulture);
      }
      else
      {
        throw new System.ArgumentException("A request data ID is required.");
      }
    }
  }
}
