/*
 * Builds one page of workflow actions (activity instances) for one of eight list queries and
 * returns it as XML: either a built-in RSS 2.0 feed or the output of an XML template file.
 * Arguments come from the typed SOAP header for SOAP calls and from request parameters otherwise.
 * They are all validated and normalized before any data is read. The caller's identity, any
 * impersonation and any delegation then decide the user id the lists are filtered for. A
 * query-specific manager returns a DataSet whose table and columns are renamed to one shared
 * schema, so a single rendering pass can serve all eight queries.
 */
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using ProcessesManager = Selnotec.Workflow.Engine.ProcessesManager;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Web.Services;
using Selnotec.Workflow.Security;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
	public partial class RuntimeService : WebService
	{
		#region Methods

		#region Web Services

		/// <summary>
		/// Takes the list query name, matched case-insensitively, and returns the root element of
		/// the built document. Every invalid argument, unknown user, missing template or failed
		/// access check is raised as a SoapException with the client fault code. Defaults when
		/// nothing is supplied: 1000 rows on page 1, both data sections shown, dates in the user's
		/// local time, descending order, all process modes.
		/// </summary>
		[WebMethod(Description = "Returns a list of actions.")]
		[SoapHeader("ActivityInstanceListHeader")]
		public XmlNode GetActivityInstanceList(string query)
        {
            string processName = null;
            string processMode = null;
            string delegateUsername = null;
            string template = null;
            string sortOrder = null;
            // Page size and page number default to 1000 rows on page 1. Both can be overridden by
            // either argument source, and their ranges are checked only after the query name has
            // been accepted.
            int size = 1000;
            int page = 1;
            // Zero means no process instance filter. The later filters apply only when the value
            // is greater than 0, so a non-positive value from the SOAP header also means no
            // filter.
            int processInstanceId = 0;
            // Both data flags start on. A specific template can switch either one off when it has
            // no section for that data, which saves the per-row associated data lookups.
            bool showData = true;
            bool showProcessInstanceData = true;
            // When true, every date is written in the helper's UTC format instead of being
            // converted to the user's time zone and formatted with the user's culture.
            bool utc = false;
            string dataList = null;
            // Field names parsed from the data list. The list is passed unchanged to every
            // GetTemplateMacroValues call in both rendering branches.
            List<string> fields = new List<string>();
            // Joins the two parts of each feed item's guid and title; for example, instance 42 and
            // activity 7 give the guid "42 / 7".
            string tagSeparator = " / ";
            // Left unassigned until the delegation step, which sets it on every path that does not
            // throw: the delegating user's id in delegation mode, otherwise the effective current
            // user's id.
            int userId;
            // Minus one means no process name was given. Otherwise it holds the id of the latest
            // version of the named process, and an unknown name is rejected before it is used.
            int processId = -1;
            bool isDelegationMode = false;
            // Exactly one of these two flags ends up true: an empty template name selects the
            // built-in RSS layout, and any other name selects a template file.
            bool isGenericTemplate = false;
            bool isSpecificTemplate = false;
            // Applied only when the authenticated caller is listed in the allowed users
            // configuration; for any other caller the value is read but has no effect.
            string impersonateUsername = null;
            string templatePath = null;
            // Stays null unless a delegate username is supplied and resolves to a user with active
            // delegations.
            WorkflowDelegatedUserIdentity delegatedUser = null;
            // One view over the category table, shared by all rows and re-filtered per row. Both
            // rendering branches assign it, which is why it can be disposed unconditionally at the
            // end.
            DataView processCategories = null;
            DataSet dataSet = null;

            #region Verify and get arguments

            // Needs a live HTTP request context. Only POST and GET read any arguments, so a
            // request with any other method keeps every default declared above.
            string httpMethod = HttpContext.Current.Request.HttpMethod;

            switch (httpMethod)
            {
                case "POST":
                case "GET":
                    // A POST counts as SOAP when it carries a SOAPAction header or a SOAP 1.2
                    // content type. Any other POST, and every GET, falls through to the
                    // request-parameter parsing below.
                    if (httpMethod == "POST" && (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml")))
                    {
                        //Understand that the use of the web service as Post it is after SOAPAction header
                        //Soap Requests does't have the "SOAPAction" header but "application/soap+xml" content-type header instead
                        if (ActivityInstanceListHeader != null)
                        {
                            // When the header object is absent, every default stands. Header
                            // values are copied as they are; their ranges are checked by the
                            // shared validation after the switch, and the instance id rule below
                            // applies only to request parameters.
                            processName = ActivityInstanceListHeader.ProcessName;
                            processMode = ActivityInstanceListHeader.ProcessMode;
                            delegateUsername = ActivityInstanceListHeader.DelegateUsername;
                            template = ActivityInstanceListHeader.Template;
                            showData = ActivityInstanceListHeader.ShowData;
                            size = ActivityInstanceListHeader.Size;
                            page = ActivityInstanceListHeader.Page;
                            utc = ActivityInstanceListHeader.Utc;
                            processInstanceId = ActivityInstanceListHeader.ProcessInstanceId;
                            showProcessInstanceData = ActivityInstanceListHeader.ShowProcessInstanceData;
                            sortOrder = ActivityInstanceListHeader.SortOrder;
                            dataList = ActivityInstanceListHeader.DataList;
                            impersonateUsername = ActivityInstanceListHeader.ImpersonateUsername;
                        }
                        // Leaving the switch here skips the parameter block entirely, so one call
                        // never mixes header values with request parameter values.
                        break;
                    }

                    // The HttpRequest indexer looks a name up across the query string, form,
                    // cookies and server variables, so each value may arrive in the URL or in a
                    // form post. A missing name yields null, which leaves the default logic below
                    // in charge.
                    processName = HttpContext.Current.Request["processName"];
                    processMode = HttpContext.Current.Request["processMode"];
                    delegateUsername = HttpContext.Current.Request["delegateUsername"];
                    template = HttpContext.Current.Request["template"];

                    // Boolean flags accept "true" or "false" in any letter case. A missing or
                    // empty value keeps the default, and anything else, such as "yes" or "1", is
                    // rejected as a client fault.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["showData"]))
                    {
                        switch (HttpContext.Current.Request["showData"].ToLower())
                        {
                            case "true":
                                break;

                            case "false":
                                showData = false;
                                break;

                            default:
                                throw new SoapException("The specified show data flag '" + HttpContext.Current.Request["showData"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                        }
                    }

                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["showProcessInstanceData"]))
                    {
                        switch (HttpContext.Current.Request["showProcessInstanceData"].ToLower())
                        {
                            case "true":
                                break;

                            case "false":
                                showProcessInstanceData = false;
                                break;

                            default:
                                throw new SoapException("The specified show process instance data flag '" + HttpContext.Current.Request["showProcessInstanceData"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                        }
                    }

                    // Raw comma-separated field list; it is split and cleaned only after the query
                    // name is validated.
                    dataList = HttpContext.Current.Request["datalist"];

                    // Only the number format is checked here. The range rules (size at least 0,
                    // page at least 1) are enforced later so that they also cover values from the
                    // SOAP header.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["size"]) && !int.TryParse(HttpContext.Current.Request["size"], out size))
                    {
                        throw new SoapException("The specified size value '" + HttpContext.Current.Request["size"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
                    }

                    // Same rule as for size; for example, "page=abc" is rejected here, while
                    // "page=0" passes this check and fails the later range check.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["page"]) && !int.TryParse(HttpContext.Current.Request["page"], out page))
                    {
                        throw new SoapException("The specified page value '" + HttpContext.Current.Request["page"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
                    }

                    // UTC output is off by default, so only "true" changes the flag, and "false"
                    // simply confirms the default.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["utc"]))
                    {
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

                    // The instance id must parse as an integer and be at least 1. For example, "x"
                    // fails with the integer message, and "0" or "-5" fail with the
                    // greater-than-zero message.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["processInstanceId"]))
                    {
                        if (!int.TryParse(HttpContext.Current.Request["processInstanceId"], out processInstanceId))
                        {
                            throw new SoapException("The specified process instance identifier '" + HttpContext.Current.Request["processInstanceId"] + "' is invalid. The value must be an integer.", SoapException.ClientFaultCode);
                        }

                        if (processInstanceId < 1)
                        {
                            throw new SoapException("The specified process instance identifier '" + HttpContext.Current.Request["processInstanceId"] + "' is invalid. The value must be greater than 0.", SoapException.ClientFaultCode);
                        }
                    }

                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["showProcessInstanceData"]))
                    {
                        switch (HttpContext.Current.Request["showProcessInstanceData"].ToLower())
                        {
                            case "true":
                                break;

                            case "false":
                                showProcessInstanceData = false;
                                break;

                            default:
                                throw new SoapException("The specified show process instance data flag '" + HttpContext.Current.Request["showProcessInstanceData"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                        }
                    }

                    // Sort order and the impersonation name are taken raw. The sort order is
                    // normalized after the query is validated, and the impersonation name is
                    // resolved only for allowed callers.
                    sortOrder = HttpContext.Current.Request["sortOrder"];

                    impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    break;
            }

            // The query name is required for both argument sources, because it is the method's own
            // parameter rather than a header or request value.
            if (string.IsNullOrEmpty(query))
            {
                throw new SoapException("The action query must be specified with one of the following values: Todo, Closed, TeamTodo, TeamClosed, ToAssign, Assigned, SupervisedInProgress or SupervisedClosed.", SoapException.ClientFaultCode);
            }

            // All eight valid queries share the same normalization. Only an unknown name reaches
            // the default branch, which rejects it.
            switch (query.ToLower())
            {
                case "todo":
                case "closed":
                case "teamtodo":
                case "teamclosed":
                case "toassign":
                case "assigned":
                case "supervisedinprogress":
                case "supervisedclosed":
                    // The process mode is lower-cased and defaults to "all". Only "all", "test"
                    // and "real" are accepted; for example, "REAL" becomes "real" and "demo" is
                    // rejected.
                    if (string.IsNullOrEmpty(processMode))
                    {
                        processMode = "all";
                    }
                    else
                    {
                        processMode = processMode.ToLower();

                        if (processMode != "all" && processMode != "test" && processMode != "real")
                        {
                            throw new SoapException("The specified process mode '" + processMode + "' is invalid. The process mode must be one of the following values: All (by default if null or empty), Test or Real.", SoapException.ClientFaultCode);
                        }
                    }

                    // A page size of zero passes validation; what it means is left to the list
                    // managers that receive it.
                    if (size < 0)
                    {
                        throw new SoapException("The specified page size '" + size + "' is invalid. The value must be greater or equal to 0.", SoapException.ClientFaultCode);
                    }

                    if (page < 1)
                    {
                        throw new SoapException("The specified page number '" + page + "' is invalid. The value must be greater or equal to 1.", SoapException.ClientFaultCode);
                    }

                    // The sort order is normalized to exactly "ASC" or "DESC" (default "DESC")
                    // because it is handed to the list managers and embedded in portal links; for
                    // example, "Asc" becomes "ASC".
                    if (string.IsNullOrEmpty(sortOrder))
                    {
                        sortOrder = "DESC";
                    }
                    else
                    {
                        sortOrder = sortOrder.ToLower();

                        switch (sortOrder)
                        {
                            case "asc":
                                sortOrder = "ASC";
                                break;

                            case "desc":
                                sortOrder = "DESC";
                                break;

                            default:
                                throw new SoapException("The specified sort order '" + sortOrder + "' is invalid. The sort order must be one of the following values: Desc (by default if null or empty) or Asc.", SoapException.ClientFaultCode);
                        }
                    }

                    // The list is split on commas with empty entries dropped, then single quotes
                    // are removed and each name is trimmed. For example, "'Amount', Customer,,"
                    // gives Amount and Customer, while an entry made only of spaces survives the
                    // split and ends up as an empty string.
                    if (!string.IsNullOrEmpty(dataList))
                    {
                        string[] values = dataList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = 0; i < values.Length; i++)
                        {
                            fields.Add(values[i].Replace("'", "").Trim());
                        }
                    }
                    break;

                default:
                    throw new SoapException("The specified action query '" + query + "' is invalid. The action query must be one of the following values: Todo, Closed, TeamTodo, TeamClosed, ToAssign, Assigned, SupervisedInProgress or SupervisedClosed.", SoapException.ClientFaultCode);
            }

            #endregion Verify and get arguments


            //Optimize the settings, retrieving it only if needed.
            settings = myWebServiceController.LoadSettings();
            ActionsListManager actionsManager = new ActionsListManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);

            // Starts from the authenticated identity. Every later access check, the language, the
            // time zone and the notification macros use this object, so replacing it with an
            // impersonated user changes all of them together.
            WorkflowUserIdentity currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString,myWebServiceController.ApplicationSecurityRemoveDomainPrefix); ;

            // Impersonation is honored only for callers in the allowed users configuration. Other
            // callers who supply an impersonation name keep acting as themselves.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
            {
                if (!string.IsNullOrEmpty(impersonateUsername))
                {
                    currentUser = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix); ;

                    // An impersonation name that does not resolve to a known user is rejected
                    // rather than falling back to the caller.
                    if (!currentUser.IsIdentified)
                    {
                        throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
                    }
                }
            }

            // Created after impersonation, so the macro values for associated data are requested
            // through the effective user object.
            NotificationsManager notificationsManager = new NotificationsManager(settings, currentUser);

            #region handle delegated user identity

            // Delegation lets the current user list another user's actions. The named user must
            // exist and must have at least one active delegation to the current user; only then is
            // the user id switched and delegation mode turned on.
            if (!string.IsNullOrEmpty(delegateUsername))
            {
                // The delegated identity is built from the named user together with the current
                // user's id, so its participants, processes and flags describe the delegation
                // between these two users.
                delegatedUser = new WorkflowDelegatedUserIdentity(delegateUsername, currentUser.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString,myWebServiceController.ApplicationSecurityRemoveDomainPrefix); ;

                if (delegatedUser.IsIdentified)
                {
                    if (delegatedUser.Participants.Count > 0)
                    {
                        userId = delegatedUser.UserId;
                        isDelegationMode = true;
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
                // Without delegation, the lists are filtered for the effective current user, who
                // may be the impersonated one.
                userId = currentUser.UserId;
            }

            #endregion handle delegated user identity

            #region get portal preferences

            // Language and time zone come from the current user even in delegation mode.
            // CreateSpecificCulture turns a neutral code such as "fr" into a specific culture for
            // date formatting, and an unknown time zone id falls back to the default zone.
            string userLanguageDisplay = GetUserLanguage(currentUser);
            CultureInfo userCulture = CultureInfo.CreateSpecificCulture(userLanguageDisplay);

            TimeZoneInformation timeZoneInformation = TimeZoneInformation.GetTimeZone(currentUser.TimeZoneId) ?? TimeZoneInformation.GetDefaultTimeZone();
            #endregion get portal preferences

            #region verify inputs

            // Delegation is limited to the personal, team and assignment lists and to real or all
            // instances. The two supervision lists and test mode are refused outright.
            if (isDelegationMode)
            {
                if (query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed")
                {
                    throw new SoapException("The delegation mode is not allowed in follow-up of the actions in progress or closed lists.", SoapException.ClientFaultCode);
                }

                if (processMode == "test")
                {
                    throw new SoapException("The process mode '" + processMode + "' is not allowed in delegation mode.", SoapException.ClientFaultCode);
                }
            }

            // A process name is resolved to the id of its latest version, with -1 meaning unknown.
            // The user whose lists are read, current or delegating, must be a member of that
            // process.
            if (!string.IsNullOrEmpty(processName))
            {
                processId = actionsManager.GetLastVersionProcessIdentifier(processName);

                if (processId != -1)
                {
                    if (!isDelegationMode)
                    {
                        if (!currentUser.IsMemberOfProcess(processId))
                        {
                            throw new SoapException("Security: You are not a valid member of the specified process '" + processName + "'.", SoapException.ClientFaultCode);
                        }
                    }
                    else if (!delegatedUser.IsMemberOfProcess(processId))
                    {
                        throw new SoapException("Security: You are not a valid member of the specified process '" + processName + "'.", SoapException.ClientFaultCode);
                    }
                }
                else
                {
                    throw new SoapException("The specified process name '" + processName + "' is not a valid process in DalviVio.", SoapException.ClientFaultCode);
                }
            }

            // Template names are resolved under the application's App_Data folder. A null path or
            // a missing file rejects the request before any data is read.
            if (!string.IsNullOrEmpty(template))
            {
                templatePath = ResolveTemplatePath(Server.MapPath("~/App_Data"), template);

                if (templatePath == null || !File.Exists(templatePath))
                {
                    throw new SoapException("The specified template '" + template + "' does not exists.", SoapException.ClientFaultCode);
                }

                isSpecificTemplate = true;

                // The template is scanned for the opening tag of each data section, and a flag
                // stays on only when its tag is present. For example, a template without the
                // activity data tag turns showData off and skips the per-row activity data
                // lookups.
                if (showData || showProcessInstanceData)
                {
                    try
                    {
                        string templateContent = File.ReadAllText(templatePath);

                        if (showProcessInstanceData)
                        {
                            showProcessInstanceData = templateContent.Contains("<WF_PROCESS_INST_RELDATA>");
                        }

                        if (showData)
                        {
                            showData = templateContent.Contains("<WF_ACTIVITY_INST_RELDATA>");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read failures are reported as client faults, with the original exception
                        // kept as the inner exception.
                        throw new SoapException("An error occurred while loading the template '" + template + "'", SoapException.ClientFaultCode, ex);
                    }
                }
            }
            else
            {
                // An empty template name selects the built-in RSS feed layout.
                isGenericTemplate = true;
            }

            #endregion verify inputs

            FilterCriteriaCollection conditionsCollection = new FilterCriteriaCollection();
            Hashtable connditions = new Hashtable();

            switch (query.ToLower())
            {
                case "todo":
                case "closed":
                    conditionsCollection.Add(new FilterCriteria("ID_STATE", query.ToLower() == "todo" ? "open" : "closed", "AI.ID_STATE")); //State.OPEN : State.CLOSED

                    if (processInstanceId > 0)
                    {
                        conditionsCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PI.ID_PROCESS_INST"));
                    }

                    if (!string.IsNullOrEmpty(processName))
                    {
                        conditionsCollection.Add(new FilterCriteria("PROCESS_NAME", processName, "WFPROCESS.NAME"));
                    }

                    // The assignee filter uses the resolved user id, so in delegation mode the
                    // delegating user's actions are listed, not the current user's.
                    conditionsCollection.Add(new FilterCriteria("ID_USER_ASSIGNEE", userId, "AI.ID_USER_ASSIGNEE"));

                    if (isDelegationMode)
                    {
                        // A partial delegation narrows the list further: participants must match a
                        // SQL subquery built from both users, and processes must be among the
                        // delegated ones. When no process is delegated, "-1" is used so the IN
                        // list is never empty.
                        if (!delegatedUser.IsFullyDelegated)
                        {
                            string participantsSqlQuery = actionsManager.GetUserParticipantsSqlQuery(true, currentUser, delegatedUser);
                            conditionsCollection.Add(new FilterCriteria("ID_PARTICIPANT", participantsSqlQuery, "A.ID_PARTICIPANT", ComparisonOperators.In));
                            conditionsCollection.Add(new FilterCriteria("ID_PROCESS_DELEGATION", delegatedUser.Processes.Count > 0 ? StringsHelper.Join(",", delegatedUser.Processes.Keys) : "-1", "A.ID_PROCESS", ComparisonOperators.In));
                        }

                        // Delegated lists exclude test instances whatever the process mode was,
                        // which is consistent with test mode being refused above.
                        conditionsCollection.Add(new FilterCriteria("TEST_DELEGATION", "Y", "PI.TEST", ComparisonOperators.NotEqual));
                    }
                    else
                    {
                        // Outside delegation, "test" and "real" add a test-flag filter, and "all"
                        // adds none.
                        switch (processMode)
                        {
                            case "test":
                                conditionsCollection.Add(new FilterCriteria("TEST", "Y", "PI.TEST", ComparisonOperators.Equal));
                                break;

                            case "real":
                                conditionsCollection.Add(new FilterCriteria("TEST", "N", "PI.TEST", ComparisonOperators.Equal));
                                break;
                        }
                    }

                    // Rows are sorted by process instance id in the normalized order and paged
                    // with the validated page and size.
                    dataSet = actionsManager.GetListOfActions(conditionsCollection, query.ToLower() == "todo" ? "open" : "closed", "PI.ID_PROCESS_INST", sortOrder, page, size, true);

                    // The manager returns its rows in a table named WFPROCESS_INST. The table must
                    // be renamed first because the column renames below look it up by its new
                    // name. The columns are then mapped to the shared names both renderers read.
                    dataSet.Tables["WFPROCESS_INST"].TableName = "WFACTIVITY_INST";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_PROCESS_INST"].ColumnName = "PROCESS_INST_ID";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["PROCESS_NAME"].ColumnName = "PROCESS_INST_NAME";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["NAME"].ColumnName = "ACTIVITY_INST_NAME";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["DATE_OPEN"].ColumnName = "ACTIVITY_INST_DATE_OPEN";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["DATE_LIMIT"].ColumnName = "ACTIVITY_INST_DATE_LIMIT";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["DATE_CLOSE"].ColumnName = "ACTIVITY_INST_DATE_CLOSE";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_PROCESS"].ColumnName = "PROCESS_ID";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_APPLICATION"].ColumnName = "APPLICATION_ID";
                    break;

                case "teamtodo":
                case "teamclosed":
                    // Team lists use the same state mapping, keyed by name. Each key is added at
                    // most once, which matters because Hashtable.Add throws on a duplicate key.
                    connditions.Add("ID_STATE", query.ToLower() == "teamtodo" ? "open" : "closed"); //State.OPEN : State.CLOSED

                    if (processInstanceId > 0)
                    {
                        connditions.Add("ID_PROCESS_INST", processInstanceId);
                    }

                    if (!string.IsNullOrEmpty(processName))
                    {
                        // Team lists filter on the resolved process id, which is valid here
                        // because an unknown process name was already rejected.
                        connditions.Add("ID_PROCESS", processId);
                    }

                    connditions.Add("ID_USER", userId);

                    if (isDelegationMode)
                    {
                        // In delegation, the delegating user's directory, full-delegation flag and
                        // delegated user id are passed and test instances are excluded. Otherwise,
                        // the current user's directory is used and the process mode decides the
                        // test filter.
                        connditions.Add("ID_DIRECTORY", delegatedUser.DirectoryId);
                        connditions.Add("HAS_FULL_DELEGATION", delegatedUser.IsFullyDelegated);
                        connditions.Add("ID_USER_DELEGATE", delegatedUser.DelegatedUserId);
                        connditions.Add("TEST", "N");
                    }
                    else
                    {
                        connditions.Add("ID_DIRECTORY", currentUser.DirectoryId);

                        switch (processMode)
                        {
                            case "test":
                                connditions.Add("TEST", "Y");
                                break;

                            case "real":
                                connditions.Add("TEST", "N");
                                break;
                        }
                    }

                    TeamListManager teamsManager = new TeamListManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
                    // The team manager also receives the process name, the delegation flag and the
                    // portal setting for showing already assigned team actions. Rows sort on
                    // AI_ID_PROCESS_INST, a column the renames below turn into the shared
                    // PROCESS_INST_ID.
                    dataSet = teamsManager.GetListOfTeam(page, size, isDelegationMode, processName, "AI_ID_PROCESS_INST", sortOrder, connditions, true, settings.PortalDisplayAssignedTeamAction);

                    // Team rows carry AI_-prefixed column names. Mapping them to the shared names
                    // lets the rendering code stay independent of the query.
                    dataSet.Tables["WFPROCESS_INST"].TableName = "WFACTIVITY_INST";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["AI_ID_PROCESS_INST"].ColumnName = "PROCESS_INST_ID";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["PROCESS_NAME"].ColumnName = "PROCESS_INST_NAME";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["AI_NAME"].ColumnName = "ACTIVITY_INST_NAME";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["AI_DATE_OPEN"].ColumnName = "ACTIVITY_INST_DATE_OPEN";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["AI_DATE_LIMIT"].ColumnName = "ACTIVITY_INST_DATE_LIMIT";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["AI_DATE_CLOSE"].ColumnName = "ACTIVITY_INST_DATE_CLOSE";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["AI_ID_PROCESS"].ColumnName = "PROCESS_ID";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_APPLICATION"].ColumnName = "APPLICATION_ID";
                    break;

                case "toassign":
                case "assigned":
                    // Assigned on both branches below before it is used; it takes its value from
                    // whichever user the lists are read for.
                    bool isIdentifiedAsCoordinator;

                    connditions.Add("ID_STATE", query.ToLower() == "toassign" ? "open" : "closed"); //State.OPEN : State.CLOSED

                    if (processInstanceId > 0)
                    {
                        connditions.Add("ID_PROCESS_INST", processInstanceId);
                    }

                    connditions.Add("ID_USER", userId);

                    if (isDelegationMode)
                    {
                        if (!delegatedUser.IsFullyDelegated)
                        {
                            // A partial delegation limits the list to processes where the
                            // delegating user is a participant, passed as a comma list, or "-1"
                            // when there are none.
                            connditions.Add("DELEGATE_PROCESS_LIST", delegatedUser.ProcessesAsParticipant.Count > 0 ? StringsHelper.Join(",", delegatedUser.ProcessesAsParticipant.Keys) : "-1");
                        }

                        connditions.Add("TEST", "N");
                        isIdentifiedAsCoordinator = delegatedUser.IsCoordinator;
                    }
                    else
                    {
                        switch (processMode)
                        {
                            case "test":
                                connditions.Add("TEST", "Y");
                                break;

                            case "real":
                                connditions.Add("TEST", "N");
                                break;
                        }

                        isIdentifiedAsCoordinator = currentUser.IsCoordinator;
                    }

                    AssignmentListManager assignmentsManager = new AssignmentListManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
                    // The coordinator flag and the process name are passed to the manager, and
                    // rows sort on ID_PROCESS_INST.
                    dataSet = assignmentsManager.GetListOfAssignment(page, size, isIdentifiedAsCoordinator, processName, "ID_PROCESS_INST", sortOrder, connditions, true);

                    // Assignment rows name the instance NAME and the activity ACTIVITY_NAME. They
                    // also carry the assignee id, which is renamed to ASSIGNEE_ID so the feed can
                    // print it.
                    dataSet.Tables["WFPROCESS_INST"].TableName = "WFACTIVITY_INST";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_PROCESS_INST"].ColumnName = "PROCESS_INST_ID";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["NAME"].ColumnName = "PROCESS_INST_NAME";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ACTIVITY_NAME"].ColumnName = "ACTIVITY_INST_NAME";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["DATE_OPEN"].ColumnName = "ACTIVITY_INST_DATE_OPEN";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["DATE_LIMIT"].ColumnName = "ACTIVITY_INST_DATE_LIMIT";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["DATE_CLOSE"].ColumnName = "ACTIVITY_INST_DATE_CLOSE";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_APPLICATION"].ColumnName = "APPLICATION_ID";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_PROCESS"].ColumnName = "PROCESS_ID";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_USER_ASSIGNEE"].ColumnName = "ASSIGNEE_ID";
                    break;

                case "supervisedinprogress":
                case "supervisedclosed":
                    // Supervision lists use typed criteria again. Delegation was already refused
                    // for them, so they always run as the current user.
                    conditionsCollection.Add(new FilterCriteria("ID_STATE", query.ToLower() == "supervisedinprogress" ? "open" : "closed", "AI.ID_STATE")); //State.OPEN : State.CLOSED

                    // Administrators see every process; other users are limited to the processes
                    // they manage or supervise. For example, managing 3 and 7 and supervising 9
                    // gives "3,7,9"; supervising only 9 gives "9"; neither gives "-1".
                    if (!currentUser.IsAdministrator)
                    {
                        string processList;

                        if (currentUser.ProcessesAsManager.Count == 0)
                        {
                            processList = currentUser.ProcessesAsSupervisor.Count == 0 ? "-1" : StringsHelper.Join(",", currentUser.ProcessesAsSupervisor.Keys);
                        }
                        else
                        {
                            processList = StringsHelper.Join(",", currentUser.ProcessesAsManager.Keys) + (currentUser.ProcessesAsSupervisor.Count == 0 ? string.Empty : "," + StringsHelper.Join(",", currentUser.ProcessesAsSupervisor.Keys));
                        }

                        conditionsCollection.Add(new FilterCriteria("ID_PROCESS_NOTADMIN", processList, "PI.ID_PROCESS", ComparisonOperators.In));
                    }

                    if (processInstanceId > 0)
                    {
                        conditionsCollection.Add(new FilterCriteria("ID_PROCESS_INST", processInstanceId, "PI.ID_PROCESS_INST"));
                    }

                    // Here the name filters P.NAME directly, rather than the single process id
                    // resolved for the membership check.
                    if (!string.IsNullOrEmpty(processName))
                    {
                        conditionsCollection.Add(new FilterCriteria("NAME", processName, "P.NAME"));
                    }

                    // Same test-flag rule as the personal lists, using the criteria's default
                    // comparison.
                    switch (processMode)
                    {
                        case "test":
                            conditionsCollection.Add(new FilterCriteria("TEST", "Y", "PI.TEST"));
                            break;

                        case "real":
                            conditionsCollection.Add(new FilterCriteria("TEST", "N", "PI.TEST"));
                            break;
                    }

                    string superUsersQuery;

                    // Supervisors with limited access rights get an extra SQL condition on alias
                    // PI, built from the process ids in scope. That is the instance's process when
                    // an instance id is given, otherwise the ids listed for the process name,
                    // otherwise an empty list.
                    if (currentUser.IsProcessSupervisorWithLimitedAccessRight)
                    {
                        WorkflowsManager workflowsManager = new WorkflowsManager(settings, null);
                        List<int> processIds;

                        if (processInstanceId > 0)
                        {
                            processIds = new List<int> { workflowsManager.GetRequestProcessId(processInstanceId) };
                        }
                        else if (!string.IsNullOrEmpty(processName))
                        {
                            processIds = new ProcessesManager(settings, null).GetProcessIdList(processName, null);
                        }
                        else
                        {
                            processIds = new List<int>();
                        }

                        superUsersQuery = currentUser.GetRequestsForSuperUsersSQLQuery("PI", processIds);
                    }
                    else
                    {
                        // Users without that restriction pass an empty condition string.
                        superUsersQuery = string.Empty;
                    }

                    ManageInstancesManager instancesManager = new ManageInstancesManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
                    // The limited-access flag and its SQL condition are passed together, and rows
                    // sort on ID_PROCESS_INST.
                    dataSet = instancesManager.GetActionList(conditionsCollection, string.Empty, new Hashtable(), "ID_PROCESS_INST", sortOrder, string.Empty, page, size, string.Empty, string.Empty, currentUser.IsProcessSupervisorWithLimitedAccessRight,
                        superUsersQuery, true);

                    // This manager names its table "List". Its ID_USER, LASTNAME and FIRSTNAME
                    // columns become the shared assignee columns.
                    dataSet.Tables["List"].TableName = "WFACTIVITY_INST";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_PROCESS_INST"].ColumnName = "PROCESS_INST_ID";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["PROCESS_NAME"].ColumnName = "PROCESS_INST_NAME";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["NAME"].ColumnName = "ACTIVITY_INST_NAME";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["DATE_OPEN"].ColumnName = "ACTIVITY_INST_DATE_OPEN";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["DATE_LIMIT"].ColumnName = "ACTIVITY_INST_DATE_LIMIT";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["DATE_CLOSE"].ColumnName = "ACTIVITY_INST_DATE_CLOSE";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_PROCESS"].ColumnName = "PROCESS_ID";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["ID_USER"].ColumnName = "ASSIGNEE_ID";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["LASTNAME"].ColumnName = "ASSIGNEE_LASTNAME";
                    dataSet.Tables["WFACTIVITY_INST"].Columns["FIRSTNAME"].ColumnName = "ASSIGNEE_FIRSTNAME";
                    break;
            }

            // Columns common to every branch are renamed last. Six string columns are then added
            // that only the specific-template path fills per row. A manager table missing any
            // renamed column makes this step fail.
            dataSet.Tables["WFACTIVITY_INST"].Columns["ID_ACTIVITY_INST"].ColumnName = "ACTIVITY_INST_ID";
            dataSet.Tables["WFACTIVITY_INST"].Columns["DESCRIPTION"].ColumnName = "ACTIVITY_INST_DESC";
            dataSet.Tables["WFACTIVITY_INST"].Columns["TEST"].ColumnName = "PROCESS_INST_STATUS";
            dataSet.Tables["WFACTIVITY_INST"].Columns["PNAME"].ColumnName = "PROCESS_NAME";
            dataSet.Tables["WFACTIVITY_INST"].Columns.Add("PROCESS_CATEGORY", Type.GetType("System.String"));
            dataSet.Tables["WFACTIVITY_INST"].Columns.Add("PROCESS_INST_FORM_LINK", Type.GetType("System.String"));
            dataSet.Tables["WFACTIVITY_INST"].Columns.Add("ACTIVITY_INST_FORM_LINK", Type.GetType("System.String"));
            dataSet.Tables["WFACTIVITY_INST"].Columns.Add("ACTIVITY_INST_LAUNCH_LINK", Type.GetType("System.String"));
            dataSet.Tables["WFACTIVITY_INST"].Columns.Add("ACTIVITY_INST_RELDATA", Type.GetType("System.String"));
            dataSet.Tables["WFACTIVITY_INST"].Columns.Add("PROCESS_INST_RELDATA", Type.GetType("System.String"));

            // Category names per process are loaded once and filtered per row below.
            DataSet categories = new NewRequestsManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi).GetProcessCategories();

            // Filled element by element for the feed, or by loading the expanded template text.
            XmlDocument xmlDocument = new XmlDocument();

            /* XmlDocument - General List Template */
            if (isGenericTemplate == true)
            {
                // The rss root carries version 2.0 and declares the wfg prefix for
                // workflow-specific elements and the content prefix for the encoded HTML body.
                KeyedList namespaces = new KeyedList();

                string wfgNamespace = "http://www.processportal.example/xsd/rss/schema-v1-0.xsd"; //additionnal namespace to comply with the RSS v2.0 standard
                string contentNamespace = "http://purl.org/rss/1.0/modules/content/"; //additionnal namespace to comply with the RSS v2.0 standard

                namespaces.Add("version", "2.0"); //additionnal namespace to comply with the RSS v2.0 standard
                namespaces.Add("xmlns:wfg", wfgNamespace);
                namespaces.Add("xmlns:content", contentNamespace);

                XmlNode xRssNode = Helper.AddXmlElement(xmlDocument, xmlDocument, "rss", string.Empty, namespaces);
                XmlNode xChannelNode = Helper.AddXmlElement(xmlDocument, xRssNode, "channel", string.Empty, null);

                // Channel title and description are localized labels whose keys end with the
                // lower-cased query, for example ActivityInstanceListTitle_teamtodo.
                Helper.AddXmlElement(xmlDocument, xChannelNode, "title", GetLabel(userLanguageDisplay, "ActivityInstanceListTitle_" + query.ToLower()), null); //default language
                Helper.AddXmlElement(xmlDocument, xChannelNode, "description", GetLabel(userLanguageDisplay, "ActivityInstanceListDescription_" + query.ToLower()), null); //default language
                // The publication date is the current time, either converted to the user's zone
                // and formatted with the user's culture, or written in the helper's UTC format.
                // The same choice applies to every date below.
                Helper.AddXmlElement(xmlDocument, xChannelNode, "pubDate", !utc ? timeZoneInformation.ToLocalTime(DateTime.UtcNow).ToString(userCulture) : Helper.FormatDateTimeToUtc(DateTime.UtcNow), null); //additionnal element to comply with the RSS v2.0 standard
                Helper.AddXmlElement(xmlDocument, xChannelNode, "language", userLanguageDisplay, null); //extended default language
                // The channel also publishes the user's time zone id and display name so clients
                // know which zone the local dates use.
                Helper.AddXmlElement(xmlDocument, xChannelNode, "wfg", "userTimeZoneId", wfgNamespace, timeZoneInformation.Identifier.ToString(), null);
                Helper.AddXmlElement(xmlDocument, xChannelNode, "wfg", "userTimeZoneName", wfgNamespace, timeZoneInformation.DisplayName, null);

                // The channel link points back to the matching portal list, carrying state,
                // process id, test filter, delegating user and order. For example, TeamTodo on
                // process 12 in real mode, descending, adds
                // REQUEST_QUERY=ACTIVITY_INSTANCE_TEAM_LIST&ID_STATE=open&PROCESS=12&PROCESS_STATE=OFF&ORDER=DESC.
                switch (query.ToLower())
                {
                    case "todo":
                    case "closed":
                        Helper.AddXmlElement(xmlDocument, xChannelNode, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_LIST&ID_STATE=" + (query.ToLower() == "todo" ? "open" : "closed") + (!string.IsNullOrEmpty(processName) ? "&PROCESS=" + processId : string.Empty) + (processMode == "test" ? "&PROCESS_STATE=ON" : processMode == "real" ? "&PROCESS_STATE=OFF" : string.Empty) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + "&ORDER=" + sortOrder, null); // State.OPEN : State.CLOSED
                        break;

                    case "teamtodo":
                    case "teamclosed":
                        Helper.AddXmlElement(xmlDocument, xChannelNode, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_TEAM_LIST&ID_STATE=" + (query.ToLower() == "teamtodo" ? "open" : "closed") + (!string.IsNullOrEmpty(processName) ? "&PROCESS=" + processId : string.Empty) + (processMode == "test" ? "&PROCESS_STATE=ON" : processMode == "real" ? "&PROCESS_STATE=OFF" : string.Empty) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + "&ORDER=" + sortOrder, null); // State.OPEN : State.CLOSED
                        break;

                    case "toassign":
                    case "assigned":
                        Helper.AddXmlElement(xmlDocument, xChannelNode, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_ASSIGN_LIST&ID_STATE=" + (query.ToLower() == "toassign" ? "open" : "closed") + (!string.IsNullOrEmpty(processName) ? "&PROCESS=" + processId : string.Empty) + (processMode == "test" ? "&PROCESS_STATE=ON" : processMode == "real" ? "&PROCESS_STATE=OFF" : string.Empty) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + "&ORDER=" + sortOrder, null); // State.OPEN : State.CLOSED
                        break;

                    case "supervisedinprogress":
                    case "supervisedclosed":
                        // The supervision link uses different parameters: the process name itself
                        // (empty when none) and TEST=Y or TEST=N instead of PROCESS_STATE.
                        Helper.AddXmlElement(xmlDocument, xChannelNode, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=MANAGE_INSTANCE_LIST&TYPE=2&ID_STATE=" + (query.ToLower() == "supervisedinprogress" ? "open" : "closed") + "&FILTER_PROCESS=" + processName + (processMode == "test" ? "&TEST=Y" : processMode == "real" ? "&TEST=N" : string.Empty) + "&ORDER=" + sortOrder, null); // State.OPEN : State.CLOSED
                        break;
                }

                // The server version is published on the channel for clients.
                Helper.AddXmlElement(xmlDocument, xChannelNode, "wfg", "DalviVioServerVersion", wfgNamespace, GetDalviVioVersion(), null);

                // HTML frame for the associated data block: a header row with a localized title,
                // then a row with WF_KEY and WF_VALUE placeholders between WF_PROCESS_INST_RELDATA
                // tags. That tagged part is the section the helper fills from the macro values.
                string xHtmlRelDataHeader = "<table cellspacing=\"0\" cellpadding=\"0\" style=\"{margin-left:40px;margin-top:15px;width:600px;font-size: 11px;border-style: solid;border-collapse:collapse;border-width: 1px 1px 1px 1px;border-color: #D5D5D5;\">"
                    + "<tr><td colspan=\"2\" style=\"font-size: 11px;font-weight:bold;color:#4C4C4C;padding: 3px;border-style: solid;border-width: 1px 1px 1px 1px;border-color: #D5D5D5;font-family:Tahoma;white-space: nowrap;padding-left:6px;text-align: left;background-color:#EAEAEA;filter:progid:DXImageTransform.Microsoft.Gradient(GradientType=0, StartColorStr='#FEFEFE', EndColorStr='#EAEAEA')\">" + GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentAssociatedDataTitle") + "</td></tr>";
                xHtmlRelDataHeader += "<WF_PROCESS_INST_RELDATA>";
                xHtmlRelDataHeader += "<tr onmouseout=\"this.style='height:22px;'\" onmouseover=\"this.style='height:22px;background-color:#FFF0E5;'\" style=\"height:22px;\"><td style=\"font-size: 12px;color:#000000;background-color:#FFFFFF;font-weight: normal;width:250px;padding-left: 5px;border-collapse:collapse;border-style: solid;border-width: 0px 0px 1px 1px;border-color: #D5D5D5;\"><WF_KEY></td><td style=\"font-size: 12px;color:#000000;text-align:right;padding-right:5px;background-color:#FFFFFF;border-style: solid;border-collapse:collapse;border-width: 0px 1px 1px 0px;border-color: #D5D5D5;\">&nbsp;<WF_VALUE></td></tr>";
                xHtmlRelDataHeader += "</WF_PROCESS_INST_RELDATA>";
                xHtmlRelDataHeader += "</table>";

                // XML form of the same section. Each data item becomes an element named after its
                // key, with description, type and file details as attributes and the value as
                // text.
                string xRelDataSection = "<WF_PROCESS_INST_RELDATA>";
                xRelDataSection += "<<WF_KEY> description=\"<WF_DATA_DESCRIPTION>\" dataType=\"<WF_DATA_TYPE>\" fileName=\"<WF_DATA_FILE_NAME>\" fileContentType=\"<WF_DATA_FILE_CONTENTTYPE>\" fileSize=\"<WF_DATA_FILE_SIZE>\"><WF_VALUE></<WF_KEY>>";
                xRelDataSection += "</WF_PROCESS_INST_RELDATA>";

                // Rows are read through the table's default view, in the order the manager
                // returned them.
                DataView workflowActivities = dataSet.Tables["WFACTIVITY_INST"].DefaultView;
                processCategories = categories.Tables["CATEGORY"].DefaultView;

                IEnumerator workflowActivitiesEnumerator = workflowActivities.GetEnumerator();

                while (workflowActivitiesEnumerator.MoveNext())
                {
                    DataRowView workflowActivityRow = (DataRowView)workflowActivitiesEnumerator.Current;

                    // One RSS item per activity row; missing ids fall back to -1 and missing texts
                    // to empty strings.
                    XmlNode xItemNode = Helper.AddXmlElement(xmlDocument, xChannelNode, "item", string.Empty, null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "guid", DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1) + tagSeparator + DataAccess.GetInt32FieldValue(workflowActivityRow, "ACTIVITY_INST_ID", -1), null); //additionnal element to comply with the RSS v2.0 standard. Generates a unique identifier for the activity
                    Helper.AddXmlElement(xmlDocument, xItemNode, "title", DataAccess.GetStringFieldValue(workflowActivityRow, "PROCESS_INST_NAME", string.Empty) + tagSeparator + DataAccess.GetStringFieldValue(workflowActivityRow, "ACTIVITY_INST_NAME", string.Empty), null); //additionnal element to comply with the RSS v2.0 standard
                    Helper.AddXmlElement(xmlDocument, xItemNode, "description", DataAccess.GetStringFieldValue(workflowActivityRow, "ACTIVITY_INST_DESC", string.Empty), null); //additionnal element to comply with the RSS v2.0 standard
                    Helper.AddXmlElement(xmlDocument, xItemNode, "category", DataAccess.GetStringFieldValue(workflowActivityRow, "PROCESS_NAME", string.Empty), null); //additionnal element to comply with the RSS v2.0 standard

                    // The item link opens the activity form. Delegation adds the delegating user's
                    // id, and the supervision lists add SUPERUSER=Y.
                    Helper.AddXmlElement(xmlDocument, xItemNode, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1) + "&ID_ACTIVITY_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "ACTIVITY_INST_ID", -1) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + (query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed" ? "&SUPERUSER=Y" : string.Empty), null); //additionnal element to comply with the RSS v2.0 standard

                    // Only the open personal and team lists get a launch link in comments. An
                    // activity with an application starts it; otherwise the link assigns the
                    // activity to the resolved user and starts it. Other lists get an empty
                    // comments element.
                    if (query.ToLower() == "todo" || query.ToLower() == "teamtodo")
                    {
                        if (DataAccess.GetInt32FieldValue(workflowActivityRow, "APPLICATION_ID", -1) != -1)
                        {
                            Helper.AddXmlElement(xmlDocument, xItemNode, "comments", settings.PortalUrl + "?QUERY=CONTEXT&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1) + "&ID_ACTIVITY_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "ACTIVITY_INST_ID", -1) + "&REQUEST_QUERY=APPLICATION_START" + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty), null); //additionnal element to comply with the RSS v2.0 standard
                        }
                        else
                        {
                            // ID_USER_ASSIGNEE carries the resolved user id, so in delegation mode
                            // the delegating user is named both as assignee and as
                            // ID_USER_DELEGATOR.
                            Helper.AddXmlElement(xmlDocument, xItemNode, "comments", settings.PortalUrl + "?QUERY=CONTEXT&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1) + "&ID_ACTIVITY_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "ACTIVITY_INST_ID", -1) + "&REQUEST_QUERY=ACTIVITY_INSTANCE_ACTION&DOACTION=ASSIGN-START&ID_USER_ASSIGNEE=" + userId + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty), null); //additionnal element to comply with the RSS v2.0 standard
                        }
                    }
                    else
                    {
                        Helper.AddXmlElement(xmlDocument, xItemNode, "comments", string.Empty, null); //additionnal element to comply with the RSS v2.0 standard
                    }

                    // The HTML body repeats the instance name, action, description and form link,
                    // with each text value HTML-encoded. It then adds the launch link for open
                    // lists and the associated data table.
                    if (showData == true)
                    {
                        string xHtmlContentSection = string.Empty;
                        xHtmlContentSection += "<table cellspacing=\"0\" cellpadding=\"0\" style=\"width:100%;padding:0px;margin:0px;white-space:nowrap;border-bottom: solid 1px #D3D3D1;border-top: solid 1px #D3D3D1;\"><tr><td style=\"line-height:45px;padding-left:11px;font-size: 19px;color: #4C4C4C;font-weight: bold;font-family:Tahoma, Arial;text-align:left;background-color:#F9F9F9;filter:progid:DXImageTransform.Microsoft.Gradient(GradientType=0, StartColorStr='#FEFEFE', EndColorStr='#F4F4F4')\">" + Server.HtmlEncode(DataAccess.GetStringFieldValue(workflowActivityRow, "PROCESS_INST_NAME", string.Empty)) + "</td></tr></table>";
                        xHtmlContentSection += "<table style=\"border:0px;margin-left:40px;margin-top:10px;\">";
                        xHtmlContentSection += "<tr><td style=\"font-size: 12px;font-weight:bold;text-align:right;\">" + GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentAction") + "</td><td style=\"font-size: 12px;font-weight:normal;text-align:left;color:#000000;\">" + Server.HtmlEncode(DataAccess.GetStringFieldValue(workflowActivityRow, "ACTIVITY_INST_NAME", string.Empty)) + "</td></tr>";
                        xHtmlContentSection += "<tr><td style=\"font-size: 12px;font-weight:bold;text-align:right;\">" + GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentDescription") + "</td><td style=\"font-size: 12px;font-weight:normal;text-align:left;color:#000000;\">" + Server.HtmlEncode(DataAccess.GetStringFieldValue(workflowActivityRow, "ACTIVITY_INST_DESC", string.Empty)) + "</td></tr>";
                        xHtmlContentSection += "<tr><td style=\"font-size: 12px;font-weight:bold;text-align:right;\">" + GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentLink") + "</td><td style=\"font-size: 12px;font-weight:normal;text-align:left;color:#000000;\"><a href=\"" + settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1) + "&ID_ACTIVITY_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "ACTIVITY_INST_ID", -1) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + (query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed" ? "&SUPERUSER=Y" : string.Empty) + "\" style=\"text-decoration:underline;color:#00309C;\">" + GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentViewAction") + "</a></td></tr>";

                        if (query.ToLower() == "todo" || query.ToLower() == "teamtodo")
                        {
                            if (DataAccess.GetInt32FieldValue(workflowActivityRow, "APPLICATION_ID", -1) != -1)
                            {
                                xHtmlContentSection += "<tr><td style=\"font-size: 12px;font-weight:bold;text-align:right;\"></td><td style=\"font-size: 12px;font-weight:normal;text-align:left;color:#000000;\"><a href=\"" + settings.PortalUrl + "?QUERY=CONTEXT&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1) + "&ID_ACTIVITY_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "ACTIVITY_INST_ID", -1) + "&REQUEST_QUERY=APPLICATION_START" + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + "\" style=\"text-decoration:underline;color:#00309C;\">" + GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentLaunchAction") + "</a></td></tr>";
                            }
                            else
                            {
                                xHtmlContentSection += "<tr><td style=\"font-size: 12px;font-weight:bold;text-align:right;\"></td><td style=\"font-size: 12px;font-weight:normal;text-align:left;color:#000000;\"><a href=\"" + settings.PortalUrl + "?QUERY=CONTEXT&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1) + "&ID_ACTIVITY_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "ACTIVITY_INST_ID", -1) + "&REQUEST_QUERY=ACTIVITY_INSTANCE_ACTION&DOACTION=ASSIGN-START&ID_USER_ASSIGNEE=" + userId + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + "\" style=\"text-decoration:underline;color:#00309C;\">" + GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentLaunchAction") + "</a></td></tr>";
                            }
                        }

                        xHtmlContentSection += "</table>";

                        // Activity data macros are requested for the delegating user in delegation
                        // mode. Otherwise they are requested for the current user, with the
                        // supervision flag set for the two supervision lists. The parsed field
                        // list is passed through in both cases.
                        Hashtable xHtmlRelDataMacros = isDelegationMode ? notificationsManager.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1), DataAccess.GetInt32FieldValue(workflowActivityRow, "ACTIVITY_INST_ID", -1), GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentAssociatedDataDownloadACopy"), null, delegatedUser, true, false, false, utc, fields) : notificationsManager.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1), DataAccess.GetInt32FieldValue(workflowActivityRow, "ACTIVITY_INST_ID", -1), GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentAssociatedDataDownloadACopy"), null, currentUser, true, false, query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed", utc, fields);
                        // The filled table is appended after the summary table, and the whole body
                        // is written as CDATA in content:encoded, so the HTML needs no escaping.
                        xHtmlContentSection += Helper.BuildContentFromTemplate(xHtmlRelDataHeader, xHtmlRelDataMacros, "<WF_{0}>", "</WF_{0}>");

                        Helper.AddXmlCDataElement(xmlDocument, xItemNode, "content", "encoded", contentNamespace, xHtmlContentSection, null); //additionnal element to comply with the RSS v2.0 standard
                    }

                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "activityInstanceId", wfgNamespace, DataAccess.GetInt32FieldValue(workflowActivityRow, "ACTIVITY_INST_ID", -1).ToString(), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "activityInstanceName", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ACTIVITY_INST_NAME", string.Empty), null);
                    // The created date is always written. The limit and close dates are written
                    // only when present (not DateTime.MinValue) and are empty otherwise.
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "activityInstanceCreatedDate", wfgNamespace, !utc ? timeZoneInformation.ToLocalTime(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ACTIVITY_INST_DATE_OPEN", DateTime.MinValue)).ToString(userCulture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ACTIVITY_INST_DATE_OPEN", DateTime.MinValue)), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "activityInstanceTimeLimitDate", wfgNamespace, DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ACTIVITY_INST_DATE_LIMIT", DateTime.MinValue) != DateTime.MinValue ? !utc ? timeZoneInformation.ToLocalTime(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ACTIVITY_INST_DATE_LIMIT", DateTime.MinValue)).ToString(userCulture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ACTIVITY_INST_DATE_LIMIT", DateTime.MinValue)) : string.Empty, null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "activityInstanceClosedDate", wfgNamespace, DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ACTIVITY_INST_DATE_CLOSE", DateTime.MinValue) != DateTime.MinValue ? !utc ? timeZoneInformation.ToLocalTime(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ACTIVITY_INST_DATE_CLOSE", DateTime.MinValue)).ToString(userCulture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ACTIVITY_INST_DATE_CLOSE", DateTime.MinValue)) : string.Empty, null);
                    // An assignee id of -1 means none and is written empty. Assignee columns are
                    // read by name, so a list without them yields empty elements.
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeId", wfgNamespace, DataAccess.GetInt32FieldValue(workflowActivityRow, "ASSIGNEE_ID", -1) == -1 ? string.Empty : DataAccess.GetInt32FieldValue(workflowActivityRow, "ASSIGNEE_ID", -1).ToString(), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeActive", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_ACTIVE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeArchive", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_ARCHIVE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeDateCreation", wfgNamespace, DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ASSIGNEE_DATE_CREATION", DateTime.MinValue) != DateTime.MinValue ? !utc ? timeZoneInformation.ToLocalTime(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ASSIGNEE_DATE_CREATION", DateTime.MinValue)).ToString(userCulture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ASSIGNEE_DATE_CREATION", DateTime.MinValue)) : string.Empty, null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeDateUpdate", wfgNamespace, DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ASSIGNEE_DATE_UPDATE", DateTime.MinValue) != DateTime.MinValue ? !utc ? timeZoneInformation.ToLocalTime(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ASSIGNEE_DATE_UPDATE", DateTime.MinValue)).ToString(userCulture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "ASSIGNEE_DATE_UPDATE", DateTime.MinValue)) : string.Empty, null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeUsername", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_USERNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeFirstName", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_FIRSTNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeLastName", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_LASTNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeEmail", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_EMAIL", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneePhone", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_PHONE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeMobile", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_MOBILE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneePager", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_PAGER", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeFax", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_FAX", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeOffice", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_OFFICE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeCompany", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_COMPANY", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeDepartment", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_DEPARTMENT", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeJobTitle", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_JOBTITLE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeInitials", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_INITIALS", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneePersonalTitle", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_PERSONALTITLE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeEmployeeNumber", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_EMPLOYEENUMBER", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeEmployeeType", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_EMPLOYEETYPE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneePostalAddress", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_POSTALADDRESS", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneePostalCode", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_POSTALCODE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeCity", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_CITY", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeState", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_STATE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeCountry", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_COUNTRY", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeExtendedAttribute1", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_EXTATT_1", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeExtendedAttribute2", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_EXTATT_2", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeExtendedAttribute3", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_EXTATT_3", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeExtendedAttribute4", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_EXTATT_4", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeExtendedAttribute5", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_EXTATT_5", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeLanguage", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_LANGUAGE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "assigneeLanguagePreferred", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "ASSIGNEE_LANGUAGE_PREF", string.Empty), null);
                    // Process id and version are written as -1 when missing.
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processId", wfgNamespace, DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_ID", -1).ToString(), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processVersion", wfgNamespace, DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_VERSION", -1).ToString(), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processDescription", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "PROCESS_DESC", string.Empty), null);

                    // The shared category view is re-filtered for this row's process; for example,
                    // process 5 gives "ID_PROCESS=5". Each matching category becomes its own
                    // processCategory element, and a process without categories still gets one
                    // empty element.
                    processCategories.RowFilter = "ID_PROCESS=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_ID", -1);

                    if (processCategories.Count > 0)
                    {
                        IEnumerator processPropertiesEnumerator = processCategories.GetEnumerator();

                        while (processPropertiesEnumerator.MoveNext())
                        {
                            DataRowView processPropertyRow = (DataRowView)processPropertiesEnumerator.Current;
                            Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processCategory", wfgNamespace, DataAccess.GetStringFieldValue(processPropertyRow, "NAME", string.Empty), null);
                        }
                    }
                    else
                    {
                        Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processCategory", wfgNamespace, string.Empty, null);
                    }

                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processInstanceId", wfgNamespace, DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1).ToString(), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processInstanceName", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "PROCESS_INST_NAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processInstanceCreatedDate", wfgNamespace, !utc ? timeZoneInformation.ToLocalTime(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "PROCESS_INST_DATE_OPEN", DateTime.MinValue)).ToString(userCulture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "PROCESS_INST_DATE_OPEN", DateTime.MinValue)), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processInstanceTimeLimitDate", wfgNamespace, DataAccess.GetDateTimeFieldValue(workflowActivityRow, "PROCESS_INST_DATE_LIMIT", DateTime.MinValue) != DateTime.MinValue ? !utc ? timeZoneInformation.ToLocalTime(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "PROCESS_INST_DATE_LIMIT", DateTime.MinValue)).ToString(userCulture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "PROCESS_INST_DATE_LIMIT", DateTime.MinValue)) : string.Empty, null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processInstanceClosedDate", wfgNamespace, DataAccess.GetDateTimeFieldValue(workflowActivityRow, "PROCESS_INST_DATE_CLOSE", DateTime.MinValue) != DateTime.MinValue ? !utc ? timeZoneInformation.ToLocalTime(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "PROCESS_INST_DATE_CLOSE", DateTime.MinValue)).ToString(userCulture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "PROCESS_INST_DATE_CLOSE", DateTime.MinValue)) : string.Empty, null);
                    // A test flag of "Y" maps to TEST; anything else, including an empty value,
                    // maps to ACTIVE.
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processInstanceStatus", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "PROCESS_INST_STATUS", string.Empty) == "Y" ? "TEST" : "ACTIVE", null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processInstanceFollowUpFormLink", wfgNamespace, settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + (query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed" ? "&SUPERUSER=Y" : string.Empty), null);

                    // Process instance data uses activity id -1 and the opposite pair of section
                    // flags, and it is rendered with the XML section rather than the HTML table.
                    if (showProcessInstanceData == true)
                    {
                        Hashtable processRelDataMacros = isDelegationMode ? notificationsManager.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1), -1, GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentAssociatedDataDownloadACopy"), null, delegatedUser, false, true, false, utc, fields) : notificationsManager.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(workflowActivityRow, "PROCESS_INST_ID", -1), -1, GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentAssociatedDataDownloadACopy"), null, currentUser, false, true, query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed", utc, fields);

                        XmlDocument processRelDataDoc = new XmlDocument();

                        // The expanded section is wrapped in a temporary root because it may hold
                        // several sibling elements, which LoadXml would refuse on their own. The
                        // root's inner XML is then copied into the wfg element. A data key that is
                        // not a valid XML name makes the load throw.
                        processRelDataDoc.LoadXml("<processInstanceRelData>" + Helper.BuildContentFromTemplate(xRelDataSection, processRelDataMacros, "<WF_{0}>", "</WF_{0}>", true) + "</processInstanceRelData>");
                        Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "processInstanceRelData", wfgNamespace, string.Empty, null).InnerXml = processRelDataDoc.FirstChild.InnerXml;
                    }

                    // Requester fields follow the assignee rules: an id of -1 is written empty,
                    // and absent dates are written empty.
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterId", wfgNamespace, DataAccess.GetInt32FieldValue(workflowActivityRow, "REQUESTER_ID", -1) == -1 ? string.Empty : DataAccess.GetInt32FieldValue(workflowActivityRow, "REQUESTER_ID", -1).ToString(), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterActive", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_ACTIVE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterArchive", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_ARCHIVE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterDateCreation", wfgNamespace, DataAccess.GetDateTimeFieldValue(workflowActivityRow, "REQUESTER_DATE_CREATION", DateTime.MinValue) != DateTime.MinValue ? !utc ? timeZoneInformation.ToLocalTime(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "REQUESTER_DATE_CREATION", DateTime.MinValue)).ToString(userCulture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "REQUESTER_DATE_CREATION", DateTime.MinValue)) : string.Empty, null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterDateUpdate", wfgNamespace, DataAccess.GetDateTimeFieldValue(workflowActivityRow, "REQUESTER_DATE_UPDATE", DateTime.MinValue) != DateTime.MinValue ? !utc ? timeZoneInformation.ToLocalTime(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "REQUESTER_DATE_UPDATE", DateTime.MinValue)).ToString(userCulture) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(workflowActivityRow, "REQUESTER_DATE_UPDATE", DateTime.MinValue)) : string.Empty, null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterUsername", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_USERNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterFirstName", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_FIRSTNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterLastName", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_LASTNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterEmail", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_EMAIL", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterPhone", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_PHONE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterMobile", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_MOBILE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterPager", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_PAGER", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterFax", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_FAX", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterOffice", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_OFFICE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterCompany", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_COMPANY", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterDepartment", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_DEPARTMENT", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterJobTitle", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_JOBTITLE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterInitials", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_INITIALS", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterPersonalTitle", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_PERSONALTITLE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterEmployeeNumber", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_EMPLOYEENUMBER", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterEmployeeType", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_EMPLOYEETYPE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterPostalAddress", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_POSTALADDRESS", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterPostalCode", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_POSTALCODE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterCity", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_CITY", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterState", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_STATE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterCountry", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_COUNTRY", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterExtendedAttribute1", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_EXTATT_1", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterExtendedAttribute2", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_EXTATT_2", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterExtendedAttribute3", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_EXTATT_3", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterExtendedAttribute4", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_EXTATT_4", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterExtendedAttribute5", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_EXTATT_5", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterLanguage", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_LANGUAGE", string.Empty), null);
                    Helper.AddXmlElement(xmlDocument, xItemNode, "wfg", "requesterLanguagePreferred", wfgNamespace, DataAccess.GetStringFieldValue(workflowActivityRow, "REQUESTER_LANGUAGE_PREF", string.Empty), null);
                }

                //close the dataview
                workflowActivities.Dispose();
            }
            /* XmlDocument - Specific List Template */
            else if (isSpecificTemplate == true)
            {
                // Macro table for the custom template. List-level values go in first, and then the
                // whole DataSet under ACTIVITY_INST_ITEM for per-row expansion.
                Hashtable macros = new Hashtable();

                macros.Add("LIST_TITLE", GetLabel(userLanguageDisplay, "ActivityInstanceListTitle_" + query.ToLower()));
                macros.Add("LIST_DESC", GetLabel(userLanguageDisplay, "ActivityInstanceListDescription_" + query.ToLower()));

                // One UTC instant is captured so the date, time and date-time macros agree with
                // each other.
                DateTime propertiesPubDate = DateTime.UtcNow;

                // Local values use the culture's short date and long time patterns. UTC values use
                // the fixed yyyy-MM-dd and HH:mm:ss formats on the captured instant.
                macros.Add("SYSTEM_DATE", !utc ? timeZoneInformation.ToLocalTime(propertiesPubDate).ToString(userCulture.DateTimeFormat.ShortDatePattern, userCulture) : propertiesPubDate.ToString("yyyy-MM-dd"));
                macros.Add("SYSTEM_TIME", !utc ? timeZoneInformation.ToLocalTime(propertiesPubDate).ToString(userCulture.DateTimeFormat.LongTimePattern, userCulture) : propertiesPubDate.ToString("HH:mm:ss"));
                macros.Add("SYSTEM_DATETIME", !utc ? timeZoneInformation.ToLocalTime(propertiesPubDate).ToString(userCulture) : Helper.FormatDateTimeToUtc(propertiesPubDate));
                macros.Add("USER_LANGUAGE", userLanguageDisplay);
                macros.Add("USER_TIME_ZONE_ID", timeZoneInformation.Identifier.ToString());
                macros.Add("USER_TIME_ZONE_NAME", timeZoneInformation.DisplayName);
                macros.Add("DALVIVIO_SERVER_VERSION", GetDalviVioVersion());

                switch (query.ToLower())
                {
                    case "todo":
                    case "closed":
                        // List links are HTML-encoded because the template output is parsed as
                        // XML, so each "&" becomes "&amp;". Otherwise they follow the same
                        // parameter rules as the feed's channel link.
                        macros.Add("ACTIVITY_INST_LIST_LINK", Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_LIST&ID_STATE=" + (query.ToLower() == "todo" ? "open" : "closed") + (!string.IsNullOrEmpty(processName) ? "&PROCESS=" + processId : string.Empty) + (processMode == "test" ? "&PROCESS_STATE=ON" : processMode == "real" ? "&PROCESS_STATE=OFF" : string.Empty) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + "&ORDER=" + sortOrder)); // State.OPEN : State.CLOSED
                        break;
                    case "teamtodo":
                    case "teamclosed":
                        macros.Add("ACTIVITY_INST_LIST_LINK", Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_TEAM_LIST&ID_STATE=" + (query.ToLower() == "teamtodo" ? "open" : "closed") + (!string.IsNullOrEmpty(processName) ? "&PROCESS=" + processId : string.Empty) + (processMode == "test" ? "&PROCESS_STATE=ON" : processMode == "real" ? "&PROCESS_STATE=OFF" : string.Empty) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + "&ORDER=" + sortOrder)); // State.OPEN : State.CLOSED
                        break;
                    case "toassign":
                    case "assigned":
                        macros.Add("ACTIVITY_INST_LIST_LINK", Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_ASSIGN_LIST&ID_STATE=" + (query.ToLower() == "toassign" ? "open" : "closed") + (!string.IsNullOrEmpty(processName) ? "&PROCESS=" + processId : string.Empty) + (processMode == "test" ? "&PROCESS_STATE=ON" : processMode == "real" ? "&PROCESS_STATE=OFF" : string.Empty) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + "&ORDER=" + sortOrder)); // State.OPEN : State.CLOSED
                        break;
                    case "supervisedinprogress":
                    case "supervisedclosed":
                        macros.Add("ACTIVITY_INST_LIST_LINK", Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=MANAGE_INSTANCE_LIST&TYPE=2&ID_STATE=" + (query.ToLower() == "supervisedinprogress" ? "open" : "closed") + "&FILTER_PROCESS=" + processName + (processMode == "test" ? "&TEST=Y" : processMode == "real" ? "&TEST=N" : string.Empty) + "&ORDER=" + sortOrder)); // State.OPEN : State.CLOSED
                        break;
                }

                // The specific path renders both data sections with the XML element form, not the
                // HTML table.
                string xHtmlRelDataHeader = "<WF_PROCESS_INST_RELDATA>";
                xHtmlRelDataHeader += "<<WF_KEY> description=\"<WF_DATA_DESCRIPTION>\" dataType=\"<WF_DATA_TYPE>\" fileName=\"<WF_DATA_FILE_NAME>\" fileContentType=\"<WF_DATA_FILE_CONTENTTYPE>\" fileSize=\"<WF_DATA_FILE_SIZE>\"><WF_VALUE></<WF_KEY>>";
                xHtmlRelDataHeader += "</WF_PROCESS_INST_RELDATA>";

                processCategories = categories.Tables["CATEGORY"].DefaultView;
                // Rows are rewritten in place before the DataSet is handed to the template
                // builder. Text columns are HTML-encoded so characters such as "<" and "&" cannot
                // break the resulting XML.
                foreach (DataRow activityRow in dataSet.Tables["WFACTIVITY_INST"].Rows)
                {
                    activityRow["PROCESS_INST_NAME"] = Server.HtmlEncode(activityRow["PROCESS_INST_NAME"].ToString());
                    activityRow["ACTIVITY_INST_NAME"] = Server.HtmlEncode(activityRow["ACTIVITY_INST_NAME"].ToString());
                    activityRow["ACTIVITY_INST_DESC"] = Server.HtmlEncode(activityRow["ACTIVITY_INST_DESC"].ToString());
                    activityRow["PROCESS_NAME"] = Server.HtmlEncode(activityRow["PROCESS_NAME"].ToString());
                    activityRow["PROCESS_DESC"] = Server.HtmlEncode(activityRow["PROCESS_DESC"].ToString());
                    // Status is mapped as in the feed: "Y" to TEST, anything else to ACTIVE.
                    activityRow["PROCESS_INST_STATUS"] = activityRow["PROCESS_INST_STATUS"].ToString() == "Y" ? "TEST" : "ACTIVE";

                    // Set category
                    processCategories.RowFilter = "ID_PROCESS=" + activityRow["PROCESS_ID"]?.ToString();
                    // Categories are joined with commas and the trailing comma is cut; for
                    // example, HR and Finance give "HR,Finance," and then "HR,Finance". Count > 0
                    // guarantees the string is not empty before the cut. Without categories, the
                    // column stays unset.
                    if (processCategories.Count > 0)
                    {
                        string categoryList = string.Empty;
                        foreach (DataRow processProperty in processCategories.ToTable().Rows)
                        {
                            categoryList = categoryList + DataAccess.GetStringFieldValue(processProperty, "NAME", string.Empty) + ",";
                        }
                        
                        activityRow["PROCESS_CATEGORY"] = Server.HtmlEncode(categoryList.Substring(0, categoryList.Length - 1));
                    }
                    // Form links are stored encoded, with the same delegating-user and SUPERUSER
                    // rules as in the feed.
                    activityRow["PROCESS_INST_FORM_LINK"] = Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(activityRow, "PROCESS_INST_ID", -1) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + (query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed" ? "&SUPERUSER=Y" : string.Empty));
                    activityRow["ACTIVITY_INST_FORM_LINK"] = Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(activityRow, "PROCESS_INST_ID", -1) + "&ID_ACTIVITY_INST=" + DataAccess.GetInt32FieldValue(activityRow, "ACTIVITY_INST_ID", -1) + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty) + (query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed" ? "&SUPERUSER=Y" : string.Empty));

                    // Same launch-link rule as the feed. For the other lists the column is never
                    // set.
                    if (query.ToLower() == "todo" || query.ToLower() == "teamtodo")
                    {
                        if (DataAccess.GetInt32FieldValue(activityRow, "APPLICATION_ID", -1) != -1)
                        {
                            activityRow["ACTIVITY_INST_LAUNCH_LINK"] = Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(activityRow, "PROCESS_INST_ID", -1) + "&ID_ACTIVITY_INST=" + DataAccess.GetInt32FieldValue(activityRow, "ACTIVITY_INST_ID", -1) + "&REQUEST_QUERY=APPLICATION_START" + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty));
                        }
                        else
                        {
                            activityRow["ACTIVITY_INST_LAUNCH_LINK"] = Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&NO_REDIR=Y&ID_PROCESS_INST=" + DataAccess.GetInt32FieldValue(activityRow, "PROCESS_INST_ID", -1) + "&ID_ACTIVITY_INST=" + DataAccess.GetInt32FieldValue(activityRow, "ACTIVITY_INST_ID", -1) + "&REQUEST_QUERY=ACTIVITY_INSTANCE_ACTION&DOACTION=ASSIGN-START&ID_USER_ASSIGNEE=" + userId + (isDelegationMode ? "&ID_USER_DELEGATOR=" + userId : string.Empty));
                        }
                    }

                    // Activity data is requested here with both section flags on. An empty string
                    // is stored when the flag is off, so the column always holds a value for the
                    // template.
                    if (showData == true)
                    {
                        Hashtable xHtmlRelDataMacros = isDelegationMode ? notificationsManager.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(activityRow, "PROCESS_INST_ID", -1), DataAccess.GetInt32FieldValue(activityRow, "ACTIVITY_INST_ID", -1), GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentAssociatedDataDownloadACopy"), null, delegatedUser, true, true, false, utc, fields) : notificationsManager.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(activityRow, "PROCESS_INST_ID", -1), DataAccess.GetInt32FieldValue(activityRow, "ACTIVITY_INST_ID", -1), GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentAssociatedDataDownloadACopy"), null, currentUser, true, true, query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed", utc, fields);
                        activityRow["ACTIVITY_INST_RELDATA"] = Helper.BuildContentFromTemplate(xHtmlRelDataHeader, xHtmlRelDataMacros, "<WF_{0}>", "</WF_{0}>", true);
                    }
                    else
                    {
                        activityRow["ACTIVITY_INST_RELDATA"] = string.Empty;
                    }

                    // Process data mirrors the feed's call, with activity id -1, but it is stored
                    // as text in the row for the template to place.
                    if (showProcessInstanceData == true)
                    {
                        Hashtable processRelDataMacros = isDelegationMode ? notificationsManager.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(activityRow, "PROCESS_INST_ID", -1), -1, GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentAssociatedDataDownloadACopy"), null, delegatedUser, false, true, false, utc, fields) : notificationsManager.GetTemplateMacroValues(DataAccess.GetInt32FieldValue(activityRow, "PROCESS_INST_ID", -1), -1, GetLabel(userLanguageDisplay, "ActivityInstanceListHtmlContentAssociatedDataDownloadACopy"), null, currentUser, false, true, query.ToLower() == "supervisedinprogress" || query.ToLower() == "supervisedclosed", utc, fields);
                        activityRow["PROCESS_INST_RELDATA"] = Helper.BuildContentFromTemplate(xHtmlRelDataHeader, processRelDataMacros, "<WF_{0}>", "</WF_{0}>", true);
                    }
                    else
                    {
                        activityRow["PROCESS_INST_RELDATA"] = string.Empty;
                    }

                    // Every non-empty string column whose name starts with ASSIGNEE_ or REQUESTER_
                    // is HTML-encoded; dates and ids keep their types.
                    foreach (DataColumn activityColumn in dataSet.Tables["WFACTIVITY_INST"].Columns)
                    {
                        if (activityColumn.ColumnName.StartsWith("ASSIGNEE_") || activityColumn.ColumnName.StartsWith("REQUESTER_"))
                        {
                            if ((activityColumn.DataType == Type.GetType("System.String") && !string.IsNullOrEmpty(activityRow[activityColumn.ColumnName].ToString())))
                            {
                                activityRow[activityColumn.ColumnName] = Server.HtmlEncode(activityRow[activityColumn.ColumnName].ToString());
                            }
                        }
                    } //foreach
                }

                // The whole DataSet goes into the macro table, and the helper expands
                // ACTIVITY_INST_ITEM from it.
                macros.Add("ACTIVITY_INST_ITEM", dataSet);

                try
                {
                    // The template file is read as UTF-8 and expanded with the user's language,
                    // time zone and UTC flag. The result must be well-formed XML, and a load error
                    // is reported as a client fault with the cause attached.
                    xmlDocument.LoadXml(Helper.BuildWsContentFromTemplate(templatePath, Encoding.UTF8, macros, "ACTIVITY_INST_ITEM", "<WF_{0}>", "</WF_{0}>", userLanguageDisplay, currentUser.TimeZoneId, utc));
                }
                catch (Exception ex)
                {
                    throw new SoapException("An error occurred while loading the XML response template.", SoapException.ClientFaultCode, ex);
                }
            }

            // Both rendering branches set processCategories, so it is disposed along with the
            // category and list data sets.
            processCategories.Dispose();
            categories.Dispose();
            dataSet.Dispose();

            // Returns the root element: the rss element for the feed, or the template's own root
            // element.
            return xmlDocument.DocumentElement;
        }

        #endregion Web Services

        #endregion Methods
    }
}
