/*
 * Serves two web-service operations over workflow request comments: one returns how many comments
 * a single request has, and the other returns a paged, sorted list of the comments visible to the
 * caller as an XML node. Both read their inputs from a SOAP header when a POST carries a
 * SOAPAction header or a soap+xml content type, and from request parameters otherwise. Each then
 * resolves the acting identity, optionally through a delegation, and checks access through
 * CommentsManager before any comment data is returned. The list operation builds either an RSS 2.0
 * document with extra wfg-namespaced elements or a document rendered from an XML template under
 * App_Data. Dates are written in UTC or in the user's time zone and culture.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.IO;
using System.Data;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.XPath;
using Selnotec.My.Collections;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    public partial class RuntimeService : WebService
    {
        #region WebMethods

        /// <summary>
        /// <para>[Français] Accède aux commentaires d’une requête</para>
        /// <para>[Anglais] Gets request comments</para>
        /// </summary>
        /// <param name="processInstanceId">
        /// <para>[Français] ID de la requête</para>
        /// <para>[Anglais] Request ID</para>
        /// </param>
        /// <returns>
        /// <para>[Français] Le nombre de commentaires</para>
        /// <para>[Anglais] The comments count</para>
        /// </returns>
        /// <exception cref="SoapException">
        /// <para>[Français] Accès refusé</para>
        /// <para>[Anglais] Access denied</para>
        /// </exception>
        /// <remarks>
        /// <para>[Français] Utilisation de la méthode HTTP GET possible avec des paramètres de requête (ex. : processInstanceId)</para>
        /// <para>[Anglais] HTTP GET method allowed with query parameters (e.g.: processInstanceId)</para>
        /// </remarks>
        [WebMethod(Description = "Returns the number of request comments.")]
        [SoapHeader("ProcessInstanceCommentListHeader")]
        public Int32 GetProcessInstanceCommentListCount(Int32 processInstanceId)
        {
            // User identification
            String delegateUsername = null;
            // Set when inputs must come from query string or form fields rather than the SOAP
            // header; HTTP verbs other than POST and GET leave it false, so no delegate name is
            // read at all.
            Boolean useRequestParameters = false;

            switch (HttpContext.Current.Request.HttpMethod)
            {
                // A POST counts as SOAP when it has a non-empty SOAPAction header (SOAP 1.1) or a
                // soap+xml content type (SOAP 1.2); any other POST, such as a plain form post,
                // falls back to request parameters.
                case "POST":
                    {
                        // Identification is done via Soap Header
                        if ((!String.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"])) ||
                            (HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
                        {
                            // The header is optional for SOAP callers; when it is absent the call
                            // runs as the authenticated user with no delegation.
                            if (this.ProcessInstanceCommentListHeader != null)
                            {
                                delegateUsername = this.ProcessInstanceCommentListHeader.DelegateUsername;
                            }
                        }
                        else
                        {
                            useRequestParameters = true;
                        }
                        break;
                    }
                case "GET":
                    {
                        useRequestParameters = true;
                        break;
                    }
            }

            // HttpRequest's indexer looks in the query string, form, cookies and server variables,
            // so the name may come from any of them; a missing key yields null, which means no
            // delegation.
            if (useRequestParameters)
            {
                // Identification is done via request parameters
                delegateUsername = HttpContext.Current.Request["delegateUsername"];
            }

            // Settings are reloaded on every call so configuration changes take effect
            // immediately.
            this.settings = myWebServiceController.LoadSettings();

            // Filled in by whichever identity branch runs below; each branch either sets all three
            // or throws.
            Int32 identityUserId;
            Int32 identityDirectoryId;
            Boolean isAuthorized;

            // CommentsManager receives the lists of provider names and connection strings plus the
            // distributed-database flag, while the identity objects below use the single provider
            // name and connection string.
            var commentsManager = new CommentsManager(myWebServiceController.DalviVioProviderNames,
                myWebServiceController.DalviVioConnectionStrings,
                myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);

            Int32 processId = commentsManager.GetProcessId(processInstanceId);

            // -1 marks a request that cannot be found; it is rejected before any identity work, so
            // an unknown ID gives a "does not exist" fault rather than an access-denied one.
            if (processId == -1)
            {
                throw new SoapException(String.Format("The request #{0} does not exists!", processInstanceId.ToString()), SoapException.ClientFaultCode);
            }

            // The authenticated caller; its UserId is needed even in delegation mode because the
            // delegated identity is looked up relative to it.
            var currentIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                myWebServiceController.DalviVioProviderName,
                myWebServiceController.DalviVioConnectionString,
                myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // With a delegate name, permissions are evaluated for the named user instead of the
            // caller; that user must exist and have at least one active delegation to the caller,
            // otherwise a client fault is raised.
            if (!String.IsNullOrEmpty(delegateUsername))
            {
                var delegatedIdentity = new WorkflowDelegatedUserIdentity(delegateUsername,
                    currentIdentity.UserId,
                    myWebServiceController.DalviVioProviderName,
                    myWebServiceController.DalviVioConnectionString,
                    myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                if (delegatedIdentity.IsIdentified)
                {
                    // An empty Participants list means the named user exists but no active
                    // delegation links them to the caller.
                    if (delegatedIdentity.Participants.Count > 0)
                    {
                        // Administrators and members of the process's manager or supervisor groups
                        // pass the final check without the per-request rule.
                        isAuthorized = (delegatedIdentity.IsAdministrator ||
                            (delegatedIdentity.IsMemberOfProcessManager(processId)) ||
                            (delegatedIdentity.IsMemberOfProcessSupervisor(processId)));

                        // In delegation mode the delegator's user and directory IDs are the ones
                        // used for the per-request check.
                        identityUserId = delegatedIdentity.UserId;
                        identityDirectoryId = delegatedIdentity.DirectoryId;
                    }
                    else
                    {
                        throw new SoapException(String.Format("There are no active delegations found from delegate user '{0}' to current user '{1}'.", delegateUsername, myWebServiceController.CurrentIdentityFullUsername), SoapException.ClientFaultCode);
                    }
                }
                else
                {
                    throw new SoapException(String.Format("The specified delegate username '{0}' is not a valid user in DalviVio.", delegateUsername), SoapException.ClientFaultCode);
                }
            }
            else
            {
                // Without delegation the same role test is applied to the caller directly.
                isAuthorized = (currentIdentity.IsAdministrator
                    || currentIdentity.IsMemberOfProcessManager(processId)
                    || currentIdentity.IsMemberOfProcessSupervisor(processId));

                identityUserId = currentIdentity.UserId;
                identityDirectoryId = currentIdentity.DirectoryId;
            }

            // Access is granted if the role test passed or CanReadComment allows this user and
            // directory on this request; because || short-circuits, CanReadComment is consulted
            // only when the role test fails.
            if (!(isAuthorized || commentsManager.CanReadComment(processInstanceId, identityUserId, identityDirectoryId)))
            {
                throw new SoapException("You do not have permission to access the comments!", SoapException.ClientFaultCode);
            }

            // Only the number of comments is returned here, not the comment rows themselves.
            return commentsManager.CommentsCount(processInstanceId);
        }

        /// <summary>
        /// <para>[Français] Accède à la liste des commentaires postés par les participants aux requêtes dans lesquelles l’utilisateur authentifié est impliqué</para>
        /// <para>[Anglais] Gets list of comments posted by request participants</para>
        /// </summary>
        /// <returns>
        /// <para>[Français] Nœud XML contenant les commentaires</para>
        /// <para>[Anglais] XML node containing comments</para>
        /// </returns>
        /// <exception cref="SoapException">
        /// <para>[Français] Accès refusé</para>
        /// <para>[Anglais] Access denied</para>
        /// </exception>
        /// <remarks>
        /// <para>[Français] Utilisation de la méthode HTTP GET possible avec des paramètres de requête (ex. : size, page, utc)</para>
        /// <para>[Anglais] HTTP GET method allowed with query parameters (e.g.: size, page, utc)</para>
        /// </remarks>
        [WebMethod(Description = "Returns a list of comments.")]
        [SoapHeader("CommentListHeader")]
        public XmlNode GetCommentList()
        {
            // Identification and filter criterias
            String delegateUsername = null;
            // Defaults used when neither header nor parameters supply a value: no template (RSS
            // output), no date filter (MinValue), first page of 1000 comments, date-descending
            // order and local-time output.
            String template = null;
            DateTime postedSince = DateTime.MinValue;
            String sortBy = null;
            String sortOrder = null;
            Int32 pageSize = 1000;
            Int32 pageNumber = 1;
            Boolean utc = false;
            // Set only when a template name is given and resolves to an existing file.
            String responseTemplatePath = null;
            // Honoured only for callers listed in AllowedUsersConfig; see the impersonation step
            // below.
            String impersonateUsername = null;
            Boolean useRequestParameters = false;

            switch (HttpContext.Current.Request.HttpMethod)
            {
                case "POST":
                    {
                        // Identification and filter criterias via Soap Header
                        if ((!String.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"])) ||
                            (HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
                        {
                            // Every filter field is copied from the header at once, so a SOAP
                            // caller that sends a header replaces all of the defaults above with
                            // whatever the header carries.
                            if (this.CommentListHeader != null)
                            {
                                delegateUsername = this.CommentListHeader.DelegateUsername;
                                template = this.CommentListHeader.Template;
                                postedSince = this.CommentListHeader.PostedSince;
                                sortBy = this.CommentListHeader.SortBy;
                                sortOrder = this.CommentListHeader.SortOrder;
                                pageSize = this.CommentListHeader.Size;
                                pageNumber = this.CommentListHeader.Page;
                                utc = this.CommentListHeader.Utc;
                                impersonateUsername = this.CommentListHeader.ImpersonateUsername;
                            }
                        }
                        else
                        {
                            useRequestParameters = true;
                        }
                        break;
                    }
                case "GET":
                    {
                        useRequestParameters = true;
                        break;
                    }
            }

            if (useRequestParameters)
            {
                // Identification and filter criterias via request parameters
                delegateUsername = HttpContext.Current.Request["delegateUsername"];
                template = HttpContext.Current.Request["template"];

                // An absent or empty postedSince keeps MinValue; a present value that
                // DateTime.TryParse rejects, such as "yesterday", is a client fault instead of
                // being ignored. Parsing follows the server's current culture.
                if (!String.IsNullOrEmpty(HttpContext.Current.Request["postedSince"]) &&
                    (!DateTime.TryParse(HttpContext.Current.Request["postedSince"], out postedSince)))
                {
                    throw new SoapException(String.Format("The specified posted since date '{0}' is invalid. The value must be of type DateTime.", HttpContext.Current.Request["postedSince"]), SoapException.ClientFaultCode);
                }

                sortBy = HttpContext.Current.Request["sortBy"];
                sortOrder = HttpContext.Current.Request["sortOrder"];

                // Size and page follow the same rule: missing keeps the default of 1000 and 1,
                // while a non-numeric value such as "10a" raises a client fault.
                if (!String.IsNullOrEmpty(HttpContext.Current.Request["size"]) &&
                    (!Int32.TryParse(HttpContext.Current.Request["size"], out pageSize)))
                {
                    throw new SoapException(String.Format("The specified page size '{0}' is invalid. The value must be numeric.", HttpContext.Current.Request["size"]), SoapException.ClientFaultCode);
                }

                if (!String.IsNullOrEmpty(HttpContext.Current.Request["page"]) &&
                    (!Int32.TryParse(HttpContext.Current.Request["page"], out pageNumber)))
                {
                    throw new SoapException(String.Format("The specified page number '{0}' is invalid. The value must be numeric.", HttpContext.Current.Request["page"]), SoapException.ClientFaultCode);
                }

                // The flag is matched case-insensitively, so "TRUE" and "False" both work; any
                // other value, including "1", is rejected.
                if (!String.IsNullOrEmpty(HttpContext.Current.Request["utc"]))
                {
                    switch (HttpContext.Current.Request["utc"].ToLower())
                    {
                        case "false":
                            {
                                break;
                            }
                        case "true":
                            {
                                utc = true;
                                break;
                            }
                        default:
                            {
                                throw new SoapException(String.Format("The specified UTC flag '{0}' is invalid. The value must be True or False.", HttpContext.Current.Request["utc"]), SoapException.ClientFaultCode);
                            }
                    }
                }
                impersonateUsername = HttpContext.Current.Request["impersonateusername"];
            }

            // Sort by
            if (String.IsNullOrEmpty(sortBy))
            {
                sortBy = "DATE_POST";
            }
            else
            {
                // The public values Date and Author are translated into the column lists passed to
                // CommentsManager; for example "Author" is lowercased to "author" and becomes
                // "LASTNAME,FIRSTNAME". The translated value also appears as SORT_BY in the portal
                // links built later.
                sortBy = sortBy.ToLower();

                switch (sortBy)
                {
                    case "date":
                        {
                            sortBy = "DATE_POST";
                            break;
                        }
                    case "author":
                        {
                            sortBy = "LASTNAME,FIRSTNAME";
                            break;
                        }
                    default:
                        {
                            // Any other value is rejected rather than passed on, so only these two
                            // fixed column lists can reach the comment query.
                            throw new SoapException(String.Format("The specified sort by '{0}' is invalid. The sort by must be one of the following values: Date (by default if null or empty) or Author.", sortBy), SoapException.ClientFaultCode);
                        }
                }
            }

            // Sort order
            if (String.IsNullOrEmpty(sortOrder))
            {
                // Newest comments come first by default.
                sortOrder = "DESC";
            }
            else
            {
                // Normalised so that only the literal ASC or DESC reaches the query and the links;
                // "Asc" becomes "ASC".
                sortOrder = sortOrder.ToLower();

                switch (sortOrder)
                {
                    case "asc":
                        {
                            sortOrder = "ASC";
                            break;
                        }
                    case "desc":
                        {
                            sortOrder = "DESC";
                            break;
                        }
                    default:
                        {
                            throw new SoapException(String.Format("The specified sort order '{0}' is invalid. The sort order must be one of the following values: Desc (by default if null or empty) or Asc.", sortOrder), SoapException.ClientFaultCode);
                        }
                }
            }

            // Reload settings on each call for immediate settings change
            this.settings = myWebServiceController.LoadSettings();

            var commentsManager = new CommentsManager(myWebServiceController.DalviVioProviderNames,
                myWebServiceController.DalviVioConnectionStrings,
                myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);

            // Starts as the authenticated caller but may be replaced by the impersonated user;
            // from then on the delegation lookup, language, time zone and user fields in the
            // output all follow that replacement.
            var currentIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername,
                myWebServiceController.DalviVioProviderName,
                myWebServiceController.DalviVioConnectionString,
                myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // Impersonation needs both a listed caller and a non-empty name; if the caller is not
            // listed, impersonateUsername is ignored and the call runs as the caller.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) &&
                !String.IsNullOrEmpty(impersonateUsername))
            {
                currentIdentity = new WorkflowUserIdentity(impersonateUsername,
                    myWebServiceController.DalviVioProviderName,
                    myWebServiceController.DalviVioConnectionString,
                    myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                // An unknown impersonation name is a client fault rather than a silent fallback to
                // the caller.
                if (!currentIdentity.IsIdentified)
                {
                    throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
                }
            }

            Int32 identityUserId;
            Int32 identityDirectoryId;
            // delegationMode decides whose comments are fetched and whether ID_USER_DELEGATOR is
            // added to portal links; delegatedIdentity stays null while it is false.
            Boolean delegationMode = false;
            WorkflowDelegatedUserIdentity delegatedIdentity = null;

            // The delegation is resolved against currentIdentity, which may already be the
            // impersonated user rather than the caller.
            if (!String.IsNullOrEmpty(delegateUsername))
            {
                delegatedIdentity = new WorkflowDelegatedUserIdentity(delegateUsername,
                    currentIdentity.UserId,
                    myWebServiceController.DalviVioProviderName,
                    myWebServiceController.DalviVioConnectionString,
                    myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

                if (delegatedIdentity.IsIdentified)
                {
                    if (delegatedIdentity.Participants.Count > 0)
                    {
                        // identityUserId now holds the delegator's ID; it is used for the read
                        // check and is emitted as delegatorUserId and ID_USER_DELEGATOR.
                        identityUserId = delegatedIdentity.UserId;
                        identityDirectoryId = delegatedIdentity.DirectoryId;
                        delegationMode = true;
                    }
                    else
                    {
                        throw new SoapException(String.Format("There are no active delegations found from delegate user '{0}' to current user '{1}'.", delegateUsername, myWebServiceController.CurrentIdentityFullUsername), SoapException.ClientFaultCode);
                    }
                }
                else
                {
                    throw new SoapException(String.Format("The specified delegate username '{0}' is not a valid user in DalviVio.", delegateUsername), SoapException.ClientFaultCode);
                }
            }
            else
            {
                identityUserId = currentIdentity.UserId;
                identityDirectoryId = currentIdentity.DirectoryId;
            }

            // Unlike the count operation there is no role shortcut here; the overload without a
            // request ID alone decides whether this user and directory may read comments.
            if (!commentsManager.CanReadComment(identityUserId, identityDirectoryId))
            {
                throw new SoapException("You do not have permission to access the comments!", SoapException.ClientFaultCode);
            }

            // Language comes from currentIdentity even in delegation mode, so output is localised
            // for the caller or impersonated user, not for the delegator.
            String currentLanguage = GetUserLanguage(currentIdentity);
            CultureInfo currentCulture = CultureInfo.CreateSpecificCulture(currentLanguage);
            // A time zone ID that GetTimeZone cannot resolve falls back to the default zone rather
            // than failing the call.
            TimeZoneInformation currentTimeZoneInformation = TimeZoneInformation.GetTimeZone(currentIdentity.TimeZoneId) ?? TimeZoneInformation.GetDefaultTimeZone();

            // Template content
            if (!String.IsNullOrEmpty(template))
            {
                // Template names are resolved relative to App_Data; a null result or a path with
                // no file behind it is a client fault, raised before any comments are queried.
                responseTemplatePath = ResolveTemplatePath(Server.MapPath("~/App_Data"), template);

                if (responseTemplatePath == null || !File.Exists(responseTemplatePath))
                {
                    throw new SoapException(String.Format("The specified template '{0}' does not exists.", template), SoapException.ClientFaultCode);
                }
            }

            // User comments
            DataSet ds = commentsManager.Comments(delegationMode ? delegatedIdentity : currentIdentity, this.settings, postedSince, sortBy, sortOrder, pageNumber, pageSize);

            // Alias columns names
            ds.Tables["WFPROCESS_INST_COMMENT"].Columns["ID_PROCESS_INST"].ColumnName = "PROCESS_INST_ID";
            // Provider column names are renamed to the names both output formats read, such as
            // ID_PROCESS_INST to PROCESS_INST_ID; the renames must run before either branch, since
            // both refer only to the new names.
            ds.Tables["WFPROCESS_INST_COMMENT"].Columns["NUM_COMMENT"].ColumnName = "COMMENT_NUMBER";
            ds.Tables["WFPROCESS_INST_COMMENT"].Columns["PROCESS_INST_DESCRIPTION"].ColumnName = "PROCESS_INST_DESC";
            ds.Tables["WFPROCESS_INST_COMMENT"].Columns["ID_USER_AUTHOR"].ColumnName = "AUTHOR_ID";
            ds.Tables["WFPROCESS_INST_COMMENT"].Columns["DATE_POST"].ColumnName = "COMMENT_DATE_POST";
            ds.Tables["WFPROCESS_INST_COMMENT"].Columns["MESSAGE"].ColumnName = "COMMENT_TEXT";
            // COMMENT_TITLE and COMMENT_LINK start empty; only the template branch fills them per
            // row, while the RSS branch computes the same values inline.
            ds.Tables["WFPROCESS_INST_COMMENT"].Columns.Add("COMMENT_TITLE", Type.GetType("System.String"));
            ds.Tables["WFPROCESS_INST_COMMENT"].Columns.Add("COMMENT_LINK", Type.GetType("System.String"));

            // XML response
            var doc = new XmlDocument();
            // The same attribute list is reused: first for the rss root's version and namespace
            // declaration, then cleared and refilled for the guid elements.
            var attributes = new KeyedList();
            String wsUri;

            // Default XML format (RSS)
            if (String.IsNullOrEmpty(template))
            {
                // Default exchange schema
                wsUri = "http://www.wfgsite.example/xsd/rss/schema-v1-0.xsd";

                // RSS 2.0 root; the wfg prefix is declared here so the namespaced user and context
                // elements below can use it.
                attributes.Add("version", "2.0");
                attributes.Add("xmlns:wfg", wsUri);

                // RSS root
                XmlNode rssNode = Helper.AddXmlElement(doc, doc, "rss", String.Empty, attributes);

                // Channel
                XmlNode channelNode = Helper.AddXmlElement(doc, rssNode, "channel", String.Empty);
                // Title and description come from labels in the user's language; the title label
                // is a format string whose {0} receives a fixed name.
                Helper.AddXmlElement(doc, channelNode, "title", String.Format(GetLabel(currentLanguage, "CommentListTitle"), "DalviVio"));
                Helper.AddXmlElement(doc, channelNode, "description", GetLabel(currentLanguage, "CommentListDescription"));
                // The channel link opens the portal welcome page with comments expanded, carrying
                // the delegator and the translated sort, for example ending in
                // &SORT_BY=DATE_POST&SORT_ORDER=DESC.
                Helper.AddXmlElement(doc, channelNode, "link", settings.PortalUrl + @"?QUERY=CONTEXT&REQUEST_QUERY=WELCOME&NO_REDIR=Y&EXPAND_COMMENTS=Y" + (delegationMode ? @"&ID_USER_DELEGATOR=" + identityUserId : String.Empty) + @"&SORT_BY=" + sortBy + @"&SORT_ORDER=" + sortOrder);

                // Every date follows one rule: with utc set, Helper.FormatDateTimeToUtc is used;
                // otherwise the value goes through the user's time zone ToLocalTime and is
                // formatted with the user's culture.
                Helper.AddXmlElement(doc, channelNode, "pubDate", utc ? Helper.FormatDateTimeToUtc(DateTime.UtcNow) : currentTimeZoneInformation.ToLocalTime(DateTime.UtcNow).ToString(currentCulture));
                Helper.AddXmlElement(doc, channelNode, "language", currentLanguage);

                // User information
                Helper.AddXmlElement(doc, channelNode, "wfg", "userId", wsUri, currentIdentity.UserId.ToString());
                Helper.AddXmlElement(doc, channelNode, "wfg", "userName", wsUri, currentIdentity.Username);
                Helper.AddXmlElement(doc, channelNode, "wfg", "userFirstName", wsUri, currentIdentity.Firstname);
                Helper.AddXmlElement(doc, channelNode, "wfg", "userLastName", wsUri, currentIdentity.Lastname);
                Helper.AddXmlElement(doc, channelNode, "wfg", "userEmail", wsUri, currentIdentity.Email);
                Helper.AddXmlElement(doc, channelNode, "wfg", "userCompany", wsUri, currentIdentity.Company);
                Helper.AddXmlElement(doc, channelNode, "wfg", "userDepartment", wsUri, currentIdentity.Department);
                // A LastVisitDate of MinValue is treated as no date and yields an empty element
                // instead of a formatted one.
                Helper.AddXmlElement(doc, channelNode, "wfg", "userLastVisitDate", wsUri, currentIdentity.LastVisitDate == DateTime.MinValue ? String.Empty : utc ? Helper.FormatDateTimeToUtc(currentIdentity.LastVisitDate) : currentTimeZoneInformation.ToLocalTime(currentIdentity.LastVisitDate).ToString(currentCulture));
                Helper.AddXmlElement(doc, channelNode, "wfg", "userTimeZoneId", wsUri, currentTimeZoneInformation.Identifier.ToString());
                Helper.AddXmlElement(doc, channelNode, "wfg", "userTimeZoneName", wsUri, currentTimeZoneInformation.DisplayName);
                // Empty outside delegation mode, so a consumer can detect a delegator by the
                // element having text.
                Helper.AddXmlElement(doc, channelNode, "wfg", "delegatorUserId", wsUri, delegationMode ? identityUserId.ToString() : String.Empty);
                Helper.AddXmlElement(doc, channelNode, "wfg", "DalviVioServerVersion", wsUri, GetDalviVioVersion());

                // Items
                attributes.Clear();
                attributes.Add("isPermaLink", "false");

                // One item per returned row, in the page and order produced by CommentsManager.
                foreach (DataRow row in ds.Tables["WFPROCESS_INST_COMMENT"].Rows)
                {
                    XmlNode itemNode = Helper.AddXmlElement(doc, channelNode, "item", String.Empty);
                    // The guid joins the request and comment numbers, so request 42, comment 3
                    // gives "42-3"; isPermaLink is false because the value is not a URL.
                    Helper.AddXmlElement(doc, itemNode, "guid", row["PROCESS_INST_ID"] + "-" + row["COMMENT_NUMBER"], attributes);
                    // Post dates use the same utc-or-local rule as the channel pubDate.
                    Helper.AddXmlElement(doc, itemNode, "pubDate", utc ? Helper.FormatDateTimeToUtc(Convert.ToDateTime(row["COMMENT_DATE_POST"])) : currentTimeZoneInformation.ToLocalTime(Convert.ToDateTime(row["COMMENT_DATE_POST"])).ToString(currentCulture));
                    Helper.AddXmlElement(doc, itemNode, "author", row["AUTHOR_FIRSTNAME"] + " " + row["AUTHOR_LASTNAME"]);
                    // The title is the request name, a dash, and the comment text shortened by
                    // Ellipses(20); the full text goes into description.
                    Helper.AddXmlElement(doc, itemNode, "title", row["PROCESS_INST_NAME"] + " - " + row["COMMENT_TEXT"].ToString().Ellipses(20));
                    Helper.AddXmlElement(doc, itemNode, "description", row["COMMENT_TEXT"].ToString());
                    // Links to the request's form in the portal, with the same delegator and sort
                    // parameters as the channel link.
                    Helper.AddXmlElement(doc, itemNode, "link", settings.PortalUrl + @"?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&QUERY_FROM=REQUEST_QUICK_SEARCH&ID_PROCESS_INST=" + row["PROCESS_INST_ID"] + @"&EXPAND_COMMENTS=Y" + (delegationMode ? @"&ID_USER_DELEGATOR=" + identityUserId : String.Empty) + @"&SORT_BY=" + sortBy + @"&SORT_ORDER=" + sortOrder);
                    Helper.AddXmlElement(doc, itemNode, "wfg", "number", wsUri, row["COMMENT_NUMBER"].ToString());

                    // Context information
                    Helper.AddXmlElement(doc, itemNode, "wfg", "processInstanceId", wsUri, row["PROCESS_INST_ID"].ToString());
                    Helper.AddXmlElement(doc, itemNode, "wfg", "processInstanceName", wsUri, row["PROCESS_INST_NAME"].ToString());
                    Helper.AddXmlElement(doc, itemNode, "wfg", "processInstanceDescription", wsUri, row["PROCESS_INST_DESC"].ToString());
                    Helper.AddXmlElement(doc, itemNode, "wfg", "authorUserId", wsUri, row["AUTHOR_ID"].ToString());
                    Helper.AddXmlElement(doc, itemNode, "wfg", "authorUserName", wsUri, row["AUTHOR_USERNAME"].ToString());
                    Helper.AddXmlElement(doc, itemNode, "wfg", "authorFirstName", wsUri, row["AUTHOR_FIRSTNAME"].ToString());
                    Helper.AddXmlElement(doc, itemNode, "wfg", "authorLastName", wsUri, row["AUTHOR_LASTNAME"].ToString());
                    Helper.AddXmlElement(doc, itemNode, "wfg", "authorEmail", wsUri, row["AUTHOR_EMAIL"].ToString());
                    Helper.AddXmlElement(doc, itemNode, "wfg", "authorCompany", wsUri, row["AUTHOR_COMPANY"].ToString());
                    Helper.AddXmlElement(doc, itemNode, "wfg", "authorDepartment", wsUri, row["AUTHOR_DEPARTMENT"].ToString());
                }
            }
            // Template XML format
            else if (!String.IsNullOrEmpty(responseTemplatePath))
            {
                // Beginning and End XSLT tags (static value)
                var replacementPatterns = new Hashtable
                {
                    {"LIST_TITLE", String.Format(GetLabel(currentLanguage, "CommentListTitle"), "DalviVio")},
                    {"LIST_DESC", GetLabel(currentLanguage, "CommentListDescription")}
                };

                // Beginning and End XSLT tags (stampable values)
                var systemDateTime = DateTime.UtcNow;

                // In UTC mode SYSTEM_DATE and SYSTEM_TIME use fixed yyyy-MM-dd and HH:mm:ss
                // formats; otherwise they use the culture's short date and long time patterns
                // after conversion to the user's zone. A single UtcNow reading feeds all three
                // values so they agree.
                replacementPatterns.Add("SYSTEM_DATE", utc ? systemDateTime.ToString("yyyy-MM-dd") : currentTimeZoneInformation.ToLocalTime(systemDateTime).ToString(currentCulture.DateTimeFormat.ShortDatePattern, currentCulture));
                replacementPatterns.Add("SYSTEM_TIME", utc ? systemDateTime.ToString("HH:mm:ss") : currentTimeZoneInformation.ToLocalTime(systemDateTime).ToString(currentCulture.DateTimeFormat.LongTimePattern, currentCulture));
                replacementPatterns.Add("SYSTEM_DATETIME", utc ? Helper.FormatDateTimeToUtc(systemDateTime) : currentTimeZoneInformation.ToLocalTime(systemDateTime).ToString(currentCulture));

                // User context information
                replacementPatterns.Add("USER_ID", currentIdentity.UserId.ToString());
                // Text values are HTML-encoded because the filled template is parsed as XML; a
                // name such as "A & B" would otherwise break LoadXml. Null profile fields are
                // replaced by empty strings.
                replacementPatterns.Add("USER_NAME", Server.HtmlEncode(currentIdentity.Username));
                replacementPatterns.Add("USER_FIRSTNAME", currentIdentity.Firstname != null ? Server.HtmlEncode(currentIdentity.Firstname) : String.Empty);
                replacementPatterns.Add("USER_LASTNAME", currentIdentity.Lastname != null ? Server.HtmlEncode(currentIdentity.Lastname) : String.Empty);
                replacementPatterns.Add("USER_EMAIL", currentIdentity.Email != null ? Server.HtmlEncode(currentIdentity.Email) : String.Empty);
                replacementPatterns.Add("USER_COMPANY", currentIdentity.Company != null ? Server.HtmlEncode(currentIdentity.Company) : String.Empty);
                replacementPatterns.Add("USER_DEPARTMENT", currentIdentity.Department != null ? Server.HtmlEncode(currentIdentity.Department) : String.Empty);
                replacementPatterns.Add("USER_LASTVISITDATE", currentIdentity.LastVisitDate == DateTime.MinValue ? String.Empty : utc ? Helper.FormatDateTimeToUtc(currentIdentity.LastVisitDate) : currentTimeZoneInformation.ToLocalTime(currentIdentity.LastVisitDate).ToString(currentCulture));
                replacementPatterns.Add("USER_LANGUAGE", currentLanguage);
                replacementPatterns.Add("USER_TIME_ZONE_ID", currentTimeZoneInformation.Identifier.ToString());
                replacementPatterns.Add("USER_TIME_ZONE_NAME", currentTimeZoneInformation.DisplayName);
                // The whole link is encoded so that its & separators become &amp; in the XML.
                replacementPatterns.Add("COMMENT_LIST_LINK", Server.HtmlEncode(settings.PortalUrl + @"?QUERY=CONTEXT&REQUEST_QUERY=WELCOME&NO_REDIR=Y&EXPAND_COMMENTS=Y" + (delegationMode ? @"&ID_USER_DELEGATOR=" + identityUserId : String.Empty) + @"&SORT_BY=" + sortBy + @"&SORT_ORDER=" + sortOrder));
                replacementPatterns.Add("DELEGATOR_USER_ID", delegationMode ? identityUserId.ToString() : String.Empty);
                replacementPatterns.Add("DALVIVIO_SERVER_VERSION", GetDalviVioVersion());

                // Items
                // Add additional calculated or aliases columns names
                foreach (DataRow row in ds.Tables["WFPROCESS_INST_COMMENT"].Rows)
                {
                    // Rows are rewritten in place for the template. COMMENT_TITLE is built before
                    // COMMENT_TEXT is encoded, so the title encodes the raw text once; swapping
                    // these two lines would encode the text twice inside the title.
                    row["COMMENT_TITLE"] = Server.HtmlEncode(row["PROCESS_INST_NAME"] + " - " + row["COMMENT_TEXT"].ToString().Ellipses(20));
                    row["COMMENT_TEXT"] = Server.HtmlEncode(row["COMMENT_TEXT"].ToString());
                    row["COMMENT_LINK"] = Server.HtmlEncode(settings.PortalUrl + @"?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&QUERY_FROM=REQUEST_QUICK_SEARCH&ID_PROCESS_INST=" + row["PROCESS_INST_ID"] + @"&EXPAND_COMMENTS=Y" + (delegationMode ? @"&ID_USER_DELEGATOR=" + identityUserId : String.Empty) + @"&SORT_BY=" + sortBy + @"&SORT_ORDER=" + sortOrder);
                    row["PROCESS_INST_NAME"] = Server.HtmlEncode(row["PROCESS_INST_NAME"].ToString());
                    row["PROCESS_INST_DESC"] = Server.HtmlEncode(row["PROCESS_INST_DESC"].ToString());

                    // Author columns are encoded by prefix, so any AUTHOR_ string column is
                    // covered; AUTHOR_ID is encoded only if its type is String, and null or empty
                    // values are left as they are.
                    foreach (DataColumn column in ds.Tables["WFPROCESS_INST_COMMENT"].Columns)
                    {
                        if (column.ColumnName.StartsWith("AUTHOR_") && (column.DataType == Type.GetType("System.String")) && !String.IsNullOrEmpty(row[column.ColumnName].ToString()))
                        {
                            row[column.ColumnName] = Server.HtmlEncode(row[column.ColumnName].ToString());
                        }
                    }
                }
                // The whole DataSet is stored under COMMENT_ITEM, and the same key is passed to
                // BuildWsContentFromTemplate as a separate argument along with the WF_ tag format
                // strings.
                replacementPatterns.Add("COMMENT_ITEM", ds);

                // Build content from template and load data
                try
                {
                    // The template file is read as UTF-8 and the built content must be well-formed
                    // XML; the user's language, time zone ID and the utc flag are also passed to
                    // the builder.
                    doc.LoadXml(Helper.BuildWsContentFromTemplate(responseTemplatePath,
                                                                Encoding.UTF8,
                                                                replacementPatterns,
                                                                "COMMENT_ITEM",
                                                                "<WF_{0}>",
                                                                "</WF_{0}>",
                                                                currentLanguage, 
                                                                currentIdentity.TimeZoneId, 
                                                                utc));
                }
                catch (Exception ex)
                {
                    // Any failure while building or parsing, including malformed template output,
                    // surfaces as one client fault that keeps the original exception as its inner
                    // exception.
                    throw new SoapException("An error occurred while loading the XML response template.", SoapException.ClientFaultCode, ex);
                }
            }

            // Disposed once both branches are finished with the rows.
            ds.Dispose();

            // Returns the root element: rss in the default format, or whatever root element the
            // template produces.
            return doc.DocumentElement;
        }

        #endregion
    }
}
