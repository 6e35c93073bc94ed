/*
 * Exposes two web methods on the partial runtime service that report which processes the calling
 * user may start. Each reads its parameters from the SOAP header on SOAP POSTs, or from request
 * values otherwise. Each then settles the effective user through optional impersonation and
 * delegation, derives that user's roles and requester process list, and queries processes through
 * a NewRequestsManager built for the call. GetLaunchableProcessList pages the result and renders
 * it either as an RSS document with extra namespaced elements or through an XML template file.
 * GetLaunchableProcessListCount runs the same query without paging arguments and returns the row
 * count. Both assign the shared settings field from LoadSettings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Web.Services;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    public partial class RuntimeService : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns a list of launchable processes.
        /// </summary>
        [WebMethod(Description = "Returns a list of launchable processes.")]
        [SoapHeader("LaunchableProcessListHeader")]
        public XmlNode GetLaunchableProcessList()
        {
            // The HTTP method decides where parameters come from; any method other than GET or
            // POST skips parameter reading, so every value below keeps its default.
            string requestMethod = HttpContext.Current.Request.HttpMethod;
            string categoryName = null;
            string delegateUsername = null;
            string templatePath = null;
            // Defaults: first page of up to 1000 rows, local time output, no category, delegation,
            // template or impersonation; they also stand when a SOAP call carries no header.
            int size = 1000;
            int page = 1;
            bool utc = false;
            string impersonateUsername = null;

            // Sets parameters from SOAP header.
            if (requestMethod == "POST" || requestMethod == "GET")
            {
                // A POST counts as SOAP when it has a non-empty SOAPAction header or a content
                // type containing application/soap+xml; every other GET or POST is read through
                // the request indexer, which searches query string and form values alike.
                if (requestMethod == "POST" && (HttpContext.Current.Request.Headers["SOAPAction"]?.Length > 0 || HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
                {
                    // A SOAP call without the header leaves all defaults in place, giving an
                    // unfiltered first page of 1000 for the caller's own identity.
                    if (LaunchableProcessListHeader != null)
                    {
                        categoryName = LaunchableProcessListHeader.ProcessCategory;
                        delegateUsername = LaunchableProcessListHeader.DelegateUsername;
                        templatePath = LaunchableProcessListHeader.Template;
                        size = LaunchableProcessListHeader.Size;
                        page = LaunchableProcessListHeader.Page;
                        utc = LaunchableProcessListHeader.Utc;
                        impersonateUsername = LaunchableProcessListHeader.ImpersonateUsername;
                    }
                }
                else
                {
                    categoryName = HttpContext.Current.Request["processCategory"];
                    delegateUsername = HttpContext.Current.Request["delegateUsername"];
                    templatePath = HttpContext.Current.Request["template"];
                    // A missing or empty size keeps 1000; a non-numeric one such as "abc" is a
                    // client fault, while a numeric but negative one is rejected by the range
                    // check further down.
                    if (HttpContext.Current.Request["size"]?.Length > 0)
                    {
                        if (!int.TryParse(HttpContext.Current.Request["size"], out size))
                        {
                            throw new SoapException("The specified page size '" + HttpContext.Current.Request["size"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
                        }
                    }
                    // Same rule for page: empty keeps 1, non-numeric is a client fault.
                    if (HttpContext.Current.Request["page"]?.Length > 0)
                    {
                        if (!int.TryParse(HttpContext.Current.Request["page"], out page))
                        {
                            throw new SoapException("The specified page number '" + HttpContext.Current.Request["page"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
                        }
                    }
                    if (HttpContext.Current.Request["utc"]?.Length > 0)
                    {
                        // Matching is case-insensitive through ToLower, so "TRUE" and "True" both
                        // set utc; any other text, e.g. "yes", is a client fault.
                        switch (HttpContext.Current.Request["utc"].ToLower())
                        {
                            case "false":
                                break;
                            case "true":
                                utc = true;
                                break;
                            default:
                                throw new SoapException("The specified UTC flag '" + HttpContext.Current.Request["utc"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                        }
                    }
                    impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                }
            }

            // These range checks run for both parameter sources, so header values are held to the
            // same limits: size may be 0 or more, page must be 1 or more.
            if (size < 0)
            {
                throw new SoapException("The specified page size '" + size.ToString() + "' is invalid. The value must be greater or equal to 0.", SoapException.ClientFaultCode);
            }
            if (page < 1)
            {
                throw new SoapException("The specified page number '" + page.ToString() + "' is invalid. The value must be greater or equal to 1.", SoapException.ClientFaultCode);
            }

            // Assigns the shared settings field; its PortalUrl is used to build every link in the
            // output.
            settings = myWebServiceController.LoadSettings();
            // Left unassigned here on purpose: both delegation branches below either assign it or
            // throw, so it is always set before links use it.
            int currentUserId;
            int categoryId = -1;
            bool isDelegationContext = false;
            string templateFile = null;
            bool isDefaultOutput = false;
            bool isTemplateOutput = false;
            WorkflowDelegatedUserIdentity delegateUserIdentity = null;

            // A new manager is built per request from the configured provider names and connection
            // strings; it serves the category lookup, the process query and the category list.
            var newRequestsManager = new NewRequestsManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);

            // Gets the user information.
            WorkflowUserIdentity userIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            // Impersonation applies only when the real caller passes the allowed-users check and a
            // name was supplied; otherwise the supplied name is ignored and the caller's own
            // identity stays in use.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                userIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                // An impersonated name that resolves to no user is a client fault rather than a
                // silent fallback to the caller.
                if (!userIdentity.IsIdentified)
                {
                    throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
                }
            }

            // Gets information of the delegator user.
            if (!string.IsNullOrEmpty(delegateUsername))
            {
                // The delegation is looked up against the current identity's user ID, which is the
                // impersonated user when impersonation took effect.
                delegateUserIdentity = new WorkflowDelegatedUserIdentity(delegateUsername, userIdentity.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (delegateUserIdentity.IsIdentified)
                {
                    // The delegator must exist and have at least one participant entry for the
                    // current user; then currentUserId becomes the delegator's ID, later written
                    // into links as ID_USER_DELEGATOR.
                    if (delegateUserIdentity.Participants.Count > 0)
                    {
                        currentUserId = delegateUserIdentity.UserId;
                        isDelegationContext = true;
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
                // Without a delegate name the effective user is the caller or the impersonated
                // user.
                currentUserId = userIdentity.UserId;
            }

            // Language, culture and time zone always come from the caller or impersonated
            // identity, never from the delegator, even in a delegation context.
            string language = GetUserLanguage(userIdentity);
            CultureInfo userCulture = CultureInfo.CreateSpecificCulture(language);
            // An unknown time zone ID makes GetTimeZone return null here, so the default time zone
            // is used instead.
            TimeZoneInformation userTimeZone = TimeZoneInformation.GetTimeZone(userIdentity.TimeZoneId) ?? TimeZoneInformation.GetDefaultTimeZone();

            // Verifies if the output has to be displayed using the default way or the way defined in the specified template.
            if (!string.IsNullOrEmpty(templatePath))
            {
                // The template path is resolved under the application's App_Data folder; a null
                // result or a missing file is a client fault, so template mode only starts with an
                // existing file.
                templateFile = ResolveTemplatePath(Server.MapPath("~/App_Data"), templatePath);
                if (templateFile == null || !File.Exists(templateFile))
                {
                    throw new SoapException("The specified template '" + templatePath + "' does not exists.", SoapException.ClientFaultCode);
                }
                // Exactly one of isTemplateOutput and isDefaultOutput ends up true, which selects
                // the rendering branch below.
                isTemplateOutput = true;
            }
            else
            {
                isDefaultOutput = true;
            }

            // Results are ordered by process name ascending.
            var columnsOrderByList = new KeyedList
                {
                    {"NAME", "ASC"}
                };

            // Gets category ID using the specified category's name.
            if (!string.IsNullOrEmpty(categoryName))
            {
                // GetCategoryIdByName signals an unknown name with -1, which becomes a client
                // fault; when no category is named, categoryId stays -1 and the category filter
                // flag passed to GetProcesses is false.
                categoryId = newRequestsManager.GetCategoryIdByName(categoryName);
                if (categoryId == -1)
                {
                    throw new SoapException("The specified process category '" + categoryName + "' is not a valid category in DalviVio.", SoapException.ClientFaultCode);
                }
            }

            // Gets roles.
            bool isAdministrator;
            bool isProcessFolderManager;
            // In a delegation context the delegator's roles decide what is listed, not those of
            // the caller.
            if (!isDelegationContext)
            {
                isAdministrator = userIdentity.IsAdministrator;
                isProcessFolderManager = userIdentity.IsProcessFolderManager;
            }
            else
            {
                isAdministrator = delegateUserIdentity.IsAdministrator;
                isProcessFolderManager = delegateUserIdentity.IsProcessFolderManager;
            }
            // Either role alone is enough for the full-administration query.
            bool isFullAdministration = isAdministrator || isProcessFolderManager;

            string processesAsRequester;
            if (!isDelegationContext)
            {
                // Requester process IDs are joined with commas, e.g. keys 12 and 40 give "12,40";
                // with none, "-1" is passed so the list argument is never empty.
                processesAsRequester = userIdentity.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", userIdentity.ProcessesAsRequester.Keys) : "-1";
            }
            else
            {
                processesAsRequester = delegateUserIdentity.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", delegateUserIdentity.ProcessesAsRequester.Keys) : "-1";
            }

            // Gets the launchable process list.
            DataSet processList = newRequestsManager.GetProcesses(isFullAdministration, processesAsRequester, string.IsNullOrEmpty(categoryName) == false, categoryId.ToString(), columnsOrderByList, page, size);
            // All categories are loaded once and narrowed per process through a row filter on the
            // view below.
            DataSet categories = newRequestsManager.GetProcessCategories();
            // Both views are reused for every row; their RowFilter is reset on each iteration.
            var processesView = processList.Tables["WFPROCESS_CATEGORY"].DefaultView;
            var categoriesView = categories.Tables["CATEGORY"].DefaultView;

            XmlDocument xmlDocument = new XmlDocument();
            // Only the default branch fills this attribute list, for the root element.
            var attributeList = new KeyedList();

            if (isDefaultOutput)
            {
                // Default output. 
                // Creates the inner document containing RSS with DalviVio extensions.
                var rssNamespace = "http://www.dalvivio.example/xsd/rss/schema-v1-0.xsd";
                // The root declares RSS version 2.0 and binds the wfg prefix to the extension
                // namespace used by the prefixed elements below.
                attributeList.Add("version", "2.0");
                attributeList.Add("xmlns:wfg", rssNamespace);
                var nodeRoot = Helper.AddXmlElement(xmlDocument, xmlDocument, "rss", string.Empty, attributeList);
                var nodeParent = Helper.AddXmlElement(xmlDocument, nodeRoot, "channel", string.Empty, null);
                Helper.AddXmlElement(xmlDocument, nodeParent, "title", GetLabel(language, "LaunchableProcessListTitle"), null);
                Helper.AddXmlElement(xmlDocument, nodeParent, "description", GetLabel(language, "LaunchableProcessListDescription"), null);
                // With utc the current UTC time goes through Helper.FormatDateTimeToUtc; otherwise
                // it is converted to the user's time zone and printed in the user culture's
                // default date-time format.
                Helper.AddXmlElement(xmlDocument, nodeParent, "pubDate", utc ? Helper.FormatDateTimeToUtc(DateTime.UtcNow) : userTimeZone.ToLocalTime(DateTime.UtcNow).ToString(userCulture), null);
                Helper.AddXmlElement(xmlDocument, nodeParent, "language", language, null);
                // This overload takes a prefix and a namespace and creates the wfg extension
                // elements.
                Helper.AddXmlElement(xmlDocument, nodeParent, "wfg", "userTimeZoneId", rssNamespace, userTimeZone.Identifier.ToString(), null);
                Helper.AddXmlElement(xmlDocument, nodeParent, "wfg", "userTimeZoneName", rssNamespace, userTimeZone.DisplayName, null);
                // The list link adds ID_CATEGORY only when a category was named and
                // ID_USER_DELEGATOR only in delegation; e.g. category 7 without delegation ends
                // with "REQUEST_QUERY=PROCESS_LIST&ID_CATEGORY=7".
                Helper.AddXmlElement(xmlDocument, nodeParent, "link", settings.PortalUrl + "?QUERY=CONTEXT&NO_REDIR=Y&REQUEST_QUERY=PROCESS_LIST" + (string.IsNullOrEmpty(categoryName) == false ? "&ID_CATEGORY=" + categoryId.ToString() : string.Empty) + (isDelegationContext ? "&ID_USER_DELEGATOR=" + currentUserId.ToString() : string.Empty), null);
                Helper.AddXmlElement(xmlDocument, nodeParent, "wfg", "DalviVioServerVersion", rssNamespace, GetDalviVioVersion(), null);

                // One item per row of the paged process table, in the name order requested above.
                foreach (DataRowView drv in processesView)
                {
                    var nodeProcess = Helper.AddXmlElement(xmlDocument, nodeParent, "item", string.Empty, null);
                    // A missing ID_PROCESS falls back to -1, as do the other integer reads in this
                    // loop.
                    Helper.AddXmlElement(xmlDocument, nodeProcess, "guid", DataAccess.GetInt32FieldValue(drv, "ID_PROCESS", -1).ToString(), null);
                    // Title joins name and version, e.g. name "Leave" with version 3 gives "Leave
                    // v3".
                    Helper.AddXmlElement(xmlDocument, nodeProcess, "title", DataAccess.GetStringFieldValue(drv, "NAME", string.Empty) + " v" + DataAccess.GetInt32FieldValue(drv, "VERSION", -1).ToString(), null);
                    Helper.AddXmlElement(xmlDocument, nodeProcess, "description", DataAccess.GetStringFieldValue(drv, "DESCRIPTION", string.Empty), null);

                    // Getting categories of the process. 
                    categoriesView.RowFilter = "ID_PROCESS=" + DataAccess.GetInt32FieldValue(drv, "ID_PROCESS", -1).ToString();
                    // The filter keeps only category rows for this process. Names are joined with
                    // a trailing comma that Substring removes, e.g. "HR,Finance," becomes
                    // "HR,Finance". The count check keeps Substring away from an empty string, and
                    // a process without categories gets no category element.
                    if (categoriesView.Count > 0)
                    {
                        string categoriesStr = string.Empty;
                        foreach (DataRow dr in categoriesView.ToTable().Rows)
                        {
                            categoriesStr += DataAccess.GetStringFieldValue(dr, "NAME", string.Empty) + ",";
                        }
                        Helper.AddXmlElement(xmlDocument, nodeProcess, "category", categoriesStr.Substring(0, categoriesStr.Length - 1), null);
                    }

                    // The start link carries the process ID and, in delegation, the delegator's
                    // ID, so the portal opens the launch in the right context.
                    Helper.AddXmlElement(xmlDocument, nodeProcess, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_START&NO_REDIR=Y&ID_PROCESS=" + DataAccess.GetInt32FieldValue(drv, "ID_PROCESS", -1).ToString() + (isDelegationContext ? "&ID_USER_DELEGATOR=" + currentUserId.ToString() : string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, nodeProcess, "wfg", "processName", rssNamespace, DataAccess.GetStringFieldValue(drv, "NAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, nodeProcess, "wfg", "processVersion", rssNamespace, DataAccess.GetInt32FieldValue(drv, "VERSION", -1).ToString(), null);
                    // The status is written as the raw status ID string from the row.
                    Helper.AddXmlElement(xmlDocument, nodeProcess, "wfg", "processStatus", rssNamespace, DataAccess.GetStringFieldValue(drv, "ID_PROCESS_STATUS", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, nodeProcess, "wfg", "processHelpText", rssNamespace, DataAccess.GetStringFieldValue(drv, "HELP", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, nodeProcess, "wfg", "processHelpLink", rssNamespace, DataAccess.GetStringFieldValue(drv, "HELP_LINK", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, nodeProcess, "wfg", "processSupportEmail", rssNamespace, DataAccess.GetStringFieldValue(drv, "HELP_MAIL", string.Empty), null);
                }

            }
            else if (isTemplateOutput)
            {
                // Template output. 
                Hashtable globals = new Hashtable();

                // Gets locale settings.
                DateTime systemDate = DateTime.UtcNow;
                // Each key here is a global placeholder handed to BuildWsContentFromTemplate
                // together with the process data.
                globals.Add("LIST_TITLE", GetLabel(language, "LaunchableProcessListTitle"));
                globals.Add("LIST_DESC", GetLabel(language, "LaunchableProcessListDescription"));
                // With utc, date and time use fixed invariant-style patterns (yyyy-MM-dd and
                // 24-hour HH:mm:ss) on UTC; otherwise the user culture's short date and long time
                // patterns are applied after converting to the user's time zone.
                globals.Add("SYSTEM_DATE", utc ? systemDate.ToString("yyyy-MM-dd") : userTimeZone.ToLocalTime(systemDate).ToString(userCulture.DateTimeFormat.ShortDatePattern, userCulture));
                globals.Add("SYSTEM_TIME", utc ? systemDate.ToString("HH:mm:ss") : userTimeZone.ToLocalTime(systemDate).ToString(userCulture.DateTimeFormat.LongTimePattern, userCulture));
                globals.Add("SYSTEM_DATETIME", utc ? Helper.FormatDateTimeToUtc(systemDate) : userTimeZone.ToLocalTime(systemDate).ToString(userCulture));
                globals.Add("USER_LANGUAGE", language);
                globals.Add("USER_TIME_ZONE_ID", userTimeZone.Identifier.ToString());
                globals.Add("USER_TIME_ZONE_NAME", userTimeZone.DisplayName);
                // The link is HTML-encoded because it is placed into XML text, so each & becomes
                // &amp; and the loaded document stays well formed.
                globals.Add("PROCESS_LAUNCH_LIST_LINK", HttpUtility.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&NO_REDIR=Y&REQUEST_QUERY=PROCESS_LIST" + (string.IsNullOrEmpty(categoryName) == false ? "&ID_CATEGORY=" + categoryId.ToString() : string.Empty) + (isDelegationContext ? "&ID_USER_DELEGATOR=" + currentUserId.ToString() : string.Empty)));
                globals.Add("DALVIVIO_SERVER_VERSION", GetDalviVioVersion());

                // Custom data source for the template.
                processList.Tables["WFPROCESS_CATEGORY"].Columns["ID_PROCESS"].ColumnName = "PROCESS_ID";
                // Columns are renamed in place to the names the template uses; from here on the
                // old names no longer exist in this table, so the code below reads PROCESS_ID and
                // the other new names.
                processList.Tables["WFPROCESS_CATEGORY"].Columns["ID_FOLDER"].ColumnName = "PROCESS_FOLDER_ID";
                processList.Tables["WFPROCESS_CATEGORY"].Columns["NAME"].ColumnName = "PROCESS_NAME";
                processList.Tables["WFPROCESS_CATEGORY"].Columns["DESCRIPTION"].ColumnName = "PROCESS_DESC";
                processList.Tables["WFPROCESS_CATEGORY"].Columns["VERSION"].ColumnName = "PROCESS_VERSION";
                processList.Tables["WFPROCESS_CATEGORY"].Columns["ID_PROCESS_STATUS"].ColumnName = "PROCESS_STATUS";
                processList.Tables["WFPROCESS_CATEGORY"].Columns["HELP"].ColumnName = "PROCESS_HELP_TEXT";
                processList.Tables["WFPROCESS_CATEGORY"].Columns["HELP_LINK"].ColumnName = "PROCESS_HELP_LINK";
                processList.Tables["WFPROCESS_CATEGORY"].Columns["HELP_MAIL"].ColumnName = "PROCESS_SUPPORT_EMAIL";
                // Two extra string columns are added and filled per row below.
                processList.Tables["WFPROCESS_CATEGORY"].Columns.Add("PROCESS_CATEGORY", Type.GetType("System.String"));
                processList.Tables["WFPROCESS_CATEGORY"].Columns.Add("PROCESS_LAUNCH_LINK", Type.GetType("System.String"));
                foreach (DataRow dr in processList.Tables["WFPROCESS_CATEGORY"].Rows)
                {
                    // Text values are HTML-encoded before templating; a DBNull value turns into an
                    // empty string through ToString.
                    dr["PROCESS_NAME"] = HttpUtility.HtmlEncode(dr["PROCESS_NAME"].ToString());
                    dr["PROCESS_DESC"] = HttpUtility.HtmlEncode(dr["PROCESS_DESC"].ToString());
                    dr["PROCESS_HELP_TEXT"] = HttpUtility.HtmlEncode(dr["PROCESS_HELP_TEXT"].ToString());
                    dr["PROCESS_HELP_LINK"] = HttpUtility.HtmlEncode(dr["PROCESS_HELP_LINK"].ToString());
                    dr["PROCESS_SUPPORT_EMAIL"] = HttpUtility.HtmlEncode(dr["PROCESS_SUPPORT_EMAIL"].ToString());

                    // Getting categories of the process.
                    categoriesView.RowFilter = "ID_PROCESS=" + dr["PROCESS_ID"]?.ToString();
                    // The filter column stays ID_PROCESS because only the process table was
                    // renamed, not the category table; joining and trimming work as in the default
                    // branch, and the column stays null for a process without categories.
                    if (categoriesView.Count > 0)
                    {
                        string categoriesStr = string.Empty;
                        foreach (DataRow dro in categoriesView.ToTable().Rows)
                        {
                            categoriesStr += DataAccess.GetStringFieldValue(dro, "NAME", string.Empty) + ",";
                        }
                        dr["PROCESS_CATEGORY"] = HttpUtility.HtmlEncode(categoriesStr.Substring(0, categoriesStr.Length - 1));
                    }

                    // Same start link as the default branch, HTML-encoded for the template.
                    dr["PROCESS_LAUNCH_LINK"] = HttpUtility.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_START&NO_REDIR=Y&ID_PROCESS=" + dr["PROCESS_ID"]?.ToString() + (isDelegationContext ? "&ID_USER_DELEGATOR=" + currentUserId.ToString() : string.Empty));
                }

                // The whole dataset is handed over under PROCESS_ITEM, and the same key is passed
                // as the repeated section name together with the WF_ tag patterns.
                globals.Add("PROCESS_ITEM", processList);
                try
                {
                    // The template's output must be well-formed XML; a failure while building or
                    // loading it becomes a client fault carrying the original exception. The raw
                    // user time zone ID is passed here, not the resolved fallback zone.
                    xmlDocument.LoadXml(Helper.BuildWsContentFromTemplate(templateFile, Encoding.UTF8, globals, "PROCESS_ITEM", "<WF_{0}>", "</WF_{0}>", language, userIdentity.TimeZoneId, utc));
                }
                catch (Exception ex)
                {
                    throw new SoapException("An error occurred while loading the XML response template.", SoapException.ClientFaultCode, ex);
                }
            }

            // Views and datasets are disposed once the XML document is built; the returned node
            // belongs to xmlDocument and does not depend on them.
            categoriesView.Dispose();
            processesView.Dispose();
            categories.Dispose();
            processList.Dispose();

            // Default mode returns the rss element; template mode returns whatever root element
            // the template produced.
            return xmlDocument.DocumentElement;
        }

        /// <summary>
        /// Returns the number of launchable processes.
        /// </summary>
        [WebMethod(Description = "Returns the number of launchable processes.")]
        [SoapHeader("LaunchableProcessListHeader")]
        public int GetLaunchableProcessListCount()
        {
            // Reads only category, delegate and impersonation parameters, following the same
            // SOAP-or-request rules as the list method; paging, utc and template do not apply to a
            // count.
            string requestMethod = HttpContext.Current.Request.HttpMethod;
            string categoryName = null;
            string delegateUsername = null;
            string impersonateUsername = null;

            // Sets parameters from SOAP header.
            if (requestMethod == "POST" || requestMethod == "GET")
            {
                // Same SOAP detection as the list method: a SOAPAction header or a SOAP 1.2
                // content type on a POST.
                if (requestMethod == "POST" && (HttpContext.Current.Request.Headers["SOAPAction"]?.Length > 0 || HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
                {
                    if (LaunchableProcessListHeader != null)
                    {
                        categoryName = LaunchableProcessListHeader.ProcessCategory;
                        delegateUsername = LaunchableProcessListHeader.DelegateUsername;
                        impersonateUsername = LaunchableProcessListHeader.ImpersonateUsername;
                    }
                }
                else
                {
                    categoryName = HttpContext.Current.Request["processCategory"];
                    delegateUsername = HttpContext.Current.Request["delegateUsername"];
                    impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                }
            }

            // Assigned for consistency with the list method, though no link is built in this
            // method.
            settings = myWebServiceController.LoadSettings();

            int categoryId = -1;
            bool isDelegationContext = false;
            int processListCount;
            WorkflowDelegatedUserIdentity delegateUserIdentity = null;

            var newRequestsManager = new NewRequestsManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);

            // Gets the user information.
            WorkflowUserIdentity userIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
            // Impersonation follows the same allowed-user rule and fails the same way for an
            // unknown name.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                userIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (!userIdentity.IsIdentified)
                {
                    throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
                }
            }

            // Gets information of the delegator user.
            if (!string.IsNullOrEmpty(delegateUsername))
            {
                // Delegation is validated exactly as in the list method; only the flag is kept
                // because no delegator ID has to go into links.
                delegateUserIdentity = new WorkflowDelegatedUserIdentity(delegateUsername, userIdentity.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                if (delegateUserIdentity.IsIdentified)
                {
                    if (delegateUserIdentity.Participants.Count > 0)
                    {
                        isDelegationContext = true;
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

            // The ordering list is passed through to the query although only the row count is
            // used.
            var columnsOrderByList = new KeyedList
                {
                    {"NAME", "ASC"}
                };

            // Gets category ID using the specified category's name.
            if (!string.IsNullOrEmpty(categoryName))
            {
                // An unknown category name is a client fault here too, so the count and the list
                // reject the same inputs.
                categoryId = newRequestsManager.GetCategoryIdByName(categoryName);
                if (categoryId == -1)
                {
                    throw new SoapException("The specified process category '" + categoryName + "' is not a valid category in DalviVio.", SoapException.ClientFaultCode);
                }
            }

            // Gets roles.
            bool isAdministrator;
            bool isProcessFolderManager;
            // Roles and the requester list are taken from the delegator in a delegation context,
            // matching the list method so both apply the same filter.
            if (!isDelegationContext)
            {
                isAdministrator = userIdentity.IsAdministrator;
                isProcessFolderManager = userIdentity.IsProcessFolderManager;
            }
            else
            {
                isAdministrator = delegateUserIdentity.IsAdministrator;
                isProcessFolderManager = delegateUserIdentity.IsProcessFolderManager;
            }
            bool isFullAdministration = isAdministrator || isProcessFolderManager;

            string processesAsRequester;
            if (!isDelegationContext)
            {
                processesAsRequester = userIdentity.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", userIdentity.ProcessesAsRequester.Keys) : "-1";
            }
            else
            {
                // As in the list method, an empty requester list becomes "-1".
                processesAsRequester = delegateUserIdentity.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", delegateUserIdentity.ProcessesAsRequester.Keys) : "-1";
            }

            // Gets the launchable process list.
            DataSet dsProcessesList = newRequestsManager.GetProcesses(isFullAdministration, processesAsRequester, string.IsNullOrEmpty(categoryName) == false, categoryId.ToString(), columnsOrderByList);
            // Counts the rows returned by the GetProcesses overload that takes no page or size
            // arguments.
            processListCount = dsProcessesList.Tables["WFPROCESS_CATEGORY"].Rows.Count;

            // The dataset is released before returning, since only the count leaves the method.
            dsProcessesList.Dispose();
            return processListCount;
        }
    }
}
