/*
 * Updates a process participant profile from a mutation payload. It splits the input's global ID
 * into process and participant numbers and hands the listed input fields to
 * ProcessParticipantsManager. It returns the client mutation ID along with the profile's global
 * ID, rebuilt from the same two numbers.
 */
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
		private object UpdateProcessParticipantProfile(WorkflowUserIdentity viewer, dynamic payload)
		{
			int processId;
			int participantId;
			if (HasProperty(payload.args, "input.id"))
			{
				// The global ID must decode to at least two parts, process first and participant
				// second; int.Parse throws if either part is not an integer.
				string[] relativeIds = FromGlobalIdToRelativeId(WorkflowSchemaTypes.ProcessParticipantProfile, (string)payload.args.input.id);
				processId = int.Parse(relativeIds[0], CultureInfo.InvariantCulture);
				participantId = int.Parse(relativeIds[1], CultureInfo.InvariantCulture);
			}
			else
			{
				throw new ArgumentException("A process participant profile ID is required.");
			}
			List<string> fields = new List<string>
			{
				"role",
				"canViewGraphicalFollowUp",
				"canAccessAllRequests",
				"canReassignActions",
				"canCancelRequests",
				"canViewStatistics",
				"canReadComments",
				"canWriteComments",
				"query"
			};
			// The client mutation ID is optional and is echoed back as null when the input lacks
			// it.
			string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? ((string)payload.args.input.clientMutationId) : null;
			ProcessParticipantsManager processParticipantsManager = new ProcessParticipantsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
			processParticipantsManager.AddOrUpdateProcessParticipantProfile(GetFieldsFromInput(fields, payload.args.input), viewer, processId, participantId, settings, true);
			return new { clientMutationId = clientMutationId, participantProfile = RelativeIdToGlobalId(WorkflowSchemaTypes.ProcessParticipantProfile, processId, participantId) };
		}
	}
}
