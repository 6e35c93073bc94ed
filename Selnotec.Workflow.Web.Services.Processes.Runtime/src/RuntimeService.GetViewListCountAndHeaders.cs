using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Resources;
using ResourceManager = System.Resources.ResourceManager;
using System.Text;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using System.Data;

using System.Security;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    /// <summary>
    /// Selnotec process engine web service
    /// </summary>
    public partial class RuntimeService : System.Web.Services.WebService
    {
        #region Public Methods

        /// <summary>
        /// Web method to allow count on the number of views... 
        /// </summary>
        /// <returns>Returns the number of views</returns>
        [WebMethod(Description = "Returns the number of views.")]
        [SoapHeader("ViewListHeader")]
        public int GetViewListCount()
        {
            string myQuery = null;
            bool myShowPortal = false;
            bool myShowShared = false;                     
            string myImpersonateUsername = null;

            if (HttpContext.Current.Request.HttpMethod == "POST")
            {
                // Get call from standard soap message
                if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                { 
                    // Get the values from the header object
                    if (ViewListHeader != null)
                    {
                        myQuery = ViewListHeader.Query;
                        myShowPortal = ViewListHeader.ShowPortal;
                        myShowShared = ViewListHeader.ShowShared;                       
                        myImpersonateUsername = ViewListHeader.ImpersonateUsername;
                    }
                }
            }

            if (HttpContext.Current.Request.HttpMethod == "GET" || (HttpContext.Current.Request.HttpMethod == "POST" && string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) && !HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
            {
                 // Get apparameters from the query string
                myQuery = HttpContext.Current.Request["query"];
                
                if (!string.IsNullOrEmpty(HttpContext.Current.Request["showPortal"]))
                {
                    switch (HttpContext.Current.Request["showPortal"].ToLower())
                    {
                        case "false":
                            break;
                        case "true":
                            myShowPortal = true;
                            break;
                        default:
                            throw new SoapException("The specified show portal flag '" + HttpContext.Current.Request["showPortal"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                    }
                }

                if (!string.IsNullOrEmpty(HttpContext.Current.Request["showShared"]))
                {
                    switch (HttpContext.Current.Request["showShared"].ToLower())
                    {
                        case "false":
                            break;
                        case "true":
                            myShowShared = true;
                            break;
                        default:
                            throw new SoapException("The specified show shared flag '" + HttpContext.Current.Request["showShared"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                    }
                }

                myImpersonateUsername = HttpContext.Current.Request["impersonateusername"];
            }

            if (!string.IsNullOrEmpty(myQuery))
            {
                myQuery = myQuery.ToUpper();
                switch (myQuery)
                {
                    case "ADVANCED_SEARCH_LIST":
                    case "MANAGE_INSTANCE_LIST":
                    case "ACTIVITY_REAL_TIME_REPORTS":
                    case "ACTIVITY_REPORTS":
                    case "ACTIVITY_BY_PROCESS_REPORTS":
                    case "DATA_LIST":
                        break;
                    default:
                        throw new SoapException("The specified view query '" + myQuery + "' is invalid. The view query must be one of the following values: ADVANCED_SEARCH_LIST, MANAGE_INSTANCE_LIST, ACTIVITY_REAL_TIME_REPORTS, ACTIVITY_REPORTS, ACTIVITY_BY_PROCESS_REPORTS and DATA_LIST.", SoapException.ClientFaultCode);
                }
            }

            // Load the application settings 
            settings = this.myWebServiceController.LoadSettings();

            // create the view list object 
            ViewsListManager myViewsListManager = new ViewsListManager(this.myWebServiceController.DalviVioProviderNames, this.myWebServiceController.DalviVioConnectionStrings, this.myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);

            // create the current user information 
            Selnotec.Security.UserIdentity myCurrentUser = new Selnotec.Workflow.Security.WorkflowUserIdentity(this.myWebServiceController.CurrentIdentityFullUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
           
            // apply the impersonation rules 
            if (this.myWebServiceController.IsAllowedUser(this.myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                if (!String.IsNullOrEmpty(myImpersonateUsername))
                {
                    // impersonation
                    myCurrentUser = new Selnotec.Workflow.Security.WorkflowUserIdentity(myImpersonateUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                    if (myCurrentUser.IsIdentified == false)
                    {
                        throw new SoapException("Security: Impersonate username '" + myImpersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
                    }
                }
            }
            
			// create selection rule 
            Selnotec.My.Data.FilterCriteriaCollection myFilterCriteria = new Selnotec.My.Data.FilterCriteriaCollection();
			if (!string.IsNullOrEmpty(myQuery))
            {
                myFilterCriteria.Add(new Selnotec.My.Data.FilterCriteria("QUERY", myQuery, "UV.QUERY", Selnotec.My.Data.ComparisonOperators.Equal));
            }
            if (myShowPortal)
            {
                myFilterCriteria.Add(new Selnotec.My.Data.FilterCriteria("PORTAL", "Y", "UV.PORTAL", Selnotec.My.Data.ComparisonOperators.Equal));
            }
            if (myShowShared)
            {
                myFilterCriteria.Add(new Selnotec.My.Data.FilterCriteria("SHARED", "Y", "UV.SHARED", Selnotec.My.Data.ComparisonOperators.Equal));
            }
            
            int myViewsCount = myViewsListManager.CountListOfView(myFilterCriteria, ((Selnotec.Workflow.Security.WorkflowUserIdentity)myCurrentUser).UserId, ((Selnotec.Workflow.Security.WorkflowUserIdentity)myCurrentUser).DirectoryId, ((Selnotec.Workflow.Security.WorkflowUserIdentity)myCurrentUser).IsAdministrator);

            return myViewsCount;
        }
        #endregion
    }

    #region Header

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0"), DebuggerNonUserCode]
    internal class Resource
    {
        static ResourceManager resourceMan;
        static CultureInfo resourceCulture;

        internal Resource() { }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new ResourceManager("Selnotec.Workflow.Web.Services.Processes.Runtime.Resource", typeof(Resource).Assembly);
                return resourceMan; 
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture { get { return resourceCulture; } set { resourceCulture = value; } }

        internal static string ActivityInstanceListDescription_assigned { get { return ResourceManager.GetString("ActivityInstanceListDescription_assigned", resourceCulture); } }
        internal static string ActivityInstanceListDescription_closed { get { return ResourceManager.GetString("ActivityInstanceListDescription_closed", resourceCulture); } }
        internal static string ActivityInstanceListDescription_supervisedclosed { get { return ResourceManager.GetString("ActivityInstanceListDescription_supervisedclosed", resourceCulture); } }
        internal static string ActivityInstanceListDescription_supervisedinprogress { get { return ResourceManager.GetString("ActivityInstanceListDescription_supervisedinprogress", resourceCulture); } }
        internal static string ActivityInstanceListDescription_teamclosed { get { return ResourceManager.GetString("ActivityInstanceListDescription_teamclosed", resourceCulture); } }
        internal static string ActivityInstanceListDescription_teamtodo { get { return ResourceManager.GetString("ActivityInstanceListDescription_teamtodo", resourceCulture); } }
        internal static string ActivityInstanceListDescription_toassign { get { return ResourceManager.GetString("ActivityInstanceListDescription_toassign", resourceCulture); } }
        internal static string ActivityInstanceListDescription_todo { get { return ResourceManager.GetString("ActivityInstanceListDescription_todo", resourceCulture); } }
        internal static string ActivityInstanceListHtmlContentAction { get { return ResourceManager.GetString("ActivityInstanceListHtmlContentAction", resourceCulture); } }
        internal static string ActivityInstanceListHtmlContentAssociatedDataDownloadACopy { get { return ResourceManager.GetString("ActivityInstanceListHtmlContentAssociatedDataDownloadACopy", resourceCulture); } }
        internal static string ActivityInstanceListHtmlContentAssociatedDataTitle { get { return ResourceManager.GetString("ActivityInstanceListHtmlContentAssociatedDataTitle", resourceCulture); } }
        internal static string ActivityInstanceListHtmlContentDescription { get { return ResourceManager.GetString("ActivityInstanceListHtmlContentDescription", resourceCulture); } }
        internal static string ActivityInstanceListHtmlContentLaunchAction { get { return ResourceManager.GetString("ActivityInstanceListHtmlContentLaunchAction", resourceCulture); } }
        internal static string ActivityInstanceListHtmlContentLink { get { return ResourceManager.GetString("ActivityInstanceListHtmlContentLink", resourceCulture); } }
        internal static string ActivityInstanceListHtmlContentViewAction { get { return ResourceManager.GetString("ActivityInstanceListHtmlContentViewAction", resourceCulture); } }
        internal static string ActivityInstanceListStatus_N { get { return ResourceManager.GetString("ActivityInstanceListStatus_N", resourceCulture); } }
        internal static string ActivityInstanceListStatus_Y { get { return ResourceManager.GetString("ActivityInstanceListStatus_Y", resourceCulture); } }
        internal static string ActivityInstanceListTitle_assigned { get { return ResourceManager.GetString("ActivityInstanceListTitle_assigned", resourceCulture); } }
        internal static string ActivityInstanceListTitle_closed { get { return ResourceManager.GetString("ActivityInstanceListTitle_closed", resourceCulture); } }
        internal static string ActivityInstanceListTitle_supervisedclosed { get { return ResourceManager.GetString("ActivityInstanceListTitle_supervisedclosed", resourceCulture); } }
        internal static string ActivityInstanceListTitle_supervisedinprogress { get { return ResourceManager.GetString("ActivityInstanceListTitle_supervisedinprogress", resourceCulture); } }
        internal static string ActivityInstanceListTitle_teamclosed { get { return ResourceManager.GetString("ActivityInstanceListTitle_teamclosed", resourceCulture); } }
        internal static string ActivityInstanceListTitle_teamtodo { get { return ResourceManager.GetString("ActivityInstanceListTitle_teamtodo", resourceCulture); } }
        internal static string ActivityInstanceListTitle_toassign { get { return ResourceManager.GetString("ActivityInstanceListTitle_toassign", resourceCulture); } }
        internal static string ActivityInstanceListTitle_todo { get { return ResourceManager.GetString("ActivityInstanceListTitle_todo", resourceCulture); } }
        internal static string CommentListDescription { get { return ResourceManager.GetString("CommentListDescription", resourceCulture); } }
        internal static string CommentListTitle { get { return ResourceManager.GetString("CommentListTitle", resourceCulture); } }
        internal static string DelegateUserListDescription { get { return ResourceManager.GetString("DelegateUserListDescription", resourceCulture); } }
        internal static string DelegateUserListTitle { get { return ResourceManager.GetString("DelegateUserListTitle", resourceCulture); } }
        internal static string DelegationListAllParticipants { get { return ResourceManager.GetString("DelegationListAllParticipants", resourceCulture); } }
        internal static string DelegationListAllProcesses { get { return ResourceManager.GetString("DelegationListAllProcesses", resourceCulture); } }
        internal static string DelegationListDelegatedTo { get { return ResourceManager.GetString("DelegationListDelegatedTo", resourceCulture); } }
        internal static string DelegationListDescription { get { return ResourceManager.GetString("DelegationListDescription", resourceCulture); } }
        internal static string DelegationListFrom { get { return ResourceManager.GetString("DelegationListFrom", resourceCulture); } }
        internal static string DelegationListNoDelegate { get { return ResourceManager.GetString("DelegationListNoDelegate", resourceCulture); } }
        internal static string DelegationListTitle { get { return ResourceManager.GetString("DelegationListTitle", resourceCulture); } }
        internal static string DelegationListTo { get { return ResourceManager.GetString("DelegationListTo", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetActionTeamToDo { get { return ResourceManager.GetString("HelperSyndicGetRecordsetActionTeamToDo", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetActionToAffect { get { return ResourceManager.GetString("HelperSyndicGetRecordsetActionToAffect", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetActionToAffectOverdue { get { return ResourceManager.GetString("HelperSyndicGetRecordsetActionToAffectOverdue", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetActionToDo { get { return ResourceManager.GetString("HelperSyndicGetRecordsetActionToDo", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetActionToDoOverdue { get { return ResourceManager.GetString("HelperSyndicGetRecordsetActionToDoOverdue", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetActionToFollow { get { return ResourceManager.GetString("HelperSyndicGetRecordsetActionToFollow", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetActionToFollowOverdue { get { return ResourceManager.GetString("HelperSyndicGetRecordsetActionToFollowOverdue", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetOngoingRequests { get { return ResourceManager.GetString("HelperSyndicGetRecordsetOngoingRequests", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetOngoingRequestsOverdue { get { return ResourceManager.GetString("HelperSyndicGetRecordsetOngoingRequestsOverdue", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetOverdueActionTeamToDo { get { return ResourceManager.GetString("HelperSyndicGetRecordsetOverdueActionTeamToDo", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetRequestClosed { get { return ResourceManager.GetString("HelperSyndicGetRecordsetRequestClosed", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetRequestClosedOverdue { get { return ResourceManager.GetString("HelperSyndicGetRecordsetRequestClosedOverdue", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetRequestToFollow { get { return ResourceManager.GetString("HelperSyndicGetRecordsetRequestToFollow", resourceCulture); } }
        internal static string HelperSyndicGetRecordsetRequestToFollowOverdue { get { return ResourceManager.GetString("HelperSyndicGetRecordsetRequestToFollowOverdue", resourceCulture); } }
        internal static string LaunchableProcessListDescription { get { return ResourceManager.GetString("LaunchableProcessListDescription", resourceCulture); } }
        internal static string LaunchableProcessListStatus_ACTIVE { get { return ResourceManager.GetString("LaunchableProcessListStatus_ACTIVE", resourceCulture); } }
        internal static string LaunchableProcessListStatus_TEST { get { return ResourceManager.GetString("LaunchableProcessListStatus_TEST", resourceCulture); } }
        internal static string LaunchableProcessListTitle { get { return ResourceManager.GetString("LaunchableProcessListTitle", resourceCulture); } }
        internal static string ProcessInstanceCommentDescription { get { return ResourceManager.GetString("ProcessInstanceCommentDescription", resourceCulture); } }
        internal static string ProcessInstanceCommentListDescription { get { return ResourceManager.GetString("ProcessInstanceCommentListDescription", resourceCulture); } }
        internal static string ProcessInstanceCommentListTitle { get { return ResourceManager.GetString("ProcessInstanceCommentListTitle", resourceCulture); } }
        internal static string ProcessInstanceCommentTitle { get { return ResourceManager.GetString("ProcessInstanceCommentTitle", resourceCulture); } }
        internal static string ProcessInstanceListDescription_closed { get { return ResourceManager.GetString("ProcessInstanceListDescription_closed", resourceCulture); } }
        internal static string ProcessInstanceListDescription_inprogress { get { return ResourceManager.GetString("ProcessInstanceListDescription_inprogress", resourceCulture); } }
        internal static string ProcessInstanceListDescription_search { get { return ResourceManager.GetString("ProcessInstanceListDescription_search", resourceCulture); } }
        internal static string ProcessInstanceListDescription_supervisedclosed { get { return ResourceManager.GetString("ProcessInstanceListDescription_supervisedclosed", resourceCulture); } }
        internal static string ProcessInstanceListDescription_supervisedinprogress { get { return ResourceManager.GetString("ProcessInstanceListDescription_supervisedinprogress", resourceCulture); } }
        internal static string ProcessInstanceListHtmlContentAssociatedDataDownloadACopy { get { return ResourceManager.GetString("ProcessInstanceListHtmlContentAssociatedDataDownloadACopy", resourceCulture); } }
        internal static string ProcessInstanceListHtmlContentAssociatedDataTitle { get { return ResourceManager.GetString("ProcessInstanceListHtmlContentAssociatedDataTitle", resourceCulture); } }
        internal static string ProcessInstanceListHtmlContentDescription { get { return ResourceManager.GetString("ProcessInstanceListHtmlContentDescription", resourceCulture); } }
        internal static string ProcessInstanceListHtmlContentLink { get { return ResourceManager.GetString("ProcessInstanceListHtmlContentLink", resourceCulture); } }
        internal static string ProcessInstanceListHtmlContentViewRequest { get { return ResourceManager.GetString("ProcessInstanceListHtmlContentViewRequest", resourceCulture); } }
        internal static string ProcessInstanceListStatus_N { get { return ResourceManager.GetString("ProcessInstanceListStatus_N", resourceCulture); } }
        internal static string ProcessInstanceListStatus_Y { get { return ResourceManager.GetString("ProcessInstanceListStatus_Y", resourceCulture); } }
        internal static string ProcessInstanceListTitle_closed { get { return ResourceManager.GetString("ProcessInstanceListTitle_closed", resourceCulture); } }
        internal static string ProcessInstanceListTitle_inprogress { get { return ResourceManager.GetString("ProcessInstanceListTitle_inprogress", resourceCulture); } }
        internal static string ProcessInstanceListTitle_search { get { return ResourceManager.GetString("ProcessInstanceListTitle_search", resourceCulture); } }
        internal static string ProcessInstanceListTitle_supervisedclosed { get { return ResourceManager.GetString("ProcessInstanceListTitle_supervisedclosed", resourceCulture); } }
        internal static string ProcessInstanceListTitle_supervisedinprogress { get { return ResourceManager.GetString("ProcessInstanceListTitle_supervisedinprogress", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorGlobalParticipantsRights { get { return ResourceManager.GetString("ProcessXPDLManagerErrorGlobalParticipantsRights", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorInsertingDataErrorDetails { get { return ResourceManager.GetString("ProcessXPDLManagerErrorInsertingDataErrorDetails", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorInsertingDataParametersOfTheSubprocess { get { return ResourceManager.GetString("ProcessXPDLManagerErrorInsertingDataParametersOfTheSubprocess", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorInsertingDataSubprocess { get { return ResourceManager.GetString("ProcessXPDLManagerErrorInsertingDataSubprocess", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorIsNotMatchingParametersForTheAction { get { return ResourceManager.GetString("ProcessXPDLManagerErrorIsNotMatchingParametersForTheAction", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorParticipantWasNotFoundForAdditionalNotification { get { return ResourceManager.GetString("ProcessXPDLManagerErrorParticipantWasNotFoundForAdditionalNotification", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorParticipantWasNotFoundForDataSecurity { get { return ResourceManager.GetString("ProcessXPDLManagerErrorParticipantWasNotFoundForDataSecurity", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorTheApplication { get { return ResourceManager.GetString("ProcessXPDLManagerErrorTheApplication", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorUsedByTheProcessWasNotFound { get { return ResourceManager.GetString("ProcessXPDLManagerErrorUsedByTheProcessWasNotFound", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorVersionNumberTaken { get { return ResourceManager.GetString("ProcessXPDLManagerErrorVersionNumberTaken", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorWasNotFoundOrIsUnavailable { get { return ResourceManager.GetString("ProcessXPDLManagerErrorWasNotFoundOrIsUnavailable", resourceCulture); } }
        internal static string ProcessXPDLManagerErrorXmlNotValidXPDL { get { return ResourceManager.GetString("ProcessXPDLManagerErrorXmlNotValidXPDL", resourceCulture); } }
        internal static string UserListDescription { get { return ResourceManager.GetString("UserListDescription", resourceCulture); } }
        internal static string UserListTitle { get { return ResourceManager.GetString("UserListTitle", resourceCulture); } }
        internal static string ViewListDescription { get { return ResourceManager.GetString("ViewListDescription", resourceCulture); } }
        internal static string ViewListQuery_ACTIVITY_BY_PROCESS_REPORTS { get { return ResourceManager.GetString("ViewListQuery_ACTIVITY_BY_PROCESS_REPORTS", resourceCulture); } }
        internal static string ViewListQuery_ACTIVITY_REAL_TIME_REPORTS { get { return ResourceManager.GetString("ViewListQuery_ACTIVITY_REAL_TIME_REPORTS", resourceCulture); } }
        internal static string ViewListQuery_ACTIVITY_REPORTS { get { return ResourceManager.GetString("ViewListQuery_ACTIVITY_REPORTS", resourceCulture); } }
        internal static string ViewListQuery_ADVANCED_SEARCH_LIST { get { return ResourceManager.GetString("ViewListQuery_ADVANCED_SEARCH_LIST", resourceCulture); } }
        internal static string ViewListQuery_DATA_LIST { get { return ResourceManager.GetString("ViewListQuery_DATA_LIST", resourceCulture); } }
        internal static string ViewListQuery_MANAGE_INSTANCE_LIST { get { return ResourceManager.GetString("ViewListQuery_MANAGE_INSTANCE_LIST", resourceCulture); } }
        internal static string ViewListTitle { get { return ResourceManager.GetString("ViewListTitle", resourceCulture); } }
    }

    #endregion
    /// <summary>
    /// ActivityInstanceListHeader class of the web service
    /// </summary>
    public class ActivityInstanceListHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the ProcessName of the header
        /// </summary>
        public string ProcessName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ProcessInstanceId of the header
        /// </summary>
        public int ProcessInstanceId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Process Mode of the header
        /// </summary>
        public string ProcessMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DelegateUsername of the header
        /// </summary>
        public string DelegateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Template of the header
        /// </summary>
        public string Template
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Show Data flag of the header
        /// </summary>
        public bool ShowData
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Data list of the header
        /// </summary>
        public string DataList
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Show process Instance Data flag of the header
        /// </summary>
        public bool ShowProcessInstanceData
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the SortOrder of the header
        /// </summary>
        public string SortOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Size of the header
        /// </summary>
        public int Size
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Page of the header
        /// </summary>
        public int Page
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the UTC of the header
        /// </summary>
        public bool Utc
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Impersonate UserName of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// CompleteActivityInstanceHeader class of the web service
    /// </summary>
    public class CompleteActivityInstanceHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the DelegateUsername of the header
        /// </summary>
        public string DelegateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Impersonate UserName of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// CompleteWebFormActivityInstanceHeader class of the web service
    /// </summary>
    public class CompleteWebFormActivityInstanceHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the DelegateUsername of the header
        /// </summary>
        public string DelegateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Impersonate UserName of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// GetActivityInstanceContextHeader class of the web service
    /// </summary>
    public class GetActivityInstanceContextHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the DelegateUsername of the header
        /// </summary>
        public string DelegateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Impersonate UserName of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// AssignActivityInstanceHeader class of the web service
    /// </summary>
    public class AssignActivityInstanceHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the Impersonate UserName of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DelegateUsername of the header
        /// </summary>
        public string DelegateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// CancelActivityInstanceAssignmentHeader of the web service
    /// </summary>
    public class CancelActivityInstanceAssignmentHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the Impersonate UserName of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DelegateUsername of the header
        /// </summary>
        public string DelegateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// ActivityInstanceAssignableUserListHeader class of the web service
    /// </summary>
    public class ActivityInstanceAssignableUserListHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the Name of the header
        /// </summary>
        public string Name
        {
            get;
            set; 
        }

        /// <summary>
        /// Gets or sets the UTC of the header
        /// </summary>
        public bool Utc
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Template of the header
        /// </summary>
        public string Template
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Impersonate UserName of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get; 
            set; 
        }        

        /// <summary>
        /// Gets or sets the DelegateUsername of the header
        /// </summary>
        public string DelegateUsername
        {
            get;
            set;
        }   
    }
    public class WorkflowApplicationHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the default application flag of the header
        /// </summary>
        public bool? DefaultApp { get; set; } = false;

        /// <summary>
        /// Gets or sets the replace if exists flag of the header
        /// </summary>
        public bool? ReplaceIfExists { get; set; } = false;

        /// <summary>
        /// Gets or sets the application id of the header
        /// </summary>
        public int? ApplicationId { get; set; } = -1;


    }
    /// <summary>
    /// ProcessInstanceCommentListHeader class of the web service
    /// </summary>
    public class ProcessInstanceCommentListHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the CommentNumber of the header
        /// </summary>
        public int CommentNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the delegate username of the header
        /// </summary>
        public string DelegateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Template of the header
        /// </summary>
        public string Template
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the SortBy of the header
        /// </summary>
        public string SortBy
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the SortOrder of the header
        /// </summary>
        public string SortOrder
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the UTC of the header
        /// </summary>
        public bool Utc
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the impersonate username of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// ProcessInstanceCommentHeader class of the web service
    /// </summary>
    public class ProcessInstanceCommentHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the delegate username of the header
        /// </summary>
        public string DelegateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Template of the header
        /// </summary>
        public string Template
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the UTC of the header
        /// </summary>
        public bool Utc
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the impersonate username of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// CommentListHeader class of the web service
    /// </summary>
    public class CommentListHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the delegate username of the header
        /// </summary>
        public string DelegateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Template of the header
        /// </summary>
        public string Template
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the SortBy of the header
        /// </summary>
        public string SortBy
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the SortOrder of the header
        /// </summary>
        public string SortOrder
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the Size of the header
        /// </summary>
        public int Size
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Page of the header
        /// </summary>
        public int Page
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the UTC of the header
        /// </summary>
        public bool Utc
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the impersonate username of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the comment posted since of the filter
        /// </summary>
        public DateTime PostedSince { get; set; } = DateTime.MinValue;
    }

    /// <summary>
    /// DelegationListHeader class of the web service
    /// </summary>
    public class DelegationListHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the process name of the header
        /// </summary>
        public string ProcessName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the process category code of the header
        /// </summary>
        public string ProcessCategory
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the show active flag of the header
        /// </summary>
        public bool ShowActive
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the UTC of the header
        /// </summary>
        public bool Utc
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the template name of the header
        /// </summary>
        public string Template
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the size of the header
        /// </summary>
        public int Size
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the page of the header
        /// </summary>
        public int Page
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the impersonate username of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// DelegateUserListHeader class of the web service
    /// </summary>
    public class DelegateUserListHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the name of the header
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the UTC of the header
        /// </summary>
        public bool Utc
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the template name of the header
        /// </summary>
        public string Template
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the size of the header
        /// </summary>
        public int Size
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the page of the header
        /// </summary>
        public int Page
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the impersonate username of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// AddDelegationHeader class of the web service
    /// </summary>
    public class AddDelegationHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the notify delegate flag of the header
        /// </summary>
        public bool NotifyDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the impersonate username of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the begin date of the filter
        /// </summary>
        public DateTime BeginDate { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Gets or sets the end date of the filter
        /// </summary>
        public DateTime EndDate { get; set; } = DateTime.MinValue;
    }

    /// <summary>
    /// UpdateDelegationHeader class of the web service
    /// </summary>
    public class UpdateDelegationHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the notify delegate flag of the header
        /// </summary>
        public bool NotifyDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the impersonate username of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the begin date of the filter
        /// </summary>
        public DateTime BeginDate { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Gets or sets the end date of the filter
        /// </summary>
        public DateTime EndDate { get; set; } = DateTime.MinValue;
    }


    /// <summary>
    /// DeleteDelegationHeader class of the web service
    /// </summary>
    public class DeleteDelegationHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the impersonate username of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }
    }

    /// <summary>
    /// NotifyDelegateUserHeader class of the web service
    /// </summary>
    public class NotifyDelegateUserHeader : SoapHeader
    {
        /// <summary>
        /// Gets or sets the impersonate username of the header
        /// </summary>
        public string ImpersonateUsername
        {
            get;
            set;
        }
    }
}
