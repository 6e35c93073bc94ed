/*
 * Returns one page of comments for a selected member, or null when that member cannot read
 * comments or the viewer fails the delegation check. The request must carry a userId, and the
 * comments feature must be enabled in settings. The same member, viewer and mode are used for both
 * the total count and the sorted page query. Each row is mapped to a response object, and the page
 * is then wrapped together with the total.
 */
namespace Selnotec.Workflow
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Dynamic;
    using Selnotec.Security;
    using Selnotec.Workflow.Directories;
    using Selnotec.Workflow.Processes.Design;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Workflow.Security;
    using Selnotec.My.Collections;

    public partial class ServiceFacade
    {
        private dynamic GetComments(WorkflowUserIdentity viewer, dynamic payload)
        {
            if (!settings.PortalEnableComments)
                throw new InvalidOperationException("Comments service is disabled.");

            // The userId argument is required up front, before the member identity is resolved
            // from the payload.
            if (!HasProperty(payload.args, "userId")) throw new ArgumentException("A user ID is required.");
            WorkflowUserIdentity selectedMember = GetCurrentOperationUserIdentity(viewer, payload, out bool _);
            // Administrative mode is on only when viewerAsMember is present and true.
            bool isAdministrativeMode = HasProperty(payload.args, "viewerAsMember") && (bool)payload.args.viewerAsMember;
            CommentsManager commentsManager = new CommentsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);

            // Returns null if the user cannot read the comments.
            if (!selectedMember.CanReadComments()) return null;

            // Check additional conditions if in delegation mode
            if (selectedMember.IsDelegationMode && viewer.IsAdministrator && isAdministrativeMode)
            {
                // In delegation mode, the admin can only display comments if he is the delegate of the user
                if (viewer.UserId != selectedMember.DelegatedUserId)
                    return null;
            }
            else if (selectedMember.IsDelegationMode && !viewer.IsAdministrator)
            {
                // A non-administrator can see a delegated member's comments only as that member's
                // delegate. An administrator outside administrative mode skips both delegation
                // checks.
                if (viewer.UserId != selectedMember.DelegatedUserId)
                    return null;
            }

            // Paging
            GetPageInfo(payload, out int startRecordIndex, out int requestedRecordsCount, out int startIndex);

            List<dynamic> commentsPage = new List<dynamic>();
            // Maps client sort names to database column expressions, so sorting by AUTHOR_NAME
            // orders by last name and then first name.
            Hashtable customColumnMap = new Hashtable
            {
                { "POSTED_AT", "DATE_POST" },
                { "AUTHOR_NAME", "LASTNAME,FIRSTNAME" },
            };

            // POSTED_AT descending is passed as the default sort.
            KeyedList sortColumns = GetSortColumns(payload,
                                                    "POSTED_AT",
                                                    "DESC",
                                                    customColumnMap
                                                    );

            int recordsReturned = 0;
            // The count takes the same member, viewer, mode, settings and cut-off date as the page
            // query below, so the reported total matches the rows that could be paged.
            int totalRows = commentsManager.CommentsCount(selectedMember, viewer, isAdministrativeMode, settings, DateTime.MinValue);
            
            // With no rows, a zero page size or a start index of zero or less, the query is
            // skipped and an empty page is returned with the total still set.
            if (totalRows > 0 && requestedRecordsCount > 0 && startRecordIndex > 0)
            {
                // Only the first sort column and its direction reach the query.
                foreach (DataRowView rowView in commentsManager
                                        .Comments(viewer: selectedMember,
                                                    user: viewer,
                                                    isAdministrativeMode: isAdministrativeMode,
                                                    settings: settings,
                                                    cutOffDate: DateTime.MinValue,
                                                    filterBy: (string)((List<object>)sortColumns.Keys)[0],
                                                    order: (string)((List<object>)sortColumns.Values)[0],
                                                    startRecordIndex: startRecordIndex,
                                                    requestedRecordsCount: requestedRecordsCount)
                                        .Tables[0].DefaultView)
                {
                    commentsPage.Add(GetCommentResponse(rowView, payload));
                    // This counts the rows actually mapped, which can be fewer than requested on
                    // the last page.
                    recordsReturned++;
                }
            }

            return GetListPage(totalRows, recordsReturned, startIndex, commentsPage);
        }
    }
}
