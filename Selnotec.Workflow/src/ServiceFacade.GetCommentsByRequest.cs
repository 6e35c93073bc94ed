/*
 * Builds one page of a request's comments. It checks that comments are enabled, resolves the
 * requester, and turns the request's global id into a numeric id, returning an empty page when no
 * id is given. It then reads paging and sort options, checks that the requester may read the
 * request's comments, and counts and fetches the comments from the read-only data source. Each row
 * is turned into a response item, and the items are wrapped in a list page with the total count.
 */
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Web.UI;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Gets comments from a request.
        /// </summary>
        /// <param name="viewer">The viewer.</param>
        /// <param name="payload">The payload.</param>
        /// <returns></returns>
        private object GetCommentsByRequest(WorkflowUserIdentity viewer, 
            dynamic payload)
        {
            // This check runs before any argument handling, so a disabled service throws an
            // exception instead of returning an empty page.
            if (!settings.PortalEnableComments)
            {
                throw new InvalidOperationException("Comments service is disabled.");
            }

            WorkflowUserIdentity requester = GetCurrentOperationUserIdentity(viewer, payload, out bool isSameAsViewer);
            bool hasRequestId = HasProperty(payload.args, "requestId");
            // Without a requestId this becomes -1, but the next step returns at once, so -1 never
            // reaches the permission check or the queries.
            int requestId = hasRequestId ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Request,
                (string)payload.args.requestId) : -1;

            if(!hasRequestId)
                return GetEmptyListPage(); 

            //Get pageInfo
            int start, limit, startIndex;
            GetPageInfo(payload, out start, out limit, out startIndex);
        
            //default SortBy for Comments
            Hashtable defaultColumnMapping = new Hashtable
            {
                { "POSTED_AT", "DATE_POST" },
                { "AUTHOR_NAME", "LASTNAME,FIRSTNAME" }
            };
            // The default sort is POSTED_AT descending, which the mapping turns into DATE_POST.
            // Only the first sort key and direction are passed to the query below.
            KeyedList sortColumns = GetSortColumns(payload, "POSTED_AT", "DESC", defaultColumnMapping);

            if (!requester.CanReadRequestComments(requestId))
            {
                // A denied read returns null rather than an empty page.
                return null;
            }

            // We use the readOnly datasource for comments
            CommentsManager commentsManager = new
            CommentsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            // Get the comments count
            int commentsCount = commentsManager.CommentsCount(requestId, null);

            // Create an empty list
            List<object> items = new List<object>();
            int commentsReturned = 0;

            // The query is skipped unless there are comments and both start and limit are
            // positive. Either way, the total count is still reported.
            if (commentsCount > 0 && limit > 0 && start > 0)
            {
                // Retrieve all the request's comments
                IEnumerator it = commentsManager.Comments(requestId, null,
                    (string)((List<object>)sortColumns.Keys)[0], (string)((List<object>)sortColumns.Values)[0], start, limit)
                    .Tables[0].DefaultView.GetEnumerator();

                // Iterate the comments            
                while (it.MoveNext())
                {
                    items.Add(GetCommentResponse((DataRowView)it.Current, payload));
                    commentsReturned++;
                }

            }

            // commentsCount is the total across all pages, while commentsReturned counts only the
            // rows on this page.
            var responseData = GetListPage(commentsCount, commentsReturned, startIndex, items);
            return responseData;
        }
    }
}
