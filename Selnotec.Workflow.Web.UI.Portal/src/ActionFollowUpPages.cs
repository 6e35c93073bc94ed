/*
 * Three static handlers render the portal pages for one activity instance of a workflow request,
 * all working through the PageController for HTTP parameters, labels, user identities and HTML
 * output. ActivityInstanceForm loads the activity, checks the caller's access and works out which
 * buttons and which assignment list to show. It also writes the hidden forms that its scripts
 * post. ActivityInstanceRun reads the posted DOACTION, checks access again, runs each
 * dash-separated step through WorkflowsManager and then redirects the browser.
 * ActivityInstanceRestart checks the caller's rights, restarts a timed-out action and posts back
 * to the request form. Each handler writes an error message and returns as soon as a check or call
 * fails.
 */
using Selnotec.My.Data;
using Selnotec.Security;
using Microsoft.Security.Application;
using System.Collections;
using System;
using System.Data;
using System.Web;
using Selnotec.My.Text;
using Selnotec.Web.UI;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System.Threading.Tasks;
using System.Linq;

namespace Selnotec.Workflow.Web.UI.Portal
{
	/// <summary>
	/// Holds only static handlers and no state, so the handlers share nothing between calls apart
	/// from what they get from the PageController.
	/// </summary>
	internal class ActionFollowUpPages
	{
		/// <summary>
		/// Runs the steps named in DOACTION against ID_ACTIVITY_INST of ID_PROCESS_INST for the
		/// effective user. In delegation mode that is the delegated identity. It then writes a
		/// script redirect or an auto-submitted form. Data is read, then access is checked, then
		/// the steps run in order, then the redirect target is chosen.
		/// </summary>
		public static void ActivityInstanceRun(PageController pageController)
		{
			// Splits compound actions such as "ASSIGN-START-COMPLETE" into ASSIGN, START and
			// COMPLETE. "CANCEL_ASSIGN" uses an underscore, so it stays a single token.
			string sDoActionSeparator = "-";
			DataSet oDS = null;
			// Both ids and the filter default to -1. They are echoed into the redirect URL and the
			// hidden fields so the next page keeps the same context.
			int filteredProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			int processInstanceId = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
			// Only records that the caller asked for super-user mode (SUPERUSER=Y or U=Y). It
			// grants nothing by itself: the real rights are worked out into bIsAdministrator
			// below, and this flag only decides whether those checks are tried.
			bool bIsAdmin = pageController.GetHttpParameter("SUPERUSER", String.Empty) == "Y" || pageController.GetHttpParameter("U", String.Empty) == "Y";
			bool bIsAdministrator;
			string sBackurlCancel = pageController.GetHttpParameter("BACKURL_CANCEL", String.Empty);
			int userDelegatorId = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
			string doAction = pageController.GetHttpParameter("DOACTION", String.Empty);
			int activityInstanceId = pageController.GetInt32HttpParameter("ID_ACTIVITY_INST", -1);
			int assignUserId = pageController.GetInt32HttpParameter("ID_USER_ASSIGNEE", -1);
			string backurl = pageController.GetHttpParameter("BACKURL_SUBMIT", String.Empty);
			string queryRedir = pageController.GetHttpParameter("QUERY_REDIR", String.Empty);
			string sBackTargetSubmit = pageController.GetHttpParameter("BACKTARGET_SUBMIT", String.Empty);
			string sBackTargetCancel = pageController.GetHttpParameter("BACKTARGET_CANCEL", String.Empty);

			string sRedirect = null;
			ActionFollowUpManager oActionFollowUpManager = new ActionFollowUpManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

			WorkflowsManager myWorkflowsManager = new WorkflowsManager(pageController.Settings);
			// The effective user id, which is compared with the stored assignee before START-type
			// steps. In delegation mode it belongs to the delegated identity, not the logged-in
			// user.
			int iUserID = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId;
			/*
			 * ------------------------------------------------------------------------
			 * Header
			 * ------------------------------------------------------------------------
			 */
			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"));
			// The header and opening body tag are written before any check, so every error message
			// written below lands inside the page body.
			pageController.Write("<body>");

			/* 
			 * we first check the group of the user requesting the action follow-up 
			 */
			if (bIsAdmin)
			{
				// The first source of admin rights is the global administrator flag of the
				// effective identity, and it is consulted only when super-user mode was requested.
				bIsAdministrator = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsAdministrator : pageController.CurrentUserIdentity.IsAdministrator;
			}
			else
			{
				bIsAdministrator = false;
			}
			/* 
			 * Gets the activity's info 
			 */
			FilterCriteriaCollection oFilterCriteriaCollection = new FilterCriteriaCollection();
			// Both filters target the AI alias, so the query returns at most the row of this one
			// activity instance inside this request.
			oFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "AI.ID_PROCESS_INST", ComparisonOperators.Equal));
			oFilterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_INST", activityInstanceId, "AI.ID_ACTIVITY_INST", ComparisonOperators.Equal));

			try 
			{
				// The data set is needed for the existence check, the state check and the
				// assignment fields read below.
				oDS = oActionFollowUpManager.GetExistingActionInformation(oFilterCriteriaCollection);
			}
			catch(Exception ex)
			{
				// If the call throws, oDS is still null because the assignment never happened, so
				// the null check is what keeps this line from throwing in turn.
				if(oDS != null) oDS.Dispose();
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
				return;
			}

			/* 
			 * Tests if the current activity id still exists
			 * It can be erased manually by the administrator
			 */
			if (oDS.Tables["WFACTIVITY_INST"].Rows.Count == 0)
			{
				// No row means the activity instance is gone, for example deleted by an
				// administrator. The handler stops before any workflow call is made.
				pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceRunErrorTitleIncorrectRequest"), pageController.GetLabel("ActivityInstanceRunErrorMessageTheActionCannotBeFound"));
				return;
			}
			else if (DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "ID_STATE", String.Empty).Equals("closed"))
			{
				// A closed activity is refused, so a second post of the same button, such as a
				// double click or a browser resubmit, does not try to run the steps again.
				pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceRunErrorTitleIncorrectRequest"), pageController.GetLabel("ActivityInstanceRunErrorMessageTheActionHasAlreadyBeenDone"));
				return;
			}
			
			// Missing columns fall back to -1 or an empty string. An unassigned action therefore
			// has iUserIdAssignee -1, which can never equal a real user id in the START check
			// below.
			int iProcessId              = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "ID_PROCESS", -1);
			string sAssignType          = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "ID_ASSIGN_TYPE", string.Empty);
			int iUserIdAssignee			= DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "ID_USER_ASSIGNEE", -1);
			// When the activity is flagged "Y", COMPLETE and CANCEL run on a background task, just
			// as they do when the portal-wide background setting is on.
			bool bCompleteASynchronously = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "COMPLETE_ASYNC") == "Y";

			/* 
			 * Checks for the admin and manager groups
			 */
			if (bIsAdmin && !bIsAdministrator)
			{
				// Second admin source: membership in the manager group of the process folder. It
				// is tried only when super-user mode was requested and the global flag was false,
				// and the folder id is looked up only on the branch that runs.
				bIsAdministrator = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessFolderManager(oActionFollowUpManager.GetProcessFolderIdentifier(iProcessId)) : pageController.CurrentUserIdentity.IsMemberOfProcessFolderManager(oActionFollowUpManager.GetProcessFolderIdentifier(iProcessId));
			}

			/* 
			 * Checks if the connected user is participant 
			 */
			bool bIsParticipant = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iProcessId) : pageController.CurrentUserIdentity.IsMemberOfProcessParticipant(iProcessId);

			if (!bIsAdministrator)
			{
				// Supervisor membership raises bIsAdministrator even when super-user mode was not
				// requested. This matters because the flag is passed to AssignAction and
				// CancelActionAssignment.
				bIsAdministrator = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessSupervisor(iProcessId) : pageController.CurrentUserIdentity.IsMemberOfProcessSupervisor(iProcessId);
			}

			// The caller must be a participant of the process or hold one of the admin-level
			// rights above. Otherwise no step runs.
			if (!bIsParticipant && !bIsAdministrator)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceRunErrorTitleSecurity"), pageController.GetLabel("ActivityInstanceRunErrorMessageYouAreNotAParticipantOfTheRequest"));
				return;
			}

			// Start-type requests are tied to the assignee unless the assignment type is PULL.
			// Example: assignee 42, user 17, type PUSH_MANUAL_BYCOORD with DOACTION=START is
			// refused. With PULL the same request passes, because the ASSIGN step claims the
			// action first. A bare COMPLETE or CANCEL is not covered by this check.
			if (doAction.Equals("START") || doAction.Equals("ASSIGN-START") || doAction.Equals("START-COMPLETE") || doAction.Equals("ASSIGN-START-COMPLETE"))
			{
				if (sAssignType != "PULL" && iUserID != iUserIdAssignee)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceRunErrorTitleSecurity"), pageController.GetLabel("ActivityInstanceRunErrorMessageYouAreNotAParticipantOfTheActionsRequest"));
					return;
				}
			}
			// The same effective identity that the checks above used is passed to each workflow
			// call.
			var user = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity;
			// Tokens run strictly left to right, and a token that matches no case is skipped
			// silently. Example: "ASSIGN-START-COMPLETE" assigns, then starts, then completes
			// within one request.
			foreach (string action in doAction.Split(sDoActionSeparator.ToCharArray()))
			{
				try
				{
					switch (action)
					{
						case "ASSIGN":
							// The new assignee comes from ID_USER_ASSIGNEE. The form fills that
							// field with the current user for accept and start buttons, or with
							// the entry chosen in the assignment list.
							WorkflowUserIdentity newAssignee = new WorkflowUserIdentity(assignUserId, pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
							// bIsAdministrator lets the workflow layer apply the looser admin
							// rules when it assigns or reassigns.
							myWorkflowsManager.AssignAction(processInstanceId, activityInstanceId, user, newAssignee, bIsAdministrator);
							break;

						case "CANCEL_ASSIGN":
							myWorkflowsManager.CancelActionAssignment(processInstanceId, activityInstanceId, user, bIsAdministrator);
							break;

						case "START":
							myWorkflowsManager.StartAction(processInstanceId, activityInstanceId, user);
							break;

						case "COMPLETE":
							// Completes synchronously unless the portal setting or the activity's
							// COMPLETE_ASYNC flag asks for background work.
							if (!pageController.PortalActivityCompleteInBackground && !bCompleteASynchronously)
								myWorkflowsManager.CompleteAction(processInstanceId, activityInstanceId, user);
							else
							{
								// With Task.Run the page goes on to redirect without waiting. Any
								// exception thrown inside the task is held by the Task and never
								// reaches the catch blocks below, and the lambda uses the ids and
								// identity read above.
								Task.Run(() => { myWorkflowsManager.CompleteAction(processInstanceId, activityInstanceId, user); });
							}
							break;

						case "CANCEL":
							// Uses the same synchronous-or-background rule as COMPLETE.
							if (!pageController.PortalActivityCompleteInBackground && !bCompleteASynchronously)
								myWorkflowsManager.CancelAction(processInstanceId, activityInstanceId, user, "CANCEL");
							else
							{
								// Same detached pattern as COMPLETE. The literal "CANCEL" is
								// passed through as the fourth argument.
								Task.Run(() => { myWorkflowsManager.CancelAction(processInstanceId, activityInstanceId, user, "CANCEL"); });
							}
							break;
					}
				}
				catch(WorkflowException workflowException)
				{
					// A failed notification e-mail only raises an alert, and the loop goes on with
					// the next token. The workflow step itself is treated as done.
					if ((int)workflowException.Number == (int)WorkflowLibraryException.EMAIL_NOT_SENT)
						pageController.WriteAlert(pageController.GetLabel("FollowUpPagesEmailNotSent"));
					else
					{
						// Any other workflow error stops processing. Steps that already ran stay
						// applied: for "ASSIGN-START", a failing START leaves the assignment in
						// place.
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), workflowException.Message, workflowException);
						return;
					}
				}
				catch(Exception ex)
				{
					// Unexpected errors also end the page, with the generic workflow label in
					// place of the exception message.
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionWorkflowError"), ex);
					return;
				}
			}

			// This path applies only to the exact DOACTION "ASSIGN" coming from the quick-view
			// assignment panel. The script it builds may still be replaced below if a back URL
			// applies.
			if (pageController.PortalQuickViewEnabled && doAction == "ASSIGN" && sBackTargetSubmit == "QUICK_VIEW_ASSIGN")
			{
				sRedirect = "<script type=\"text/javascript\">";
				sRedirect += "$(document).ready(function(){";
				// The download URL uses the configured quick-view data name, or "FORM_ARCHIVE"
				// when that setting is empty, together with the current request id.
				string downloadUrl = string.Format("{0}?QUERY=DOWNLOAD_DATA_FILE&DATA_NAME={1}&ID_PROCESS_INST={2}", pageController.ScriptPath, (!string.IsNullOrEmpty(pageController.PortalQuickViewDataName) ? pageController.PortalQuickViewDataName : "FORM_ARCHIVE"), processInstanceId);
				// The URL that Helper.GetSanitizedUrl returns for backurl and downloadUrl is
				// placed inside a double-quoted JavaScript string and loaded in the current frame.
				sRedirect += $@"  document.location.href=""{Helper.GetSanitizedUrl(backurl, downloadUrl)}"";";
				// The script clears the three footer areas of the parent page's popup so that none
				// of its buttons stay active after the assignment.
				sRedirect += "  parent.$('#cboxFooterLeft').html('');";
				sRedirect += "  parent.$('#cboxFooterCenter').html('');";
				sRedirect += "  parent.$('#cboxFooterRight').html('');";
				sRedirect += "  var sectionName = parent.$('#QV_SECTION_NAME').val();";
				sRedirect += "  var itemId = parent.$('#QV_ITEM_ID').val();";
				// The field id is built from values in the parent page. Example: section "S1" and
				// item "7" give "#S1_7_DONE", which is set to Y to mark that item as handled.
				sRedirect += "  parent.$('#'+sectionName+'_'+itemId+'_DONE').val('Y');";
				// Asks the parent page to refresh once the popup closes.
				sRedirect += "  parent.$('#QV_REFRESH_PAGE').val('Y');";
				sRedirect += "});";
				sRedirect += "</script>";
			}

			// Builds a link back to the activity form through the CONTEXT query. Example: script
			// path P with request 100, activity 5 and both filters -1 gives
			// "P?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_FORM&ID_PROCESS_INST=100&ID_ACTIVITY_INST=5&FILTER_PROCESSID=-1&ID_USER_DELEGATOR=-1".
			string redirparams = string.Format("{0}?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_FORM&ID_PROCESS_INST={1}&ID_ACTIVITY_INST={2}&FILTER_PROCESSID={3}&ID_USER_DELEGATOR={4}", pageController.ScriptPath, processInstanceId, activityInstanceId, filteredProcessId, userDelegatorId);

			// Contains also matches "CANCEL_ASSIGN", so both cancel kinds use the cancel back URL.
			// When the cancel back URL is set, this replaces any quick-view script built above.
			if (doAction.Contains("CANCEL") && !string.IsNullOrEmpty(sBackurlCancel))
			{
				// The target name is JavaScript-encoded and used as the object whose location
				// changes. Without a target, the parent document is redirected.
				if (!string.IsNullOrEmpty(sBackTargetCancel))
					sRedirect = $@"<script>" + Encoder.JavaScriptEncode(sBackTargetCancel, false) + $@".location.href=""{Helper.GetSanitizedUrl(sBackurlCancel,redirparams)}"";</script>";
				else
					sRedirect = $@"<script>parent.document.location.href=""{Helper.GetSanitizedUrl(sBackurlCancel,redirparams)}"";</script>";
			}
			// Applies only when DOACTION is one of the listed start and complete combinations
			// (Helper.IsInStringArray with a comma separator) and a submit back URL was posted. A
			// plain "ASSIGN" never takes this branch.
			if (Helper.IsInStringArray(doAction, "START,ASSIGN-START,COMPLETE,START-COMPLETE,ASSIGN-START-COMPLETE", ",") && !string.IsNullOrEmpty(backurl))
			{
				// The same target rule as the cancel branch, but using the submit target and the
				// submit back URL.
				if (!string.IsNullOrEmpty(sBackTargetSubmit))
					sRedirect = $@"<script>" + Encoder.JavaScriptEncode(sBackTargetSubmit, false) + $@".location.href=""{Helper.GetSanitizedUrl(backurl, redirparams)}"";</script>";
				else
					sRedirect = $@"<script>parent.document.location.href=""{Helper.GetSanitizedUrl(backurl, redirparams)}"";</script>";
			}

			// A script redirect, when one was built, replaces the form post entirely.
			if (!string.IsNullOrEmpty(sRedirect))
			{
				pageController.Write(sRedirect);
			}
			else
			{
				// Fallback redirect: a POST form back to the portal script that the inline script
				// below submits right away.
				pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
				// QUERY_REDIR lets the caller choose the next page. Otherwise the request form
				// opens, with QUERY_FROM marking where the post came from.
				if (!string.IsNullOrEmpty(queryRedir))
				{
					pageController.RegisterHiddenField("QUERY", queryRedir);
				}
				else
				{ 
					pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
					pageController.RegisterHiddenField("QUERY_FROM", "ACTIVITY_INSTANCE_ACTION");
				}

				pageController.RegisterHiddenField("ID_PROCESS_INST", processInstanceId);
				pageController.RegisterHiddenField("ID_ACTIVITY_INST", activityInstanceId);
				// SUPERUSER is carried forward only when it was requested, so the next page keeps
				// super-user mode without granting it afresh.
				if (bIsAdmin != false)
				{
					pageController.RegisterHiddenField("SUPERUSER", "Y");
				}
				pageController.RegisterHiddenField("FILTER_PROCESSID", filteredProcessId);
				pageController.RegisterHiddenField("ID_USER_DELEGATOR", userDelegatorId);
				pageController.Write("</form>");
				// Submitting as soon as the script runs turns the page into a redirect the user
				// never sees.
				pageController.Write("<script>document.getElementById('FORM_REDIR').submit();</script>");
			}
			pageController.Write("</body></html>");

			// Releases the activity data set once the page has been written.
			if(oDS != null) oDS.Dispose();
		}

		/// <summary>
		/// Restarts a timed-out action for ID_ACTIVITY_INST. It uses only the logged-in identity,
		/// never a delegated one, and builds the page header only after the restart succeeds.
		/// </summary>
		public static void ActivityInstanceRestart(PageController pageController)
		{
			/* Checks for the admin and manager groups */
			if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsProcessFolderManager)
			{
				// Coarse first gate: global administrator, or manager of any process folder. A
				// process-specific check follows once the process id is known.
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
				return;
			}

			// Both ids default to -1. With -1 the lookup below finds no row and the "cannot be
			// found" message is shown.
			int processInstanceId	= pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
			int activityInstanceId  = pageController.GetInt32HttpParameter("ID_ACTIVITY_INST", -1);

			ActionFollowUpManager oActionFollowUpManager = new ActionFollowUpManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			WorkflowsManager myWorkflowsManager = new WorkflowsManager(pageController.Settings);

			/* Gets the activity's info */
			FilterCriteriaCollection oFilterCriteriaCollection = new FilterCriteriaCollection();
			oFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "AI.ID_PROCESS_INST", ComparisonOperators.Equal));
			oFilterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_INST", activityInstanceId, "AI.ID_ACTIVITY_INST", ComparisonOperators.Equal));

			// This call is not wrapped in try, so a data access failure here propagates to the
			// caller instead of becoming an error message.
			DataSet workflowDS = oActionFollowUpManager.GetExistingActionInformation(oFilterCriteriaCollection);

			/* Tests if the current activity id still exists
			 * It can be erased manually by the administrator */
			
			if (workflowDS.Tables["WFACTIVITY_INST"].Rows.Count == 0)
			{
				// Same existence check as ActivityInstanceRun: a deleted activity is reported
				// instead of restarted.
				pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceRunErrorTitleIncorrectRequest"), pageController.GetLabel("ActivityInstanceRunErrorMessageTheActionCannotBeFound"));
				return;
			}
			else if (DataAccess.GetStringFieldValue(workflowDS.Tables["WFACTIVITY_INST"].Rows[0], "ID_STATE", String.Empty).Equals("closed"))
			{
				// A closed activity cannot be restarted.
				pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceRunErrorTitleIncorrectRequest"), pageController.GetLabel("ActivityInstanceRunErrorMessageTheActionHasAlreadyBeenDone"));
				return;
			}

			// The process id allows the finer check against the managers of this one process.
			int processId = DataAccess.GetInt32FieldValue(workflowDS.Tables["WFACTIVITY_INST"].Rows[0], "ID_PROCESS", -1);

			/* Checks for the admin and manager groups */
			if (!pageController.CurrentUserIdentity.IsAdministrator && !pageController.CurrentUserIdentity.IsMemberOfProcessManager(processId))
			{
				// Second gate. Example: a folder manager who does not manage process 12 passes the
				// first gate and is stopped here.
				pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceRunErrorTitleSecurity"), pageController.GetLabel("ActivityInstanceRunErrorMessageYouAreNotAParticipantOfTheRequest"));
				return;
			}

			/*
			 * Restart of the action :
			 * _ we verify that the action id system
			 * _ we verify that its duration is up 
			 */
			if (!pageController.CurrentUserIdentity.CanRestartAction(processInstanceId, activityInstanceId, pageController.Settings.EngineServiceSystemActivitiesTimeOut))
			{
				// CanRestartAction receives the same engine timeout setting that the form uses
				// when deciding whether to show the restart button, so both places apply one rule.
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ActivityInstanceRestartErrorMessageActionCannotRestart"));
				return;
			}

			try
			{
				// Runs as the logged-in identity, matching the rights checked above.
				myWorkflowsManager.RestartAction(processInstanceId, activityInstanceId, pageController.CurrentUserIdentity);
			}
			catch(WorkflowException workflowException)
			{
				// As in ActivityInstanceRun, a failed notification e-mail only raises an alert,
				// and the redirect below still happens.
				if ((int)workflowException.Number == (int)WorkflowLibraryException.EMAIL_NOT_SENT)
					pageController.WriteAlert(pageController.GetLabel("FollowUpPagesEmailNotSent"));
				else
				{ 
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), workflowException.Message, workflowException);
					return;
				}
			}
			catch(Exception ex)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionWorkflowError"), ex);
				return;
			}

			/*
			 * Redirections
			 */	
			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"));
			// The header and body are written only now, after all checks and the restart.
			pageController.Write("<body>");

			// Auto-posts to the request form. QUERY_FROM tells that page the post came from a
			// restart.
			pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
			pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
			pageController.RegisterHiddenField("QUERY_FROM", "ACTIVITY_INSTANCE_RESTART");
			pageController.RegisterHiddenField("ID_PROCESS_INST", processInstanceId);
			pageController.RegisterHiddenField("ID_ACTIVITY_INST", activityInstanceId);
			// These three values are forwarded as received, without the -1 defaults used
			// elsewhere.
			pageController.RegisterHiddenField("FILTER_PROCESSID", pageController.GetHttpParameter("FILTER_PROCESSID"));
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", pageController.GetHttpParameter("ID_USER_DELEGATOR"));
			pageController.RegisterHiddenField("SUPERUSER", pageController.GetHttpParameter("SUPERUSER")); 
			pageController.Write("</form>");
				
			// Submitting right away makes the page a redirect.
			pageController.Write("<script>document.getElementById('FORM_REDIR').submit();</script>");
						
			pageController.Write("</body>");
			pageController.Write("</html>");
		}

		/// <summary>
		/// Renders the follow-up page for one activity instance. It writes the client scripts,
		/// loads the activity, resolves access rights, computes the assignment, start, close,
		/// cancel and abort permissions, and then writes the header, the information table, the
		/// data list, the buttons, the assignment list and the hidden forms. In quick-view mode
		/// (BACKTARGET_SUBMIT "QUICK_VIEW_ASSIGN") it writes only the assignment part.
		/// </summary>
		public static void ActivityInstanceForm(PageController pageController)
		{
			string sActivityState, sActivityName, sActivityDescription, sProcessName, sProcessDescription, sActionDescription;
			string sParticipantName = null;
			string sParticipantDescription = null;
			string sSubProcessName = null;
			string sErrorMsg, sErrorCode, sErrorSource;
			string sCustomExceptionLabel = null;
			string sErrorDescription = null;
			string sActivitySubState, sActivityType, sAssignType, sExceptionType;
			string sNotificationProcessExecType = null;
			int iProcessId;
			int count = 0;
			int requestInitiator, assigneeId, assigneeIdReal;
			int iParticipantId = 0;
			int activityId, activityAssignId, iSubProcessInstanceID;
			int iUserDataAssigneeUserId = 0;
			int iUserDataAssigneeId, iProcessAssignId, abortingUserId, iErrorNum;
			bool isTestRequest;
			bool bIsManager = false;
			bool bIsRequestSupervisor = false;
			// True when the effective user takes part in the sub-request's process. It allows the
			// sub-request link to appear for users without super-user access.
			bool isAppInSubprocessDisplayedInParticipantPartOfCurrentActivity = false;
			bool requestIsOpen, isCoordinatorOfAssigneeParticipant;
			bool ParticipantHasAccess = false;
			bool bIsCurrentUserCandidate;
			// True when the effective user is the stored assignee whatever the sub-state. It gates
			// the close and relaunch buttons.
			bool bIsCurrentUserCandidateForCloseState = false;
			bool hasException;
			// Set by GetParticipantUsers when the participant has more users than
			// PortalMaxMapToUsers. It switches the list to a name search.
			bool bUserNumberOverMaxMapToUsersForAssigneeList = false;
			// Decides whether a link to switch into administrator or manager view is shown to a
			// user browsing in user mode.
			bool bCanSwitchToSuperUserAccess = false;
			// Chooses the participant-wide user list over the list taken from request data.
			bool bGetAssigneeListFromUserData = false;
			DateTime dActivityDT_LIMIT, dActivityDT_CLOSE, dActivityDT_OPEN, dActivityDT_START, dActivityDT_ASSIGN, dActivityDT_STATE_UPDATE;
			DataSet oDataSet, oDS;
			DataSet oSubProcessDS = null;
			DataSet AssociatedUser = null;
			DataSet workflowDS = null;
			Hashtable ht = null;
			// The token is written as the WFGEN_CSRF_TOKEN hidden field once the body opens.
			string sDalviVioCsrfToken = pageController.GetDalviVioCsrfToken();

			//retrieve http parameters
			int filteredProcessId                        = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
			int processInstanceId                        = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
			int iUserIdDelegator                         = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
			// As in ActivityInstanceRun, this only records a request for super-user mode, with
			// SUPERUSER or U set to "Y".
			bool bIsAdmin                                = pageController.GetHttpParameter("SUPERUSER", String.Empty).Equals("Y") || pageController.GetHttpParameter("U", String.Empty).Equals("Y");
			int activityInstanceId                       = pageController.GetInt32HttpParameter("ID_ACTIVITY_INST", -1);
			string sBackurlSubmit                        = pageController.GetHttpParameter("BACKURL_SUBMIT", String.Empty);
			string sBackurlCancel                        = pageController.GetHttpParameter("BACKURL_CANCEL", String.Empty);
			string filterUserName                        = pageController.GetHttpParameter("FILTER_USER_NAME", String.Empty);
			// Only when AUTO_REDIRECTED is "Y" does the user button area offer delete and cancel
			// buttons for the whole request.
			bool bIsAutoRedirected                       = pageController.GetHttpParameter("AUTO_REDIRECTED", String.Empty).Equals("Y");
			// The value "QUICK_VIEW_ASSIGN" strips the page down to the assignment section and is
			// checked many times below.
			string sBackTargetSubmit                     = pageController.GetHttpParameter("BACKTARGET_SUBMIT", String.Empty);
			string sBackTargetCancel                     = pageController.GetHttpParameter("BACKTARGET_CANCEL", String.Empty);

			// One DataAccess instance is shared by both managers and by the later
			// RequestsFollowUpManager for the data list.
			DataAccess myDataAccess                      = new DataAccess(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
			ActionFollowUpManager oActionFollowUpManager = new ActionFollowUpManager(myDataAccess);
			WorkflowsManager myWorkflowsManager          = new WorkflowsManager(pageController.Settings, myDataAccess);
			// A null license counts as not Essential. In the Essential edition the button areas
			// and the assignment section are left out.
			Boolean bIsEssentialEdition                  = pageController.LicenseProperties is null ? false : pageController.LicenseProperties.Edition == LicenseProperties.Editions.Essential;
			int iUserId                                  = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId;
			// When a submit back URL is set, the header drops the back-to-request row and the
			// application launch buttons are hidden.
			bool bHasBackUrlSubmit                       = !string.IsNullOrEmpty(sBackurlSubmit);
			// Stays true unless a participant row with a real id is found. A true value marks a
			// system action, shown with long time formats and a "next run" label.
			bool hasNoParticipant                        = true;
			bool bUseCallingCard                         = pageController.PortalEnableCallingCard;

			bool bCanBeAborted = false;
			// Global administrator rights count only in super-user mode and never in delegation
			// mode, so a delegated session on this page can reach at most manager or supervisor
			// access.
			bool bIsAdministrator = bIsAdmin && !pageController.IsDelegationMode && pageController.CurrentUserIdentity.IsAdministrator;
			// Starts as the administrator flag. The manager and supervisor checks below can raise
			// it.
			bool bHasSuperUserAccess = bIsAdministrator;

			/* 
			 * Creation of the html header
			 */
			pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), false, true, true, "HTML 5", false, false, true, "actionfollowup");

			// The version query string makes browsers fetch fresh copies of the dialog script and
			// style after an update.
			var strDialogJavaScript = pageController.JsCommonFolderPath + @"dialog.js?v=" + pageController.Version;
			var strDialogCss = pageController.CssCommonFolderPath + @"dialog.css?v=" + pageController.Version;

			pageController.Write(@"<script src=""" + strDialogJavaScript + @""" type=""text/javascript""></script>");
			pageController.Write(@"<link href=""" + strDialogCss + @""" rel=""stylesheet"" " + " type=\"text/css\" />");

			/*
			 * JavaScripts
			 */
			pageController.Write(@"<script type=""text/javascript"">");
			// Labels are passed through StringsHelper.FormatUnicodeStringToHexa before they are
			// placed inside JavaScript string literals.
			pageController.Write(@"var Labels = [];");
			pageController.Write(@"Labels[""ActivityInstanceFormDisplayGraphicalFollowUpGraphicalFollowup""] = """ + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormDisplayGraphicalFollowUpGraphicalFollowup")) + @""";");
			pageController.Write(@"Labels[""HelperWinHelpHelp""] = """ + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("HelperWinHelpHelp")) + @""";");
			// These helpers are left out in quick-view mode because the forms they drive
			// (FORM_ACTIVITY, FORM_DOWNLOAD, FORM_REQUEST, FORM_PROCESS_SHOW) are not written in
			// that mode.
			if (sBackTargetSubmit != "QUICK_VIEW_ASSIGN")
			{
				pageController.Write("function edit(lngID_ACTIVITY_INST) {");
				pageController.Write("    document.getElementById('FORM_ACTIVITY').ID_ACTIVITY_INST.value=lngID_ACTIVITY_INST;");
				pageController.Write("    document.getElementById('FORM_ACTIVITY').submit();");
				pageController.Write("}");

				pageController.Write("function downloadFile(idReldata,idDataset,numValue,isAttachment,target) {");
				pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ID_RELDATA.value=idReldata;");
				pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ID_DATASET.value=idDataset;");
				pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').NUM_VALUE.value=numValue;");
				pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').ATTACHMENT.value=isAttachment;");
				pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').target=target;");
				pageController.Write("\tdocument.getElementById('FORM_DOWNLOAD').submit();");
				pageController.Write("}");

				// ProcessAbort asks for confirmation, then posts FORM_ACTIVITY to
				// PROCESS_INSTANCE_CANCEL with ACTION=ABORT.
				pageController.Write("function ProcessAbort() {");
				pageController.Write("      $.confirm(");
				pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormProcessAbortDoYouConfirmTheRequestCancellation")) + "\", ");
				pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "\", ");
				pageController.Write("          function(){  ");
				pageController.Write("              document.getElementById('FORM_ACTIVITY').QUERY.value='PROCESS_INSTANCE_CANCEL';");
				pageController.Write("              document.getElementById('FORM_ACTIVITY').ACTION.value='ABORT';");
				// Whether the second question about notifying participants is asked is decided
				// here on the server, when the page is rendered. Either answer sets
				// NOTIFY_PARTICIPANT and submits.
				if(oActionFollowUpManager.IsNotifyRequesterOnClosure(processInstanceId))
				{
					pageController.Write("      $.confirm(");
					pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormProcessAbortNotifyParticipantDoYouWantToNotifyTheParticipantsOfTheOngoingActions")) + "\", ");
					pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleMessage")) + "\", ");
					pageController.Write("          function(){  ");
					pageController.Write("                  document.getElementById('FORM_ACTIVITY').NOTIFY_PARTICIPANT.value='Y';");
					pageController.Write("                  document.getElementById('FORM_ACTIVITY').submit();");
					pageController.Write("          },");
					pageController.Write("          function(){ document.getElementById('FORM_ACTIVITY').NOTIFY_PARTICIPANT.value='N'; document.getElementById('FORM_ACTIVITY').submit(); } ");
					pageController.Write("      ); ");
				}
				else
				{
					// Without notification the form is submitted straight after the first
					// confirmation.
					pageController.Write("              document.getElementById('FORM_ACTIVITY').submit();");
				}
				pageController.Write("          },");
				pageController.Write("          function(){ return false; } ");
				pageController.Write("      ); ");
				pageController.Write("}");

				pageController.Write("function editActivity(id) {");
				pageController.Write("\topenWin('','WinRequest',800,600,true);");
				pageController.Write("    document.getElementById('FORM_REQUEST').target='WinRequest';");
				pageController.Write("    document.getElementById('FORM_REQUEST').submit();");
				pageController.Write("}");

				// openWin centres the popup on the screen. For user agents matching "Mozilla/3" or
				// "MSIE 3" the coordinates stay undefined.
				pageController.Write("function openWin(url,name,lngWidth,lngHeight,bScroll) {");
				pageController.Write("\tvar xCoord;");
				pageController.Write("\tvar yCoord;");
				pageController.Write("\tvar strAgent=navigator.userAgent;");
				pageController.Write("\tif (strAgent.indexOf('Mozilla/3')==-1 && strAgent.indexOf('MSIE 3')==-1)");
				pageController.Write("\t{");
				pageController.Write("\t\txCoord=(screen.width/2 - (lngWidth/2));");
				pageController.Write("\t\tyCoord=(screen.height/2 - (lngHeight/2));");
				pageController.Write("\t}");
				pageController.Write("\toPopUp=open(url,name,'top='+ yCoord +',left='+ xCoord +',directories=no,status=no,menubar=no,scrollbars='+bScroll+',resizable=yes,location=no,toolbar=no,width='+lngWidth+',height='+lngHeight);");
				pageController.Write("\tif (strAgent.indexOf('MSIE 3')==-1) oPopUp.focus();");
				pageController.Write("\treturn oPopUp;");
				pageController.Write("}");

				// ProcessDelete posts the same cancel query as ProcessAbort, but with
				// ACTION=DELETE and no notification question.
				pageController.Write("function ProcessDelete() {");
				pageController.Write("      $.confirm(");
				pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormProcessDeleteDoYouConfirmTheRequestDeletion")) + "\", ");
				pageController.Write("          \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "\", ");
				pageController.Write("          function(){  ");
				pageController.Write("              document.getElementById('FORM_ACTIVITY').QUERY.value='PROCESS_INSTANCE_CANCEL';");
				pageController.Write("              document.getElementById('FORM_ACTIVITY').ACTION.value='DELETE';");
				pageController.Write("              document.getElementById('FORM_ACTIVITY').submit();");
				pageController.Write("          },");
				pageController.Write("          function(){ return false; } ");
				pageController.Write("      ); ");
				pageController.Write("}");
			}

			// ActivityDo is always written because every action button calls it. It posts
			// FORM_ACTIVITY_DO to ACTIVITY_INSTANCE_ACTION with DOACTION set, which is the
			// parameter ActivityInstanceRun splits. STARTAPP is routed to APPLICATION_START
			// instead.
			pageController.Write("function ActivityDo(strAction) {");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_DO').QUERY.value='ACTIVITY_INSTANCE_ACTION';");
			pageController.Write("    if (strAction=='STARTAPP') document.getElementById('FORM_ACTIVITY_DO').QUERY.value='APPLICATION_START';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_DO').DOACTION.value=strAction;");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_DO').submit();");
			pageController.Write("}");

			// ActivityRestart clears the assignee and application fields and posts to
			// ACTIVITY_INSTANCE_RESTART. The ids and filters it needs are already hidden fields of
			// FORM_ACTIVITY_DO.
			pageController.Write("function ActivityRestart() {");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_DO').QUERY.value='ACTIVITY_INSTANCE_RESTART';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE.value='';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_DO').ID_APPLICATION.value='';");
			pageController.Write("    document.getElementById('FORM_ACTIVITY_DO').submit();");
			pageController.Write("}");

			if (sBackTargetSubmit != "QUICK_VIEW_ASSIGN")
			{
				// goToRequest opens the request form. When the comments list is on the page, it
				// carries the list's sort and expand state along.
				pageController.Write("function goToRequest(id) {");
				pageController.Write("\tdocument.getElementById('FORM_PROCESS_SHOW').ID_PROCESS_INST.value=id;");
				pageController.Write("  if (document.getElementById('CommentsListSortBy') != null) {");
				pageController.Write("    document.getElementById('FORM_PROCESS_SHOW').SORT_BY.value = document.getElementById('CommentsListSortBy').value;");
				pageController.Write("    document.getElementById('FORM_PROCESS_SHOW').SORT_ORDER.value = document.getElementById('CommentsListSortOrder').value;");
				pageController.Write("    document.getElementById('FORM_PROCESS_SHOW').EXPAND_COMMENTS.value = document.getElementById('CommentsListExpandView').value;");
				pageController.Write("  }");
				pageController.Write("\tdocument.getElementById('FORM_PROCESS_SHOW').submit();");
				pageController.Write("}");

				// switchFollowUpMode reloads this form with SUPERUSER set to the given mode, "Y"
				// or "N", keeping the comment list state.
				pageController.Write("function switchFollowUpMode(id, mode) {");
				pageController.Write("\tdocument.getElementById('FORM_ACTIVITY').QUERY.value='ACTIVITY_INSTANCE_FORM';");
				pageController.Write("\tdocument.getElementById('FORM_ACTIVITY').SUPERUSER.value=mode;");
				pageController.Write("  if (document.getElementById('CommentsListSortBy') != null) {");
				pageController.Write("    document.getElementById('FORM_ACTIVITY').SORT_BY.value = document.getElementById('CommentsListSortBy').value;");
				pageController.Write("    document.getElementById('FORM_ACTIVITY').SORT_ORDER.value = document.getElementById('CommentsListSortOrder').value;");
				pageController.Write("    document.getElementById('FORM_ACTIVITY').EXPAND_COMMENTS.value = document.getElementById('CommentsListExpandView').value;");
				pageController.Write("  }");
				pageController.Write("\tedit(id);");
				pageController.Write("}");
			}

			pageController.Write("</script> ");
			// Comment scripts are needed only when comments are enabled and the page is not in
			// quick-view mode.
			if (pageController.PortalEnableComments && sBackTargetSubmit != "QUICK_VIEW_ASSIGN") CommentsPages.ShowListJavaScripts(pageController);
			pageController.Write("</head><body class=\"Portal\">");
			pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", sDalviVioCsrfToken);

			FilterCriteriaCollection oFilterCriteriaCollection;

			if (sBackTargetSubmit != "QUICK_VIEW_ASSIGN")
			{
				// The refresh function posts FORM_FILTER_REFRESH_PAGE to WELCOME in the WFGEN_MAIN
				// frame. Both parameters default to -1.
				Hashtable refreshParameters = new Hashtable()
				{
					{ "FILTER_PROCESSID", -1 },
					{ "ID_USER_DELEGATOR", -1 }
				};
				const string specificJsCode = "document.getElementById('FORM_FILTER_REFRESH_PAGE').FILTER_PROCESSID.value=sFilteredProcess;" +
					"document.getElementById('FORM_FILTER_REFRESH_PAGE').ID_USER_DELEGATOR.value=lngUserdelegator;" +
					"document.getElementById('FORM_FILTER_REFRESH_PAGE').QUERY.value='WELCOME';";
				Helper.CreateJsRefreshFunction(pageController, @"refreshFilter(sFilteredProcess,lngUserdelegator)", "FORM_FILTER_REFRESH_PAGE", "WFGEN_MAIN", null, specificJsCode, null, refreshParameters);
			}

			oFilterCriteriaCollection = new FilterCriteriaCollection();
			oFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "AI.ID_PROCESS_INST", ComparisonOperators.Equal));
			oFilterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_INST", activityInstanceId, "AI.ID_ACTIVITY_INST", ComparisonOperators.Equal));

			try
			{
				// The first lookup returns the header data. This data set is disposed once read,
				// and a later lookup reuses the variable.
				oDS = oActionFollowUpManager.GetActivityInstanceInfos(oFilterCriteriaCollection);

				if (oDS.Tables["WFACTIVITY_INST"].Rows.Count == 0)
				{
					// An empty result ends the page with "cannot be found" before any access
					// check.
					oDS.Dispose();
					pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceFormErrorTitleIncorrectRequest"), pageController.GetLabel("ActivityInstanceFormErrorMessageTheActionCannotBeFound"));
					return;
				}
				isTestRequest = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "TEST", string.Empty).Equals("Y");
				iProcessId = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "ID_PROCESS", -1);
				sProcessName = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "PROCESS_NAME", string.Empty);
				sProcessDescription = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "PROCESS_DESCRIPTION", string.Empty);
				sActivityName = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "ACTIVITY_NAME", string.Empty);
				sActivityDescription = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "DESCRIPTION", string.Empty);
				activityId = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "ID_ACTIVITY", -1);
				// Any value other than 0 counts as an exception. A missing value reads as -1 and
				// so also counts as true.
				hasException = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "NB_EXCEPTIONS", -1) != 0;
				sExceptionType = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "ID_EXCEPTION_TYPE", string.Empty);
				sErrorMsg = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "APP_ERROR_MSG", string.Empty);
				sErrorCode = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "APP_ERROR_CODE", string.Empty);
				iErrorNum = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "APP_ERROR_NUMBER", -1);
				sErrorSource = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "APP_ERROR_SOURCE", string.Empty);
				// Whether the request is still open decides whether the cancel-request button can
				// appear.
				requestIsOpen = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY_INST"].Rows[0], "PROCESS_INST_STATE", string.Empty).Equals("open");

				oDS.Dispose();
			}
			catch(Exception ex)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
				return;
			}

			// Checks for the admin and manager groups
			if (bIsAdmin)
			{
				// The super-user chain is tried in order: administrator (already in the flag),
				// then manager of this process, then supervisor of this request. The first match
				// stops the search.
				if (!bHasSuperUserAccess)
				{
					bIsManager = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessManager(iProcessId) : pageController.CurrentUserIdentity.IsMemberOfProcessManager(iProcessId);
					bHasSuperUserAccess = bIsManager;
					if (!bHasSuperUserAccess)
					{
						bIsRequestSupervisor = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsRequestSupervisor(processInstanceId) : pageController.CurrentUserIdentity.IsRequestSupervisor(processInstanceId);
						bHasSuperUserAccess = bIsRequestSupervisor;
						if (bIsRequestSupervisor)
						{
							var processAccessRights = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.GetProcessSupervisorAccessRights(iProcessId) : pageController.CurrentUserIdentity.GetProcessSupervisorAccessRights(iProcessId);
							// Bit 1 of the supervisor rights lets the supervisor assign and
							// reassign. Example: rights 3 give 3&1=1 (true); rights 2 give 0
							// (false).
							ParticipantHasAccess = Convert.ToBoolean(processAccessRights & 1);
						}
					}
				}
			}
			else
			{
				// Without super-user mode requested, nothing is granted here. The same three
				// checks only decide whether the switch link is shown in the header.
				bCanSwitchToSuperUserAccess = pageController.IsDelegationMode
					? pageController.DelegatedUserIdentity.IsAdministrator || pageController.DelegatedUserIdentity.IsMemberOfProcessManager(iProcessId) || pageController.DelegatedUserIdentity.IsRequestSupervisor(processInstanceId)
					: pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsMemberOfProcessManager(iProcessId) || pageController.CurrentUserIdentity.IsRequestSupervisor(processInstanceId);
			}

			// Super-user mode was requested but none of the checks passed, so the page stops
			// instead of quietly falling back to user view.
			if (bIsAdmin && !bHasSuperUserAccess)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceFormErrorTitleSecurity"), pageController.GetLabel("ActivityInstanceFormErrorMessageYouAreNotAParticipantOfTheAction", sActivityName, processInstanceId));
				return;
			}

			// Checks if the connected user is participant.
			if (!bHasSuperUserAccess)
			{
				// A delegated user must also belong to the process participants before any view
				// right is tested.
				if (pageController.IsDelegationMode && !pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iProcessId))
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceFormErrorTitleSecurity"), pageController.GetLabel("ActivityInstanceFormErrorMessageYouAreNotAParticipantOfTheAction", sActivityName, processInstanceId));
					return;
				}

				// Plain users need either the request-viewer role or a past action in the request.
				bool bCanViewRequest = pageController.IsDelegationMode
					? pageController.DelegatedUserIdentity.IsMemberOfProcessRequestViewer(iProcessId) || pageController.DelegatedUserIdentity.HasActedInRequest(processInstanceId)
					: pageController.CurrentUserIdentity.IsMemberOfProcessRequestViewer(iProcessId) || pageController.CurrentUserIdentity.HasActedInRequest(processInstanceId);
				if (!bCanViewRequest)
				{
					pageController.WriteErrorMessage(pageController.GetLabel("ActivityInstanceFormErrorTitleSecurity"), pageController.GetLabel("ActivityInstanceFormErrorMessageYouAreNotAParticipantOfTheAction", sActivityName, processInstanceId));
					return;
				}
			}

			/*
			 * Gets the participant's info 
			 */
			oFilterCriteriaCollection = new FilterCriteriaCollection();
			oFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PAI.ID_PROCESS_INST", ComparisonOperators.Equal));
			oFilterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_INST", activityInstanceId, "PAI.ID_ACTIVITY_INST", ComparisonOperators.Equal));

			try
			{
				// The participant of the action comes first. No row, or an id of -1, keeps
				// hasNoParticipant true and the name null.
				oDS = oActionFollowUpManager.GetParticipantInformation(oFilterCriteriaCollection);
				if (oDS.Tables["WFPARTICIPANT"].Rows.Count != 0)
				{
					iParticipantId = DataAccess.GetInt32FieldValue(oDS.Tables["WFPARTICIPANT"].Rows[0], "ID_PARTICIPANT", -1);
					hasNoParticipant = iParticipantId == -1;
					sParticipantName = DataAccess.GetStringFieldValue(oDS.Tables["WFPARTICIPANT"].Rows[0], "PARTICIPANT_NAME", string.Empty);
					sParticipantDescription = DataAccess.GetStringFieldValue(oDS.Tables["WFPARTICIPANT"].Rows[0], "PARTICIPANT_DESCRIPTION", string.Empty);
				}
				oDS?.Dispose();
			}
			catch(Exception ex)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
				return;
			}

			if (pageController.IsDelegationMode)
			{
				// A delegated coordinator must also be a process participant to count. The
				// non-delegated path has no such extra check.
				isCoordinatorOfAssigneeParticipant = pageController.DelegatedUserIdentity.IsMemberOfCoordinator(iParticipantId);

				if (isCoordinatorOfAssigneeParticipant)
				{
					isCoordinatorOfAssigneeParticipant = pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iProcessId);
				}
			}
			else
			{
				isCoordinatorOfAssigneeParticipant = pageController.CurrentUserIdentity.IsMemberOfCoordinator(iParticipantId);
			}

			/*
			 * Get all data about the activity
			 */
			oFilterCriteriaCollection = new FilterCriteriaCollection();
			oFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PAI.ID_PROCESS_INST", ComparisonOperators.Equal));
			oFilterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_INST", activityInstanceId, "PAI.ID_ACTIVITY_INST", ComparisonOperators.Equal));

			try
			{
				// This data set stays undisposed because ID_USER_ASSIGNED_BY and ID_APPLICATION
				// are read from it again near the end of the page.
				oDS = oActionFollowUpManager.GetActionInformation(oFilterCriteriaCollection);

				/* 
				 * Retrieve information
				 */	
				sActivityState = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_STATE", string.Empty);
				sActivitySubState = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_SUBSTATE", string.Empty);
				sActivityType = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_ACTIVITY_TYPE", string.Empty);
				iUserDataAssigneeId = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_RELDATA_ASSIGN", -1);
				activityAssignId = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_ACTIVITY_ASSIGN_AS", -1);
				assigneeId = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_USER_ASSIGNEE", -1);
				assigneeIdReal = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_USER_ASSIGNEE_REAL", -1);
				abortingUserId = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_USER_ABORTED", -1);
				iProcessAssignId = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_PROCESS_ASSIGN", -1);
				sAssignType = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_ASSIGN_TYPE", string.Empty);
				iSubProcessInstanceID = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_SUBPROCESS_INST", -1);
				requestInitiator = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_USER_REQUESTER", -1);
				sActionDescription = DataAccess.GetStringFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "DESCRIPTION", string.Empty);
				dActivityDT_LIMIT = DataAccess.GetDateTimeFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "DATE_LIMIT", DateTime.MinValue);
				dActivityDT_OPEN = DataAccess.GetDateTimeFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "DATE_OPEN", DateTime.MinValue);
				dActivityDT_CLOSE = DataAccess.GetDateTimeFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "DATE_CLOSE", DateTime.MinValue);
				dActivityDT_START = DataAccess.GetDateTimeFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "DATE_START", DateTime.MinValue);
				dActivityDT_ASSIGN = DataAccess.GetDateTimeFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "DATE_ASSIGN", DateTime.MinValue);
				dActivityDT_STATE_UPDATE = DataAccess.GetDateTimeFieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "DATE_STATE_UPDATE", DateTime.MinValue);
			}
			catch(Exception ex)
			{
				pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
				return;
			}

			/*
			 * Get the activity's state
			 */
			bool bIsOpen                = sActivityState.Equals("open");
			// Sub-states are matched by substring. A sub-state containing "not_running" is open
			// but not being processed, and one that also contains "not_started" sets
			// bIsOpenNotStarted.
			bool bIsBeingProcessed      = bIsOpen && !sActivitySubState.Contains("not_running");
			bool bIsOpenNotStarted      = bIsOpen && sActivitySubState.Contains("not_started");
			// A closed activity whose sub-state contains "aborted" gets the cancelled-by and
			// exception rows below.
			bool bIsCloseError          = !bIsOpen && sActivitySubState.Contains("aborted");
			bool bHasBeenAssigned       = !(assigneeId == -1);
			// Only the starting value; the assignment-type rules and the super-user rules below
			// overwrite it.
			bool bCanBeAssigned         = bIsOpen && !bHasBeenAssigned;
			bool bCanAcceptAction       = false;

			// Candidate flags need both a stored assignee and a known user. In delegation mode the
			// delegate must also take part in this activity.
			if (assigneeId != -1 && iUserId != -1)
			{
				bIsCurrentUserCandidate = bIsOpenNotStarted && assigneeId == iUserId;
				if (bIsCurrentUserCandidate && pageController.IsDelegationMode)
				{
					bIsCurrentUserCandidate = pageController.DelegatedUserIdentity.IsMemberOfActivitiesParticipant(iProcessId, activityId);
				}
				bIsCurrentUserCandidateForCloseState = assigneeId == iUserId;
				if (bIsCurrentUserCandidateForCloseState && pageController.IsDelegationMode)
				{
					bIsCurrentUserCandidateForCloseState = pageController.DelegatedUserIdentity.IsMemberOfActivitiesParticipant(iProcessId, activityId);
				}
			}
			else
			{
				// The close-state flag keeps its false default on this branch.
				bIsCurrentUserCandidate = false;
			}

			bool bIsApplicationActivity = sActivityType.Equals("APPLICATION");
			bool bIsSubflowActivity     = sActivityType.Equals("SUBFLOW");
			bool bCanBeReassigned       = false;
			bool bCanCancelAssignment   = false;
			// An assignment process id on the activity switches on the lookup of the assignee from
			// request data.
			bool hasNotificationProcess = !(iProcessAssignId == -1);

			//Getting subrequest
			if (!(iSubProcessInstanceID == -1) & bIsSubflowActivity)
			{
				// For a sub-flow, the sub-request's id, name and execution type are read, and
				// participation in the sub-request's process is checked.
				try
				{
					oSubProcessDS = oActionFollowUpManager.GetSubProcessInformation(iSubProcessInstanceID);

					if (oSubProcessDS.Tables["WFPROCESS_INST"].Rows.Count != 0)
					{
						iSubProcessInstanceID                                  = DataAccess.GetInt32FieldValue(oSubProcessDS.Tables["WFPROCESS_INST"].Rows[0], "ID_PROCESS_INST", -1);
						int iSubProcessId                                      = DataAccess.GetInt32FieldValue(oSubProcessDS.Tables["WFPROCESS_INST"].Rows[0], "ID_PROCESS", -1);
						sSubProcessName                                        = DataAccess.GetStringFieldValue(oSubProcessDS.Tables["WFPROCESS_INST"].Rows[0], "NAME", string.Empty);
						// An execution type of "ASYNCHR" is labelled as an independent
						// sub-request, and anything else as embedded.
						sNotificationProcessExecType                           = DataAccess.GetStringFieldValue(oSubProcessDS.Tables["WFPROCESS_INST"].Rows[0], "ID_EXEC_TYPE", string.Empty);
						isAppInSubprocessDisplayedInParticipantPartOfCurrentActivity = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iSubProcessId) : pageController.CurrentUserIdentity.IsMemberOfProcessParticipant(iSubProcessId);
					}
				}
				catch(Exception ex)
				{
					oSubProcessDS?.Dispose();
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
					return;
				}
			}
			
			// For an open, unassigned action, the assignment type decides who may assign it and
			// whether the current user is a candidate.
			if (bCanBeAssigned)
			{
				switch (sAssignType)
				{
					case "PUSH_AUTO_SYSTEM":
					case "PUSH_AUTO_HUMAN":
					case "PUSH_AUTO_INITIATOR":
					case "PUSH_AUTO_REQUESTER":
					case "SAME_AS":
					case "SAME_AS_MANAGER":

						// Automatic and same-as types are assigned by the engine, so nobody
						// assigns them by hand and nobody is offered a start.
						bCanBeAssigned = false;
						bIsCurrentUserCandidate = false;
						break;

					case "PUSH_MANUAL_BYINITIATOR":
						// Example: initiator 42 and user 42 give true. Initiator -1 (a system
						// request) gives false whatever the assignment process.
						if (requestInitiator != -1)
							bCanBeAssigned = requestInitiator == iUserId || hasNotificationProcess;
						else
							bCanBeAssigned = false;

						bIsCurrentUserCandidate = false;
						break;

					case "PUSH_MANUAL_BYACTION_ASSIGNEE":

						bIsCurrentUserCandidate = false;
						// Only the last assignee of the referenced activity, looked up in this
						// request, may assign. A lookup result of -1 blocks everyone.
						int iAssigneeId = myWorkflowsManager.GetRequestActivityLastActionAssignee(processInstanceId, activityAssignId);
						if (iAssigneeId != -1)
						{
							bCanBeAssigned = (iAssigneeId == iUserId);
						}
						else
						{
							bCanBeAssigned = false;
						}
						break;

					case "PUSH_MANUAL_BYCOORD":

						bIsCurrentUserCandidate = false;
						// Only a coordinator of the action's participant may assign.
						bCanBeAssigned = isCoordinatorOfAssigneeParticipant;
						break;

					case "PULL":
						if (iUserDataAssigneeId != -1)
						{
							// With an assignee field in request data, membership is checked per
							// instance, and the team-action setting is passed through.
							bIsCurrentUserCandidate = oActionFollowUpManager.IsActivityInstanceParticipant(iUserId, processInstanceId, activityInstanceId, pageController.PortalDisplayAssignedTeamAction);
						}
						else
						{
							bIsCurrentUserCandidate = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfParticipant(iParticipantId) : pageController.CurrentUserIdentity.IsMemberOfParticipant(iParticipantId);
						}
						if (bIsCurrentUserCandidate && pageController.IsDelegationMode)
						{
							bIsCurrentUserCandidate = pageController.DelegatedUserIdentity.IsMemberOfProcessParticipant(iProcessId);
						}
						// PULL actions are claimed, not assigned, so the list is hidden and the
						// accept button is offered instead.
						bCanBeAssigned = false;
						bCanAcceptAction = true;
						break;
				}
			}

			if (bIsOpen && !bHasBeenAssigned && hasNotificationProcess)
			{
				// When the assignment process names nobody (-1), a super-user may assign by hand.
				iUserDataAssigneeUserId = myWorkflowsManager.GetUserIdFromRequestData(processInstanceId, iUserDataAssigneeId);
				if (iUserDataAssigneeUserId == -1)
				{
					if (bIsAdmin)
					{
						bCanBeAssigned = true;
					}
				}
			}

			// These rules apply only to open actions that are neither routes nor sub-flows. The
			// extra PT.ID_ACTIVITY_FROM filter is what the cancellation-rights queries below
			// expect.
			if (bIsOpen && !sActivityType.Equals("ROUTE") && !bIsSubflowActivity)
			{
				oFilterCriteriaCollection = new FilterCriteriaCollection();
				oFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PAI.ID_PROCESS_INST", ComparisonOperators.Equal));
				oFilterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_INST", activityInstanceId, "PAI.ID_ACTIVITY_INST", ComparisonOperators.Equal));
				oFilterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_FROM", activityId, "PT.ID_ACTIVITY_FROM", ComparisonOperators.Equal));

				// Reaching here with bIsAdmin true means super-user access was confirmed above.
				// These rules replace the per-type result, except for system auto-assignment.
				if (bIsAdmin && sAssignType != "PUSH_AUTO_SYSTEM")
				{
					if (bIsRequestSupervisor)
					{
						// A supervisor needs access bit 1 both to assign and to reassign.
						bCanBeAssigned = ParticipantHasAccess;
						bCanBeReassigned = bCanBeAssigned && bHasBeenAssigned && ParticipantHasAccess;
					}
					else
					{
						bCanBeAssigned = true;
						bCanBeReassigned = bCanBeAssigned && bHasBeenAssigned;
					}
					// The abort button depends on an exception. A supervisor who is neither
					// administrator nor manager also needs GetActionCancellationRights, called
					// with false and true. Without an exception the button stays off.
					if (hasException)
					{
						if (!bIsAdministrator && !bIsManager && bIsRequestSupervisor)
						{
							bCanBeAborted = oActionFollowUpManager.GetActionCancellationRights(oFilterCriteriaCollection, false, true);
						}
						else
						{
							bCanBeAborted = hasException;
						}
					}
					else
					{
						bCanBeAborted = hasException;
					}

					if (sAssignType.Equals("PULL") && bHasBeenAssigned)
					{
						// For an assigned PULL action, administrators, managers and supervisors
						// with the access bit may release the claim. Anyone else may do so only as
						// the assignee.
						if (bIsAdministrator || bIsManager || (bIsRequestSupervisor && ParticipantHasAccess))
						{
							bCanCancelAssignment = true;
						}
						else if (assigneeId != -1 && iUserId != -1)
						{
							bCanCancelAssignment = assigneeId == iUserId;
						}
					}
					// Manually pushed assignments can be given up only by their assignee.
					if ((sAssignType.Equals("PUSH_MANUAL_BYINITIATOR") || sAssignType.Equals("PUSH_MANUAL_BYACTION_ASSIGNEE")) & bHasBeenAssigned && assigneeId != -1 && iUserId != -1)
					{
						bCanCancelAssignment = assigneeId == iUserId;
					}
				}
				else
				{
					// User view: a coordinator may reassign a coordinator-pushed action that is
					// already assigned.
					if (sAssignType.Equals("PUSH_MANUAL_BYCOORD") & bHasBeenAssigned)
					{
						bCanBeAssigned = isCoordinatorOfAssigneeParticipant;
						bCanBeReassigned = isCoordinatorOfAssigneeParticipant;
					}

					// The claimant of a PULL action may release it.
					if (sAssignType.Equals("PULL") & bHasBeenAssigned && assigneeId != -1 && iUserId != -1)
					{
						bCanCancelAssignment = assigneeId == iUserId;
					}
					if ((sAssignType.Equals("PUSH_MANUAL_BYINITIATOR") || sAssignType.Equals("PUSH_MANUAL_BYACTION_ASSIGNEE")) & bHasBeenAssigned && assigneeId != -1 && iUserId != -1)
					{
						bCanCancelAssignment = assigneeId == iUserId;
					}
					if (!bHasBeenAssigned & hasNotificationProcess)
					{
						// The same request-data lookup as above. bIsAdmin is false on this branch,
						// so this test does not enable assignment here.
						iUserDataAssigneeUserId = myWorkflowsManager.GetUserIdFromRequestData(processInstanceId, iUserDataAssigneeId);
						if (iUserDataAssigneeUserId == -1)
						{
							if (bIsAdmin)
							{
								bCanBeAssigned = true;
							}
						}
					}
					if (bHasBeenAssigned && assigneeId != -1 && iUserId != -1)
					{
						if (hasException)
						{
							// A user may abort only an assigned action with an exception, as its
							// assignee, and with the cancellation right checked using true and
							// false.
							bCanBeAborted = assigneeId == iUserId && oActionFollowUpManager.GetActionCancellationRights(oFilterCriteriaCollection, true, false);
						}
						else
						{
							bCanBeAborted = false;
						}
					}
				}
			}

			if (sBackTargetSubmit != "QUICK_VIEW_ASSIGN")
			{
				// The table class matches the number of rows: three with the back link, two
				// without it.
				pageController.Write("<table class=\"FollowUpTitleHeader" + (!bHasBackUrlSubmit ? "3Rows" : "2Rows") + "\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("<tr class=\"Row\">");
				if (!bHasBackUrlSubmit)
				{
					pageController.Write("<td class=\"CellBackLink\">", false);
					pageController.Write("<a class=\"Link\" href=\"javascript:{goToRequest(" + processInstanceId.ToString() + ");}\">", false);
					if (pageController.PortalDisplayCodeNames)
					{
						// With code names on, the process name is split on '#', each part is
						// HTML-encoded, and the parts are joined with the number label. Example:
						// "PROC#12" becomes "PROC", the label, then "12".
						pageController.Write(pageController.GetLabel("ActivityInstanceFormDisplayHeaderRequest") + " " + string.Join(pageController.GetLabel("ActivityInstanceFormDisplayHeaderNumber"), sProcessName.Split('#').Select(part => pageController.Server.HtmlEncode(part))), false);
					}
					else
					{
						pageController.Write("<span class=\"Link\" style=\"float:left;\">" + pageController.GetLabel("ActivityInstanceFormDisplayHeaderRequest") + "&nbsp;</span><span class=\"Link TruncateJS\">" + pageController.Server.HtmlEncode(sProcessDescription) + "</span>", false);
						pageController.Write("&nbsp;" + pageController.GetLabel("ActivityInstanceFormDisplayHeaderNumber") + processInstanceId.ToString());
					}
					pageController.Write("</a></td></tr>");
					pageController.Write("<tr class=\"Row\">");
				}

				if (pageController.PortalDisplayCodeNames)
				{
					pageController.Write("<td class=\"CellTitle\"><span class=\"Title\" style=\"cursor:pointer\" onclick=\"javascript:{edit(" + activityInstanceId.ToString() + ");}\"> " + pageController.Server.HtmlEncode(sActivityName) + "</span>", false);
				}
				else
				{
					// Without code names, the title shows the instance id and description, with a
					// tooltip for text cut off by the truncation script.
					pageController.Write("<td class=\"CellTitle\"><span class=\"Title TruncateJS\" style=\"cursor:pointer\" onclick=\"javascript:{edit(" + activityInstanceId.ToString() + ");}\" title=\"" + activityInstanceId.ToString() + "-" + pageController.Server.HtmlEncode(sActivityDescription) + "\"> " + activityInstanceId.ToString() + "-" + pageController.Server.HtmlEncode(sActivityDescription) + "</span>", false);
				}
				pageController.Write("</tr>");
				
				pageController.Write("<tr class=\"Row\">", false);
				pageController.Write("<td class=\"CellSubTitle\">", false);
				if (isTestRequest == true)
				{
					pageController.Write("<span class=\"SubTitle\" style=\"margin-right:20px;\">" + pageController.GetLabel("ActivityInstanceFormDisplayHeaderTestMode") + "</span>", false);
				}
				pageController.Write("<span class=\"SubTitle\" style=\"margin-right:10px;\">" + pageController.GetLabel("ActivityInstanceFormDisplayHeaderProfile") + "</span>", false);
				if (bIsAdmin)
				{
					// The link back to user view appears only if the user has acted in the
					// request, since user view requires that or the viewer role.
					bool hasActedInRequest = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.HasActedInRequest(processInstanceId) : pageController.CurrentUserIdentity.HasActedInRequest(processInstanceId);
					if (hasActedInRequest)
					{
						pageController.Write("<a class=\"Link\" style=\"margin-right:10px;\" title=\"" + pageController.GetLabel("ActivityInstanceFormSwitchFollowUpUserAccess") + "\" href=\"javascript:{switchFollowUpMode(" + activityInstanceId.ToString() + ", 'N');}\" >" + pageController.GetLabel("ActivityInstanceFormDisplayHeaderUserAccess") + "</a>", false);
					}
					// Any super-user who is not an administrator is labelled as having manager
					// access, and that includes request supervisors.
					pageController.Write("<span class=\"SubTitle\" style=\"margin-right:10px;\">" + (bIsAdministrator ? pageController.GetLabel("ActivityInstanceFormDisplayHeaderAdministratorAccess") : pageController.GetLabel("ActivityInstanceFormDisplayHeaderManagerAccess")) + "</span>", false);
				}
				else
				{
					pageController.Write("<span class=\"SubTitle\" style=\"margin-right:10px;\">" + pageController.GetLabel("ActivityInstanceFormDisplayHeaderUserAccess") + "</span>", false);
					if (bCanSwitchToSuperUserAccess)
					{
						// The link label depends on the global administrator flag. Otherwise
						// manager access is assumed.
						bool isAdministrator = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsAdministrator : pageController.CurrentUserIdentity.IsAdministrator;
						if (isAdministrator)
						{
							pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ActivityInstanceFormSwitchFollowUpAdministratorAccess") + "\" href=\"javascript:{switchFollowUpMode(" + activityInstanceId.ToString() + ", 'Y');}\" >" + pageController.GetLabel("ActivityInstanceFormDisplayHeaderAdministratorAccess") + "</a>", false);
						}
						else
						{
							pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ActivityInstanceFormSwitchFollowUpManagerAccess") + "\" href=\"javascript:{switchFollowUpMode(" + activityInstanceId.ToString() + ", 'Y');}\" >" + pageController.GetLabel("ActivityInstanceFormDisplayHeaderManagerAccess") + "</a>", false);
						}
					}
				}

				pageController.Write("</td>", false);
				pageController.Write("</tr>", false);
				
				pageController.Write("</table>");
			}

			bool bActionHasTimedOut = false;

			if (sBackTargetSubmit != "QUICK_VIEW_ASSIGN")
			{
				// The CSS class follows the state: open and running, open but not running, closed,
				// or plain Label for anything else.
				string strState = "Label";

				switch (sActivityState)
				{
					case "open":
						strState = "LabelOpen";

						if (!sActivitySubState.Equals("running")) strState = "LabelOpenNotRunning";
						
						break;

					case "closed":
						strState = "LabelClosed";
						break;
				}

				pageController.Write("<table class=\"FollowUpStatus\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellValue\">");

				// This timeout result replaces the status text and, for super-users, also gates
				// the restart button.
				bActionHasTimedOut = new RequestsFollowUpManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString).HasSystemActionTimedOut(processInstanceId, activityInstanceId, pageController.Settings.EngineServiceSystemActivitiesTimeOut);
				if (bActionHasTimedOut)
				{
					pageController.Write("<span class=\"LabelAlert\"> " + pageController.GetLabel("ActivityInstanceFormDisplayStatusStatus") + pageController.GetLabel("HelperGetStateInfosOpenTimedOut") + "</span>", false);
				}
				else
				{
					pageController.Write("<span class=\"" + strState + "\"> " + pageController.GetLabel("ActivityInstanceFormDisplayStatusStatus") + Helper.GetStateInfos(pageController, sActivityState, sActivitySubState) + "</span>", false);
				}

				bool displayGraphicalFollowUp;
				// Plain users and request supervisors see the graphical view only as participants
				// of this activity who have graphical access. Administrators and managers always
				// see it.
				if (!bIsAdmin || bIsAdmin && !bIsAdministrator && !bIsManager)
				{
					displayGraphicalFollowUp = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfActivitiesParticipant(iProcessId, activityId) && pageController.DelegatedUserIdentity.HasProcessGraphicalViewAccess(iProcessId) : pageController.CurrentUserIdentity.IsMemberOfActivitiesParticipant(iProcessId, activityId) && pageController.CurrentUserIdentity.HasProcessGraphicalViewAccess(iProcessId);
				}
				else
				{
					displayGraphicalFollowUp = true;
				}

				if (displayGraphicalFollowUp)
				{
					pageController.Write("<a class=\"Link\" title=\"" + pageController.GetLabel("ActivityInstanceFormDisplayGraphicalFollowUpGraphicalFollowup") + "\" href=\"javascript:{showGraphDialog();}\">", false);
					pageController.Write(pageController.GetLabel("ActivityInstanceFormDisplayGraphicalFollowUpGraphicalFollowup"), false);
					pageController.Write("</a>", false);
				}

				// The refresh link reloads this page through edit().
				pageController.Write("<a class=\"Link\" title=\"" + pageController.Server.HtmlEncode(pageController.GetLabel("CommentsPagesShowListRefresh")) + "\" href=\"javascript:{edit(" + activityInstanceId.ToString() + ");}\">" + pageController.Server.HtmlEncode(pageController.GetLabel("CommentsPagesShowListRefresh")) + "</a>", false);
				pageController.Write("</td>");

				if (!(dActivityDT_LIMIT == DateTime.MinValue) && sActivityState.Equals("open"))
				{
					// The time is compared with UTC. Example: a limit that passed yesterday shows
					// as overdue, but for a system action (no participant) it keeps the normal
					// style and is labelled as the next run with seconds.
					strState = dActivityDT_LIMIT > DateTime.UtcNow | hasNoParticipant ? "LabelTime" : "LabelTimeOverdue";
					pageController.Write("<td class=\"CellCaption\"><span class=\"" + strState + "\">" + (hasNoParticipant ? pageController.GetLabel("ActivityInstanceFormNextRun") : pageController.GetLabel("ActivityInstanceFormFollowUpCardTimeLimit")) + " " + pageController.FormatUtcToLocal(dActivityDT_LIMIT, pageController.DateTimeFormat.ShortDatePattern + " " + (hasNoParticipant ? pageController.DateTimeFormat.LongTimePattern : pageController.DateTimeFormat.ShortTimePattern)) + "</span></td>");
				}
				pageController.Write("</tr>");
				pageController.Write("</table>");
			}
				
			// FORM_ACTIVITY_DO carries the back URLs and targets so that ActivityInstanceRun can
			// pick the redirect after the action.
			pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_ACTIVITY_DO\" action=\"" + pageController.ScriptPath + "\">", false);
			pageController.RegisterHiddenField("BACKURL_SUBMIT", sBackurlSubmit);
			pageController.RegisterHiddenField("BACKURL_CANCEL", sBackurlCancel);
			pageController.RegisterHiddenField("BACKTARGET_SUBMIT", sBackTargetSubmit);
			pageController.RegisterHiddenField("BACKTARGET_CANCEL", sBackTargetCancel);

			if (sBackTargetSubmit != "QUICK_VIEW_ASSIGN")
			{
				pageController.Write("<div class=\"FollowUpInfoDiv\">");
				pageController.Write("<table class=\"FollowUpInfo\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationDescription") + "</span></td>");
				pageController.Write("<td class=\"CellValue\">", false);
				pageController.Write("<span class=\"Label TruncateJS\" style=\"margin-right: 10px;\">" + pageController.Server.HtmlEncode(sActionDescription) + "</span>", false);
				Helper.WinHelp(pageController, iProcessId, activityId, iUserIdDelegator, filteredProcessId, bIsAdmin);
				pageController.Write("</td>");
				pageController.Write("</tr>");

				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationInitiatedBy") + "</span></td>");
				pageController.Write("<td class=\"CellValue\">", false);
				// An initiator of -1 is shown as System.
				if (requestInitiator == -1)
				{
					pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationSystem") + "</span>", false);
				}
				else
				{
					try
					{
						// The first USERS row is read directly. An unknown user id throws and ends
						// the page with the generic error.
						workflowDS = oActionFollowUpManager.GetUserInfosFromId(requestInitiator);
						Helper.CallingCard(pageController, requestInitiator, DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "FIRSTNAME", string.Empty), DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "LASTNAME", string.Empty), true, bUseCallingCard);
						workflowDS?.Dispose();
					}
					catch(Exception ex)
					{
						workflowDS?.Dispose();
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
						return;
					}
				}
				
				pageController.Write("<span class=\"LabelBold\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationOnThe") + "</span>", false);

				pageController.Write("<span class=\"Label\">" + pageController.FormatUtcToLocal(dActivityDT_OPEN, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);
				pageController.Write("</td>");
				pageController.Write("</tr>");

				// The start, limit and close rows appear only once the action has started.
				if (!(dActivityDT_START == DateTime.MinValue))
				{
					if (!sActivityType.Equals("ROUTE"))
					{
						// The time limit is repeated here only for closed actions with a
						// participant. For open ones it is in the status bar.
						if (!(dActivityDT_LIMIT == DateTime.MinValue) && sActivityState.Equals("closed") && !hasNoParticipant)
						{
							pageController.Write("<tr class=\"ListRow\"><td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationTimeLimit") + "</span></td><td class=\"CellValue\"><span class=\"Label\">" + pageController.FormatUtcToLocal(dActivityDT_LIMIT, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span></td></tr>");
						}

						pageController.Write("<tr class=\"ListRow\"><td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationStarted") + "</span></td><td class=\"CellValue\"><span class=\"Label\">" + pageController.FormatUtcToLocal(dActivityDT_START, pageController.DateTimeFormat.ShortDatePattern + " " + (hasNoParticipant
							? pageController.DateTimeFormat.LongTimePattern
							: pageController.DateTimeFormat.ShortTimePattern)) + "</span></td></tr>");

						if (sActivityState.Equals("closed"))
						{
							pageController.Write("<tr class=\"ListRow\"><td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationClosed") + "</span></td><td class=\"CellValue\"><span class=\"Label\">" + pageController.FormatUtcToLocal(dActivityDT_CLOSE, pageController.DateTimeFormat.ShortDatePattern + " " + (hasNoParticipant
								? pageController.DateTimeFormat.LongTimePattern
								: pageController.DateTimeFormat.ShortTimePattern)) + "</span></td></tr>");
						}
					}
					else
					{
						// Routes show only their close date, prefixed by a time-limit label.
						pageController.Write("<tr class=\"ListRow\"><td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationClosed") + "</span></td><td class=\"CellValue\"><span class=\"Label\">" + pageController.GetLabel("ProcessInstanceFormFollowUpCardTimeLimit") + pageController.FormatUtcToLocal(dActivityDT_CLOSE, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span></td></tr>");
					}
				}

				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationParticipant") + "</span></td>");

				if (!(string.IsNullOrEmpty(sParticipantName)))
				{
					pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(sParticipantName) + " (" + pageController.Server.HtmlEncode(sParticipantDescription) + ")</span></td>");
				}
				else
				{
					pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationSystem") + "</span></td>");

					// Without a participant name the action is treated as unassigned from here on.
					// Permissions were computed above, so this change affects only the rows below.
					bHasBeenAssigned = false;
				}
				pageController.Write("</tr>");

				// When the portal hides actions done by others, the assignment rows appear only in
				// super-user view.
				if (bIsAdmin || !pageController.PortalHideRequestFormActionsBySomeoneElse)
				{
					if (bHasBeenAssigned)
					{
						pageController.Write("<tr class=\"ListRow\">");
						pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationAssignedTo") + "</span></td>");
						pageController.Write("<td class=\"CellValue\">", false);
						
						try
						{
							// A real assignee that differs from the stored one means someone acted
							// on the assignee's behalf, and both names are shown.
							if (assigneeId != assigneeIdReal && assigneeIdReal != -1)
							{
								workflowDS = oActionFollowUpManager.GetUserInfosFromId(assigneeIdReal);
								Helper.CallingCard(pageController, assigneeIdReal, DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "FIRSTNAME", string.Empty), DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "LASTNAME", string.Empty), true, bUseCallingCard);

								pageController.Write("<span class=\"LabelBold\"> (" + pageController.GetLabel("ActivityInstanceFormAssignationOnBehalfOf") + " ", false);
								workflowDS = oActionFollowUpManager.GetUserInfosFromId(assigneeId);
								Helper.CallingCard(pageController, assigneeId, DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "FIRSTNAME", string.Empty), DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "LASTNAME", string.Empty), true, bUseCallingCard);
								pageController.Write(")<span>", false);
							}
							else
							{
								workflowDS = oActionFollowUpManager.GetUserInfosFromId(assigneeId);
								Helper.CallingCard(pageController, assigneeId, DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "FIRSTNAME", string.Empty), DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "LASTNAME", string.Empty), true, bUseCallingCard);
							}
							workflowDS?.Dispose();
						}
						catch(Exception ex)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
							return;
						}

						// An assigned-by value of -1 means the system assigned the action. If the
						// assignment date is missing, the open date is shown instead.
						if (DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_USER_ASSIGNED_BY", -1) == -1)
						{
							pageController.Write("<span class=\"LabelBold\">" + pageController.GetLabel("ActivityInstanceFormAssignationBy") + "</span>", false);
							pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormAssignationSystem") + "</span>", false);
							pageController.Write("<span class=\"LabelBold\">" + pageController.GetLabel("ActivityInstanceFormAssignationOnThe") + "</span>", false);

							pageController.Write(dActivityDT_ASSIGN != DateTime.MinValue
								? pageController.FormatUtcToLocal(dActivityDT_ASSIGN, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern)
								: pageController.FormatUtcToLocal(dActivityDT_OPEN, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern), false);

							pageController.Write("</td>");
						}
						else
						{
							pageController.Write("<span class=\"LabelBold\">" + pageController.GetLabel("ActivityInstanceFormAssignationBy") + "</span><span class=\"Label\">", false);
							try
							{
								var assignedBy = DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_USER_ASSIGNED_BY", -1);
								workflowDS = oActionFollowUpManager.GetUserInfosFromId(assignedBy);
								Helper.CallingCard(pageController, assignedBy, DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "FIRSTNAME", string.Empty), DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "LASTNAME", string.Empty), true, bUseCallingCard);
								workflowDS?.Dispose();
							}
							catch(Exception ex)
							{
								pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
								return;
							}
							pageController.Write(pageController.GetLabel("ActivityInstanceFormAssignationOnThe") + pageController.FormatUtcToLocal(dActivityDT_ASSIGN, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span></td>");
						}
						pageController.Write("</tr>");
					}
					else if (hasNoParticipant && !bIsSubflowActivity)
					{
						pageController.Write("<tr class=\"ListRow\">");
						pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormGenerateActionInformationAssignedTo") + "</span></td>");
						pageController.Write("<td class=\"CellValue\">", false);
						pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormAssignationSystem") + "</span>", false);
						pageController.Write("<span class=\"LabelBold\">" + pageController.GetLabel("ActivityInstanceFormAssignationBy") + "</span>", false);
						pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormAssignationSystem") + "</span>", false);
						pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormAssignationOnThe") + "</span>", false);
						pageController.Write(dActivityDT_ASSIGN != DateTime.MinValue
							? pageController.FormatUtcToLocal(dActivityDT_ASSIGN, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern)
							: pageController.FormatUtcToLocal(dActivityDT_OPEN, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern), false);
						pageController.Write("</span></td>");
						pageController.Write("</tr>");
					}
				}

				// Only closed-aborted actions show who cancelled them and which exception was
				// raised.
				if (bIsCloseError)
				{
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormAssignationCancelledBy") + "</span></td>");
					pageController.Write("<td class=\"CellValue\">", false);
					if (abortingUserId == -1)
					{
						pageController.Write("<span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormAssignationSystem") + "</span>", false);
					}
					else
					{
						try
						{
							workflowDS = oActionFollowUpManager.GetUserInfosFromId(abortingUserId);
							Helper.CallingCard(pageController, abortingUserId, DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "FIRSTNAME", string.Empty), DataAccess.GetStringFieldValue(workflowDS.Tables["USERS"].Rows[0], "LASTNAME", string.Empty), true, bUseCallingCard);
							workflowDS?.Dispose();
						}
						catch (Exception ex)
						{
							pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
							return;
						}
					}

					pageController.Write("<span class=\"LabelBold\">" + pageController.GetLabel("ActivityInstanceFormAssignationOnThe") + "</span>", false);
					pageController.Write("<span class=\"Label\">" + pageController.FormatUtcToLocal(dActivityDT_STATE_UPDATE, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + "</span>", false);
					pageController.Write("</td>");
					pageController.Write("</tr>");

					// Execution errors of automatic applications show the stored error details,
					// HTML-encoded, in a pre block.
					if (sExceptionType.Equals("ERROR"))
					{
						pageController.Write("<tr class=\"ListRow\">");
						pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormAssignationException") + "</span></td>");
						pageController.Write("<td class=\"CellValue\">", false);
						pageController.Write("<span class=\"Label\" title=\"" + pageController.GetLabel("ActivityInstanceFormAssignationExceptionThrownByTheSystemWhenAnErrorOccursDuringAnAutomaticApplicationExecution") + "\">" + pageController.GetLabel("ActivityInstanceFormAssignationExecutionError") + "</span>", false);
						pageController.Write("</td>");
						pageController.Write("</tr>");

						if (!string.IsNullOrEmpty(sErrorMsg))
						{
							pageController.Write("<tr class=\"ListRow\">");
							pageController.Write("<td class=\"CellCaption\" style=\"vertical-align:top;padding-top:2px;\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormAssignationError") + "</span></td>");
							pageController.Write("<td class=\"CellValue\">", false);
							pageController.Write("<div class=\"ErrorContainer\">", false);
							pageController.Write("<pre>", false);

							if (!string.IsNullOrEmpty(sErrorCode))
							{
								// Example: code "E1" with number 5 gives "CODE: E1 (#5)". A number
								// of 0 gives no suffix.
								pageController.Write("CODE: " + pageController.Server.HtmlEncode(sErrorCode) + (iErrorNum != 0 ? " (#" + iErrorNum.ToString() + ")" : string.Empty));
							}
							if (!string.IsNullOrEmpty(sErrorSource))
							{
								pageController.Write("SOURCE: " + pageController.Server.HtmlEncode(sErrorSource));
							}
							pageController.Write("MESSAGE: " + pageController.Server.HtmlEncode(sErrorMsg));

							pageController.Write("</pre></div></td>");
							pageController.Write("</tr>");
						}
					}
					else
					{
						// Other exception types map to a label and a tooltip. An unlisted type
						// leaves both null, and C# concatenation writes null as empty text.
						switch (sExceptionType)
						{
							case "DEFAULTEXCEPTION":
								sCustomExceptionLabel = pageController.GetLabel("ActivityInstanceFormAssignationDisplayErrorDefault");
								sErrorDescription = pageController.GetLabel("ActivityInstanceFormAssignationDisplayErrorExceptionThrownByDefault");
								break;
							case "TIMEOUT":
								sCustomExceptionLabel = pageController.GetLabel("ActivityInstanceFormAssignationDisplayErrorActionOverdue");
								sErrorDescription = pageController.GetLabel("ActivityInstanceFormAssignationDisplayErrorExceptionThrownByTheSystemWhenAnActionIsOverdue");
								break;
							case "CANCEL":
								sCustomExceptionLabel = pageController.GetLabel("ActivityInstanceFormAssignationDisplayErrorActionCancellation");
								sErrorDescription = pageController.GetLabel("ActivityInstanceFormAssignationDisplayErrorExceptionThrownWhenAUserCancelsAOngoingActionOrASubprocess");
								break;
							case "ASSIGNMENT_ERROR":
								sCustomExceptionLabel = pageController.GetLabel("ActivityInstanceFormAssignationDisplayErrorAssignmentError");
								sErrorDescription = pageController.GetLabel("ActivityInstanceFormAssignationDisplayErrorExceptionThrownWhenAnActionIsAssignedToAUserWhichIsNotAssociatedWithTheParticipant");
								break;
						}

						pageController.Write("<tr class=\"ListRow\">");
						pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">" + pageController.GetLabel("ActivityInstanceFormAssignationException") + "</span></td>");
						pageController.Write("<td class=\"CellValue\"><span class=\"Label\" title=\"" + sErrorDescription + "\">" + sCustomExceptionLabel + "</span></td>", false);
						pageController.Write("</tr>");
					}
				}

				// The sub-request link needs a positive id and either participation in the
				// sub-request's process or super-user access.
				if (bIsSubflowActivity && (isAppInSubprocessDisplayedInParticipantPartOfCurrentActivity | bHasSuperUserAccess) && iSubProcessInstanceID > 0)
				{
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellCaption\"><span class=\"LabelHeader\">", false);

					pageController.Write(sNotificationProcessExecType == "ASYNCHR" ? pageController.GetLabel("ActivityInstanceFormSubRequestIndependentSubrequest") : pageController.GetLabel("ActivityInstanceFormSubRequestEmbeddedSubrequest"), false);

					pageController.Write("</span></td>");
					pageController.Write("<td class=\"CellValue\"><span class=\"Label\">", false);
 
					pageController.Write("<a class=\"Link\" href=\"javascript:goToRequest(" + iSubProcessInstanceID.ToString() + ");\">", false);
					pageController.Write(pageController.Server.HtmlEncode(sSubProcessName), false);
					pageController.Write("</a></span></td>");
					pageController.Write("</tr>");
				}

				pageController.Write("</table>");

				pageController.Write("</div>");
			}

			pageController.Write("<div class=\"FollowUpDataDiv\">");

			// Associated data appears for actions that closed successfully and are not manual or
			// route actions, and request data appears for actions not yet started. Aborted actions
			// and open, started actions show only the empty container.
			if (!bIsOpenNotStarted && !bIsCloseError)
			{
				// if the activity has been closed and finished successfully, we show the associated data
				if (sActivityState.Equals("closed") && !sActivitySubState.Equals("aborted") && sActivityType != "MANUAL" && sActivityType != "ROUTE")
				{
					oFilterCriteriaCollection = new FilterCriteriaCollection();
					oFilterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PIR.ID_PROCESS_INST", ComparisonOperators.Equal));
					oFilterCriteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_INST", activityInstanceId, "PIR.ID_ACTIVITY_INST", ComparisonOperators.Equal));

					try
					{
						// Super-user mode is passed on, so the data query can apply its own
						// visibility rules.
						oDataSet = oActionFollowUpManager.GetRelDataInformation(oFilterCriteriaCollection, bIsAdmin);
					}
					catch(Exception ex)
					{
						pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);
						return;
					}

					if (oDataSet.Tables["WFRELDATA"].Rows.Count > 0)
					{
						// GenerateProcessDataList returns a table holding "count" and the HTML
						// "buffer". count stays 0 when there are no rows.
						ht = Helper.GenerateProcessDataList(pageController, oDataSet, bIsAdmin, iProcessId, false, false);

						count = Convert.ToInt32(ht["count"]);
					}

					if (count > 0)
					{
						pageController.Write("<table class=\"FollowUpDataTitle\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
						pageController.Write("<tr class=\"Row\">");
						pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormActionInformationAssociatedData") + "</span></td>");
						pageController.Write("</tr>");
						pageController.Write("</table>");

						// The heading is written whenever count is positive, but the list only if
						// the buffer has content.
						if (!(string.IsNullOrEmpty(ht["buffer"].ToString())))
						{
							pageController.Write("<div class=\"FollowUpDataScrollDiv\">");
							pageController.Write("<table class=\"FollowUpData\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
							pageController.Write("<tr class=\"ListRow\">");
							pageController.Write("<td class=\"CellValue\"><div id=\"oReldataList\" class=\"DataContainer\"><table class=\"DataList\" cellspacing=\"0\" cellpadding=\"0\">" + ht["buffer"]?.ToString() + "</table></div></td>");
							pageController.Write("</tr>");
							pageController.Write("</table>");
							pageController.Write("</div>");
						}
					}
					else
					{
						// No data still gets the heading and an empty placeholder row, so the
						// layout stays the same.
						pageController.Write("<table class=\"FollowUpDataTitle\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
						pageController.Write("<tr class=\"Row\">");
						pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormActionInformationAssociatedData") + "</span></td>");
						pageController.Write("</tr>");
						pageController.Write("</table>");

						pageController.Write("<div class=\"FollowUpDataScrollDiv\">");
						pageController.Write("<table class=\"FollowUpData\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\" style=\"margin-left: 75px;\">");
						pageController.Write("<tr class=\"ListRow\">");
						pageController.Write("<td class=\"CellValue\"><div id=\"oReldataList\" class=\"DataContainerEmpty\"><table class=\"DataList\" cellspacing=\"0\" cellpadding=\"0\"><tr class=\"ListRow\"><td class=\"CellDescription\"><span class=\"Label\">&nbsp;</span></td><td class=\"CellValue\"><span class=\"Label\">&nbsp;</span></td></tr></table></div></td>");
						pageController.Write("</tr>");
						pageController.Write("</table>");
						pageController.Write("</div>");
					}
				}
			}
			else if (!bIsCloseError)
			{
				// if the activity has not been started yet, we show the request's data
				oDataSet = new RequestsFollowUpManager(myDataAccess).GetAssociatedData(processInstanceId, iProcessId, bIsAdmin);

				// Request-level data for an action not yet started uses the same count and buffer
				// handling as the action data above.
				if (oDataSet.Tables["WFRELDATA"].Rows.Count > 0)
				{
					ht = Helper.GenerateProcessDataList(pageController, oDataSet, bIsAdmin, iProcessId, false, false);

					count = Convert.ToInt32(ht["count"]);
				}

				if (count > 0)
				{
					pageController.Write("<table class=\"FollowUpDataTitle\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
					pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormProcessInformationAssociatedData") + "</span></td>");
					pageController.Write("</tr>");
					pageController.Write("</table>");

					if (!(string.IsNullOrEmpty(ht["buffer"].ToString())))
					{
						pageController.Write("<div class=\"FollowUpDataScrollDiv\">");
						pageController.Write("<table class=\"FollowUpData\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
						pageController.Write("<tr class=\"ListRow\">");
						pageController.Write("<td class=\"CellValue\"><div id=\"oReldataList\" class=\"DataContainer\"><table class=\"DataList\" cellspacing=\"0\" cellpadding=\"0\">" + ht["buffer"]?.ToString() + "</table></div></td>");
						pageController.Write("</tr>");
						pageController.Write("</table>");
						pageController.Write("</div>");
					}
				}
				else
				{
					pageController.Write("<table class=\"FollowUpDataTitle\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
					pageController.Write("<tr class=\"Row\">");
					pageController.Write("<td class=\"Cell\"><span class=\"Label\">" + pageController.GetLabel("ActivityInstanceFormProcessInformationAssociatedData") + "</span></td>");
					pageController.Write("</tr>");
					pageController.Write("</table>");

					pageController.Write("<div class=\"FollowUpDataScrollDiv\">");
					pageController.Write("<table class=\"FollowUpData\" cellpadding=\"0\" cellspacing=\"0\" border=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellValue\"><div id=\"oReldataList\" class=\"DataContainerEmpty\"><table class=\"DataList\" cellspacing=\"0\" cellpadding=\"0\"><tr class=\"ListRow\"><td class=\"CellDescription\"><span class=\"Label\">&nbsp;</span></td><td class=\"CellValue\"><span class=\"Label\">&nbsp;</span></td></tr></table></div></td>");
					pageController.Write("</tr>");
					pageController.Write("</table>");
					pageController.Write("</div>");
				}
			}

			pageController.Write("</div>");
 
			// Both confirmation functions are always written because the buttons that call them
			// may appear in either view.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("function cancelActionAssignmentConfirm() {");
			pageController.Write("      $.confirm(");
			pageController.Write("          '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormLaunchActionDoYouConfirmTheAssignmentCancellation")) + "', ");
			pageController.Write("          '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "', ");
			pageController.Write("          function() {");
			pageController.Write("                  ActivityDo('CANCEL_ASSIGN');");
			pageController.Write("          },");
			pageController.Write("          function(){ return false; }");
			pageController.Write("      );");
			pageController.Write("}");

			pageController.Write("function cancelActionConfirm() {");
			pageController.Write("      $.confirm(");
			pageController.Write("          '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ActivityInstanceFormLaunchActionDoYouConfirmTheActionCancellation")) + "', ");
			pageController.Write("          '" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirm")) + "', ");
			pageController.Write("          function() {");
			// Disables every button in the button table before posting, so a second click cannot
			// send another CANCEL, and shows the loading image.
			pageController.Write("                  $(this).parents('table.FollowUpButton').find(':button').attr('disabled', 'disabled');");
			pageController.Write("                  ActivityDo('CANCEL');");
			pageController.Write("                  $('#loadingImage').show();");
			pageController.Write("          },");
			pageController.Write("          function() { return false; }");
			pageController.Write("      );");
			pageController.Write("}");
			pageController.Write("</script>");

			// In user view only the user's own actions are offered. In super-user view assignment
			// cancellation and restart are added. The Essential edition gets no buttons.
			if (sBackTargetSubmit != "QUICK_VIEW_ASSIGN")
			{
				if (!bIsAdmin && !bIsEssentialEdition)
				{
					pageController.Write("<div class=\"FollowUpButtonDiv\">");
					pageController.Write("<table class=\"FollowUpButton\" cellspacing=\"0\" cellpadding=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellButton\">");
					if (bIsApplicationActivity)
					{
						// Launch needs no back URL and one of three cases: the assignee of a
						// running action, a start candidate, or a member of a PULL action's team
						// who is not yet the assignee.
						if (!bHasBackUrlSubmit 
							&& ((bIsBeingProcessed && bIsCurrentUserCandidateForCloseState) || bIsCurrentUserCandidate || (sAssignType == "PULL" && !bIsCurrentUserCandidateForCloseState && oActionFollowUpManager.IsActivityInstanceParticipant(iUserId, processInstanceId, activityInstanceId, pageController.PortalDisplayAssignedTeamAction))))
						{
							// The label changes to relaunch when the application is already
							// running.
							pageController.Write($@"<span class=""Label""><input class=""Button"" type=""button"" value=""" + (sActivitySubState.Equals("running") ? pageController.GetLabel("ActivityInstanceFormLaunchActionRelaunchAction") : pageController.GetLabel("ActivityInstanceFormLaunchActionLaunchAction")) + @""" onclick=""$(this).parents('table.FollowUpButton').find(':button').attr('disabled', 'disabled');ActivityDo('STARTAPP');""></span>");
							if (!sActivitySubState.Equals("running"))
							{
								if (bCanAcceptAction)
								{
									// Accepting posts ASSIGN with the user's own id, claiming the
									// action without launching it.
									pageController.Write($@"<span class=""Label""><input class=""Button"" type=""button"" value=""" + pageController.GetLabel("ActivityInstanceFormLaunchActionAcceptTheActionWithoutLaunchingIt") + @""" onclick=""this.disabled=true;document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE.value='" + iUserId.ToString() + @"';ActivityDo('ASSIGN');""></span>");
								}
								if (bCanCancelAssignment)
								{
									pageController.Write("<span class=\"Label\">");
									pageController.Write("  <input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionCancelActionAssignment") + "\" onclick=\"cancelActionAssignmentConfirm()\"");
									pageController.Write("</span>");
								}
							}
							else if (sAssignType == "PULL" && bCanCancelAssignment)
							{
								pageController.Write("<span class=\"Label\">");
								pageController.Write("  <input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionCancelActionAssignment") + "\" onclick=\"cancelActionAssignmentConfirm()\"");
								pageController.Write("</span>");
							}
						}
					}
					else if (!bIsSubflowActivity)
					{
						if (bIsCurrentUserCandidate)
						{
							// PULL actions get an "ASSIGN-" prefix. Example:
							// "ASSIGN-START-COMPLETE" is split by ActivityInstanceRun into claim,
							// start and complete.
							pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionStartAction") + "\" onclick=\"this.disabled=true;document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE.value='" + iUserId.ToString() + "';ActivityDo('" + (sAssignType.Equals("PULL") ? "ASSIGN-" : "") + "START');\"></span>");
							pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionStartAndCloseAction") + "\" onclick=\"$(this).parents('table.FollowUpButton').find(':button').attr('disabled', 'disabled');document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE.value='" + iUserId.ToString() + "';ActivityDo('" + (sAssignType.Equals("PULL") ? "ASSIGN-" : "") + "START-COMPLETE');$('#loadingImage').show();\"></span>");

							if (!sActivitySubState.Equals("running"))
							{
								if (bCanAcceptAction)
								{
									pageController.Write($@"<span class=""Label""><input class=""Button"" type=""button"" value=""" + pageController.GetLabel("ActivityInstanceFormLaunchActionAcceptTheActionWithoutLaunchingIt") + @""" onclick=""this.disabled=true;document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE.value='" + iUserId.ToString() + @"';ActivityDo('ASSIGN');""></span>");
								}
								if (bCanCancelAssignment)
								{
									pageController.Write("<span class=\"Label\">");
									pageController.Write("  <input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionCancelActionAssignment") + "\" onclick=\"cancelActionAssignmentConfirm()\"");
									pageController.Write("</span>");
								}
							}
						}
						else if (bIsBeingProcessed && bIsCurrentUserCandidateForCloseState)
						{
							// Once the action is being processed, the assignee is offered only the
							// close button.
							pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"Button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionCloseAction") + "\" onclick=\"$(this).parents('table.FollowUpButton').find(':button').attr('disabled', 'disabled');ActivityDo('COMPLETE');$('#loadingImage').show();\"></span>");
						}
					}

					// The abort button posts CANCEL after confirmation.
					if (bCanBeAborted)
					{
						pageController.Write("<span class=\"Label\">");
						pageController.Write("  <input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionCancelAction") + "\" onclick=\"cancelActionConfirm()\"");
						pageController.Write("</span>");
					}

					if (bIsAutoRedirected)
					{
						// && binds tighter than ||. So deletion needs a non-subflow action and
						// either a test request, or super-user mode with administrator rights, or
						// manager or supervisor rights plus the engine setting.
						bool bCanDeleteRequest = !bIsSubflowActivity && (isTestRequest || bIsAdmin && (bIsAdministrator || (bIsManager || bIsRequestSupervisor) && pageController.EngineAllowManagerToDeleteRealProcessInstances));
						// Super-users may cancel any open request. Other users depend on
						// IsRequestCancellable for this initiator and user.
						bool bCanCancelRequest = requestIsOpen && (bHasSuperUserAccess && bIsAdmin || oActionFollowUpManager.IsRequestCancellable(processInstanceId, requestInitiator, iUserId));
						if (bCanDeleteRequest)
						{
							pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormRequestDeletionDeleteTheRequest") + "\" onclick=\"ProcessDelete();\"></span>");
						}
						if (bCanCancelRequest)
						{
							pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormRequestDeletionCancelRequest") + "\" onclick=\"ProcessAbort();\"></span>");
						}
					}

					pageController.Write("</td>");
					pageController.Write("</tr>");
					pageController.Write("</table>");
					pageController.Write("</div>");
				}
				else if (bIsAdmin && !bIsEssentialEdition)
				{
					pageController.Write("<div class=\"FollowUpButtonDiv\">");
					pageController.Write("<table class=\"FollowUpButton\" cellspacing=\"0\" cellpadding=\"0\">");
					pageController.Write("<tr class=\"ListRow\">");
					pageController.Write("<td class=\"CellButton\">");
					if (bIsApplicationActivity)
					{
						// Unlike the user view, the super-user view has no team-member fallback
						// for PULL launches.
						if (!bHasBackUrlSubmit && ((bIsBeingProcessed && bIsCurrentUserCandidateForCloseState) || bIsCurrentUserCandidate))
						{
							pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"button\" value=\"" + (sActivitySubState.Equals("running") ? pageController.GetLabel("ActivityInstanceFormLaunchActionRelaunchAction") : pageController.GetLabel("ActivityInstanceFormLaunchActionLaunchAction")) + "\" onclick=\"$(this).parents('table.FollowUpButton').find(':button').attr('disabled', 'disabled');ActivityDo('STARTAPP');\"></span>");
							if (!sActivitySubState.Equals("running"))
							{
								if (bCanAcceptAction)
								{
									pageController.Write($@"<span class=""Label""><input class=""Button"" type=""button"" value=""" + pageController.GetLabel("ActivityInstanceFormLaunchActionAcceptTheActionWithoutLaunchingIt") + @""" onclick=""this.disabled=true;document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE.value='" + iUserId.ToString() + @"';ActivityDo('ASSIGN');""></span>");
								}
							}
						}
					}
					else if (!bIsSubflowActivity)
					{
						if (bIsCurrentUserCandidate)
						{
							pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionStartAction") + "\" onclick=\"this.disabled=true;document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE.value='" + iUserId.ToString() + "';ActivityDo('" + (sAssignType.Equals("PULL") ? "ASSIGN-" : "") + "START');\"></span>");
							pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionStartAndCloseAction") + "\" onclick=\"$(this).parents('table.FollowUpButton').find(':button').attr('disabled', 'disabled');document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE.value='" + iUserId.ToString() + "';ActivityDo('" + (sAssignType.Equals("PULL") ? "ASSIGN-" : "") + "START-COMPLETE');$('#loadingImage').show();\"></span>");

							if (!sActivitySubState.Equals("running"))
							{
								if (bCanAcceptAction)
								{
									pageController.Write($@"<span class=""Label""><input class=""Button"" type=""button"" value=""" + pageController.GetLabel("ActivityInstanceFormLaunchActionAcceptTheActionWithoutLaunchingIt") + @""" onclick=""this.disabled=true;document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE.value='" + iUserId.ToString() + @"';ActivityDo('ASSIGN');""></span>");
								}
							}
						}
						else if (bIsBeingProcessed && bIsCurrentUserCandidateForCloseState)
						{
							pageController.Write("<span class=\"Label\"><input class=\"Button\" type=\"Button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionCloseAction") + "\" onclick=\"$(this).parents('table.FollowUpButton').find(':button').attr('disabled', 'disabled');ActivityDo('COMPLETE');$('#loadingImage').show();\"></span>");
						}
					}

					// Here assignment cancellation is offered whatever the sub-state, unlike in
					// the user view.
					if (bCanCancelAssignment)
					{
						pageController.Write("<span class=\"Label\">");
						pageController.Write("  <input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionCancelActionAssignment") + "\" onclick=\"cancelActionAssignmentConfirm()\"");
						pageController.Write("</span>");
					}

					if (bCanBeAborted)
					{
						pageController.Write("<span class=\"Label\">");
						pageController.Write("  <input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionCancelAction") + "\" onclick=\"cancelActionConfirm()\"");
						pageController.Write("</span>");
					}

					// Restart needs a timed-out system action, and the same CanRestartAction check
					// that ActivityInstanceRestart applies to the logged-in identity.
					if (bActionHasTimedOut && pageController.CurrentUserIdentity.CanRestartAction(processInstanceId, activityInstanceId, pageController.Settings.EngineServiceSystemActivitiesTimeOut))
					{
						pageController.Write("<span class=\"Label\">");
						pageController.Write("  <input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormLaunchActionRestartAction") + "\" onclick=\"$(this).parents('table.FollowUpButton').find(':button').attr('disabled', 'disabled');ActivityRestart();\">");
						pageController.Write("</span>");
					}

					pageController.Write("</td>");
					pageController.Write("</tr>");
					pageController.Write("</table>");
					pageController.Write("</div>");
				}
			}

			// The assignment section appears whenever assignment is allowed, even in quick-view
			// mode, except in the Essential edition.
			if (bCanBeAssigned && !bIsEssentialEdition)
			{
				pageController.Write("<table class=\"FollowUpSection\" width=\"100%\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellIcon\"><img class=\"Image\" src=\"" + pageController.ImagesFolderPath + "action_toassign_l.svg\"></td>");

				if (!bCanBeReassigned)
				{
					pageController.Write("<td class=\"CellText\"><span class=\"Title\">" + pageController.GetLabel("ActivityInstanceFormActionButtonsAssignThisActionToAPerson") + "</span>", false);
				}
				else
				{
					pageController.Write("<td class=\"CellText\"><span class=\"Title\">" + pageController.GetLabel("ActivityInstanceFormActionButtonsReassignThisActionToAPerson") + "</span>", false);
				}
				pageController.Write("<br><span class=\"SubTitle\"> " + pageController.GetLabel("ActivityInstanceFormActionButtonsSelectInTheListBelowThePersonWhoWillHandleThisAction") + "</span></td>");

				pageController.Write("</tr>");
				pageController.Write("</table>");

				pageController.Write("<div class=\"FollowUpAssignmentDiv\">");
				pageController.Write("<table class=\"FollowUpAssignment\" cellpadding=\"0\" cellspacing=\"0\">");
				pageController.Write("<tr class=\"ListRow\">");
				pageController.Write("<td class=\"CellText\">");

				try
				{
					// Plain users whose action names an assignee field get the users from request
					// data. A null result, and every other case, falls back to the participant's
					// user list.
					if (!bIsAdmin)
					{
						if (iUserDataAssigneeId != -1)
						{
							DataSet oDataSetTemp = new ParticipantMembersManager(pageController.Settings, null).GetParticipantUsersFromRequestData(iParticipantId, processInstanceId, iUserDataAssigneeId, false);

							if (oDataSetTemp != null)
							{
								AssociatedUser = oDataSetTemp;
							}
							else
							{
								bGetAssigneeListFromUserData = true;
							}
						}
						else
						{
							bGetAssigneeListFromUserData = true;
						}
					}
					else
					{
						bGetAssigneeListFromUserData = true;
					}

					if (bGetAssigneeListFromUserData)
					{
						// The participant list is limited to PortalMaxMapToUsers and filtered by
						// the typed name. The out flag reports when the limit was exceeded.
						AssociatedUser = new ParticipantMembersManager(pageController.Settings, null).GetParticipantUsers(iParticipantId, false, filterUserName, pageController.PortalMaxMapToUsers, out bUserNumberOverMaxMapToUsersForAssigneeList, new string[] { "ID_USER", "LASTNAME", "FIRSTNAME", "USERNAME" });
					}

					// Choosing a user from a list
					if ((bUserNumberOverMaxMapToUsersForAssigneeList || !string.IsNullOrEmpty(filterUserName)))
					{
						// The search box shows a prompt that clears on click until a name has been
						// entered.
						if (string.IsNullOrEmpty(filterUserName))
						{
							pageController.Write("<input class=\"InputText\" type=\"text\" id=\"FILTER_USER_NAME\" name=\"FILTER_USER_NAME\" onclick=\"this.value=''\" value=\"" + pageController.GetLabel("ActivityInstanceFormActionButtonsNameToSearch") + "\">");
						}
						else
						{
							pageController.Write("<input class=\"InputText\" type=\"text\" id=\"FILTER_USER_NAME\" name=\"FILTER_USER_NAME\" value=\"" + pageController.Server.HtmlEncode(filterUserName) + "\">");
						}
						// OK reloads this page with FILTER_USER_NAME posted, so the list is
						// rebuilt with the filter.
						pageController.Write("<input class=\"Button\" type=\"submit\" value=\"" + pageController.GetLabel("ActivityInstanceFormActionButtonsOk") + "\" onclick=\"document.getElementById('FORM_ACTIVITY_DO').QUERY.value='ACTIVITY_INSTANCE_FORM';document.getElementById('FORM_ACTIVITY_DO').submit();\"><br>");
					}

					pageController.Write("<select class=\"Select\" id=\"ID_USER_ASSIGNEE_LIST\" size=\"15\" >");

					DataView oDataView = AssociatedUser.Tables["USERS"].DefaultView;

					// With a filter, an option with an empty value reports too many matches or no
					// match. The Assign button ignores an empty value.
					if (!string.IsNullOrEmpty(filterUserName))
					{
						if (bUserNumberOverMaxMapToUsersForAssigneeList)
						{
							pageController.Write("<option value=\"\">" + pageController.GetLabel("ActivityInstanceFormParticipantListTryToRefineYourResearch") + "</option>");
						}
						else if (oDataView.Count == 0)
						{
							pageController.Write("<option value=\"\">" + pageController.GetLabel("ActivityInstanceFormParticipantListNoPersonFound") + "</option>");
						}
					}

					foreach (DataRowView oRowView in oDataView)
					{
						var selected = false;
						// The user named by the assignment process is preselected. Example:
						// request-data user 42 and a row with ID_USER 42 give a selected option.
						if (DataAccess.GetInt32FieldValue(oRowView, "ID_USER", -1) != -1 || iUserDataAssigneeUserId == -1)
						{
							if (hasNotificationProcess && DataAccess.GetInt32FieldValue(oRowView, "ID_USER", -1) == iUserDataAssigneeUserId)
							{
								selected = true;
							}
						}

						pageController.Write("<option " + (selected ? "selected" : string.Empty) + " value=\"" + DataAccess.GetInt32FieldValue(oRowView, "ID_USER", -1).ToString() + "\">" + pageController.GetLabel("FullNamePattern", pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(oRowView, "FIRSTNAME", string.Empty)), pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(oRowView, "LASTNAME", string.Empty))) + " (" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(oRowView, "USERNAME", string.Empty)) + ")</option>");
					}

					// The user list has been written and is no longer needed.
					AssociatedUser?.Dispose();
				}
				catch(Exception ex)
				{
					AssociatedUser?.Dispose();
					pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleUnexpectedError"), pageController.GetLabel("ErrorDescriptionUnexpectedError"), ex);

					return;
				}
				pageController.Write("</select><br>");

				pageController.Write("<script>");
				pageController.Write("if (typeof(document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE_LIST)!='undefined') {");
				pageController.Write("\tdocument.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE_LIST.focus();");
				pageController.Write("}");
				pageController.Write("</script>");

				// Assign copies the selected user id into ID_USER_ASSIGNEE and posts ASSIGN.
				// Nothing happens without a selection.
				pageController.Write("<input class=\"Button\" type=\"button\" value=\"" + pageController.GetLabel("ActivityInstanceFormActionButtonsAssign") + "\" onclick=\"if (document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE_LIST.value){if (document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE_LIST.options.selectedIndex >=0){document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE.value=document.getElementById('FORM_ACTIVITY_DO').ID_USER_ASSIGNEE_LIST.value;ActivityDo('ASSIGN');}}\">");

				pageController.Write("</td>");
				pageController.Write("</tr>");
				pageController.Write("</table>");
				pageController.Write("</div>");
			}
			else if (!bCanBeAssigned && sBackTargetSubmit == "QUICK_VIEW_ASSIGN")
			{
				// In quick-view mode, an action that cannot be assigned only shows a message, and
				// the hidden fields and forms are not written.
				pageController.WriteErrorMessage(string.Empty, pageController.GetLabel("ActivityInstanceFormActionHasAlreadyBeenAssigned"));
				return;
			}
			
			//hidden fields
			pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_FORM");
			// These fields close FORM_ACTIVITY_DO and carry what ActivityInstanceRun and the
			// restart handler read.
			pageController.RegisterHiddenField("ID_PROCESS_INST", processInstanceId);
			pageController.RegisterHiddenField("ID_ACTIVITY_INST", activityInstanceId);
			// The application id is read from the activity data set kept open earlier.
			pageController.RegisterHiddenField("ID_APPLICATION", DataAccess.GetInt32FieldValue(oDS.Tables["WFACTIVITY"].Rows[0], "ID_APPLICATION", -1));
			// Defaults to the current user. The Assign button overwrites it with the selected
			// user.
			pageController.RegisterHiddenField("ID_USER_ASSIGNEE", iUserId);
			// Left empty here. ActivityDo fills it just before submitting.
			pageController.RegisterHiddenField("DOACTION", string.Empty);
			pageController.RegisterHiddenField("FILTER_PROCESSID", filteredProcessId);
			pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserIdDelegator);
			if (bIsAdmin != false)
			{
				pageController.RegisterHiddenField("SUPERUSER", "Y");
			}

			pageController.Write("</form>");

			//Link to process graphical follow up
			if (sBackTargetSubmit != "QUICK_VIEW_ASSIGN")
			{
				// FORM_REQUEST opens the graphical request view in a popup through editActivity.
				pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_REQUEST\" action=\"" + pageController.ScriptPath + "\">", false);
				pageController.RegisterHiddenField("QUERY", "WFCANVAS_PROCESS_INSTANCE");
				pageController.RegisterHiddenField("ID_PROCESS_INST", processInstanceId);
				pageController.RegisterHiddenField("ID_PROCESS", iProcessId);
				pageController.RegisterHiddenField("ID_ACTIVITY", activityId);
				pageController.RegisterHiddenField("ACTIVITY_NAME", sActivityName);
				pageController.RegisterHiddenField("FILTER_PROCESSID", filteredProcessId);
				pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserIdDelegator);
				if (bIsAdmin != false)
				{
					pageController.RegisterHiddenField("SUPERUSER", "Y");
				}
				pageController.Write("</form>");

				// FORM_ACTIVITY serves edit, ProcessAbort, ProcessDelete and switchFollowUpMode.
				// The scripts fill the empty fields before submitting.
				pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_ACTIVITY\" action=\"" + pageController.ScriptPath + "\">", false);
				pageController.RegisterHiddenField("QUERY", "ACTIVITY_INSTANCE_FORM");
				pageController.RegisterHiddenField("ID_PROCESS_INST", processInstanceId);
				pageController.RegisterHiddenField("ID_ACTIVITY_INST", string.Empty);
				pageController.RegisterHiddenField("ID_APPLICATION", string.Empty);
				pageController.RegisterHiddenField("ACTION", string.Empty);
				pageController.RegisterHiddenField("NOTIFY_PARTICIPANT", string.Empty);
				pageController.RegisterHiddenField("SUPERUSER", bIsAdmin ? "Y" : string.Empty);
				pageController.RegisterHiddenField("FILTER_PROCESSID", filteredProcessId);
				pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserIdDelegator);
				pageController.RegisterHiddenField("BACKURL_SUBMIT", sBackurlSubmit);
				pageController.RegisterHiddenField("BACKURL_CANCEL", sBackurlCancel);
				pageController.RegisterHiddenField("BACKTARGET_SUBMIT", sBackTargetSubmit);
				pageController.RegisterHiddenField("BACKTARGET_CANCEL", sBackTargetCancel);
				pageController.RegisterHiddenField("SORT_BY", string.Empty);
				pageController.RegisterHiddenField("SORT_ORDER", string.Empty);
				pageController.RegisterHiddenField("EXPAND_COMMENTS", string.Empty);
				pageController.Write("</form>");

				// FORM_PROCESS_SHOW is what goToRequest submits.
				pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_PROCESS_SHOW\" action=\"" + pageController.ScriptPath + "\">", false);
				pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
				pageController.RegisterHiddenField("ID_PROCESS_INST", processInstanceId);
				if (bIsAdmin != false)
				{
					pageController.RegisterHiddenField("SUPERUSER", "Y");
				}
				pageController.RegisterHiddenField("FILTER_PROCESSID", filteredProcessId);
				pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserIdDelegator);
				pageController.RegisterHiddenField("SORT_BY", string.Empty);
				pageController.RegisterHiddenField("SORT_ORDER", string.Empty);
				pageController.RegisterHiddenField("EXPAND_COMMENTS", string.Empty);
				pageController.Write("</form>");

				// FORM_DOWNLOAD is filled by downloadFile and posts into the named download frame,
				// so the page itself is not replaced.
				pageController.Write("<form style=\"margin:0px;\" method=\"POST\" id=\"FORM_DOWNLOAD\" action=\"" + pageController.ScriptPath + "\" target=\"WFGEN_SECURED_DOWNLOAD_FRAME\">", false);
				pageController.RegisterHiddenField("QUERY", "DATASET_FILE_DOWNLOAD");
				pageController.RegisterHiddenField("ID_PROCESS", iProcessId);
				pageController.RegisterHiddenField("ID_RELDATA", string.Empty);
				pageController.RegisterHiddenField("ID_DATASET", string.Empty);
				pageController.RegisterHiddenField("NUM_VALUE", string.Empty);
				pageController.RegisterHiddenField("NO_CHARSET", "Y");
				pageController.RegisterHiddenField("NO_REDIRECTION", "Y");
				pageController.RegisterHiddenField("FILTER_PROCESSID", filteredProcessId);
				pageController.RegisterHiddenField("ID_USER_DELEGATOR", iUserIdDelegator);
				pageController.RegisterHiddenField("ATTACHMENT", "N");
				pageController.Write("</form>");
			}
			if (pageController.PortalEnableComments && sBackTargetSubmit != "QUICK_VIEW_ASSIGN") CommentsPages.ShowList(pageController);
			if (sBackTargetSubmit != "QUICK_VIEW_ASSIGN")
			{
				pageController.Write("<iframe style=\"display:none;\" name=\"WFGEN_SECURED_DOWNLOAD_ATTACHMENT_FRAME\" src=\"about:blank\"></iframe>");
			}
	  
			// Hidden until a cancel, close or start-and-close button shows it while the post is
			// pending.
			pageController.Write("<img id=\"loadingImage\" style=\"display:none;position:absolute; left:50%; top:40%; margin-left:-16px; margin-top:-16px;\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\" /> ", true);

			// Empty containers that the script below turns into closed jQuery UI dialogs.
			pageController.Write("<div id=\"WFD_ACTIONFOLLOWUP_LVL2\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
			pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");

			pageController.Write("</body>");
			pageController.Write("</html>");
			// This last script sets the dialog button labels and creates the three dialogs with
			// autoOpen false, so none opens until called.
			pageController.Write("<script type=\"text/javascript\">");
			pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
			pageController.Write("  var LabelsPopup = new Array();");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
			pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
			pageController.Write("  $WFD_ACTIONFOLLOWUP_LVL2 = $(\"#WFD_ACTIONFOLLOWUP_LVL2\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
			pageController.Write("  $WFD_SHOW_FORM_ACTIONFOLLOWUP_DOC = window;");
			pageController.Write("</script>");
		}
	}
}
