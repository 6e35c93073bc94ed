/*
 * Exposes three web methods on the runtime service. One counts the comments visible to the caller,
 * optionally through a delegation and a posted-since filter; the other two add or update a
 * delegation of the caller's work to another user. Each method first collects its optional inputs,
 * either from its SOAP header or, for GET and non-SOAP POST requests, from request parameters. It
 * then reloads the shared settings field, resolves the caller's identity (switching to an
 * impersonated user only for callers in AllowedUsersConfig) and validates everything before
 * touching data. Both delegation methods run the same validation sequence, write a WFDELEGATE row
 * through DelegationsManager and can then notify the delegate. Invalid input is reported as a
 * SoapException with the client fault code.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.Services;


namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    /// <summary>
    /// Summary description for RuntimeService.
    /// </summary>
    public partial class RuntimeService : WebService
    {
        /// <summary>
        /// Returns the comment count for the caller, or for the user who delegated to the caller
        /// when delegateUsername is given. A read-permission check on whichever of those two
        /// identities applies runs first. Faults are raised for an unknown impersonated user, an
        /// unknown delegate user, a delegation with no participants, or missing read permission.
        /// </summary>
        [WebMethod(Description = "Returns the number of comments.")]
        [SoapHeader("CommentListHeader")]
        public int GetCommentListCount()
        {
            // Defaults used when neither the header nor the request supplies a value: no delegate
            // user, and DateTime.MinValue as the posted-since value, which is passed on to
            // CommentsCount unchanged.
            string delegateUsername = null;
            DateTime postedSince = DateTime.MinValue;
            int userId;
            int directoryId;
            bool isDelegation = false;
            // Set only when a delegation is found and has participants; isDelegation then selects
            // it over the caller's identity in the final count.
            WorkflowDelegatedUserIdentity currentDelegation = null;

            string impersonateUsername = null;

            // A POST that carries a SOAPAction header or a SOAP 1.2 content type is a SOAP call
            // and reads the header object. Any other POST falls through to the GET branch and
            // reads plain request parameters. Other HTTP methods keep the defaults.
            switch (HttpContext.Current.Request.HttpMethod)
            {
                case "POST":
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        // When the SOAP header is omitted the values stay at their defaults, so
                        // the count is taken for the caller with no date filter.
                        if (CommentListHeader != null)
                        {
                            delegateUsername = CommentListHeader.DelegateUsername;
                            postedSince = CommentListHeader.PostedSince;
                            impersonateUsername = CommentListHeader.ImpersonateUsername;
                        }
                        break;
                    }
                    goto case "GET";
                case "GET":
                    // HttpRequest's indexer looks in the query string, form fields, cookies and
                    // server variables in turn, so both a GET query parameter and a form-posted
                    // field are found here.
                    delegateUsername = HttpContext.Current.Request["delegateUsername"];
                    // An empty or missing value keeps DateTime.MinValue; only a non-empty value
                    // that DateTime.TryParse rejects becomes a client fault. TryParse uses the
                    // server's current culture, so the accepted formats depend on it.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["postedSince"]) && !DateTime.TryParse(HttpContext.Current.Request["postedSince"], out postedSince))
                        throw new SoapException(string.Concat("The specified posted since date '", HttpContext.Current.Request["postedSince"], "' is invalid. The value must be of type DateTime."), SoapException.ClientFaultCode);

                    impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    break;
                default:
                    break;
            }

            // Assigns the class-level settings field on every call, so later reads see this
            // request's load rather than an earlier one.
            settings = myWebServiceController.LoadSettings();
            // Built from the plural provider-name and connection-string lists plus the
            // distributed-database flag, unlike the delegation methods, which open a single
            // DataAccess from settings.
            var commentsManager = new CommentsManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
            // Starts from the authenticated caller. The impersonated name replaces it only if the
            // caller passes IsAllowedUser against AllowedUsersConfig and a name was supplied; a
            // caller who is not allowed but sends a name is served as themselves.
            var runtimeUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                runtimeUserIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                // A name that does not resolve is a fault rather than a fallback to the caller.
                if (!runtimeUserIdentity.IsIdentified)
                    throw new SoapException(string.Concat("Security: Impersonate username '", impersonateUsername, "' does not exist."), SoapException.ClientFaultCode);
            }

            if (!string.IsNullOrEmpty(delegateUsername))
            {
                // The delegation identity is looked up from the delegate user's name together with
                // the current, possibly impersonated, user id, so it reflects delegations from
                // that user to the one making the request.
                currentDelegation = new WorkflowDelegatedUserIdentity(delegateUsername, runtimeUserIdentity.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (currentDelegation.IsIdentified)
                {
                    // An identified user with no delegated participants leaves nothing to act on,
                    // and this is reported as a fault instead of a zero count.
                    if (currentDelegation.Participants.Count > 0)
                    {
                        // The permission check below then runs against the delegating user's id
                        // and directory, not the caller's.
                        userId = currentDelegation.UserId;
                        directoryId = currentDelegation.DirectoryId;
                        isDelegation = true;
                    }
                    else
                        throw new SoapException(string.Concat("There are no active delegations found from delegate user '", delegateUsername, "' to current user '", myWebServiceController.CurrentIdentityFullUsername, "'."), SoapException.ClientFaultCode);

                }
                else
                    throw new SoapException(string.Concat("The specified delegate username '", delegateUsername, "' is not a valid user in DalviVio."), SoapException.ClientFaultCode);
            }
            else
            {
                // Without a delegate user, the caller's or impersonated user's id and directory
                // are used and isDelegation stays false.
                userId = runtimeUserIdentity.UserId;
                directoryId = runtimeUserIdentity.DirectoryId;
            }

            // Read permission is checked for the identity chosen above, and the count is only
            // computed once this passes.
            if (!commentsManager.CanReadComment(userId, directoryId))
                throw new SoapException("You do not have permission to access the comments!", SoapException.ClientFaultCode);

            // The whole delegation identity, not just its ids, is handed to CommentsCount along
            // with the freshly loaded settings and the posted-since filter.
            return commentsManager.CommentsCount(isDelegation ? currentDelegation : runtimeUserIdentity, settings, postedSince);
        }

        /// <summary>
        /// Creates a delegation from the current, possibly impersonated, user to delegateUserId,
        /// either for one process/participant pair or, with 0/0, for all of them, and returns the
        /// new delegation id. Checks run in a fixed order (feature switch, process, participant,
        /// pairing, delegate user, dates, duplicates), so the first failing rule decides the fault
        /// message.
        /// </summary>
        [WebMethod(Description = "Add a new delegation. Note: Does not support multi-delegations in version 8. Use GraphQL or Webhooks API instead.")]
        [SoapHeader("AddDelegationHeader")]
        public int AddDelegation(int processId, int participantId, int delegateUserId)
        {
            // DateTime.MinValue marks an unspecified date throughout. An unset DateTime header
            // field also arrives as MinValue and so reads as absent.
            var beginDate = DateTime.MinValue;
            var endDate = DateTime.MinValue;
            var notifyDelegate = false;
            string impersonateUsername = null;

            switch (HttpContext.Current.Request.HttpMethod)
            {
                case "POST":
                    // SOAP detection is the same as in GetCommentListCount: a SOAP call reads
                    // AddDelegationHeader, and any other POST is handled like GET.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        if (AddDelegationHeader != null)
                        {
                            beginDate = AddDelegationHeader.BeginDate;
                            endDate = AddDelegationHeader.EndDate;
                            notifyDelegate = AddDelegationHeader.NotifyDelegate;
                            impersonateUsername = AddDelegationHeader.ImpersonateUsername;
                        }
                        break;
                    }
                    goto case "GET";
                case "GET":
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["beginDate"]) && !DateTime.TryParse(HttpContext.Current.Request["beginDate"], out beginDate))
                        throw new SoapException(string.Concat("The specified begin date '", HttpContext.Current.Request["beginDate"], "' is invalid. The value must be of type DateTime."), SoapException.ClientFaultCode);
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["endDate"]) && !DateTime.TryParse(HttpContext.Current.Request["endDate"], out endDate))
                        throw new SoapException(string.Concat("The specified end date '", HttpContext.Current.Request["endDate"], "' is invalid. The value must be of type DateTime."), SoapException.ClientFaultCode);
                    // The flag is compared case-insensitively through ToLower, so True, TRUE and
                    // true all enable it. An empty value leaves it false, and any word other than
                    // true or false is a fault.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["notifyDelegate"]))
                    {
                        switch (HttpContext.Current.Request["notifyDelegate"].ToLower())
                        {
                            case "false":
                                break;
                            case "true":
                                notifyDelegate = true;
                                break;
                            default:
                                throw new SoapException(string.Concat("The specified notify delegate flag '", HttpContext.Current.Request["notifyDelegate"], "' is invalid. The value must be True or False."), SoapException.ClientFaultCode);
                        }
                    }

                    impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    break;
                default:
                    break;
            }

            settings = myWebServiceController.LoadSettings();
            // Delegation data is read and written through a DataAccess built from the settings'
            // database provider and connection string. The same instance backs the manager and the
            // delegate-user lookup.
            var dataAccess = new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
            var delegationsManager = new DelegationsManager(dataAccess);
            var runtimeUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                runtimeUserIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (!runtimeUserIdentity.IsIdentified)
                    throw new SoapException(string.Concat("Security: Impersonate username '", impersonateUsername, "' does not exist."), SoapException.ClientFaultCode);
            }
            // The user's own time zone is used when GetTimeZone finds it, otherwise the default
            // zone. It converts the begin and end dates to UTC before they are stored.
            var timeZone = TimeZoneInformation.GetTimeZone(runtimeUserIdentity.TimeZoneId) ?? TimeZoneInformation.GetDefaultTimeZone();

            // Check if delegation is enabled for the user interface.
            if (!settings.PortalEnableDelegation)
                throw new SoapException("The service you are trying to reach is disabled [DELEGATION_SERVICE_IS_DISABLED].", SoapException.ClientFaultCode);

            // A positive process id must exist, must have the user as a participant member and
            // must be active, checked in that order. Zero means all processes, and a negative id
            // is rejected.
            if (processId > 0)
            {
                if (!delegationsManager.IsProcessExists(processId))
                    throw new SoapException(string.Concat("The specified process id '", processId.ToString(), "' does not exists."), SoapException.ClientFaultCode);
                if (!runtimeUserIdentity.IsMemberOfProcessParticipant(processId))
                    throw new SoapException(string.Concat("Security: You are not a valid member of the process id '", processId.ToString(), "'."), SoapException.ClientFaultCode);
                if (!delegationsManager.IsProcessActive(processId))
                    throw new SoapException(string.Concat("The specified process id '", processId.ToString(), "' is not an active process."), SoapException.ClientFaultCode);
            }
            else if (processId == 0)
            {
                // Do nothing. The fact that process id and participant id are zero and not empty is considered a "feature".
                // This feature corresponds to "All processes" and "All participants" selected in the user interface.
            }
            else
                throw new SoapException(string.Concat("The specified process id '", processId.ToString(), "' is invalid."), SoapException.ClientFaultCode);

            // A positive participant id must exist, belong to processId and have the user as a
            // member. A 0/10 pair still goes through these checks first, so it can fail here
            // before the pairing rule below gives its own message.
            if (participantId > 0)
            {
                if (!delegationsManager.IsParticipantExists(participantId))
                    throw new SoapException(string.Concat("The specified participant id '", participantId.ToString(), "' does not exists."), SoapException.ClientFaultCode);
                if (!delegationsManager.IsProcessParticipantExists(processId, participantId))
                    throw new SoapException(string.Concat("The specified participant id '", participantId.ToString(), "' is not a participant of the process id '", processId.ToString(), "'."), SoapException.ClientFaultCode);
                if (!runtimeUserIdentity.IsMemberOfParticipant(participantId))
                    throw new SoapException(string.Concat("Security: You are not a valid member of the participant id '", participantId.ToString(), "'."), SoapException.ClientFaultCode);
            }
            else if (participantId == 0)
            {
                // Do nothing. The fact that process id and participant id are zero and not empty is considered a "feature".
                // This feature corresponds to "All processes" and "All participants" selected in the user interface.
            }
            else
                throw new SoapException(string.Concat("The specified participant id '", participantId.ToString(), "' is invalid."), SoapException.ClientFaultCode);

            // The process id and participant id must be in sync.
            // They are passed to the method as a pair of integer.
            // The process identifier (i.e. 10) is a pair with the participant id (i.e. 100). (10/100)
            // If the process id is set to 0, the participant id must be 0 too.
            // If the process id is greater than 0, it can not be concatenated with a participant id of 0. (10/0) incorrect
            // If the process id is 0 and the participant is greater than 0, this is incorrect too. (0/10) incorrect
            if (processId == 0 && participantId != 0 || processId != 0 && participantId == 0)
                throw new SoapException(string.Concat("You must specify both values '0' for All processes and All participants."), SoapException.ClientFaultCode);

            // The delegate user identifier to delegate must be valid.
            if (delegateUserId > 0)
            {
                // Delegating to oneself is refused before any lookup of the delegate user.
                if (delegateUserId != runtimeUserIdentity.UserId)
                {
                    try
                    {
                        // Loading the delegate by id may throw InvalidOperationException, which is
                        // turned into a client fault with the same message. The SoapException
                        // thrown for a user who cannot be a delegatee is not an
                        // InvalidOperationException, so it passes through the catch unchanged.
                        var delegateUserIdentity = new WorkflowUserIdentity(delegateUserId, dataAccess);
                        if (!delegateUserIdentity.IsAPossibleDelegatee)
                            throw new SoapException(string.Concat("The specified delegate user id '", delegateUserId.ToString(), "' should be active and not archived."), SoapException.ClientFaultCode);
                    }
                    catch (InvalidOperationException ex)
                    {
                        throw new SoapException(ex.Message, SoapException.ClientFaultCode);
                    }
                }
                else
                    throw new SoapException(string.Concat("The specified delegate user id '", delegateUserId.ToString(), "' can not be same as the current user id."), SoapException.ClientFaultCode);
            }
            else
                throw new SoapException(string.Concat("The specified delegate user id '", delegateUserId.ToString(), "' is invalid."), SoapException.ClientFaultCode);

            // Check if the delegation dates are correctly selected.
            if (beginDate != DateTime.MinValue && endDate != DateTime.MinValue)
            {
                // Equal begin and end dates are accepted and, after the end-of-day extension
                // below, give a one-day period.
                if (endDate < beginDate)
                    throw new SoapException("The begin date must be prior or equal to the end date.", SoapException.ClientFaultCode);
            }
            else if ((beginDate != DateTime.MinValue && endDate == DateTime.MinValue) || (beginDate == DateTime.MinValue && endDate != DateTime.MinValue))
                throw new SoapException("The begin and end date must be specified together.", SoapException.ClientFaultCode);

            // Duplicate check for the same owner and pair. The first argument is -1 here, while
            // UpdateDelegation passes the id of the delegation being edited in that position. The
            // all-processes case has its own message and tag.
            if (delegationsManager.DelegationExists(-1, runtimeUserIdentity.UserId, processId, participantId))
            {
                if (processId == 0 && participantId == 0)
                    throw new SoapException("A delegation for All processes and All participants already exists. [ALL_PROCESSES_DELEGATION_TO_ADD_ALREADY_EXISTS]", SoapException.ClientFaultCode);
                else
                    throw new SoapException(string.Concat("A delegation for process id '", processId.ToString(), "' and participant '", participantId.ToString(), "' already exists. [DELEGATION_TO_ADD_ALREADY_EXISTS]"), SoapException.ClientFaultCode);
            }

            // Create a new delegation.
            var wfDs = delegationsManager.GetEmptyDelegation();
            // The row comes from the empty WFDELEGATE table that GetEmptyDelegation supplies, so
            // it carries that table's columns.
            var nDr = wfDs.Tables["WFDELEGATE"].NewRow();
            // The id is fetched before the insert. It is written into the row, used for the
            // notification and returned, so all three refer to the same value.
            var delegationId = delegationsManager.GetNewDelegationIdentifier();

            nDr["ID_DELEGATE"] = delegationId;
            // After the pairing check only 0/0 can reach the else branch, and it is stored as NULL
            // process and participant rather than as zeros.
            if (processId != 0 && participantId != 0)
            {
                nDr["ID_PROCESS"] = processId;
                nDr["ID_PARTICIPANT"] = participantId;
            }
            else
            {
                nDr["ID_PROCESS"] = DBNull.Value;
                nDr["ID_PARTICIPANT"] = DBNull.Value;
            }
           
            // The owner is the identity resolved above, so an allowed caller impersonating another
            // user creates the delegation on that user's behalf.
            nDr["ID_USER"] = runtimeUserIdentity.UserId;
            nDr["ID_USER_DELEGATE"] = delegateUserId;
            // After the date checks, both dates are either set or both MinValue, so these two
            // branches cover every case; with no dates both columns are NULL.
            if (beginDate != DateTime.MinValue && endDate != DateTime.MinValue)
            {
                nDr["DATE_BEGIN"] = timeZone.ToUtcTime(beginDate);
                // The 23:59:59 is added after conversion to UTC. Take a zone two hours ahead of
                // UTC and an end value at local midnight: if ToUtcTime subtracts that offset, it
                // gives 22:00 on the previous day, and the result is 21:59:59 UTC, which is
                // 23:59:59 local on the end day. An end value that already has a time of day is
                // pushed forward by the same amount.
                nDr["DATE_END"] = timeZone.ToUtcTime(endDate).AddHours(23).AddMinutes(59).AddSeconds(59); // Move to the last second before midnight.
            }
            else
            {
                nDr["DATE_BEGIN"] = DBNull.Value;
                nDr["DATE_END"] = DBNull.Value;
            }

            // The row has to be in the table before saving; otherwise the dataset holds no new row
            // for CreateOrUpdateDelegation to write.
            wfDs.Tables["WFDELEGATE"].Rows.Add(nDr);

            try
            {
                // Only the insert runs here, so only its failure is reported as an insert error.
                delegationsManager.CreateOrUpdateDelegation(wfDs);
            }
            catch (Exception ex)
            {
                // Any exception from the insert is wrapped, with the original as inner exception,
                // and reported as a client fault.
                throw new SoapException("An error occurred while inserting the new delegation into the database.", SoapException.ClientFaultCode, ex);
            }
            // Notification is attempted only after the insert succeeded, and only when the header
            // or request set notifyDelegate.
            if (notifyDelegate)
            {
                try
                {
                    var notificationsManager = new NotificationsManager(settings, runtimeUserIdentity, null);
                    notificationsManager.SendDelegationNotification(delegationId);
                }
                catch (Exception)
                {
                    // The delegation is already saved, so a notification failure does not stop
                    // the new id from being returned.
                }
            }
            // Reached only when the insert succeeded; the dataset is not used after this.
            wfDs.Dispose();

            // The returned value is the identifier generated before the insert, not one read back
            // from the database.
            return delegationId;
        }

        /// <summary>
        /// Rewrites the process/participant pair, delegate user and dates of a delegation owned by
        /// the current, possibly impersonated, user, after running the same input checks as
        /// AddDelegation. Stored values are not kept when inputs are omitted: missing dates clear
        /// both date columns and 0/0 clears the pair, so callers must send the full new state.
        /// </summary>
        [WebMethod(Description = "Update an existing delegation. Note: Does not support multi-delegations in version 8. Use GraphQL or Webhooks API instead.")]
        [SoapHeader("UpdateDelegationHeader")]
        public void UpdateDelegation(int delegationId, int processId, int participantId, int delegateUserId)
        {
            var beginDate = DateTime.MinValue;
            var endDate = DateTime.MinValue;
            var notifyDelegate = false;
            // Assigned only in the branch where the delegation is found. Every other branch
            // throws, so both are set whenever the update code below runs.
            DataSet dirDs;
            DataRow dirDr;
            string impersonateUsername = null;

            switch (HttpContext.Current.Request.HttpMethod)
            {
                case "POST":
                    // Same SOAP detection as in the other methods; UpdateDelegationHeader supplies
                    // the dates, the notification flag and the impersonation name.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        if (UpdateDelegationHeader != null)
                        {
                            beginDate = UpdateDelegationHeader.BeginDate;
                            endDate = UpdateDelegationHeader.EndDate;
                            notifyDelegate = UpdateDelegationHeader.NotifyDelegate;
                            impersonateUsername = UpdateDelegationHeader.ImpersonateUsername;
                        }
                        break;
                    }
                    goto case "GET";
                case "GET": 
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["beginDate"]) && !DateTime.TryParse(HttpContext.Current.Request["beginDate"], out beginDate))
                        throw new SoapException(string.Concat("The specified begin date '", HttpContext.Current.Request["beginDate"], "' is invalid. The value must be of type DateTime."), SoapException.ClientFaultCode);
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["endDate"]) && !DateTime.TryParse(HttpContext.Current.Request["endDate"], out endDate))
                        throw new SoapException(string.Concat("The specified end date '", HttpContext.Current.Request["endDate"], "' is invalid. The value must be of type DateTime."), SoapException.ClientFaultCode);
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["notifyDelegate"]))
                    {
                        switch (HttpContext.Current.Request["notifyDelegate"].ToLower())
                        {
                            case "false":
                                break;
                            case "true":
                                notifyDelegate = true;
                                break;
                            default:
                                throw new SoapException(string.Concat("The specified notify delegate flag '", HttpContext.Current.Request["notifyDelegate"], "' is invalid. The value must be True or False."), SoapException.ClientFaultCode);
                        }
                    }

                    impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    break;
                default:
                    break;
            }

            settings = myWebServiceController.LoadSettings();
            var dataAccess = new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
            var delegationsManager = new DelegationsManager(dataAccess);
            var runtimeUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                runtimeUserIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (!runtimeUserIdentity.IsIdentified)
                    throw new SoapException(string.Concat("Security: Impersonate username '", impersonateUsername, "' does not exist."), SoapException.ClientFaultCode);
            }
            var timeZone = TimeZoneInformation.GetTimeZone(runtimeUserIdentity.TimeZoneId) ?? TimeZoneInformation.GetDefaultTimeZone();

            // Check if delegation is enabled for the user interface.
            if (!settings.PortalEnableDelegation)
                throw new SoapException("The service you are trying to reach is disabled [DELEGATION_SERVICE_IS_DISABLED].", SoapException.ClientFaultCode);

            // Same process rules as AddDelegation: the process must exist, the user must be a
            // member and the process must be active.
            if (processId > 0)
            {
                if (!delegationsManager.IsProcessExists(processId))
                    throw new SoapException(string.Concat("The specified process id '", processId.ToString(), "' does not exists."), SoapException.ClientFaultCode);
                if (!runtimeUserIdentity.IsMemberOfProcessParticipant(processId))
                    throw new SoapException(string.Concat("Security: You are not a valid member of the process id '", processId.ToString(), "'."), SoapException.ClientFaultCode);
                if (!delegationsManager.IsProcessActive(processId))
                    throw new SoapException(string.Concat("The specified process id '", processId.ToString(), "' is not an active process."), SoapException.ClientFaultCode);

            }
            else if (processId == 0)
            {
                // Do nothing. The fact that process id and participant id are zero and not empty is considered a "feature".
                // This feature corresponds to "All processes" and "All participants" selected in the user interface.

            }
            else
                throw new SoapException(string.Concat("The specified process id '", processId.ToString(), "' is invalid."), SoapException.ClientFaultCode);

            if (participantId > 0)
            {
                if (!delegationsManager.IsParticipantExists(participantId))
                    throw new SoapException(string.Concat("The specified participant id '", participantId.ToString(), "' does not exists."), SoapException.ClientFaultCode);
                if (!delegationsManager.IsProcessParticipantExists(processId, participantId))
                    throw new SoapException(string.Concat("The specified participant id '", participantId.ToString(), "' is not a participant of the process id '", processId.ToString(), "'."), SoapException.ClientFaultCode);
                if (!runtimeUserIdentity.IsMemberOfParticipant(participantId))
                    throw new SoapException(string.Concat("Security: You are not a valid member of the participant id '", participantId.ToString(), "'."), SoapException.ClientFaultCode);
            }
            else if (participantId == 0)
            {
                // Do nothing. The fact that process id and participant id are zero and not empty is considered a "feature".
                // This feature corresponds to "All processes" and "All participants" selected in the user interface.
            }
            else
                throw new SoapException(string.Concat("The specified participant id '", participantId.ToString(), "' is invalid."), SoapException.ClientFaultCode);

            // The process id and participant id must be in sync.
            // They are passed to the method as a pair of integer.
            // The process identifier (i.e. 10) is a pair with the participant id (i.e. 100). (10/100)
            // If the process id is set to 0, the participant id must be 0 too.
            // If the process id is greater than 0, it can not be concatenated with a participant id of 0. (10/0) incorrect
            // If the process id is 0 and the participant is greater than 0, this is incorrect too. (0/10) incorrect
            if (processId == 0 && participantId != 0 || processId != 0 && participantId == 0)
                throw new SoapException(string.Concat("You must specify both values '0' for All processes and All participants."), SoapException.ClientFaultCode);

            // The delegate user identifier to delegate must be valid.
            if (delegateUserId > 0)
            {
                // Same delegate-user rules as AddDelegation, including turning an
                // InvalidOperationException from the lookup into a client fault.
                if (delegateUserId != runtimeUserIdentity.UserId)
                {
                    try
                    {
                        var delegateUserIdentity = new WorkflowUserIdentity(delegateUserId, dataAccess);
                        if (!delegateUserIdentity.IsAPossibleDelegatee)
                            throw new SoapException(string.Concat("The specified delegate user id '", delegateUserId.ToString(), "' should be active and not archived."), SoapException.ClientFaultCode);
                    }
                    catch (InvalidOperationException ex)
                    {
                        throw new SoapException(ex.Message, SoapException.ClientFaultCode);
                    }
                }
                else
                    throw new SoapException(string.Concat("The specified delegate user id '", delegateUserId.ToString(), "' can not be same as the current user id."), SoapException.ClientFaultCode);
            }
            else
                throw new SoapException(string.Concat("The specified delegate user id '", delegateUserId.ToString(), "' is invalid."), SoapException.ClientFaultCode);

            // Check if the delegation dates are correctly selected.
            if (beginDate != DateTime.MinValue && endDate != DateTime.MinValue)
            {
                if (endDate < beginDate)
                    throw new SoapException("The begin date must be prior or equal to the end date.", SoapException.ClientFaultCode);
            }
            else if ((beginDate != DateTime.MinValue && endDate == DateTime.MinValue) || (beginDate == DateTime.MinValue && endDate != DateTime.MinValue))
                throw new SoapException("The begin and end date must be specified together.", SoapException.ClientFaultCode);

            // The delegation id is checked only after all other inputs are valid, so an unknown id
            // is reported last. The row is loaded by id and must have the current user as owner.
            if (delegationId > 0)
            {
                dirDs = delegationsManager.GetDelegateInformation(delegationId);
                if (dirDs.Tables["WFDELEGATE"].Rows.Count > 0)
                {
                    dirDr = dirDs.Tables["WFDELEGATE"].Rows[0];
                    // -1 is the fallback when ID_USER has no value, so such a row is compared as
                    // -1 against the user's id.
                    if (DataAccess.GetInt32FieldValue(dirDr, "ID_USER", -1) != runtimeUserIdentity.UserId)
                        throw new SoapException(string.Concat("The specified delegation id '", delegationId.ToString(), "' does not belong to the current user."), SoapException.ClientFaultCode);
                }
                else
                    throw new SoapException(string.Concat("The specified delegation id '", delegationId.ToString(), "' does not exists. [DELEGATION_TO_UPDATE_DOESNT_EXIST]"), SoapException.ClientFaultCode);
            }
            else
                throw new SoapException(string.Concat("The specified delegation id '", delegationId.ToString(), "' is invalid."), SoapException.ClientFaultCode);

            // The edited delegation's own id is passed here, while AddDelegation passes -1 in the
            // same position. These messages lack the bracketed tags that the add path uses.
            if (delegationsManager.DelegationExists(delegationId, runtimeUserIdentity.UserId, processId, participantId))
            {
                if (processId == 0 && participantId == 0)
                    throw new SoapException("A delegation for All processes and All participants already exists.", SoapException.ClientFaultCode);
                else
                    throw new SoapException(string.Concat("A delegation for process id '", processId.ToString(), "' and participant '", participantId.ToString(), "' already exists."), SoapException.ClientFaultCode);
            }

            // Update the selected delegation.
            if (processId != 0 && participantId != 0)
            {
                // The loaded row is edited in place. ID_DELEGATE and ID_USER stay as loaded, so
                // the delegation keeps its id and owner.
                dirDr["ID_PROCESS"] = processId;
                dirDr["ID_PARTICIPANT"] = participantId;
            }
            else
            {
                dirDr["ID_PROCESS"] = DBNull.Value;
                dirDr["ID_PARTICIPANT"] = DBNull.Value;
            }
            dirDr["ID_USER_DELEGATE"] = delegateUserId;
            // As in AddDelegation, the end date is converted to UTC and then extended by 23:59:59.
            // With no dates, any stored period is cleared to NULL.
            if (beginDate != DateTime.MinValue && endDate != DateTime.MinValue)
            {
                dirDr["DATE_BEGIN"] = timeZone.ToUtcTime(beginDate);
                dirDr["DATE_END"] = timeZone.ToUtcTime(endDate).AddHours(23).AddMinutes(59).AddSeconds(59); // Move to the last second before midnight.
            }
            else
            {
                dirDr["DATE_BEGIN"] = DBNull.Value;
                dirDr["DATE_END"] = DBNull.Value;
            }

            try
            {
                // The same save call as in AddDelegation writes the changed row of the loaded
                // dataset.
                delegationsManager.CreateOrUpdateDelegation(dirDs);
            }
            catch (Exception ex)
            {
                throw new SoapException("An error occurred while updating the existing delegation in the database.", SoapException.ClientFaultCode, ex);
            }
            if (notifyDelegate)
            {
                // The notification reuses the existing delegation id. The update is already saved,
                // so a notification failure gets its own fault.
                try
                {
                    var notificationsManager = new NotificationsManager(settings, runtimeUserIdentity, null);
                    notificationsManager.SendDelegationNotification(delegationId);
                }
                catch (Exception ex)
                {
                    throw new SoapException("An error occurred while sending delegation notification to the delegate user.", SoapException.ClientFaultCode, ex);
                }
            }
            // Reached only when the save and any requested notification succeeded.
            dirDs.Dispose();
        }
    }
}
