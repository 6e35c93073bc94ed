/*
 * Turns the credentials of an incoming call into a WorkflowUserIdentity, or throws if they cannot
 * be used. It offers four routes: an authenticated username with optional impersonation, an
 * incoming webhook token, a SCIM token, and a non-interactive application client ID. Each token or
 * client route looks up exactly one matching record through a DataAccess on the read-only database
 * connection. It then maps the record to a username, using the row's USERNAME or the configured
 * engine impersonation username, and requires that user to be identified, not archived and active.
 * Every rejection is passed to the tracer's TraceThrow before being thrown, and each success is
 * recorded with TraceReturnValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Authentication;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
		// Private methods
		
		private WorkflowUserIdentity AuthorizeUser(string authUserName, string impSUsrId)
		{
			// Resolves the identity for a caller whose username is already authenticated. When
			// impSUsrId is non-empty, the authenticated user must hold system access, and the
			// returned identity is the impersonated user. The trace records impSUsrId under the
			// key impersonateUserName.
			TraceMethod tracer = this.GetTrace("AuthorizeUser", new List<KeyValuePair<string, object>>
			{ new KeyValuePair<string, object>("authUserName", authUserName),
				new KeyValuePair<string, object>("impersonateUserName", impSUsrId) });
				
			tracer.TraceEnter();
			
			// A null or empty username is rejected before any database work.
			if (string.IsNullOrEmpty(authUserName))
			{
				AuthenticationException error = 
					new AuthenticationException("The authentication username is missing.");
				
				tracer.TraceThrow(error);
				
				throw error;
			}
			
			WorkflowUserIdentity result = null;
			
			if (!string.IsNullOrEmpty(impSUsrId))
			{
				// This identity only feeds the system-access check. The existence, archive and
				// activity checks below apply to the returned identity, which is the impersonated
				// user.
				WorkflowUserIdentity wUserIdentityAuth = new WorkflowUserIdentity
				(
					authUserName,
					this.readOnlyDataBaseProviderName,
					this.readOnlyDataBaseConnectionString,
					settings.ApplicationSecurityRemoveDomainPrefix
				);
				
				if (!wUserIdentityAuth.HasSystemAccess(settings.ProcessesRuntimeWebServiceAllowedUsers))
				{
					UnauthorizedAccessException error = 
						new UnauthorizedAccessException("Impersonification is not authorized for the authenticated user.");
					
					tracer.TraceThrow(error);
					
					throw error;
				}
				
				// For example, authUserName "svc" with impSUsrId "alice" returns alice's identity
				// once svc passes HasSystemAccess.
				result = new WorkflowUserIdentity
				(
					impSUsrId,
					this.readOnlyDataBaseProviderName,
					this.readOnlyDataBaseConnectionString,
					this.settings.ApplicationSecurityRemoveDomainPrefix
				);
			}
			else
			{
				result = new WorkflowUserIdentity
				(
					authUserName,
					this.readOnlyDataBaseProviderName,
					this.readOnlyDataBaseConnectionString,
					this.settings.ApplicationSecurityRemoveDomainPrefix
				);
			}
			
			// Check identity
			
			if (!result.IsIdentified)
			{
				// On this route an unknown account raises AuthenticationException, while the three
				// token and client routes raise UnauthorizedAccessException for the same case.
				AuthenticationException error = new AuthenticationException("The user account does not exist.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			// Check archive status
			
			if (result.Archived)
			{
				UnauthorizedAccessException error = new UnauthorizedAccessException("The user account is archived.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			// Check activity
			
			if (!result.Active)
			{
				// Maybe activity status is outdated, try to activate

			    if (!result.TryActivate())
			    {
			        // Only this route calls TryActivate before rejecting an inactive account. The
			        // other three methods reject an inactive account at once.
			        UnauthorizedAccessException error = new UnauthorizedAccessException("The user account is inactive.");
			        tracer.TraceThrow(error);
			        throw error;
			    }
			}
			
			tracer.TraceReturnValue(result);
			
			return result;
		}
		
		/// <summary>
		/// Maps an incoming webhook token to the user it acts as, with optional impersonation by
		/// impSUsrId. Only the token is written to the trace, not impSUsrId.
		/// </summary>
		private WorkflowUserIdentity AuthorizeHookToken(string hookToken, string impSUsrId)
		{
			TraceMethod tracer = this.GetTrace("AuthorizeHookToken", new List<KeyValuePair<string, object>>
			{ new KeyValuePair<string, object>("hookToken", hookToken) });
				
			tracer.TraceEnter();
			
			// Check hook token is defined
			
			if (String.IsNullOrEmpty(hookToken))
			{
				AuthenticationException error = new AuthenticationException("The hook token is missing.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			// Check hook existence
			
			FilterCriteriaCollection criteriaFilters = new FilterCriteriaCollection();
			
			// The lookup uses the token together with the application type INWEBHOOK.
			criteriaFilters.Add(new FilterCriteria
			(
				"TOKEN", hookToken, ComparisonOperators.Equals
			));
			
			criteriaFilters.Add(new FilterCriteria
			(
				"ID_APP_TYPE", "INWEBHOOK", ComparisonOperators.Equals
			));
			
			// One DataAccess serves both the application lookup and the identity lookups below.
			// AuthorizeUser instead passes the provider name and connection string to each
			// identity.
			DataAccess dataAccess = new DataAccess
			(
				this.readOnlyDataBaseProviderName,
				this.readOnlyDataBaseConnectionString
			);
			
			ApplicationsManager applicationManager =
				new ApplicationsManager(dataAccess);
				
			DataSet datasetApp = applicationManager.GetApplications
			(
				0, 0, (string[])null, (KeyedList)null, criteriaFilters, (string)null, false
			);
			
			// Exactly one row is accepted. Zero matches and duplicate matches both count as an
			// invalid token.
			if (datasetApp.Tables[0].Rows.Count != 1)
			{
				AuthenticationException error = new AuthenticationException("The hook token is invalid.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			// Check hook activity
			
			if (DataAccess.GetStringFieldValue(datasetApp.Tables[0].Rows[0]["ACTIVE"]) != "Y")
			{
				// Only the exact value "Y" counts as enabled, so an empty or any other ACTIVE
				// value disables the hook.
				UnauthorizedAccessException error = new UnauthorizedAccessException("Incoming webhook is disabled.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			// Get user from api client; if impSUsrId was set, that user must be allowed to impersonate
			
			string dbclientUsername = DataAccess.GetStringFieldValue(datasetApp.Tables[0].Rows[0]["USERNAME"]);
			
			// For example, a hook row with an empty USERNAME acts as
			// settings.EngineServiceImpersonificationUsername.
			string hookUsrName = string.IsNullOrEmpty(dbclientUsername)
				? settings.EngineServiceImpersonificationUsername
				: dbclientUsername;
			
			string impSUsrName;
			
			if (string.IsNullOrEmpty(impSUsrId))
			{
				impSUsrName = hookUsrName;
			}
			else
			{
				// On this route the hook's own user, not the caller, must hold system access
				// before impSUsrId can replace it. The hook user is not otherwise validated here.
				WorkflowUserIdentity hookUserIdentity = new WorkflowUserIdentity
				(
					hookUsrName,
					dataAccess,
					settings.ApplicationSecurityRemoveDomainPrefix
				);
				
				if (!hookUserIdentity.HasSystemAccess(settings.ProcessesRuntimeWebServiceAllowedUsers))
				{
					UnauthorizedAccessException error = 
						new UnauthorizedAccessException("Impersonification is not authorized for the incoming webhook.");
					
					tracer.TraceThrow(error);
					
					throw error;
				}
				
				// The impersonated user is taken as given here, and its existence and state are
				// checked only by the validation below.
				impSUsrName = impSUsrId;
			}
			
			// Validate user
			
			WorkflowUserIdentity result = new WorkflowUserIdentity
			(
				impSUsrName,
				dataAccess,
				settings.ApplicationSecurityRemoveDomainPrefix
			);
			
			// The three checks run in order, so an archived account that is also inactive reports
			// "archived".
			if (!result.IsIdentified)
			{
				UnauthorizedAccessException error = new UnauthorizedAccessException("The user account does not exist.");
				tracer.TraceThrow(error);
				throw error;
			}
			else if (result.Archived)
			{
				UnauthorizedAccessException error = new UnauthorizedAccessException("The user account is archived.");
				tracer.TraceThrow(error);
				throw error;
			}
			else if (!result.Active)
			{
				UnauthorizedAccessException error = new UnauthorizedAccessException("The user account is inactive.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			tracer.TraceReturnValue(result);
			
			return result;
		}
		
		/// <summary>
		/// Accepts a SCIM token that matches exactly one directory record and always returns the
		/// configured engine impersonation user. The directory row supplies no username.
		/// </summary>
		private WorkflowUserIdentity AuthorizeScimToken(string scimToken)
		{
			TraceMethod tracer = this.GetTrace("AuthorizeScimToken", new List<KeyValuePair<string, object>>
			{ new KeyValuePair<string, object>("scimToken", scimToken) });
				
			tracer.TraceEnter();
			
			// Check scim token is defined
			
			if (String.IsNullOrEmpty(scimToken))
			{
				AuthenticationException error = new AuthenticationException("The SCIM token is missing.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			// Check scim token existence
			FilterCriteriaCollection criteriaFilters = new FilterCriteriaCollection();
			
			// Only the TOKEN column is filtered, with no type criterion, unlike the application
			// lookups.
			criteriaFilters.Add(new FilterCriteria
			(
				"TOKEN", scimToken, ComparisonOperators.Equals
			));
			
			DataAccess dataAccess = new DataAccess
			(
				this.readOnlyDataBaseProviderName,
				this.readOnlyDataBaseConnectionString
			);
			
			DirectoriesManager directoryManager =
				new DirectoriesManager(dataAccess);
				
			DataSet datasetDirect = directoryManager.GetDirectories
			(
				0, 0, (KeyedList)null, criteriaFilters
			);
			
			// Any count other than one, including duplicate tokens across directories, is treated
			// as an invalid token.
			if (datasetDirect.Tables[0].Rows.Count != 1)
			{
				AuthenticationException error = new AuthenticationException("The SCIM token is invalid.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			// Get user from api client
			
			string impSUsrName = settings.EngineServiceImpersonificationUsername;
			
			// Validate user
			
			WorkflowUserIdentity result = new WorkflowUserIdentity
			(
				impSUsrName,
				dataAccess,
				settings.ApplicationSecurityRemoveDomainPrefix
			);
			
			// A missing or misconfigured impersonation username fails here with
			// UnauthorizedAccessException, not AuthenticationException.
			if (!result.IsIdentified)
			{
				UnauthorizedAccessException error = new UnauthorizedAccessException("The user account does not exist.");
				tracer.TraceThrow(error);
				throw error;
			}
			else if (result.Archived)
			{
				UnauthorizedAccessException error = new UnauthorizedAccessException("The user account is archived.");
				tracer.TraceThrow(error);
				throw error;
			}
			else if (!result.Active)
			{
				UnauthorizedAccessException error = new UnauthorizedAccessException("The user account is inactive.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			tracer.TraceReturnValue(result);
			
			return result;
		}
		
		/// <summary>
		/// Maps a non-interactive application's client ID to the user it runs as. The client ID
		/// alone is matched here, with no secret check in this method.
		/// </summary>
		private WorkflowUserIdentity AuthorizeApplication(string appClientId)
		{
			TraceMethod tracer = this.GetTrace("AuthorizeApplication", new List<KeyValuePair<string, object>>
			{ new KeyValuePair<string, object>("appClientId", appClientId) });
				
			tracer.TraceEnter();
			
			// Check client ID is defined
			
			if (string.IsNullOrEmpty(appClientId))
			{
				AuthenticationException error = new AuthenticationException("The application client ID is missing.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			// Check client existence
			
			FilterCriteriaCollection criteriaFilters = new FilterCriteriaCollection();
			
			// The lookup uses the client ID together with the application type
			// NONINTERACTIVECLIENT.
			criteriaFilters.Add(new FilterCriteria
			(
				"CLIENT_ID", appClientId, ComparisonOperators.Equals
			));
			
			criteriaFilters.Add(new FilterCriteria
			(
				"ID_APP_TYPE", "NONINTERACTIVECLIENT", ComparisonOperators.Equals
			));
			
			DataAccess dataAccess = new DataAccess
			(
				this.readOnlyDataBaseProviderName,
				this.readOnlyDataBaseConnectionString
			);
			
			ApplicationsManager applicationManager =
				new ApplicationsManager(dataAccess);
				
			DataSet ds = applicationManager.GetApplications
			(
				0, 0, (string[])null, (KeyedList)null, criteriaFilters, (string)null, false
			);
			
			// Exactly one matching application is required, so duplicate client IDs are rejected
			// as invalid.
			if (ds.Tables[0].Rows.Count != 1)
			{
				AuthenticationException error = new AuthenticationException("The application client ID is invalid.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			// Check client activity
			
			if (DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0]["ACTIVE"]) != "Y")
			{
				// As with webhooks, only ACTIVE equal to "Y" lets the application through.
				UnauthorizedAccessException error = new UnauthorizedAccessException("API access is disabled for this application.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			// Get user from api client
			
			string dbclientUsername = DataAccess.GetStringFieldValue(ds.Tables[0].Rows[0]["USERNAME"]);
			
			// An application row without a USERNAME falls back to the engine impersonation
			// username. This method has no impersonation parameter.
			string impSUsrName = String.IsNullOrEmpty(dbclientUsername)
				? settings.EngineServiceImpersonificationUsername
				: dbclientUsername;
			
			// Validate user
			
			WorkflowUserIdentity result = new WorkflowUserIdentity
			(
				impSUsrName,
				dataAccess,
				settings.ApplicationSecurityRemoveDomainPrefix
			);
			
			// The same ordered checks as the webhook route apply, and an inactive account gets no
			// activation attempt.
			if (!result.IsIdentified)
			{
				UnauthorizedAccessException error = new UnauthorizedAccessException("The user account does not exist.");
				tracer.TraceThrow(error);
				throw error;
			}
			else if (result.Archived)
			{
				UnauthorizedAccessException error = new UnauthorizedAccessException("The user account is archived.");
				tracer.TraceThrow(error);
				throw error;
			}
			else if (!result.Active)
			{
				UnauthorizedAccessException error = new UnauthorizedAccessException("The user account is inactive.");
				tracer.TraceThrow(error);
				throw error;
			}
			
			tracer.TraceReturnValue(result);
			
			return result;
		}
	}

}
