/*
 * Answers a paged participant-list request for a viewer. It reads flags and client participant IDs
 * from the dynamic payload and resolves the operating user. It narrows those IDs to the ones that
 * user is authorized for, then turns them and an optional global-scope flag into filter criteria.
 * It counts matches on the read-only database, rejects oversized batches, fetches one sorted page
 * and wraps the rows in a list-page response. Non-administrators get null when acting for another
 * user or when no authorized IDs remain.
 */
namespace Selnotec.Workflow
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;

  using Selnotec.My.Collections;
  using Selnotec.My.Data;
  using Selnotec.Security;
  using Selnotec.Workflow.Processes.Design;
  using Selnotec.Workflow.Processes.Runtime;
  using Selnotec.Workflow.Security;

  public partial class ServiceFacade
  {
    private object GetParticipants(WorkflowUserIdentity viewer, dynamic payload)
    {
      bool isBatch = HasProperty(payload.args, "isBatch") && (bool)payload.args.isBatch;

      bool isSameAsViewer;

      bool userAsMember = HasProperty(payload.args, "userAsMember") && (bool)payload.args.userAsMember;

      // map the list of Ids (provided by the client)
      // to the list of numeric IDs which reference the target records in the db
      int[] ids = (HasProperty(payload.args, "ids") ? ((object[])payload.args.ids).Select(p => FromParticipantGlobalIdToNumericId((p ?? string.Empty).ToString())).ToArray() : null);

      WorkflowUserIdentity operationUser = this.GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

      // retrieve the filter data and create the filter criteria objects
      int start, limit, startIndex;
      this.GetPageInfo(payload, out start, out limit, out startIndex, isBatch);

      // Client sort keys map to table columns; with no sort given, the list is ordered by NAME
      // ascending.
      Hashtable sortMapping = new Hashtable { 
          { "NAME", "NAME" }, 
          { "TYPE", "ID_PARTICIPANT_TYPE" }
        };

      KeyedList sortColumns = GetSortColumns(payload, "NAME", "ASC", sortMapping);

      DataAccess dataAccess = new DataAccess(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);

      // Non-administrators get a result only when the operation runs as the viewer;
      // administrators always pass this check.
      if (isSameAsViewer == false && viewer.IsAdministrator == false)
        return null;

      // step 1: check if the user has the right to assign tasks to participants
      ids = operationUser.GetAuthorizedParticipants(ids, userAsMember);
      // An administrator with no authorized IDs continues with no ID filter, so the query spans
      // all participants except for any scope filter.
      if (
        (ids == null || ids.Length == 0) &&
        viewer.IsAdministrator == false)
        return null;

      FilterCriteriaCollection filters = new FilterCriteriaCollection();
      if (ids != null && ids.Length != 0)
      {
        // One ID uses equality; several are joined for an IN test, so {3, 7} becomes "3,7".
        if (ids.Length == 1)
          filters.Add(new FilterCriteria("ID_PARTICIPANT", ids[0]));
        else if (ids.Length > 1)
          filters.Add(new FilterCriteria("ID_PARTICIPANT", string.Join(",", ids), ComparisonOperators.IN));
      }

      bool hasGlobalFilter = HasProperty(payload.args, "filter.isGlobal");
      bool isGlobal = hasGlobalFilter && (bool)payload.args.filter.isGlobal;

      // The scope filter is added only when the payload carries filter.isGlobal; without it, both
      // Y and N rows match.
      if (hasGlobalFilter)
        filters.Add(new FilterCriteria("GLOBAL_SCOPE", isGlobal ? "Y" : "N"));

      ParticipantsManager participantsManager = new ParticipantsManager(dataAccess);
      int total = participantsManager.CountParticipants(filters);

      // In batch mode every match must fit in one page, so a total of 120 with a limit of 100
      // throws.
      if (isBatch && total > limit)
      {
        throw new InvalidOperationException("The maximum batch size limit has been exceeded.");
      }

      List<dynamic> data = new List<dynamic>();
      int count = 0;

      // When start or limit is zero or below, no rows are fetched but the total is still reported.
      if (total > 0 && limit > 0 && start > 0)
      {

        foreach (DataRowView item in participantsManager.GetParticipants(start, limit, GetParticipantTableColumns(), sortColumns, filters).Tables[0].DefaultView)
        {
          data.Add(GetParticipantResponse(item, viewer));

          count++;
        }

      }

      // count is the number of rows actually returned, which can be below limit on the last page.
      return GetListPage(total, count, startIndex, data);
    }
  }
}
