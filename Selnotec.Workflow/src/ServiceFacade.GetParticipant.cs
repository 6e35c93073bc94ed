/*
 * Looks up one participant for a viewer, either by participant global ID or, for globally scoped
 * participants, by ID or name, and returns what GetParticipantResponse builds from the first
 * matching row. Both lookups read through a ParticipantsManager bound to the read-only database.
 * Both throw InvalidOperationException when no row matches. Privileged operation users are let
 * through directly, and anyone else needs the participant's numeric ID among their authorized
 * participants. The operation user comes from GetCurrentOperationUserIdentity and may differ from
 * the viewer.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        #region methods.get

        private object GetParticipant(WorkflowUserIdentity viewer, dynamic payload)
        {
            if (!HasProperty(payload.args, "id"))
                throw new ArgumentException("A participant ID is required.");

            int pid = FromParticipantGlobalIdToNumericId((string)payload.args.id);
            WorkflowUserIdentity operationUser = this.GetCurrentOperationUserIdentity(viewer, payload, out bool isSameAsViewer);
            ParticipantsManager mgr = new ParticipantsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);

            DataSet participantData;
            int[] authorizedParticipants;

            // non global scope so we just need to make that the user has permissions to access this participant and the participant exists
            participantData = mgr.GetParticipant(pid);
            // Existence is checked before authorization, so an unknown ID raises
            // InvalidOperationException even for a caller without access.
            if (participantData.Tables[0].Rows.Count <= 0)
                throw new InvalidOperationException("The participant does not exist.");

            // Only administrators skip the check here, while GetGlobalParticipant also lets
            // process folder managers through.
            if (operationUser.IsAdministrator)
                return GetParticipantResponse(participantData.Tables[0].DefaultView[0], operationUser);

            // Authorization is asked about this single ID, and a null or empty result counts as
            // denied.
            authorizedParticipants = operationUser.GetAuthorizedParticipants(new int[] { pid }, false);
            if (authorizedParticipants == null || authorizedParticipants.Length == 0)
                throw new UnauthorizedAccessException("Unauthorized access to the participant.");

            return GetParticipantResponse(participantData.Tables[0].DefaultView[0], operationUser);
        }

        private object GetGlobalParticipant(WorkflowUserIdentity viewer, dynamic payload)
        {
            bool idProvided = HasProperty(payload.args, "id");
            bool nameProvided = HasProperty(payload.args, "name");
            int pid = -1;
            string name = null;
            
            // When both id and name are supplied, the id wins and the name is ignored.
            if (idProvided)
            {
                pid = FromGlobalIdToNumericId(WorkflowSchemaTypes.GlobalParticipant, (string)payload.args.id);
            }
            else if (nameProvided)
            {
                name = (string)payload.args.name;
            }

            else
                throw new ArgumentException("A participant ID or name is required.");

            FilterCriteriaCollection criteria = new FilterCriteriaCollection();
            criteria.Add(new FilterCriteria("GLOBAL_SCOPE", "Y", ComparisonOperators.Equal));
            // The GLOBAL_SCOPE filter is always added, plus either the name filter or the ID
            // filter, never both.
            criteria.Add(!idProvided ? new FilterCriteria("NAME", name, ComparisonOperators.Equal) : new FilterCriteria("ID_PARTICIPANT", pid, ComparisonOperators.Equal));

            WorkflowUserIdentity operationUser = this.GetCurrentOperationUserIdentity(viewer, payload, out bool isSameAsViewer);
            ParticipantsManager mgr = new ParticipantsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);
            DataSet participantData = mgr.GetParticipants(0, 0, GetParticipantTableColumns(), (KeyedList)null, criteria);
            if (participantData.Tables[0].Rows.Count <= 0)
                throw new InvalidOperationException("The global participant does not exist.");

            if (operationUser.IsAdministrator || operationUser.IsProcessFolderManager)
                return GetParticipantResponse(participantData.Tables[0].DefaultView[0], operationUser);

            // After a lookup by name, pid is still -1 at this point, so the real ID is read from
            // the row, falling back to -1.
            pid = participantData.Tables[0].DefaultView[0].GetInt32FieldValue("ID_PARTICIPANT", -1);
            int[] authorizedParticipants = operationUser.GetAuthorizedParticipants(new int[] { pid }, false);
            if (authorizedParticipants == null || authorizedParticipants.Length == 0)
                throw new UnauthorizedAccessException("Unauthorized access to the global participant.");

            // If several rows match, only the first row of the default view is returned.
            return GetParticipantResponse(participantData.Tables[0].DefaultView[0], operationUser);
        }

        #endregion
    }
}
