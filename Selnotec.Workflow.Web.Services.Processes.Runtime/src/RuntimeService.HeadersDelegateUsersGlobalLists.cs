/*
 * Provides web methods that count delegations, list or count the users who can receive a
 * delegation, import and export global lists, and create groups. The delegation and delegate-user
 * methods read their options from the bound SOAP header when the request is a SOAP POST, and from
 * request parameters otherwise. They then build the caller's workflow identity, and switch to an
 * impersonated user only when the caller is in the allowed-users configuration. Every method
 * reloads the shared settings field through the web service controller first. Results come back
 * from manager classes as DataSets or Hashtables, which are counted or turned into XML, and
 * manager exceptions in the list and group methods become client-fault SoapExceptions.
 */
namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Security;
    using System;
    using System.Collections;
    using System.Data;
    using System.Globalization;
    using Selnotec.My;
    using Selnotec.My.Data;
    using Selnotec.My.Collections;
    using Selnotec.My.Globalization;
    using Selnotec.My.Text;
    using Selnotec.My.IO;
    using Selnotec.Workflow;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Processes.Design;
    using Selnotec.Workflow.Security;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Web.SessionState;
    using System.Windows.Forms;
    using System.IO;
    using System.Xml;
    using System.Text;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using Helper = Selnotec.Workflow.Web.Services.Helper;
    
    /// <summary>
    /// This interface is used by applications to interact with DalviVio while the groupware application is running.  This provides operations for processing activities (such as Claim, Complete), listing activities, processes and delegations, getting a process instance context information, and retrieving detailed information about current and archived activities.<br/><br/>In version 8, consider using the more modern API: <a href="/docs/developer-api.html">Developer API landing page</a>
    /// </summary>
    public partial class RuntimeService : WebService
    {
        /// <summary>
        /// Gets or sets the runtime service header.
        /// </summary>
        /// <value>
        /// <see cref="RuntimeServiceHeader"/> object.
        /// </value>
        public RuntimeServiceHeader RuntimeServiceHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the launchable process list header.
        /// </summary>
        /// <value>
        /// <see cref="LaunchableProcessListHeader"/> object.
        /// </value>
        public LaunchableProcessListHeader LaunchableProcessListHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the process instance list header.
        /// </summary>
        /// <value>
        /// <see cref="ProcessInstanceListHeader"/> object.
        /// </value>
        public ProcessInstanceListHeader ProcessInstanceListHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the activity instance list header.
        /// </summary>
        /// <value>
        /// <see cref="ActivityInstanceListHeader"/> object.
        /// </value>
        public ActivityInstanceListHeader ActivityInstanceListHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the delegation list header.
        /// </summary>
        /// <value>
        /// <see cref="DelegationListHeader"/> object.
        /// </value>
        public DelegationListHeader DelegationListHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the delegate user list header.
        /// </summary>
        /// <value>
        /// <see cref="DelegateUserListHeader"/> object.
        /// </value>
        public DelegateUserListHeader DelegateUserListHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the add delegation header.
        /// </summary>
        /// <value>
        /// <see cref="AddDelegationHeader"/> object.
        /// </value>
        public AddDelegationHeader AddDelegationHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the update delegation header.
        /// </summary>
        /// <value>
        /// <see cref="UpdateDelegationHeader"/> object.
        /// </value>
        public UpdateDelegationHeader UpdateDelegationHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the delete delegation header.
        /// </summary>
        /// <value>
        /// <see cref="DeleteDelegationHeader"/> object.
        /// </value>
        public DeleteDelegationHeader DeleteDelegationHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the notify delegate user header.
        /// </summary>
        /// <value>
        /// <see cref="NotifyDelegateUserHeader"/> object.
        /// </value>
        public NotifyDelegateUserHeader NotifyDelegateUserHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the view list header.
        /// </summary>
        /// <value>
        /// <see cref="ViewListHeader"/> object.
        /// </value>
        public ViewListHeader ViewListHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the complete activity instance header.
        /// </summary>
        /// <value>
        /// <see cref="CompleteActivityInstanceHeader"/> object.
        /// </value>
        public CompleteActivityInstanceHeader CompleteActivityInstanceHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the complete web form activity instance header.
        /// </summary>
        /// <value>
        /// <see cref="CompleteWebFormActivityInstanceHeader"/> object.
        /// </value>
        public CompleteWebFormActivityInstanceHeader CompleteWebFormActivityInstanceHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the activity instance context header.
        /// </summary>
        /// <value>
        /// <see cref="GetActivityInstanceContextHeader"/> object.
        /// </value>
        public GetActivityInstanceContextHeader GetActivityInstanceContextHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the process instance context header.
        /// </summary>
        /// <value>
        /// <see cref="GetProcessInstanceContextHeader"/> object.
        /// </value>
        public GetProcessInstanceContextHeader GetProcessInstanceContextHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the process instance form data header.
        /// </summary>
        /// <value>
        /// <see cref="GetProcessInstanceFormDataHeader"/> object.
        /// </value>
        public GetProcessInstanceFormDataHeader GetProcessInstanceFormDataHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the process instance comment list header.
        /// </summary>
        /// <value>
        /// <see cref="ProcessInstanceCommentListHeader"/> object.
        /// </value>
        public ProcessInstanceCommentListHeader ProcessInstanceCommentListHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the process instance comment header.
        /// </summary>
        /// <value>
        /// <see cref="ProcessInstanceCommentHeader"/> object.
        /// </value>
        public ProcessInstanceCommentHeader ProcessInstanceCommentHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the comment list header.
        /// </summary>
        /// <value>
        /// <see cref="CommentListHeader"/> object.
        /// </value>
        public CommentListHeader CommentListHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the portlet header.
        /// </summary>
        /// <value>
        /// <see cref="PortletHeader"/> object.
        /// </value>
        public PortletHeader PortletHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the start process header.
        /// </summary>
        /// <value>
        /// <see cref="StartProcessHeader"/> object.
        /// </value>
        public StartProcessHeader StartProcessHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the assign activity instance header.
        /// </summary>
        /// <value>
        /// <see cref="AssignActivityInstanceHeader"/> object.
        /// </value>
        public AssignActivityInstanceHeader AssignActivityInstanceHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the cancel activity instance assignment header.
        /// </summary>
        /// <value>
        /// <see cref="CancelActivityInstanceAssignmentHeader"/> object.
        /// </value>
        public CancelActivityInstanceAssignmentHeader CancelActivityInstanceAssignmentHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the cancel process instance header.
        /// </summary>
        /// <value>
        /// <see cref="CancelProcessInstanceHeader"/> object.
        /// </value>
        public CancelProcessInstanceHeader CancelProcessInstanceHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the activity instance assignable user list header.
        /// </summary>
        /// <value>
        /// <see cref="ActivityInstanceAssignableUserListHeader"/> object.
        /// </value>
        public ActivityInstanceAssignableUserListHeader ActivityInstanceAssignableUserListHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the user header.
        /// </summary>
        /// <value>
        /// <see cref="UserHeader"/> object.
        /// </value>
        public UserHeader UserHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the create process header.
        /// </summary>
        /// <value>
        /// <see cref="CreateProcessHeader"/> object.
        /// </value>
        public CreateProcessHeader CreateProcessHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the get process header.
        /// </summary>
        /// <value>
        /// <see cref="GetProcessHeader"/> object.
        /// </value>
        public GetProcessHeader GetProcessHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the global list header.
        /// </summary>
        /// <value>
        /// <see cref="GlobalListHeader"/> object.
        /// </value>
        public GlobalListHeader GlobalListHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the workflow application header.
        /// </summary>
        /// <value>
        /// <see cref="WorkflowApplicationHeader"/> object.
        /// </value>
        public WorkflowApplicationHeader WorkflowApplicationHeader
        { get; set; }
        
        /// <summary>
        /// Gets or sets the participant header.
        /// </summary>
        /// <value>
        /// <see cref="ParticipantHeader"/> object.
        /// </value>
        public ParticipantHeader ParticipantHeader
        { get; set; }

        /// <summary>
        /// Gets or sets the group header.
        /// </summary>
        /// <value>
        /// <see cref="GroupHeader"/> object.
        /// </value>
        public GroupHeader GroupHeader
        { get; set; }

        #region Web Methods

        
        /// <summary>
        /// Returns the number of delegations. Note: Does not support multi-delegations in version 8. Use GraphQL or Webhooks API instead.
        /// </summary>
        /// <returns>
        /// Number of delegations matching the specified criteria.
        /// </returns>
        [WebMethod(Description = @"Returns the number of delegations. Note: Does not support multi-delegations in version 8. Use GraphQL or Webhooks API instead.")]
        [SoapHeader("DelegationListHeader")]
        public int GetDelegationListCount()
        {
            //Local variables
#region Local Variabiles

            String processName = null;
            // Defaults used when the caller supplies no filter: no category name, all delegations
            // rather than only active ones, and no process or category identifier.
            String processCategory = null;
            Boolean showActive = false;
            // Stays -1 unless a process name is given and resolves, and is passed unchanged to the
            // delegation query; categoryId follows the same rule for a category name.
            Int32 processId = -1;
            Int32 categoryId = -1;
            String impersonateUsername = null;

            // The request's HTTP verb decides where the options come from. A verb other than POST
            // or GET matches no case, so every option keeps its default.
            String httpMethod = HttpContext.Current.Request.HttpMethod;
            switch (httpMethod)
            {
                case "POST":
                case "GET":
                    // A POST counts as SOAP when it has a non-empty SOAPAction header or a content
                    // type containing application/soap+xml. Options then come from the SOAP
                    // header, and any other request reads them from the query string or form via
                    // Request[...].
                    if (httpMethod == "POST" && (!String.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
                    {
                        // The header is null when the SOAP message did not include it, in which
                        // case the defaults above remain.
                        if (DelegationListHeader != null)
                        {
                            processName = DelegationListHeader.ProcessName;
                            processCategory = DelegationListHeader.ProcessCategory;
                            showActive = DelegationListHeader.ShowActive;
                            impersonateUsername = DelegationListHeader.ImpersonateUsername;
                        }
                    }
                    else
                    {
                        // An absent parameter yields null, which later means "no filter" because
                        // both names are tested with String.IsNullOrEmpty.
                        processName = HttpContext.Current.Request["processName"];
                        processCategory = HttpContext.Current.Request["processCategory"];
                        // An empty or missing showActive leaves the default false. Otherwise the
                        // lowercase comparison accepts any casing of true or false, such as "True"
                        // or "FALSE", and rejects everything else.
                        if (!String.IsNullOrEmpty(HttpContext.Current.Request["showActive"]))
                        {
                            switch (HttpContext.Current.Request["showActive"].ToLower())
                            {
                                case "false":
                                    break;
                                case "true":
                                    showActive = true;
                                    break;
                                // Any other text, for example "yes" or "1", fails the call as a
                                // client fault instead of silently falling back to false.
                                default:
                                    throw new SoapException(@"The specified show active flag '" + HttpContext.Current.Request["showActive"] + @"' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                            }
                        }
                        impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    }
                    break;
            }

            WorkflowUserIdentity currentUserIdentity;
            KeyedList sortExpressions;
            String processIdties;
            DataSet dataSet;
#endregion
            // Refreshes the shared settings field so the delegation switch below reflects the
            // current configuration.
            settings = myWebServiceController.LoadSettings();
            // Starts from the authenticated caller's identity, which is used unless impersonation
            // applies.
            currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            // Impersonation needs both conditions: the caller must be in AllowedUsersConfig and
            // must supply a non-empty username. A name sent by any other caller is ignored, and
            // the call runs as that caller.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !String.IsNullOrEmpty(impersonateUsername))
            {
                currentUserIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                // An impersonated name that does not resolve to a known user fails the call rather
                // than continuing with an unidentified identity.
                if (!currentUserIdentity.IsIdentified)
                {
                    throw new SoapException(@"Security: Impersonate username '" + impersonateUsername + @"' does not exist.", SoapException.ClientFaultCode);
                }
            }
            // Delegation must be enabled in the settings. This is checked after the identity is
            // built, so an unknown impersonation name is reported first.
            if (!settings.PortalEnableDelegation)
            {
                throw new SoapException(@"The service you are trying to reach is disabled [DELEGATION_SERVICE_IS_DISABLED].", SoapException.ClientFaultCode);
            }
            // A process filter is resolved to the identifier of the process's latest version, and
            // the effective user must be a member of that process.
            if (!String.IsNullOrEmpty(processName))
            {
                // GetLastVersionProcessIdentifier returns -1 when no process has this name, which
                // the check below turns into a client fault.
                processId = new RequestsListManager(
                    myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings,
                    myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi).GetLastVersionProcessIdentifier(processName, null);
                if (processId != -1)
                {
                    if (!currentUserIdentity.IsMemberOfProcess(processId))
                    {
                        throw new SoapException(@"Security: You are not a valid member of the specified process '" + processName + @"'.", SoapException.ClientFaultCode);
                    }
                }
                else
                {
                    throw new SoapException(@"The specified process name '" + processName + @"' is not a valid process in DalviVio.", SoapException.ClientFaultCode);
                }
            }
            // The query takes a sort order, here process name ascending. Sorting does not change
            // how many rows come back, so the count is unaffected.
            sortExpressions = new KeyedList { { @"PNAME", @"ASC" } };
            if (!String.IsNullOrEmpty(processCategory))
            {
                // Category names map to an identifier, and -1 means the name is unknown.
                categoryId = new NewRequestsManager(
                    myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings,
                    myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi).GetCategoryIdByName(processCategory);
                if (categoryId == -1)
                {
                    throw new SoapException(@"The specified process category '" + processCategory + @"' is not a valid category in DalviVio.", SoapException.ClientFaultCode);
                }
            }
            // The effective user's participant process keys are joined with commas, so keys 3 and
            // 7 give "3,7". With no participations the string "-1" is passed instead of an empty
            // list.
            processIdties = currentUserIdentity.ProcessesAsParticipant.Count > 0 ? StringsHelper.Join(@",", currentUserIdentity.ProcessesAsParticipant.Keys) : @"-1";
            // Passes the user id, the optional process and category ids, a flag telling whether a
            // category name was supplied, and "Y" or null for the active filter. Null here means
            // no active-only restriction.
            dataSet = new DelegationsManager(
                    myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings,
                    myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi).
                GetDelegations(currentUserIdentity.UserId, processId, categoryId, sortExpressions, !String.IsNullOrEmpty(processCategory), showActive ? @"Y" : null, processIdties, 0, 0);
            // The result is the row count of the DELEGATION table. The DataSet is disposed before
            // returning, so its data is not used after this point.
            Int32 resultCount = dataSet.Tables[@"DELEGATION"].Rows.Count;
            dataSet.Dispose();
            return resultCount;
        }
        
        /// <summary>
        /// Returns a list of delegatee users.
        /// </summary>
        /// <returns>
        /// List of users in XML format.
        /// </returns>
        [WebMethod(Description = @"Returns a list of delegatee users.")]
        [SoapHeader("DelegateUserListHeader")]
        public XmlNode GetDelegateUserList()
        {
            //Local variables
#region Local Variabiles

            String nameFilter = null;
            // Without a template the response uses the built-in RSS layout. Paging defaults to
            // 1000 rows per page on page 1.
            String template = null;
            Int32 size = 1000;
            Int32 page = 1;
            // When false, timestamps are shown in the user's time zone and culture; when true,
            // they are formatted as UTC.
            Boolean utc = false;

            // Set only when no template name is supplied, and it selects the built-in RSS output.
            Boolean isDefaultFormat = false;
            String templateFilename = null;
            String impersonateUsername = null;

            String httpMethod = HttpContext.Current.Request.HttpMethod;
            switch (httpMethod)
            {
                case "POST":
                case "GET":
                    // Same SOAP-or-parameters rule as in GetDelegationListCount. Here the header
                    // also carries the paging, template and UTC options.
                    if (httpMethod == "POST" && (!String.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
                    {
                        // A missing header keeps the defaults, including size 1000 and page 1.
                        if (DelegateUserListHeader != null)
                        {
                            nameFilter = DelegateUserListHeader.Name;
                            template = DelegateUserListHeader.Template;
                            size = DelegateUserListHeader.Size;
                            page = DelegateUserListHeader.Page;
                            utc = DelegateUserListHeader.Utc;
                            impersonateUsername = DelegateUserListHeader.ImpersonateUsername;
                        }
                    }
                    else
                    {
                        nameFilter = HttpContext.Current.Request["name"];
                        template = HttpContext.Current.Request["template"];
                        // An empty or missing size keeps 1000. Text that does not parse as an
                        // Int32, such as "ten", fails the call. "25" gives size 25.
                        if (!String.IsNullOrEmpty(HttpContext.Current.Request["size"]) && !Int32.TryParse(HttpContext.Current.Request["size"], out size))
                        {
                            throw new SoapException(@"The specified page size '" + HttpContext.Current.Request["size"] + @"' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
                        }
                        // Page numbers are parsed the same way. A value such as "0" parses, but it
                        // is rejected by the range check below.
                        if (!String.IsNullOrEmpty(HttpContext.Current.Request["page"]) && !Int32.TryParse(HttpContext.Current.Request["page"], out page))
                        {
                            throw new SoapException(@"The specified page number '" + HttpContext.Current.Request["page"] + @"' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
                        }
                        // Accepts true or false in any casing, like showActive above, and rejects
                        // any other value.
                        if (!String.IsNullOrEmpty(HttpContext.Current.Request["utc"]))
                        {
                            switch (HttpContext.Current.Request["utc"].ToLower())
                            {
                                case "false":
                                    break;
                                case "true":
                                    utc = true;
                                    break;
                                default:
                                    throw new SoapException(@"The specified UTC flag '" + HttpContext.Current.Request["utc"] + @"' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                            }
                        }
                        impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    }
                    break;
            }
            // These range checks run after either source is read, so they also apply to values
            // from the SOAP header. A size of 0 is allowed, but negative sizes are not.
            if (size < 0)
            {
                throw new SoapException(@"The specified page size '" + size + @"' is invalid. The value must be greater or equal to 0.", SoapException.ClientFaultCode);
            }
            // Pages are numbered from 1, so page 0 or a negative page is rejected.
            if (page < 1)
            {
                throw new SoapException(@"The specified page number '" + page + @"' is invalid. The value must be greater or equal to 1.", SoapException.ClientFaultCode);
            }

            WorkflowUserIdentity currentUserIdentity;
            String languageCode;
            CultureInfo cultureInfo;
            TimeZoneInformation timeZoneInformation;
            DataSet dataSet;
            XmlDocument xmlDocument;
            KeyedList attributes;
#endregion
            settings = myWebServiceController.LoadSettings();
            currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !String.IsNullOrEmpty(impersonateUsername))
            {
                currentUserIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (!currentUserIdentity.IsIdentified)
                {
                    throw new SoapException(@"Security: Impersonate username '" + impersonateUsername + @"' does not exist.", SoapException.ClientFaultCode);
                }
            }
            // The effective user's language drives the labels, the culture used for dates, and the
            // language element in the output.
            languageCode = GetUserLanguage(currentUserIdentity);
            // CreateSpecificCulture turns a neutral code into a specific culture, for example "fr"
            // into fr-FR, and throws if the code is not a known culture.
            cultureInfo = CultureInfo.CreateSpecificCulture(languageCode);
            // Falls back to the default time zone when the user's zone id does not resolve, so
            // timeZoneInformation is never null below.
            timeZoneInformation = TimeZoneInformation.GetTimeZone(currentUserIdentity.TimeZoneId) ?? TimeZoneInformation.GetDefaultTimeZone();
            // Unlike GetDelegationListCount, the delegation switch here is checked after language
            // and time zone are resolved.
            if (!settings.PortalEnableDelegation)
            {
                throw new SoapException(@"The service you are trying to reach is disabled [DELEGATION_SERVICE_IS_DISABLED].", SoapException.ClientFaultCode);
            }
            // A template name must resolve to an existing file under App_Data. A null resolution
            // or a missing file fails the call.
            if (!String.IsNullOrEmpty(template))
            {
                templateFilename = ResolveTemplatePath(Server.MapPath(@"~/App_Data"), template);
                if (templateFilename == null || !File.Exists(templateFilename))
                {
                    throw new SoapException(@"The specified template '" + template + @"' does not exists.", SoapException.ClientFaultCode);
                }
            }
            else
            {
                // With no template the built-in RSS format is produced, and templateFilename stays
                // null.
                isDefaultFormat = true;
            }
            // Loads one page of users matching the name filter for the effective user. The page
            // and size values have already been checked.
            dataSet = new DelegationsManager(
                    myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings,
                    myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi).
                GetUsers(nameFilter, String.Empty, currentUserIdentity.UserId, true, page, size);
            xmlDocument = new XmlDocument();
            // Attribute list for the root rss element. The template branch does not use it.
            attributes = new KeyedList();
            if (isDefaultFormat)
            {
                // Namespace URI bound to the wfg prefix. It qualifies the extension elements at
                // channel and item level.
                String wfgNamespace = @"http://www.dalvivio.com/xsd/rss/schema-v1-0.xsd";
                attributes.Add(@"version", @"2.0");
                attributes.Add(@"xmlns:wfg", wfgNamespace);
                // Builds rss/channel with a localized title and description, a publication date,
                // the language, and wfg elements for the user's time zone and server version.
                XmlNode rssElement = Helper.AddXmlElement(xmlDocument, xmlDocument, @"rss", String.Empty, attributes);
                XmlNode channelElement = Helper.AddXmlElement(xmlDocument, rssElement, "channel", String.Empty, null);
                Helper.AddXmlElement(xmlDocument, channelElement, "title", GetLabel(languageCode, "DelegateUserListTitle"), null);
                Helper.AddXmlElement(xmlDocument, channelElement, "description", GetLabel(languageCode, "DelegateUserListDescription"), null);
                // The timestamp is either converted to the user's zone and formatted with the
                // user's culture, or formatted by Helper.FormatDateTimeToUtc when utc is set.
                Helper.AddXmlElement(xmlDocument, channelElement, "pubDate", !utc ? timeZoneInformation.ToLocalTime(DateTime.UtcNow).ToString(cultureInfo) : Helper.FormatDateTimeToUtc(DateTime.UtcNow), null);
                Helper.AddXmlElement(xmlDocument, channelElement, "language", languageCode, null);
                Helper.AddXmlElement(xmlDocument, channelElement, "wfg", "userTimeZoneId", wfgNamespace, timeZoneInformation.Identifier.ToString(), null);
                Helper.AddXmlElement(xmlDocument, channelElement, "wfg", "userTimeZoneName", wfgNamespace, timeZoneInformation.DisplayName, null);
                Helper.AddXmlElement(xmlDocument, channelElement, "wfg", "DalviVioServerVersion", wfgNamespace, GetDalviVioVersion(), null);
                // Iterates the DefaultView of the USERS table, so rows appear in the view's order.
                // Each row becomes one item element.
                DataView dataView = dataSet.Tables[@"USERS"].DefaultView;
                IEnumerator enumerator = dataView.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DataRowView dataRowView = (DataRowView)enumerator.Current;
                    XmlNode itemNode = Helper.AddXmlElement(xmlDocument, channelElement, "item", String.Empty, null);
                    // A missing USER_ID is written as -1. The id is written both as the item guid
                    // and as wfg:userId.
                    Helper.AddXmlElement(xmlDocument, itemNode, "guid", DataAccess.GetInt32FieldValue(dataRowView, @"USER_ID", -1).ToString(), null);
                    // The title is the first name, the upper-cased last name, and the username in
                    // parentheses. First "First", last "Last" and username "user1" give "First
                    // LAST (user1)". Missing fields become empty strings.
                    Helper.AddXmlElement(xmlDocument, itemNode, "title", DataAccess.GetStringFieldValue(dataRowView, @"USER_FIRSTNAME", String.Empty) + @" " + DataAccess.GetStringFieldValue(dataRowView, @"USER_LASTNAME", String.Empty).ToUpper() + @" (" + DataAccess.GetStringFieldValue(dataRowView, @"USER_USERNAME", String.Empty) + @")", null);
                    // RSS description carries the email, and category carries the department. The
                    // same values are repeated as wfg elements below.
                    Helper.AddXmlElement(xmlDocument, itemNode, "description", DataAccess.GetStringFieldValue(dataRowView, @"USER_EMAIL", String.Empty), null);
                    Helper.AddXmlElement(xmlDocument, itemNode, "category", DataAccess.GetStringFieldValue(dataRowView, @"USER_DEPARTMENT", String.Empty), null);
                    // The wfg elements expose every field separately, without the formatting
                    // applied to the title.
                    Helper.AddXmlElement(xmlDocument, itemNode, "wfg", "userId", wfgNamespace, DataAccess.GetInt32FieldValue(dataRowView, @"USER_ID", -1).ToString(), null);
                    Helper.AddXmlElement(xmlDocument, itemNode, "wfg", "userUsername", wfgNamespace, DataAccess.GetStringFieldValue(dataRowView, @"USER_USERNAME", String.Empty), null);
                    Helper.AddXmlElement(xmlDocument, itemNode, "wfg", "userFirstName", wfgNamespace, DataAccess.GetStringFieldValue(dataRowView, @"USER_FIRSTNAME", String.Empty), null);
                    Helper.AddXmlElement(xmlDocument, itemNode, "wfg", "userLastName", wfgNamespace, DataAccess.GetStringFieldValue(dataRowView, @"USER_LASTNAME", String.Empty), null);
                    Helper.AddXmlElement(xmlDocument, itemNode, "wfg", "userEmail", wfgNamespace, DataAccess.GetStringFieldValue(dataRowView, @"USER_EMAIL", String.Empty), null);
                    Helper.AddXmlElement(xmlDocument, itemNode, "wfg", "userCompany", wfgNamespace, DataAccess.GetStringFieldValue(dataRowView, @"USER_COMPANY", String.Empty), null);
                    Helper.AddXmlElement(xmlDocument, itemNode, "wfg", "userDepartment", wfgNamespace, DataAccess.GetStringFieldValue(dataRowView, @"USER_DEPARTMENT", String.Empty), null);
                }
                // Only the view is disposed here. The DataSet itself is disposed after both
                // branches.
                dataView.Dispose();
            }
            else
            {
                // Named values the template can reference. The labels are localized with the
                // user's language.
                Hashtable namedReferences = new Hashtable
                {
                    {@"LIST_TITLE", GetLabel(languageCode, @"DelegateUserListTitle")},
                    {@"LIST_DESC", GetLabel(languageCode, @"DelegateUserListDescription")}
                };
                // One timestamp is captured so that date, time and date-time all describe the same
                // instant.
                DateTime utcTimestamp = DateTime.UtcNow;
                // Local mode uses the culture's short date and long time patterns after converting
                // to the user's zone. UTC mode uses fixed yyyy-MM-dd and HH:mm:ss formats.
                namedReferences.Add(@"SYSTEM_DATE", !utc ? timeZoneInformation.ToLocalTime(utcTimestamp).ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo) : utcTimestamp.ToString(@"yyyy-MM-dd"));
                namedReferences.Add(@"SYSTEM_TIME", !utc ? timeZoneInformation.ToLocalTime(utcTimestamp).ToString(cultureInfo.DateTimeFormat.LongTimePattern, cultureInfo) : utcTimestamp.ToString(@"HH:mm:ss"));
                // The full date-time uses the culture's default format, or
                // Helper.FormatDateTimeToUtc in UTC mode, matching the RSS pubDate.
                namedReferences.Add(@"SYSTEM_DATETIME", !utc ? timeZoneInformation.ToLocalTime(utcTimestamp).ToString(cultureInfo) : Helper.FormatDateTimeToUtc(utcTimestamp));
                namedReferences.Add(@"USER_LANGUAGE", languageCode);
                namedReferences.Add(@"USER_TIME_ZONE_ID", timeZoneInformation.Identifier.ToString());
                namedReferences.Add(@"USER_TIME_ZONE_NAME", timeZoneInformation.DisplayName);
                namedReferences.Add(@"DALVIVIO_SERVER_VERSION", GetDalviVioVersion());
                // Every string column of every user row is HTML-encoded in place before it is
                // handed to the template.
                foreach (DataRow dataRow in dataSet.Tables[@"USERS"].Rows)
                {
                    foreach (DataColumn column in dataSet.Tables[@"USERS"].Columns)
                    {
                        if (column.DataType == Type.GetType(@"System.String"))
                        {
                            // Encoding turns characters such as <, > and & into entities. Without
                            // it, a user value containing them could make the generated text fail
                            // to load as XML below.
                            dataRow[column.ColumnName] = Server.HtmlEncode(dataRow[column.ColumnName].ToString());
                        }
                    }
                }
                // The whole DataSet is exposed to the template under DELEGATE_USER_ITEM, the same
                // key passed to the template builder.
                namedReferences.Add(@"DELEGATE_USER_ITEM", dataSet);
                try
                {
                    // The template is read as UTF-8 and filled from namedReferences using marker
                    // formats whose {0} takes a name. For example, LIST_TITLE gives
                    // <WF_LIST_TITLE>. The language, time zone id and utc flag are passed along,
                    // and the result must parse as XML.
                    xmlDocument.LoadXml(Helper.BuildWsContentFromTemplate(templateFilename, Encoding.UTF8, namedReferences, @"DELEGATE_USER_ITEM", @"<WF_{0}>", @"</WF_{0}>", languageCode, currentUserIdentity.TimeZoneId, utc));
                }
                catch (Exception exc)
                {
                    // Any failure while building or parsing the template output is reported as a
                    // client fault, with the original exception kept as the inner exception.
                    throw new SoapException(@"An error occurred while loading the XML response template.", SoapException.ClientFaultCode, exc);
                }
            }
            // Disposed in both branches. The returned XML does not reference the DataSet.
            dataSet.Dispose();
            // Returns the root element: rss in the default format, or whatever root the template
            // produces.
            return xmlDocument.DocumentElement;
        }
        
        /// <summary>
        /// Returns the number of delegatee users.
        /// </summary>
        /// <returns>
        /// Number of users matching the specified criteria.
        /// </returns>
        [WebMethod(Description = @"Returns the number of delegatee users.")]
        [SoapHeader("DelegateUserListHeader")]
        public Int32 GetDelegateUserListCount()
        {
            //Local variables
#region Local Variabiles

            String nameFilter = null;
            // Only the name filter and impersonation are read. Template, paging and UTC options in
            // the same header are ignored here.
            String impersonateUsername = null;

            String httpMethod = HttpContext.Current.Request.HttpMethod;
            // Same SOAP-or-parameters rule as GetDelegateUserList, reading only name and
            // impersonateusername.
            switch (httpMethod)
            {
                case "POST":
                case "GET":
                    if (httpMethod == "POST" && (!String.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
                    {
                        if (DelegateUserListHeader != null)
                        {
                            nameFilter = DelegateUserListHeader.Name;
                            impersonateUsername = DelegateUserListHeader.ImpersonateUsername;
                        }
                    }
                    else
                    {
                        nameFilter = HttpContext.Current.Request["name"];
                        impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    }
                    break;
            }

            WorkflowUserIdentity userIdentity;
            DataSet dataSet;
#endregion
            // Settings are refreshed, and the delegation switch is checked before any identity is
            // built, so a disabled service fails even for an unknown impersonation name.
            settings = myWebServiceController.LoadSettings();
            if (!settings.PortalEnableDelegation)
            {
                throw new SoapException(@"The service you are trying to reach is disabled [DELEGATION_SERVICE_IS_DISABLED].", SoapException.ClientFaultCode);
            }
            // Identity and impersonation follow the same rule as the other delegation methods:
            // only allowed users may impersonate, and the name must resolve.
            userIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !String.IsNullOrEmpty(impersonateUsername))
            {
                userIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (!userIdentity.IsIdentified)
                {
                    throw new SoapException(@"Security: Impersonate username '" + impersonateUsername + @"' does not exist.", SoapException.ClientFaultCode);
                }
            }
            // This GetUsers overload takes no page or size arguments, so the count is the row
            // count of whatever set it returns, not of one page.
            dataSet = new DelegationsManager(
                    myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings,
                    myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi).
                GetUsers(nameFilter, String.Empty, userIdentity.UserId);
            // The DataSet is disposed right after counting, and only the integer leaves the
            // method.
            Int32 resultCount = dataSet.Tables[@"USERS"].Rows.Count;
            dataSet.Dispose();
            return resultCount;
        }
        #region Global List WebServices

        /// <summary>
        /// Creates a global list
        /// </summary>
        /// <param name="listDefinition">XML document that defines the structure of the global list</param>
        /// <returns>ID of the global list created</returns>
        /// <exception cref="SoapException">
        /// <para>If an error occured</para>
        /// </exception>
        /// <remarks>This method imports a global list based on the XML schema xsd\Metadata.DalviVio.Lists.xsd</remarks>
        [WebMethod(Description = @"Creates a global list")]
        [SoapHeader("GlobalListHeader")]
        public int CreateGlobalList(string listDefinition)
        {
            // Inputs for the list import are passed to ListsManager as named entries in this
            // Hashtable.
            Hashtable hashtable = new Hashtable();
            WfgList wfgList;
            // Operation name handed to the import wrapper together with the inputs.
            string operation = "IMPORT";

            hashtable["listDefinition"] = listDefinition;
            // Optional values come from GlobalListHeader, with defaults of -1 for the list id,
            // null for the name, and false for replace-if-exists.
            hashtable["listId"] = GetWebMethodOptionalParameterIntValue("ListId", this.GlobalListHeader, -1);
            hashtable["listName"] = GetWebMethodOptionalParameterStringValue("ListName", this.GlobalListHeader, null);
            hashtable["replaceIfExists"] = GetWebMethodOptionalParameterBoolValue("ReplaceIfExists", this.GlobalListHeader, false);
            // Settings are loaded before ListsManager is built, because its DataAccess uses the
            // settings' provider name and connection string.
            settings = myWebServiceController.LoadSettings();
            // This ListsManager also gets the controller's connection strings and provider names,
            // which GetGlobalList's instance does not receive.
            ListsManager listsManager = new ListsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString), myWebServiceController.DalviVioConnectionStrings, myWebServiceController.DalviVioProviderNames);
            // Only users in AllowedUsersConfig may import lists. This is checked after the manager
            // is constructed but before any import work.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
                throw new SoapException(@"Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            // The caller's own identity is passed to the import. There is no impersonation option
            // in this method.
            WorkflowUserIdentity currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            hashtable["currentUserIdentity"] = currentUserIdentity;
            // Any exception from the import becomes a client fault carrying only the exception's
            // message.
            try
            {
                wfgList = listsManager.ImportGlobalListWrapper(hashtable, operation);
            }
            catch (Exception ex)
            {
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }
            // Returns the identifier of the list object produced by the import.
            return wfgList.IdList;
        }

        /// <summary>
        /// Gets a global list
        /// </summary>
        /// <param name="listName">Name of the global list</param>
        /// <param name="filterFields">Filter the returned fields of the global list.
        /// Ex: DATA_ID,DATA_EMPLOYEE</param>
        /// <returns>Global list</returns>
        /// <exception cref="SoapException">
        /// <para>If an error occured</para>
        /// </exception>
        /// <remarks>This method refrence the schema xsd\Metadata.DalviVio.Lists.xsd</remarks>
        [WebMethod(Description = @"Gets a global list")]
        [SoapHeader("GlobalListHeader")]
        public string GetGlobalList(string listName, string filterFields)
        {
            // Export inputs are the list id from the header (default -1), the requested list name,
            // and the comma-separated field filter such as DATA_ID,DATA_EMPLOYEE.
            Hashtable hashtable = new Hashtable();
            hashtable["listId"] = GetWebMethodOptionalParameterIntValue("ListId", this.GlobalListHeader, -1);
            hashtable["filterFields"] = filterFields;
            hashtable["listName"] = listName;
            settings = myWebServiceController.LoadSettings();
            // Built from the settings' database only, without the controller's connection lists
            // used by CreateGlobalList.
            ListsManager listsManager = new ListsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));
            // Exporting also requires the caller to be in AllowedUsersConfig.
            if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
                throw new SoapException(@"Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
            WorkflowUserIdentity currentUserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            hashtable["currentUserIdentity"] = currentUserIdentity;
            Hashtable output;
            try
            {
                // The export returns a Hashtable, and the list XML is read from its listDefinition
                // entry.
                output = listsManager.ExportGlobalListWrapper(hashtable);
            }
            catch (Exception ex)
            {
                // Export failures are reported as client faults carrying the exception message.
                throw new SoapException(ex.Message, SoapException.ClientFaultCode);
            }
            // Convert.ToString turns a missing or null listDefinition entry into an empty string,
            // so the method never returns null from here.
            string listDefinition = Convert.ToString(output["listDefinition"]);
            return listDefinition;
        }

        #region Group

        /// <summary>
        /// Create a new group
        /// </summary>
        /// <param name="groupDefinition">Xml document conforming to Group.xsd which contains the structure of the group</param>
        [WebMethod(Description = @"Create a new group")]
        [SoapHeader("GroupHeader")]
        public Int32 CreateGroup(String groupDefinition)
        {
            Int32 groupId;
            // The optional header flags are unwrapped with .Value. Replace-if-exists defaults to
            // false, and ignore-missing-associations defaults to true.
            Boolean replaceGroupIfExists = GetWebMethodOptionalParameterBoolValue("ReplaceIfExists", this.GroupHeader, false).Value;
            Boolean ignoreMissingAssociations = GetWebMethodOptionalParameterBoolValue("IgnoreMissingAssociations", this.GroupHeader, true).Value;
            // Settings are needed for the database provider and connection string used to create
            // the group.
            this.settings = myWebServiceController.LoadSettings();

            // Group creation requires two checks: the caller must be in AllowedUsersConfig, and
            // that caller's workflow identity must be an administrator. Either failure produces a
            // client fault.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                WorkflowUserIdentity currentuserIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (!currentuserIdentity.IsAdministrator)
                    throw new SoapException(@"Security error: User does not have the required privileges.", SoapException.ClientFaultCode);
            }
            else
                throw new SoapException(@"Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);

            // The group XML is passed to the directory manager under the groupDefinition key.
            Hashtable input = new Hashtable
            {                
                ["groupDefinition"] = groupDefinition
            };

            // Group creation runs with the two flags read above.
            try
            {
                groupId = new Selnotec.Workflow.Directories.DirectoriesManager(settings.DatabaseProviderName, settings.DatabaseConnectionString).CreateGroupWithBusinessLogic(input, replaceGroupIfExists, ignoreMissingAssociations);
            }
            catch (Exception ex)
            {
                // Here the fault text is the exception's full ToString output, not only its
                // message as in the list methods.
                throw new SoapException(ex.ToString(), SoapException.ClientFaultCode);
            }

            // Returns the group identifier produced by CreateGroupWithBusinessLogic.
            return groupId;
        }
        #endregion   
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimeService"/> class.
        /// </summary>
        public RuntimeService()
        {
            // Each service instance gets its own label list and controller. The web methods call
            // myWebServiceController for settings and identity, so it has to exist before any
            // method runs.
            labelList = new KeyedList();
            myWebServiceController = new WebServiceController();
        }

        #endregion
    }
}
