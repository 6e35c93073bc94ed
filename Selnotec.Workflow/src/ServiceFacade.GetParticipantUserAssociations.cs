/*
 * Returns one page of the users tied to a participant, either coordinators or role users, chosen
 * by isCoordinator. GetParticipantCoordinatorAssociations is the coordinator entry point and
 * passes true. Sorting can use USERNAME or LASTNAME, with USERNAME ascending as the default. The
 * COORDINATOR filter and the count method both follow isCoordinator, so the fetched rows and the
 * reported total describe the same kind of user.
 */
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System.Collections.Generic;
using System.Collections;
using System.Data;

namespace Selnotec.Workflow 
{
    partial class ServiceFacade
	{
        private object GetParticipantUserAssociations(WorkflowUserIdentity viewer, dynamic payload, bool isCoordinator)
        {
            int pageNumber;
            int pageSize;
            int startIndex;

            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);
            // Each pair links a sort key to a column; only these two are offered to
            // GetSortColumns.
            Hashtable columns = new Hashtable() { { "USERNAME", "USERNAME" }, { "LASTNAME", "LASTNAME" } };
            KeyedList sortColumns = GetSortColumns(payload, "USERNAME", "ASC", columns);

            string participantID = (string)payload.args.participantId;
            int id = FromParticipantGlobalIdToNumericId(participantID);

            FilterCriteriaCollection filters = new FilterCriteriaCollection();
            filters.Add(new FilterCriteria("ID_PARTICIPANT", id));
            // For example, isCoordinator false adds COORDINATOR = "N", which keeps coordinators
            // out of the role-user page.
            filters.Add(new FilterCriteria("COORDINATOR", (isCoordinator ? "Y" : "N")));

            ParticipantsManager manager = new ParticipantsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            // The total comes from one of two count methods that receive only the numeric id, not
            // the filters.
            int numberOfRecords = isCoordinator ? manager.CountCoordinatorsFromParticipant(id) : manager.CountUsersRoleFromParticipant(id);

            List<object> list = new List<object>();

            int count = 0;

            // The rows are only fetched when there is something to return and the paging values
            // are usable; a page number of zero or less, or a pageSize of zero or less, gives an
            // empty list but keeps the real total.
            if (numberOfRecords > 0 && pageSize > 0 && pageNumber > 0)
            {
                foreach (DataRowView row in manager.GetUsers(GetUserParticipantTableColumns(), sortColumns, filters, pageNumber, pageSize).Tables[0].DefaultView)
                {
                    list.Add(GetUserResponse(row, viewer));

                    // count is the number of rows on this page, kept apart from the total.
                    count += 1;
                }
            }

            return GetListPage(numberOfRecords, count, startIndex, list);
        }

        /// <summary>
        /// Reuses the shared user query with isCoordinator set to true.
        /// </summary>
        private object GetParticipantCoordinatorAssociations(WorkflowUserIdentity viewer, dynamic payload)
        {
            return GetParticipantUserAssociations(viewer, payload, true);
        }
    }
}
