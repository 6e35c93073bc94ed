/*
 * Serves a workflow runtime over SOAP and plain HTTP: it counts the actions in one of eight named
 * lists, opens an action and returns its context as XML, and checks whether an action's assignment
 * may be made or cancelled. Each public web method first reads optional delegate and impersonate
 * usernames, either from its SOAP header or from the request's name/value pairs. It then loads
 * settings into the shared settings field and builds the caller's identity. That identity is
 * replaced by an impersonated user only when the caller passes the allow-list check, and a
 * delegated identity becomes the acting one when an active delegation exists. The private helpers
 * build, expand and check a table of action references keyed by request id and activity name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Newtonsoft.Json;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
	/// <summary>
	/// Access to the runtime actions of DalviVio.
	/// </summary>
	public partial class RuntimeService : WebService {

		/// <summary>
        /// Returns the number of actions.
		/// </summary>
		[WebMethod(Description = "Returns the number of actions.")]
		[SoapHeader("ActivityInstanceListHeader")]
		public int GetActivityInstanceListCount(string query) {
			// These names start null and stay null when the HTTP method is neither POST nor GET,
			// or when a SOAP request carries no header. Every later check uses
			// string.IsNullOrEmpty, so null behaves like an empty value.
			var processName = default(string);
			var processMode = default(string);
			var delegateUsername = default(string);
			// userIdentifier is declared without a value; both branches of the delegate check
			// below assign it before any list filter reads it.
			int userIdentifier;

			// The process definition version id to analyze.
			var processDefinitionVersionId = -1;

			// Exactly one of the four list branches overwrites count, and invalid queries throw
			// before the return, so the initial 0 is only a placeholder.
			var count = 0;

			// Flag which is true if we must use the delegation mode.
			var useDelegationMode = false;

			// The delegated user name.
			var delegatedUserIdentity = default(WorkflowDelegatedUserIdentity);
			var impersonateUsername = default(string);

			// The parameter source depends on the transport. SOAP 1.1 (SOAPAction header) and SOAP
			// 1.2 (application/soap+xml) read the header object bound by the SoapHeader attribute;
			// other POSTs and GETs use the HttpRequest indexer, which searches query string, form,
			// cookies and server variables. The impersonate key is looked up as lowercase
			// "impersonateusername".
			switch (HttpContext.Current.Request.HttpMethod) {
				case "POST":
					// SOAP 1.1 / SOAP 1.2 - SOAPAction or Header
					if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"])
						|| HttpContext.Current.Request.ContentType.Contains("application/soap+xml")) {

						// SOAP body values must take precedence.
						if (this.ActivityInstanceListHeader != null) {
							processName = this.ActivityInstanceListHeader.ProcessName;
							processMode = this.ActivityInstanceListHeader.ProcessMode;
							delegateUsername = this.ActivityInstanceListHeader.DelegateUsername;
							impersonateUsername = this.ActivityInstanceListHeader.ImpersonateUsername;
						}
					} else {
						// SOAP 1.1 - HTTP POST with application/xml
						// SOAP 1.1 - HTTP POST with text/xml
						processName = HttpContext.Current.Request["processName"];
						processMode = HttpContext.Current.Request["processMode"];
						delegateUsername = HttpContext.Current.Request["delegateUsername"];
						impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					}
					break;

				case "GET":
					processName = HttpContext.Current.Request["processName"];
					processMode = HttpContext.Current.Request["processMode"];
					delegateUsername = HttpContext.Current.Request["delegateUsername"];
					impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					break;
			}

			// The query is validated only after the parameters are read; a null or empty query
			// yields a client fault before any database work.
			if (string.IsNullOrEmpty(query)) {
				throw new SoapException("The action query must be specified with one of the following values: Todo, Closed, TeamTodo, TeamClosed, ToAssign, Assigned, SupervisedInProgress or SupervisedClosed.", SoapException.ClientFaultCode);
			}

			// Matching is case-insensitive through ToLower, so "TeamTodo" and "teamtodo" select
			// the same list. All eight accepted values share one block, and anything else reaches
			// the default branch.
			switch (query.ToLower()) {
				case "todo":
				case "closed":
				case "teamtodo":
				case "teamclosed":
				case "toassign":
				case "assigned":
				case "supervisedinprogress":
				case "supervisedclosed":

					// We check that the specified process mode is valid.
					if (string.IsNullOrEmpty(processMode)) {
						// 'all' is returned by default if the value is empty.
						processMode = "all";
					} else {
						// Example: "Real" becomes "real" and passes, while "prod" throws. Null or
						// empty becomes "all", and "all" adds no TEST filter below because each
						// mode switch handles only "test" and "real".
						processMode = processMode.ToLower();
						if (processMode != "all" && processMode != "test" && processMode != "real") {
							throw new SoapException("The specified process mode '" + processMode + "' is invalid. The process mode must be one of the following values: All (by default if null or empty), Test or Real.", SoapException.ClientFaultCode);
						}
					}

					// Retrieves the web.config parameters.
					settings = myWebServiceController.LoadSettings();

					// Initializes objets.
					var actionsListManager = new ActionsListManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
					// The caller identity is built from the authenticated full username, with the
					// provider, connection string and domain-prefix setting taken from the
					// controller.
					var currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

					// We check if we have a white list.
					if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername)) {
						// Impersonation happens only when the caller passes IsAllowedUser and a
						// name was supplied; otherwise the impersonate name is ignored without
						// error. The delegate lookup below uses this replaced identity's UserId,
						// so delegation is resolved for the impersonated user.
						currentUserIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

						// We check if the logon is successful.
						if (!currentUserIdentity.IsIdentified) {
							throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
						}
					}

					// Delegation needs two things: the delegate user must exist, and it must have
					// at least one participant entry. When both hold, the delegated identity's
					// UserId becomes userIdentifier and delegation mode is set. An unknown user
					// and a user with zero participants raise different client faults.
					if (!string.IsNullOrEmpty(delegateUsername)) {
						// In delegation mode, we set the username parameter's value to the username of the user for whom the user is the delegate.
						delegatedUserIdentity = new WorkflowDelegatedUserIdentity(delegateUsername, currentUserIdentity.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
						if (delegatedUserIdentity.IsIdentified) {
							if (delegatedUserIdentity.Participants.Count > 0) {
								// Note: in delegation, we always use the login name of the delegate. WorkflowUserIdentity.DelegatedUserId is the id of the delegated user.
								userIdentifier = delegatedUserIdentity.UserId;
								useDelegationMode = true;
							} else {
								throw new SoapException("There are no active delegations found from delegate user '" + delegateUsername + "' to current user '" + myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
							}
						} else {
							throw new SoapException("The specified delegate username '" + delegateUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
						}
					} else {
						// userIdentifier stays the current user's id.
						userIdentifier = currentUserIdentity.UserId;
					}

					// verify correctness of DelegationMode and ProcessMode
					if (useDelegationMode) {
						// Delegation mode cannot be combined with the supervised lists or with
						// test mode. "all" and "real" are accepted, and the delegated branches
						// below force non-test instances anyway.
						if (query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed") {
							throw new SoapException("The delegation mode is not allowed in follow-up of the actions in progress or closed lists.", SoapException.ClientFaultCode);
						} else if (processMode == "test") {
							throw new SoapException("The process mode '" + processMode + "' is not allowed in delegation mode.", SoapException.ClientFaultCode);
						}
					}

					// We check if the process exists and if we are member of it.
					if (!string.IsNullOrEmpty(processName)) {
						// The process name is resolved to its last version id, and -1 means the
						// name is unknown. Membership is checked against the delegated identity in
						// delegation mode and against the current, possibly impersonated, identity
						// otherwise. Only the team branch uses the resolved id; the other branches
						// filter by name.
						processDefinitionVersionId = actionsListManager.GetLastVersionProcessIdentifier(processName);
						if (processDefinitionVersionId != -1) {
							// Verify the current user is a member of the process or of one of its categories.
							if (!useDelegationMode) {
								if (!currentUserIdentity.IsMemberOfProcess(processDefinitionVersionId)) {
									throw new SoapException("Security: You are not a valid member of the specified process '" + processName + "'.", SoapException.ClientFaultCode);
								}
							} else {
								if (!delegatedUserIdentity.IsMemberOfProcess(processDefinitionVersionId)) {
									throw new SoapException("Security: You are not a valid member of the specified process '" + processName + "'.", SoapException.ClientFaultCode);
								}
							}
						} else {
							throw new SoapException("The specified process name '" + processName + "' is not a valid process in DalviVio.", SoapException.ClientFaultCode);
						}
					}

					// We select the requested actions list.
					FilterCriteriaCollection filterCriteria = new FilterCriteriaCollection();
					Hashtable planningFilter = new Hashtable();
					if (query.ToLower() == "todo" || query.ToLower() == "closed") {
						filterCriteria.Add(new FilterCriteria("ID_STATE", query.ToLower() == "todo" ? "open" : "closed", "AI.ID_STATE"));
						if (!string.IsNullOrEmpty(processName)) {
							filterCriteria.Add(new FilterCriteria("PROCESS_NAME", processName, "WFPROCESS.NAME"));
						}
						// The assignee filter uses userIdentifier, so in delegation mode the list
						// holds the delegated user's actions rather than the caller's.
						filterCriteria.Add(new FilterCriteria("ID_USER_ASSIGNEE", userIdentifier, "AI.ID_USER_ASSIGNEE"));
						if (useDelegationMode) {
							// A partial delegation narrows results to the participants returned by
							// GetUserParticipantsSqlQuery and to the delegated process ids joined
							// with commas. Example: process keys 4 and 9 give "4,9". With no
							// processes, "-1" is used so the IN list is never empty.
							if (!delegatedUserIdentity.IsFullyDelegated) {
								var participantscopeCondition = actionsListManager.GetUserParticipantsSqlQuery(true, currentUserIdentity, delegatedUserIdentity);
								filterCriteria.Add(new FilterCriteria("ID_PARTICIPANT", participantscopeCondition, "A.ID_PARTICIPANT", ComparisonOperators.In));
								filterCriteria.Add(new FilterCriteria("ID_PROCESS_DELEGATION", delegatedUserIdentity.Processes.Count > 0 ? Selnotec.My.Text.StringsHelper.Join(",", delegatedUserIdentity.Processes.Keys) : "-1", "A.ID_PROCESS", ComparisonOperators.In));
							}
							// Delegated lists exclude test instances through PI.TEST <> 'Y',
							// whichever of "all" or "real" was requested.
							filterCriteria.Add(new FilterCriteria("TEST_DELEGATION", "Y", "PI.TEST", ComparisonOperators.NotEqual));
						} else {
							// Without delegation, "test" and "real" add an equality filter on
							// PI.TEST; "all" adds none, so both kinds of instance are counted.
							switch (processMode) {
								case "test":
									filterCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.EqualTo));
									break;
								case "real":
									filterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.EqualTo));
									break;
							}
						}
						// The state string is derived from the query again for the count call; a
						// sort column and direction are passed even though only a number comes
						// back.
						count = actionsListManager.CountListOfAction(filterCriteria, query.ToLower() == "todo" ? "open" : "closed", "PI.ID_PROCESS_INST", "ASC");
					} else if (query.ToLower() == "teamtodo" || query.ToLower() == "teamclosed") {
						// "teamtodo" maps to "open" and "teamclosed" to "closed". The process
						// version id resolved earlier is added only when a name was given.
						planningFilter.Add("ID_STATE", query.ToLower() == "teamtodo" ? "open" : "closed");
						if (!string.IsNullOrEmpty(processName)) {
							planningFilter.Add("ID_PROCESS", processDefinitionVersionId);
						}
						planningFilter.Add("ID_USER", userIdentifier);
						// In delegation mode the filter takes the directory, full-delegation flag
						// and delegate user id from the delegated identity, and always forces TEST
						// to "N".
						if (useDelegationMode) {
							planningFilter.Add("ID_DIRECTORY", delegatedUserIdentity.DirectoryId);
							planningFilter.Add("HAS_FULL_DELEGATION", delegatedUserIdentity.IsFullyDelegated);
							planningFilter.Add("ID_USER_DELEGATE", delegatedUserIdentity.DelegatedUserId);
							planningFilter.Add("TEST", "N");

						} else {
							// Without delegation, the current identity's directory is used, and
							// the mode switch adds TEST only for "test" or "real".
							planningFilter.Add("ID_DIRECTORY", currentUserIdentity.DirectoryId);
							switch (processMode) {
								case "test":
									planningFilter.Add("TEST", "Y");
									break;
								case "real":
									planningFilter.Add("TEST", "N");
									break;
							}
						}
						var planningListManager = new TeamListManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
						// The count also receives the delegation flag, the raw process name and
						// the PortalDisplayAssignedTeamAction value from the settings loaded
						// earlier in this method.
						count = planningListManager.CountListOfTeam(useDelegationMode, processName, "AI_ID_PROCESS_INST", "ASC", planningFilter, settings.PortalDisplayAssignedTeamAction);
					} else if (query.ToLower() == "toassign" || query.ToLower() == "assigned") {
						// "toassign" maps to "open" and "assigned" to "closed".
						planningFilter.Add("ID_STATE", query.ToLower() == "toassign" ? "open" : "closed");
						planningFilter.Add("ID_USER", userIdentifier);
						if (useDelegationMode) {
							if (!delegatedUserIdentity.IsFullyDelegated) {
								// A partial delegation limits the list to processes where the
								// delegated user is a participant, joined with commas, with "-1"
								// when there are none.
								planningFilter.Add("DELEGATE_PROCESS_LIST", delegatedUserIdentity.ProcessesAsParticipant.Count > 0 ? Selnotec.My.Text.StringsHelper.Join(",", delegatedUserIdentity.ProcessesAsParticipant.Keys) : "-1");
							}
							planningFilter.Add("TEST", "N");
						} else {
							switch (processMode) {
								case "test":
									planningFilter.Add("TEST", "Y");
									break;
								case "real":
									planningFilter.Add("TEST", "N");
									break;
							}
						}
						var assignmentListManager = new AssignmentListManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
						// The coordinator flag comes from whichever identity is acting, which is
						// the delegated one in delegation mode.
						count = assignmentListManager.CountListOfAssignment(useDelegationMode ? delegatedUserIdentity.IsCoordinator : currentUserIdentity.IsCoordinator, processName, planningFilter);

					} else if (query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed") {
						// The supervised lists never run in delegation mode, which was rejected
						// above. They use the current identity's roles rather than userIdentifier.
						filterCriteria.Add(new FilterCriteria("ID_STATE", query.ToLower() == "supervisedinprogress" ? "open" : "closed", "AI.ID_STATE"));
						// Administrators get no process restriction. Other users are limited to
						// processes they manage or supervise. Example: managers {3,5} and
						// supervisors {7} give "3,5,7"; no managers and supervisors {7} give "7";
						// neither gives "-1".
						if (!currentUserIdentity.IsAdministrator) {
							string listOfProcess;
							if (currentUserIdentity.ProcessesAsManager.Count > 0) {
								listOfProcess = Selnotec.My.Text.StringsHelper.Join(",", currentUserIdentity.ProcessesAsManager.Keys) + (currentUserIdentity.ProcessesAsSupervisor.Count > 0 ? "," + Selnotec.My.Text.StringsHelper.Join(",", currentUserIdentity.ProcessesAsSupervisor.Keys) : string.Empty);
							} else {
								listOfProcess = currentUserIdentity.ProcessesAsSupervisor.Count > 0 ? Selnotec.My.Text.StringsHelper.Join(",", currentUserIdentity.ProcessesAsSupervisor.Keys) : "-1";
							}
							filterCriteria.Add(new FilterCriteria("ID_PROCESS_NOTADMIN", listOfProcess, "PI.ID_PROCESS", ComparisonOperators.In));
						}
						if (!string.IsNullOrEmpty(processName)) {
							// This branch filters on the process name column P.NAME, not on the
							// version id resolved earlier.
							filterCriteria.Add(new FilterCriteria("NAME", processName, "P.NAME"));
						}
						switch (processMode) {
							case "test":
								filterCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST"));
								break;
							case "real":
								filterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST"));
								break;
						}
						// The access-scope SQL is built only for supervisors with limited access
						// rights and stays empty otherwise. With a process name, the allowed ids
						// come from ProcessesManager.GetProcessIdList; without one, an empty list
						// is passed.
						var superUsersAccessScopeSQLQuery = string.Empty;
						if (currentUserIdentity.IsProcessSupervisorWithLimitedAccessRight) {
							List<int> allowedProcessId;
							if (!string.IsNullOrEmpty(processName)) {
								var processesManager = new ProcessesManager(settings);
								allowedProcessId = processesManager.GetProcessIdList(processName);
							} else {
								allowedProcessId = new List<int>();
							}

							superUsersAccessScopeSQLQuery = currentUserIdentity.GetRequestsForSuperUsersSQLQuery("PI", allowedProcessId);
						}
						var actionInstancesManager = new ManageInstancesManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
						// The other arguments are given empty strings and a new empty Hashtable.
						// The limited-access flag and the scope SQL built above are passed
						// through.
						count = actionInstancesManager.GetActionListCount(filterCriteria, string.Empty, new Hashtable(), string.Empty, string.Empty, string.Empty, currentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, superUsersAccessScopeSQLQuery);
					}
					break;
				default:
					// The fault echoes the query as received, not its lowercased form.
					throw new SoapException("The specified action query '" + query + "' is invalid. The action query must be one of the following values: Todo, Closed, TeamTodo, TeamClosed, ToAssign, Assigned, SupervisedInProgress or SupervisedClosed.", SoapException.ClientFaultCode);
			}
			return count;
		}

		/// <summary>
		/// Get the context of an open action.
		/// </summary>
		[WebMethod(Description = "Get the context of an open action.")]
		[SoapHeader("GetActivityInstanceContextHeader")]
		public string GetActivityInstanceContext(int processInstanceId, int activityInstanceId) {
			// The parameters are read by transport in the same way as in the count method, but
			// only the delegate and impersonate names, from GetActivityInstanceContextHeader.
			var delegateUsername = default(string);
			var impersonateUsername = default(string);
			switch (HttpContext.Current.Request.HttpMethod) {
				case "POST":
					// SOAP 1.1 / SOAP 1.2 - SOAPAction or Header
					if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"])
						|| HttpContext.Current.Request.ContentType.Contains("application/soap+xml")) {

						// SOAP body values must take precedence.
						if (this.GetActivityInstanceContextHeader != null) {
							delegateUsername = this.GetActivityInstanceContextHeader.DelegateUsername;
							impersonateUsername = this.GetActivityInstanceContextHeader.ImpersonateUsername;
						}
					} else {
						// SOAP 1.1 - HTTP POST with application/xml
						// SOAP 1.1 - HTTP POST with text/xml
						delegateUsername = HttpContext.Current.Request["delegateUsername"];
						impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					}
					break;

				case "GET":
					delegateUsername = HttpContext.Current.Request["delegateUsername"];
					impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					break;
			}

			var strContext = string.Empty;

			// Retrieves the DalviVio engine parameters.
			settings = myWebServiceController.LoadSettings();

			// Initializes objects.
			var dataAccess = new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
			// The DataAccess uses the database provider and connection from the loaded settings,
			// while the identities use the controller's provider and connection string.
			// WorkflowsManager receives both the settings and this DataAccess.
			var workflowsManager = new WorkflowsManager(settings, dataAccess);

			// We check that we have a valid DalviVio user.
			var currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

			// We check if we have a white list.
			if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername)) {
				// The same allow-list rule applies: an impersonate name from a caller who fails
				// IsAllowedUser is ignored.
				currentUserIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

				// We check if the logon is successful.
				if (!currentUserIdentity.IsIdentified) {
					throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
				}
			}

			// Here delegation only sets a flag and keeps the delegated identity, because the
			// identity object itself is handed to the engine instead of a user id.
			var useDelegationMode = false;
			var delegatedUserIdentity = default(WorkflowDelegatedUserIdentity);
			if (!string.IsNullOrEmpty(delegateUsername)) {
				// In delegation mode, we set the username parameter's value to the username of the user for whom the user is the delegate.
				delegatedUserIdentity = new WorkflowDelegatedUserIdentity(delegateUsername, currentUserIdentity.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
				if (delegatedUserIdentity.IsIdentified) {
					// At least one participant entry is required; an identified delegate with none
					// still raises a client fault.
					if (delegatedUserIdentity.Participants.Count > 0) {
						useDelegationMode = true;
					} else {
						throw new SoapException("There are no active delegations found from delegate user '" + delegateUsername + "' to current user '" + myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
					}
				} else {
					throw new SoapException("The specified delegate username '" + delegateUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
				}
			}

			// StartInteractiveAction runs before GetActionContext, with the same ids and the same
			// acting identity, so fetching a context is not read-only: it starts the action. Any
			// exception from either call becomes a server fault that keeps only the original
			// message.
			try {
				workflowsManager.StartInteractiveAction(processInstanceId, activityInstanceId, useDelegationMode ? delegatedUserIdentity : currentUserIdentity);
				// The context object returned by the engine is serialised with GetXml, and that
				// string is the method's result.
				strContext = workflowsManager.GetActionContext(processInstanceId, activityInstanceId, useDelegationMode ? delegatedUserIdentity : currentUserIdentity).GetXml();
			} catch (Exception ex) {
				throw new SoapException(ex.Message, SoapException.ServerFaultCode);
			}
			return strContext;
		}

		/// <summary>
		/// Get the context of an open action.
		/// </summary>
		[WebMethod(Description = "Get the context of an open action.")]
		[SoapHeader("GetActivityInstanceContextHeader")]
		public string GetActivityInstanceContextFromThreadIndex(string threadIndex) {
			// This method works like GetActivityInstanceContext, with the same header and identity
			// rules, but locates the action by a thread index string instead of process and
			// activity instance ids.
			var delegateUsername = default(string);
			var impersonateUsername = default(string);
			switch (HttpContext.Current.Request.HttpMethod) {
				case "POST":
					// SOAP 1.1 / SOAP 1.2 - SOAPAction or Header
					if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"])
						|| HttpContext.Current.Request.ContentType.Contains("application/soap+xml")) {

						// SOAP body values must take precedence.
						if (this.GetActivityInstanceContextHeader != null) {
							delegateUsername = this.GetActivityInstanceContextHeader.DelegateUsername;
							impersonateUsername = this.GetActivityInstanceContextHeader.ImpersonateUsername;
						}
					} else {
						// SOAP 1.1 - HTTP POST with application/xml
						// SOAP 1.1 - HTTP POST with text/xml
						delegateUsername = HttpContext.Current.Request["delegateUsername"];
						impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					}
					break;

				case "GET":
					delegateUsername = HttpContext.Current.Request["delegateUsername"];
					impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					break;
			}

			var strContext = string.Empty;

			// Retrieves the DalviVio engine parameters.
			settings = myWebServiceController.LoadSettings();

			// Initializes objects.
			var dataAccess = new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
			var workflowsManager = new WorkflowsManager(settings, dataAccess);

			// We check that we have a valid DalviVio user.
			var currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

			// We check if we have a white list.
			if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername)) {
				currentUserIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

				// We check if the logon is successful.
				if (!currentUserIdentity.IsIdentified) {
					throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
				}
			}

			var useDelegationMode = false;
			var delegatedUserIdentity = default(WorkflowDelegatedUserIdentity);
			if (!string.IsNullOrEmpty(delegateUsername)) {
				// In delegation mode, we set the username parameter's value to the username of the user for whom the user is the delegate.
				delegatedUserIdentity = new WorkflowDelegatedUserIdentity(delegateUsername, currentUserIdentity.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
				if (delegatedUserIdentity.IsIdentified) {
					if (delegatedUserIdentity.Participants.Count > 0) {
						useDelegationMode = true;
					} else {
						throw new SoapException("There are no active delegations found from delegate user '" + delegateUsername + "' to current user '" + myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
					}
				} else {
					throw new SoapException("The specified delegate username '" + delegateUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
				}
			}

			try {
				// Here the overloads that take the thread index are called, again starting the
				// action before reading its context.
				workflowsManager.StartInteractiveAction(threadIndex, useDelegationMode ? delegatedUserIdentity : currentUserIdentity);
				strContext = workflowsManager.GetActionContext(threadIndex, useDelegationMode ? delegatedUserIdentity : currentUserIdentity).GetXml();
			} catch (Exception ex) {
				throw new SoapException(ex.Message, SoapException.ServerFaultCode);
			}
			return strContext;
		}

		/// <summary>
		/// The method walks the ACTIONS_REFERENCES rows and reads REQUEST_ID and ACTION_ID with -1
		/// as the fallback passed to GetInt32FieldValue. It throws a server fault at the first row
		/// whose activity name ActivityNameExists rejects, so later rows are not checked. The
		/// message quotes the two _PARAM columns, which FillActionsReferences copies from its input
		/// rows.
		/// </summary>
		private void ActivityNamesExists(DataSet actionsReferences) {
			foreach (DataRow row in actionsReferences.Tables["ACTIONS_REFERENCES"].Rows) {
				var requestId = DataAccess.GetInt32FieldValue(row, "REQUEST_ID", -1);
				var actionId = DataAccess.GetInt32FieldValue(row, "ACTION_ID", -1);
				var activityName = row["ACTIVITY_NAME"].ToString();
				if (!ActivityNameExists(activityName, requestId, actionId)) {
					throw new SoapException(
						"(RaiseException error) Parameters "
						+ Convert.ToString(row["REQUEST_ID_PARAM"])
						+ " / "
						+ Convert.ToString(row["ACTIVITY_NAME_PARAM"])
						+ ", Error: The activity name "
						+ activityName
						+ " does not exist in the request "
						+ requestId.ToString()
						+ ".", SoapException.ServerFaultCode);
				}
			}
		}

		/// <summary>
		/// Columns added by name alone default to the string type, so every value stored here,
		/// including ids, is held as a string. The five columns match those read by
		/// FillActionsReferences and ActivityNamesExists.
		/// </summary>
		private static DataSet InitializeDatasetStructure() {
			var datasetResult = new DataSet {
				Tables = { "ACTIONS_REFERENCES" }
			};
			datasetResult.Tables["ACTIONS_REFERENCES"].Columns.Add("REQUEST_ID");
			datasetResult.Tables["ACTIONS_REFERENCES"].Columns.Add("ACTIVITY_NAME");
			datasetResult.Tables["ACTIONS_REFERENCES"].Columns.Add("ACTION_ID");
			datasetResult.Tables["ACTIONS_REFERENCES"].Columns.Add("REQUEST_ID_PARAM");
			datasetResult.Tables["ACTIONS_REFERENCES"].Columns.Add("ACTIVITY_NAME_PARAM");
			return datasetResult;
		}

		/// <summary>
		/// Each input reference (request id plus activity name) is expanded into one output row per
		/// instance returned by GetActivityInstantiationsIdentifiers, copying the _PARAM columns
		/// and adding ACTION_ID. Example: request 12 with activity "Review" and instances 101 and
		/// 102 gives two rows, with ACTION_ID "101" and "102". When no instance is found, a server
		/// fault is raised, unless ignoreNothingToDoError is true, in which case the reference is
		/// dropped.
		/// </summary>
		private DataSet FillActionsReferences(DataSet actionsReferences, bool ignoreNothingToDoError) {
			var actionInstances = new DataSet();

			// Création du dataset des résultats
			var actionRefsWithId = InitializeDatasetStructure();

			foreach (DataRow row in actionsReferences.Tables["ACTIONS_REFERENCES"].Rows) {
				// Convert.ToInt32 throws FormatException for a non-numeric REQUEST_ID, and that
				// exception is not converted to a SOAP fault here.
				var requestId = Convert.ToInt32(row["REQUEST_ID"].ToString());
				var activityName = row["ACTIVITY_NAME"].ToString();

				// Get the activity instantiation identifiers in progress.
				actionInstances = this.GetActivityInstantiationsIdentifiers(activityName, requestId);

				// Si on a trouvé des instantiations d'activités
				if (actionInstances.Tables[0].Rows.Count > 0) {
					for (var idx = 0; idx < actionInstances.Tables[0].Rows.Count; idx++) {
						// Only the first table of the returned DataSet is read, and its
						// ID_ACTIVITY_INST column supplies the action id.
						var actionId = Convert.ToString(actionInstances.Tables[0].Rows[idx]["ID_ACTIVITY_INST"]);

						// Save the actions ref
						DataRow actionRef = actionRefsWithId.Tables["ACTIONS_REFERENCES"].NewRow();
						actionRef["REQUEST_ID"] = row["REQUEST_ID"];
						actionRef["ACTIVITY_NAME"] = row["ACTIVITY_NAME"];
						actionRef["ACTION_ID"] = actionId;
						actionRef["REQUEST_ID_PARAM"] = row["REQUEST_ID_PARAM"];
						actionRef["ACTIVITY_NAME_PARAM"] = row["ACTIVITY_NAME_PARAM"];
						actionRefsWithId.Tables["ACTIONS_REFERENCES"].Rows.Add(actionRef);
					}
					// Clear empties the current lookup result before the variable is reassigned by
					// the next lookup.
					actionInstances.Clear();
				} else {
					if (!ignoreNothingToDoError) {
						throw new SoapException(
							"(RaiseException Error) Parameters : " + requestId.ToString()
								+ " / " + activityName
								+ ", Error: The action " + activityName + " doesn't have any open instantiation in the request " + requestId.ToString()
								+ ".", SoapException.ServerFaultCode);
					}
				}
			}

			// AcceptChanges marks the added rows as Unchanged, so consumers see them as existing
			// rows rather than pending additions.
			actionRefsWithId.AcceptChanges();
			actionInstances.Dispose();

			return actionRefsWithId;
		}

		/// <summary>
		/// Verify if the user can assign an open action.
		/// </summary>
		[WebMethod(Description = "Verify if the user can assign an open action.")]
		[SoapHeader("AssignActivityInstanceHeader")]
		public bool CanAssignActivityInstance(int processInstanceId, int activityInstanceId, bool isSuperUserMode) {
			// Get an assignment context.
			var delegateUsername = GetWebMethodOptionalParameterStringValue("DelegateUsername", this.AssignActivityInstanceHeader);
			// The impersonate name, like the delegate name above, is read through
			// GetWebMethodOptionalParameterStringValue from AssignActivityInstanceHeader.
			var impersonateUsername = GetWebMethodOptionalParameterStringValue("ImpersonateUsername", this.AssignActivityInstanceHeader);

			// Retrieves the Engine parameters.
			this.settings = this.myWebServiceController.LoadSettings();

			WorkflowUserIdentity currentUserIdentity;
			WorkflowDelegatedUserIdentity delegatedUserIdentity;
			bool useDelegationMode;
			int userDirectoryId;
			string personalEmailAddress;
			CultureInfo userCultureInfo;
			TimeZoneInformation userTimeZoneInfo;
			// GetCurrentUserContext takes the impersonate name first and the delegate name second,
			// and fills all seven out values. This method then reads the two identities and the
			// delegation flag.
			GetCurrentUserContext(impersonateUsername, delegateUsername, out currentUserIdentity, out delegatedUserIdentity, out userDirectoryId, out useDelegationMode, out personalEmailAddress, out userCultureInfo, out userTimeZoneInfo);

			// See if the action can be assigned for the corresponding user.
			bool result;
			try {
				// The acting identity decides the answer, which is the delegated one in delegation
				// mode. Any exception becomes a client fault, unlike the context methods, which
				// raise server faults.
				result = (useDelegationMode ? delegatedUserIdentity : currentUserIdentity).CanAssignAction(processInstanceId, activityInstanceId, isSuperUserMode);
			} catch (Exception e) {
				throw new SoapException(e.Message, SoapException.ClientFaultCode);
			}
			return result;
		}

		/// <summary>
		/// Verify if the user can assign an open action to another user.
		/// </summary>
		[WebMethod(Description = "Verify if the user can assign an open action to another user.")]
		[SoapHeader("AssignActivityInstanceHeader")]
		public bool CanAssignUserToActivityInstance(int processInstanceId, int activityInstanceId, string assigneeUsername, bool isSuperUserMode) {
			// Get an assignment context.
			var delegateUsername = GetWebMethodOptionalParameterStringValue("DelegateUsername", this.AssignActivityInstanceHeader);
			var impersonateUsername = GetWebMethodOptionalParameterStringValue("ImpersonateUsername", this.AssignActivityInstanceHeader);

			// Retrieves the Engine parameters.
			this.settings = this.myWebServiceController.LoadSettings();

			WorkflowUserIdentity currentUserIdentity;
			WorkflowDelegatedUserIdentity delegatedUserIdentity;
			bool useDelegationMode;
			int userDirectoryId;
			string personalEmailAddress;
			CultureInfo userCultureInfo;
			TimeZoneInformation userTimeZoneInfo;
			GetCurrentUserContext(impersonateUsername, delegateUsername, out currentUserIdentity, out delegatedUserIdentity, out userDirectoryId, out useDelegationMode, out personalEmailAddress, out userCultureInfo, out userTimeZoneInfo);

			// The assignee identity is built the same way as the caller's, from the supplied
			// username, and is passed to CanAssignUserToAction as is.
			var assigneeUserIdentity = new WorkflowUserIdentity(assigneeUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

			// See if the current action instance can be assigned for the corresponding user.
			bool result;
			try {
				// The isSuperUserMode flag is passed through unchanged, and any exception surfaces
				// as a client fault carrying its message.
				result = (useDelegationMode ? delegatedUserIdentity : currentUserIdentity).CanAssignUserToAction(processInstanceId, activityInstanceId, assigneeUserIdentity, isSuperUserMode);
			} catch (Exception e) {
				throw new SoapException(e.Message, SoapException.ClientFaultCode);
			}
			return result;
		}

		/// <summary>
		/// Verify if the user can cancel the assignment of an open action.
		/// </summary>
		[WebMethod(Description = "Verify if the user can cancel the assignment of an open action.")]
		[SoapHeader("CancelActivityInstanceAssignmentHeader")]
		public bool CanCancelActivityInstanceAssignment(int processInstanceId, int activityInstanceId, bool isSuperUserMode) {
			// Get an assignment context.
			var delegateUsername = GetWebMethodOptionalParameterStringValue("DelegateUsername", this.CancelActivityInstanceAssignmentHeader);
			// This method reads the optional names from CancelActivityInstanceAssignmentHeader
			// instead of the assign header, and otherwise resolves the user context the same way.
			var impersonateUsername = GetWebMethodOptionalParameterStringValue("ImpersonateUsername", this.CancelActivityInstanceAssignmentHeader);

			// Retrieves the Engine parameters.
			this.settings = this.myWebServiceController.LoadSettings();

			WorkflowUserIdentity currentUserIdentity;
			WorkflowDelegatedUserIdentity delegatedUserIdentity;
			bool useDelegationMode;
			int userDirectoryId;
			string personalEmailAddress;
			CultureInfo userCultureInfo;
			TimeZoneInformation userTimeZoneInfo;
			GetCurrentUserContext(impersonateUsername, delegateUsername, out currentUserIdentity, out delegatedUserIdentity, out userDirectoryId, out useDelegationMode, out personalEmailAddress, out userCultureInfo, out userTimeZoneInfo);

			// See if the action can be assigned for the corresponding user.
			bool result;
			try {
				// The cancel check runs on the acting identity with the caller's super-user flag,
				// and failures become client faults.
				result = (useDelegationMode ? delegatedUserIdentity : currentUserIdentity).CanCancelActionAssignment(processInstanceId, activityInstanceId, isSuperUserMode);
			} catch (Exception e) {
				throw new SoapException(e.Message, SoapException.ClientFaultCode);
			}
			return result;
		}
	}
}
