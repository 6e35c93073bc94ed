/*
 * Removes a participant's profile from a process: the required input ID is decoded into a process
 * number and participant number, the removal goes to a participants manager built from the main
 * database settings, and the optional client mutation ID is echoed back.
 */
#region Using Directives
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

using System;
using System.Data.Common;
using System.Globalization;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;

using PD = Selnotec.Workflow.Processes.Design;
#endregion

#pragma warning disable 1591

namespace Selnotec.Workflow {
  public partial class ServiceFacade {
    private object RemoveProcessParticipantProfile(WorkflowUserIdentity viewer, dynamic payload) {
      int processId;
      int participantId;

      if (HasProperty(payload.args, "input.id")) {
        // The global ID is split into relative parts; index 0 is the process number and index 1
        // the participant number, so both must be present.
        string[] relativeIDs = FromGlobalIdToRelativeId(WorkflowSchemaTypes.ProcessParticipantProfile, (string)payload.args.input.id);
        // The invariant culture keeps parsing independent of server locale; a non-numeric part
        // throws FormatException.
        processId = int.Parse(relativeIDs[0], CultureInfo.InvariantCulture);
        participantId = int.Parse(relativeIDs[1], CultureInfo.InvariantCulture);
      }
      else {
        // Without an input ID nothing is removed.
        throw new ArgumentException("A process participant profile ID is required.");
      }

      // When absent, the result carries null.
      string clientMutationId = (HasProperty(payload.args, "input.clientMutationId")) ? (string)payload.args.input.clientMutationId : null;

      ProcessParticipantsManager manager = new ProcessParticipantsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
      manager.RemoveProcessParticipantProfile(viewer, processId, participantId, settings);

      // Success is signalled only by returning without an exception.
      return new {
        clientMutationId = clientMutationId,
      };
    }
  }
}
