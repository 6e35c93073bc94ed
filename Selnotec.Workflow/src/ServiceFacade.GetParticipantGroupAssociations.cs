/*
 * Returns one page of the groups a participant belongs to, read through the read-only database
 * connection. Paging and sort choices come from the payload, with NAME paired to GROUPNAME for
 * sorting and NAME ascending as the default. The participant's global id is converted to the
 * numeric id that both the group count and the ID_PARTICIPANT filter use. The total is counted
 * separately from the fetched rows, so the page always reports the full total.
 */
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System.Collections.Generic;
using System.Data;
using System.Collections;

namespace Selnotec.Workflow
{
    partial class ServiceFacade
	{
        private object GetParticipantGroupAssociations(WorkflowUserIdentity viewer, dynamic payload)
        {
            int pageNumber;
            int pageSize;
            int startIndex;

            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);

            Hashtable columns = new Hashtable() { { "NAME", "GROUPNAME" } };

            KeyedList sortColumns = GetSortColumns(payload, "NAME", "ASC", columns);

            string participantID = (string)payload.args.participantId;
            int id = FromParticipantGlobalIdToNumericId(participantID);

            FilterCriteriaCollection filters = new FilterCriteriaCollection();

            filters.Add(new FilterCriteria("ID_PARTICIPANT", id));

            ParticipantsManager manager = new ParticipantsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            // The total depends only on the numeric id, not on the filter collection or paging.
            int numberOfRecords = manager.CountGroupsFromParticipant(id);

            List<object> list = new List<object>();

            int count = 0;

            // With no groups, or with a page number or page size below one, no rows are read and
            // the list goes out empty.
            if (numberOfRecords > 0 && pageSize > 0 && pageNumber > 0)
            {
                foreach (DataRowView row in manager.GetGroups(GetGroupParticipantTableColumns(), sortColumns, filters, pageNumber, pageSize).Tables[0].DefaultView)
                {
                    list.Add(GetGroupResponse(row, viewer));

                    // count is the number of rows on this page, while numberOfRecords is the total
                    // for the participant.
                    count += 1;
                }
            }

            return GetListPage(numberOfRecords, count, startIndex, list);
        }
    }
}
