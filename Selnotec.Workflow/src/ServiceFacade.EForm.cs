/*
 * Carries out the e-form commands, each as a method taking the authorized viewer and the dynamic
 * payload. Most of them rewrite or reuse payload.args and then forward to the general resolvers
 * such as GetRequests, CancelRequest, CompleteAction or GetView, so both paths answer alike. Other
 * methods share the FORM.AUTOSAVE preference on the viewer, which SetAutosaveOn and SetAutosaveOff
 * write and SaveProcessData reads. Form locks are created, listed and removed only after a
 * request-access check. Saved views, called filters here, are read on the read-only connection and
 * written on the main one, with ids that combine the owner's user id and the view number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Globalization;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    /// <summary>
    /// The e-form commands that InvokeAsync dispatches. The payload is { command, context, args }:
    /// context carries the credentials Authorize reads, and args the same arguments as the
    /// resolver of the same job.
    /// </summary>
    public partial class ServiceFacade
    {
        /// <summary>
        /// Picks which handler SaveProcessData forwards to: the request dataset update, the action
        /// completion, or the web-form completion.
        /// </summary>
        private enum SaveMode
        {
            Save,
            Submit,
            Complete
        }

        /// <summary>
        /// Key in viewer.Preferences. Only the value "Y" lets an automatic save through, and the
        /// autosave commands write "Y" or "N".
        /// </summary>
        private const string AutosavePreference = "FORM.AUTOSAVE";

        /// <summary>
        /// Gives null when the payload has no command property, rather than failing on the missing
        /// member.
        /// </summary>
        private string GetPayloadCommand(object payload)
        {
            return HasProperty(payload, "command") ? (string)((dynamic)payload).command : null;
        }

        /// <summary>
        /// Authorizes the payload's context, then resolves the user the operation is for (args
        /// userId or userName) as the resolvers do.
        /// </summary>
        private WorkflowUserIdentity GetCurrentOperationUserIdentity(object payload, out bool isSameAsViewer)
        {
            // Read as dynamic so the context and args members of an ExpandoObject payload resolve
            // at run time.
            dynamic request = payload;
            // Without a context, an empty object is authorized rather than null.
            WorkflowUserIdentity viewer = Authorize(HasProperty(request, "context") ? request.context : new ExpandoObject());
            // Adds an empty args object to the payload in place, so the overload below and any
            // resolver reading payload.args find it. The cast needs the payload to be an
            // IDictionary<string, object>, as an ExpandoObject is.
            if (!HasProperty(request, "args"))
            {
                ((IDictionary<string, object>)request).Add("args", new ExpandoObject());
            }
            // The overload given the viewer picks the user from args and reports whether that user
            // is the viewer.
            return GetCurrentOperationUserIdentity(viewer, request, out isSameAsViewer);
        }

        private object GetCurrentUserData(WorkflowUserIdentity viewer, dynamic payload)
        {
            return GetViewer(viewer, payload);
        }

        private object GetAllUsersExceptMe(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Paging comes from the payload; startIndex is passed on to GetListPage for the
            // response.
            GetPageInfo(payload, out int pageNumber, out int pageSize, out int startIndex);
            FilterCriteriaCollection criteria = new FilterCriteriaCollection();
            // Every user but the viewer, matched by ID_USER.
            criteria.Add(new FilterCriteria("ID_USER", viewer.UserId, ComparisonOperators.NotEqual));
            DirectoriesManager manager = new DirectoriesManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            // Counted with the same criteria as the page query, so the total matches the rows that
            // can be paged through.
            int count = manager.CountUsers(criteria);
            List<object> users = new List<object>();
            // Rows are fetched only for a positive count and a valid page. With pageSize 0, say,
            // the total is still reported, but the page is empty.
            if (count > 0 && pageSize > 0 && pageNumber > 0)
            {
                // Sorting defaults to USERNAME ascending; USERNAME and LASTNAME are the names
                // mapped to sort columns.
                KeyedList sortColumns = GetSortColumns(payload, "USERNAME", "ASC", new Hashtable() { { "USERNAME", "USERNAME" }, { "LASTNAME", "LASTNAME" } });
                foreach (DataRowView row in manager.GetUsers(pageNumber, pageSize, GetUserTableColumns(), sortColumns, criteria).Tables[0].DefaultView)
                {
                    users.Add(GetUserResponse(row, viewer));
                }
            }
            // Passes the full count as the total and the number of users on this page.
            return GetListPage(count, users.Count, startIndex, users);
        }

        private object SaveDelegation(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Input carrying an id (the dotted name input.id) updates that delegation; input
            // without one creates a new one.
            return HasProperty(payload.args, "input.id") ? UpdateDelegation(viewer, payload) : CreateDelegation(viewer, payload);
        }

        private object CreateAndStart(WorkflowUserIdentity viewer, dynamic payload)
        {
            return CreateRequest(viewer, payload);
        }

        /// <summary>
        /// The requests the user made or, forwarded, every request the user takes part in.
        /// </summary>
        private object GetListOfProcess(WorkflowUserIdentity viewer, dynamic payload, bool isForwarded)
        {
            // Gives the payload an empty filter, so the filter can be edited below even when the
            // client sent none.
            if (!HasProperty(payload.args, "filter"))
            {
                ((IDictionary<string, object>)payload.args).Add("filter", new ExpandoObject());
            }
            IDictionary<string, object> filter = payload.args.filter;
            // Any "as" value the client sent is dropped first, so it never reaches GetRequests.
            // The own-requests list then replaces it with REQUESTER, and the forwarded list keeps
            // none.
            filter.Remove("as");
            if (!isForwarded)
            {
                filter.Add("as", "REQUESTER");
            }
            return GetRequests(viewer, payload);
        }

        private object TerminateWorkflowProcess(WorkflowUserIdentity viewer, dynamic payload)
        {
            return CancelRequest(viewer, payload);
        }

        private object LoadProcessInstance(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Both calls read the same payload, so the request and its dataset come from the same
            // args.
            return new
            {
                request = GetRequest(viewer, payload),
                data = GetRequestDataset(viewer, payload)
            };
        }

        /// <summary>
        /// Save stores the form's parameters in the request data, Submit completes the action,
        /// Complete completes it as a web form. An automatic save is skipped unless the user
        /// turned autosave on.
        /// </summary>
        private object SaveProcessData(WorkflowUserIdentity viewer, dynamic payload, SaveMode mode, bool isAutosave)
        {
            // The autosave check runs before the mode is looked at. An automatic save without the
            // "Y" preference writes nothing and returns null, while a save the user asked for
            // (isAutosave false) ignores the preference.
            if (isAutosave && viewer.Preferences[AutosavePreference] != "Y")
            {
                return null;
            }
            switch (mode)
            {
                case SaveMode.Submit:
                    return CompleteAction(viewer, payload);
                case SaveMode.Complete:
                    return CompleteFormAction(viewer, payload);
                // Covers SaveMode.Save.
                default:
                    return UpdateRequestDataset(viewer, payload);
            }
        }

        private object SetAutosaveOn(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Stored on the viewer's preferences, where SaveProcessData reads it on the next
            // automatic save.
            viewer.Preferences[AutosavePreference] = "Y";
            return new { autosave = true };
        }

        private object SetAutosaveOff(WorkflowUserIdentity viewer, dynamic payload)
        {
            viewer.Preferences[AutosavePreference] = "N";
            return new { autosave = false };
        }

        private object LockFormByFormName(WorkflowUserIdentity viewer, dynamic payload)
        {
            // The form is found by activity name, so LockForm looks up the request's action with
            // that name and "open", and the action number read from the input gives way to it.
            GetActionNumbersAndActivityNameFromInput(payload, out int requestNumber, out int actionNumber, out string activityName);
            return LockForm(viewer, requestNumber, actionNumber, activityName);
        }

        private object LockFormByInstance(WorkflowUserIdentity viewer, dynamic payload)
        {
            // A null activity name makes LockForm fetch the action by its number.
            GetActionNumbersFromInput(payload, out int requestNumber, out int actionNumber);
            return LockForm(viewer, requestNumber, actionNumber, null);
        }

        /// <summary>
        /// Locks the data the action writes; when other users hold some of it, nothing is locked
        /// and their locks are returned.
        /// </summary>
        private object LockForm(WorkflowUserIdentity viewer, int requestNumber, int actionNumber, string activityName)
        {
            // Access is checked before any manager is built or any lock is tried.
            if (!viewer.HasRequestAccess(requestNumber))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the request.");
            }
            WorkflowsManager manager = new WorkflowsManager(settings, null);
            // With an activity name, the action found by name decides which action is locked, not
            // the number passed in.
            DataRow action = string.IsNullOrEmpty(activityName) ? manager.GetAction(requestNumber, actionNumber) : manager.GetAction(requestNumber, activityName, "open");
            // The number is read back from the row and falls back to -1 when the row has no
            // ID_ACTIVITY_INST. Both the lock call and the returned actionId use this value.
            actionNumber = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_INST", -1);
            bool isLocked = manager.TryCreateActionDataLocks(requestNumber, actionNumber, viewer, out ArrayList lockedData);
            return new
            {
                actionId = RelativeIdToGlobalId(WorkflowSchemaTypes.Action, requestNumber, actionNumber),
                isLocked,
                lockedData
            };
        }

        /// <summary>
        /// The request's data that is locked, with who locked it and when.
        /// </summary>
        private object GetUnlockForms(WorkflowUserIdentity viewer, dynamic payload)
        {
            // The request number comes from the input field.
            int requestNumber = GetRequestNumberFromField(payload.args.input);
            if (!viewer.HasRequestAccess(requestNumber))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the request.");
            }
            // The process id is needed to tell whether the viewer is a super user of the request's
            // process, which GetAssociatedData receives.
            int processId = new WorkflowsManager(settings, null).GetRequestProcessId(requestNumber);
            DataSet data = new RequestsFollowUpManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString).GetAssociatedData(requestNumber, processId, viewer.IsProcessSuperUser(processId));
            List<object> locks = new List<object>();
            // Only rows flagged DATALOCK='Y' are listed.
            foreach (DataRow row in data.Tables[0].Select("DATALOCK='Y'"))
            {
                // When the lock-owner or lock-date column is absent from the table, lockedById or
                // lockedAt is null rather than the read failing.
                locks.Add(new
                {
                    name = DataAccess.GetStringFieldValue(row, "NAME"),
                    lockedById = data.Tables[0].Columns.Contains("ID_USER_LOCK_BY") ? ToGlobalIdOrNull(WorkflowSchemaTypes.User, row["ID_USER_LOCK_BY"]) : null,
                    lockedAt = data.Tables[0].Columns.Contains("DATE_LOCK") ? ToIsoDate(row["DATE_LOCK"]) : null
                });
            }
            // The whole list is one page: the total and the page count are both the number of
            // locks, starting at index 0.
            return GetListPage(locks.Count, locks.Count, 0, locks);
        }

        private object UnlockForm(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Unlike the lock commands, the action numbers come straight from the input, with no
            // lookup by activity name.
            GetActionNumbersFromInput(payload, out int requestNumber, out int actionNumber);
            if (!viewer.HasRequestAccess(requestNumber))
            {
                throw new UnauthorizedAccessException("Unauthorized access to the request.");
            }
            new WorkflowsManager(settings, null).RemoveActionDataLocks(requestNumber, actionNumber);
            // The actionId has the same global-id form that LockForm returns.
            return new { actionId = RelativeIdToGlobalId(WorkflowSchemaTypes.Action, requestNumber, actionNumber) };
        }

        /// <summary>
        /// Filters are the users' saved views: the user's own, or every view the user may see.
        /// </summary>
        private object GetFilters(WorkflowUserIdentity viewer, dynamic payload, bool isMine)
        {
            GetPageInfo(payload, out int pageNumber, out int pageSize, out int startIndex);
            // Sorting defaults to DESCRIPTION ascending, the only mapped sort name.
            KeyedList sortColumns = GetSortColumns(payload, "DESCRIPTION", "ASC", new Hashtable() { { "DESCRIPTION", "DESCRIPTION" } });
            Selnotec.Web.UI.Views.ViewManager manager = new Selnotec.Web.UI.Views.ViewManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            FilterCriteriaCollection criteria = new FilterCriteriaCollection();
            DataSet views;
            // Own views are those whose ID_USER is the viewer. Otherwise the portal views are
            // asked for, given the viewer and the viewer's directory, with empty criteria.
            if (isMine)
            {
                criteria.Add(new FilterCriteria("ID_USER", viewer.UserId, ComparisonOperators.Equals));
                views = manager.GetViews(pageNumber, pageSize, GetViewTableColumns(), sortColumns, criteria);
            }
            else
            {
                views = manager.GetPortalViews(pageNumber, pageSize, GetViewsTableColumns(), sortColumns, criteria, viewer.UserId, viewer.DirectoryId);
            }
            List<object> filters = new List<object>();
            foreach (DataRowView row in views.Tables[0].DefaultView)
            {
                filters.Add(GetViewResponse(row));
            }
            // Both counts passed here are the number of rows returned for this page.
            return GetListPage(filters.Count, filters.Count, startIndex, filters);
        }

        private object GetFilter(WorkflowUserIdentity viewer, dynamic payload)
        {
            return GetView(viewer, payload);
        }

        private object CreateFilter(WorkflowUserIdentity viewer, dynamic payload)
        {
            dynamic input = payload.args.input;
            // The description is cast without a check. A missing query or value is null, a missing
            // processId is -1, missing flags are false, and the last argument is an empty list.
            int viewNumber = new ViewsListManager(mainDataBaseProviderName, mainDataBaseConnectionString).SaveView(viewer.UserId,
                (string)input.description,
                HasProperty(input, "query") ? (string)input.query : null,
                HasProperty(input, "value") ? (string)input.value : null,
                HasProperty(input, "processId") ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, (string)input.processId) : -1,
                HasProperty(input, "isPortal") && (bool)input.isPortal,
                HasProperty(input, "isShared") && (bool)input.isShared,
                new List<int>());
            // The clientMutationId is echoed back. The new id combines the viewer, as owner, with
            // the returned view number.
            return new
            {
                clientMutationId = HasProperty(input, "clientMutationId") ? (string)input.clientMutationId : null,
                id = RelativeIdToGlobalId(WorkflowSchemaTypes.View, viewer.UserId, viewNumber)
            };
        }

        private object UpdateFilter(WorkflowUserIdentity viewer, dynamic payload)
        {
            dynamic input = payload.args.input;
            // Owner and view number come from the filter's global id, so the id decides which view
            // is changed.
            GetViewNumbersFromInput(input, out int ownerId, out int viewNumber);
            // The owner from the id and the viewer's own id are passed separately.
            new ViewsListManager(mainDataBaseProviderName, mainDataBaseConnectionString).SaveView(ownerId, viewNumber,
                (string)input.description,
                HasProperty(input, "query") ? (string)input.query : null,
                HasProperty(input, "value") ? (string)input.value : null,
                HasProperty(input, "processId") ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, (string)input.processId) : -1,
                HasProperty(input, "isPortal") && (bool)input.isPortal,
                HasProperty(input, "isShared") && (bool)input.isShared,
                new List<int>(),
                viewer.UserId);
            // The id is returned as the client sent it.
            return new
            {
                clientMutationId = HasProperty(input, "clientMutationId") ? (string)input.clientMutationId : null,
                id = (string)input.id
            };
        }

        private object DeleteFilter(WorkflowUserIdentity viewer, dynamic payload)
        {
            dynamic input = payload.args.input;
            GetViewNumbersFromInput(input, out int ownerId, out int viewNumber);
            // The viewer's administrator, folder-manager and supervisor roles go to the manager
            // along with the owner and the viewer.
            new ViewsListManager(mainDataBaseProviderName, mainDataBaseConnectionString).DeleteView(ownerId, viewNumber, viewer.UserId,
                viewer.IsAdministrator, viewer.IsProcessFolderManager, viewer.IsProcessSupervisor);
            return new
            {
                clientMutationId = HasProperty(input, "clientMutationId") ? (string)input.clientMutationId : null
            };
        }

        /// <summary>
        /// Splits a view global id into its owner id and view number. For example, relative parts
        /// "12" and "5" give ownerId 12 and viewNumber 5; a part that is not a whole number makes
        /// int.Parse throw.
        /// </summary>
        private static void GetViewNumbersFromInput(dynamic input, out int ownerId, out int viewNumber)
        {
            // Without an id there is no view to address, so this fails before decoding.
            if (!HasProperty(input, "id"))
            {
                throw new ArgumentException("A filter ID is required.");
            }
            string[] numbers = FromGlobalIdToRelativeId(WorkflowSchemaTypes.View, (string)input.id);
            ownerId = int.Parse(numbers[0], CultureInfo.InvariantCulture);
            viewNumber = int.Parse(numbers[1], CultureInfo.InvariantCulture);
        }
    }
}
