using System;
using System.Collections;
using System.Data;
using System.Collections.Generic;

using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.My.Collections;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region Delegation

        /// <summary>
        /// Allows the current user to get all the participants of all the processes available for delegation.
        /// </summary>
        /// <param name="viewer">The identity of the current user.</param>
        /// <param name="payload">Carries the parameters to use for this operation:<br/>
        /// -- args.userId (mandatory)<br/>
        /// -- args.filter.processId (a numeric or global ID)<br/>
        /// -- args.filter.categoryId (a numeric or global ID)<br/>
        /// -- args.filter.participantId (a numeric or global ID)<br/>
        /// </param>
        /// <returns>A page of the process participants available for delegation,
        /// or null if the current user doesn't have any delegate and is not an administrator.</returns>
        private object GetDelegableProcessParticipants(WorkflowUserIdentity viewer, dynamic payload)
        {          
            //If the delegation service is not enabled, throw an exception
            if (!settings.PortalEnableDelegation)
            {
                // The delegation setting is checked first, so a disabled service fails before the
                // payload is examined.
                throw new InvalidOperationException("Delegation service is disabled.");
            }
            // Validate that the "userId" property is present as it's mandatory.
            if (!HasProperty(payload.args, "userId"))
            {
                // A missing user ID fails before any filter conversion or database work.
                throw new ArgumentException("A user ID is required.");
            }
            // Map schema and entity global IDs to numeric IDs whenever a schema or an entity filter is present.
            int? categoryId = HasProperty(payload.args, "filter.categoryId")
                ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Category, payload.args.filter.categoryId)
                : null;
            // Each filter stays null when absent, so the manager calls receive no restriction for
            // it.
            int? processId = HasProperty(payload.args, "filter.processId")
                ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, payload.args.filter.processId)
                : null;
            int? participantId = HasProperty(payload.args, "filter.participantId")
                ? FromParticipantGlobalIdToNumericId(payload.args.filter.participantId)
                : null;

            // The query below uses this resolved user's ID, not the viewer's, so an administrator
            // can list participants on behalf of another user.
            WorkflowUserIdentity user = GetCurrentOperationUserIdentity(viewer, payload, out bool isSameAsViewer);
            // check whether the viewer acts for another user
            if (!isSameAsViewer && viewer.IsAdministrator == false)
            {
                // A null result means the viewer acts for another user and is not an
                // administrator; administrators always continue.
                return null;
            }

            // read paging information
            int pageNumber;
            int pageSize;
            int startIndex;
            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);

            // initialize the hashtable containing the column aliases
            Hashtable columnAliases = new Hashtable
            {
                { "PROCESS_NAME", "PROCESS_NAME" },
                { "PARTICIPANT_NAME", "PARTICIPANT_NAME" }
            };

            // PROCESS_NAME ascending is the default order; the aliases map the accepted sort names
            // to columns.
            KeyedList sortFields = GetSortColumns(payload, "PROCESS_NAME", "ASC", columnAliases);

            DelegationsManager delegationsManager = new DelegationsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            // retrieve the number of process participants available for delegation
            int totalCount = delegationsManager.CountDelegableProcessParticipants(user.UserId, categoryId, processId, participantId);

            List<object> records = new List<object>();
            int itemCount = 0;
            // The page query runs only when something matches and the paging values are positive;
            // otherwise an empty page is returned with totalCount still reported.
            if (totalCount > 0 && pageSize > 0 && pageNumber > 0)
            {
                DataSet dataSet = delegationsManager.GetDelegableProcessParticipants(user.UserId, categoryId, processId, participantId, sortFields, pageNumber, pageSize);

                // loop on all the returned list, and add a record to the list of records for each one of them
                System.Collections.IEnumerator e = dataSet.Tables[0].DefaultView.GetEnumerator();
                while (e.MoveNext())
                {
                    // if at least one record was selected, build the service response
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        // Records follow the order of the table's default view, so the sort
                        // requested through sortFields is preserved.
                        records.Add(GetDelegableParticipantsResponse((DataRowView)e.Current));
                        // increment the item counter
                        itemCount++;
                    }
                }
            }
            // itemCount counts only the rows added to this page, while totalCount is the full
            // match count; both go into the page result along with startIndex from the paging
            // info.
            return GetListPage(totalCount, itemCount, startIndex, records);
        }
        #endregion
    }
}
