/*
 * Answers a web-service call with a list of workflow requests of one of five kinds: the caller's
 * own requests in progress or closed, requests supervised in progress or closed, or a single
 * request searched by identifier. Parameters come from a SOAP header when the call is SOAP, and
 * from query-string or form fields when it is plain GET or POST. They are then validated, and the
 * caller is resolved, possibly through impersonation or delegation. Access rules are turned into
 * filter criteria and the rows are fetched. The rows are rendered either as an RSS 2.0 document
 * with extra namespaced elements or by merging them into an XML template file from App_Data.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Web;
using System.Data;
using Selnotec;
using Selnotec.Security;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Engine;
using ProcessesManager = Selnotec.Workflow.Engine.ProcessesManager;
using Selnotec.Workflow.Processes;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Web.Services;
namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
public partial class RuntimeService : System.Web.Services.WebService
{
    
    #region RequestsList
    /// <summary>
    /// Gets the list of requests in progress, closed, to supervise in progress, to supervise closed or searched by identifier with additional data according to the query criteria.
    /// To get the list in RSS version 2.0 standard format, the template to apply on the response should not be specified.
    /// REST Url Sample 1: http://[server]/DalviVio/Services/RuntimeService.asmx/GetProcessInstanceList?query=InProgress
    /// REST Url Sample 2: http://[server]/DalviVio/Services/RuntimeService.asmx/GetProcessInstanceList?query=Search&template=SearchTemplate.xml
    /// SOAP Request Header Sample: <ProcessInstanceListHeader soapAction="true">
    ///     <Username>john.doe</Username>
    ///     <Password>john.doe</Password>
    ///     <ProcessName>Leave.Request</ProcessName>
    ///     <ProcessMode>All</ProcessMode>
    ///     <DelegateUsername></DelegateUsername>
    ///     <Template></Template>
    ///     <ShowData>True</ShowData>
    ///     <Size>100</Size>
    ///     <Page>1</Page>
    ///     <Utc>False</Utc>
    /// </ProcessInstanceListHeader>
    /// </summary>
    /// <param name="query">The query criteria to get the types of request ("InProgress", "Closed", "SupervisedInProgress", "SupervisedClosed" or "Search").</param>
    /// <returns>The requests list.</returns>
    [WebMethod(Description="Returns a list of requests.")]
    [SoapHeader("ProcessInstanceListHeader")]
    public XmlNode GetProcessInstanceList(string query)
    {
		string processName = null;
        string processMode = null;
        string delegateUsername = null;
        string template = null;
        string templatePath = null;
        string filter = null;
        // Defaults used when the caller sends no size or page: up to 1000 rows on page 1.
        int pageSize = 1000;
        int pageNumber = 1;
        int processInstanceId = 0;
        // Associated request data is included unless the caller turns it off, or unless the chosen
        // template has no place to put it.
        bool bShowData = true;
        bool bUtc = false;
        string sDataList = null;
        List<string> macros = new List<string>();
        // Left unassigned here; the delegation branch below assigns it in every path that does not
        // throw, so the compiler accepts its later use.
        int userId;
        // Stays -1 unless a process name is given, or a search resolves an instance to its
        // process.
        int processId = -1;
        bool bDelegationMode = false;
        bool bIsRss = false;
        bool bIsTemplate = false;
        bool bIsAdmin = false;
        bool bIsManager = false;
        bool bIsSupervisor = false;
        bool isSupervisorWithLimitedAccessRight = false;
        // Extra SQL text for supervisors with limited access rights; it stays null or empty when
        // no such restriction applies.
        string query_SP = null;
        string impersonateusername = null;
        DataSet dsRequestList = null;
        DataView categoriesView = null;
        // A call counts as SOAP only when it is a POST that carries a SOAPAction header, as SOAP
        // 1.1 does, or an application/soap+xml content type, as SOAP 1.2 does; any other POST is
        // read as a form.
        if (HttpContext.Current.Request.HttpMethod == "POST" && (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
        {
            // Without a header every setting keeps the default declared above, so a bare SOAP call
            // still lists the first 1000 rows.
            if (ProcessInstanceListHeader != null)
            {
                processName = ProcessInstanceListHeader.ProcessName;
                processMode = ProcessInstanceListHeader.ProcessMode;
                delegateUsername = ProcessInstanceListHeader.DelegateUsername;
                template = ProcessInstanceListHeader.Template;
                bShowData = ProcessInstanceListHeader.ShowData;
                pageSize = ProcessInstanceListHeader.Size;
                pageNumber = ProcessInstanceListHeader.Page;
                bUtc = ProcessInstanceListHeader.Utc;
                // Unlike the REST branch, no range check is made here; a value of zero or below
                // simply adds no instance criterion later, because every use tests for greater
                // than 0.
                processInstanceId = ProcessInstanceListHeader.ProcessInstanceId;
                // The sort order is kept in the variable named filter and normalised further down.
                filter = ProcessInstanceListHeader.SortOrder;
                sDataList = ProcessInstanceListHeader.DataList;
                impersonateusername =ProcessInstanceListHeader.ImpersonateUsername;
            }
        }
        else if (HttpContext.Current.Request.HttpMethod == "POST" || HttpContext.Current.Request.HttpMethod == "GET")
        {
            processName = Context.Request["processName"];
            processMode = Context.Request["processMode"];
            delegateUsername = Context.Request["delegateUsername"];
            template = Context.Request["template"];
            // The comparison ignores case, so "TRUE" and "False" are accepted. An empty value
            // leaves the default of true, and any other text is rejected as a client fault.
            if (!String.IsNullOrEmpty(Context.Request["showData"]))
            {
                switch (Context.Request["showData"].ToLower())
                {
                    case "true":
                        break;
                    case "false":
                        bShowData = false;
                        break;
                    default:
                        throw new SoapException("The specified show data flag '" + Context.Request["showData"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                }
            }
            sDataList = Context.Request["datalist"];
            // A missing size keeps 1000. A non-numeric size makes TryParse fail and raises a fault
            // before the zeroed value can be used.
            if (!String.IsNullOrEmpty(Context.Request["size"]) && !int.TryParse(Context.Request["size"], out pageSize))
            {
                throw new SoapException("The specified page size '" + Context.Request["size"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
            }
            if (!String.IsNullOrEmpty(Context.Request["page"]) && !int.TryParse(Context.Request["page"], out pageNumber))
            {
                throw new SoapException("The specified page number '" + Context.Request["page"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
            }
            if (!String.IsNullOrEmpty(Context.Request["utc"]))
            {
                switch (Context.Request["utc"].ToLower())
                {
                    case "false":
                        break;
                    case "true":
                        bUtc = true;
                        break;
                    default:
                        throw new SoapException("The specified UTC flag '" + Context.Request["utc"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                }
            }
            // A REST instance identifier must parse and be at least 1; for example "0" or "-5" is
            // refused, while "42" later narrows the list to instance 42.
            if (!String.IsNullOrEmpty(Context.Request["processInstanceId"]))
            {
                if (!int.TryParse(Context.Request["processInstanceId"], out processInstanceId))
                {
                    throw new SoapException("The specified process instance identifier '" + Context.Request["processInstanceId"] + "' is invalid. The value must be an integer.", SoapException.ClientFaultCode);
                }
                else if (processInstanceId < 1)
                {
                    throw new SoapException("The specified process instance identifier '" + Context.Request["processInstanceId"] + "' is invalid. The value must be greater than 0.", SoapException.ClientFaultCode);
                }
            }
            // Both of these remain null when absent, which the normalisation and impersonation
            // steps below treat as not requested.
            filter = Context.Request["sortOrder"];
            impersonateusername = Context.Request["impersonateusername"];
        }
        // The query argument is required for both SOAP and REST, and it is checked only after the
        // parameters have been read.
        if (String.IsNullOrEmpty(query))
        {
            throw new SoapException("The request query must be specified with one of the following values: InProgress, Closed, SupervisedInProgress, SupervisedClosed or Search.", SoapException.ClientFaultCode);
        }
        // The lower-cased copy drives every later branch, while the original text is kept only for
        // the error message.
        string _query = query.ToLower();
        switch (_query)
        {
            case "inprogress":
            case "closed":
            case "supervisedinprogress":
            case "supervisedclosed":
            case "search":
                break;
            default:
                throw new SoapException("The specified request query '" + query + "' is invalid. The request query must be one of the following values: InProgress, Closed, SupervisedInProgress, SupervisedClosed or Search.", SoapException.ClientFaultCode);
        }
        // An empty process mode becomes "all", which adds no TEST criterion anywhere below; "test"
        // and "real" filter on the instance flag.
        if (String.IsNullOrEmpty(processMode))
        {
            processMode = "all";
        }
        else
        {
            processMode = processMode.ToLower();
            switch (processMode)
            {
                case "all":
                case "test":
                case "real":
                    break;
                default:
                    throw new SoapException("The specified process mode '" + processMode + "' is invalid. The process mode must be one of the following values: All (by default if null or empty), Test or Real.", SoapException.ClientFaultCode);
            }
        }
        // A page size of 0 passes this check; only negative sizes are rejected. The page number
        // must be at least 1.
        if (pageSize < 0)
        {
            throw new SoapException("The specified page size '" + pageSize.ToString() + "' is invalid. The value must be greater or equal to 0.", SoapException.ClientFaultCode);
        }
        if (pageNumber < 1)
        {
            throw new SoapException("The specified page number '" + pageNumber.ToString() + "' is invalid. The value must be greater or equal to 1.", SoapException.ClientFaultCode);
        }
        // The sort direction is reduced to exactly "ASC" or "DESC", defaulting to "DESC", because
        // it is passed to the list queries and also appended to the portal links.
        if (String.IsNullOrEmpty(filter))
        {
            filter = "DESC";
        }
        else
        {
            filter = filter.ToLower();
            switch (filter)
            {
                case "asc":
                    filter = "ASC";
                    break;
                case "desc":
                    filter = "DESC";
                    break;
                default:
                    throw new SoapException("The specified sort order '" + filter + "' is invalid. The sort order must be one of the following values: Desc (by default if null or empty) or Asc.", SoapException.ClientFaultCode);
            }
        }
        // Macro names are split on commas, with empty entries dropped, quotes removed and spaces
        // trimmed. For example "a, 'b',,c" becomes the three names a, b and c, which are then
        // handed to every macro-value lookup.
        if ((!String.IsNullOrEmpty(sDataList)))
        {
            string[] array = sDataList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string macroName in array)
            {
                macros.Add(macroName.Replace("'", "").Trim());
            }
        }
        // The settings loaded here are stored in a member field and passed to the workflow,
        // notification and process managers below, so they must be loaded first.
        settings = myWebServiceController.LoadSettings();
        RequestsListManager rlmgr = new RequestsListManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
        WorkflowsManager wmgr = new WorkflowsManager(settings);
        // Starts as the authenticated caller of the service.
        WorkflowUserIdentity currentIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
        // Impersonation is honoured only when the authenticated caller is on the configured
        // allowed-users list; otherwise the impersonate username is silently ignored and the
        // caller stays themself.
        if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
        {
            // After this point currentIdentity may be the impersonated user, and every later
            // membership, role and language check uses that identity.
            if (!String.IsNullOrEmpty(impersonateusername))
            {
                currentIdentity = new WorkflowUserIdentity(impersonateusername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (!currentIdentity.IsIdentified)
                {
                    throw new SoapException("Security: Impersonate username '" + impersonateusername + "' does not exist.", SoapException.ClientFaultCode);
                }
            }
        }
        // Created after impersonation has been resolved, so macro values are produced for the
        // effective identity and not for the original caller.
        NotificationsManager nmgr = new NotificationsManager(settings, currentIdentity);
        WorkflowDelegatedUserIdentity delegateIdentity = null;
        // With a delegate username, the lists show that user's requests. The identity is built
        // relative to the current user's id, and an unknown user or a user with no active
        // participants both raise faults.
        if (!String.IsNullOrEmpty(delegateUsername))
        {
            delegateIdentity = new WorkflowDelegatedUserIdentity(delegateUsername, currentIdentity.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            if (delegateIdentity.IsIdentified)
            {
                if (delegateIdentity.Participants.Count > 0)
                {
                    // From here on, userId is the delegating user's id, and bDelegationMode
                    // switches membership checks, filters and links to that user.
                    userId = delegateIdentity.UserId;
                    bDelegationMode = true;
                }
                else
                {
                    throw new SoapException("There are no active delegations found from delegate user '" + delegateUsername + "' to current user '" + myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
                }
            }
            else
            {
                throw new SoapException("The specified delegate username '" + delegateUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
            }
        }
        else
        {
            // Without delegation, the lists are filtered on the effective caller's own id.
            userId = currentIdentity.UserId;
        }
        // Language, culture and time zone always come from the effective caller, even in
        // delegation mode. If the caller's time zone cannot be found, the default time zone is
        // used.
        string language = GetUserLanguage(currentIdentity);
        CultureInfo culture = CultureInfo.CreateSpecificCulture(language);
        TimeZoneInformation timeZone = TimeZoneInformation.GetTimeZone(currentIdentity.TimeZoneId) ?? TimeZoneInformation.GetDefaultTimeZone();
        // Delegation is limited to the caller's own in-progress, closed and search lists, and to
        // non-test or unfiltered process mode.
        if (bDelegationMode)
        {
            if (_query == "supervisedinprogress" || _query == "supervisedclosed")
            {
                throw new SoapException("The delegation mode is not allowed in follow-up of the requests in progress or closed lists.", SoapException.ClientFaultCode);
            }
            if (processMode == "test")
            {
                throw new SoapException("The process mode '" + processMode + "' is not allowed in delegation mode.", SoapException.ClientFaultCode);
            }
        }
        // A process name is resolved to the identifier of its latest version; -1 means no such
        // process and raises a fault.
        if (!String.IsNullOrEmpty(processName))
        {
            processId = rlmgr.GetLastVersionProcessIdentifier(processName);
            if (processId != -1)
            {
                // Membership is checked against the delegating user in delegation mode and against
                // the effective caller otherwise.
                if (!bDelegationMode)
                {
                    if (!currentIdentity.IsMemberOfProcess(processId))
                    {
                        throw new SoapException("Security: You are not a valid member of the specified process '" + processName + "'.", SoapException.ClientFaultCode);
                    }
                }
                else
                {
                    if (!delegateIdentity.IsMemberOfProcess(processId))
                    {
                        throw new SoapException("Security: You are not a valid member of the specified process '" + processName + "'.", SoapException.ClientFaultCode);
                    }
                }
            }
            else
            {
                throw new SoapException("The specified process name '" + processName + "' is not a valid process in DalviVio.", SoapException.ClientFaultCode);
            }
        }
        // Choosing a template selects the template rendering path; otherwise the response is RSS.
        if (!String.IsNullOrEmpty(template))
        {
            // The template name is resolved under the application's App_Data folder. A null result
            // and a file that does not exist are both reported as the same missing-template fault.
            templatePath = ResolveTemplatePath(Server.MapPath("~/App_Data"), template);
            if (templatePath == null || !File.Exists(templatePath))
            {
                throw new SoapException("The specified template '" + template + "' does not exists.", SoapException.ClientFaultCode);
            }
            else
            {
                bIsTemplate = true;
                if (bShowData)
                {
                    try
                    {
                        // Data display stays on only if the template text contains the
                        // <WF_PROCESS_INST_RELDATA> block. This skips the per-row macro lookups
                        // when the template could not show their output anyway.
                        bShowData = File.ReadAllText(templatePath).Contains("<WF_PROCESS_INST_RELDATA>");
                    }
                    catch (Exception ex)
                    {
                        throw new SoapException("An error occurred while loading the template '" + template + "'", SoapException.ClientFaultCode, ex);
                    }
                }
            }
        }
        else
        {
            bIsRss = true;
        }
        // Criteria are gathered as field name, value, SQL column and operator, and handed to
        // whichever list query the branch below calls.
        FilterCriteriaCollection filterCriteriaCollection = new FilterCriteriaCollection();
        switch (_query)
        {
            case "inprogress":
            case "closed":
                // The state criterion is "open" for inprogress and "closed" for closed; the same
                // mapping is passed again as the list type in the query call.
                filterCriteriaCollection.Add(new FilterCriteria("ID_STATE", _query == "inprogress" ? "open" : "closed", "PI.ID_STATE", ComparisonOperators.Equal));
                if (processInstanceId > 0)
                {
                    filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PI.ID_PROCESS_INST", ComparisonOperators.Equal));
                }
                if (!String.IsNullOrEmpty(processName))
                {
                    filterCriteriaCollection.Add(new FilterCriteria("PROCESS_NAME", processName, "WFPROCESS.NAME", ComparisonOperators.Equal));
                }
                // Only requests whose requester is userId are listed, which in delegation mode
                // means the delegating user's requests.
                filterCriteriaCollection.Add(new FilterCriteria("ID_USER_REQUESTER", userId, "PI.ID_USER_REQUESTER", ComparisonOperators.Equal));
                if (bDelegationMode)
                {
                    // A partial delegation limits the list to the processes held as requester,
                    // joined with commas, for example "3,8". When there are none, "-1" is used so
                    // that the IN list is never empty.
                    if (!delegateIdentity.IsFullyDelegated)
                    {
                        filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_DELEGATION", delegateIdentity.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", delegateIdentity.ProcessesAsRequester.Keys) : "-1", "PI.ID_PROCESS", ComparisonOperators.In));
                    }
                    // Delegated lists always exclude test instances, whatever the process mode;
                    // process mode "test" was already refused above.
                    filterCriteriaCollection.Add(new FilterCriteria("TEST_DELEGATION", "Y", "PI.TEST", ComparisonOperators.NotEqual));
                }
                else
                {
                    // Mode "all" matches neither case, so no TEST criterion is added.
                    switch (processMode)
                    {
                        case "test":
                            filterCriteriaCollection.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.Equal));
                            break;
                        case "real":
                            filterCriteriaCollection.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.Equal));
                            break;
                    }
                }
                // Pages are fetched with pageNumber and pageSize, sorted on ID_PROCESS_INST in the
                // normalised direction.
                dsRequestList = rlmgr.GetListOfRequest(filterCriteriaCollection, _query == "inprogress" ? "open" : "closed", "ID_PROCESS_INST", filter, pageNumber, pageSize, true);
                break;
            case "supervisedinprogress":
            case "supervisedclosed":
                filterCriteriaCollection.Add(new FilterCriteria("ID_STATE", _query == "supervisedinprogress" ? "open" : "closed", "PI.ID_STATE", ComparisonOperators.Equal));
                // Non-administrators are limited to the processes they manage or supervise. For
                // example, managed {3,5} and supervised {7} give "3,5,7"; managed {} and
                // supervised {7} give "7"; both empty give "-1".
                if (!currentIdentity.IsAdministrator)
                {
                    filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_NOTADMIN", currentIdentity.ProcessesAsManager.Count == 0 ? (currentIdentity.ProcessesAsSupervisor.Count == 0 ? "-1" : StringsHelper.Join(",", currentIdentity.ProcessesAsSupervisor.Keys)) : StringsHelper.Join(",", currentIdentity.ProcessesAsManager.Keys) + (currentIdentity.ProcessesAsSupervisor.Count == 0 ? String.Empty : "," + StringsHelper.Join(",", currentIdentity.ProcessesAsSupervisor.Keys)), "PI.ID_PROCESS", ComparisonOperators.In));
                }
                if (processInstanceId > 0)
                {
                    filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PI.ID_PROCESS_INST", ComparisonOperators.Equal));
                }
                if (!String.IsNullOrEmpty(processName))
                {
                    // This query filters the process name through the P alias, whereas the
                    // requester list above uses WFPROCESS.NAME.
                    filterCriteriaCollection.Add(new FilterCriteria("NAME", processName, "P.NAME", ComparisonOperators.Equal));
                }
                switch (processMode)
                {
                    case "test":
                        filterCriteriaCollection.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.Equal));
                        break;
                    case "real":
                        filterCriteriaCollection.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.Equal));
                        break;
                }
                // Supervisors with limited access get an extra SQL restriction built for the
                // relevant processes. These are the searched instance's process, all processes
                // with the given name, or an empty list when neither is given.
                if (currentIdentity.IsProcessSupervisorWithLimitedAccessRight)
                {
                    List<Int32> processIdList;
                    if (processInstanceId > 0)
                    {
                        processIdList = new List<Int32>() { wmgr.GetRequestProcessId(processInstanceId) };
                    }
                    else if (!String.IsNullOrEmpty(processName))
                    {
                        ProcessesManager pmgr = new ProcessesManager(settings);
                        processIdList = pmgr.GetProcessIdList(processName);
                    }
                    else
                    {
                        processIdList = new List<Int32>();
                    }
                    query_SP = currentIdentity.GetRequestsForSuperUsersSQLQuery("PI", processIdList);
                }
                else
                {
                    query_SP = String.Empty;
                }
                // Supervised lists come from a different manager than the requester lists. Its
                // result table is named List, and the renames below give it the WFPROCESS_INST
                // layout that the rest of the method expects.
                dsRequestList = new ManageInstancesManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi).GetRequestList(filterCriteriaCollection, String.Empty, new Hashtable(), String.Empty, "ID_PROCESS_INST", filter, pageNumber, pageSize, false, currentIdentity.IsProcessSupervisorWithLimitedAccessRight, query_SP, true);
                dsRequestList.Tables["List"].TableName = "WFPROCESS_INST";
                // PROCESS_NAME is renamed out of the way first, because PNAME is later renamed to
                // PROCESS_NAME and two columns cannot share one name.
                dsRequestList.Tables["WFPROCESS_INST"].Columns["PROCESS_NAME"].ColumnName = "PROCESS_INST_NAME2";
                dsRequestList.Tables["WFPROCESS_INST"].Columns["VERSION"].ColumnName = "PROCESS_VERSION";
                // The requester's id and names get REQUESTER_ prefixes, so they line up with the
                // other REQUESTER_ fields read per item and encoded in the template path.
                dsRequestList.Tables["WFPROCESS_INST"].Columns["ID_USER"].ColumnName = "REQUESTER_ID";
                dsRequestList.Tables["WFPROCESS_INST"].Columns["FIRSTNAME"].ColumnName = "REQUESTER_FIRSTNAME";
                dsRequestList.Tables["WFPROCESS_INST"].Columns["LASTNAME"].ColumnName = "REQUESTER_LASTNAME";
                break;
            // Search looks at one instance only, and what is allowed depends on the role of the
            // effective user (or of the delegating user) on that instance's process.
            case "search":
                if (processInstanceId > 0)
                {
                    // The instance is mapped to its process; a result of 0 or less leads to the -1
                    // criterion below.
                    processId = rlmgr.GetProcessId(processInstanceId);
                    if (processId > 0)
                    {
                        if (!bDelegationMode)
                        {
                            // Administrator status is taken from the delegating user in delegation
                            // mode and from the effective caller otherwise.
                            bIsAdmin = currentIdentity.IsAdministrator;
                        }
                        else
                        {
                            bIsAdmin = delegateIdentity.IsAdministrator;
                        }
                        if (bIsAdmin)
                        {
                            bIsAdmin = true;
                            filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PI.ID_PROCESS_INST", ComparisonOperators.Equal));
                        }
                        else if (!bDelegationMode ? currentIdentity.IsMemberOfProcessManager(processId) : delegateIdentity.IsMemberOfProcessManager(processId))
                        {
                            bIsManager = true;
                            filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PI.ID_PROCESS_INST", ComparisonOperators.Equal));
                        }
                        else if (!bDelegationMode ? currentIdentity.IsMemberOfProcessSupervisor(processId) : delegateIdentity.IsMemberOfProcessSupervisor(processId))
                        {
                            bIsSupervisor = true;
                            filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PI.ID_PROCESS_INST", ComparisonOperators.Equal));
                            // A limited-access supervisor also gets SQL text for just this
                            // process, and the flag passed to the list query is set to match it.
                            if (!bDelegationMode ? currentIdentity.IsProcessSupervisorWithLimitedAccessRight : delegateIdentity.IsProcessSupervisorWithLimitedAccessRight)
                            {
                                isSupervisorWithLimitedAccessRight = true;
                                List<Int32> processIdList = new List<Int32>() { processId };
                                query_SP = !bDelegationMode ? currentIdentity.GetRequestsForSupervisorOnlySQLQuery("PI", processIdList) : delegateIdentity.GetRequestsForSupervisorOnlySQLQuery("PI", processIdList);
                            }
                        }
                        else if (!bDelegationMode ? currentIdentity.HasActedInRequest(processInstanceId) : delegateIdentity.HasActedInRequest(processInstanceId))
                        {
                            filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PI.ID_PROCESS_INST", ComparisonOperators.Equal));
                        }
                        else
                        {
                            // Without any right to the instance, the criterion is pinned to an id
                            // of -1 instead of the requested one.
                            filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", -1, "PI.ID_PROCESS_INST", ComparisonOperators.Equal));
                        }
                    }
                    else
                    {
                        filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", -1, "PI.ID_PROCESS_INST", ComparisonOperators.Equal));
                    }
                }
                else
                {
                    // A search without a positive instance identifier gets the same -1 criterion.
                    filterCriteriaCollection.Add(new FilterCriteria("ID_PROCESS_INST", -1, "PI.ID_PROCESS_INST", ComparisonOperators.Equal));
                }
                // The same manager as the supervised lists is used, with the same renames, except
                // that the limited-access flag comes from this search's role check.
                dsRequestList = new ManageInstancesManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi).GetRequestList(filterCriteriaCollection, String.Empty, new Hashtable(), String.Empty, "ID_PROCESS_INST", filter, pageNumber, pageSize, false, isSupervisorWithLimitedAccessRight, query_SP, true);
                dsRequestList.Tables["List"].TableName = "WFPROCESS_INST";
                dsRequestList.Tables["WFPROCESS_INST"].Columns["PROCESS_NAME"].ColumnName = "PROCESS_INST_NAME2";
                dsRequestList.Tables["WFPROCESS_INST"].Columns["VERSION"].ColumnName = "PROCESS_VERSION";
                dsRequestList.Tables["WFPROCESS_INST"].Columns["ID_USER"].ColumnName = "REQUESTER_ID";
                dsRequestList.Tables["WFPROCESS_INST"].Columns["FIRSTNAME"].ColumnName = "REQUESTER_FIRSTNAME";
                dsRequestList.Tables["WFPROCESS_INST"].Columns["LASTNAME"].ColumnName = "REQUESTER_LASTNAME";
                break;
        }
        // These renames apply to every query kind and give the output the PROCESS_INST_/PROCESS_
        // names that the RSS fields and template macros read.
        dsRequestList.Tables["WFPROCESS_INST"].Columns["ID_PROCESS_INST"].ColumnName = "PROCESS_INST_ID";
        dsRequestList.Tables["WFPROCESS_INST"].Columns["NAME"].ColumnName = "PROCESS_INST_NAME";
        dsRequestList.Tables["WFPROCESS_INST"].Columns["DATE_OPEN"].ColumnName = "PROCESS_INST_DATE_OPEN";
        dsRequestList.Tables["WFPROCESS_INST"].Columns["DATE_LIMIT"].ColumnName = "PROCESS_INST_DATE_LIMIT";
        dsRequestList.Tables["WFPROCESS_INST"].Columns["DATE_CLOSE"].ColumnName = "PROCESS_INST_DATE_CLOSE";
        dsRequestList.Tables["WFPROCESS_INST"].Columns["TEST"].ColumnName = "PROCESS_INST_STATUS";
        dsRequestList.Tables["WFPROCESS_INST"].Columns["ID_PROCESS"].ColumnName = "PROCESS_ID";
        dsRequestList.Tables["WFPROCESS_INST"].Columns["PNAME"].ColumnName = "PROCESS_NAME";
        dsRequestList.Tables["WFPROCESS_INST"].Columns["DESCRIPTION"].ColumnName = "PROCESS_DESC";
        // Three string columns are added empty. The template path fills in category, form link and
        // related data for each row, while the RSS path computes these inline.
        dsRequestList.Tables["WFPROCESS_INST"].Columns.Add("PROCESS_CATEGORY", System.Type.GetType("System.String"));
        dsRequestList.Tables["WFPROCESS_INST"].Columns.Add("PROCESS_INST_FORM_LINK", System.Type.GetType("System.String"));
        dsRequestList.Tables["WFPROCESS_INST"].Columns.Add("PROCESS_INST_RELDATA", System.Type.GetType("System.String"));

        // Process categories are loaded once and filtered per row by process id in both rendering
        // paths.
        DataSet dsProcessCategories = new NewRequestsManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi).GetProcessCategories();
        XmlDocument doc = new XmlDocument();
        KeyedList attributes = new KeyedList();
        // In the RSS path a root rss element with version 2.0 and the wfg and content namespace
        // declarations is built directly into doc.
        if (bIsRss)
        {
            string rssSchemaNS = "http://www.processhub.example/xsd/rss/schema-v1-0.xsd";
            string contentSchemaNS = "http://purl.org/rss/1.0/modules/content/";
            attributes.Add("version", "2.0");
            attributes.Add("xmlns:wfg", rssSchemaNS);
            attributes.Add("xmlns:content", contentSchemaNS);
            XmlNode rssNode = Helper.AddXmlElement(doc, doc, "rss", string.Empty, attributes);
            XmlNode channelNode = Helper.AddXmlElement(doc, rssNode, "channel", string.Empty);
            // Labels are looked up by a key ending in the lower-cased query, for example
            // ProcessInstanceListTitle_closed.
            Helper.AddXmlElement(doc, channelNode, "title", GetLabel(language, "ProcessInstanceListTitle_" + _query));
            Helper.AddXmlElement(doc, channelNode, "description", GetLabel(language, "ProcessInstanceListDescription_" + _query));
            // Without UTC the timestamp is converted to the user's time zone and formatted with
            // their culture; with UTC it is formatted by the helper.
            Helper.AddXmlElement(doc, channelNode, "pubDate", !bUtc ? timeZone.ToLocalTime(DateTime.UtcNow).ToString(culture) : Helper.FormatDateTimeToUtc(DateTime.UtcNow));
            Helper.AddXmlElement(doc, channelNode, "language", language);
            Helper.AddXmlElement(doc, channelNode, "wfg", "userTimeZoneId", rssSchemaNS, timeZone.Identifier.ToString());
            Helper.AddXmlElement(doc, channelNode, "wfg", "userTimeZoneName", rssSchemaNS, timeZone.DisplayName);
            Helper.AddXmlElement(doc, channelNode, "wfg", "DalviVioServerVersion", rssSchemaNS, GetDalviVioVersion());
            // The channel link is built while filter still holds the sort order, so the order
            // appended to it matches the query. For example, closed with mode real and ASC gives
            // ...&ID_STATE=closed&PROCESS_STATE=OFF&ORDER=ASC. Search gets an empty link.
            switch (_query)
            {
                case "inprogress":
                case "closed":
                    // The process id added to the link is the latest-version id resolved from the
                    // process name, and delegation adds the delegating user's id.
                    Helper.AddXmlElement(doc, channelNode, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_REQUESTED_LIST&ID_STATE=" + (_query == "inprogress" ? "open" : "closed") + (!String.IsNullOrEmpty(processName) ? "&PROCESS=" + processId.ToString() : String.Empty) + (processMode == "test" ? "&PROCESS_STATE=ON" : (processMode == "real" ? "&PROCESS_STATE=OFF" : String.Empty)) + (bDelegationMode ? "&ID_USER_DELEGATOR=" + userId.ToString() : String.Empty) + "&ORDER=" + filter);
                    break;
                case "supervisedinprogress":
                case "supervisedclosed":
                    Helper.AddXmlElement(doc, channelNode, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=MANAGE_INSTANCE_LIST&TYPE=1&ID_STATE=" + (_query == "supervisedinprogress" ? "open" : "closed") + "&FILTER_PROCESS=" + processName + (processMode == "test" ? "&TEST=Y" : (processMode == "real" ? "&TEST=N" : string.Empty)) + "&ORDER=" + filter);
                    break;
                case "search":
                    Helper.AddXmlElement(doc, channelNode, "link", string.Empty);
                    break;
            }
            // From here on, filter holds an HTML table template whose <WF_PROCESS_INST_RELDATA>
            // block has <WF_KEY> and <WF_VALUE> placeholders; it no longer holds the sort order.
            filter = "<table cellspacing=\"0\" cellpadding=\"0\" style=\"{1}\">" + "<tr><td colspan=\"2\" style=\"{2}\">" + GetLabel(language, "ProcessInstanceListHtmlContentAssociatedDataTitle") + "</td></tr>" + "<WF_PROCESS_INST_RELDATA>" + "<tr onmouseout=\"this.style='{4}'\" onmouseover=\"this.style='{5}'\" style=\"{3}\"><td style=\"{6}\"><WF_KEY></td><td style=\"{7}\">&nbsp;<WF_VALUE></td></tr>" + "</WF_PROCESS_INST_RELDATA>" + "</table>";
            // String.Format fills the style placeholders {1} to {7} in order with the table,
            // header, row, hover and cell styles.
            filter = String.Format(filter, Encoding.UTF8.WebName, "margin-left:40px;margin-top:15px;width:600px;font-size: 11px;border-style: solid;border-collapse:collapse;border-width: 1px 1px 1px 1px;border-color: #D5D5D5;", "font-size: 11px;font-weight:bold;color:#4C4C4C;padding: 3px;border-style: solid;border-width: 1px 1px 1px 1px;border-color: #D5D5D5;font-family:Tahoma;white-space: nowrap;padding-left:6px;text-align: left;background-color:#EAEAEA;filter:progid:DXImageTransform.Microsoft.Gradient(GradientType=0, StartColorStr='#FEFEFE', EndColorStr='#EAEAEA')", "height:22px;", "height:22px;", "height:22px;background-color:#FFF0E5;", "font-size: 12px;color:#000000;background-color:#FFFFFF;font-weight: normal;width:250px;padding-left: 5px;border-collapse:collapse;border-style: solid;border-width: 0px 0px 1px 1px;border-color: #D5D5D5;", "font-size: 12px;color:#000000;text-align:right;padding-right:5px;background-color:#FFFFFF;border-style: solid;border-collapse:collapse;border-width: 0px 1px 1px 0px;border-color: #D5D5D5;");
            DataView requestsView = dsRequestList.Tables["WFPROCESS_INST"].DefaultView;
            categoriesView = dsProcessCategories.Tables["CATEGORY"].DefaultView;
            // Each row becomes an item with the standard RSS guid, title, description, category
            // and link, followed by wfg elements.
            foreach (DataRowView ler in requestsView)
            {
                XmlNode itemNode = Helper.AddXmlElement(doc, channelNode, "item", string.Empty);
                // A missing instance id falls back to -1, and that -1 is written as the guid.
                Helper.AddXmlElement(doc, itemNode, "guid", DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1).ToString());
                Helper.AddXmlElement(doc, itemNode, "title", DataAccess.GetStringFieldValue(ler, "PROCESS_INST_NAME", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "description", DataAccess.GetStringFieldValue(ler, "PROCESS_DESC", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "category", DataAccess.GetStringFieldValue(ler, "PROCESS_NAME", string.Empty));
                // Supervised list links add SUPERUSER=Y, search links add
                // QUERY_FROM=REQUEST_QUICK_SEARCH, and delegation adds the delegating user's id to
                // both.
                if (_query != "search")
                {
                    Helper.AddXmlElement(doc, itemNode, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1).ToString() + (bDelegationMode ? "&ID_USER_DELEGATOR=" + userId.ToString() : String.Empty) + (_query == "supervisedinprogress" || _query == "supervisedclosed" ? "&SUPERUSER=Y" : string.Empty));
                }
                else
                {
                    Helper.AddXmlElement(doc, itemNode, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&QUERY_FROM=REQUEST_QUICK_SEARCH&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1).ToString() + (bDelegationMode ? "&ID_USER_DELEGATOR=" + userId.ToString() : String.Empty));
                }
                if (bShowData)
                {
                    Hashtable macroValues;
                    if (_query != "search")
                    {
                        // In delegation mode macro values are read as the delegating user.
                        // Otherwise they are read as the caller, with the superuser flag set only
                        // for supervised queries.
                        macroValues = bDelegationMode ? nmgr.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1), -1, GetLabel(language, "ProcessInstanceListHtmlContentAssociatedDataDownloadACopy"), null, delegateIdentity, false, false, false, bUtc, macros) : nmgr.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1), -1, GetLabel(language, "ProcessInstanceListHtmlContentAssociatedDataDownloadACopy"), null, currentIdentity, false, false, _query == "supervisedinprogress" || _query == "supervisedclosed", bUtc, macros);
                    }
                    else
                    {
                        // For search, the superuser flag is true when the role check found the
                        // user to be an administrator, manager or supervisor.
                        macroValues = nmgr.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1), -1, GetLabel(language, "ProcessInstanceListHtmlContentAssociatedDataDownloadACopy"), null, bDelegationMode ? delegateIdentity : currentIdentity, false, false, bIsAdmin || bIsManager || bIsSupervisor, bUtc, macros);
                    }
                    // The item content is HTML: a heading with the encoded instance name, a
                    // description and view-link table, and then the associated-data table.
                    StringBuilder itemContent = new StringBuilder();
                    itemContent.Append("<table cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%;padding:0px;margin:0px;white-space:nowrap;border-bottom: solid 1px #D3D3D1;border-top: solid 1px #D3D3D1;\"><tr><td style=\"line-height:45px;padding-left:11px;font-size: 19px;color: #4C4C4C;font-weight: bold;font-family:Tahoma, Arial;text-align:left;background-color:#F9F9F9;filter:progid:DXImageTransform.Microsoft.Gradient(GradientType=0, StartColorStr='#FEFEFE', EndColorStr='#F4F4F4')\">" + Context.Server.HtmlEncode(DataAccess.GetStringFieldValue(ler, "PROCESS_INST_NAME", string.Empty)) + "</td></tr></table>");
                    itemContent.Append("<table style=\"border:0px;margin-left:40px;margin-top:10px;\">");
                    itemContent.Append("<tr><td style=\"font-size: 12px;font-weight:bold;text-align:right;\">" + GetLabel(language, "ProcessInstanceListHtmlContentDescription") + "</td><td style=\"font-size: 12px;font-weight:normal;text-align:left;color:#000000;\">" + DataAccess.GetStringFieldValue(ler, "PROCESS_DESC", string.Empty) + "</td></tr>");
                    itemContent.Append("<tr><td style=\"font-size: 12px;font-weight:bold;text-align:right;\">" + GetLabel(language, "ProcessInstanceListHtmlContentLink") + "</td><td style=\"font-size: 12px;font-weight:normal;text-align:left;color:#000000;\"><a href=\"");
                    itemContent.Append(_query != "search" ? settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1).ToString() + (bDelegationMode ? "&ID_USER_DELEGATOR=" + userId.ToString() : String.Empty) + (_query == "supervisedinprogress" || _query == "supervisedclosed" ? "&SUPERUSER=Y" : string.Empty) : settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&QUERY_FROM=REQUEST_QUICK_SEARCH&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1).ToString() + (bDelegationMode ? "&ID_USER_DELEGATOR=" + userId.ToString() : String.Empty));
                    itemContent.Append("\" style=\"text-decoration:underline;color:#00309C;\">" + GetLabel(language, "ProcessInstanceListHtmlContentViewRequest") + "</a></td></tr>");
                    itemContent.Append("</table>");
                    // The row's macro values are merged into the HTML template built above, using
                    // <WF_name> and </WF_name> markers.
                    itemContent.Append(Helper.BuildContentFromTemplate(filter, macroValues, "<WF_{0}>", "</WF_{0}>"));
                    // The HTML is stored as CDATA in content:encoded, so the markup does not need
                    // XML escaping.
                    Helper.AddXmlCDataElement(doc, itemNode, "content", "encoded", contentSchemaNS, itemContent.ToString());
                }
                Helper.AddXmlElement(doc, itemNode, "wfg", "processInstanceName", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "PROCESS_INST_NAME", string.Empty));
                // Every date follows the same rule: shifted to the user's time zone and culture
                // unless UTC is requested. A missing date reads as DateTime.MinValue and is
                // written as an empty element.
                Helper.AddXmlElement(doc, itemNode, "wfg", "processInstanceCreatedDate", rssSchemaNS, !bUtc ? timeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(ler, "PROCESS_INST_DATE_OPEN", DateTime.MinValue)).ToString(culture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(ler, "PROCESS_INST_DATE_OPEN", DateTime.MinValue)));
                Helper.AddXmlElement(doc, itemNode, "wfg", "processInstanceTimeLimitDate", rssSchemaNS, DataAccess.GetDateTimeFieldValue(ler, "PROCESS_INST_DATE_LIMIT", DateTime.MinValue) != DateTime.MinValue ? !bUtc ? timeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(ler, "PROCESS_INST_DATE_LIMIT", DateTime.MinValue)).ToString(culture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(ler, "PROCESS_INST_DATE_LIMIT", DateTime.MinValue)) : string.Empty);
                Helper.AddXmlElement(doc, itemNode, "wfg", "processInstanceClosedDate", rssSchemaNS, DataAccess.GetDateTimeFieldValue(ler, "PROCESS_INST_DATE_CLOSE", DateTime.MinValue) != DateTime.MinValue ? !bUtc ? timeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(ler, "PROCESS_INST_DATE_CLOSE", DateTime.MinValue)).ToString(culture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(ler, "PROCESS_INST_DATE_CLOSE", DateTime.MinValue)) : string.Empty);
                // The TEST column value "Y" is reported as TEST, and anything else as ACTIVE.
                Helper.AddXmlElement(doc, itemNode, "wfg", "processInstanceStatus", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "PROCESS_INST_STATUS", string.Empty) == "Y" ? "TEST" : "ACTIVE");
                Helper.AddXmlElement(doc, itemNode, "wfg", "processId", rssSchemaNS, DataAccess.GetInt32FieldValue(ler, "PROCESS_ID", -1).ToString());
                Helper.AddXmlElement(doc, itemNode, "wfg", "processVersion", rssSchemaNS, DataAccess.GetInt32FieldValue(ler, "PROCESS_VERSION", -1).ToString());
                // The categories view is shared by all rows, so its RowFilter is reset for each
                // row. A process in two categories yields two processCategory elements, and one in
                // none yields a single empty element.
                categoriesView.RowFilter = "ID_PROCESS=" + DataAccess.GetInt32FieldValue(ler, "PROCESS_ID", -1).ToString();
                if (categoriesView.Count > 0)
                {
                    foreach (DataRowView rCategory in categoriesView)
                    {
                        Helper.AddXmlElement(doc, itemNode, "wfg", "processCategory", rssSchemaNS, DataAccess.GetStringFieldValue(rCategory, "NAME", string.Empty));
                    }
                }
                else
                {
                    Helper.AddXmlElement(doc, itemNode, "wfg", "processCategory", rssSchemaNS, string.Empty);
                }
                // A missing requester id, read as -1, is written as an empty element instead of
                // "-1".
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterId", rssSchemaNS, (DataAccess.GetInt32FieldValue(ler, "REQUESTER_ID", -1) == -1) ? string.Empty : DataAccess.GetInt32FieldValue(ler, "REQUESTER_ID", -1).ToString());
                // The remaining requester fields are copied as text; missing values become empty
                // elements.
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterActive", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_ACTIVE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterArchive", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_ARCHIVE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterDateCreation", rssSchemaNS, DataAccess.GetDateTimeFieldValue(ler, "REQUESTER_DATE_CREATION", DateTime.MinValue) != DateTime.MinValue ? !bUtc ? timeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(ler, "REQUESTER_DATE_CREATION", DateTime.MinValue)).ToString(culture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(ler, "REQUESTER_DATE_CREATION", DateTime.MinValue)) : string.Empty);
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterDateUpdate", rssSchemaNS, DataAccess.GetDateTimeFieldValue(ler, "REQUESTER_DATE_UPDATE", DateTime.MinValue) != DateTime.MinValue ? !bUtc ? timeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(ler, "REQUESTER_DATE_UPDATE", DateTime.MinValue)).ToString(culture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(ler, "REQUESTER_DATE_UPDATE", DateTime.MinValue)) : string.Empty);
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterUsername", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_USERNAME", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterFirstName", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_FIRSTNAME", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterLastName", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_LASTNAME", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterEmail", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_EMAIL", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterPhone", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_PHONE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterMobile", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_MOBILE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterPager", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_PAGER", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterFax", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_FAX", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterOffice", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_OFFICE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterCompany", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_COMPANY", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterDepartment", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_DEPARTMENT", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterJobTitle", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_JOBTITLE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterInitials", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_INITIALS", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterPersonalTitle", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_PERSONALTITLE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterEmployeeNumber", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_EMPLOYEENUMBER", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterEmployeeType", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_EMPLOYEETYPE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterPostalAddress", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_POSTALADDRESS", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterPostalCode", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_POSTALCODE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterCity", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_CITY", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterState", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_STATE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterCountry", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_COUNTRY", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterExtendedAttribute1", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_EXTATT_1", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterExtendedAttribute2", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_EXTATT_2", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterExtendedAttribute3", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_EXTATT_3", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterExtendedAttribute4", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_EXTATT_4", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterExtendedAttribute5", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_EXTATT_5", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterLanguage", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_LANGUAGE", string.Empty));
                Helper.AddXmlElement(doc, itemNode, "wfg", "requesterLanguagePreferred", rssSchemaNS, DataAccess.GetStringFieldValue(ler, "REQUESTER_LANGUAGE_PREF", string.Empty));
            }
            // The view belongs to the list table, which is disposed at the end of the method as
            // well.
            requestsView.Dispose();
        }
        else if (bIsTemplate)
        {
            // The clock is read once, so the date, time and combined date-time parameters describe
            // the same moment.
            DateTime now = DateTime.UtcNow;
            Hashtable parametersTable = new Hashtable()
            {
                {"LIST_TITLE", GetLabel(language, "ProcessInstanceListTitle_" + _query)},
                {"LIST_DESC", GetLabel(language, "ProcessInstanceListDescription_" + _query)},
                {"SYSTEM_DATE", !bUtc ? timeZone.ToLocalTime(now).ToString(culture.DateTimeFormat.ShortDatePattern, culture) : now.ToString("yyyy-MM-dd")},
                {"SYSTEM_TIME", !bUtc ? timeZone.ToLocalTime(now).ToString(culture.DateTimeFormat.LongTimePattern, culture) : now.ToString("HH:mm:ss")},
                {"SYSTEM_DATETIME", !bUtc ? timeZone.ToLocalTime(now).ToString(culture) : Helper.FormatDateTimeToUtc(now)},
                {"USER_LANGUAGE", language},
                {"USER_TIME_ZONE_ID", timeZone.Identifier.ToString()},
                {"USER_TIME_ZONE_NAME", timeZone.DisplayName},
                {"DALVIVIO_SERVER_VERSION", GetDalviVioVersion()}
            };
            // The list link is built exactly as in the RSS channel, while filter still holds the
            // sort order, but it is HTML-encoded because it is placed inside XML text.
            switch (_query)
            {
                case "inprogress":
                case "closed":
                    parametersTable.Add("PROCESS_INST_LIST_LINK", Context.Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_REQUESTED_LIST&ID_STATE=" + (_query == "inprogress" ? "open" : "closed") + (!String.IsNullOrEmpty(processName) ? "&PROCESS=" + processId.ToString() : String.Empty) + (processMode == "test" ? "&PROCESS_STATE=ON" : (processMode == "real" ? "&PROCESS_STATE=OFF" : String.Empty)) + (bDelegationMode ? "&ID_USER_DELEGATOR=" + userId.ToString() : String.Empty) + "&ORDER=" + filter));
                    break;
                case "supervisedinprogress":
                case "supervisedclosed":
                    parametersTable.Add("PROCESS_INST_LIST_LINK", Context.Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=MANAGE_INSTANCE_LIST&TYPE=1&ID_STATE=" + (_query == "supervisedinprogress" ? "open" : "closed") + "&FILTER_PROCESS=" + processName + (processMode == "test" ? "&TEST=Y" : (processMode == "real" ? "&TEST=N" : string.Empty)) + "&ORDER=" + filter));
                    break;
                case "search":
                    parametersTable.Add("PROCESS_INST_LIST_LINK", string.Empty);
                    break;
            }
            // The related-data template now produces XML instead of HTML. Each key becomes an
            // element name carrying description, type and file attributes, with the value as its
            // content.
            filter = "<WF_PROCESS_INST_RELDATA><<WF_KEY> description=\"<WF_DATA_DESCRIPTION>\" dataType=\"<WF_DATA_TYPE>\" fileName=\"<WF_DATA_FILE_NAME>\" fileContentType=\"<WF_DATA_FILE_CONTENTTYPE>\" fileSize=\"<WF_DATA_FILE_SIZE>\"><WF_VALUE></<WF_KEY>></WF_PROCESS_INST_RELDATA>";
            categoriesView = dsProcessCategories.Tables["CATEGORY"].DefaultView;
            // The data rows themselves are rewritten so that the template engine can read
            // ready-to-insert values from them.
            foreach (DataRow ler in dsRequestList.Tables["WFPROCESS_INST"].Rows)
            {
                // Names and descriptions are HTML-encoded, because the merged template output is
                // parsed as XML below, where a raw & or < would fail to load.
                ler["PROCESS_INST_NAME"] = Context.Server.HtmlEncode(ler["PROCESS_INST_NAME"].ToString());
                ler["PROCESS_NAME"] = Context.Server.HtmlEncode(ler["PROCESS_NAME"].ToString());
                ler["PROCESS_DESC"] = Context.Server.HtmlEncode(ler["PROCESS_DESC"].ToString());
                ler["PROCESS_INST_STATUS"] = (ler["PROCESS_INST_STATUS"].ToString() == "Y" ? "TEST" : "ACTIVE");
                // A row with a null PROCESS_ID gives the filter "ID_PROCESS=", and the category
                // step is skipped when no category matches.
                categoriesView.RowFilter = "ID_PROCESS=" + ler["PROCESS_ID"]?.ToString();
                if (categoriesView.Count > 0)
                {
                    string processCategories = string.Empty;
                    foreach (DataRow rCategory in categoriesView.ToTable().Rows)
                    {
                        // Categories are joined with a trailing comma that is then cut off; for
                        // example HR and Finance give "HR,Finance,", stored as "HR,Finance". The
                        // Count check above keeps the string from being empty when Substring runs.
                        processCategories = processCategories + DataAccess.GetStringFieldValue(rCategory, "NAME", string.Empty) + ",";
                    }
                    ler["PROCESS_CATEGORY"] = Context.Server.HtmlEncode(processCategories.Substring(0, processCategories.Length - 1));
                }
                if (_query != "search")
                {
                    ler["PROCESS_INST_FORM_LINK"] = Context.Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=" + ler["PROCESS_INST_ID"]?.ToString() + (bDelegationMode ? "&ID_USER_DELEGATOR=" + userId.ToString() : String.Empty) + (_query == "supervisedinprogress" || _query == "supervisedclosed" ? "&SUPERUSER=Y" : string.Empty));
                }
                else
                {
                    ler["PROCESS_INST_FORM_LINK"] = Context.Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&QUERY_FROM=REQUEST_QUICK_SEARCH&ID_PROCESS_INST=" + ler["PROCESS_INST_ID"]?.ToString() + (bDelegationMode ? "&ID_USER_DELEGATOR=" + userId.ToString() : String.Empty));
                }
                if (bShowData)
                {
                    Hashtable macroValues;
                    if (_query != "search")
                    {
                        // These calls match the RSS ones except that the second boolean flag is
                        // true here.
                        macroValues = bDelegationMode ? nmgr.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1), -1, GetLabel(language, "ProcessInstanceListHtmlContentAssociatedDataDownloadACopy"), null, delegateIdentity, false, true, false, bUtc, macros) : nmgr.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1), -1, GetLabel(language, "ProcessInstanceListHtmlContentAssociatedDataDownloadACopy"), null, currentIdentity, false, true, _query == "supervisedinprogress" || _query == "supervisedclosed", bUtc, macros);
                    }
                    else
                    {
                        macroValues = nmgr.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(ler, "PROCESS_INST_ID", -1), -1, GetLabel(language, "ProcessInstanceListHtmlContentAssociatedDataDownloadACopy"), null, bDelegationMode ? delegateIdentity : currentIdentity, false, true, bIsAdmin || bIsManager || bIsSupervisor, bUtc, macros);
                    }
                    // The related data is rendered with the XML element template, and the extra
                    // true argument is passed to the template builder.
                    ler["PROCESS_INST_RELDATA"] = Helper.BuildContentFromTemplate(filter, macroValues, "<WF_{0}>", "</WF_{0}>", true);
                }
                else
                {
                    // The column is set to an empty string even when data is hidden, so the
                    // template reads a defined value.
                    ler["PROCESS_INST_RELDATA"] = string.Empty;
                }
                // Every non-empty string column whose name starts with REQUESTER_ is HTML-encoded
                // in place. Columns of other types are skipped, because they cannot hold encoded
                // text.
                foreach (DataColumn rColumn in dsRequestList.Tables["WFPROCESS_INST"].Columns)
                {
                    if (!rColumn.ColumnName.StartsWith("REQUESTER_"))
                    {
                        continue;
                    }
                    if (!rColumn.DataType.Equals(System.Type.GetType("System.String")))
                    {
                        continue;
                    }
                    if (!String.IsNullOrEmpty(ler[rColumn.ColumnName].ToString()))
                    {
                        ler[rColumn.ColumnName] = Context.Server.HtmlEncode(ler[rColumn.ColumnName].ToString());
                    }
                }
            }
            // The whole data set is added under PROCESS_INST_ITEM, the same name that is passed
            // below as the repeating item key.
            parametersTable.Add("PROCESS_INST_ITEM", dsRequestList);
            try
            {
                // The template output must be well-formed XML, because it is loaded into doc,
                // whose root element becomes the response.
                doc.LoadXml(Helper.BuildWsContentFromTemplate(templatePath, Encoding.UTF8, parametersTable, "PROCESS_INST_ITEM", "<WF_{0}>", "</WF_{0}>", language, currentIdentity.TimeZoneId, bUtc));
            }
            catch (Exception ex)
            {
                throw new SoapException("An error occurred while loading the XML response template.", SoapException.ClientFaultCode, ex);
            }
        }
        // Both rendering paths assign categoriesView, and one of them always runs because bIsRss
        // is set whenever no template is given.
        categoriesView.Dispose();
        dsProcessCategories.Dispose();
        dsRequestList.Dispose();
        // The root element is returned: rss in the RSS path, or the template's own root in the
        // template path.
        return doc.DocumentElement;
    }
    #endregion

    }
}
