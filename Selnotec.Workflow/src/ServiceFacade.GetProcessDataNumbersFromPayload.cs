/*
 * Reads args.id from a dynamic payload, converts it to relative id parts for ProcessData, and
 * parses the first two parts as the process number and relative data number; it throws
 * ArgumentException when args has no id.
 */
using System;
using System.Globalization;
using Selnotec.Workflow;
using Selnotec.Workflow.Directories;
using Selnotec.My;

namespace Selnotec.Workflow
{
  public partial class ServiceFacade
  {        
    private static void GetProcessDataNumbersFromPayload(
        dynamic payload,
        out Int32 processNumber,
        out Int32 relDataNumber)
    {
      processNumber = -1;
      relDataNumber = -1;

      if (HasProperty(payload.args, "id"))
      {
        string[] lParts = FromGlobalIdToRelativeId(WorkflowSchemaTypes.ProcessData, (string)payload.args.id);

        // Invariant culture keeps the parse the same on every machine locale; a non-numeric part
        // makes Int32.Parse throw.
        processNumber = Int32.Parse(lParts[0],
            CultureInfo.InvariantCulture);
        relDataNumber = Int32.Parse(lParts[1],
            CultureInfo.InvariantCulture);
      }
      else
        throw new ArgumentException("A processData ID is required.");
    }
  }
}
