/*
 * Renders the portal's graphical workflow views as HTML and inline JavaScript written through the
 * PageController. WfCanvasProcessInstance builds an outer page for one request with its status, an
 * optional link to a parent request and zoom buttons, and embeds an iframe named PROCESS_INST
 * whose URL carries the instance, process, filter, inline and delegation parameters. That outer
 * page calls wfCanvasZoomMore, wfCanvasZoomLess and showParent inside the frame, which are the
 * names WfCanvas_ShowRequest defines. WfCanvas_ShowRequest draws a request's diagram with
 * per-activity follow-up data, WfCanvas_Show draws a process definition alone, and
 * WfCanvas_GetXpdlFromDB writes the raw XPDL. All three diagram outputs take their XPDL through
 * the same cleanup, which can save a changed document back to the database.
 */
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Microsoft.Security.Application;
using Encoder = Microsoft.Security.Application.Encoder;
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Holds only static handlers, so nothing carries over between calls except what each handler
    /// reads from the PageController it is given.
    /// </summary>
    public class ViewGraphicPages
    {
        /// <summary>
        /// Checks rights on the instance and writes the outer follow-up page around the diagram
        /// frame. The code treats -1 as "not given" for PARENT_ACTIVITY_ID and ID_ACTIVITY, and the
        /// rights check passes for a participant or for an authorized super user.
        /// </summary>
        public static void WfCanvasProcessInstance(PageController pageController)
        {
            string strProcessLifeCycleStatus, strIcon, strStatus, strStateKey;
            string strBackLink = null;
            string strParentProcessName = null;
            int lngProcessDefinitionId;
            int lngParentProcessId = 0;
            int lngParentProcessInstanceId = 0;
            bool blnAuthorizedUser;
            bool blnSuperUser = false;
            bool blnIsParentParticipant = false;
            DataSet dsInstanceRequest = null;
            // These parameters are also forwarded into the iframe URL, so the inner page sees the
            // same filter and delegation context.
            int filterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID");
            int idDelegateUser = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR");
            int lngProcessDefinitionInstanceId = pageController.GetInt32HttpParameter("ID_PROCESS_INST");
            // Either SUPERUSER=Y or U=Y only asks for super-user mode; the rights actually granted
            // are worked out below from the user's identity.
            bool blnIsSuperUserParameter = pageController.GetHttpParameter("SUPERUSER").Equals("Y") || pageController.GetHttpParameter("U") == "Y";
            int activityInstanceId = pageController.GetInt32HttpParameter("ID_ACTIVITY");
            int parentActivityId = pageController.GetInt32HttpParameter("PARENT_ACTIVITY_ID");
            // INLINE defaults to "N". When it is "Y" the page leaves out the HTML header, the head
            // and body tags and the closing tags, and the raw value is passed on to the iframe
            // URL-encoded.
            string inline = pageController.GetHttpParameter("INLINE", "N");
            bool isInline = inline == "Y";

            // Both managers are built per call from the controller's provider name and connection
            // string.
            ViewGraphicManager viewGraphicManager = new ViewGraphicManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            RequestsFollowUpManager requestsFollowUpManager = new RequestsFollowUpManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            // blnSuperUser becomes true only when super-user mode was asked for and the identity
            // is an administrator. In delegation mode the delegated identity is checked instead of
            // the current one, a pattern every rights check in this class repeats.
            if (blnIsSuperUserParameter)
            {
                if (pageController.IsDelegationMode)
                    blnSuperUser = ((UserIdentity)pageController.DelegatedUserIdentity).IsAdministrator;
                else
                    blnSuperUser = ((UserIdentity)pageController.CurrentUserIdentity).IsAdministrator;
            }

            // When a parent activity is given, the page switches from the request in
            // ID_PROCESS_INST to the sub-process started by that activity. The filter and the
            // instance id are both replaced from the activity row, with -1 as the fallback. For
            // example, ID_PROCESS_INST=500 with PARENT_ACTIVITY_ID=12, whose row holds
            // ID_SUBPROCESS_INST=731, shows request 731 from here on.
            if (parentActivityId != -1)
            {
                DataRow activitySchemaSub = viewGraphicManager.GetActionSubRequest(lngProcessDefinitionInstanceId, parentActivityId);
                filterProcessId = DataAccess.GetInt32FieldValue(activitySchemaSub, "ID_PROCESS", -1);
                lngProcessDefinitionInstanceId = DataAccess.GetInt32FieldValue(activitySchemaSub, "ID_SUBPROCESS_INST", -1);
            }
            // This looks up the instance id as it stands after the possible switch. An empty
            // WFPROCESS_INST table ends the page with a not-found message before any HTML header
            // is written.
            DataSet queryResultsRequests = requestsFollowUpManager.GetRequestWithSubProcess(lngProcessDefinitionInstanceId);
            if (queryResultsRequests.Tables["WFPROCESS_INST"].Rows.Count == 0)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ProcessInstanceFormErrorTitleIncorrectRequest"),
                    pageController.GetLabel("ProcessInstanceFormErrorMessagePart1TheRequestNumber") + lngProcessDefinitionInstanceId.ToString() + " " + pageController.GetLabel("ProcessInstanceFormErrorMessagePart2WasNotFound")
                    );
                return;
            }

            // A request counts as a sub-process when its parent instance column holds anything
            // other than the -1 fallback.
            bool blnIsSubProcess = (DataAccess.GetInt32FieldValue(queryResultsRequests.Tables["WFPROCESS_INST"].Rows[0], "ID_PARENTPROCESS_INST", -1) != -1);
            if (blnIsSubProcess)
            {
                // The parent process id, instance id and name are only needed to build the back
                // link below.
                lngParentProcessId = DataAccess.GetInt32FieldValue(queryResultsRequests.Tables["WFPROCESS_INST"].Rows[0], "ID_PARENTPROCESS", -1);
                lngParentProcessInstanceId = DataAccess.GetInt32FieldValue(queryResultsRequests.Tables["WFPROCESS_INST"].Rows[0], "ID_PARENTPROCESS_INST", -1);
                strParentProcessName = DataAccess.GetStringFieldValue(queryResultsRequests.Tables["WFPROCESS_INST"].Rows[0], "PARENT_PROCESS_NAME", string.Empty);
            }

            // Parent participation is checked only when the parent process id is known, so a
            // sub-process whose parent id resolves to -1 gets no back link unless the user is a
            // super user.
            if (blnIsSubProcess && lngParentProcessId != -1)
            {
                if (pageController.IsDelegationMode)
                    blnIsParentParticipant = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).IsMemberOfProcessParticipant(lngParentProcessId);
                else
                    blnIsParentParticipant = pageController.CurrentUserIdentity.IsMemberOfProcessParticipant(lngParentProcessId);
            }

            // The back link is shown only for a sub-process viewed by a parent participant or a
            // super user. strBackLink starts as null, and concatenating onto null in C# yields
            // just the appended text. The anchor calls showParent inside the PROCESS_INST frame
            // with the parent process id and instance id. Every "#" in the parent name is replaced
            // by the localized number label.
            if (blnIsSubProcess && (blnIsParentParticipant || blnSuperUser))
            {
                strBackLink = strBackLink +
                              "<img class=\"Image\" src=\"" + pageController.ImagesFolderPath +
                              "parent_s.gif\" height=\"16\" width=\"16\">";
                strBackLink = strBackLink +
                              "<a class=\"LinkParentPath\" href=\"javascript:window.frames.PROCESS_INST.showParent(" +
                              lngParentProcessId 
                              + ", " + 
                              lngParentProcessInstanceId 
                              +
                              ");\" >" +
                              pageController.GetLabel("ProcessInstanceFormParrentFollowUpCardParentRequest") + 
                              " " +
                              strParentProcessName.Replace("#", pageController.GetLabel("ProcessInstanceFormParrentFollowUpCardNumber")) +
                              "</a>";
            }

            // The try covers only the second load of the request. Any exception there writes the
            // generic error with the exception details, disposes the DataSet if one was returned,
            // and stops the page.
            try
            {
                // This second query supplies the values the rest of the page uses: the process
                // definition id, the NAME used as the page title, and the state and substate shown
                // in the status cell.
                dsInstanceRequest = viewGraphicManager.GetRequest(lngProcessDefinitionInstanceId);
                if (dsInstanceRequest.Tables["WFPROCESS_INST"].Rows.Count == 0)
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ViewGraphicPagesErrorTitleIncorrectRequest"),
                        pageController.GetLabel("ViewGraphicPagesErrorMessagePart1TheRequestNumber") + lngProcessDefinitionInstanceId.ToString() 
                        +
                        pageController.GetLabel("ViewGraphicPagesErrorMessagePart2WasNotFound"));
                    return;
                }

                // The -1 fallback flows into the manager, participant and supervisor checks and
                // into the iframe URL.
                lngProcessDefinitionId =
                    DataAccess.GetInt32FieldValue(dsInstanceRequest.Tables["WFPROCESS_INST"].Rows[0], "ID_PROCESS", -1);
                // Despite its name, strIcon holds the request NAME, which becomes the title passed
                // to BuildHtmlHeader.
                strIcon = DataAccess.GetStringFieldValue(dsInstanceRequest.Tables["WFPROCESS_INST"].Rows[0], "NAME", string.Empty);
                strStatus = DataAccess.GetStringFieldValue(dsInstanceRequest.Tables["WFPROCESS_INST"].Rows[0], "ID_STATE", string.Empty);
                strStateKey = DataAccess.GetStringFieldValue(dsInstanceRequest.Tables["WFPROCESS_INST"].Rows[0], "ID_SUBSTATE", string.Empty);
            }
            catch (Exception ex)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ErrorTitleUnexpectedError"),
                    pageController.GetLabel("ErrorDescriptionUnexpectedError"),
                    ex);
                if (dsInstanceRequest != null)
                    dsInstanceRequest.Dispose();
                return;
            }

            // The header is built only for a standalone page; an inline page writes straight into
            // the host page.
            if (!isInline)
            {
                pageController.BuildHtmlHeader(strIcon, false);
            }

            // The wrappers call zoom functions inside the PROCESS_INST frame and do nothing while
            // the frame has not yet defined them, for example while it is still loading.
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("function requestZoomMore(){");
            pageController.Write("	if(typeof(window.frames.PROCESS_INST.wfCanvasZoomMore)!='undefined'){");
            pageController.Write("		window.frames.PROCESS_INST.wfCanvasZoomMore();");
            pageController.Write("	}");
            pageController.Write("}");

            pageController.Write("function requestZoomLess(){");
            pageController.Write("	if(typeof(window.frames.PROCESS_INST.wfCanvasZoomLess)!='undefined'){");
            pageController.Write("		window.frames.PROCESS_INST.wfCanvasZoomLess();");
            pageController.Write("	}");
            pageController.Write("}");
            pageController.Write("</script>");

            // These tags are skipped in inline mode, just as the header and the closing tags are.
            if (!isInline)
            {
                pageController.Write("</head>");
                pageController.Write("<body class=\"ViewGraphic\">");
            }

            // Authorization starts from super-user status. If super-user mode was asked for but
            // the user is not an administrator, membership among the process managers grants it,
            // and failing that, any supervisor access right does. Without the SUPERUSER or U
            // parameter this stays false, and only participation below can open the page.
            blnAuthorizedUser = blnSuperUser;
            if (blnIsSuperUserParameter && !blnAuthorizedUser)
            {
                if (pageController.IsDelegationMode)
                    blnAuthorizedUser = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).IsMemberOfProcessManager(lngProcessDefinitionId);
                else
                    blnAuthorizedUser = pageController.CurrentUserIdentity.IsMemberOfProcessManager(lngProcessDefinitionId);

                if (!blnAuthorizedUser)
                {
                    ProcessSupervisorAccessRightFlagsEnum saiAccessRights;

                    if (pageController.IsDelegationMode)
                        saiAccessRights = (ProcessSupervisorAccessRightFlagsEnum)((WorkflowUserIdentity)pageController.DelegatedUserIdentity).GetProcessSupervisorAccessRights(lngProcessDefinitionId);
                    else
                        saiAccessRights = (ProcessSupervisorAccessRightFlagsEnum)pageController.CurrentUserIdentity.GetProcessSupervisorAccessRights(lngProcessDefinitionId);

                    // The flags value is compared as a number, so any right set counts. For
                    // example, a value of 4 grants the view and 0 does not.
                    blnAuthorizedUser = saiAccessRights > 0;
                }
            }

            // Without an activity id, the user must take part in the process definition. With one,
            // the user must take part in that activity. blnAuthorizedUser bypasses either check.
            // The head and zoom script are already written at this point, so a refusal appends its
            // error after them.
            if (activityInstanceId.Equals(-1))
            {
                bool isParticipant;

                if (pageController.IsDelegationMode)
                    isParticipant = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).IsMemberOfProcessParticipant(lngProcessDefinitionId);
                else
                    isParticipant = pageController.CurrentUserIdentity.IsMemberOfProcessParticipant(lngProcessDefinitionId);

                // Both conditions must fail for the page to stop, so a participant who is not a
                // super user still gets through.
                if (!isParticipant && !blnAuthorizedUser)
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ViewGraphicPagesErrorTitleSecurity"),
                        pageController.GetLabel("ViewGraphicPagesErrorMessageYouAreNotAParticipantOfTheRequestNumber", lngProcessDefinitionInstanceId));
                    return;
                }
            }
            else
            {
                bool isActivityParticipant;

                if (pageController.IsDelegationMode)
                    isActivityParticipant = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).IsMemberOfActivitiesParticipant(lngProcessDefinitionId, activityInstanceId);
                else
                    isActivityParticipant = pageController.CurrentUserIdentity.IsMemberOfActivitiesParticipant(lngProcessDefinitionId, activityInstanceId);

                if (!isActivityParticipant && !blnAuthorizedUser)
                {
                    pageController.WriteErrorMessage(
                        pageController.GetLabel("ViewGraphicPagesErrorTitleSecurity"),
                        pageController.GetLabel("ViewGraphicPagesErrorMessageYouAreNotAParticipantOfTheActionsRequest"));
                    return;
                }
            }

            // The outer layout table has three rows: a title area, a sub-header with status and
            // zoom buttons, and the graph row holding the iframe.
            pageController.Write("<table class=\"GeneralTable\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">");
            // The title table class becomes TitleTable3Rows when a back link exists and
            // TitleTable2Rows otherwise, which lets the stylesheet size the area.
            pageController.Write("<table class=\"TitleTable" + (string.IsNullOrEmpty(strBackLink) ? "2Rows" : "3Rows") + "\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");

            pageController.Write("<tr class=\"Row\">");
            // The back link cell is written only when a link was built above.
            if (!string.IsNullOrEmpty(strBackLink))
            {
                pageController.Write("<td class=\"CellBackLink\">" + strBackLink + "</td>");
                pageController.Write("</tr>");
            }


            pageController.Write("</table>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // The state is mapped to the CSS class of the status text. "open" gives LabelOpen,
            // "closed" gives LabelClosed, and any other value, empty included, gives the plain
            // Label class.
            switch (strStatus)
            {
                case "open":
                    strProcessLifeCycleStatus = "LabelOpen";
                    break;
                case "closed":
                    strProcessLifeCycleStatus = "LabelClosed";
                    break;
                default:
                    strProcessLifeCycleStatus = "Label";
                    break;
            }

            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">");
            // The sub-header gets 5px of top padding only when a back link sits above it.
            pageController.Write(!string.IsNullOrEmpty(strBackLink)
                                     ? "<table class=\"SubHeader\" style=\"padding-top: 5px; \" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">"
                                     : "<table class=\"SubHeader\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\">");

            pageController.Write("<tr class=\"Row\">");
            // The visible status text comes from Helper.GetStateInfos using both the state and the
            // substate; only the span class comes from the switch above.
            pageController.Write("<td class=\"CellStatus\"><span class=\"" + strProcessLifeCycleStatus +
                                 "\"> " + pageController.GetLabel("ViewGraphicPagesHeaderStatus") + Helper.GetStateInfos(pageController, strStatus, strStateKey) + "</span></td>");

            // Both branches write the same two zoom anchors with the same ids. Only the CSS class
            // changes: parent-wfd-zoom-btn next to a back link, wfd-zoom-btn otherwise.
            pageController.Write("<td class=\"CellLinks\"><span class=\"Label\" >", false);
            if (!string.IsNullOrEmpty(strBackLink))
            {
                pageController.Write("<a id=\"wfd-resizeGraph-more-followup\" class=\"parent-wfd-zoom-btn\" href=\"javascript:void(0)\" onClick=\"javascript:requestZoomMore();\"><img src=\" " + pageController.ImagesFolderPath + "wfd-zoom-in.svg\" alt=\"Resize +\"/></a>", false);
                pageController.Write("<a id=\"wfd-resizeGraph-less-followup\" class=\"parent-wfd-zoom-btn\" href=\"javascript:void(0)\" onClick=\"javascript:requestZoomLess();\"><img src=\" " + pageController.ImagesFolderPath + "wfd-zoom-out.svg\" alt=\"Resize +\"/></a>", false);
            }
            else
            {
                pageController.Write("<a id=\"wfd-resizeGraph-more-followup\" class=\"wfd-zoom-btn\" href=\"javascript:void(0)\" onClick=\"javascript:requestZoomMore();\"><img src=\" " + pageController.ImagesFolderPath + "wfd-zoom-in.svg\" alt=\"Resize +\"/></a>", false);
                pageController.Write("<a id=\"wfd-resizeGraph-less-followup\" class=\"wfd-zoom-btn\" href=\"javascript:void(0)\" onClick=\"javascript:requestZoomLess();\"><img src=\" " + pageController.ImagesFolderPath + "wfd-zoom-out.svg\" alt=\"Resize +\"/></a>", false);
            }
            pageController.Write("</span></td>");

            pageController.Write("</tr>");
            pageController.Write("</table>");
            pageController.Write("</td>");
            pageController.Write("</tr>");

            // The graph row holds the frame that renders the diagram itself.
            pageController.Write("<tr class=\"RowGraph\">");
            pageController.Write("<td class=\"Cell\">");

            pageController.Write("<div class=\"DivGraph\" style=\"display:block\">");
            // The id and name PROCESS_INST are what window.frames.PROCESS_INST refers to in the
            // zoom wrappers and the back link, so all of them must change together.
            pageController.Write("<iframe class=\"GraphicalFollowUpFrame\" SCROLLING=\"no\" frameborder=\"0\" id=\"PROCESS_INST\" name=\"PROCESS_INST\" ", false);

            // The frame URL repeats the resolved ids. SUPERUSER is "Y" or empty, and ID_ACTIVITY
            // is added only when it is above zero. For example, instance 731, process 8, no super
            // user, no activity, filter 8, inline "N" and delegator 42 give
            // QUERY=PROCESS_WORKFLOW_GRAPHICAL_REQUEST&ID_PROCESS_INST=731&ID_PROCESS=8&SUPERUSER=&FILTER_PROCESSID=8&INLINE=N&ID_USER_DELEGATOR=42.
            pageController.Write(
                     "src=\"" + pageController.ScriptPath + "?QUERY=PROCESS_WORKFLOW_GRAPHICAL_REQUEST&ID_PROCESS_INST=" + lngProcessDefinitionInstanceId + "&ID_PROCESS=" +
                     lngProcessDefinitionId + "&SUPERUSER=" + (blnIsSuperUserParameter ? "Y" : string.Empty) + (activityInstanceId > 0 ? "&ID_ACTIVITY=" + activityInstanceId : "") + "&FILTER_PROCESSID=" +
                     filterProcessId + "&INLINE=" + pageController.Server.UrlEncode(inline) + "&ID_USER_DELEGATOR=" + idDelegateUser + "\"", false);
            pageController.Write("></iframe>", false);
            pageController.Write("</div>");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            // The last row of the layout table is written empty.
            pageController.Write("<tr class=\"Row\">");
            pageController.Write("<td class=\"Cell\">");
            pageController.Write("</td>");
            pageController.Write("</tr>");
            pageController.Write("</table>");

            // An inline page leaves closing the body and html to the host page.
            if (!isInline)
            {
                pageController.Write("</body></html>");
            }

            // The request DataSet is disposed here on the full path and in the catch above.
            dsInstanceRequest.Dispose();
        }

        /// <summary>
        /// Renders the diagram of one request together with its activity follow-up. The user needs
        /// graphical view access to ID_PROCESS, and ID_PROCESS_INST must be an instance of that
        /// process. The page emits the infosInstances array, the late-marking string and the
        /// activity id list, then hands them to the diagram scripts.
        /// </summary>
        public static void WfCanvas_ShowRequest(PageController pageController)
        {
            int intID_PROCESS_INST = pageController.GetInt32HttpParameter("ID_PROCESS_INST");
            int lngProcessDefinitionId = pageController.GetInt32HttpParameter("ID_PROCESS");
            bool blnAuthorizedUser;

            // Access is checked against the process id taken from the URL; the instance check
            // below ties the requested instance to that same process.
            if (pageController.IsDelegationMode)
                blnAuthorizedUser = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).HasProcessGraphicalViewAccess(lngProcessDefinitionId);
            else
                blnAuthorizedUser = pageController.CurrentUserIdentity.HasProcessGraphicalViewAccess(lngProcessDefinitionId);

            if (!blnAuthorizedUser)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ViewGraphicPagesErrorTitleSecurity"),
                    pageController.GetLabel("ViewGraphicPagesErrorMessageYouDoNotHaveAccessToTheGraphicalView"));

                return;
            }

            // One DataAccess instance is shared by every manager built in this method.
            DataAccess dataAccess = new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ViewGraphicManager viewGraphicManager = new ViewGraphicManager(dataAccess);
            // Without this check, any instance id could be paired with a process the user may
            // view. A missing instance, or one belonging to another process, gets the same
            // security message as a lack of access.
            DataSet dsRequest = viewGraphicManager.GetRequest(intID_PROCESS_INST);
            bool blnInstanceOfProcess = dsRequest.Tables["WFPROCESS_INST"].Rows.Count > 0
                && DataAccess.GetInt32FieldValue(dsRequest.Tables["WFPROCESS_INST"].Rows[0], "ID_PROCESS", -1) == lngProcessDefinitionId;
            dsRequest.Dispose();
            if (!blnInstanceOfProcess)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ViewGraphicPagesErrorTitleSecurity"),
                    pageController.GetLabel("ViewGraphicPagesErrorMessageYouDoNotHaveAccessToTheGraphicalView"));

                return;
            }
            // The ids of the sub-process actions are joined into a comma list. Rows 14, 15 and 20
            // build "14,15,20,", and the trailing comma is then cut to give "14,15,20". No rows
            // leave the list empty, and it is then left untouched.
            DataSet dsActivity = viewGraphicManager.GetRequestSubProcessActions(intID_PROCESS_INST);

            string strActivityInstanceIDList = string.Empty;

            foreach (DataRow row in dsActivity.Tables["WFACTIVITY_INST"].Rows)
            {
                strActivityInstanceIDList += DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST") + ",";
            }

            if (strActivityInstanceIDList != string.Empty)
            {
                strActivityInstanceIDList = strActivityInstanceIDList.Substring(0, strActivityInstanceIDList.Length - 1);
            }

            // The page title comes from a fixed label, not from the request name.
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowPageTitle"), false);

            pageController.Write("<script type=\"text/javascript\">");
            // The loop below fills infosInstances with one object per activity row, and the array
            // is later passed to generateDiagramFromXML.
            pageController.Write("var infosInstances = [];");

            ActionFollowUpManager actionFollowUpManager = new ActionFollowUpManager(dataAccess);
            ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(dataAccess);

            // The count is filtered only on the instance id.
            FilterCriteriaCollection filtersFollowUpCount = new FilterCriteriaCollection();
            filtersFollowUpCount.Add(
                new FilterCriteria("ID_PROCESS_INST", intID_PROCESS_INST, ComparisonOperators.Equal));
            var nbFollowUps = processWorkflowsManager.CountInstanceNumber(
                filtersFollowUpCount);

            DataSet dsActivityInformation;
            // Above 100 the smaller query GetActionsByLastNumberInstance is used with the argument
            // 3; at exactly 100 the full query by state still runs.
            if (nbFollowUps > 100)
            {
                dsActivityInformation = processWorkflowsManager.GetActionsByLastNumberInstance(intID_PROCESS_INST, 3);
            }
            else
            {
                dsActivityInformation = processWorkflowsManager.GetActivityInformationByState(intID_PROCESS_INST, "%");
            }


            // Each activity adds "id;name;state", then ";late" when overdue, then a comma. For
            // example, activity 14 "Approve", still open with a limit that has passed, adds
            // "14;Approve;open;late,". The trailing comma is kept.
            string strInfosActions = string.Empty;
            foreach (DataRow row in dsActivityInformation.Tables["WFACTIVITY_INST"].Rows)
            {
                int idActivityInst = DataAccess.GetInt32FieldValue(row, "ID_ACTIVITY_INST");
                string actionStatus = DataAccess.GetStringFieldValue(row, "ID_STATE");
                string actionName = DataAccess.GetStringFieldValue(row, "NAME");
                string idActivityType = DataAccess.GetStringFieldValue(row, "ID_ACTIVITY_TYPE");
                string assignType = DataAccess.GetStringFieldValue(row, "ID_ASSIGN_TYPE");
                int idUserAssignee = DataAccess.GetInt32FieldValue(row, "ID_USER_ASSIGNEE");
                DateTime dateOpen = DataAccess.GetDateTimeFieldValue(row, "DATE_OPEN");
                DateTime dateStart = DataAccess.GetDateTimeFieldValue(row, "DATE_START");
                DateTime dateLimit = DataAccess.GetDateTimeFieldValue(row, "DATE_LIMIT");
                DateTime dateClose = DataAccess.GetDateTimeFieldValue(row, "DATE_CLOSE");

                strInfosActions += idActivityInst + ";" + actionName + ";" + actionStatus;

                // Late marking skips APPLICATION activities assigned PUSH_AUTO_SYSTEM, ROUTE
                // activities, and rows with no limit (DateTime.MinValue).
                if (idActivityType != "APPLICATION" || assignType != "PUSH_AUTO_SYSTEM")
                {
                    if (idActivityType != "ROUTE" && dateLimit != DateTime.MinValue)
                    {
                        // A closed activity is late if its limit falls before its close date;
                        // otherwise the limit is compared with the current UTC time. For example,
                        // a limit of 10:00 with a close at 11:00 is late, and an open action with
                        // a limit of 10:00 checked at 09:00 UTC is not.
                        if (actionStatus == "closed")
                        {
                            if (dateLimit < dateClose)
                            {
                                strInfosActions += ";late";
                            }
                        }
                        else if (dateLimit < DateTime.UtcNow)
                        {
                            strInfosActions += ";late";
                        }
                    }
                }

                strInfosActions += ",";

               // The short label reads "id-name", such as "14-Approve". Each date is turned from
               // UTC to local time with the short date pattern, a space and the short time
               // pattern.
               var labelshortName = string.Format("{0}-{1}", idActivityInst, actionName);
               var labelDateLimit = pageController.FormatUtcToLocal(dateLimit, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);
               var labelDateOpen = pageController.FormatUtcToLocal(dateOpen, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);
               var labelDateStart = pageController.FormatUtcToLocal(dateStart, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);
               var labelDateClose = pageController.FormatUtcToLocal(dateClose, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);

                // Each activity row costs one extra user query. The DataSet is disposed right
                // after the name is read.
                DataSet dsUserInformation = actionFollowUpManager.GetUserInfosFromId(idUserAssignee);

                string strNameUser = string.Empty;
                if (dsUserInformation.Tables["USERS"].Rows.Count > 0)
                {
                    // The assignee name comes from the FullNamePattern label filled with first and
                    // last name. It stays empty when no user row comes back.
                    strNameUser = pageController.GetLabel("FullNamePattern", new[] {
                        DataAccess.GetStringFieldValue(dsUserInformation.Tables["USERS"].Rows[0], "FIRSTNAME"),
                        DataAccess.GetStringFieldValue(dsUserInformation.Tables["USERS"].Rows[0], "LASTNAME")
                    });
                }

                dsUserInformation.Dispose();

                // Each string value goes through Encoder.JavaScriptEncode with quotes turned off,
                // because the literal already supplies its own double quotes. The integer instance
                // number is written as is.
                pageController.Write("infosInstances.push({ nameAssignee : \"" + Encoder.JavaScriptEncode(strNameUser, false) + "\", activity : \"" + Encoder.JavaScriptEncode(labelshortName, false) + "\", dateMin : \"" + Encoder.JavaScriptEncode(labelDateLimit, false) + "\" , numInstance : \"" + idActivityInst + "\" , dateClose : \"" + Encoder.JavaScriptEncode(labelDateClose, false) + "\", dateStart : \"" + Encoder.JavaScriptEncode(labelDateStart, false) + "\", dateOpen : \"" + Encoder.JavaScriptEncode(labelDateOpen, false) + "\" });");
            }

            pageController.Write(string.Empty);
            // Three helper functions follow. The two link functions call the parent window's
            // editFromGraphical with this request id and the clicked activity number, then close
            // the parent window. Both do nothing when the parent lacks that function.
            pageController.Write("  var jsCommonFolderPath = '" + pageController.JsCommonFolderPath + "';");
            pageController.Write("  function getLinkByProcessAndInstanceHTML5(numInstance){");
            pageController.Write("      if(typeof(parent.window.editFromGraphical)!='undefined'){");
            pageController.Write("		    parent.window.editFromGraphical(" + intID_PROCESS_INST + ", numInstance);");
            pageController.Write("          parent.window.close();");
            pageController.Write("		}");
            pageController.Write("  }");

            pageController.Write("  function getSubProcessLinkByProcessAndInstanceHTML5(numInstance){");
            pageController.Write("      if(typeof(parent.window.editFromGraphical)!='undefined'){");
            pageController.Write("		    parent.window.editFromGraphical(" + intID_PROCESS_INST + ", numInstance);");
            pageController.Write("          parent.window.close();");
            pageController.Write("		}");
            pageController.Write("  }");

            // This is the function the outer page's back link calls. It passes only the instance
            // id, with true, to the parent's goToRequest; lngID_PROCESS is received but not used.
            pageController.Write("function showParent(lngID_PROCESS, lngID_PROCESS_INST)");
            pageController.Write("{");
            pageController.Write("      if(typeof(parent.window.goToRequest)!='undefined'){");
            pageController.Write("		    parent.window.goToRequest(lngID_PROCESS_INST, true);");
            pageController.Write("          parent.window.close();");
            pageController.Write("		}");
            pageController.Write("}");
            pageController.Write("</script>");
            // Each asset URL carries the portal Version as a query value, so a new version gets
            // fresh copies past browser caches. jQuery, lodash and Backbone load before rappid.js
            // and the files built on it.
            pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/rappid.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
				pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/bpmn.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
				pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/common.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
				pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/portal.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/lib/jquery.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/lib/lodash.min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/lib/backbone-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
				pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/rappid.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/config.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/customShapes.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/jointUtil.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/xpdl.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
				pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/generateDiagram.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");

            // Labels are read by key from LabelsHtml5 in the diagram scripts. Each text goes
            // through StringsHelper.FormatUnicodeStringToHexa before it is put into a
            // double-quoted literal. This page adds the
            // ActivityInstanceFormGenerateActionInformation keys, which WfCanvas_Show does not
            // write.
            pageController.Write("<script>");

            //Init Labels String
            pageController.Write("var LabelsHtml5 = new Array();");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipNameLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipNameLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipDescriptionLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipDescriptionLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipParticipantLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipParticipantLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipSubProcessNameLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipSubProcessNameLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipAssignTypeLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipAssignTypeLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipParticipantSystem\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipParticipantSystem")) + "\";");

            pageController.Write("LabelsHtml5[\"AssignTypePULL\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePULL")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_HUMAN\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_HUMAN")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_INITIATOR\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_INITIATOR")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_INITIATOR_MANAGER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_INITIATOR_MANAGER")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_REQUESTER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_REQUESTER")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_REQUESTER_MANAGER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_REQUESTER_MANAGER")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_SYSTEM\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_SYSTEM")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_MANUAL_BYACTION_ASSIGNEE\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_MANUAL_BYACTION_ASSIGNEE")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_MANUAL_BYCOORD\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_MANUAL_BYCOORD")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_MANUAL_BYINITIATOR\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_MANUAL_BYINITIATOR")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypeSAME_AS\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypeSAME_AS")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypeSAME_AS_MANAGER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypeSAME_AS_MANAGER")) + "\";");


            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionTimeout\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionTimeout")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionCancel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionError\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionError")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionErrorAssignment\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionErrorAssignment")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionDefault\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionDefault")) + "\";");

			pageController.Write("LabelsHtml5[\"ActivityInstanceFormGenerateActionInformationStarted\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormGenerateActionInformationStarted")) + "\";");
            pageController.Write("LabelsHtml5[\"ActivityInstanceFormGenerateActionInformationClosed\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormGenerateActionInformationClosed")) + "\";");
            pageController.Write("LabelsHtml5[\"ActivityInstanceFormGenerateActionInformationInitiated\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormGenerateActionInformationInitiated")) + "\";");
            pageController.Write("LabelsHtml5[\"ActivityInstanceFormGenerateActionInformationAssignedTo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormGenerateActionInformationAssignedTo")) + "\";");
            pageController.Write("LabelsHtml5[\"ActivityInstanceFormGenerateActionInformationCompletedBy\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormGenerateActionInformationCompletedBy")) + "\";");
            pageController.Write("</script>");

            // The body holds the paper-container div, which the diagram is drawn into, and a
            // full-size semi-opaque loading overlay. bpmn.js is included after both.
            pageController.Write("</head>");
            pageController.Write("<body> ");
            pageController.Write("<div id=\"paper-container\" class=\"paper-container\"></div>");
            pageController.Write("<div id=\"divLoading\" style=\"position:absolute; top:0px; left:0px; background-color: #F8F8F8; opacity:0.60; width:100%; height:100%;\"><img id=\"AjaxUpdateImage\" style=\"width:40; height:40px; position:absolute; left:50%; top:50%; margin-left:-20px; margin-top:-20px;\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\"></div>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/bpmn.js?v=" + pageController.Version + "\" type=\"text/javascript\" ></script>");

            //REQUEST
            string strXpdl = WfCanvas_GetXpdl(pageController);

            // The XPDL above came from WfCanvas_GetXpdl, which reads ID_PROCESS from this same
            // request and may save a cleaned copy to the database. The zoom functions defined here
            // are the ones the outer page's wrappers look for.
            pageController.Write("<script type=\"text/javascript\">");
            pageController.Write("function wfCanvasZoomMore(){");
            pageController.Write("  wfd.util.zoomIn();");
            pageController.Write("}");

            pageController.Write("function wfCanvasZoomLess(){");
            pageController.Write("  wfd.util.zoomOut();");
            pageController.Write("}");

            // Pressing Escape (key code 27) closes the #graphDialogWindow dialog in the parent
            // window.
            pageController.Write(" $(document).keyup(function (e) {");
            pageController.Write("      if (e.which == 27) {");
            pageController.Write("          parent.$('#graphDialogWindow').dialog('close');");
            pageController.Write("      }");
            pageController.Write("  });");

            pageController.Write("var isMobile = false;");

            // isMobile follows the server's browser capability detection and is passed to the
            // diagram generator.
            if (pageController.Request.Browser.IsMobileDevice)
            {
                pageController.Write("isMobile = true;");
            }

            // JavaScriptEncode with its default settings emits the quotes too, so the whole XPDL
            // lands as one string argument.
            pageController.Write("var xmlDoc = wfd.xpdl.loadXMLString(" + Encoder.JavaScriptEncode(strXpdl) + ");");
            // Unlike WfCanvas_Show, this call passes true as the second argument and hands over
            // the infosInstances array.
            pageController.Write("wfd.draw.generateDiagramFromXML(xmlDoc, true, isMobile, true, infosInstances);");
            // The actions string is encoded without quotes inside single quotes. The id list holds
            // only integers and commas, so it is written as is.
            pageController.Write("wfd.draw.updateGraphicFollowUp('" + Encoder.JavaScriptEncode(strInfosActions, false) + "', '" + strActivityInstanceIDList + "');");
            pageController.Write("</script>");

            // The form echoes the current parameters as hidden fields. Ids are read again as
            // integers, while ACTIVITY_NAME and SUPERUSER are passed as raw strings. QUERY is set
            // to WFCANVAS_PROCESS_INSTANCE, and PARENT_ACTIVITY_ID is the field
            // WfCanvasProcessInstance reads to switch to a sub-process.
            pageController.Write("<form id=\"FORM_SUBPROCESS_GRAPHIC\">");

            pageController.RegisterHiddenField("FILTER_PROCESSID", pageController.GetInt32HttpParameter("FILTER_PROCESSID"));
            pageController.RegisterHiddenField("ID_USER_DELEGATOR", pageController.GetInt32HttpParameter("ID_USER_DELEGATOR"));
            pageController.RegisterHiddenField("ID_PROCESS_INST", pageController.GetInt32HttpParameter("ID_PROCESS_INST"));
            pageController.RegisterHiddenField("ID_ACTIVITY", pageController.GetInt32HttpParameter("ID_ACTIVITY"));
            pageController.RegisterHiddenField("ACTIVITY_NAME", pageController.GetHttpParameter("ACTIVITY_NAME"));
            pageController.RegisterHiddenField("SUPERUSER", pageController.GetHttpParameter("SUPERUSER"));
            pageController.RegisterHiddenField("QUERY", "WFCANVAS_PROCESS_INSTANCE");
            pageController.RegisterHiddenField("PARENT_ACTIVITY_ID");

            pageController.Write("</form>");
            pageController.Write("</body>");
            pageController.Write("</html>");
        }

        /// <summary>
        /// Writes the XPDL of process ID_PROCESS as the whole response after the graphical view
        /// check. The cleanup and the possible save are the same as in WfCanvas_GetXpdl, and single
        /// quotes become spaces before output.
        /// </summary>
        public static void WfCanvas_GetXpdlFromDB(PageController pageController)
        {
            bool xpdlNeedFix = false;
            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS");
            bool blnAuthorizedUser;

            if (pageController.IsDelegationMode)
                blnAuthorizedUser = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).HasProcessGraphicalViewAccess(idProcess);
            else
                blnAuthorizedUser = pageController.CurrentUserIdentity.HasProcessGraphicalViewAccess(idProcess);

            if (!blnAuthorizedUser)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ViewGraphicPagesErrorTitleSecurity"),
                    pageController.GetLabel("ViewGraphicPagesErrorMessageYouDoNotHaveAccessToTheGraphicalView"));

                return;
            }

            ProcessXpdlManager processXpdlManager = new ProcessXpdlManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            //REQUET
            XmlDocument xmlDoc = new XmlDocument();
            // LoadXml throws on malformed text, and no handler is present here, so such an error
            // leaves this method.
            var xpdlText = processWorkflowsManager.GetXpdl(idProcess);
            xmlDoc.LoadXml(xpdlText);

            // The xp prefix is bound to the XPDL 1.0 namespace; without it, the prefixed XPath
            // below could not match the namespaced elements.
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
            xmlNamespaceManager.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");

            // This selects every extended attribute named File under the data fields of every
            // workflow process in the package.
            XmlNodeList xmlNodeListFileData = xmlDoc.SelectNodes("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:DataFields/xp:DataField/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='File']", xmlNamespaceManager);
            // The matches are copied into a list before the loop, so removing nodes does not
            // change the sequence being enumerated.
            foreach (XmlNode xmlNodeFileData in xmlNodeListFileData.Cast<XmlNode>().ToList())
            {
                XmlNode parentXmlNodeFileData = xmlNodeFileData.ParentNode;

                // After the File attribute is taken out, its container is removed as well if it
                // has no child nodes and no attributes left. Only that second removal marks the
                // document for saving. A container holding only File is removed and saved; one
                // holding File and another attribute loses File in the output, but nothing is
                // saved.
                parentXmlNodeFileData.RemoveChild(xmlNodeFileData);

                if (parentXmlNodeFileData.ChildNodes.Count == 0 && parentXmlNodeFileData.Attributes.Count == 0)
                {
                    parentXmlNodeFileData.ParentNode.RemoveChild(parentXmlNodeFileData);
                    xpdlNeedFix = true;
                }
            }

            if (xpdlNeedFix)
            {
                // The conformance update runs on the cleaned document before saving, so both the
                // stored copy and the output carry its changes. This means a read request can
                // write to the database.
                processXpdlManager.UpdateXpdlForConformance(xmlDoc);

                processWorkflowsManager.SetXpdl(idProcess, xmlDoc.OuterXml);
            }

            // Every single quote in the whole XML becomes a space, in text and attribute values
            // alike. For example, "Manager's approval" becomes "Manager s approval".
            string xPdl = xmlDoc.OuterXml;
            xPdl = xPdl.Replace('\'', ' ');

            pageController.Write(xPdl);
        }


        /// <summary>
        /// Returns the cleaned XPDL of process ID_PROCESS as a string for WfCanvas_ShowRequest and
        /// WfCanvas_Show. It does no rights check of its own; both callers run
        /// HasProcessGraphicalViewAccess on the same ID_PROCESS first. It reads the id from the
        /// request, not from an argument.
        /// </summary>
        public static string WfCanvas_GetXpdl(PageController pageController)
        {
            bool xpdlNeedFix = false;
            int idProcess = pageController.GetInt32HttpParameter("ID_PROCESS");
            
            ProcessXpdlManager processXpdlManager = new ProcessXpdlManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            ProcessWorkflowsManager processWorkflowsManager = new ProcessWorkflowsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            
            //REQUEST
            XmlDocument xmlDoc = new XmlDocument();
            // Malformed stored text makes LoadXml throw, and the exception passes to the calling
            // page.
            var xpdlText = processWorkflowsManager.GetXpdl(idProcess);
            xmlDoc.LoadXml(xpdlText);

            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);
            xmlNamespaceManager.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");

            // The same File attributes are selected as in WfCanvas_GetXpdlFromDB, and the list is
            // snapshotted before any removal.
            XmlNodeList xmlNodeListFileData = xmlDoc.SelectNodes("//xp:WorkflowProcesses/xp:WorkflowProcess/xp:DataFields/xp:DataField/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='File']", xmlNamespaceManager);
            foreach (XmlNode xmlNodeFileData in xmlNodeListFileData.Cast<XmlNode>().ToList())
            {
                XmlNode parentXmlNodeFileData = xmlNodeFileData.ParentNode; 
                
                parentXmlNodeFileData.RemoveChild(xmlNodeFileData);

                // Only an emptied container marks the document for saving; a removed File
                // attribute with remaining siblings changes only the returned text.
                if (parentXmlNodeFileData.ChildNodes.Count == 0 && parentXmlNodeFileData.Attributes.Count == 0)
                {
                    parentXmlNodeFileData.ParentNode.RemoveChild(parentXmlNodeFileData);
                    xpdlNeedFix = true;
                }
            }

            // When a save is needed, the conformance update and SetXpdl run before the string is
            // returned, so the first view after a change stores the cleaned document.
            if (xpdlNeedFix)
            {
                processXpdlManager.UpdateXpdlForConformance(xmlDoc);

                processWorkflowsManager.SetXpdl(idProcess, xmlDoc.OuterXml);
            }

            string xPdl = xmlDoc.OuterXml;
            // Single quotes become spaces here too, so both diagram pages receive the same text as
            // WfCanvas_GetXpdlFromDB writes.
            return xPdl.Replace('\'', ' ');
        }
        
        /// <summary>
        /// Draws a process definition diagram without request data, after the same graphical view
        /// check used by the other handlers.
        /// </summary>
        public static void WfCanvas_Show(PageController pageController)
        {
            int lngProcessDefinitionId = pageController.GetInt32HttpParameter("ID_PROCESS");
            bool blnAuthorizedUser;

            if (pageController.IsDelegationMode)
                blnAuthorizedUser = ((WorkflowUserIdentity)pageController.DelegatedUserIdentity).HasProcessGraphicalViewAccess(lngProcessDefinitionId);
            else
                blnAuthorizedUser = pageController.CurrentUserIdentity.HasProcessGraphicalViewAccess(lngProcessDefinitionId);

            if (!blnAuthorizedUser)
            {
                pageController.WriteErrorMessage(
                    pageController.GetLabel("ViewGraphicPagesErrorTitleSecurity"),
                    pageController.GetLabel("ViewGraphicPagesErrorMessageYouDoNotHaveAccessToTheGraphicalView"));

                return;
            }

            // The header here is built with extra arguments, including "HTML 5", which the request
            // diagram page does not pass.
            pageController.BuildHtmlHeader(pageController.GetLabel("ProcessWorkflowPageTitle"), false, false, false, "HTML 5", false);

            // This label set stops at the exception tooltips. The jsCommonFolderPath variable is
            // declared in the same block, before the scripts load.
            pageController.Write("<script>");

            //Init Labels String
            pageController.Write("var LabelsHtml5 = new Array();");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipNameLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipNameLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipDescriptionLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipDescriptionLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipParticipantLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipParticipantLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipSubProcessNameLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipSubProcessNameLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipAssignTypeLabel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipAssignTypeLabel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkFlowHtml5ToolTipParticipantSystem\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkFlowHtml5ToolTipParticipantSystem")) + "\";");

            pageController.Write("LabelsHtml5[\"AssignTypePULL\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePULL")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_HUMAN\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_HUMAN")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_INITIATOR\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_INITIATOR")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_INITIATOR_MANAGER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_INITIATOR_MANAGER")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_REQUESTER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_REQUESTER")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_REQUESTER_MANAGER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_REQUESTER_MANAGER")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_AUTO_SYSTEM\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_AUTO_SYSTEM")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_MANUAL_BYACTION_ASSIGNEE\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_MANUAL_BYACTION_ASSIGNEE")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_MANUAL_BYCOORD\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_MANUAL_BYCOORD")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypePUSH_MANUAL_BYINITIATOR\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypePUSH_MANUAL_BYINITIATOR")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypeSAME_AS\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypeSAME_AS")) + "\";");
            pageController.Write("LabelsHtml5[\"AssignTypeSAME_AS_MANAGER\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("AssignTypeSAME_AS_MANAGER")) + "\";");


            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionTimeout\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionTimeout")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionCancel")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionError\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionError")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionErrorAssignment\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionErrorAssignment")) + "\";");
            pageController.Write("LabelsHtml5[\"ProcessWorkflowFlashToolTipExceptionDefault\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessWorkflowFlashToolTipExceptionDefault")) + "\";");
            
            pageController.Write("var jsCommonFolderPath = '" + pageController.JsCommonFolderPath + "';");

            pageController.Write("</script>");
            // The same styles and scripts load in the same order, with the version value, as in
            // WfCanvas_ShowRequest.
            pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/rappid.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
				pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/bpmn.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
				pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/common.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");
				pageController.Write("<link href=\"" + pageController.JsCommonFolderPath + "joint/css/portal.css?v=" + pageController.Version + "\" rel=\"stylesheet\" type=\"text/css\" />");

            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/lib/jquery.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/lib/lodash.min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/lib/backbone-min.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
				pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/rappid.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/config.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/customShapes.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/jointUtil.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/xpdl.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/generateDiagram.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
            pageController.Write("</head>");

            // As in the request page, the container and loading overlay come before bpmn.js.
            pageController.Write("<body>");
            pageController.Write("<div id=\"paper-container\" class=\"paper-container\"></div>");
            pageController.Write("<div id=\"divLoading\" style=\"position:absolute; top:0px; left:0px; background-color: #F8F8F8; opacity:0.60; width:100%; height:100%;\"><img id=\"AjaxUpdateImage\" style=\"width:40; height:40px; position:absolute; left:50%; top:50%; margin-left:-20px; margin-top:-20px;\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\"></div>");
            pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "joint/bpmn.js?v=" + pageController.Version + "\" type=\"text/javascript\" ></script>");

            //REQUEST
            string strXpdl = WfCanvas_GetXpdl(pageController);

            // The XPDL from WfCanvas_GetXpdl goes into this block; that call may save a cleaned
            // copy to the database.
            pageController.Write("<script type=\"text/javascript\">");

            // Escape closes #helpDialogWindow here, not the graph dialog closed by the request
            // page.
            pageController.Write(" $(document).keyup(function (e) {");
            pageController.Write("      if (e.which == 27) {");
            pageController.Write("          parent.$('#helpDialogWindow').dialog('close');");
            pageController.Write("      }");
            pageController.Write("  });");

            pageController.Write("var isMobile = false;");

            // Mobile detection works exactly as on the request page.
            if (pageController.Request.Browser.IsMobileDevice)
            {
                pageController.Write("isMobile = true;");
            }

            pageController.Write("var xmlDoc = wfd.xpdl.loadXMLString(" + Encoder.JavaScriptEncode(strXpdl) + ");");
            // This passes false as the second argument and no follow-up array, so no late marks or
            // activity data are shown.
            pageController.Write("wfd.draw.generateDiagramFromXML(xmlDoc, false, isMobile, true);");
            
            // The zoom functions come after the drawing call but are function declarations, so
            // JavaScript hoists them within this script block. They carry the same names the outer
            // follow-up page calls.
            pageController.Write("function wfCanvasZoomMore(){");
            pageController.Write("  wfd.util.zoomIn();");
            pageController.Write("}");

            pageController.Write("function wfCanvasZoomLess(){");
            pageController.Write("  wfd.util.zoomOut();");
            pageController.Write("}");
            pageController.Write("</script>");

            pageController.Write("</body> ");
            pageController.Write("</html> ");
        }

    }
}
