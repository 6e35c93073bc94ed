/*
 * Returns the caller's delegations as an XML node, either as an RSS-shaped document built here or
 * as an XML document filled in from a named template file. Filters and paging come from a SOAP
 * header on SOAP posts, or from request parameters on GET and plain POST, and are range-checked
 * before any data access. The effective identity, which is the caller or an impersonated user,
 * sets the language, culture and time zone and is used for the process-membership check. One page
 * of delegation rows is fetched, renamed, widened with detail columns filled by per-row lookups,
 * optionally topped with an "all processes" row, and then written out in the chosen format.
 */
using System;
using System.Web;
using System.IO;
using System.Collections;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using System.Text;
using System.Data;
using System.Globalization;

using Selnotec.Security;
using Selnotec.My.Collections;
using Selnotec.My.Globalization;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Processes.Design;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    /// <summary>
    /// Summary description for RuntimeService
    /// </summary>
    public partial class RuntimeService : WebService
    {
        /// <summary>
        /// The SOAP header named in the attribute is read only when the request is recognised as
        /// SOAP below. On GET and on non-SOAP POST, the same settings come from request parameters
        /// instead.
        /// </summary>
        [WebMethod(Description = "Returns a list of delegations. Note: Does not support multi-delegations in version 8. Use GraphQL or Webhooks API instead."), SoapHeader("DelegationListHeader")]
        public XmlNode GetDelegationList()
        {
            // Defaults apply whenever a value is not supplied: no process or category filter, all
            // delegations rather than only active ones, local time rather than UTC, and the first
            // page of 1000 rows.
            string listProcessName = null, listCategoryName = null, templateName = null, impersonateUsername = null;
            bool listShowActive = false, utc = false;
            int listSize = 1000, listPage = 1;
            // -1 means no filter. The process and category lookups below also return -1 for
            // unknown names, and those cases are turned into faults, so a -1 that reaches the data
            // call always means unfiltered.
            int processIdentifier = -1, categoryIdentifier = -1;
            // Exactly one of these ends up true. A template name selects the template path, and no
            // template selects the built-in RSS layout.
            bool useXmlTemplate = false, useNvcTemplate = false;
            string filePath = null;

            // Any HTTP method other than GET or POST skips parameter reading and runs with the
            // defaults.
            switch (HttpContext.Current.Request.HttpMethod)
            {
                case "POST":
                    // A SOAPAction header (SOAP 1.1) or an application/soap+xml content type (SOAP
                    // 1.2) marks a SOAP call, and its settings then come only from the header.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
                    {
                        // A SOAP call without the header keeps every default; it does not fall
                        // back to request parameters.
                        if (DelegationListHeader == null)
                        {
                            break;
                        }

                        // Header values are taken as they are. Size and page still go through the
                        // range checks below.
                        listProcessName = DelegationListHeader.ProcessName;
                        listCategoryName = DelegationListHeader.ProcessCategory;
                        listShowActive = DelegationListHeader.ShowActive;
                        templateName = DelegationListHeader.Template;
                        listSize = DelegationListHeader.Size;
                        listPage = DelegationListHeader.Page;
                        utc = DelegationListHeader.Utc;
                        impersonateUsername = DelegationListHeader.ImpersonateUsername;

                        break;
                    }

                    // A plain POST, such as a form post, is read the same way as a GET. The
                    // HttpRequest indexer looks in the query string, form fields, cookies and
                    // server variables in turn.
                    goto case "GET";
                case "GET":
                    
                    listProcessName = HttpContext.Current.Request["processName"];
                    listCategoryName = HttpContext.Current.Request["processCategory"];

                    // The comparison ignores case, so 'True', 'TRUE' and 'true' all turn the
                    // filter on. An absent or empty value leaves it off, and any other value is a
                    // client fault.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["showActive"]))
                    {
                        switch (HttpContext.Current.Request["showActive"].ToLower())
                        {
                            case "false":
                                break;
                            case "true":
                                listShowActive = true;
                                break;
                            default:
                                throw new SoapException("The specified show active flag '" + HttpContext.Current.Request["showActive"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
                        }
                    }

                    templateName = HttpContext.Current.Request["template"];

                    // TryParse runs only for a non-empty value, so an absent size keeps 1000. A
                    // value like '20abc' fails to parse and faults here, while '-5' parses and is
                    // then rejected by the range check below.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["size"]) && !Int32.TryParse(HttpContext.Current.Request["size"], out listSize))
                    {
                        throw new SoapException("The specified page size '" + HttpContext.Current.Request["size"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
                    }

                    // Follows the same pattern as size: an absent value keeps page 1, a
                    // non-numeric value faults, and numeric values are range-checked afterwards.
                    if (!string.IsNullOrEmpty(HttpContext.Current.Request["page"]) && !Int32.TryParse(HttpContext.Current.Request["page"], out listPage))
                    {
                        throw new SoapException("The specified page number '" + HttpContext.Current.Request["page"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
                    }

                    // Parsed like showActive. When true, every date in the output is formatted by
                    // the UTC helper instead of being shifted into the user's time zone.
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

                    // Read here for every caller, but honoured later only if the caller passes the
                    // allowed-users check.
                    impersonateUsername = HttpContext.Current.Request["impersonateusername"];
                    break;
                default:
                    break;
            }

            // --- ERRORS CHECK --- //

            // Validate the page size and page number
            if (listSize < 0)
            {
                // A size of 0 passes this check; only negative sizes fault.
                throw new SoapException("The specified page size '" + listSize + "' is invalid. The value must be greater or equal to 0.", SoapException.ClientFaultCode);
            }

            // Pages start at 1, so page 0 faults along with negative numbers. These checks apply
            // equally to header, query-string and default values.
            if (listPage < 1)
            {
                throw new SoapException("The specified page number '" + listPage + "' is invalid. The value must be greater or equal to 1.", SoapException.ClientFaultCode);
            }

            // --- INITIALIZATION --- //

            settings = myWebServiceController.LoadSettings();

            // Both managers receive the same provider names, connection strings and
            // distributed-source flag. The delegations manager supplies the rows, and the requests
            // manager supplies the category lookups.
            var delegationsManager = new DelegationsManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
            var requestsManager = new NewRequestsManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);

            // Starts as the authenticated caller and is replaced below only when impersonation
            // applies.
            var currentIdentity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

            // Impersonation needs both an allowed caller and a non-empty username. For a caller
            // who is not allowed, the impersonate value is ignored without error and the request
            // runs as the caller.
            if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
            {
                currentIdentity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
                // An unknown impersonated user faults rather than silently running as the caller.
                if (!currentIdentity.IsIdentified)
                {
                    throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
                }
            }

            // Language, culture and time zone all come from the effective identity, so an
            // impersonated user's settings shape the labels and dates. When the time zone lookup
            // yields null, the ?? falls back to the default zone.
            var currentUserLanguage = GetUserLanguage(currentIdentity);
            var ci = CultureInfo.CreateSpecificCulture(currentUserLanguage);
            var currentUserTimeZone = TimeZoneInformation.GetTimeZone(currentIdentity.TimeZoneId) ?? TimeZoneInformation.GetDefaultTimeZone();

            // --- CONDITIONS CHECK --- //

            if (!settings.PortalEnableDelegation)
            {
                // This check comes after identity setup, so an unknown impersonated user faults
                // before the disabled-service fault is reached.
                throw new SoapException("The service you are trying to reach is disabled [DELEGATION_SERVICE_IS_DISABLED].", SoapException.ClientFaultCode);
            }

            // Check the specified process name
            if (!string.IsNullOrEmpty(listProcessName))
            {
                // Resolves the name to the identifier of the process's last version, with -1
                // meaning no such process. A name that does resolve still faults unless the
                // effective identity is a member of that process.
                processIdentifier = new RequestsListManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi).GetLastVersionProcessIdentifier(listProcessName, null);
                if (processIdentifier != -1)
                {
                    if (!currentIdentity.IsMemberOfProcess(processIdentifier))
                    {
                        throw new SoapException("Security: You are not a valid member of the specified process '" + listProcessName + "'.", SoapException.ClientFaultCode);
                    }
                }
                else
                {
                    throw new SoapException("The specified process name '" + listProcessName + "' is not a valid process in DalviVio.", SoapException.ClientFaultCode);
                }
            }

            // Check the specified template
            if (!string.IsNullOrEmpty(templateName))
            {
                // The template is resolved under the application's App_Data folder. A null path
                // and a missing file both give the same fault.
                filePath = ResolveTemplatePath(Server.MapPath("~/App_Data"), templateName);
                if (filePath == null || !File.Exists(filePath))
                {
                    throw new SoapException("The specified template '" + templateName + "' does not exists.", SoapException.ClientFaultCode);
                }
                else
                {
                    useNvcTemplate = true; 
                }
            }
            else
            {
                useXmlTemplate = true;
            }

            // --- GENERATE LIST --- //
            var keyedSortExpression = new KeyedList();
                // Delegations are ordered by process name, ascending. The "all" row added later is
                // inserted ahead of this order.
                keyedSortExpression.Add("PNAME", "ASC"); // sort key and type, example: PRACTVERSION:ASCENDING

            if (!string.IsNullOrEmpty(listCategoryName))
            {
                // An unknown category name faults. A found id both filters the rows and is added
                // to the portal link.
                categoryIdentifier = requestsManager.GetCategoryIdByName(listCategoryName);
                if (categoryIdentifier == -1)
                {
                    throw new SoapException("The specified process category '" + listCategoryName + "' is not a valid category in DalviVio.", SoapException.ClientFaultCode);
                }
            }

            // Joins the ids of the processes the identity takes part in; for example, keys 3 and 8
            // give '3,8'. When there are none, '-1' is passed instead.
            string processesAsParticipant = currentIdentity.ProcessesAsParticipant.Count > 0 ? StringsHelper.Join(",", currentIdentity.ProcessesAsParticipant.Keys) : "-1";

            // The boolean tells the manager whether a category filter is active, and the
            // active-only filter is passed as 'Y' or null. Only the requested page of up to
            // listSize rows is returned.
            DataSet ds = delegationsManager.GetDelegations(currentIdentity.UserId, processIdentifier, categoryIdentifier, keyedSortExpression, !string.IsNullOrEmpty(listCategoryName), listShowActive ? "Y" : null, processesAsParticipant, listPage, listSize);

            // The renames come first so the table uses the output column names that the detail
            // copy, the RSS writer and the template all rely on.
            ds.Tables["DELEGATION"].Columns["ID_PROCESS"].ColumnName = "PROCESS_ID";
            ds.Tables["DELEGATION"].Columns["PNAME"].ColumnName = "PROCESS_NAME";
            ds.Tables["DELEGATION"].Columns["PDESCRIPTION"].ColumnName = "PROCESS_DESC";
            ds.Tables["DELEGATION"].Columns["PVERSION"].ColumnName = "PROCESS_VERSION";
            ds.Tables["DELEGATION"].Columns["ID_PARTICIPANT"].ColumnName = "PARTICIPANT_ID";
            ds.Tables["DELEGATION"].Columns["WNAME"].ColumnName = "PARTICIPANT_NAME";
            ds.Tables["DELEGATION"].Columns["WDESCRIPTION"].ColumnName = "PARTICIPANT_DESC";
            // These added columns start empty and are filled from the detail lookup below. Every
            // column the detail table returns must already exist in this table, or the DataRow
            // indexer throws.
            ds.Tables["DELEGATION"].Columns.Add("DELEGATION_ID", System.Type.GetType("System.Int32"));
            ds.Tables["DELEGATION"].Columns.Add("DELEGATION_DESC", System.Type.GetType("System.String"));
            ds.Tables["DELEGATION"].Columns.Add("PROCESS_CATEGORY", System.Type.GetType("System.String"));
            ds.Tables["DELEGATION"].Columns.Add("USER_ID", System.Type.GetType("System.Int32"));
            ds.Tables["DELEGATION"].Columns.Add("USER_USERNAME", System.Type.GetType("System.String"));
            ds.Tables["DELEGATION"].Columns.Add("USER_FIRSTNAME", System.Type.GetType("System.String"));
            ds.Tables["DELEGATION"].Columns.Add("USER_LASTNAME", System.Type.GetType("System.String"));
            ds.Tables["DELEGATION"].Columns.Add("USER_EMAIL", System.Type.GetType("System.String"));
            ds.Tables["DELEGATION"].Columns.Add("DELEGATE_ID", System.Type.GetType("System.Int32"));
            ds.Tables["DELEGATION"].Columns.Add("DELEGATE_USERNAME", System.Type.GetType("System.String"));
            ds.Tables["DELEGATION"].Columns.Add("DELEGATE_FIRSTNAME", System.Type.GetType("System.String"));
            ds.Tables["DELEGATION"].Columns.Add("DELEGATE_LASTNAME", System.Type.GetType("System.String"));
            ds.Tables["DELEGATION"].Columns.Add("DELEGATE_EMAIL", System.Type.GetType("System.String"));
            ds.Tables["DELEGATION"].Columns.Add("DATE_BEGIN", System.Type.GetType("System.DateTime"));
            ds.Tables["DELEGATION"].Columns.Add("DATE_END", System.Type.GetType("System.DateTime"));

            // One detail query runs per delegation row, keyed on the effective user, process and
            // participant. Only the first detail row is copied, and a row with no details keeps
            // the added columns as DBNull.
            foreach (DataRow dr in ds.Tables["DELEGATION"].Rows)
            {
                using (DataSet details = delegationsManager.GetDelegationDetails(currentIdentity.UserId, Convert.ToInt32(dr["PROCESS_ID"]), Convert.ToInt32(dr["PARTICIPANT_ID"])))
                {
                    if (details.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataColumn dc in details.Tables[0].Columns)
                        {
                            dr[dc.ColumnName] = details.Tables[0].Rows[0][dc.ColumnName];
                        }
                    }
                }
            }

            // --- ADD THE "ALL" ROW --- //
            if (processIdentifier == -1 && listPage == 1)
            {
                // The synthetic row uses process and participant id 0 with localized "all" labels.
                // It is added only on the first page and only when no single process was
                // requested, so it appears once, at the top.
                DataRow newRow = ds.Tables["DELEGATION"].NewRow();
                newRow["PROCESS_ID"] = 0;
                newRow["PARTICIPANT_ID"] = 0;
                newRow["PROCESS_NAME"] = GetLabel(currentUserLanguage, "DelegationListAllProcesses");
                newRow["PROCESS_DESC"] = GetLabel(currentUserLanguage, "DelegationListAllProcesses");
                newRow["PARTICIPANT_NAME"] = GetLabel(currentUserLanguage, "DelegationListAllParticipants");
                newRow["PARTICIPANT_DESC"] = GetLabel(currentUserLanguage, "DelegationListAllParticipants");

                // Details for ids 0 and 0 fill the user and delegate columns the same way as for
                // the real rows.
                DataSet details = delegationsManager.GetDelegationDetails(currentIdentity.UserId, 0, 0);

                if (details.Tables[0].Rows.Count > 0)
                {
                    foreach (DataColumn dc in details.Tables[0].Columns)
                    {
                        newRow[dc.ColumnName] = details.Tables[0].Rows[0][dc.ColumnName];
                    }
                }

                details.Dispose();

                // Inserted at index 0 so it comes before the name-sorted rows. It is not counted
                // against listSize, so page 1 can hold listSize + 1 rows.
                ds.Tables["DELEGATION"].Rows.InsertAt(newRow, 0);
            }

            // --- OUTPUT WEB SERVICE RESPONSE --- //
            DataSet categoryDs = requestsManager.GetProcessCategories();
            // This single category view is shared by every row below. Its RowFilter is overwritten
            // for each row before the view is read.
            DataView categoryDv = categoryDs.Tables["CATEGORY"].DefaultView;
            var xmlDoc = new XmlDocument();
            var rootKeyedAttribute = new KeyedList();

            if (useXmlTemplate)
            {
                // Every wfg-prefixed element below is created in this namespace, which is also
                // declared on the root element.
                string namespaceUri = "http://www.vendor.example/xsd/rss/schema-v1-0.xsd";

                rootKeyedAttribute.Add("version", "2.0");
                rootKeyedAttribute.Add("xmlns:wfg", namespaceUri);

                XmlNode root = Helper.AddXmlElement(xmlDoc, xmlDoc, "rss", string.Empty, rootKeyedAttribute);
                XmlNode channel = Helper.AddXmlElement(xmlDoc, root, "channel", string.Empty, null);
                Helper.AddXmlElement(xmlDoc, channel, "title", GetLabel(currentUserLanguage, "DelegationListTitle"), null);
                Helper.AddXmlElement(xmlDoc, channel, "description", GetLabel(currentUserLanguage, "DelegationListDescription"), null);
                // With utc off, the current time is shifted into the user's zone and formatted
                // with the user's culture. With utc on, the UTC helper formats it instead. The
                // same switch governs every date in this branch.
                Helper.AddXmlElement(xmlDoc, channel, "pubDate", !utc ? currentUserTimeZone.ToLocalTime(DateTime.UtcNow).ToString(ci) : Helper.FormatDateTimeToUtc(DateTime.UtcNow), null);
                Helper.AddXmlElement(xmlDoc, channel, "language", currentUserLanguage, null);
                Helper.AddXmlElement(xmlDoc, channel, "wfg", "userTimeZoneId", namespaceUri, currentUserTimeZone.Identifier.ToString(), null);
                Helper.AddXmlElement(xmlDoc, channel, "wfg", "userTimeZoneName", namespaceUri, currentUserTimeZone.DisplayName, null);
                Helper.AddXmlElement(xmlDoc, channel, "wfg", "DalviVioServerVersion", namespaceUri, GetDalviVioVersion(), null);
                // The portal link carries only the filters actually supplied. For example,
                // category id 7 with showActive gives ...&ID_CATEGORY=7&DELEGATE_STATE=Y and no
                // process parameter.
                Helper.AddXmlElement(xmlDoc, channel, "link", settings.PortalUrl + "?QUERY=CONTEXT&NO_REDIR=Y&REQUEST_QUERY=DELEGATE_LIST" + (!string.IsNullOrEmpty(listCategoryName) ? "&ID_CATEGORY=" + categoryIdentifier : string.Empty) + (!string.IsNullOrEmpty(listProcessName) ? "&ID_PROCESS_PARAM=" + processIdentifier : string.Empty) + (listShowActive ? "&DELEGATE_STATE=Y" : string.Empty), null);

                DataView dv = ds.Tables["DELEGATION"].DefaultView;
                var dve = dv.GetEnumerator();

                // Iterates the table's default view, which has no sort or filter set here, so
                // items follow row order with the "all" row first.
                while (dve.MoveNext())
                {
                    var dvr = (DataRowView)(dve.Current);

                    XmlNode item = Helper.AddXmlElement(xmlDoc, channel, "item", string.Empty, null);
                    // The guid is empty when DELEGATION_ID reads back as the -1 default passed to
                    // the accessor.
                    Helper.AddXmlElement(xmlDoc, item, "guid", DataAccess.GetInt32FieldValue(dvr, "DELEGATION_ID", -1) != -1 ? DataAccess.GetInt32FieldValue(dvr, "DELEGATION_ID", -1).ToString() : string.Empty, null);
                    Helper.AddXmlElement(xmlDoc, item, "title", DataAccess.GetStringFieldValue(dvr, "PROCESS_NAME", string.Empty) + " / " + DataAccess.GetStringFieldValue(dvr, "PARTICIPANT_NAME", string.Empty), null);

                    // A delegate id other than -1 means the row is delegated. The description is
                    // the label, then the first name, the upper-cased last name and the username
                    // in brackets, e.g. 'F SMITH (u1)'. A from/to range in short-date form is
                    // added only when a begin date is present.
                    if (DataAccess.GetInt32FieldValue(dvr, "DELEGATE_ID", -1) != -1)
                    {
                        Helper.AddXmlElement(xmlDoc, item, "description", GetLabel(currentUserLanguage, "DelegationListDelegatedTo") + DataAccess.GetStringFieldValue(dvr, "DELEGATE_FIRSTNAME", string.Empty) + " " + DataAccess.GetStringFieldValue(dvr, "DELEGATE_LASTNAME", string.Empty).ToUpper() + " (" + DataAccess.GetStringFieldValue(dvr, "DELEGATE_USERNAME", string.Empty) + ")" + (DataAccess.GetDateTimeFieldValue(dvr, "DATE_BEGIN", DateTime.MinValue) != DateTime.MinValue ? GetLabel(currentUserLanguage, "DelegationListFrom") + (!utc ? currentUserTimeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(dvr, "DATE_BEGIN", DateTime.MinValue)).ToString(ci.DateTimeFormat.ShortDatePattern, ci) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(dvr, "DATE_BEGIN", DateTime.MinValue))) + GetLabel(currentUserLanguage, "DelegationListTo") + (!utc ? currentUserTimeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(dvr, "DATE_END", DateTime.MinValue)).ToString(ci.DateTimeFormat.ShortDatePattern, ci) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(dvr, "DATE_END", DateTime.MinValue))) : string.Empty), null);
                    }
                    else
                    {
                        Helper.AddXmlElement(xmlDoc, item, "description", GetLabel(currentUserLanguage, "DelegationListNoDelegate"), null);
                    }

                    // Filters the categories to this item's process. The names are joined with
                    // commas and the trailing comma is cut, so 'A,' plus 'B,' becomes 'A,B'. When
                    // no category matches, no category element is written.
                    categoryDv.RowFilter = "ID_PROCESS=" + DataAccess.GetInt32FieldValue(dvr, "PROCESS_ID", -1).ToString();

                    if (categoryDv.Count > 0)
                    {
                        string categories = string.Empty;
                        foreach (DataRow dr in categoryDv.ToTable().Rows)
                        {
                            categories += DataAccess.GetStringFieldValue(dr, "NAME", string.Empty) + ",";
                        }
                        Helper.AddXmlElement(xmlDoc, item, "category", categories.Substring(0, categories.Length - 1), null);
                    }

                    // The link and comments elements are always written empty.
                    Helper.AddXmlElement(xmlDoc, item, "link", string.Empty, null);
                    Helper.AddXmlElement(xmlDoc, item, "comments", string.Empty, null);
                    // Integer fields are written as empty text when they read back as -1, and
                    // string fields default to empty text.
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "processId", namespaceUri, DataAccess.GetInt32FieldValue(dvr, "PROCESS_ID", -1) != -1 ? DataAccess.GetInt32FieldValue(dvr, "PROCESS_ID", -1).ToString() : string.Empty, null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "processName", namespaceUri, DataAccess.GetStringFieldValue(dvr, "PROCESS_NAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "processDesc", namespaceUri, DataAccess.GetStringFieldValue(dvr, "PROCESS_DESC", string.Empty), null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "processVersion", namespaceUri, DataAccess.GetInt32FieldValue(dvr, "PROCESS_VERSION", -1) != -1 ? DataAccess.GetInt32FieldValue(dvr, "PROCESS_VERSION", -1).ToString() : string.Empty, null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "participantId", namespaceUri, DataAccess.GetInt32FieldValue(dvr, "PARTICIPANT_ID", -1) != -1 ? DataAccess.GetInt32FieldValue(dvr, "PARTICIPANT_ID", -1).ToString() : string.Empty, null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "participantName", namespaceUri, DataAccess.GetStringFieldValue(dvr, "PARTICIPANT_NAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "participantDesc", namespaceUri, DataAccess.GetStringFieldValue(dvr, "PARTICIPANT_DESC", string.Empty), null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "userId", namespaceUri, DataAccess.GetInt32FieldValue(dvr, "USER_ID", -1) != -1 ? DataAccess.GetInt32FieldValue(dvr, "USER_ID", -1).ToString() : string.Empty, null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "userUsername", namespaceUri, DataAccess.GetStringFieldValue(dvr, "USER_USERNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "userFirstName", namespaceUri, DataAccess.GetStringFieldValue(dvr, "USER_FIRSTNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "userLastName", namespaceUri, DataAccess.GetStringFieldValue(dvr, "USER_LASTNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "userEmail", namespaceUri, DataAccess.GetStringFieldValue(dvr, "USER_EMAIL", string.Empty), null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "delegateId", namespaceUri, DataAccess.GetInt32FieldValue(dvr, "DELEGATE_ID", -1) != -1 ? DataAccess.GetInt32FieldValue(dvr, "DELEGATE_ID", -1).ToString() : string.Empty, null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "delegateUsername", namespaceUri, DataAccess.GetStringFieldValue(dvr, "DELEGATE_USERNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "delegateFirstName", namespaceUri, DataAccess.GetStringFieldValue(dvr, "DELEGATE_FIRSTNAME", string.Empty), null); 
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "delegateLastName", namespaceUri, DataAccess.GetStringFieldValue(dvr, "DELEGATE_LASTNAME", string.Empty), null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "delegateEmail", namespaceUri, DataAccess.GetStringFieldValue(dvr, "DELEGATE_EMAIL", string.Empty), null);
                    // Begin and end dates are written only when present. In local mode they use
                    // the culture's full format, not the short date used in the description.
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "BeginDate", namespaceUri, DataAccess.GetDateTimeFieldValue(dvr, "DATE_BEGIN", DateTime.MinValue) != DateTime.MinValue ? (!utc ? currentUserTimeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(dvr, "DATE_BEGIN", DateTime.MinValue)).ToString(ci) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(dvr, "DATE_BEGIN", DateTime.MinValue))) : string.Empty, null);
                    Helper.AddXmlElement(xmlDoc, item, "wfg", "EndDate", namespaceUri, DataAccess.GetDateTimeFieldValue(dvr, "DATE_END", DateTime.MinValue) != DateTime.MinValue ? (!utc ? currentUserTimeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(dvr, "DATE_END", DateTime.MinValue)).ToString(ci) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(dvr, "DATE_END", DateTime.MinValue))) : string.Empty, null);
                }

                // Only the view is disposed here; the table and the data set are disposed at the
                // end.
                dv.Dispose();
            }
            else if (useNvcTemplate)
            {
                // Holds the named values used to fill the template. The delegation data set is
                // added last, under DELEGATION_ITEM.
                var wsContentHT = new Hashtable {
                    { "LIST_TITLE", GetLabel(currentUserLanguage, "DelegationListTitle") },
                    { "LIST_DESC", GetLabel(currentUserLanguage, "DelegationListDescription") }
                };

                DateTime currentSystemDateTime = DateTime.UtcNow;
                // In UTC mode, date and time use the fixed yyyy-MM-dd and HH:mm:ss patterns. In
                // local mode, the time is shifted into the user's zone and uses the culture's
                // short date and long time patterns.
                wsContentHT.Add("SYSTEM_DATE", !utc ? currentUserTimeZone.ToLocalTime(currentSystemDateTime).ToString(ci.DateTimeFormat.ShortDatePattern, ci) : currentSystemDateTime.ToString("yyyy-MM-dd"));
                wsContentHT.Add("SYSTEM_TIME", !utc ? currentUserTimeZone.ToLocalTime(currentSystemDateTime).ToString(ci.DateTimeFormat.LongTimePattern, ci) : currentSystemDateTime.ToString("HH:mm:ss"));
                wsContentHT.Add("SYSTEM_DATETIME", !utc ? currentUserTimeZone.ToLocalTime(currentSystemDateTime).ToString(ci) : Helper.FormatDateTimeToUtc(currentSystemDateTime));
                wsContentHT.Add("USER_LANGUAGE", currentUserLanguage);
                wsContentHT.Add("USER_TIME_ZONE_ID", currentUserTimeZone.Identifier.ToString());
                wsContentHT.Add("USER_TIME_ZONE_NAME", currentUserTimeZone.DisplayName);
                // Builds the same filter-dependent link as the RSS branch. It is HTML-encoded
                // because the filled template is parsed as XML, where a raw & would stop LoadXml.
                wsContentHT.Add("DELEGATION_LIST_LINK", Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&NO_REDIR=Y&REQUEST_QUERY=DELEGATE_LIST" + (!string.IsNullOrEmpty(listCategoryName) ? "&ID_CATEGORY=" + categoryIdentifier : string.Empty) + (!string.IsNullOrEmpty(listProcessName) ? "&ID_PROCESS_PARAM=" + processIdentifier : string.Empty) + (listShowActive ? "&DELEGATE_STATE=Y" : string.Empty)));
                wsContentHT.Add("DALVIVIO_SERVER_VERSION", GetDalviVioVersion());

                // Rows are edited in place, so the data set handed to the template carries encoded
                // text.
                foreach (DataRow dr in ds.Tables["DELEGATION"].Rows)
                {
                    // The "all" row has PROCESS_ID 0, not -1, so its labels are encoded too and a
                    // category lookup is also attempted for process 0.
                    if (DataAccess.GetInt32FieldValue(dr, "PROCESS_ID", -1) != -1)
                    {
                        dr["PROCESS_NAME"] = Server.HtmlEncode(dr["PROCESS_NAME"].ToString());
                        dr["PROCESS_DESC"] = Server.HtmlEncode(dr["PROCESS_DESC"].ToString());
                        dr["PARTICIPANT_NAME"] = Server.HtmlEncode(dr["PARTICIPANT_NAME"].ToString());
                        dr["PARTICIPANT_DESC"] = Server.HtmlEncode(dr["PARTICIPANT_DESC"].ToString());

                        categoryDv.RowFilter = "ID_PROCESS=" + dr["PROCESS_ID"];

                        if (categoryDv.Count > 0)
                        {
                            string categories = string.Empty;
                            foreach (DataRow dr2 in categoryDv.ToTable().Rows)
                            {
                                categories += DataAccess.GetStringFieldValue(dr2, "NAME", string.Empty) + ",";
                            }
                            // Joined and trimmed as in the RSS branch, then encoded once as a
                            // whole.
                            dr["PROCESS_CATEGORY"] = Server.HtmlEncode(categories.Substring(0, categories.Length - 1));
                        }
                    }

                    if (DataAccess.GetInt32FieldValue(dr, "DELEGATE_ID", -1) != -1)
                    {
                        // The description is built from the raw names and encoded once. The column
                        // loop below skips DELEGATION_DESC because it starts with DELEGATION_
                        // rather than DELEGATE_, so nothing is encoded twice.
                        dr["DELEGATION_DESC"] = Server.HtmlEncode(GetLabel(currentUserLanguage, "DelegationListDelegatedTo") + DataAccess.GetStringFieldValue(dr, "DELEGATE_FIRSTNAME", string.Empty) + " " + DataAccess.GetStringFieldValue(dr, "DELEGATE_LASTNAME", string.Empty).ToUpper() + " (" + DataAccess.GetStringFieldValue(dr, "DELEGATE_USERNAME", string.Empty) + ")" + (DataAccess.GetDateTimeFieldValue(dr, "DATE_BEGIN", DateTime.MinValue) != DateTime.MinValue ? GetLabel(currentUserLanguage, "DelegationListFrom") + (!utc ? currentUserTimeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(dr, "DATE_BEGIN", DateTime.MinValue)).ToString(ci.DateTimeFormat.ShortDatePattern, ci) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(dr, "DATE_BEGIN", DateTime.MinValue))) + GetLabel(currentUserLanguage, "DelegationListTo") + (!utc ? currentUserTimeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(dr, "DATE_END", DateTime.MinValue)).ToString(ci.DateTimeFormat.ShortDatePattern, ci) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(dr, "DATE_END", DateTime.MinValue))) : string.Empty));
                    }
                    else
                    {
                        dr["DELEGATION_DESC"] = Server.HtmlEncode(GetLabel(currentUserLanguage, "DelegationListNoDelegate"));
                    }

                    // Encodes each non-empty string column in the USER_ and DELEGATE_ groups.
                    // Integer ids are skipped by the type check, and DBNull values are skipped
                    // because they convert to an empty string.
                    foreach (DataColumn dc in ds.Tables["DELEGATION"].Columns)
                    {
                        if (dc.ColumnName.StartsWith("USER_") || dc.ColumnName.StartsWith("DELEGATE_"))
                        {
                            if (dc.DataType == System.Type.GetType("System.String") && !string.IsNullOrEmpty(dr[dc.ColumnName].ToString()))
                            {
                                dr[dc.ColumnName] = Server.HtmlEncode(dr[dc.ColumnName].ToString());
                            }
                        }
                    }
                }

                wsContentHT.Add("DELEGATION_ITEM", ds);

                try
                {
                    // LoadXml parses the filled template, so its output must be well-formed XML.
                    // Any error from building or parsing becomes a client fault that carries the
                    // original exception.
                    xmlDoc.LoadXml(Helper.BuildWsContentFromTemplate(filePath, Encoding.UTF8, wsContentHT, "DELEGATION_ITEM", "<WF_{0}>", "</WF_{0}>", currentUserLanguage, currentIdentity.TimeZoneId, utc));
                }
                catch (Exception ex)
                {
                    throw new SoapException("An error occurred while loading the XML response template.", SoapException.ClientFaultCode, ex);
                }
            }

            // The returned node belongs to xmlDoc, which does not depend on these data sets, so
            // they can be disposed before returning.
            categoryDv.Dispose();
            categoryDs.Dispose();
            ds.Dispose();

            // Returns the rss element for the built-in layout, or the root element of the parsed
            // template output.
            return xmlDoc.DocumentElement;
        }
    }
}
