/*
 * Builds a filtered, paged list of workflow requests for the user that a call resolves to. Each
 * filter in `payload.args` is read and checked in turn, and a bad value throws `ArgumentException`
 * before any access check runs. After that, a viewer without access to the user, or a SUPERVISOR
 * request from someone who is not a process supervisor, gets null. Otherwise a `RequestsManager`
 * on the read-only database adjusts the filters, counts the matches and, when paging allows,
 * fetches one sorted page whose rows become responses wrapped by `GetListPage`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Selnotec;
using Selnotec.My.Collections;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Provides a service API for people tasks management.
    /// </summary>
    public partial class ServiceFacade
    {
        private object GetRequests(WorkflowUserIdentity viewer, dynamic payload)
        {
            bool isArgUserSameAsViewer;
            // The out flag records whether the user named in the arguments is the viewer, and it
            // is copied into the filters.
            WorkflowUserIdentity identity = GetCurrentOperationUserIdentity(viewer, payload, out isArgUserSameAsViewer);
            RequestFilters filters = new RequestFilters();
            filters.IsArgUserSameAsViewer = isArgUserSameAsViewer;
            // In delegation mode `UserAsMember` is always true, whatever the payload says.
            filters.UserAsMember = !identity.IsDelegationMode ? (HasProperty(payload.args, "userAsMember") && (bool)payload.args.userAsMember) : true;
            filters.ViewerAsMember = HasProperty(payload.args, "viewerAsMember") && (bool)payload.args.viewerAsMember;
            filters.HasAs = HasProperty(payload.args, "filter.as");
            // `As` stays null when absent, so the REQUESTER and SUPERVISOR comparisons below are
            // simply false.
            filters.As = filters.HasAs ? (string)payload.args.filter.@as : null;
            filters.HasStatus = HasProperty(payload.args, "filter.status");
            // An absent status becomes an empty string, which the `IsNullOrEmpty` test below
            // treats as no status.
            filters.Status = filters.HasStatus ? (string)payload.args.filter.status : string.Empty;
            if (filters.HasStatus && filters.Status != "OPEN" && filters.Status != "CLOSED")
                throw new System.ArgumentException("Invalid status filter value.");
            filters.HasSubStatuses = HasProperty(payload.args, "filter.subStatuses");
            // Null elements become empty strings, which then fail the allowed-value check and
            // throw.
            filters.SubStatuses = filters.HasSubStatuses ? Array.ConvertAll((object[])payload.args.filter.subStatuses, delegate(object p) { return
            (p ?? string.Empty).ToString(); }) : null;
            // A present but empty sub-status array is rejected as well as any unknown value.
            if (filters.HasSubStatuses && (filters.SubStatuses == null || filters.SubStatuses.Length == 0 ||
                !Array.TrueForAll(filters.SubStatuses, delegate(string p) {
                    return p == "NOT_RUNNING_NOT_STARTED" || p == "RUNNING" || p == "COMPLETED" || p == "ABORTED"; })))
                    throw new ArgumentException("Invalid sub-status filter value.");
            if (!string.IsNullOrEmpty(filters.Status) && filters.SubStatuses != null && filters.SubStatuses.Length > 0)
            {
                if (filters.Status.Equals("OPEN"))
                {
                    // Each sub-status is tested as a substring of the literal. Since the values
                    // were already limited to the four names, this acts as an exact match, so OPEN
                    // with ["RUNNING","COMPLETED"] throws.
                    if (filters.SubStatuses.Any("ABORTED".Contains) || filters.SubStatuses.Any("COMPLETED".Contains))
                        throw new ArgumentException("The status:OPEN filter cannot be used together with the subStatuses:[ABORTED or COMPLETED] filter.");
                }
                if (filters.Status.Equals("CLOSED"))
                {
                    // "RUNNING" is matched by both predicates here. Either way, CLOSED with any
                    // running or not-started sub-status throws.
                    if (filters.SubStatuses.Any("RUNNING".Contains) || filters.SubStatuses.Any("NOT_RUNNING_NOT_STARTED".Contains))
                        throw new ArgumentException("The status:CLOSED filter cannot be used together with the subStatuses:[RUNNING or NOT_RUNNING_NOT_STARTED] filter.");
                }
            }
            filters.HasIsTest = HasProperty(payload.args, "filter.isTest");
            filters.IsTest = filters.HasIsTest ? (bool)payload.args.filter.isTest : false;
            filters.HasIsDueDateExceeded = HasProperty(payload.args, "filter.isDueDateExceeded");
            filters.IsDueDateExceeded = filters.HasIsDueDateExceeded ? (bool)payload.args.filter.isDueDateExceeded : false;
            filters.HasProcessName = HasProperty(payload.args, "filter.processName");
            filters.ProcessName = filters.HasProcessName ? (string)payload.args.filter.processName : string.Empty;
            filters.HasProcessVersion = HasProperty(payload.args, "filter.processVersion");
            // -1 marks an absent version and is passed as is to the name and version validation.
            filters.ProcessVersion = filters.HasProcessVersion ? (int)payload.args.filter.processVersion : -1;
            ValidateProcessNameAndVersionFilters(filters.HasProcessName, filters.HasProcessVersion, filters.ProcessName, filters.ProcessVersion);
            filters.HasRequesterId = HasProperty(payload.args, "filter.requesterId");
            // The global ID is turned into a numeric user ID. An absent filter gives -1, while a
            // present one must convert to 1 or more.
            filters.RequesterId = filters.HasRequesterId ? FromGlobalIdToNumericId(WorkflowSchemaTypes.User,
                (string)payload.args.filter.requesterId) : -1;
            if (filters.HasRequesterId && filters.RequesterId < 1)
                throw new System.ArgumentException("A requester ID must be greater or equal to 1.");
            // Filtering by requester makes no sense when the user is asked for as the requester.
            if (filters.HasRequesterId && filters.HasAs && filters.As == "REQUESTER")
                throw new ArgumentException("The requester ID filter cannot be used together with the as:REQUESTER filter.");
            filters.HasParticipantId = HasProperty(payload.args, "filter.participantId");
            filters.ParticipantGlobalId = filters.HasParticipantId ? (string)payload.args.filter.participantId : string.Empty;
            // The raw global ID is kept alongside the numeric one, which must be 1 or more.
            filters.ParticipantId = filters.HasParticipantId ? FromParticipantGlobalIdToNumericId(filters.ParticipantGlobalId) : -1;
            if (filters.HasParticipantId && filters.ParticipantId < 1)
                throw new ArgumentException("A participant ID must be greater or equal to 1.");
            filters.HasCreatedSince = HasProperty(payload.args, "filter.createdSince");
            filters.CreatedSince = DateTime.MinValue;
            DateTimeOffset date;
            if (filters.HasCreatedSince)
            {
                // The parsed offset is stored in UTC, so "2020-01-01T02:00+02:00" becomes midnight
                // UTC. Without the filter the value stays `DateTime.MinValue`.
                if (DateTimeOffset.TryParse(payload.args.filter.createdSince, out date))
                    filters.CreatedSince = date.UtcDateTime;
                else
                    throw new ArgumentException("The createdSince filter does not contain a valid DateTime.");
            }
            // Access failures return null rather than throwing, and they come after validation, so
            // malformed input is reported first.
            if (!HasViewerAccessToUser(viewer, filters.ViewerAsMember, identity, filters.IsArgUserSameAsViewer))
                return null;
            if (filters.As == "SUPERVISOR" && !identity.IsProcessSupervisor)
                return null;
            RequestsManager mgr = new RequestsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            // The same filters object is then passed to both `CountRequests` and `GetRequests`, so
            // the count and the page use one filter set.
            mgr.UpdateRequestFilters(viewer, identity, settings, filters);
            int count = mgr.CountRequests(viewer, identity, filters);
            int pageSize;
            int pageNumber;
            int startIndex;
            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);
            // Rows are fetched only for a positive count, page number and page size. Otherwise an
            // empty page still reports the total count.
            if (count > 0 && pageSize > 0 && pageNumber > 0)
            {
                // Maps the sort names accepted from callers to database column names.
                Hashtable aliases = new Hashtable
                {
                    { "NUMBER", "ID_PROCESS_INST" },
                    { "OPENED_AT", "DATE_OPEN" },
                    { "CLOSED_AT", "DATE_CLOSE" },
                    { "LIMIT", "DATE_LIMIT" },
                    { "STATUS", "ID_STATE" }
                };
                // Sorting falls back to NUMBER ascending, which is `ID_PROCESS_INST`.
                KeyedList criteria = GetSortColumns(payload, "NUMBER", "ASC", aliases);
                System.Data.DataSet dsRequests = mgr.GetRequests(viewer, identity, filters, criteria, pageNumber, pageSize);
                List<object> requests = new List<object>();
                int rowCount = 0;
                // Only the first table of the returned DataSet is read, and each row is converted
                // in order.
                foreach (System.Data.DataRow row in dsRequests.Tables[0].Rows)
                {
                    requests.Add(GetRequestResponse(row, identity, payload));
                    rowCount += 1;
                }
                // rowCount is the number of rows actually returned, which can be below pageSize on the
                // last page.
                return GetListPage(count, rowCount, startIndex, requests);
            }
            // default
            return GetListPage(count,0, startIndex, new List<object>());
        }
    }
}
