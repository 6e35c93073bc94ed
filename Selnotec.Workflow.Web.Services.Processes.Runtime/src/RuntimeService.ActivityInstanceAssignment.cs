/*
 * Assigns an open activity instance to a user and cancels such an assignment through two SOAP web
 * methods, and offers private helpers that look up activity instances. Each web method reads
 * optional delegate and impersonate usernames from its own SOAP header, reloads the shared
 * settings field, builds a data access object and a workflow manager, and resolves the caller
 * through GetCurrentUserContext. It then calls the manager, acting as the delegated identity when
 * delegate mode is on and as the plain user identity otherwise. The private helpers read the
 * settings field, so they depend on it having been loaded first.
 */
namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
	using System;
	using System.Web.Services;
	using System.Web.Services.Protocols;
    using System.Data;
	using Selnotec.My.Data;
	using Selnotec.My.Globalization;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Security;
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Workflow.Directories;

    /// <summary>
    /// This class represents the DalviVio runtime web-service for the target application.
    /// </summary>
    public partial class RuntimeService : WebService
    {
        #region Public members

        #region Web methods

        /// <summary>
        /// Web method to assign an open activity.
        /// </summary>
        /// <param name="processInstanceId">
        /// The internal identifier of the related process instance which contains the activity instance to assign.
        /// </param>
        /// <param name="activityInstanceId">The internal identifier of the open activity instance to assign.</param>
        /// <param name="assigneeUsername">
        /// The DalviVio username of the person to whom the activity instance is to be assigned.
        /// </param>
        /// <param name="isSuperUserMode">
        /// <para><strong>True</strong>, to honor the Selnotec.Workflow.Engine.IWorkflowsManager.AssignActivity superuser mode semantic.</para>
        /// <para><strong>False</strong>, to enforce the provided DalviVioUserName restricted mode semantic.</para>
        /// </param>
        [WebMethod(Description = "Assign an open action.")]
        [SoapHeader("AssignActivityInstanceHeader")]
        public void AssignActivityInstance(
            int processInstanceId,
            int activityInstanceId,
            string assigneeUsername,
            bool isSuperUserMode)
        {
            // The value comes from the AssignActivityInstanceHeader field bound by the SoapHeader
            // attribute and falls back to null, which GetCurrentUserContext receives unchanged.
            string delegateUsername =
                GetWebMethodOptionalParameterStringValue(
                /* webMethodParameterName */ "DelegateUsername",
                /* webMethodSoapHeader */ this.AssignActivityInstanceHeader,
                /* defaultValue */ null);
            string impersonateUsername =
                GetWebMethodOptionalParameterStringValue(
                /* webMethodParameterName */ "ImpersonateUsername",
                /* webMethodSoapHeader */ this.AssignActivityInstanceHeader,
                /* defaultValue */ null);

            // The settings field is replaced on every call; the private helpers below read it
            // rather than loading their own.
            settings = myWebServiceController.LoadSettings();

            // The database provider and connection string come from the freshly loaded settings,
            // and this object is used only by the manager built next.
            DataAccess DA = new DataAccess(
                    this.settings.DatabaseProviderName,
                    this.settings.DatabaseConnectionString);
            WorkflowsManager WM = new WorkflowsManager(this.settings, DA);

            WorkflowUserIdentity currentUserIdentity;
            WorkflowDelegatedUserIdentity currentDelegatedIdentity;
            bool isDelegateModeEnabled;

            int currentPriority;
            string wfErrorMessage;
            System.Globalization.CultureInfo currentCultureInfo;
            Selnotec.My.Globalization.TimeZoneInformation currentInformation;
            // Of all the out values, only the user identity, the delegated identity and the
            // delegate flag are used below; priority, error message, culture and time zone are
            // ignored here.
            GetCurrentUserContext(
                impersonateUsername,
                delegateUsername,
                out currentUserIdentity,
                out currentDelegatedIdentity,
                out currentPriority,
                out isDelegateModeEnabled,
                out wfErrorMessage,
                out currentCultureInfo,
                out currentInformation);

            // The assignee is resolved against the controller's DalviVio provider and connection
            // string, not the settings' database, and is built outside the try block, so a failure
            // here reaches the client without the SOAP fault wrapping below.
            WorkflowUserIdentity assignee =
                new WorkflowUserIdentity(assigneeUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            // Only the manager call is guarded; the rethrow keeps just the exception message as a
            // client fault code, dropping the original type and stack trace.
            try
            {
                // The ternary picks who performs the assignment, and isSuperUserMode is forwarded
                // unchanged for the manager to decide how strictly that identity is checked.
                WM.AssignAction(
                    processInstanceId,
                    activityInstanceId,
                    isDelegateModeEnabled ? currentDelegatedIdentity : currentUserIdentity,
                    assignee,
                    isSuperUserMode);
            }
            catch (Exception ex)
            {
                // Revert to using a SoapException.
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }
        }

        /// <summary>
        /// Web method to cancel a process activity instance assignment.
        /// </summary>
        /// <param name="processInstanceId">The internal identifier of the related process instance.</param>
        /// <param name="activityInstanceId">The internal identifier of the assigned activity instance to cancel the assignment.</param>
        /// <param name="isSuperUserMode">
        /// <para><strong>True</strong>, to honor the Selnotec.Workflow.Engine.IWorkflowsManager.Cancelactivity superuser mode semantic.</para>
        /// <para><strong>False</strong>, to enforce the provided DalviVioUserName restricted mode semantic.</para>
        /// </param>
        [WebMethod(Description = "Cancel the assignment of an open action.")]
        [SoapHeader("CancelActivityInstanceAssignmentHeader")]
        public void CancelActivityInstanceAssignment(
            int processInstanceId,
            int activityInstanceId,
            bool isSuperUserMode)
        {
            // Same lookup as in AssignActivityInstance, but read from
            // CancelActivityInstanceAssignmentHeader, so each method needs its own header field.
            string delegateUsername =
                GetWebMethodOptionalParameterStringValue(
                /* webMethodParameterName */ "DelegateUsername",
                /* webMethodSoapHeader */ this.CancelActivityInstanceAssignmentHeader,
                /* defaultValue */ null);
            string impersonateUsername =
                GetWebMethodOptionalParameterStringValue(
                /* webMethodParameterName */ "ImpersonateUsername",
                /* webMethodSoapHeader */ this.CancelActivityInstanceAssignmentHeader,
                /* defaultValue */ null);

            // Reloaded here as well, since each web method call stands alone and cannot rely on an
            // earlier call having set it.
            settings = myWebServiceController.LoadSettings();


            DataAccess DA = new DataAccess(
                    this.settings.DatabaseProviderName,
                    this.settings.DatabaseConnectionString);
            WorkflowsManager WM = new WorkflowsManager(this.settings, DA);

            WorkflowUserIdentity currentUserIdentity;
            WorkflowDelegatedUserIdentity currentDelegatedIdentity;
            bool isDelegateModeEnabled;

            int currentPriority;
            string wfErrorMessage;
            System.Globalization.CultureInfo currentCultureInfo;
            TimeZoneInformation currentInformation;
            // As in AssignActivityInstance, only the identities and the delegate flag matter for
            // the call below.
            GetCurrentUserContext(
                impersonateUsername,
                delegateUsername,
                out currentUserIdentity,
                out currentDelegatedIdentity,
                out currentPriority,
                out isDelegateModeEnabled,
                out wfErrorMessage,
                out currentCultureInfo,
                out currentInformation);

            try
            {
                // Unlike assignment, no assignee is involved; the acting identity and superuser
                // flag alone decide whether the cancel is allowed.
                WM.CancelActionAssignment(
                    processInstanceId,
                    activityInstanceId,
                    isDelegateModeEnabled ? currentDelegatedIdentity : currentUserIdentity,
                    isSuperUserMode);
            }
            catch (Exception ex)
            {
                // Revert to use a SoapException.
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }
        }
        #endregion

        #endregion

        #region Private members

        /// <summary>
        /// Queries open activity instances of one process whose name holds a hyphen followed by
        /// activityName, using the settings field as loaded by a web method.
        /// </summary>
        private DataSet GetActivityInstantiationsIdentifiers(string activityName, int requestId)
        {
            ActionFollowUpManager actionFollowUpManager =
                new ActionFollowUpManager(settings.DatabaseProviderName, settings.DatabaseConnectionString);
            FilterCriteriaCollection criteriaCollection = new FilterCriteriaCollection();
            // The hyphen is prepended, so with activityName "Review" a name such as
            // "Approve-Review" is matched while a bare "Review" is not.
            criteriaCollection.Add(new FilterCriteria("NAME", "-" + activityName, "PAI.NAME", ComparisonOperators.Contains));
            criteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", requestId, "PAI.ID_PROCESS_INST", ComparisonOperators.Equal));
            // The state is matched against the literal "open", so assigned or closed instances are
            // left out.
            criteriaCollection.Add(new FilterCriteria("ID_STATE", "open", "PAI.ID_STATE", ComparisonOperators.Equal));
            return actionFollowUpManager.GetActionInformation(criteriaCollection);
        }

        /// <summary>
        /// Builds a manager with no data access object and tests with String.Contains, which is
        /// ordinal and case-sensitive: name "Approve-Review" with activityName "Review" gives true,
        /// and an empty activityName gives true for any name.
        /// </summary>
        private bool ActivityNameExists(string activityName, int requestId, int actionId)
        {
            WorkflowsManager WM = new WorkflowsManager(this.settings, null);
            var myResultSet = WM.GetAction(requestId, actionId);
            // No hyphen is prepended here, unlike the filter in
            // GetActivityInstantiationsIdentifiers, so the two helpers can disagree for the same
            // activityName.
            if (((string)myResultSet["NAME"]).Contains(activityName))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns the ID_STATE of one activity instance; it expects at least one matching row,
        /// since indexing Rows[0] throws when the query returns none.
        /// </summary>
        private string GetActionIdStatus(int requestId, int actionId)
        {
            ActionFollowUpManager actionFollowUpManager =
                new ActionFollowUpManager(settings.DatabaseProviderName, settings.DatabaseConnectionString);
            FilterCriteriaCollection criteriaCollection = new FilterCriteriaCollection();

            // These criteria use the overload without a "PAI." column alias, unlike the filters in
            // GetActivityInstantiationsIdentifiers.
            criteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", requestId, ComparisonOperators.Equal));
            criteriaCollection.Add(new FilterCriteria("ID_ACTIVITY_INST", actionId, ComparisonOperators.Equal));
            DataSet actions = actionFollowUpManager.GetExistingActionInformation(criteriaCollection);
            string status = DataAccess.GetStringFieldValue(actions.Tables[0].Rows[0], "ID_STATE");
            // The data set is disposed once the status string has been read; the returned string
            // stays valid after disposal.
            actions.Dispose();
            return status;
        }

        #endregion
    }
}
