using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Web.UI;

namespace Selnotec.Workflow {
	public partial class ServiceFacade {

        #region Egs -> Handlers

        /// <summary>
        /// Returns null when access is denied or nothing is authorized, and a list page otherwise,
        /// even when no rows match. Callers must handle both.
        /// </summary>
        private object GetProcessParticipants(WorkflowUserIdentity viewer, dynamic payload, bool isParticipantProfileType) {
            // A missing userAsMember counts as false. A present value that is not a bool throws at
            // runtime.
            bool userAsMember = HasProperty(payload.args, "userAsMember") && (bool)payload.args.userAsMember;

            // get the users participant ids assigned to the current process (if any)
            int[] ids = null;
            if (HasProperty(payload.args, "ids"))
            {
                // A null id is passed on as an empty string and converted like any other. For
                // profile types, the second part of the relative id must parse as an
                // invariant-culture integer, or the call throws.
                ids = Array.ConvertAll<object, int>((object[])payload.args.ids, p =>
                {
                    if (!isParticipantProfileType)
                        return FromParticipantGlobalIdToNumericId((p ?? string.Empty).ToString());
                    else
                        return int.Parse(FromGlobalIdToRelativeId(WorkflowSchemaTypes.ProcessParticipantProfile, (p ?? string.Empty).ToString())[1], CultureInfo.InvariantCulture);
                });
            }

            // parse page number
            int pageNumber = 0, pageSize = 0, startIndex;
            // pageNumber and pageSize stay zero if the payload gives none. That leads to the early
            // return further down with an empty list.
            GetPageInfo(payload, out pageNumber, out pageSize, out startIndex);

            // set property map used for sorting
            //
            Hashtable propertyMap = new Hashtable() {
                { "NAME", "WFPARTICIPANT.NAME" },
                { "TYPE", "WFPARTICIPANT.ID_PARTICIPANT_TYPE" },
                { "ROLE", "ID_PARTICIPANT_ROLE" },
                { "DISP_ORDER", "DISP_ORDER" }
            };

            // parse sort criteria and apply default sort if none
            KeyedList sortColumns = GetSortColumns(payload, "NAME", "ASC", propertyMap);

            // parse the viewer's user identity
            bool isSameAsViewer;
            WorkflowUserIdentity operationUser = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);

            // parse process scope
            bool hasProcessId = HasProperty(payload.args, "processId");
            // -1 marks "no process scope" and is also what the process-manager checks receive.
            int processId = hasProcessId ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Process, payload.args.processId) : -1;

            // if it is a participant profile query then apply the appropriate checking rules
            if (isParticipantProfileType) {
                // if the operation identity is in delegation mode, or is neither an administrator nor a manager of the process, then return an empty set of records
                if (operationUser.IsDelegationMode || ((!operationUser.IsAdministrator) && (!operationUser.IsMemberOfProcessManager(processId)))) {
                    // With no processId, processId is -1, so only an administrator operation
                    // identity gets past this check.
                    return null;
                }

                // if the viewer acts for another user and is neither an administrator nor a manager of the process, deny access
                if ((!isSameAsViewer) && (!viewer.IsAdministrator) && (!viewer.IsMemberOfProcessManager(processId))) {
                    // The viewer is checked here as well as the operation identity, so a viewer
                    // acting for another user must hold the rights personally.
                    return null;
                }
            }

            // if the viewer acts for another user and is not an administrator then return an empty set of records
            if ((!isSameAsViewer) && (!viewer.IsAdministrator)) {
                // This applies to both query types, so when acting for another user only
                // administrators ever get rows, and the process-manager checks above cannot widen
                // it.
                return null;
            }

            // get participant id collection authorized for the current user viewer
            //
            int[] participantIds = operationUser.GetAuthorizedParticipants(ids, userAsMember);

            // if no participants were authorized and viewer is not administrator then return empty for efficiency
            //
            if ((participantIds == null || participantIds.Length == 0) && (!viewer.IsAdministrator)) {
                // Administrators continue with no authorized ids, and then no participant
                // restriction is added below.
                return null;
            }

            // init filters
            //
            FilterCriteriaCollection filters = new FilterCriteriaCollection();

            // make sure only authorized participants are returned
            //
            if (participantIds != null && participantIds.Length > 0) {
                if (participantIds.Length == 1) {
                    filters.Add(new FilterCriteria("ID_PARTICIPANT", participantIds[0], "WFPROCESS_PARTICIPANT.ID_PARTICIPANT", ComparisonOperators.Equal));
                }
                else if (participantIds.Length > 1) {
                    // A single id uses Equal and several use In with a comma-joined list, e.g. ids
                    // 3, 7 and 9 give "3,7,9".
                    filters.Add(new FilterCriteria("ID_PARTICIPANT", String.Join(",", participantIds), "WFPROCESS_PARTICIPANT.ID_PARTICIPANT", ComparisonOperators.In));
                }
            }

            // init participant id parameter
            bool hasParticipantId = HasProperty(payload.args, "filter.participantId");
            int participantId = hasParticipantId
                ? FromParticipantGlobalIdToNumericId((string)payload.args.filter.participantId)
                : -1;

            // apply participant id filter
            if (hasParticipantId) {
                // The key differs from the authorization filter's so both can be kept on the same
                // column. The result is their intersection, which can be empty.
                filters.Add(new FilterCriteria("ID_PARTICIPANT2", participantId, "WFPROCESS_PARTICIPANT.ID_PARTICIPANT", ComparisonOperators.Equal));
            }

            // apply process filter
            if (hasProcessId) {
                filters.Add(new FilterCriteria("ID_PROCESS", processId, "WFPROCESS_PARTICIPANT.ID_PROCESS", ComparisonOperators.Equal));
            }

            // init global scope parameter
            bool hasGlobal = HasProperty(payload.args, "filter.isGlobal");
            bool isGlobal = hasGlobal
                ? (bool)payload.args.filter.isGlobal
                : false;

            // apply global scope filter
            if (hasGlobal) {
                // GLOBAL_SCOPE is stored as "Y" or "N". When the flag is absent, no scope filter
                // is added, so both kinds are returned.
                filters.Add(new FilterCriteria("GLOBAL_SCOPE", (isGlobal ? "Y" : "N"), ComparisonOperators.Equal));
            }

            // instantiate DAL
            //
            ProcessParticipantsManager dal = new ProcessParticipantsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);

            // count matching records
            //
            int count = dal.CountParticipantsFromProcess(filters);

            // init result collection
            //
            List<object> list = new List<object>();

            // stop here if no records
            int offsetFrom = 0;
            // This check comes after counting, so the total is still reported even when no page is
            // requested.
            if (count <= 0 || pageSize <= 0 || pageNumber <= 0) {
                return GetListPage(count, offsetFrom, startIndex, list);
            }

            IEnumerator rows = dal
                .GetParticipantsFromProcess(pageNumber,
                                            pageSize,
                                            isParticipantProfileType ? GetProcessParticipantProfileTableColumns() : GetParticipantTableColumns(),
                                            sortColumns,
                                            filters)
                .Tables[0]
                .DefaultView
                .GetEnumerator();

            // offsetFrom ends up as the number of rows on this page, which GetListPage receives
            // alongside the total count.
            while (rows.MoveNext()) {
                list.Add(isParticipantProfileType ? GetProcessParticipantProfileResponse((DataRowView)rows.Current) : GetParticipantResponse((DataRowView)rows.Current, viewer));
                offsetFrom++;
            }

            // return participant list page
            return GetListPage(count, offsetFrom, startIndex, list);
        }

        #endregion
    }
}
