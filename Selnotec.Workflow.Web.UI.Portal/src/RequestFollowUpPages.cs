/*
 * Renders three server-side portal pages for following a workflow request, each writing HTML and
 * inline JavaScript straight through the PageController it is given. ProcessInstanceForm builds
 * the full follow-up card: it may first redirect to the user's next action after an activity
 * closes, then resolves the viewer's role, prints the request header, associated data, action
 * lists and history, and ends with the hidden forms its scripts post. Its Delete and Cancel
 * buttons post ACTION=DELETE or ACTION=ABORT, which ProcessInstanceCancelOrDelete checks again
 * against the same role rules before calling WorkflowsManager and redirecting. ProcessInstanceData
 * writes a popup that lists only the request's associated data. All three use the delegated
 * identity instead of the signed-in one whenever delegation mode is on.
 */
using System;
using System.Collections;
using System.Data;
using Microsoft.Security.Application;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Portal
{
	/// <summary>
	/// Holds only static page builders; each takes the PageController for the current HTTP request,
	/// reads its parameters and writes the response markup, so no state is kept between calls.
	/// </summary>
	public class RequestFollowUpPages
	{
		/// <summary>
		/// Bit flags packed into the integer returned by GetProcessSupervisorAccessRights; each
		/// right is tested with a bitwise AND, so the values must stay distinct powers of two. For
		/// example rights 6 (CancelRequest plus ViewStatistic) AND 2 gives 2, which
		/// Convert.ToBoolean turns into true. In this class only CancelRequest is tested.
		/// </summary>
		private enum SupervisorRights
		{
			ReassignAction = 1,
			CancelRequest = 2,
			ViewStatistic = 4
		}

		#region ProcessInstanceCancelOrDelete
		/// <include file='API_PortalWebUI_doc.xml' path='PortalWebUI/funcs[@name="RequestFollowUp.ProcessInstanceCancelOrDelete [API Portal]"]/*'/>
		//---------------------------------------------------
		public static void ProcessInstanceCancelOrDelete(PageController pageController)
		{

			// bAdministrator ends up true for any of the three elevated roles (administrator,
			// process manager, request supervisor), while bIsAdministrator stays true only for a
			// real administrator, which the delete rule below depends on.
			bool bAdministrator = false;
			bool bIsAdministrator = false;
			bool bIsRequestSupervisor = false;
			// Set only for a request supervisor whose process rights include the CancelRequest
			// bit.
			bool bSupervisorCancelAccess = false;
			bool bCancellable;

			// -1 is the fallback for missing integer parameters; FILTER_PROCESSID and
			// ID_USER_DELEGATOR are only carried into the redirect so the next page keeps its
			// filter and delegation context.
			int iFilteredProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			int iInstanceProcess = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
			// Either SUPERUSER=Y or U=Y asks for elevated mode; this is only what the client sent,
			// and it is checked against the identity's roles further down.
			bool bSuperUser = pageController.GetHttpParameter("SUPERUSER", String.Empty) == "Y" || pageController.GetHttpParameter("U", String.Empty) == "Y";
			// When BACKURL_CANCEL is empty the method ends with a self-submitting form to the
			// welcome page instead of a script redirect.
			string sBackUrlCancel = pageController.GetHttpParameter("BACKURL_CANCEL", String.Empty);
			int iUserDelegator = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
			string sAction = pageController.GetHttpParameter("ACTION", String.Empty);
			// Reads the Y/N value that the ProcessAbort script on the follow-up card writes into
			// NOTIFY_PARTICIPANT; any other value, including a missing one, means no notification.
			bool notifyParticipant = pageController.GetHttpParameter("NOTIFY_PARTICIPANT") == "Y";
			// Names the JavaScript window or frame object whose location is replaced; empty means
			// the parent document is navigated.
			string sBackTargetCancel = pageController.GetHttpParameter("BACKTARGET_CANCEL", String.Empty);

			// instanciations
			//----------------
			RequestsFollowUpManager oRequestsFollowUpManager = new RequestsFollowUpManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			WorkflowsManager oWorkflowsManager = new WorkflowsManager(pageController.Settings);
			// Delegation mode acts for the delegator, so the user ID given to IsRequestCancellable
			// and every role check below use DelegatedUserIdentity instead of the signed-in user.
			int lngUserId = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId;

			// default header and title
			//-------------------------
			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), true);

			// body
			pageController.Write("<body class=\"Portal\">");

			// Loads the request; its WFPROCESS_INST table is read at row 0 for every field below,
			// which is only valid after the empty check that follows.
			DataSet oRequestDS = oRequestsFollowUpManager.GetRequestWithSubProcess(iInstanceProcess);

			// check if there is no record
			if (oRequestDS.Tables["WFPROCESS_INST"].Rows.Count == 0)
			{
				// An unknown ID_PROCESS_INST, including the -1 default, stops here with a
				// not-found message and performs no action.
				pageController.WriteErrorMessage(pageController.GetLabel("ProcessInstanceFormErrorTitleIncorrectRequest"), pageController.GetLabel("ProcessInstanceFormErrorMessagePart1TheRequestNumber") + iInstanceProcess + " " + pageController.GetLabel("ProcessInstanceFormErrorMessagePart2WasNotFound"));
				return;
			}

			// retrieve values from the database
			bool bTestProcess = DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "TEST", String.Empty).Equals("Y");
			// ID_PROCESS is the process definition that the manager and participant checks are
			// made against, while iInstanceProcess identifies the single request and is used for
			// the supervisor and acted-in checks.
			int iIdProcess = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_PROCESS", -1);
			// Only requests whose state is exactly 'open' can be cancelled below.
			bool bOpenInstance = DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_STATE", String.Empty).Equals("open");
			// A request with a parent instance is a sub request; sub requests can never be deleted
			// here.
			bool bIsteologyProcess = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_PARENTPROCESS_INST", -1) != -1;
			// The requester's ID is passed to IsRequestCancellable together with the acting user's
			// ID.
			int iIdUserRequester = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_USER_REQUESTER", -1);

			// Without an explicit flag, elevated mode is switched on automatically for
			// administrators, process managers and supervisors of this request, so they can act
			// from a plain link.
			if (!bSuperUser)
			{
				bSuperUser = pageController.IsDelegationMode
					? (pageController.DelegatedUserIdentity.IsAdministrator || pageController.DelegatedUserIdentity.IsMemberOfProcessManager(iIdProcess) || pageController.DelegatedUserIdentity.IsRequestSupervisor(iInstanceProcess))
					: (pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsMemberOfProcessManager(iIdProcess) || pageController.CurrentUserIdentity.IsRequestSupervisor(iInstanceProcess));
			}

			// Resolves the role in the order administrator, process manager, request supervisor
			// and stops at the first one held; each later check runs only when the earlier ones
			// failed. For example a process manager gets bAdministrator true and bIsAdministrator
			// false, and the supervisor check is never made.
			if (bSuperUser)
			{
				bIsAdministrator = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsAdministrator : pageController.CurrentUserIdentity.IsAdministrator;
				bAdministrator = bIsAdministrator;
				if (!bAdministrator)
				{
					bAdministrator = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessManager(iIdProcess) : pageController.CurrentUserIdentity.IsMemberOfProcessManager(iIdProcess);
					if (!bAdministrator)
					{
						bIsRequestSupervisor = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsRequestSupervisor(iInstanceProcess) : pageController.CurrentUserIdentity.IsRequestSupervisor(iInstanceProcess);
						bAdministrator = bIsRequestSupervisor;
						// Supervisors get cancel rights from the CancelRequest bit of their
						// process rights; for example rights 5 AND 2 gives 0, so that supervisor
						// cannot cancel through this flag and falls back to IsRequestCancellable.
						if (bIsRequestSupervisor)
							bSupervisorCancelAccess = Convert.ToBoolean(((pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.GetProcessSupervisorAccessRights(iIdProcess) : pageController.CurrentUserIdentity.GetProcessSupervisorAccessRights(iIdProcess)) & (int)SupervisorRights.CancelRequest));
					}
				}
			}

			// Elevated mode was asked for, possibly through the URL, but the identity holds none
			// of the three roles, so the request is refused before any action.
			if (bSuperUser && !bAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ProcessInstanceFormErrorMessageYouAreNotAParticipantOfTheRequest", iInstanceProcess));
				return;
			}

			// Normal users must have acted in the request; in delegation mode the delegator must
			// also be a participant of the process, checked first.
			if (!bAdministrator)
			{
				if (pageController.IsDelegationMode && !pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iIdProcess))
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ProcessInstanceFormErrorMessageYouAreNotAParticipantOfTheRequest", iInstanceProcess));
					return;
				}
				if (!(pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.HasActedInRequest(iInstanceProcess) : pageController.CurrentUserIdentity.HasActedInRequest(iInstanceProcess)))
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ProcessInstanceFormErrorMessageYouAreNotAParticipantOfTheRequest", iInstanceProcess));
					return;
				}
			}

			// Deletion is never allowed for sub requests. Otherwise any test request may be
			// deleted, and a real one only in elevated mode by an administrator, or by a manager
			// or supervisor when EngineAllowManagerToDeleteRealProcessInstances is on. Since &&
			// binds tighter than ||, it reads !sub && (test || (superuser && (admin || setting))).
			bool bIsAdministratorForDeleteDone = !bIsteologyProcess && (bTestProcess || bSuperUser && (bIsAdministrator || pageController.EngineAllowManagerToDeleteRealProcessInstances));

			// A supervisor may cancel only with the CancelRequest bit or when IsRequestCancellable
			// allows it; administrators and process managers may always cancel while the request
			// is open. Closed requests are never cancellable.
			if (bIsRequestSupervisor)
			{
				bCancellable = bOpenInstance && (bSupervisorCancelAccess || oRequestsFollowUpManager.IsRequestCancellable(iInstanceProcess, iIdUserRequester, lngUserId));
			}
			else
			{
				bCancellable = bOpenInstance && (bAdministrator || oRequestsFollowUpManager.IsRequestCancellable(iInstanceProcess, iIdUserRequester, lngUserId));
			}

			// Any ACTION other than ABORT or DELETE, including an empty one, changes nothing and
			// goes straight to the redirect.
			switch (sAction)
			{
				case "ABORT":
				{
					try
					{
						// The rights computed above decide here, so posting ACTION=ABORT without
						// the Cancel button having been shown still fails for a user without
						// rights.
						if (bCancellable)
						{
							// The same identity used for the role checks is handed to the cancel
							// call.
							Selnotec.Workflow.Security.WorkflowUserIdentity identity = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity;
							// bAdministrator and the notification choice are passed through, with
							// 'CANCEL' as a fixed code string; the remaining false and null
							// arguments are literals.
							oWorkflowsManager.CancelRequest(iInstanceProcess, identity, bAdministrator, notifyParticipant, false, "CANCEL", null);
						}
						else
						{
							// A refused cancel writes a security error and skips the redirect.
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ProcessInstanceCancellationNotAuthorized"));
							return;
						}
					}
					catch (WorkflowException e)
					{
						// Only WorkflowException is caught; its message is shown and the redirect
						// is skipped so the user sees why the cancel failed.
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), e.Message, e);
						return;
					}
					break;
				}

				case "DELETE":
				{
					// DeleteRequest is given CurrentUserIdentity, the signed-in user, in every
					// mode.
					if (bIsAdministratorForDeleteDone)
						oWorkflowsManager.DeleteRequest(iInstanceProcess, pageController.CurrentUserIdentity);
					else
					{
						// A refused delete writes a security error and skips the redirect.
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ProcessInstanceDeletionNotAuthorized"));
						return;
					}
					break;
				}
			}

			// With a back URL the client is sent away by script; the fallback location points to
			// the request card after an abort and to the welcome page after a delete or no action.
			if (!String.IsNullOrEmpty(sBackUrlCancel))
			{
				// Example: ABORT on request 42 with filter 3 and delegator -1 gives
				// ScriptPath?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&ID_PROCESS_INST=42&FILTER_PROCESSID=3&ID_USER_DELEGATOR=-1;
				// the inner pair is not URL-encoded, so ID_PROCESS_INST arrives as its own query
				// parameter.
				string sLocation = String.Format("{0}?QUERY=CONTEXT&REQUEST_QUERY={1}&FILTER_PROCESSID={2}&ID_USER_DELEGATOR={3}", pageController.ScriptPath, ((sAction == "ABORT") ? String.Format("PROCESS_INSTANCE_FORM&ID_PROCESS_INST={0}", iInstanceProcess) : "WELCOME"), iFilteredProcess, iUserDelegator);

				pageController.Write("<script>");
				if (!String.IsNullOrEmpty(sBackTargetCancel))
				{
					// The target name is JavaScript-encoded, and the URL goes through
					// Helper.GetSanitizedUrl with sLocation as the second argument, before both
					// are placed into the script.
					pageController.Write(Encoder.JavaScriptEncode(sBackTargetCancel, false) + ".location.href=\"" + Helper.GetSanitizedUrl(sBackUrlCancel, sLocation) + "\";");
				}
				else
				{
					// Without a target the parent document is navigated, so the redirect reaches
					// the enclosing page when this one runs in a frame.
					pageController.Write("parent.document.location.href=\"" + Helper.GetSanitizedUrl(sBackUrlCancel, sLocation) + "\";");
				}
				pageController.Write("</script>");
				
			}
			else
			{
				// default form for back to home page
				//-----------------------------------
				pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
				// The hidden fields make the self-posting form return to the welcome view with the
				// same process filter and delegator.
				pageController.RegisterHiddenField("QUERY", "WELCOME");
				pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
				pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
				pageController.Write("</form>");

				// javascript for send the filter refresh page with back to home page, ready to be used
				//--------------------------------------------------------------------------------------
				pageController.Write("<script type=\"text/javascript\">");
				// Inside a frame whose id contains HomeViewPopup the frame reloads its own src;
				// everywhere else the FORM_REDIR form is posted.
				pageController.Write("if (window.frameElement != undefined && window.frameElement.id.indexOf(\"HomeViewPopup\") > -1){");
				pageController.Write("    window.location = window.frameElement.src;");
				pageController.Write("}");
				pageController.Write("else {");
				pageController.Write("    document.getElementById('FORM_REDIR').submit();");
				pageController.Write("}");
				pageController.Write("</script>");
			}

			// Closes the body written above; the early error returns do not reach this line.
			pageController.Write("</body></html>");

			// destructions
			oRequestDS.Dispose();
		}
		#endregion

		#region ProcessInstanceForm
		//-----------------------------------------------------
		/// <include file='API_PortalWebUI_doc.xml' path='PortalWebUI/funcs[@name="RequestFollowUp.ProcessInstanceForm [API Portal]"]/*'/>
		public static void ProcessInstanceForm(PageController pageController)
		{
			// sIcon is reused: first for the status CSS class, then for the time-limit class.
			string sIcon = null;				// icon name
			// Collects the activity instance IDs listed in the sub request, to-do, team and
			// to-assign sections as 'id,' pieces and is then passed to GetOtherActionToDo; it
			// stays null when none were listed. For instances 12 and 15 it becomes '12,15,'.
			string sInstanceNumber = null;
			string sActivityName;
			// sDateLimit, dtDateOpen, sDescription and sActivityName are overwritten for every row
			// of every list below.
			string sDateLimit;
			int iInstanceActivity;
			int iDataCount = 0;
			int iProcessInstance;
			bool bIsAdministratorOfParentProcess = false;
			// True when the user is in normal mode but holds a role that would allow switching to
			// elevated mode; it is only computed in normal mode.
			bool bAdministratorOrManagerForSwitch = false;
			DateTime dtDateOpen;
			DataView dtvOtherActionsToDoDDV;
			// One variable is reused for every user lookup on the page and disposed once at the
			// end.
			DataSet oProcessDefinitionsDesignManagerDS = null;
			DataSet oNextActionsToDoDS = null;
			DataSet dsTeamNextActionsToDoDS = null;
			DataSet oNextActionsAssignDS = null;
			DataSet oOtherActionsToDoDS = null;
			// Result of GenerateProcessDataList; it stays null when the request has no associated
			// data rows.
			Hashtable htResult = null;

			// Fetched before any output and written later into the hidden field WFGEN_CSRF_TOKEN
			// right after the body opens.
			string token = pageController.GetDalviVioCsrfToken(true); // get the CSRF token

			// Parameters
			//-----------
			int iFilteredProcess = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			int iInstanceProcess = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
			int iUserDelegator = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
			// Y makes the page open the graphical follow-up as soon as the document is ready.
			string sAuthorizationShowGraphPopup = pageController.GetHttpParameter("SHOW_GRAPH_DIALOG", "N");
			bool bSuperUser = pageController.GetHttpParameter("SUPERUSER", String.Empty).Equals("Y") || pageController.GetHttpParameter("U", String.Empty).Equals("Y");
			// When the portal opens actions by launching their application (APP_LAUNCH), normal
			// users get run links that post FORM_ACTIVITY_RUN to APPLICATION_START; elevated users
			// always get the action form instead.
			bool bHideRunAction = !bSuperUser && pageController.PortalActivityOnClickAction.Equals("APP_LAUNCH");
			// APPLICATION_COMPLETE and ACTIVITY_INSTANCE_ACTION mean an action was just finished
			// and trigger the redirects below; REQUEST_QUICK_SEARCH allows automatic elevated mode
			// further down.
			string sQueryFrom = pageController.GetHttpParameter("QUERY_FROM", String.Empty);

			// instanciations
			//---------------
			RequestsFollowUpManager oRequestsFollowUpManager = new RequestsFollowUpManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			ActionFollowUpManager oActionFollowUpManager = new ActionFollowUpManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			// The Collaboration edition hides the Delete and Cancel buttons; a missing
			// LicenseProperties counts as another edition.
			bool bLicence_Edition_Collaboration = pageController.LicenseProperties != null && pageController.LicenseProperties.Edition == LicenseProperties.Editions.Collaboration;
			int lngUserId = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId;
			// Passed to every Helper.CallingCard call on the page.
			bool bCallingCard = pageController.PortalEnableCallingCard;

			// After an action is finished, unless the close setting ends in _FORCE, the page first
			// looks for the same user's next action on this request and opens it directly. With a
			// _FORCE value this block is skipped and only the list and home redirects below apply.
			if ((sQueryFrom.Equals("APPLICATION_COMPLETE") || sQueryFrom.Equals("ACTIVITY_INSTANCE_ACTION")) && !pageController.PortalActivityOnCloseAction.EndsWith("_FORCE"))
			{
				// review the next assignation or todo
				int lngIDActivity = -1;

				if (pageController.PortalActivityOnCloseAction == "REQUEST_FORM" || pageController.PortalActivityOnCloseAction == "TODO_LIST" ||
					pageController.PortalActivityOnCloseAction == "HOME_COLLAPSE" || pageController.PortalActivityOnCloseAction == "HOME_TODO_EXPAND" ||
					pageController.PortalActivityOnCloseAction.EndsWith("_EXCEPT_TOASSIGN"))
				{
					// Only the first key of the KeyedList is used, so with several candidates the
					// first in list order wins.
					KeyedList olNextActionsToAssign = oRequestsFollowUpManager.GetRequestNextActionsToAssign(lngUserId, iInstanceProcess);
					if (olNextActionsToAssign.Count != 0)
						lngIDActivity = DataAccess.GetInt32FieldValue(Convert.ToInt32(olNextActionsToAssign.Keys[0].ToString()), -1);
				}
				// Each later lookup runs only when the earlier ones found nothing, which gives the
				// order to-assign, to-do, team to-do.
				if (lngIDActivity == -1)
				{
					if (pageController.PortalActivityOnCloseAction == "REQUEST_FORM" || pageController.PortalActivityOnCloseAction == "TODO_LIST" ||
						pageController.PortalActivityOnCloseAction == "HOME_COLLAPSE" || pageController.PortalActivityOnCloseAction == "HOME_TODO_EXPAND" ||
						pageController.PortalActivityOnCloseAction.EndsWith("_EXCEPT_TODO"))
					{
						KeyedList olNextActionsToDo = oRequestsFollowUpManager.GetRequestNextActionsToDo(lngUserId, iInstanceProcess);
						if (olNextActionsToDo.Count != 0)
							lngIDActivity = DataAccess.GetInt32FieldValue(Convert.ToInt32(olNextActionsToDo.Keys[0].ToString()), -1);
					}
				}
				if (lngIDActivity == -1)
				{
					// Team actions are looked up only for the four plain values, never for the
					// _EXCEPT_ variants; PortalDisplayAssignedTeamAction is passed through to the
					// query.
					if (pageController.PortalActivityOnCloseAction == "REQUEST_FORM" || pageController.PortalActivityOnCloseAction == "TODO_LIST" ||
						pageController.PortalActivityOnCloseAction == "HOME_COLLAPSE" || pageController.PortalActivityOnCloseAction == "HOME_TODO_EXPAND")
					{
						KeyedList olNextActionsTeamToDo = oRequestsFollowUpManager.GetRequestNextTeamActionsTodo(lngUserId, iInstanceProcess, pageController.PortalDisplayAssignedTeamAction);
						if (olNextActionsTeamToDo.Count != 0)
							lngIDActivity = DataAccess.GetInt32FieldValue(Convert.ToInt32(olNextActionsTeamToDo.Keys[0].ToString()), -1);
					}
				}

				// A found action is opened by posting ACTIVITY_INSTANCE_FORM for it, keeping
				// SUPERUSER when set, and the method returns before the card is written.
				if (lngIDActivity != -1)
				{
					// A minimal document is written instead of the normal header because it only
					// carries the redirect form.
					pageController.Write("<html><body>");

					// default form
					//-------------
					pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
					pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_FORM");
					pageController.RegisterHiddenField("ID_PROCESS_INST", iInstanceProcess);
					pageController.RegisterHiddenField("ID_ACTIVITY_INST", lngIDActivity);
					// ID_APPLICATION is sent empty.
					pageController.RegisterHiddenField("ID_APPLICATION", String.Empty);

					if (bSuperUser)
						pageController.RegisterHiddenField("SUPERUSER", "Y");

					pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
					pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
					pageController.Write("</form>");

					// javascript for send the filter refresh page with back to home page, ready to be used
					//-------------------------------------------------------------------------------------
					pageController.Write("<script type=\"text/javascript\">");
					// Same frame check as on the cancel page: a HomeViewPopup frame reloads its
					// src instead of posting.
					pageController.Write("if (window.frameElement != undefined && window.frameElement.id.indexOf(\"HomeViewPopup\") > -1){");
					pageController.Write("    window.location = window.frameElement.src;");
					pageController.Write("}");
					pageController.Write("else {");
					pageController.Write("    document.getElementById('FORM_REDIR').submit();");
					pageController.Write("}");
					pageController.Write("</script>");
					pageController.Write("</body></html>");
					return;
				}
			}

			if ((sQueryFrom.Equals("APPLICATION_COMPLETE") || sQueryFrom.Equals("ACTIVITY_INSTANCE_ACTION")) && pageController.PortalActivityOnCloseAction.StartsWith("TODO_LIST"))
			{
				pageController.Write("<html><body>");

				// default form
				//-------------
				pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
				// ID_STATE=open asks the action list for open actions.
				pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_LIST");
				pageController.RegisterHiddenField("ID_STATE", "open");
				pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
				pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
				pageController.Write("</form>");

				// javascript for send the filter refresh page with back to home page, ready to be used
				//--------------------------------------------------------------------------------------
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("if (window.frameElement != undefined && window.frameElement.id.indexOf(\"HomeViewPopup\") > -1){");
				pageController.Write("    window.location = window.frameElement.src;");
				pageController.Write("}");
				pageController.Write("else {");
				pageController.Write("    document.getElementById('FORM_REDIR').submit();");
				pageController.Write("}");
				pageController.Write("</script>");
				pageController.Write("</body></html>");
				return;
			}
			else if ((sQueryFrom.Equals("APPLICATION_COMPLETE") || sQueryFrom.Equals("ACTIVITY_INSTANCE_ACTION")) && pageController.PortalActivityOnCloseAction.StartsWith("HOME_COLLAPSE"))
			{
				pageController.Write("<html><body>");

				// default form
				//-------------
				pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
				pageController.RegisterHiddenField("QUERY", "WELCOME");
				pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
				pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
				pageController.RegisterHiddenField("TODO_EXPAND", "N");
				pageController.Write("</form>");

				// javascript for send the filter refresh page with back to home page, ready to be used
				//-------------------------------------------------------------------------------------
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("if (window.frameElement != undefined && window.frameElement.id.indexOf(\"HomeViewPopup\") > -1){");
				pageController.Write("    window.location = window.frameElement.src;");
				pageController.Write("}");
				pageController.Write("else {");
				pageController.Write("    document.getElementById('FORM_REDIR').submit();");
				pageController.Write("}");
				pageController.Write("</script>");
				pageController.Write("</body></html>");
				return;
			}
			else if ((sQueryFrom.Equals("APPLICATION_COMPLETE") || sQueryFrom.Equals("ACTIVITY_INSTANCE_ACTION")) && pageController.PortalActivityOnCloseAction.StartsWith("HOME_TODO_EXPAND"))
			{
				pageController.Write("<html><body>");

				// default form
				//-------------
				pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
				pageController.RegisterHiddenField("QUERY", "WELCOME");
				pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
				pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
				pageController.RegisterHiddenField("TODO_EXPAND", "Y");
				pageController.Write("</form>");

				// javascript for send the filter refresh page with back to home page, ready to be used
				//-------------------------------------------------------------------------------------
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("if (window.frameElement != undefined && window.frameElement.id.indexOf(\"HomeViewPopup\") > -1){");
				pageController.Write("    window.location = window.frameElement.src;");
				pageController.Write("}");
				pageController.Write("else {");
				pageController.Write("    document.getElementById('FORM_REDIR').submit();");
				pageController.Write("}");
				pageController.Write("</script>");
				pageController.Write("</body></html>");
				return;
			}
			else if ((sQueryFrom.Equals("APPLICATION_COMPLETE") || sQueryFrom.Equals("ACTIVITY_INSTANCE_ACTION")) && pageController.PortalActivityOnCloseAction.StartsWith("HOME_REQUEST_INPROGRESS_EXPAND"))
			{
				pageController.Write("<html><body>");

				// default form
				//-------------
				pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
				pageController.RegisterHiddenField("QUERY", "WELCOME");
				pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
				pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
				// Plain HOME_REQUEST_INPROGRESS_EXPAND is not among the values that trigger a
				// next-action lookup, so after a finished action it always lands here and asks for
				// the in-progress requests expanded.
				pageController.RegisterHiddenField("REQUEST_INPROGRESS_EXPAND", "Y");
				pageController.Write("</form>");

				// javascript for send the filter refresh page with back to home page, ready to be used
				//-------------------------------------------------------------------------------------
				pageController.Write("<script type=\"text/javascript\">");
				pageController.Write("if (window.frameElement != undefined && window.frameElement.id.indexOf(\"HomeViewPopup\") > -1){");
				pageController.Write("    window.location = window.frameElement.src;");
				pageController.Write("}");
				pageController.Write("else {");
				pageController.Write("    document.getElementById('FORM_REDIR').submit();");
				pageController.Write("}");
				pageController.Write("</script>");
				pageController.Write("</body></html>");
				return;
			}

			// default header and title
			//-------------------------
			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, true, true, "HTML 5", false, true, true, "requestfollowup");

			// The Version value is appended as a query string to the dialog script and stylesheet
			// URLs.
			pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
			pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");

			pageController.Write("<script type=\"text/javascript\">");
			// Labels holds texts that client scripts look up by key.
			pageController.Write("var Labels = [];");

			// Labels go through StringsHelper.FormatUnicodeStringToHexa before being placed inside
			// a double-quoted JavaScript literal.
			pageController.Write("Labels[\"ProcessInstanceFormFollowUpCardGraphicalFollowup\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessInstanceFormFollowUpCardGraphicalFollowup")) + "\";");
			pageController.Write("Labels[\"HelperWinHelpHelp\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HelperWinHelpHelp")) + "\";");

			//---------------------------------------------------------------
			pageController.Write("function edit(lngID_ACTIVITY_INST) {");
			// edit() opens an action's form by posting FORM_ACTIVITY with the activity instance,
			// copying the comment list's sort field, order and expand state when that list is on
			// the page, so they survive the round trip.
			pageController.Write("  document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
			pageController.Write("  if (document.getElementById('CommentsListSortBy') != null) {");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').SORT_BY.value = document.getElementById('CommentsListSortBy').value;");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').SORT_ORDER.value = document.getElementById('CommentsListSortOrder').value;");
			pageController.Write("    document.getElementById('FORM_ACTIVITY').EXPAND_COMMENTS.value = document.getElementById('CommentsListExpandView').value;");
			pageController.Write("  }");
			pageController.Write("  document.getElementById('FORM_ACTIVITY').submit();");
			pageController.Write("}");

			//---------------------------------------------------------------------------
			pageController.Write("function editFromGraphical(lngID_PROCESS_INST, lngID_ACTIVITY_INST)");
			pageController.Write("{");
			// Lets the graphical follow-up open an action of another request by rewriting
			// ID_PROCESS_INST as well.
			pageController.Write("      document.getElementById('FORM_ACTIVITY').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
			pageController.Write("      document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
			pageController.Write("      document.getElementById('FORM_ACTIVITY').submit();");
			pageController.Write("}");

			//-----------------------------------------------------------------
			pageController.Write("function downloadFile(idReldata, idDataset, numValue, isAttachment, target) {");
			// downloadFile fills FORM_DOWNLOAD and posts it into whatever window or frame name is
			// passed as target.
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').ID_RELDATA.value=idReldata;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').ID_DATASET.value=idDataset;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').NUM_VALUE.value=numValue;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').ATTACHMENT.value=isAttachment;");
			pageController.Write("	  document.getElementById('FORM_DOWNLOAD').target=target;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').submit();");
			pageController.Write("}");

			//------------------------------------------------
			pageController.Write("function ProcessAbort() {");
			// ProcessAbort asks for confirmation, then posts FORM_ACTIVITY with
			// QUERY=PROCESS_INSTANCE_CANCEL and ACTION=ABORT, the value
			// ProcessInstanceCancelOrDelete switches on.
			pageController.Write("      $.confirm(");
			// This prompt is escaped with Helper.ReplaceJs, while the other texts in the script
			// use FormatUnicodeStringToHexa.
			pageController.Write("          \"" + Helper.ReplaceJs(pageController.GetLabel("ProcessInstanceFormJavaScriptPromptDoYouConfirmTheRequestCancellation")) + "\", ");
			pageController.Write("          \"" + Helper.ReplaceJs(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\", ");
			pageController.Write("          function(){  ");
			pageController.Write("                  document.getElementById('FORM_ACTIVITY').QUERY.value='PROCESS_INSTANCE_CANCEL';");
			pageController.Write("                  document.getElementById('FORM_ACTIVITY').ACTION.value='ABORT';");
			// Decided on the server while the page is built: only when IsNotifyRequesterOnClosure
			// is true does the user get a second Yes/No question, whose answer becomes
			// NOTIFY_PARTICIPANT Y or N. Otherwise the form is posted with NOTIFY_PARTICIPANT left
			// empty, which the cancel page reads as no.
			if (oActionFollowUpManager.IsNotifyRequesterOnClosure(iInstanceProcess))
			{
				pageController.Write("              confirmNoYes(");
				pageController.Write("                  \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessInstanceFormJavaScriptPromptDoYouWantToNotifyTheParticipantsOfTheOngoingActions")) + "\", ");
				pageController.Write("                  \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\", ");
				pageController.Write("                  function(){  ");
				pageController.Write("                      document.getElementById('FORM_ACTIVITY').NOTIFY_PARTICIPANT.value='Y';");
				pageController.Write("                      document.getElementById('FORM_ACTIVITY').submit();");
				pageController.Write("                  },");
				pageController.Write("                  function(){  ");
				pageController.Write("                      document.getElementById('FORM_ACTIVITY').NOTIFY_PARTICIPANT.value='N';");
				pageController.Write("                      document.getElementById('FORM_ACTIVITY').submit();");
				pageController.Write("                  }");
				pageController.Write("              ); ");
			}
			else
			{
				pageController.Write("          document.getElementById('FORM_ACTIVITY').submit();");
			}
			pageController.Write("          },");
			// Declining the first confirmation posts nothing.
			pageController.Write("          function(){ return false; } ");
			pageController.Write("      ); ");
			pageController.Write("}");

			//-----------------------------------------
			pageController.Write("function editRequest(id) {");
			// editRequest opens an 800x600 scrollable window named WinRequest and posts
			// FORM_REQUEST into it.
			pageController.Write("	openWin('','WinRequest',800,600,true);");
			pageController.Write("    document.getElementById('FORM_REQUEST').target='WinRequest';");
			pageController.Write("    document.getElementById('FORM_REQUEST').submit();");
			pageController.Write("}");

			// ProcessDelete posts the same form with ACTION=DELETE after a single confirmation; no
			// notification question is asked.
			pageController.Write("function ProcessDelete() {");
			pageController.Write("      $.confirm(");
			pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessInstanceFormJavaScriptPromptDoYouConfirmTheRequestDeletion")) + "\", ");
			pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "\", ");
			pageController.Write("          function(){  ");
			pageController.Write("              document.getElementById('FORM_ACTIVITY').QUERY.value='PROCESS_INSTANCE_CANCEL';");
			pageController.Write("              document.getElementById('FORM_ACTIVITY').ACTION.value='DELETE';");
			pageController.Write("              document.getElementById('FORM_ACTIVITY').submit();");
			pageController.Write("          },");
			pageController.Write("          function(){ return false; } ");
			pageController.Write("      ); ");
			pageController.Write("}");

			pageController.Write("function run(lngID_ACTIVITY_INST) {");
			// run() is written in one of two forms depending on bHideRunAction: APPLICATION_START
			// through FORM_ACTIVITY_RUN, or the action form through FORM_ACTIVITY.
			if (bHideRunAction)
			{
				pageController.Write("    document.getElementById('FORM_ACTIVITY_RUN').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
				pageController.Write("    document.getElementById('FORM_ACTIVITY_RUN').submit();");
			}
			else
			{
				pageController.Write("    document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
				pageController.Write("    document.getElementById('FORM_ACTIVITY').submit();");
			}
			pageController.Write("}");

			//------------------------------------------------
			pageController.Write("function editSub(lngID_PROCESS_INST) {");
			// editSub opens another request's card by posting FORM_PROCESS with that instance ID.
			pageController.Write("    document.getElementById('FORM_PROCESS').ID_PROCESS_INST.value=lngID_PROCESS_INST;");
			pageController.Write("    document.getElementById('FORM_PROCESS').submit();");
			pageController.Write("}");
			// openWin centres a popup: for a 1920x1080 screen and an 800x600 window, left is
			// 1920/2 - 400 = 560 and top is 1080/2 - 300 = 240. For the old agents tested here the
			// coordinates stay undefined.
			pageController.Write("function openWin(url,name,lngWidth,lngHeight,bScroll) {");
			pageController.Write("	var xCoord;");
			pageController.Write("	var yCoord;");
			pageController.Write("	var strAgent=navigator.userAgent;");
			pageController.Write("	if (strAgent.indexOf('Mozilla/3')==-1 && strAgent.indexOf('MSIE 3')==-1)");
			pageController.Write("	{");
			pageController.Write("		xCoord=(screen.width/2 - (lngWidth/2));");
			pageController.Write("		yCoord=(screen.height/2 - (lngHeight/2));");
			pageController.Write("	}");
			pageController.Write("	oPopUp=open(url,name,'top='+ yCoord +',left='+ xCoord +',directories=no,status=no,menubar=no,scrollbars='+bScroll+',resizable=yes,location=no,toolbar=no,width='+lngWidth+',height='+lngHeight);");
			pageController.Write("	if (strAgent.indexOf('MSIE 3')==-1) oPopUp.focus();");
			pageController.Write("	return oPopUp;");
			pageController.Write("}");
			// goToRequest reloads a card through FORM_PROCESS_SHOW, carrying the comment sort
			// state and, when openGraphDialog is truthy, SHOW_GRAPH_DIALOG=Y.
			pageController.Write("function goToRequest(id, openGraphDialog) {");
			pageController.Write("	document.getElementById('FORM_PROCESS_SHOW').ID_PROCESS_INST.value=id;");
			pageController.Write("  if (document.getElementById('CommentsListSortBy') != null) {");
			pageController.Write("    document.getElementById('FORM_PROCESS_SHOW').SORT_BY.value = document.getElementById('CommentsListSortBy').value;");
			pageController.Write("    document.getElementById('FORM_PROCESS_SHOW').SORT_ORDER.value = document.getElementById('CommentsListSortOrder').value;");
			pageController.Write("    document.getElementById('FORM_PROCESS_SHOW').EXPAND_COMMENTS.value = document.getElementById('CommentsListExpandView').value;");
			pageController.Write("  }");
			pageController.Write("  if(openGraphDialog){ ");
			pageController.Write("      document.getElementById('FORM_PROCESS_SHOW').SHOW_GRAPH_DIALOG.value = 'Y'");
			pageController.Write("  }");
			pageController.Write("	document.getElementById('FORM_PROCESS_SHOW').submit();");
			pageController.Write("}");
			// switchFollowUpMode sets SUPERUSER to 'Y' or 'N' before reloading; this is how the
			// profile links switch modes, and the server checks the roles again on the reload.
			pageController.Write("function switchFollowUpMode(id, mode) {");
			pageController.Write("	document.getElementById('FORM_PROCESS_SHOW').SUPERUSER.value=mode;");
			pageController.Write("	goToRequest(id);");
			pageController.Write("}");

			// With SHOW_GRAPH_DIALOG=Y the graphical follow-up link is clicked once the document
			// is ready.
			if (sAuthorizationShowGraphPopup == "Y")
			{
				pageController.Write("$(document).ready(function() { document.getElementById('dialogFollowup').click(); });  ");
			}
			pageController.Write("</script> ");

			// Comment scripts go into the head only when comments are enabled;
			// CommentsPages.ShowList is called near the end under the same flag.
			if (pageController.PortalEnableComments)
			{
				CommentsPages.ShowListJavaScripts(pageController);
			}

			pageController.Write("</head><body class=\"Portal\">");
			// Registers the token fetched at the start as a hidden field, after the head has been
			// closed.
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", token); // register the security token

			// default form for filter refreh
			//-------------------------------
			string sJsPrepareFilterFormBeforeGoingToOtherModule = "document.getElementById('FORM_FILTER_REFRESH_PAGE').FILTER_PROCESSID.value=sFilteredProcess;" +
				"document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATOR.value=lngUserdelegator;" +
				"document.getElementById('FORM_FILTER_REFRESH_PAGE').QUERY.value='WELCOME';";

			// Defines the client function refreshFilter(sFilteredProcess,lngUserdelegator) on
			// FORM_FILTER_REFRESH_PAGE with target WFGEN_MAIN. The script string sets the filter
			// and delegator fields and QUERY=WELCOME, and the hashtable lists FILTER_PROCESSID,
			// ID_USER_DELEGATOR and ABSOLUTE_PAGE with empty values. The history pager later posts
			// through the same form.
			Hashtable htResetFilterForm = new Hashtable { { "FILTER_PROCESSID", String.Empty }, { "ID_USER_DELEGATOR", String.Empty }, { "ABSOLUTE_PAGE", String.Empty } };
			Helper.CreateJsRefreshFunction(pageController, "refreshFilter(sFilteredProcess,lngUserdelegator)", "FORM_FILTER_REFRESH_PAGE", "WFGEN_MAIN", null, sJsPrepareFilterFormBeforeGoingToOtherModule, null, htResetFilterForm);

			// Same lookup as on the cancel page, but made after the head and scripts are written,
			// so an unknown request shows its error inside the page body.
			DataSet oRequestDS = oRequestsFollowUpManager.GetRequestWithSubProcess(iInstanceProcess);

			// check if there is no record
			if (oRequestDS.Tables["WFPROCESS_INST"].Rows.Count == 0)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ProcessInstanceFormErrorTitleIncorrectRequest"), pageController.GetLabel("ProcessInstanceFormErrorMessagePart1TheRequestNumber") + iInstanceProcess + " " + pageController.GetLabel("ProcessInstanceFormErrorMessagePart2WasNotFound"));
				return;
			}

			// retrieve values from the database
			bool bTestProcess = DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "TEST", String.Empty).Equals("Y");
			int iIdProcess = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_PROCESS", -1);
			bool bOpenInstance = DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_STATE", String.Empty).Equals("open");
			bool bIsteologyProcess = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_PARENTPROCESS_INST", -1) != -1;
			int iIdUserRequester = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_USER_REQUESTER", -1);
			// sIdState drives the status icon, the time-limit display and the closed-request rows;
			// ID_SUBSTATE separates completed from aborted.
			string sIdState = DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_STATE", String.Empty);
			// DateTime.MinValue stands for no time limit throughout this method.
			DateTime dtDateLimit = DataAccess.GetDateTimeFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "DATE_LIMIT", DateTime.MinValue);
			// When the real requester differs from the requester, the card shows the real one
			// acting on behalf of the other.
			int iIdUserRequesterReal = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_USER_REQUESTER_REAL", -1);
			DateTime dtDateClose = DataAccess.GetDateTimeFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "DATE_CLOSE", DateTime.MinValue);
			string sIdSubState = DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_SUBSTATE", String.Empty);
			string sProcessName = DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "NAME", String.Empty);
			string sDescription = DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "DESCRIPTION", String.Empty);
			// -1 means no user is recorded as having cancelled the request, which is shown as the
			// system.
			int iIdUserAborted = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_USER_ABORTED", -1);
			DateTime dtDateStart = DataAccess.GetDateTimeFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "DATE_START", DateTime.MinValue);

			string sParentProcessName = String.Empty;
			string sParentProcessDescription = String.Empty;
			// iParentActivityInst receives the parent request's instance ID from
			// ID_PARENTPROCESS_INST; it stays 0 for a top-level request and is also the default ID
			// in FORM_PROCESS_SHOW.
			int iParentProcess = 0;
			int iParentActivityInst = 0;

			if (bIsteologyProcess)
			{
				iParentProcess = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_PARENTPROCESS", -1);
				iParentActivityInst = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_PARENTPROCESS_INST", -1);
				sParentProcessName = DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "PARENT_PROCESS_NAME", String.Empty);
				sParentProcessDescription = DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "PARENT_PROCESS_DESCRIPTION", String.Empty);
			}
			// Check if superuser
			if (!bSuperUser && sQueryFrom == "REQUEST_QUICK_SEARCH")
			{
				if (!pageController.IsDelegationMode)
				{
					bSuperUser = pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsMemberOfProcessManager(iIdProcess) || pageController.CurrentUserIdentity.IsRequestSupervisor(iInstanceProcess);
				}
				else
				{
					bSuperUser = pageController.DelegatedUserIdentity.IsAdministrator || pageController.DelegatedUserIdentity.IsMemberOfProcessManager(iIdProcess) || pageController.DelegatedUserIdentity.IsRequestSupervisor(iInstanceProcess);
				}
			}

			bool bAdministrator = false;
			bool bIsAdministrator = false;
			bool bIsProcessManager = false;
			bool bIsRequestSupervisor = false;
			bool bSupervisorCancelAccess = false;

			// Same role cascade as on the cancel page, except that the process manager result is
			// also kept in bIsProcessManager for the graph check.
			if (bSuperUser)
			{
				bIsAdministrator = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsAdministrator : pageController.CurrentUserIdentity.IsAdministrator;
				bAdministrator = bIsAdministrator;
				if (!bAdministrator)
				{
					bIsProcessManager = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessManager(iIdProcess) : pageController.CurrentUserIdentity.IsMemberOfProcessManager(iIdProcess);
					bAdministrator = bIsProcessManager;
					if (!bAdministrator)
					{
						bIsRequestSupervisor = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsRequestSupervisor(iInstanceProcess) : pageController.CurrentUserIdentity.IsRequestSupervisor(iInstanceProcess);
						bAdministrator = bIsRequestSupervisor;
						if (bIsRequestSupervisor)
							bSupervisorCancelAccess = Convert.ToBoolean(((pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.GetProcessSupervisorAccessRights(iIdProcess) : pageController.CurrentUserIdentity.GetProcessSupervisorAccessRights(iIdProcess)) & (int)SupervisorRights.CancelRequest));
					}
				}
			}
			else
			{
				// In normal mode this only records whether the user may switch to elevated mode;
				// it grants nothing by itself.
				bAdministratorOrManagerForSwitch = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsAdministrator || pageController.DelegatedUserIdentity.IsMemberOfProcessManager(iIdProcess) || pageController.DelegatedUserIdentity.IsRequestSupervisor(iInstanceProcess) : pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsMemberOfProcessManager(iIdProcess) || pageController.CurrentUserIdentity.IsRequestSupervisor(iInstanceProcess);
			}

			// Elevated mode requested without any role ends the page with a security error.
			if (bSuperUser && !bAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ProcessInstanceFormErrorTitleSecurity"), pageController.GetLabel("ProcessInstanceFormErrorMessageYouAreNotAParticipantOfTheRequest", iInstanceProcess));
				return;
			}

			// Acting in the request is used for access below, for deleting test requests and for
			// the link back to user access.
			bool bIsActeurInRequest = (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.HasActedInRequest(iInstanceProcess) : pageController.CurrentUserIdentity.HasActedInRequest(iInstanceProcess));
			bool bIsViewerOfProcess = (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessRequestViewer(iIdProcess) : pageController.CurrentUserIdentity.IsMemberOfProcessRequestViewer(iIdProcess));

			if (!bAdministrator)
			{
				// A normal user needs to have acted in the request or be a request viewer of its
				// process; in delegation mode the delegator must also be a participant of the
				// process. For example a viewer who never acted still sees the card.
				if (pageController.IsDelegationMode && !pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iIdProcess))
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ProcessInstanceFormErrorTitleSecurity"), pageController.GetLabel("ProcessInstanceFormErrorMessageYouAreNotAParticipantOfTheRequest", iInstanceProcess));
					return;
				}
				if (!bIsActeurInRequest && !bIsViewerOfProcess)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ProcessInstanceFormErrorTitleSecurity"), pageController.GetLabel("ProcessInstanceFormErrorMessageYouAreNotAParticipantOfTheRequest", iInstanceProcess));
					return;
				}
			}

			// For a sub request, participants of the parent process count for the parent link;
			// otherwise bIsAdministratorOfParentProcess stays false.
			if (bIsteologyProcess && iParentProcess != -1)
				bIsAdministratorOfParentProcess = (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iParentProcess) : pageController.CurrentUserIdentity.IsMemberOfProcessParticipant(iParentProcess));

			// Sub requests are never deletable; a test request is deletable by anyone who acted in
			// it; a real request needs elevated mode plus administrator rights or the engine
			// setting for managers. For example a process manager on a real request with the
			// setting off gets false and no Delete button.
			bool bIsAdministratorForDeleteDone = !bIsteologyProcess && ((bTestProcess && bIsActeurInRequest) || (bSuperUser && (bIsAdministrator || pageController.EngineAllowManagerToDeleteRealProcessInstances)));

			bool bCancellable;
			// Same cancel rule as ProcessInstanceCancelOrDelete uses when the Cancel post arrives.
			if (bIsRequestSupervisor)
			{
				bCancellable = bOpenInstance && (bSupervisorCancelAccess || oRequestsFollowUpManager.IsRequestCancellable(iInstanceProcess, iIdUserRequester, lngUserId));
			}
			else
			{
				bCancellable = bOpenInstance && (bAdministrator || oRequestsFollowUpManager.IsRequestCancellable(iInstanceProcess, iIdUserRequester, lngUserId));
			}

			string iIdProcessMembers;
			// Comma-joined IDs of the processes where the identity is a participant, passed to the
			// to-do and to-assign queries; keys 3 and 7 give '3,7', and '-1' is sent when there
			// are none.
			if (!pageController.IsDelegationMode)
			{
				iIdProcessMembers = pageController.CurrentUserIdentity.ProcessesAsParticipant.Count > 0 ? Selnotec.My.Text.StringsHelper.Join(",", pageController.CurrentUserIdentity.ProcessesAsParticipant.Keys) : "-1";
			}
			else
			{
				iIdProcessMembers = pageController.DelegatedUserIdentity.ProcessesAsParticipant.Count > 0 ? Selnotec.My.Text.StringsHelper.Join(",", pageController.DelegatedUserIdentity.ProcessesAsParticipant.Keys) : "-1";
			}

			// process header
			//---------------
			pageController.Write("<table class=\"FollowUpTitleHeader" + (bIsteologyProcess ? "3Rows" : "2Rows") + "\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");

			if (bIsteologyProcess)
			{
				pageController.Write("<td class=\"CellBackLink\">", false);
				// Both branches write the same link to the parent card through goToRequest.
				if (bIsAdministratorOfParentProcess || bAdministrator)
				{
					pageController.Write("<a class=\"Link\" title=\"" + pageController.Server.HtmlEncode(sParentProcessDescription) + "\" href=\"javascript:{goToRequest(" + iParentActivityInst + ");}\">", false);
				}
				else
				{
					pageController.Write("<a class=\"Link\" title=\"" + pageController.Server.HtmlEncode(sParentProcessDescription) + "\" href=\"javascript:{goToRequest(" + iParentActivityInst + ");}\">", false);
				}
				// With code names on, the process name is shown with each '#' replaced by the
				// number label; otherwise the HTML-encoded description and the instance number are
				// shown.
				if (pageController.PortalDisplayCodeNames)
				{
					pageController.Write(pageController.GetLabel("ProcessInstanceFormParrentFollowUpCardParentRequest") + " " + sParentProcessName.Replace("#", pageController.GetLabel("ProcessInstanceFormParrentFollowUpCardNumber")), false);
				}
				else
				{
					pageController.Write("<span style=\"float:left;\" class=\"Link\">" + pageController.GetLabel("ProcessInstanceFormParrentFollowUpCardParentRequest") + "&nbsp;</span><span class=\"TruncateJS NoTitle Link\">" + pageController.Server.HtmlEncode(sParentProcessDescription) + "</span>&nbsp;" + pageController.GetLabel("ProcessInstanceFormParrentFollowUpCardNumber") + iParentActivityInst, false);
				}
				pageController.Write("</a></td></tr>");
				pageController.Write("<tr class=\"Row\">");
			}

			pageController.Write("<td class=\"CellTitle\">", false);
			if (pageController.PortalDisplayCodeNames)
			{
				pageController.Write("<span class=\"Title\" style=\"cursor:pointer\" onclick=\"javascript:{goToRequest(" + iInstanceProcess + ");}\">", false);
				pageController.Write(sProcessName.Replace("#", pageController.GetLabel("ProcessInstanceFormParrentFollowUpCardNumber")), false);
			}
			else
			{
				pageController.Write("<span class=\"Title\" style=\"cursor:pointer\" onclick=\"javascript:{goToRequest(" + iInstanceProcess + ");}\" title=\"" + pageController.Server.HtmlEncode(sDescription + " " + pageController.GetLabel("ProcessInstanceFormParrentFollowUpCardNumber") + iInstanceProcess) + "\">", false);
				pageController.Write("<span class=\"TruncateJS NoTitle\">" + pageController.Server.HtmlEncode(sDescription) + "</span><span>&nbsp;" + pageController.GetLabel("ProcessInstanceFormParrentFollowUpCardNumber") + iInstanceProcess + "</span>", false);
			}
			pageController.Write("</span></td>");
			pageController.Write("</tr>");

			pageController.Write("<tr class=\"Row\">", false);
			pageController.Write("<td class=\"CellSubTitle\">", false);
			// Test requests get an extra test-mode marker before the profile.
			if (bTestProcess)
			{
				pageController.Write("<span class=\"SubTitle\" style=\"margin-right:20px\">" + pageController.GetLabel("ProcessInstanceFormFollowUpCardTestMode") + "</span>", false);
			}
			pageController.Write("<span class=\"SubTitle\" style=\"margin-right:10px;\">" + pageController.GetLabel("ProcessInstanceFormFollowUpCardProfile") + "</span>", false);
			// The profile row shows the current mode and, where allowed, a link to the other one:
			// elevated users who acted in the request can go back to user access, and normal users
			// with a role can switch up, labelled administrator or manager access.
			if (bSuperUser)
			{
				if (bIsActeurInRequest)
				{
					pageController.Write("<a class=\"Link\" style=\"margin-right:10px;\" title=\"" + pageController.GetLabel("ProcessInstanceFormSwitchFollowUpUserAccess") + "\" href=\"javascript:{switchFollowUpMode(" + iInstanceProcess + ", 'N');}\" >" + pageController.GetLabel("ProcessInstanceFormFollowUpCardUserAccess") + "</a>", false);
				}
				// Supervisors also see the manager label, since only a real administrator gets the
				// administrator label.
				pageController.Write("<span class=\"SubTitle\">" + (bIsAdministrator ? pageController.GetLabel("ProcessInstanceFormFollowUpCardAdministratorAcces") : pageController.GetLabel("ProcessInstanceFormFollowUpCardManagerAccess")) + "</span>", false);
			}
			else
			{
				pageController.Write("<span class=\"SubTitle\" style=\"margin-right:10px;\">" + pageController.GetLabel("ProcessInstanceFormFollowUpCardUserAccess") + "</span>", false);
				if (bAdministratorOrManagerForSwitch)
				{
					if (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsAdministrator : pageController.CurrentUserIdentity.IsAdministrator)
					{
						pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormSwitchFollowUpAdministratorAccess") + "\" href=\"javascript:{switchFollowUpMode(" + iInstanceProcess + ", 'Y');}\" >" + pageController.GetLabel("ProcessInstanceFormFollowUpCardAdministratorAcces") + "</a>", false);
					}
					else
					{
						pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormSwitchFollowUpManagerAccess") + "\" href=\"javascript:{switchFollowUpMode(" + iInstanceProcess + ", 'Y');}\" >" + pageController.GetLabel("ProcessInstanceFormFollowUpCardManagerAccess") + "</a>", false);
					}
				}
			}
			pageController.Write("</td>", false);
			pageController.Write("</tr>", false);
			pageController.Write("</table>");

			// Status icon class: open, closed, and LabelAlert for any other state, including an
			// empty one.
			switch (sIdState)
			{
				case "open":
				{
					sIcon = "LabelOpen";
					break;
				}
				case "closed":
				{
					sIcon = "LabelClosed";
					break;
				}
				default:
				{
					sIcon = "LabelAlert";
					break;
				}
			}

			// global information
			//--------------------
			pageController.Write("<table class=\"FollowUpStatus\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"ListRow\">");
			// Helper.GetStateInfos builds the displayed status text from the state and substate.
			pageController.Write("<td class=\"CellValue\"><span class=\"" + sIcon + "\">" + pageController.GetLabel("ProcessInstanceFormFollowUpCardStatus") + Helper.GetStateInfos(pageController, sIdState, sIdSubState) + "</span>", false);

			bool bGraphAuthorized;
			// Administrators and process managers in elevated mode always see the graph; everyone
			// else, including supervisors in elevated mode, needs HasProcessGraphicalViewAccess
			// for the process.
			if (!bSuperUser || bSuperUser && !bIsAdministrator && !bIsProcessManager)
			{
				bGraphAuthorized = (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.HasProcessGraphicalViewAccess(iIdProcess) : pageController.CurrentUserIdentity.HasProcessGraphicalViewAccess(iIdProcess));
			}
			else
			{
				bGraphAuthorized = true;
			}

			if (bGraphAuthorized)
			{
				// The id dialogFollowup is the element the SHOW_GRAPH_DIALOG auto-click looks up.
				pageController.Write("<a id=\"dialogFollowup\" class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormFollowUpCardGraphicalFollowup") + "\" href=\"javascript:{showGraphDialog();}\">", false);
				pageController.Write(pageController.GetLabel("ProcessInstanceFormFollowUpCardGraphicalFollowup"), false);
				pageController.Write("</a>", false);
			}

			// The refresh link reloads this card through goToRequest.
			pageController.Write("<a class=\"Link\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("CommentsPagesShowListRefresh")) + "\" href=\"javascript:{goToRequest(" + iInstanceProcess + ");}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("CommentsPagesShowListRefresh")) + "</a>", false);
			pageController.Write("</td>");
			// The time limit appears here only for open requests that have one; it is compared
			// with DateTime.UtcNow for the overdue style and converted by FormatUtcToLocal for
			// display.
			if (dtDateLimit != DateTime.MinValue && sIdState.Equals("open"))
			{
				sIcon = dtDateLimit > DateTime.UtcNow ? "LabelTime" : "LabelTimeOverdue";
				pageController.Write("<td class=\"CellCaption\"><span class=\"" + sIcon + "\"> " + pageController.GetLabel("ProcessInstanceFormFollowUpCardTimeLimit") + " " + pageController.FormatUtcToLocal(dtDateLimit, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span></td>");
			}
			pageController.Write("</tr>");
			pageController.Write("</table>");

			pageController.Write("<div class=\"FollowUpInfoDiv\">");
			pageController.Write("<table class=\"FollowUpInfo\" cellpadding=\"0\" cellspacing=\"0\">");
			// Description
			pageController.Write("<tr class=\"ListRow\">");
			pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationDescription") + "</span></td>");
			pageController.Write("<td class=\"CellValue\"><span class=\"Label\">", false);
			pageController.Write("<span>");
			pageController.Write("<span class=\"Label TruncateJS\" style=\"margin-right:10px\">" + pageController.Server.HtmlEncode(sDescription) + "</span>", false);
			pageController.Write("</span>");
			// Adds the process-level help link, with activity -1, next to the description.
			Helper.WinHelp(pageController, iIdProcess, -1, iUserDelegator, iFilteredProcess, bSuperUser);
			pageController.Write("</span></td>");
			pageController.Write("</tr>");

			// On behalf of
			pageController.Write("<tr class=\"ListRow\">");
			pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationRequestedBy") + "</span></td>");
			pageController.Write("<td class=\"CellValue\">", false);

			// Sub requests always show just the requester; a top-level request whose real
			// requester differs shows the real requester followed by 'on behalf of' the requester.
			// Each user is looked up by ID and left out if no USERS row comes back.
			if (!bIsteologyProcess && iIdUserRequester != iIdUserRequesterReal)
			{
				oProcessDefinitionsDesignManagerDS = oRequestsFollowUpManager.GetUserInfosFromId(iIdUserRequesterReal);
				pageController.Write("<span class=\"LinkCallingCard\">", false);
				if (oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows.Count > 0)
				{
					Helper.CallingCard(pageController, iIdUserRequesterReal, DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "FIRSTNAME", String.Empty), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "LASTNAME", String.Empty), true, bCallingCard);
				}
				pageController.Write("</span>", false);
				pageController.Write("<span class=\"LinkCallingCard\"> (" + pageController.GetLabel("ProcessInstanceFormProcessInformationOnBehalfOf") + " ", false);

				oProcessDefinitionsDesignManagerDS = oRequestsFollowUpManager.GetUserInfosFromId(iIdUserRequester);
				if (oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows.Count > 0)
				{
					Helper.CallingCard(pageController, iIdUserRequester, DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "FIRSTNAME", String.Empty), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "LASTNAME", String.Empty), true, bCallingCard);
				}
				pageController.Write(")</span>", false);
			}
			else
			{
				oProcessDefinitionsDesignManagerDS = oRequestsFollowUpManager.GetUserInfosFromId(iIdUserRequester);
				if (oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows.Count > 0)
				{
					Helper.CallingCard(pageController, iIdUserRequester, DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "FIRSTNAME", String.Empty), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "LASTNAME", String.Empty), true, bCallingCard);
				}
			}
			pageController.Write("</td>");
			pageController.Write("</tr>");

			// maxduration
			if (sIdState.Equals("closed") && dtDateLimit != DateTime.MinValue)
			{
				// For closed requests the time limit moves to this row as plain information, since
				// the status row only shows it while open.
				pageController.Write("<tr class=\"ListRow\"> ");
				pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("RequestFollowUpPagesFollowUpRequestTimeLimit") + "</span></td>");
				pageController.Write("<td class=\"CellValue\">", false);
				pageController.Write("<span class=\"Label\">" + pageController.FormatUtcToLocal(dtDateLimit, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");
			}

			// Started
			pageController.Write("<tr class=\"ListRow\"> ");
			pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationStarted") + "</span></td>");
			pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.FormatUtcToLocal(dtDateStart, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);
			// The close date follows the start date only for completed requests; aborted ones get
			// their own cancelled-by row below.
			if (sIdState.Equals("closed") && DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_SUBSTATE", String.Empty).Equals("completed"))
			{
				pageController.Write(" <span class=\"LabelBold\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationClosed") + "</span>", false);
				pageController.Write(" <span class=\"Label\">" + pageController.FormatUtcToLocal(dtDateClose, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);
			}
			pageController.Write("</td>");
			pageController.Write("</tr>");

			// Cancelled by
			if (sIdState.Equals("closed") && DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_SUBSTATE", String.Empty).Equals("aborted"))
			{
				pageController.Write("<tr class=\"ListRow\"> ");
				pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationCancelledBy") + "</span></td>");
				pageController.Write("<td class=\"CellValue\">", false);

				// ID_USER_ABORTED of -1 is shown as the system.
				if (iIdUserAborted == -1)
				{
					pageController.Write("<span class=\"CallingCardLink\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationSystem") + "</span>", false);
				}
				else
				{
					oProcessDefinitionsDesignManagerDS = oRequestsFollowUpManager.GetUserInfosFromId(iIdUserAborted);
					if (oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows.Count > 0)
					{
						Helper.CallingCard(pageController, iIdUserAborted, DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "FIRSTNAME"), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "LASTNAME"), true, bCallingCard);
					}
				}
				pageController.Write("<span class=\"LabelBold\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationOnThe") + "</span>", false);
				pageController.Write("<span class=\"Label\">" + pageController.FormatUtcToLocal(dtDateClose, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");
			}
			pageController.Write("</table>");
			pageController.Write("</div>");  //class="FollowUpInfoDiv"

			// Related data
			//--------------------------------------------------------------
			pageController.Write("<div class=\"FollowUpDataDiv\">");
			// bSuperUser is passed so the data query and the generated list can differ in elevated
			// mode.
			DataSet oProcessDataDS = oRequestsFollowUpManager.GetAssociatedData(iInstanceProcess, iIdProcess, bSuperUser);

			if (oProcessDataDS.Tables["WFRELDATA"].Rows.Count > 0)
			{
				// GenerateProcessDataList returns a hashtable whose 'count' entry gives the number
				// of items and whose 'buffer' entry holds the generated table rows.
				htResult = Helper.GenerateProcessDataList(pageController, oProcessDataDS, bSuperUser, iIdProcess, false, false);
				iDataCount = Convert.ToInt32(htResult["count"]);
			}

			// htResult is read only when the count is above zero, so its null value on the no-data
			// path is never touched; that path writes one blank placeholder row instead.
			if (iDataCount > 0)
			{
				// header of data
				pageController.Write("<table class=\"FollowUpDataTitle\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationAssociatedData") + "</span></td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");

				// A positive count with an empty buffer shows only the section header.
				if (!String.IsNullOrEmpty(htResult["buffer"].ToString()))
				{
					pageController.Write("<div class=\"FollowUpDataScrollDiv\">");
					pageController.Write("<table class=\"FollowUpData\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellValue\"><div id=\"oReldataList\" class=\"DataContainer\"><table class=\"DataList\" cellspacing=\"0\" cellpadding=\"0\">" + htResult["buffer"] + "</table></div></td>");
					pageController.Write("</tr>");
					pageController.Write("</table>");
					pageController.Write("</div>"); // FollowUpDataScrollDiv
				}
			}
			else
			{
				// Header
				pageController.Write("<table class=\"FollowUpDataTitle\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationAssociatedData") + "</span></td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");

				pageController.Write("<div class=\"FollowUpDataScrollDiv\">");

				pageController.Write("<table class=\"FollowUpData\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellValue\"><div id=\"oReldataList\" class=\"DataContainerEmpty\"><table class=\"DataList\" cellspacing=\"0\" cellpadding=\"0\"><tr class=\"ListRow\"><td class=\"CellDescription\"><span class=\"Label\">&nbsp;</span></td><td class=\"CellValue\"><span class=\"Label\">&nbsp;</span></td></tr></table></div></td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");

				pageController.Write("</div>"); //FollowUpDataScrollDiv
			}
			pageController.Write("</div>"); //class="FollowUpDataDiv"

			// Button
			//--------------------------------------------------------------
			if ((bIsAdministratorForDeleteDone || bCancellable) && !bLicence_Edition_Collaboration)
			{
				pageController.Write("<div class=\"FollowUpButtonDiv\">");
				pageController.Write("<table class=\"FollowUpButton\" cellspacing=\"0\" cellpadding=\"0\">");
				pageController.Write("<tr class=\"ListRow\"> ");
				pageController.Write("<td class=\"CellButton\">");
				if (bIsAdministratorForDeleteDone)
				{
					pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessInstanceFormButtonControlDeleteRequest") + "\" onclick=\"ProcessDelete();\"></span>");
				}
				if (bCancellable)
				{
					pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ProcessInstanceFormButtonControlCancelRequest") + "\" onclick=\"ProcessAbort();\"></span>");
				}
				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");
				pageController.Write("</div>"); //FollowUpButtonDiv
			}

			// Subrequests in progress
			//-------------------------------------------------------
			DataSet oSubProcessDS = oRequestsFollowUpManager.GetCurrentSubRequests(iInstanceProcess);
			// Sub requests in progress are listed in every mode, and each row's ID goes into
			// sInstanceNumber.
			if (oSubProcessDS.Tables["WFACTIVITY_INST"].Rows.Count > 0)
			{
				// Header
				pageController.Write("<table class=\"FollowUpSection\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellIcon\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "request_current_l.svg\"></td>");
				pageController.Write("<td class=\"CellText\"><span class=\"Title\">" + pageController.GetLabel("ProcessInstanceFormCurrentSubRequestOngoingSubrequest") + "</span><br>", false);
				pageController.Write("<span class=\"SubTitle\"> " + pageController.GetLabel("ProcessInstanceFormCurrentSubRequestBrowseTheRunningSubrequests") + "</span></td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");

				// Foot
				pageController.Write("<table class=\"FollowUpBody\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellIcon\">&nbsp;</td>");
				pageController.Write("<td class=\"CellText\">");
				// Body
				pageController.Write("<table class=\"FollowUpSectionData\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormCurrentSubRequestName") + "</span></td>");
				pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormCurrentSubRequestDescription") + "</span></td>");
				pageController.Write("<td class=\"CellHeaderLast\"><span class=\"Label\">&nbsp;</span></td>");
				pageController.Write("</tr>");

				foreach (DataRowView oDataRowView in oSubProcessDS.Tables["WFACTIVITY_INST"].DefaultView)
				{
					dtDateLimit = DataAccess.GetDateTimeFieldValue(oDataRowView, "DATE_LIMIT", DateTime.MinValue);
					// The limit is formatted even when it is DateTime.MinValue, but the text is
					// only written when a limit is set.
					sDateLimit = pageController.FormatUtcToLocal(dtDateLimit, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);
					dtDateOpen = DataAccess.GetDateTimeFieldValue(oDataRowView, "DATE_OPEN", DateTime.MinValue);
					sDescription = DataAccess.GetStringFieldValue(oDataRowView, "DESCRIPTION", String.Empty).Trim();

					pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">");
					// Each 'id,' piece appended here feeds the list later given to
					// GetOtherActionToDo.
					sInstanceNumber += DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) + ",";

					// Name
					//----------
					pageController.Write("<td class=\"CellText\">", false);
					pageController.Write("<span class=\"Label\">", false);
					pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormCurrentSubRequestActionInformation") + "\" href=\"javascript:{edit(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) + ")}\">", false);
					pageController.Write("<img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\">", false);

					// StringsHelper.Ellipses cuts names to 70 characters here and in the other
					// lists.
					pageController.Write(Selnotec.My.Text.StringsHelper.Ellipses(DataAccess.GetStringFieldValue(oDataRowView, "NAME", String.Empty).Trim(), 70) + "</a>", false);
					// Subprocess
					//----------
					if (DataAccess.GetInt32FieldValue(oDataRowView, "ID_SUBPROCESS_INST", -1) != -1)
					{
						// The sub request icon is linked only for participants of this process or
						// when bAdministrator is set. The sub request row is fetched to read its
						// instance ID and then its execution type: ASYNCHR shows the embedded
						// icon, anything else the nested one. DefaultView[0] needs at least one
						// WFPROCESS_INST row.
						if ((pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iIdProcess) : pageController.CurrentUserIdentity.IsMemberOfProcessParticipant(iIdProcess)) || bAdministrator)
						{
							WorkflowsManager wm = new WorkflowsManager(pageController.Settings);
							DataRow subRequestRow = wm.GetRequest(DataAccess.GetInt32FieldValue(oDataRowView, "ID_SUBPROCESS_INST", -1));
							iProcessInstance = DataAccess.GetInt32FieldValue(subRequestRow, "ID_PROCESS_INST", -1);
							DataSet SubProcessDS = oActionFollowUpManager.GetSubProcessInformation(iProcessInstance);
							if (DataAccess.GetStringFieldValue(SubProcessDS.Tables["WFPROCESS_INST"].DefaultView[0], "ID_EXEC_TYPE", String.Empty).Equals("ASYNCHR"))
							{
								pageController.Write("<a class=\"Link\" href=\"javascript:goToRequest(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_SUBPROCESS_INST", -1) + ");\">", false);
								pageController.Write("<img class=\"Icon SubProcess\" src=\"" + pageController.ImagesFolderPath + "subprocess_embed.svg\"></a>", false);
							}
							else
							{
								pageController.Write("<a class=\"Link\" href=\"javascript:goToRequest(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_SUBPROCESS_INST", -1) + ");\">", false);
								pageController.Write("<img class=\"Icon SubProcess\" src=\"" + pageController.ImagesFolderPath + "subprocess_nested.svg\"></a>", false);
							}
						}
					}
					pageController.Write("</span></td>");
					// Description
					//------------
					pageController.Write("<td class=\"CellText\">", false);

					Helper.WinHelp(pageController, iIdProcess, DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY", -1), iUserDelegator, iFilteredProcess, bSuperUser);

					pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(sDescription) + "\">", false);
					pageController.Write(pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sDescription, 70)), false);
					pageController.Write("</span>", false);
					pageController.Write("</td>");
					// Assigned to
					//-------------
					pageController.Write("<td class=\"CellAssignment\">", false);
					pageController.Write("<span ", false);
					if (dtDateLimit != DateTime.MinValue)
					{
						// DisplayActivityDateLimit writes into the span tag that is still open,
						// before the closing '>' written next, so its output becomes part of the
						// span tag.
						pageController.Write(dtDateLimit < DateTime.UtcNow ? "class=\"LabelOverdue\" " : "class=\"ProgressDate\" ", false);
						Helper.DisplayActivityDateLimit(pageController, dtDateLimit, dtDateOpen);

						pageController.Write(">" + pageController.GetLabel("ProcessInstanceFormCurrentSubRequestTimeLimit") + sDateLimit, false);
					}
					else
					{
						pageController.Write("class=\"DelayedDate\">&nbsp;", false);
					}
					pageController.Write("</span></td>");
					pageController.Write("</tr>");
				}

				pageController.Write("</table>"); //FollowUpSectionData
				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("</table>"); //FollowUpBody
				pageController.Write("<br>");
			}

			// Next actions to do on demand
			//-----------------------------
			if (!bSuperUser)
			{
				// Personal to-do actions are listed only in normal mode; the delegation flag and
				// the participant process list are passed so the query works for the acting
				// identity.
				oNextActionsToDoDS = oRequestsFollowUpManager.GetActionToDo(pageController.IsDelegationMode, iInstanceProcess, lngUserId, iIdProcessMembers);
				if (oNextActionsToDoDS.Tables["WFACTIVITY_INST"].Rows.Count > 0)
				{
					// Header
					pageController.Write("<table class=\"FollowUpSection\" cellpadding=\"0\" cellspacing=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellIcon\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "action_todo_l.svg\"></td>");
					pageController.Write("<td class=\"CellText\"><span class=\"Title\">" + pageController.GetLabel("ProcessInstanceFormActionsToDoMyActionsToDo") + "</span><br>", false);
					pageController.Write("<span class=\"SubTitle\"> " + pageController.GetLabel("ProcessInstanceFormActionsToDoSelectTheActionToLaunch") + "</span></td>");
					pageController.Write("</tr>");
					pageController.Write("</table>");

					// Foot
					pageController.Write("<table class=\"FollowUpBody\" cellpadding=\"0\" cellspacing=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellIcon\">&nbsp;</td>");
					pageController.Write("<td class=\"CellText\">");
					// Body
					pageController.Write("<table class=\"FollowUpSectionData\" cellpadding=\"0\" cellspacing=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					// With code names off, the name column header is dropped and the name cell
					// shows 'instance-description' instead.
					if (pageController.PortalDisplayCodeNames)
					{
						pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormActionsToDoName") + "</span></td>");
					}
					pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormActionsToDoDescription") + "</span></td>");
					pageController.Write("<td class=\"CellHeaderLast\"><span class=\"Label\">&nbsp;</span></td>");
					pageController.Write("</tr>");
					foreach (DataRowView oDataRowView in oNextActionsToDoDS.Tables["WFACTIVITY_INST"].DefaultView)
					{
						iInstanceActivity = DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1);
						dtDateLimit = DataAccess.GetDateTimeFieldValue(oDataRowView, "DATE_LIMIT", DateTime.MinValue);
						sDateLimit = pageController.FormatUtcToLocal(dtDateLimit, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);
						dtDateOpen = DataAccess.GetDateTimeFieldValue(oDataRowView, "DATE_OPEN", DateTime.MinValue);
						sDescription = DataAccess.GetStringFieldValue(oDataRowView, "DESCRIPTION", String.Empty).Trim();

						if (pageController.PortalDisplayCodeNames)
						{
							sActivityName = DataAccess.GetStringFieldValue(oDataRowView, "NAME", String.Empty).Trim();
						}
						else
						{
							// For example instance 57 with description 'Approve' gives
							// '57-Approve'.
							sActivityName = iInstanceActivity + "-" + sDescription;
						}

						pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">");
						sInstanceNumber += DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) + ",";
						// Name
						//------
						pageController.Write("<td class=\"CellText\">", false);
						pageController.Write("<span class=\"Label\">", false);
						pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormActionsToDoActionInformation") + "\" href=\"javascript:{edit(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) + ")}\">", false);
						pageController.Write("<img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\"></a>", false);
						// Actions without an application (ID_APPLICATION -1) link to edit(), those
						// with one to run(), whose target was fixed earlier by bHideRunAction. The
						// title reads launch only when an application exists and bHideRunAction is
						// set.
						pageController.Write("<a class=\"Link\" title=\"" + (!(DataAccess.GetInt32FieldValue(oDataRowView, "ID_APPLICATION", -1) == -1) && bHideRunAction ? pageController.GetLabel("ProcessInstanceFormActionsToDoLaunchAction") : pageController.GetLabel("ProcessInstanceFormActionsToDoActionInformation")) + "\" href=\"javascript:{" + ((DataAccess.GetInt32FieldValue(oDataRowView, "ID_APPLICATION", -1) == -1) ? "edit(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) : "run(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1)) + ")}\">" + pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sActivityName, 70)), false);
						pageController.Write("</a>");
						// With code names off the help link sits next to the name; with them on it
						// moves into the description column.
						if (!pageController.PortalDisplayCodeNames)
						{
							pageController.Write("&nbsp;", false);
							Helper.WinHelp(pageController, iIdProcess, DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY", -1), iUserDelegator, iFilteredProcess, bSuperUser);
						}
						pageController.Write("</span></td>");

						// Description
						//------------
						if (pageController.PortalDisplayCodeNames)
						{
							pageController.Write("<td class=\"CellText CellDescription\">", false);

							Helper.WinHelp(pageController, iIdProcess, DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY", -1), iUserDelegator, iFilteredProcess, bSuperUser);

							pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(sDescription) + "\">", false);
							pageController.Write(pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sDescription, 70)), false);
							pageController.Write("</span></td>");
						}

						// Assigned to
						//------------
						if (!dtDateLimit.Equals(DateTime.MinValue))
						{
							pageController.Write("<td class=\"CellAssignment\">", false);
							pageController.Write("<span class=\"" + (dtDateLimit < DateTime.UtcNow ? "LabelOverdue" : "Label") + "\" ", false);
							Helper.DisplayActivityDateLimit(pageController, dtDateLimit, dtDateOpen);
							pageController.Write(">");
							pageController.Write(pageController.GetLabel("ProcessInstanceFormActionsToDoTimeLimit") + sDateLimit, false);
							pageController.Write("</span></td>");
						}
						else
						{
							pageController.Write("<td class=\"CellAssignment\"><span class=\"Label\">&nbsp;</span></td>", false);
						}
						pageController.Write("</tr>");
					}

					pageController.Write("</table>");  //FollowUpSectionData
					pageController.Write("</td>");
					pageController.Write("</tr>");
					pageController.Write("</table>"); //FollowUpBody
					pageController.Write("<br>");
				}
			}

			// Next team to do actions
			//--------------------------
			if (!bSuperUser)
			{
				// Team actions are filtered twice: the first loop only decides whether the section
				// appears, by finding a row whose participant group includes the user (and, in
				// delegation mode, whose process has the delegator as participant); the second
				// loop writes only such rows.
				dsTeamNextActionsToDoDS = oRequestsFollowUpManager.GetTeamActionToDo(iInstanceProcess, lngUserId, pageController.PortalDisplayAssignedTeamAction);
				bool bSaveParticipants = false;
				if (dsTeamNextActionsToDoDS.Tables["WFACTIVITY_INST"].Rows.Count > 0)
				{
					foreach (DataRowView oDataRowView in dsTeamNextActionsToDoDS.Tables["WFACTIVITY_INST"].DefaultView)
					{
						int iIdParticipant = DataAccess.GetInt32FieldValue(oDataRowView, "ID_PARTICIPANT", -1);
						if (pageController.IsDelegationMode)
						{
							bSaveParticipants = pageController.DelegatedUserIdentity.IsMemberOfParticipant(iIdParticipant);
							if (bSaveParticipants)
							{
								bSaveParticipants = pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iIdProcess);
							}
						}
						else
						{
							bSaveParticipants = pageController.CurrentUserIdentity.IsMemberOfParticipant(iIdParticipant);
						}
						// Stops at the first matching row, so bSaveParticipants holds the answer
						// for the whole section.
						if (bSaveParticipants)
							break;
					}
					if (bSaveParticipants)
					{
						// Header
						pageController.Write("<table class=\"FollowUpSection\" cellpadding=\"0\" cellspacing=\"0\">");
						pageController.Write("<tr class=\"ListRow\">");
						pageController.Write("<td class=\"CellIcon\"></td>");
						pageController.Write("<td class=\"CellText\"><span class=\"Title\">" + pageController.GetLabel("ProcessInstanceFormTeamActionsToDoMyTeamTodoList") + "</span><br>");
						pageController.Write("<span class=\"SubTitle\"> " + pageController.GetLabel("ProcessInstanceFormTeamActionsToDoSelectTheActionToDo") + "</span></td>");
						pageController.Write("</tr>");
						pageController.Write("</table>");

						// Foot
						pageController.Write("<table class=\"FollowUpBody\" cellpadding=\"0\" cellspacing=\"0\">");
						pageController.Write("<tr class=\"ListRow\">");
						pageController.Write("<td class=\"CellIcon\">&nbsp;</td>");
						pageController.Write("<td class=\"CellText\">");
						// Body
						pageController.Write("<table class=\"FollowUpSectionData\" cellpadding=\"0\" cellspacing=\"0\">");
						pageController.Write("<tr class=\"ListRow\">");
						if (pageController.PortalDisplayCodeNames)
						{
							pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormTeamActionsToDoName") + "</span></td>");
						}
						pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormTeamActionsToDoDescription") + "</span></td>");
						pageController.Write("<td class=\"CellHeaderLast\"><span class=\"Label\">&nbsp;</span></td>");
						pageController.Write("</tr>");

						foreach (DataRowView oDataRowView in dsTeamNextActionsToDoDS.Tables["WFACTIVITY_INST"].DefaultView)
						{
							iInstanceActivity = DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1);
							dtDateLimit = DataAccess.GetDateTimeFieldValue(oDataRowView, "DATE_LIMIT", DateTime.MinValue);
							sDateLimit = pageController.FormatUtcToLocal(dtDateLimit, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);
							dtDateOpen = DataAccess.GetDateTimeFieldValue(oDataRowView, "DATE_OPEN", DateTime.MinValue);
							// Unlike the other lists, this description is not trimmed.
							sDescription = DataAccess.GetStringFieldValue(oDataRowView, "DESCRIPTION", String.Empty);

							if (pageController.PortalDisplayCodeNames)
							{
								sActivityName = DataAccess.GetStringFieldValue(oDataRowView, "NAME", String.Empty).Trim();
							}
							else
							{
								sActivityName = iInstanceActivity + "-" + sDescription;
							}

							int iIdParticipant = DataAccess.GetInt32FieldValue(oDataRowView, "ID_PARTICIPANT", -1);
							bool bIsMemberOfParticipant;
							if (pageController.IsDelegationMode)
							{
								bIsMemberOfParticipant = pageController.DelegatedUserIdentity.IsMemberOfParticipant(iIdParticipant);
								if (bIsMemberOfParticipant)
								{
									bIsMemberOfParticipant = pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iIdProcess);
								}
							}
							else
							{
								bIsMemberOfParticipant = pageController.CurrentUserIdentity.IsMemberOfParticipant(iIdParticipant);
							}
							// Rows for groups the user is not in are skipped and not added to
							// sInstanceNumber, so they can still show up among the actions by
							// someone else.
							if (bIsMemberOfParticipant)
							{
								sInstanceNumber += DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) + ",";
								pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">");

								// Name
								pageController.Write("<td class=\"CellText\">", false);
								pageController.Write("<span class=\"Label\">", false);
								pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormTeamActionsToDoActionInformation") + "\" href=\"javascript:{edit(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) + ")}\">", false);
								pageController.Write("<img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\"></a>", false);
								// Here the choice between run and edit is made on the server: run
								// only when the action has an application and bHideRunAction is
								// set.
								if (!(DataAccess.GetInt32FieldValue(oDataRowView, "ID_APPLICATION", -1) == -1) && bHideRunAction)
								{
									pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormActionsToDoLaunchAction") + "\" href=\"javascript:{run(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) + ")}\">" + pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sActivityName, 70)) + "</a>", false);
								}
								else
								{
									pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormActionsToDoActionInformation") + "\" href=\"javascript:{edit(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) + ")}\">" + pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sActivityName, 70)) + "</a>", false);
								}


								if (!pageController.PortalDisplayCodeNames)
								{
									pageController.Write("&nbsp;", false);
									Helper.WinHelp(pageController, iIdProcess, DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY", -1), iUserDelegator, iFilteredProcess, bSuperUser);
								}
								pageController.Write("</span></td>");

								// Description
								if (pageController.PortalDisplayCodeNames)
								{
									pageController.Write("<td class=\"CellText CellDescription\">", false);
									Helper.WinHelp(pageController, iIdProcess, DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY", -1), iUserDelegator, iFilteredProcess, bSuperUser);
									pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(sDescription) + "\">", false);
									pageController.Write(pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sDescription, 70)), false);
									pageController.Write("</span></td>");
								}

								// Assigned to
								if (!dtDateLimit.Equals(DateTime.MinValue))
								{
									pageController.Write("<td class=\"CellAssignment\">", false);
									pageController.Write("<span class=\"" + (dtDateLimit < DateTime.UtcNow ? "LabelOverdue" : "Label") + "\" ", false);
									Helper.DisplayActivityDateLimit(pageController, dtDateLimit, dtDateOpen);
									pageController.Write(">");
									pageController.Write(pageController.GetLabel("ProcessInstanceFormTeamActionsToDoTimeLimit") + sDateLimit, false);
									pageController.Write("</span></td>");
								}
								else
								{
									pageController.Write("<td class=\"CellAssignment\"><span class=\"Label\">&nbsp;</span></td>", false);
								}
								pageController.Write("</tr>");
							}
						}

						pageController.Write("</table>");  //FollowUpSectionData
						pageController.Write("</td>");
						pageController.Write("</tr>");
						pageController.Write("</table>"); //FollowUpBody
						pageController.Write("<br>");
					}
				}
			}

			// Next actions to assign
			//-----------------------
			if (!bSuperUser)
			{
				// Actions to assign are listed in normal mode only, with the same arguments as the
				// to-do query.
				oNextActionsAssignDS = oRequestsFollowUpManager.GetActionToAssign(pageController.IsDelegationMode, iInstanceProcess, lngUserId, iIdProcessMembers);

				if (oNextActionsAssignDS.Tables["WFACTIVITY_INST"].Rows.Count > 0)
				{
					// Header
					pageController.Write("<table class=\"FollowUpSection\" cellpadding=\"0\" cellspacing=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellIcon\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "action_toassign_l.svg\"></td>");
					pageController.Write("<td class=\"CellText\"><span class=\"Title\">" + pageController.GetLabel("ProcessInstanceFormActionsToAssignListOfActionsToAssignToAPerson") + "</span><br>");
					pageController.Write("<span class=\"SubTitle\"> " + pageController.GetLabel("ProcessInstanceFormActionsToAssignSelectTheActionYouHaveToAssignToAPerson") + "</span></td>");
					pageController.Write("</tr>");
					pageController.Write("</table>");

					// Foot
					pageController.Write("<table class=\"FollowUpBody\" cellpadding=\"0\" cellspacing=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellIcon\">&nbsp;</td>");
					pageController.Write("<td class=\"CellText\">");
					// Body
					pageController.Write("<table class=\"FollowUpSectionData\" cellpadding=\"0\" cellspacing=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					if (pageController.PortalDisplayCodeNames)
					{
						pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormActionsToAssignName") + "</span></td>");
					}
					pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormActionsToAssignDescription") + "</span></td>");
					pageController.Write("<td class=\"CellHeaderLast\"><span class=\"Label\">&nbsp;</span></td>");
					pageController.Write("</tr>");
					foreach (DataRowView odrv in oNextActionsAssignDS.Tables["WFACTIVITY_INST"].DefaultView)
					{
						iInstanceActivity = DataAccess.GetInt32FieldValue(odrv, "ID_ACTIVITY_INST", -1);
						dtDateLimit = DataAccess.GetDateTimeFieldValue(odrv, "DATE_LIMIT", DateTime.MinValue);
						sDateLimit = pageController.FormatUtcToLocal(dtDateLimit, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);
						dtDateOpen = DataAccess.GetDateTimeFieldValue(odrv, "DATE_OPEN", DateTime.MinValue);
						sDescription = DataAccess.GetStringFieldValue(odrv, "DESCRIPTION", String.Empty).Trim();

						if (pageController.PortalDisplayCodeNames)
						{
							// This list reads the code name from ACTIVITY_NAME rather than NAME.
							sActivityName = DataAccess.GetStringFieldValue(odrv, "ACTIVITY_NAME", String.Empty).Trim();
						}
						else
						{
							sActivityName = iInstanceActivity + "-" + sDescription;
						}

						sInstanceNumber += DataAccess.GetInt32FieldValue(odrv, "ID_ACTIVITY_INST", -1) + ",";
						pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">");

						// Name
						pageController.Write("<td class=\"CellText\">", false);
						pageController.Write("<span class=\"Label\">", false);
						pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormActionsToAssignActionInformation") + "\" href=\"javascript:{edit(" + DataAccess.GetInt32FieldValue(odrv, "ID_ACTIVITY_INST", -1) + ")}\">", false);
						pageController.Write("<img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\">", false);
						pageController.Write(pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sActivityName, 70)) + "</a>", false);
						pageController.Write("</span></td>");

						// Description
						if (pageController.PortalDisplayCodeNames)
						{
							pageController.Write("<td class=\"CellText\">", false);
							pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(sDescription) + "\">", false);
							pageController.Write(pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sDescription, 70)), false);
							pageController.Write("</span></td>");
						}

						// Participant
						pageController.Write("<td class=\"CellAssignment\">", false);
						pageController.Write("<span class=\"Label\">", false);
						pageController.Write(pageController.GetLabel("ProcessInstanceFormActionsToAssignParticipantParticipant"), false);
						// The participant column shows the trimmed participant name, cut to 70
						// characters.
						pageController.Write(" " + Selnotec.My.Text.StringsHelper.Ellipses(DataAccess.GetStringFieldValue(odrv, "PARTICIPANT_NAME", String.Empty).Trim(), 70), false);
						pageController.Write("</span>", false);

						// Time limit
						if (!dtDateLimit.Equals(DateTime.MinValue))
						{
							// The time limit, if any, follows the participant in the same cell.
							pageController.Write("<span class=\"" + (dtDateLimit < DateTime.UtcNow ? "LabelOverdue" : "Label") + "\" ", false);
							Helper.DisplayActivityDateLimit(pageController, dtDateLimit, dtDateOpen);
							pageController.Write(">", false);
							pageController.Write(pageController.GetLabel("ProcessInstanceFormActionsToAssignTimeLimit") + sDateLimit, false);
							pageController.Write("</span>", false);
						}
						pageController.Write("</td>");
						pageController.Write("</tr>");
					}
					pageController.Write("</table>");  //FollowUpSectionData
					pageController.Write("</td>");
					pageController.Write("</tr>");
					pageController.Write("</table>"); //FollowUpBody
					pageController.Write("</br>");
				}
			}

			// Next actions to do by other persons
			// Not in a normal case
			//---------------------------------------------
			if (bSuperUser || !pageController.PortalHideRequestFormActionsBySomeoneElse)
			{
				// Elevated users always see this list; normal users see it unless
				// PortalHideRequestFormActionsBySomeoneElse is set. sInstanceNumber from the
				// earlier sections is passed along; in elevated mode it only holds sub request
				// rows and may be null.
				oOtherActionsToDoDS = oRequestsFollowUpManager.GetOtherActionToDo(iInstanceProcess, sInstanceNumber);

				if (oOtherActionsToDoDS.Tables["WFACTIVITY_INST"].Rows.Count > 0)
				{
					// Header
					pageController.Write("<table class=\"FollowUpSection\" cellpadding=\"0\" cellspacing=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					// The heading depends on the mode: for normal users these are other people's
					// actions, for elevated users all actions to do or to assign.
					if (!bSuperUser)
					{
						pageController.Write("<td class=\"CellText\"><span class=\"Title\">" + pageController.GetLabel("ProcessInstanceFormOtherActionsToDoActionsToBeCompletedBySomeoneElse") + "</span><br>");
						pageController.Write("<span class=\"SubTitle\"> " + pageController.GetLabel("ProcessInstanceFormOtherActionsToDoBrowseTheActionsDoneOrToBeDoneBySomeoneElse") + "</span></td>");
					}
					else
					{
						pageController.Write("<td class=\"CellText\"><span class=\"Title\">" + pageController.GetLabel("ProcessInstanceFormOtherActionsToDoActionToDo") + "</span><br>");
						pageController.Write("<span class=\"SubTitle\"> " + pageController.GetLabel("ProcessInstanceFormOtherActionsToDoBrowseTheActionsToDoOrToAssign") + "</span></td>");
					}
					pageController.Write("</tr>");
					pageController.Write("</table>");

					// Foot
					pageController.Write("<table class=\"FollowUpBody\" cellpadding=\"0\" cellspacing=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellIcon\">&nbsp;</td>");
					pageController.Write("<td class=\"CellText\">");
					// Body
					dtvOtherActionsToDoDDV = oOtherActionsToDoDS.Tables["WFACTIVITY_INST"].DefaultView;
					pageController.Write("<table class=\"FollowUpSectionData\" cellpadding=\"0\" cellspacing=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					if (pageController.PortalDisplayCodeNames)
					{
						pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormOtherActionsToDoName") + "</span></td>");
					}
					pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormOtherActionsToDoDescription") + "</span></td>");
					pageController.Write("<td class=\"CellHeaderLast\"><span class=\"Label\">&nbsp;</span></td>");
					pageController.Write("</tr>");
					foreach (DataRowView oDataRowView in dtvOtherActionsToDoDDV)
					{
						iInstanceActivity = DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1);
						dtDateLimit = DataAccess.GetDateTimeFieldValue(oDataRowView, "DATE_LIMIT", DateTime.MinValue);
						sDateLimit = pageController.FormatUtcToLocal(dtDateLimit, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);
						dtDateOpen = DataAccess.GetDateTimeFieldValue(oDataRowView, "DATE_OPEN", DateTime.MinValue);
						sDescription = DataAccess.GetStringFieldValue(oDataRowView, "DESCRIPTION", String.Empty).Trim();

						if (pageController.PortalDisplayCodeNames)
						{
							sActivityName = DataAccess.GetStringFieldValue(oDataRowView, "NAME", String.Empty).Trim();
						}
						else
						{
							sActivityName = iInstanceActivity + "-" + sDescription;
						}

						pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">");
						pageController.Write("<td class=\"CellText\">", false);
						pageController.Write("<span class=\"Label\">", false);
						pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormOtherActionsToDoActionInformation") + "\" href=\"javascript:{edit(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) + ")}\">", false);
						pageController.Write("<img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\">", false);
						pageController.Write(pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sActivityName, 70)) + "</a>", false);
						pageController.Write("</span></td>");
						// Description
						if (pageController.PortalDisplayCodeNames)
						{
							pageController.Write("<td class=\"CellText\">", false);
							pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(sDescription) + "\">", false);
							pageController.Write(pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sDescription, 70)), false);
							pageController.Write("</span></td>");
						}
						pageController.Write("<td class=\"CellAssignment\">", false);
						// ID_PARTICIPANT -1 marks a system activity, shown as assigned to the
						// system.
						bool isSystemActivity = DataAccess.GetInt32FieldValue(oDataRowView, "ID_PARTICIPANT", -1) == -1;
						if (isSystemActivity)
						{
							string assignedTo = "";
							// A system activity with no date limit is marked overdue when
							// HasSystemActionTimedOut reports that it exceeded the engine's
							// EngineServiceSystemActivitiesTimeOut setting.
							if (dtDateLimit == DateTime.MinValue && oRequestsFollowUpManager.HasSystemActionTimedOut(iInstanceProcess, iInstanceActivity, pageController.Settings.EngineServiceSystemActivitiesTimeOut))
							{
								assignedTo += "<span class=\"LabelOverdue\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("ProcessInstanceFormSystemActionTimedOut")) + "\">";
							}
							else
							{
								assignedTo += "<span class=\"Label\">";
							}

							assignedTo += pageController.GetLabel("ProcessInstanceFormOtherActionsToDoAssignedTo") + " " + pageController.GetLabel("ProcessInstanceFormOtherActionsToDoSystem");

							assignedTo += "</span>";
							pageController.Write(assignedTo);
						}
						else
						{
							pageController.Write("<span class=\"Label\">", false);
							// An assigned user is shown with a calling card; otherwise PULL
							// actions show the not-assigned-to-a-team-member label and the rest
							// the not-assigned label.
							if (DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE", -1) != -1)
							{
								pageController.Write(pageController.GetLabel("ProcessInstanceFormOtherActionsToDoAssignedTo") + " ", false);
								oProcessDefinitionsDesignManagerDS = oRequestsFollowUpManager.GetUserInfosFromId(DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE", -1));
								if (oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows.Count > 0)
								{
									Helper.CallingCard(pageController, DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE", -1), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "FIRSTNAME", String.Empty), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "LASTNAME", String.Empty), true, bCallingCard);
								}
							}
							else
							{
								pageController.Write(DataAccess.GetStringFieldValue(oDataRowView, "ID_ASSIGN_TYPE", String.Empty) == "PULL" ? pageController.GetLabel("ProcessInstanceFormOtherActionsToDoNoAssignedToTeamMember") : pageController.GetLabel("ProcessInstanceFormOtherActionsToDoNotAssigned"), false);
							}
							pageController.Write("</span>", false);
						}

						// For system activities the date is shown as the next run with the long
						// time pattern, so seconds appear; for other activities it is a time limit
						// with overdue styling.
						if (dtDateLimit != DateTime.MinValue)
						{
							if (isSystemActivity)
							{
								pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormNextRun") + " " + pageController.FormatUtcToLocal(dtDateLimit, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.LongTimePattern) + "</span>", false);
							}
							else
							{
								pageController.Write("<span class=\"" + (dtDateLimit < DateTime.UtcNow ? "LabelOverdue" : "Label") + "\" ", false);
								Helper.DisplayActivityDateLimit(pageController, dtDateLimit, dtDateOpen);
								pageController.Write(">", false);
								pageController.Write(pageController.GetLabel("ProcessInstanceFormOtherActionsToDoTimeLimit") + sDateLimit, false);
								pageController.Write("</span>", false);
							}
						}
						pageController.Write("</td>");
						pageController.Write("</tr>");
					}
					pageController.Write("</table>");  //FollowUpSectionData
					pageController.Write("</td>");
					pageController.Write("</tr>");
					pageController.Write("</table>"); //FollowUpBody
					pageController.Write("</br>");
				}
			}

			//Actions history
			//-----------
			int lngAbsolutePage = pageController.GetInt32HttpParameter("ABSOLUTE_PAGE", 1);
			// History is paged by 100 rows; ABSOLUTE_PAGE defaults to page 1, and bSuperUser is
			// passed to both the page query and the count.
			DataSet oActionsHistoryDS = oRequestsFollowUpManager.GetHistoryActions(iInstanceProcess, bSuperUser, lngAbsolutePage, 100);
			if (oActionsHistoryDS.Tables["WFACTIVITY_INST"].Rows.Count > 0)
			{
				// Header
				pageController.Write("<table class=\"FollowUpSection\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellText\"><span class=\"Title\">" + pageController.GetLabel("ProcessInstanceFormActionsHistoryActionsHistory") + "</span><br>");
				pageController.Write("<span class=\"SubTitle\">" + pageController.GetLabel("ProcessInstanceFormActionsHistoryBrowseTheClosedActions") + "</span></td>");

				// The page total comes from CountPages over CountHistoryActions with the same size
				// of 100; the pager is written only when there is more than one page, and it posts
				// through FORM_FILTER_REFRESH_PAGE.
				int lngTotalPage = pageController.CountPages(oRequestsFollowUpManager.CountHistoryActions(iInstanceProcess, bSuperUser), 100);

				// Paging
				if (lngTotalPage > 1)
				{
					pageController.Paging("PROCESS_INSTANCE_FORM", lngAbsolutePage, lngTotalPage, "FORM_FILTER_REFRESH_PAGE");
				}

				pageController.Write("</tr>");
				pageController.Write("</table>");

				// Foot
				pageController.Write("<table class=\"FollowUpBody\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellIcon\">&nbsp;</td>");
				pageController.Write("<td class=\"CellText\">");
				// Body
				dtvOtherActionsToDoDDV = oActionsHistoryDS.Tables["WFACTIVITY_INST"].DefaultView;
				pageController.Write("<table class=\"FollowUpSectionData\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				if (pageController.PortalDisplayCodeNames)
				{
					pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormActionsHistoryName") + "</span></td>");
				}
				pageController.Write("<td class=\"CellHeaderText\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormActionsHistoryDescription") + "</span></td>");
				pageController.Write("<td class=\"CellHeaderLast\"><span class=\"Label\">&nbsp;</span></td>");
				pageController.Write("</tr>");
				foreach (DataRowView oDataRowView in dtvOtherActionsToDoDDV)
				{
					iInstanceActivity = DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1);

					// Use date close for actions done
					dtDateClose = DataAccess.GetDateTimeFieldValue(oDataRowView, "DATE_CLOSE", DateTime.MinValue);
					// Completed actions are dated by DATE_CLOSE and aborted ones by
					// DATE_STATE_UPDATE; both strings are built and the substate picks one.
					string sDateClose = pageController.FormatUtcToLocal(dtDateClose, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);

					// Use date state update for actions aborted
					DateTime dtDateStateUpdate = DataAccess.GetDateTimeFieldValue(oDataRowView, "DATE_STATE_UPDATE", DateTime.MinValue);
					string sDateStateUpdate = pageController.FormatUtcToLocal(dtDateStateUpdate, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern);


					sDescription = DataAccess.GetStringFieldValue(oDataRowView, "DESCRIPTION", String.Empty).Trim();

					if (pageController.PortalDisplayCodeNames)
					{
						sActivityName = DataAccess.GetStringFieldValue(oDataRowView, "NAME", String.Empty).Trim();
					}
					else
					{
						sActivityName = iInstanceActivity + "-" + sDescription;
					}

					pageController.Write("<tr class=\"ListRow\" onmouseover=\"this.className='ListRowHighLight'\" onmouseout=\"this.className='ListRow'\">");
					// Name
					pageController.Write("<td class=\"CellText\">", false);
					pageController.Write("<span class=\"Label\">", false);
					pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ProcessInstanceFormActionsHistoryActionInformation") + "\" href=\"javascript:{edit(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_ACTIVITY_INST", -1) + ")}\">", false);
					pageController.Write("<img class=\"Icon\" src=\"" + pageController.ImagesFolderPath + "activity_s.svg\">", false);
					pageController.Write(pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sActivityName, 70)) + "</a>", false);

					// Subprocess
					//----------------------
					if (DataAccess.GetInt32FieldValue(oDataRowView, "ID_SUBPROCESS_INST", -1) != -1)
					{
						if ((pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iIdProcess) : pageController.CurrentUserIdentity.IsMemberOfProcessParticipant(iIdProcess)) || bAdministrator)
						{
							WorkflowsManager wm = new WorkflowsManager(pageController.Settings);
							DataRow subRequestRow = wm.GetRequest(DataAccess.GetInt32FieldValue(oDataRowView, "ID_SUBPROCESS_INST", -1));
							iProcessInstance = DataAccess.GetInt32FieldValue(subRequestRow, "ID_PROCESS_INST", -1);
							DataSet SubProcessDS = oActionFollowUpManager.GetSubProcessInformation(iProcessInstance);
							if (DataAccess.GetStringFieldValue(SubProcessDS.Tables["WFPROCESS_INST"].DefaultView[0], "ID_EXEC_TYPE", String.Empty).Equals("ASYNCHR"))
							{
								pageController.Write("<a class=\"Link\" href=\"javascript:goToRequest(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_SUBPROCESS_INST", -1) + ");\">", false);
								pageController.Write("<img class=\"Icon SubProcess\" src=\"" + pageController.ImagesFolderPath + "subprocess_embed.svg\"></a>", false);
							}
							else
							{
								pageController.Write("<a class=\"Link\" href=\"javascript:goToRequest(" + DataAccess.GetInt32FieldValue(oDataRowView, "ID_SUBPROCESS_INST", -1) + ");\">", false);
								pageController.Write("<img class=\"Icon SubProcess\" src=\"" + pageController.ImagesFolderPath + "subprocess_nested.svg\"></a>", false);
							}
						}
					}
					pageController.Write("</span></td>");
					// Description
					if (pageController.PortalDisplayCodeNames)
					{
						pageController.Write("<td class=\"CellText\">", false);
						pageController.Write("<span class=\"Label\" title=\"" + pageController.Server.HtmlEncode(sDescription) + "\">", false);
						pageController.Write(pageController.Server.HtmlEncode(Selnotec.My.Text.StringsHelper.Ellipses(sDescription, 70)), false);
						pageController.Write("</span></td>");
					}

					// Rows that were not aborted say who did the action: the system for sub
					// request steps or rows without an assignee, the real user 'on behalf of' the
					// assignee when the two differ, otherwise the assignee.
					if (!DataAccess.GetStringFieldValue(oDataRowView, "ID_SUBSTATE", String.Empty).Equals("aborted"))
					{
						// Assigned to
						pageController.Write("<td class=\"CellAssignment\">", false);
						pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormActionsHistoryBy") + " ", false);
						if (DataAccess.GetInt32FieldValue(oDataRowView, "ID_SUBPROCESS_INST", -1) != -1 || DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE", -1) == -1)
						{
							pageController.Write(pageController.GetLabel("ProcessInstanceFormActionsHistorySystem"), false);
						}
						else if (DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE", -1) != DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE_REAL", -1))
						{
							oProcessDefinitionsDesignManagerDS = oRequestsFollowUpManager.GetUserInfosFromId(DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE_REAL", -1));
							if (oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows.Count > 0)
							{
								Helper.CallingCard(pageController, DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE_REAL", -1), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "FIRSTNAME", String.Empty), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "LASTNAME", String.Empty), true, bCallingCard);
							}
							pageController.Write(" (" + pageController.GetLabel("ProcessInstanceFormProcessInformationOnBehalfOf") + " ", false);
							oProcessDefinitionsDesignManagerDS = oRequestsFollowUpManager.GetUserInfosFromId(DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE", -1));
							if (oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows.Count > 0)
							{
								Helper.CallingCard(pageController, DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE", -1), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "FIRSTNAME", String.Empty), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "LASTNAME", String.Empty), true, bCallingCard);
							}
							pageController.Write(")", false);
						}
						else
						{
							oProcessDefinitionsDesignManagerDS = oRequestsFollowUpManager.GetUserInfosFromId(DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE", -1));
							if (oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows.Count > 0)
							{
								Helper.CallingCard(pageController, DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ASSIGNEE", -1), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "FIRSTNAME", String.Empty), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "LASTNAME", String.Empty), true, bCallingCard);
							}
						}

						pageController.Write(" " + pageController.GetLabel("ProcessInstanceFormActionsHistoryOnThe") + " ", false);

						pageController.Write(sDateClose, false);
					}
					else
					{
						// Aborted actions say who cancelled them, with -1 shown as the system.
						pageController.Write("<td class=\"CellAssignment\">", false);
						pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormActionsHistoryCancelledBy") + " ", false);
						if (DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ABORTED", -1) == -1)
						{
							pageController.Write(pageController.GetLabel("ProcessInstanceFormActionsHistorySystem"));
						}
						else
						{
							oProcessDefinitionsDesignManagerDS = oRequestsFollowUpManager.GetUserInfosFromId(DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ABORTED", -1));
							if (oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows.Count > 0)
							{
								Helper.CallingCard(pageController, DataAccess.GetInt32FieldValue(oDataRowView, "ID_USER_ABORTED", -1), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "FIRSTNAME", String.Empty), DataAccess.GetStringFieldValue(oProcessDefinitionsDesignManagerDS.Tables["USERS"].Rows[0], "LASTNAME", String.Empty), true, bCallingCard);
							}
						}
						pageController.Write(" " + pageController.GetLabel("ProcessInstanceFormActionsHistoryOnThe") + " ", false);

						pageController.Write(sDateStateUpdate, false);
					}
					pageController.Write("</span></td>");
				}
				pageController.Write("</table>");  //FollowUpSectionData
				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("</table>"); //FollowUpBody
			}

			// FORM_REQUEST is posted by editRequest into the WinRequest popup.
			pageController.Write("<form method=\"POST\" id=\"FORM_REQUEST\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "WFCANVAS_PROCESS_INSTANCE");
			pageController.RegisterHiddenField("ID_PROCESS_INST", iInstanceProcess);
			pageController.RegisterHiddenField("ID_PROCESS", iIdProcess);
			if (bSuperUser)
				pageController.RegisterHiddenField("SUPERUSER", "Y");
			pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
			pageController.Write("</form>");

			// forms for posting requests
			//---------------------------
			pageController.Write("<form method=\"POST\" id=\"FORM_ACTIVITY\" action=\"" + pageController.ScriptPath + "\">", false);
			// FORM_ACTIVITY serves edit(), editFromGraphical(), run() outside launch mode, and
			// ProcessAbort and ProcessDelete, which overwrite QUERY and ACTION; it has no
			// BACKURL_CANCEL field.
			pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_FORM");
			pageController.RegisterHiddenField("ID_PROCESS_INST", iInstanceProcess);
			pageController.RegisterHiddenField("ID_ACTIVITY_INST", String.Empty);
			pageController.RegisterHiddenField("ID_APPLICATION", String.Empty);
			pageController.RegisterHiddenField("ACTION", String.Empty);
			pageController.RegisterHiddenField("NOTIFY_PARTICIPANT", String.Empty);
			if (bSuperUser)
				pageController.RegisterHiddenField("SUPERUSER", "Y");
			pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
			pageController.RegisterHiddenField("SORT_BY", String.Empty);
			pageController.RegisterHiddenField("SORT_ORDER", String.Empty);
			pageController.RegisterHiddenField("EXPAND_COMMENTS", String.Empty);
			pageController.Write("</form>");
			// FORM_PROCESS is posted by editSub once the script fills in the instance ID.
			pageController.Write("<form method=\"POST\" id=\"FORM_PROCESS\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
			pageController.RegisterHiddenField("ID_PROCESS_INST", String.Empty);
			if (bSuperUser)
				pageController.RegisterHiddenField("SUPERUSER", "Y");
			pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
			pageController.Write("</form>");
			// FORM_DOWNLOAD defaults to the WFGEN_SECURED_DOWNLOAD_FRAME target; downloadFile
			// replaces the target on each call.
			pageController.Write("<form method=\"POST\" id=\"FORM_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">", false);
			pageController.RegisterHiddenField("QUERY", "DATASET_FILE_DOWNLOAD");
			pageController.RegisterHiddenField("ID_PROCESS", iIdProcess);
			pageController.RegisterHiddenField("ID_RELDATA", String.Empty);
			pageController.RegisterHiddenField("ID_DATASET", String.Empty);
			pageController.RegisterHiddenField("NUM_VALUE", String.Empty);
			pageController.RegisterHiddenField("NO_CHARSET", "Y");
			pageController.RegisterHiddenField("NO_REDIRECTION", "Y");
			pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
			pageController.RegisterHiddenField("ATTACHMENT", "N");
			pageController.Write("</form>");

			// FORM_PROCESS_SHOW defaults to the parent request ID (0 for a top-level request), but
			// goToRequest always sets the ID; SUPERUSER keeps the current mode and ABSOLUTE_PAGE
			// the history page across reloads.
			pageController.Write("<form method=\"POST\" id=\"FORM_PROCESS_SHOW\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
			pageController.RegisterHiddenField("ID_PROCESS_INST", iParentActivityInst);
			pageController.RegisterHiddenField("SUPERUSER", (bSuperUser ? "Y" : String.Empty));
			pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
			pageController.RegisterHiddenField("SORT_BY", String.Empty);
			pageController.RegisterHiddenField("SORT_ORDER", String.Empty);
			pageController.RegisterHiddenField("EXPAND_COMMENTS", String.Empty);
			pageController.RegisterHiddenField("SHOW_GRAPH_DIALOG", "N");
			pageController.RegisterHiddenField("ABSOLUTE_PAGE", lngAbsolutePage);
			pageController.Write("</form>");
			// FORM_ACTIVITY_RUN is posted by run() only when bHideRunAction was set.
			pageController.Write("<form method=\"POST\" id=\"FORM_ACTIVITY_RUN\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("QUERY", "APPLICATION_START");
			pageController.RegisterHiddenField("ID_PROCESS_INST", iInstanceProcess);
			pageController.RegisterHiddenField("ID_ACTIVITY_INST", String.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESSID", iFilteredProcess);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserDelegator);
			pageController.Write("</form>");

			if (pageController.PortalEnableComments)
			{
				// The comments list is written after the forms, under the same flag as its scripts
				// in the head.
				CommentsPages.ShowList(pageController);
			}

			pageController.Write("<iframe style=\"display:none;\" name=\"WFGEN_SECURED_DOWNLOAD_ATTACHMENT_FRAME\" src=\"about:blank\"></iframe>");

			// Hidden containers that the script below turns into dialogs.
			pageController.Write(
					"<div id=\"WFD_ProcessInstanceForm_LVL2\" style=\"display: none;\" ></div>" +
					"<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>" +
					"<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

			pageController.Write("</body>");
			pageController.Write("</html>");

			// Written after the closing html tag: sets the image folder and the dialog button
			// labels, and creates the three dialogs with autoOpen false so they only show when a
			// script opens them.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
			pageController.Write("  var LabelsPopup = new Array();");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
			pageController.Write("  $WFD_ProcessInstanceForm_LVL2 = $(\"#WFD_ProcessInstanceForm_LVL2\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_SHOW_FORM_WFD_ProcessInstanceForm_DOC = window;");
			pageController.Write("</script>");

			// destructions
			oNextActionsAssignDS?.Dispose();
			// The null-conditional calls cover the data sets that are only created in some modes
			// or branches, such as the normal-mode lists.
			oNextActionsToDoDS?.Dispose();
			oActionsHistoryDS?.Dispose();
			oOtherActionsToDoDS?.Dispose();
			oRequestDS?.Dispose();
			oSubProcessDS?.Dispose();
			dsTeamNextActionsToDoDS?.Dispose();
			oProcessDataDS?.Dispose();
			oProcessDefinitionsDesignManagerDS?.Dispose();
		}
		#endregion

		#region ProcessInstanceData
		//-----------------------------------------------------
		/// <include file='API_PortalWebUI_doc.xml' path='PortalWebUI/funcs[@name="RequestFollowUp.ProcessInstanceDat [API Portal]"]/*'/>
		public static void ProcessInstanceData(PageController pageController)
		{
			// parameters
			// ----------
			int iInstanceProcess = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);

			// instanciations
			// --------------
			RequestsFollowUpManager oRequestsFollowUpManager = new RequestsFollowUpManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);


			// default header and title
			// ------------------------
			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, false, false);

			// forms
			pageController.Write("<script>");
			// functions
			pageController.Write("function downloadFile(idReldata, idDataset, numValue, isAttachment, target) {");
			// downloadFile is defined here as on the follow-up card: it fills FORM_DOWNLOAD,
			// written at the end of the body, and posts it into the given target.
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').ID_RELDATA.value=idReldata;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').ID_DATASET.value=idDataset;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').NUM_VALUE.value=numValue;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').ATTACHMENT.value=isAttachment;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').target=target;");
			pageController.Write("	document.getElementById('FORM_DOWNLOAD').submit();");
			pageController.Write("}");
			pageController.Write("</script>");
			pageController.Write("</head>");

			// The request must exist before any access check; an unknown ID ends with a not-found
			// message.
			DataSet oRequestDS = oRequestsFollowUpManager.GetRequestWithSubProcess(iInstanceProcess);

			// check if there is no record
			if (oRequestDS.Tables["WFPROCESS_INST"].Rows.Count == 0)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ProcessInstanceDataCheckIfRequestExistErrorTitleIncorrectRequest"), pageController.GetLabel("ProcessInstanceDataCheckIfRequestExistErrorTheRequestNumberWasNotFound", iInstanceProcess));
				return;
			}

			int iIdProcess = DataAccess.GetInt32FieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "ID_PROCESS", -1);
			// Two checks run in order: the identity must be a participant of the process, and it
			// must also be an administrator, a process manager, a supervisor of this request, have
			// acted in it, or be a request viewer. Failing either gives the same security error.
			if (!(pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iIdProcess) : pageController.CurrentUserIdentity.IsMemberOfProcessParticipant(iIdProcess)))
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ProcessInstanceDataCheckIfUserParticipantOfRequestErrorTitleSecurity"), pageController.GetLabel("ProcessInstanceDataCheckIfUserParticipantOfRequestErrorYouAreNotAParticipantOfTheRequestNumber", iInstanceProcess));
				return;
			}

			Selnotec.Workflow.Security.WorkflowUserIdentity oIdentity = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity;
			if (!(oIdentity.IsAdministrator || oIdentity.IsMemberOfProcessManager(iIdProcess) || oIdentity.IsRequestSupervisor(iInstanceProcess) || oIdentity.HasActedInRequest(iInstanceProcess) || oIdentity.IsMemberOfProcessRequestViewer(iIdProcess)))
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ProcessInstanceDataCheckIfUserParticipantOfRequestErrorTitleSecurity"), pageController.GetLabel("ProcessInstanceDataCheckIfUserParticipantOfRequestErrorYouAreNotAParticipantOfTheRequestNumber", iInstanceProcess));
				return;
			}

			// The data is loaded and listed with the elevated flag false whatever the user's role;
			// GenerateProcessDataList here gets true for its last two flags where the card passes
			// false.
			DataSet oProcessDataDS = oRequestsFollowUpManager.GetAssociatedData(iInstanceProcess, iIdProcess, false);
			Hashtable htResult = Helper.GenerateProcessDataList(pageController, oProcessDataDS, false, iIdProcess, true, true);
			pageController.Write("<body class=\"PortalDialogPage\">");


			// request name
			//-------------
			pageController.Write("<table class=\"Header\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
			pageController.Write("<tr class=\"Row\">");
			// Each '#' in the process name is replaced by the label looked up under the key '#'.
			pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + Selnotec.My.Data.DataAccess.GetStringFieldValue(oRequestDS.Tables["WFPROCESS_INST"].Rows[0], "NAME", String.Empty).Replace("#", pageController.GetLabel("#")) + "</span></td>");
			pageController.Write("</tr>");
			pageController.Write("</table><br>");


			// related data
			//-------------
			if (Convert.ToInt32(htResult["count"]) != 0)
			{
				// With data, the generated rows go into a DataList table; without data a single
				// blank row keeps the layout.
				pageController.Write("<table class=\"PopUpData\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellText\">");

				// list title
				pageController.Write("<table class=\"ListRowHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("<tr class=\"Row\">");
				pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationAssociatedData") + "</span></td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");

				// list scroll top
				pageController.Write("<table class=\"DataList\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">");

				pageController.Write(htResult["buffer"].ToString());
				pageController.Write("</table>");

				pageController.Write("</div>");
				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");
			}
			else
			{
				// we might want to show an empty list
				pageController.Write("<table class=\"PopUpData\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellText\">");

				// list title
				pageController.Write("<table class=\"ListRowHeader\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("  <tr class=\"Row\">");
				pageController.Write("    <td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormProcessInformationAssociatedData") + "</span></td>");
				pageController.Write("  </tr>");
				pageController.Write("</table>");

				// list scroll top
				pageController.Write("<div id=\"oReldataList\" class=\"DataContainer\" style=\"OVERFLOW:Auto;\">");
				pageController.Write("  <table class=\"DataList\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" width=\"100%\">");
				pageController.Write("    <tr class=\"ListRow\">");
				pageController.Write("      <td class=\"CellDescription\"><span class=\"Label\">&nbsp;</span></td>");
				pageController.Write("      <td class=\"CellValue\"><span class=\"Label\">&nbsp;</span></td>");
				pageController.Write("    </tr>");
				pageController.Write("  </table>");
				pageController.Write("</div>");

				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");
			}

			// forms for links
			//----------------
			pageController.Write("<form method=\"POST\" id=\"FORM_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">");
			// Posts QUERY=DATASET_FILE_DOWNLOAD with NO_CHARSET and NO_REDIRECTION set to Y;
			// ATTACHMENT starts at N and downloadFile overwrites it.
			pageController.RegisterHiddenField("QUERY", "DATASET_FILE_DOWNLOAD");
			pageController.RegisterHiddenField("ID_PROCESS", iIdProcess);
			pageController.RegisterHiddenField("ID_RELDATA", String.Empty);
			pageController.RegisterHiddenField("ID_DATASET", String.Empty);
			pageController.RegisterHiddenField("NUM_VALUE", String.Empty);
			pageController.RegisterHiddenField("NO_CHARSET", "Y");
			pageController.RegisterHiddenField("NO_REDIRECTION", "Y");
			pageController.RegisterHiddenField("ATTACHMENT", "N");
			pageController.Write("</form>");

			pageController.Write("</body>");
			pageController.Write("</html>");

			// destructions
			oRequestDS.Dispose();
			oProcessDataDS?.Dispose();
		}
		#endregion

	}
}
