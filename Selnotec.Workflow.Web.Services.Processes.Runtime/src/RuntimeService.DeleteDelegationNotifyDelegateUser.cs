/*
 * Two SOAP web methods act on a delegation: one deletes it and the other sends a notification to
 * its delegate user. Both run the same sequence. They read an optional impersonation username,
 * load settings into the class-level settings field, and build the caller's identity, switching to
 * the impersonated identity only for callers in the allowed-users configuration. They then check
 * that delegation is enabled and that the delegation id exists and belongs to the resulting
 * identity. Deletion also asks the delegations manager whether deletion is allowed, while
 * notification hands settings and identity to a notifications manager; every failure surfaces as a
 * SOAP client fault.
 */
using System;
using Selnotec.Workflow.Engine;
using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Design;
using System.Data;
using Selnotec.Security;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.Workflow.Directories;
using DalviVio.My;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    public partial class RuntimeService: System.Web.Services.WebService
    {
        /// <summary>
        /// Deletes a delegation after checking impersonation rights, the service switch, the id's
        /// existence, its ownership and the manager's deletion rule, in that order.
        /// </summary>
        [WebMethod(Description="Delete an existing delegation. Note: Does not support multi-delegations in version 8. Use GraphQL or Webhooks instead.")]
        [SoapHeader("DeleteDelegationHeader")]
        public void DeleteDelegation(int delegationId)
        {
            // Impersonate username can be passed using the SoapHeader or the QueryString [NOT RECOMMENDED]
            string impersonateUsername = null;

            // Where the impersonation name comes from depends on the HTTP method, so SOAP, plain
            // XML POST and GET callers can all supply it.
            switch (HttpContext.Current.Request.HttpMethod)
            {
                // A POST counts as SOAP when it has a non-empty SOAPAction header or a SOAP 1.2
                // content type; only then is the SOAP header read.
                case "POST":
                    // QueryString QS parameters are only parsed on the first request of the piped authentication
                    // see dasauthcontext.handlepipeline(application) for explanations.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        // Soap message using Soap message headers can be used. Recommended if the authentication is not Inline.
                        impersonateUsername = (DeleteDelegationHeader != null) ? DeleteDelegationHeader.ImpersonateUsername : null;
                    }
                    else
                    {
                        // If is a web services xml post http request
                        impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    }

                    break;
                // The HttpRequest indexer searches the query string, form, cookies and server
                // variables, so a GET caller can pass impersonateusername in the URL.
                case "GET":
                    impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    break;
                // Any other HTTP method leaves the name null, so the caller is never impersonated.
                default:
                    break;
            }

            // Settings must be loaded first, because the manager's connection data and the
            // delegation switch below both come from them.
            settings = myWebServiceController.LoadSettings();

            DelegationsManager delegationsMngr = new DelegationsManager(settings.DatabaseProviderName, settings.DatabaseConnectionString);
            // Starts from the authenticated caller; every later ownership check uses whatever
            // identity this variable ends up holding.
            WorkflowUserIdentity currentIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                                                    myWebServiceController.DalviVioProviderName,
                                                                                    myWebServiceController.DalviVioConnectionString,
                                                                                    myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            // Impersonation process
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                // Runs only when the caller is in AllowedUsersConfig and a name was supplied; a
                // name from a caller who is not allowed is ignored, and the request continues as
                // that caller.
                currentIdentity = new WorkflowUserIdentity(impersonateUsername,
                                                                myWebServiceController.DalviVioProviderName,
                                                                myWebServiceController.DalviVioConnectionString,
                                                                myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                // An impersonated name that cannot be resolved faults here, before the
                // service-enabled check, so it fails even when delegation is disabled.
                if (!currentIdentity.IsIdentified)
                    throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
            }
            // End Impersonation process

            // First check if the service usage is enabled
            if (!settings.PortalEnableDelegation)
                throw new SoapException("The service you are trying to reach is disabled [DELEGATION_SERVICE_IS_DISABLED].", SoapException.ClientFaultCode);

            #region Validate the delegation to delete

            // Before doing any validation we need to check if the delegationId is greater than 0
            if(delegationId > 0)
            {
                // Non-positive ids such as 0 or -5 never reach this query and fail with the 'is
                // invalid' fault instead.
                DataSet delegateInfos = delegationsMngr.GetDelegateInformation(delegationId);

                // An empty WFDELEGATE table means no delegation has this id.
                if(delegateInfos.Tables["WFDELEGATE"].Rows.Count > 0)
                {
                    // Ownership is compared with the resolved identity, so an allowed caller
                    // impersonating user 42 may act on a delegation whose ID_USER is 42.
                    if (DataAccess.GetInt32FieldValue(delegateInfos.Tables["WFDELEGATE"].Rows[0], "ID_USER") != currentIdentity.UserId)
                    {
                        // The DataSet is disposed on each path before leaving, because a throw
                        // would otherwise skip the disposal.
                        delegateInfos.Dispose();
                        throw new SoapException("The specified delegation id '" + delegationId.ToString() + "' does not belong to the current user.",SoapException.ClientFaultCode);
                    }

                delegateInfos.Dispose();
			}
                else
                {
                    delegateInfos.Dispose();
                    throw new SoapException("The specified delegation id '" + delegationId.ToString() + "' does not exists [DELEGATION_TO_DELETE_DOESNT_EXIST].", SoapException.ClientFaultCode);
                }
			}
            else
                throw new SoapException("The specified delegation id '" + delegationId.ToString() + "' is invalid.", SoapException.ClientFaultCode);

            // This check comes only after existence and ownership pass, so callers learn whether
            // deletion is permitted only for their own delegations.
            if(!delegationsMngr.IsDelegationDeletionAllowed(delegationId))
                throw new SoapException("The deletion of delegation id '" + delegationId.ToString() + "' is not allowed.", SoapException.ClientFaultCode);
            #endregion

            #region Delete the delegation
            // Any database error is wrapped as a client fault that keeps the original exception as
            // its inner exception.
            try
            {
                delegationsMngr.DeleteDelegation(delegationId);
            }
            catch (Exception error)
            {
                throw new SoapException("An error occurred while deleting the delegation from the database.", SoapException.ClientFaultCode, error);
            }
            #endregion
        }

        /// <summary>
        /// Sends the delegation notification; validation matches DeleteDelegation except that no
        /// deletion-allowed style check is made.
        /// </summary>
        [WebMethod(Description = "Send a delegation notification to the delegate user.")]
        [SoapHeader("NotifyDelegateUserHeader")]
        public void NotifyDelegateUser(int delegationId)
        {
            // Impersonate username can be passed using the SoapHeader or the QueryString [NOT RECOMMENDED]
            string impersonateUsername = null;

            // The same header-or-parameter lookup as in DeleteDelegation, here reading
            // NotifyDelegateUserHeader.
            switch (HttpContext.Current.Request.HttpMethod)
            {
                case "POST":
                    // QueryString QS parameters are only parsed on the first request of the piped authentication
                    // see dasauthcontext.handlepipeline(application) for explanations.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        // Soap message using Soap message headers can be used. Recommended if the authentication is not Inline.
                        impersonateUsername = (NotifyDelegateUserHeader != null) ? NotifyDelegateUserHeader.ImpersonateUsername : null;
                    }
                    else
                    {
                        // If is a web services xml post http request
                        impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    }

                    break;
                case "GET":
                    impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    break;
                default:
                    break;
            }

            // Reassigns the shared settings field on every call, so the notifications manager
            // below receives freshly loaded settings.
            settings = myWebServiceController.LoadSettings();

            DelegationsManager delegationsMngr = new DelegationsManager(settings.DatabaseProviderName, settings.DatabaseConnectionString);
            WorkflowUserIdentity currentIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                                                                                    myWebServiceController.DalviVioProviderName,
                                                                                    myWebServiceController.DalviVioConnectionString,
                                                                                    myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            // Impersonation process
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                // The impersonated identity replaces the caller's and is later handed to the
                // notifications manager.
                currentIdentity = new WorkflowUserIdentity(impersonateUsername,
                                                                myWebServiceController.DalviVioProviderName,
                                                                myWebServiceController.DalviVioConnectionString,
                                                                myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                // Faults if the impersonated name does not resolve to a known user.
                if (!currentIdentity.IsIdentified)
                    throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
            }
            // End Impersonation process

            // First check if the service usage is enabled
            if (!settings.PortalEnableDelegation)
                throw new SoapException("The service you are trying to reach is disabled [DELEGATION_SERVICE_IS_DISABLED].", SoapException.ClientFaultCode);

            #region Validate the delegation to notify

            // Before doing any validation we need to check if the delegationId is greater than 0
            if (delegationId > 0)
            {
                // Fetched only to prove the delegation exists and belongs to the resolved
                // identity; the notification itself is built from the id alone.
                DataSet delegateInfos = delegationsMngr.GetDelegateInformation(delegationId);

                if (delegateInfos.Tables["WFDELEGATE"].Rows.Count > 0)
                {
                    // A delegation owned by another user faults here, so nobody can trigger
                    // notifications for delegations outside their own identity.
                    if (DataAccess.GetInt32FieldValue(delegateInfos.Tables["WFDELEGATE"].Rows[0], "ID_USER") != currentIdentity.UserId)
                    {
                        delegateInfos.Dispose();
                        throw new SoapException("The specified delegation id '" + delegationId.ToString() + "' does not belong to the current user.", SoapException.ClientFaultCode);
                    }

                    delegateInfos.Dispose();
                }
                else
                {
                    delegateInfos.Dispose();
                    // Unlike the deletion path, this message has no
                    // DELEGATION_TO_DELETE_DOESNT_EXIST code, so clients must match the text.
                    throw new SoapException("The specified delegation id '" + delegationId.ToString() + "' does not exists.", SoapException.ClientFaultCode);
                }
            }
            else
                throw new SoapException("The specified delegation id '" + delegationId.ToString() + "' is invalid.", SoapException.ClientFaultCode);

            #endregion

            #region Notify the delegate user
            try
            {
                // The manager gets both the settings and the resolved identity, which may be the
                // impersonated user.
                NotificationsManager eventManager = new NotificationsManager(settings, currentIdentity);

                eventManager.SendDelegationNotification(delegationId);
            }
            catch(Exception error)
            {
                // Errors from building the manager or sending are both reported as one client
                // fault wrapping the original exception.
                throw new SoapException("An error occurred while sending delegation notification to the delegate user.", SoapException.ClientFaultCode, error);
            }
            #endregion
        }
    }
}
