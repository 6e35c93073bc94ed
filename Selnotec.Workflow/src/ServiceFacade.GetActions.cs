/*
 * Answers a get-actions request by reading optional filters from a dynamic payload into an
 * ActionFilters object, checking each value and rejecting contradictory combinations with
 * ArgumentException. From the as, isSelfService and request filters it picks one ActionType, which
 * then decides the extra checks, the access test, how ActionsManager enriches the filters, the
 * sort-column names and the row-column mappings. Access is checked before any query; a denied
 * viewer gets null, while an unsupported filter combination gets an empty list page.
 * ActionsManager works against the read-only database: it first completes the filters, then counts
 * and fetches one page of rows, which are turned into response objects.
 */
#region Using directives
using System;
using System.Collections;
using System.ServiceModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.My.Collections;
using Selnotec.Workflow.Directories;
using System.Net.Http;


#endregion
namespace Selnotec.Workflow
{
	#pragma warning disable IDE0060

	/// <summary>
    /// Summary description for IEF.
    /// </summary>
    public partial class ServiceFacade
    {
		#region IEF_v4
		object GetActions(Selnotec.Workflow.Security.WorkflowUserIdentity viewer, dynamic payload)
		{

			var viewerIsArgActor = false;
			// The out flag records whether the user named in the arguments is the viewer; it is
			// kept in the filters and reused in the user-access checks below.
			Selnotec.Workflow.Security.WorkflowUserIdentity actor = GetCurrentOperationUserIdentity(viewer, payload, out viewerIsArgActor);

			ActionFilters filters = new ActionFilters();
			filters.IsArgUserSameAsViewer = viewerIsArgActor;

			// Each filter follows the same pattern: a Has flag from HasProperty, then a cast value
			// or a default. So an absent boolean reads as false and is told apart from an explicit
			// false only by its Has flag.
			filters.HasViewerAsMember = HasProperty(payload.args, "viewerAsMember");
			filters.ViewerAsMember = filters.HasViewerAsMember ? (bool)payload.args.viewerAsMember : false;

			filters.HasUserAsMember = HasProperty(payload.args, "userAsMember");
			filters.UserAsMember = filters.HasUserAsMember ? (bool)payload.args.userAsMember : false;


			// Dotted names reach into the nested filter object; @as is needed because as is a C#
			// keyword.
			filters.HasAs = HasProperty(payload.args, "filter.as");
			filters.As = filters.HasAs ? (string)payload.args.filter.@as : null;

			filters.HasRequestId = HasProperty(payload.args, "filter.requestId");
			// A missing requestId leaves an empty string rather than null.
			filters.RequestId = filters.HasRequestId ? (string)payload.args.filter.requestId : string.Empty;

			filters.HasRequestNumber = HasProperty(payload.args, "filter.requestNumber");
			// When both requestId and requestNumber are given, the number comes from the global ID
			// and the requestNumber value is ignored.
			if (filters.HasRequestId)
			{
				filters.RequestNumber = FromGlobalIdToNumericId(WorkflowSchemaTypes.Request, filters.RequestId);
			}
			else if (filters.HasRequestNumber)
			{
				filters.RequestNumber = (int)payload.args.filter.requestNumber;
			}

			filters.HasProcessName = HasProperty(payload.args, "filter.processName");
			filters.ProcessName = filters.HasProcessName ? (string)payload.args.filter.processName : string.Empty;

			filters.HasProcessVersion = HasProperty(payload.args, "filter.processVersion");
			// The version defaults to -1 when absent, and name and version are then checked
			// together.
			filters.ProcessVersion = filters.HasProcessVersion ? (int)payload.args.filter.processVersion : -1;
			ValidateProcessNameAndVersionFilters(filters.HasProcessName, filters.HasProcessVersion,
				filters.ProcessName, filters.ProcessVersion);

			filters.HasIsSelfService = HasProperty(payload.args, "filter.isSelfService");
			filters.IsSelfService = filters.HasIsSelfService ? (bool)payload.args.filter.isSelfService : false;

			filters.HasStatus = HasProperty(payload.args, "filter.status");
			filters.Status = filters.HasStatus ? (string)payload.args.filter.status : null;
			// The comparison is exact and case-sensitive, so "open" is rejected and only "OPEN" or
			// "CLOSED" pass.
			if (filters.HasStatus && filters.Status != "OPEN" && filters.Status != "CLOSED") throw new ArgumentException("Invalid status filter value.");

			filters.HasSubStatuses = HasProperty(payload.args, "filter.subStatuses");
			// Null entries become empty strings, which the check below then rejects; the dynamic
			// value must be castable to object[] or the cast throws.
			filters.SubStatuses = filters.HasSubStatuses ? Array.ConvertAll((object[])payload.args.filter.subStatuses, p => ((object)(p ?? string.Empty)).ToString()) : null;
			if (filters.HasSubStatuses)
			{
				// A subStatuses filter that is present but empty is rejected, as is any value
				// outside the four names.
				if (filters.SubStatuses == null || filters.SubStatuses.Length == 0 || !Array.TrueForAll(filters.SubStatuses,
					p => p == "NOT_RUNNING_NOT_STARTED" || p == "RUNNING" || p == "COMPLETED" || p == "ABORTED")) throw new ArgumentException("Invalid sub-status filter value.");
			}

            if (!string.IsNullOrEmpty(filters.Status) && filters.SubStatuses != null && filters.SubStatuses.Length != 0)
            {
                if (filters.Status.Equals("OPEN"))
                {
                    // The method-group predicate tests whether each sub-status is a substring of
                    // "ABORTED" or "COMPLETED". The sub-status check above already limits values to
                    // the four known names, so in practice this matches only those two exact values.
                    if (filters.SubStatuses.Any("ABORTED".Contains) || filters.SubStatuses.Any("COMPLETED".Contains))
                    {
                        throw new ArgumentException("The status:OPEN filter cannot be used together with the subStatuses:[ABORTED or COMPLETED] filter.");
                    }
                }

                // Mirrors the OPEN rule: a closed status excludes the two sub-statuses of actions
                // that are still live.
                if (filters.Status.Equals("CLOSED"))
                {
                    if (filters.SubStatuses.Any("RUNNING".Contains) || filters.SubStatuses.Any("NOT_RUNNING_NOT_STARTED".Contains))
                    {
                        throw new ArgumentException("The status:CLOSED filter cannot be used together with the subStatuses:[RUNNING or NOT_RUNNING_NOT_STARTED] filter.");
                    }
                }
            }

            filters.HasIsTest = HasProperty(payload.args, "filter.isTest");
			filters.IsTest = filters.HasIsTest ? (bool)payload.args.filter.isTest : false;

			filters.HasIsDueDateExceeded = HasProperty(payload.args, "filter.isDueDateExceeded");
			filters.IsDueDateExceeded = filters.HasIsDueDateExceeded ? (bool)payload.args.filter.isDueDateExceeded : false;

			filters.HasIsAssigned = HasProperty(payload.args, "filter.isAssigned");
			filters.IsAssigned = filters.HasIsAssigned ? (bool)payload.args.filter.isAssigned : false;

			filters.HasAssigneeId = HasProperty(payload.args, "filter.assigneeId");
			// A missing assignee ID is stored as -1.
			filters.AssigneeId = filters.HasAssigneeId ? FromGlobalIdToNumericId(WorkflowSchemaTypes.User, (string)payload.args.filter.assigneeId) : -1;

			filters.HasParticipantId = HasProperty(payload.args, "filter.participantId");
			filters.ParticipantId = filters.HasParticipantId ? FromParticipantGlobalIdToNumericId((string)payload.args.filter.participantId) : -1;
			// Example: a participant global ID that converts to 0 is rejected, while one
			// converting to 1 is accepted.
			if (filters.HasParticipantId && filters.ParticipantId < 1) throw new ArgumentException("A participant ID must be greater or equal to 1.");

			filters.HasCreatedSince = HasProperty(payload.args, "filter.createdSince");
			// DateTime.MinValue stands for no lower bound when the filter is absent.
			filters.CreatedSince = DateTime.MinValue;
			DateTimeOffset createdSince;
			if (filters.HasCreatedSince)
			{
				// The payload value is dynamic, so the TryParse overload is chosen at run time;
				// parsed offsets are stored as UTC.
				if (DateTimeOffset.TryParse(payload.args.filter.createdSince, out createdSince))
				{
					filters.CreatedSince = createdSince.UtcDateTime;
				}
				else
				{
					throw new ArgumentException("The createdSince filter does not contain a valid DateTime.");
				}

			}

			filters.HasAssignedSince = HasProperty(payload.args, "filter.assignedSince");
			filters.AssignedSince = DateTime.MinValue;
			DateTimeOffset assignedSince;
			if (filters.HasAssignedSince)
			{
				if (DateTimeOffset.TryParse(payload.args.filter.assignedSince, out assignedSince))
				{
					filters.AssignedSince = assignedSince.UtcDateTime;
				}
				else
				{
					throw new ArgumentException("The assignedSince filter does not contain a valid DateTime.");
				}
			}

			filters.HasActivityName = HasProperty(payload.args, "filter.activityName");
			filters.ActivityName = filters.HasActivityName ? (string)payload.args.filter.activityName : string.Empty;

			// A present activityName filter must hold a non-empty string.
			if (filters.HasActivityName && string.IsNullOrEmpty(filters.ActivityName)) throw new ArgumentException("The activity name filter cannot be null.");

			filters.HasIsVisibleInHistory = HasProperty(payload.args, "filter.isVisibleInHistory");
			filters.IsVisibleInHistory = filters.HasIsVisibleInHistory ? (bool)payload.args.filter.isVisibleInHistory : false;


			// Determine the action type by combining the as & isSelfService filters, or the requestId(Number)
			ActionType actionType;


			// Branch order matters. Example: as:ASSIGNEE with isSelfService:true skips the first
			// branch and gives SELFSERVICE_ASSIGNEE, but with isSelfService:false no branch
			// matches and an empty page is returned. A request filter together with as or
			// isSelfService also falls through to the empty page.
			if (filters.As == "ASSIGNEE" && !filters.HasIsSelfService) actionType = ActionType.ASSIGNEE;
			else if (filters.As == "ASSIGNOR" && !filters.HasIsSelfService) actionType = ActionType.ASSIGNOR;
			else if (filters.IsSelfService && !filters.HasAs) actionType = ActionType.SELFSERVICE;
			else if (filters.IsSelfService && filters.As == "ASSIGNEE") actionType = ActionType.SELFSERVICE_ASSIGNEE;
			else if (filters.As == "SUPERVISOR" && !filters.HasIsSelfService) actionType = ActionType.SUPERVISOR;
			else if ((filters.HasRequestId || filters.HasRequestNumber) && !filters.HasAs && !filters.HasIsSelfService) actionType = ActionType.BYREQUEST;
			else if (!filters.HasRequestId && !filters.HasRequestNumber && !filters.HasAs && !filters.HasIsSelfService) actionType = ActionType.MIXEDINDIVIDUAL;
			else return GetEmptyListPage();

			// Assignee listings already target the actor, so isAssigned:false or a separate
			// assignee ID would contradict them.
			if (actionType == ActionType.ASSIGNEE || actionType == ActionType.SELFSERVICE_ASSIGNEE)
			{
				if (filters.HasIsAssigned && !filters.IsAssigned) throw new ArgumentException("The isAssigned:false filter cannot be used together with the as:ASSIGNEE filter.");
				if (filters.HasAssigneeId) throw new ArgumentException("The assignee ID filter cannot be used together with the as:ASSIGNEE filter.");
			}

			if (actionType == ActionType.ASSIGNOR || actionType == ActionType.SELFSERVICE || actionType == ActionType.SUPERVISOR || actionType == ActionType.MIXEDINDIVIDUAL)
			{
				// Rejected only when all three hold; isAssigned:true with an assignee ID is
				// allowed.
				if (filters.HasIsAssigned && !filters.IsAssigned && filters.HasAssigneeId) throw new ArgumentException("The assignee ID filter cannot be used together with the isAssigned:false filter.");
			}

			if (actionType == ActionType.ASSIGNEE || actionType == ActionType.ASSIGNOR || actionType == ActionType.SELFSERVICE || actionType == ActionType.SELFSERVICE_ASSIGNEE || actionType == ActionType.SUPERVISOR)
			{
				if (filters.HasProcessName || filters.HasProcessVersion)
				{
					if (filters.HasRequestId || filters.HasRequestNumber)
					{
						throw new ArgumentException("The process name and/or version filters cannot be used together with the requestId or requestNumber filters.");
					}
				}
			}


			if (actionType == ActionType.BYREQUEST)
			{
				// Status was already limited to exact uppercase values above, so ToUpper does not
				// change the result here.
				if (filters.HasIsVisibleInHistory && filters.HasStatus && filters.Status.ToUpper().Equals("OPEN")) throw new ArgumentException("The status:OPEN filter cannot be used together with the isVisibleInHistory filter.");

				// BYREQUEST is chosen only when a request filter exists, so the inner condition
				// always holds and any process name or version filter is rejected for this type.
				if (filters.HasProcessName || filters.HasProcessVersion)
				{
					if (filters.HasRequestId || filters.HasRequestNumber)
					{
						throw new ArgumentException("The process name and/or version filters are not supported.");
					}
				}
			}

			// Access failures return null rather than an empty page. When a request filter is
			// given, request access replaces the user-access check; SUPERVISOR also needs the
			// actor to be a process supervisor.
			if (actionType == ActionType.ASSIGNEE
				|| actionType == ActionType.ASSIGNOR
				|| actionType == ActionType.SELFSERVICE
				|| actionType == ActionType.SELFSERVICE_ASSIGNEE
				|| actionType == ActionType.SUPERVISOR)
			{
				if (actionType == ActionType.SUPERVISOR && !actor.IsProcessSupervisor) return null;
				if (filters.HasRequestId || filters.HasRequestNumber)
				{
					if (!viewer.HasViewerRequestAccess(filters.RequestNumber, actor))
						return null;
				}

				else if (!HasViewerAccessToUser(viewer, filters.ViewerAsMember, actor, viewerIsArgActor))
					return null;
			}
			else if (actionType == ActionType.BYREQUEST)
			{
				if (!viewer.HasViewerRequestAccess(filters.RequestNumber, actor))
					return null;
			}
			else
			{
				// MIXEDINDIVIDUAL has no request filter, so only user access is checked.
				if (!HasViewerAccessToUser(viewer, filters.ViewerAsMember, actor, viewerIsArgActor))
					return null;
			}

			ActionsManager actionsManager = new ActionsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            // ASSIGNEE, SUPERVISOR, BYREQUEST and MIXEDINDIVIDUAL use the collection form;
            // ASSIGNOR, SELFSERVICE and SELFSERVICE_ASSIGNEE use the hashtable form. This must run
            // before counting so the count and the page see the same filters.
            if (actionType == ActionType.ASSIGNEE || actionType == ActionType.SUPERVISOR 
					|| actionType == ActionType.BYREQUEST || actionType == ActionType.MIXEDINDIVIDUAL)
                actionsManager.UpdateActionFiltersWithFilterCriteriaCollection(actionType, viewer, actor, settings, filters);
            else
                actionsManager.UpdateActionFiltersWithFilterCriteriaHashtable(actionType, viewer, actor, settings, filters);

            Hashtable sortFieldsPKs;
			// Maps request sort keys to column expressions, whose names differ by action type:
			// AI.-qualified, unqualified, or AI_-prefixed. NUMBER expands to two columns, so it
			// orders by process instance and then by activity instance.
			if (actionType == ActionType.ASSIGNEE || actionType == ActionType.MIXEDINDIVIDUAL || actionType == ActionType.BYREQUEST)
			{
				sortFieldsPKs = new Hashtable()
				{
					{ "NUMBER", "AI.ID_PROCESS_INST, AI.ID_ACTIVITY_INST" },
					{ "OPENED_AT", "AI.DATE_OPEN" },
					{ "CLOSED_AT", "AI.DATE_CLOSE" },
					{ "LIMIT", "AI.DATE_LIMIT" },
					{ "STATUS", "AI.ID_STATE" }
				};
			}
			else if (actionType == ActionType.ASSIGNOR || actionType == ActionType.SUPERVISOR)
			{
				sortFieldsPKs = new Hashtable()
				{
					{ "NUMBER", "ID_PROCESS_INST, ID_ACTIVITY_INST" },
					{ "OPENED_AT", "DATE_OPEN" },
					{ "CLOSED_AT", "DATE_CLOSE" },
					{ "LIMIT", "DATE_LIMIT" },
					{ "STATUS", "ID_STATE" }
				};
			}
			else
			{
				sortFieldsPKs = new Hashtable()
				{
					{ "NUMBER", "AI_ID_PROCESS_INST, ID_ACTIVITY_INST" },
					{ "OPENED_AT", "AI_DATE_OPEN" },
					{ "CLOSED_AT", "AI_DATE_CLOSE" },
					{ "LIMIT", "AI_DATE_LIMIT" },
					{ "STATUS", "ID_STATE" }
				};
			}

			// Get sort fields

			KeyedList sortColumns = GetSortColumns(payload, "NUMBER", "ASC", sortFieldsPKs);


			// The total is counted over all matching actions, not just one page, and is reported
			// in the list page.
			var totalActionsCount = actionsManager.CountActions(viewer, actor, filters, sortColumns);



			// Get page info
			int pageNumber;
			int pageSize;
			int startIndex;
			GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);

			// An empty total or a non-positive page number or size gives an empty page that still
			// carries the real total and start index.
			if (totalActionsCount <= 0 || pageNumber <= 0 || pageSize <= 0)
				return GetListPage(totalActionsCount, 0, startIndex, new System.Collections.Generic.List<object>());

			var result = actionsManager.GetActions(viewer, actor, filters, sortColumns, pageNumber, pageSize);

			List<object> actions = new List<object>();
			int end = 0;
			// For types other than ASSIGNOR and the two self-service types, this mapping stays
			// empty.
			Hashtable uniqueFKsToNames = new Hashtable();

			// field mappings necessary as View attributes (columns) are named differently in the advanced action list views
			if (actionType == ActionType.ASSIGNOR)
			{
				uniqueFKsToNames = new Hashtable()
				{
					{ "NAME", "ACTIVITY_NAME" }
				};
			}
			else if (actionType == ActionType.SELFSERVICE || actionType == ActionType.SELFSERVICE_ASSIGNEE)
			{
				uniqueFKsToNames = new Hashtable()
				{
					{ "ID_PROCESS_INST", "AI_ID_PROCESS_INST" },
					{ "NAME", "AI_NAME" },
					{ "DESCRIPTION", "AI_DESCRIPTION" },
					{ "DATE_OPEN", "AI_DATE_OPEN" },
					{ "DATE_CLOSE", "AI_DATE_CLOSE" },
					{ "DATE_LIMIT", "AI_DATE_LIMIT" },
					{ "ID_PROCESS", "AI_ID_PROCESS" }
				};
			}
			// Only the first table of the result is read; end counts the rows actually returned,
			// which can be fewer than pageSize on the last page.
			foreach(System.Data.DataRow row in result.Tables[0].Rows)
			{
				(actions as dynamic).Add(GetActionResponse(row, uniqueFKsToNames, actionType == ActionType.SUPERVISOR, actor, payload));
				end = end + 1;
			}
			// The page is described by the total count, the number of rows in this page and the
			// start index from GetPageInfo.
			return GetListPage(totalActionsCount, end, startIndex, actions);

		}
		#endregion
	}
	#pragma warning restore IDE0060
}
