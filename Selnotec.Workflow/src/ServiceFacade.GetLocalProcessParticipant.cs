/*
 * Looks up one participant of a named process version in the read-only database and returns it as
 * a response object, refusing callers without access. The name, process name and process version
 * come from payload.args. They are matched by equality against the participant and process tables.
 * Authorization is checked against the operation user resolved from the viewer and payload, not
 * the viewer itself. Administrators skip the per-participant authorization check.
 */
using System;
using System.Data;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object GetLocalProcessParticipant(WorkflowUserIdentity viewer, dynamic payload)
        {
            // All three arguments are checked before any is read, so a missing one fails with
            // ArgumentException before any database work.
            if (!HasProperty(payload.args, "name")) throw new ArgumentException("A participant name is required.");

            if (!HasProperty(payload.args, "processName")) throw new ArgumentException("A process name is required.");

            if (!HasProperty(payload.args, "processVersion")) throw new ArgumentException("A process version is required.");
            string participantName = (string)payload.args.name;
            string processName = (string)payload.args.processName;
            int processVersion = (int)payload.args.processVersion;

            FilterCriteriaCollection filter = new FilterCriteriaCollection();
            filter.Add(new FilterCriteria("NAME", participantName, "WFPARTICIPANT.NAME", ComparisonOperators.Equal));
            filter.Add(new FilterCriteria("PROCESS_NAME", processName, "WFPROCESS.NAME", ComparisonOperators.Equal));
            filter.Add(new FilterCriteria("PROCESS_VERSION", processVersion, "WFPROCESS.VERSION", ComparisonOperators.Equal));

            bool isSameAsViewer;
            // The resolved operation user, not the viewer, decides administrator status and
            // authorized participants below.
            WorkflowUserIdentity operationUser = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

            // Get the local process participant
            DataSet processParticipantDataSet = new ProcessParticipantsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString)
                .GetParticipantsFromProcess(0, 0, GetParticipantTableColumns(), (KeyedList)null, filter);

            // When several rows match, only the first row of the default view is used.
            if (processParticipantDataSet.Tables[0].Rows.Count <= 0) throw new InvalidOperationException("The local process participant does not exist.");

            // Return the local process participant information
            if (operationUser.IsAdministrator) return GetParticipantResponse(processParticipantDataSet.Tables[0].DefaultView[0], operationUser);

            // A missing ID field yields -1, which is then passed to the authorization check.
            int idParticipant = DataAccess.GetInt32FieldValue(processParticipantDataSet.Tables[0].DefaultView[0], "ID_PARTICIPANT", -1);
            // Only one ID is asked about, so a null or empty result means that participant is not
            // authorized.
            int[] authorizedParticipants = operationUser.GetAuthorizedParticipants(new int[] { idParticipant }, false);
            if (null == authorizedParticipants || 0 == authorizedParticipants.Length)
                throw new UnauthorizedAccessException("Unauthorized access to the local process participant.");

            return GetParticipantResponse(processParticipantDataSet.Tables[0].DefaultView[0], operationUser);
        }
    }
}
