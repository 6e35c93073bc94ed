/*
 * Serves one web method that returns the current user's saved list views as XML, either as an RSS
 * 2.0 feed or by filling a template the caller chooses. Parameters come from the ViewListHeader
 * SOAP header on SOAP posts, and from request values otherwise. They are validated before any data
 * access. The method then picks the caller or an impersonated user and loads one page of views
 * through ViewsListManager. It renames the result columns to the names both renderers read, then
 * builds the document. ResolveTemplatePath keeps template lookups inside App_Data, and the
 * settings field assigned here supplies the portal URL for every link.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
  public partial class RuntimeService : WebService
  {
    #region Methods (1) 

    // Web service methods and event handlers.

    #region Web methods (1) 



    [WebMethod(Description = "Returns a list of views.")]
    [SoapHeaderAttribute("ViewListHeader")]
    public XmlNode GetViewList()
    {
      // Default values for query parameters.
      var query = (string)null;
      var showPortal = false;
      var showShared = false;
      var template = (string)null;
      // Absent parameters keep these defaults: page 1 of up to 1000 views, no query filter, both
      // flags off, and times in the user's local zone.
      var size = 1000;
      var page = 1;
      var utc = false;

      // Default values for property parameters.
      var impersonateUsername = (string)null;

      // Check for soap request.
      var method = HttpContext.Current.Request.HttpMethod;
      // A POST with a SOAPAction header or a SOAP 1.2 content type reads only the header. Any
      // other POST falls through to the GET branch. Other HTTP methods match no case and keep
      // every default.
      switch (method)
      {
        case "POST":
          if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
          {
            // A SOAP call without the header keeps all defaults, because the header fields are
            // copied only when the header is present.
            if (ViewListHeader != null)
            {
              query = ViewListHeader.Query;
              showPortal = ViewListHeader.ShowPortal;
              showShared = ViewListHeader.ShowShared;
              template = ViewListHeader.Template;
              size = ViewListHeader.Size;
              page = ViewListHeader.Page;
              utc = ViewListHeader.Utc;
              impersonateUsername = ViewListHeader.ImpersonateUsername;
            }
            // This break skips the GET reading, so request values can never override what the SOAP
            // header supplied.
            break;
          }
          // Plain form posts jump to the GET case and read the same names. The request indexer
          // looks in the query string, then form data, cookies and server variables.
          goto case "GET";
        case "GET":
          // Query parameters.
          query = HttpContext.Current.Request["query"];

          // Flags accept true or false in any letter case. A missing or empty value keeps the
          // default, and anything else, such as yes or 1, is rejected as a client fault.
          if (!string.IsNullOrEmpty(HttpContext.Current.Request["showPortal"]))
          {
            string value = HttpContext.Current.Request["showPortal"].ToLower();
            if (value == "false")//Suppress Literal Output (Common.PerformanceRules)
              showPortal = false;
            else if (value == "true")//Suppress Literal Output (Common.PerformanceRules)
              showPortal = true;
            else
              throw new SoapException("The specified show portal flag '" + HttpContext.Current.Request["showPortal"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
          }

          if (!string.IsNullOrEmpty(HttpContext.Current.Request["showShared"]))
          {
            string value = HttpContext.Current.Request["showShared"].ToLower();
            if (value == "false")//Suppress Literal Output (Common.PerformanceRules)
              showShared = false;
            else if (value == "true")//Suppress Literal Output (Common.PerformanceRules)
              showShared = true;
            else
              throw new SoapException("The specified show shared flag '" + HttpContext.Current.Request["showShared"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
          }

          template = HttpContext.Current.Request["template"];

          // These checks only test that the text is an integer. Range limits are applied after the
          // switch, so header values get the same range checks as request values.
          if (!string.IsNullOrEmpty(HttpContext.Current.Request["size"]) && !int.TryParse(HttpContext.Current.Request["size"], out size))
            throw new SoapException("The specified page size '" + HttpContext.Current.Request["size"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);

          if (!string.IsNullOrEmpty(HttpContext.Current.Request["page"]) && !int.TryParse(HttpContext.Current.Request["page"], out page))
            throw new SoapException("The specified page number '" + HttpContext.Current.Request["page"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);

          if (!string.IsNullOrEmpty(HttpContext.Current.Request["utc"]))
          {
            string value = HttpContext.Current.Request["utc"].ToLower();
            // Only true changes the flag. False leaves the default, which is already false.
            switch(value)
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

          // The impersonation name is only read here. Whether it is honoured is decided later
          // against the allowed-users list.
          impersonateUsername = HttpContext.Current.Request["impersonateusername"];
          break;
      }

      // Validate parameters
      if (!string.IsNullOrEmpty(query))
      {
        // The query is upper-cased before the check, so data_list is accepted. Every later use,
        // including the filter and the portal links, then carries DATA_LIST.
        query = query.ToUpper();
        switch (query)
        {
          case "ADVANCED_SEARCH_LIST":
          case "MANAGE_INSTANCE_LIST":
          case "ACTIVITY_REAL_TIME_REPORTS":
          case "ACTIVITY_REPORTS":
          case "ACTIVITY_BY_PROCESS_REPORTS":
          case "DATA_LIST":
            break;
          default:
            throw new SoapException("The specified view query '" + query + "' is invalid. The view query must be one of the following values: ADVANCED_SEARCH_LIST, MANAGE_INSTANCE_LIST, ACTIVITY_REAL_TIME_REPORTS, ACTIVITY_REPORTS, ACTIVITY_BY_PROCESS_REPORTS and DATA_LIST.", SoapException.ClientFaultCode);
        }
      }

      // A size of zero passes this check; only negative sizes are rejected.
      if (size < 0)
        throw new SoapException("The specified page size '" + size + "' is invalid. The value must be greater or equal to 0.", SoapException.ClientFaultCode);

      // Page numbers start at 1, so page 0 or a negative page is a client fault.
      if (page < 1)
        throw new SoapException("The specified page number '" + page + "' is invalid. The value must be greater or equal to 1.", SoapException.ClientFaultCode);

      // Load the settings.
      settings = myWebServiceController.LoadSettings();

      // Create the views list manager.
      var manager = new ViewsListManager(myWebServiceController.DalviVioProviderNames, myWebServiceController.DalviVioConnectionStrings, myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);

      // Load the impersonated user object.
      var identity = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
      // Impersonation needs both a caller on the allowed-users list and a non-empty name. When
      // either is missing, the name is ignored without an error and the caller's own identity is
      // used.
      if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
      {
        identity = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
        // A name that matches no user is reported as a client fault before its ids, language or
        // time zone are used for the query.
        if (!identity.IsIdentified)
          throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
      }

      // Get the user language and time zone.
      var language = GetUserLanguage(identity);
      // Language and time zone come from the chosen identity, so an impersonated call formats
      // labels and dates for the impersonated user. CreateSpecificCulture turns a neutral code
      // such as fr into a specific culture such as fr-FR.
      var cultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(language);
      // An unknown or missing time zone id falls back to the default zone instead of failing the
      // request.
      var timeZone = TimeZoneInformation.GetTimeZone(identity.TimeZoneId) ?? TimeZoneInformation.GetDefaultTimeZone();

      // Get the template path.
      var templatePath = (string)null;
      var autoMode = false;
      var rssMode = false;
      // Exactly one mode is set: a template name selects template output, and no name selects RSS.
      if (!string.IsNullOrEmpty(template))
      {
        // A name that resolves outside App_Data gives null, and a name inside it that matches no
        // file fails the existence check. Both get the same client fault.
        templatePath = ResolveTemplatePath(Server.MapPath("~/App_Data"), template);
        if (templatePath == null || !System.IO.File.Exists(templatePath))
          throw new SoapException("The specified template '" + template + "' does not exists.", SoapException.ClientFaultCode);
        autoMode = true;
      }
      else
      {
        rssMode = true;
      }
      

      // Build the filter criteria.
      var filterCriteria = new FilterCriteriaCollection();
      // Each flag adds a restriction only when it is true. With showPortal false, portal and
      // non-portal views are both listed, not just non-portal ones.
      if (!string.IsNullOrEmpty(query))
        filterCriteria.Add(new FilterCriteria("QUERY", query, "UV.QUERY"));
      if (showPortal == true)
        filterCriteria.Add(new FilterCriteria("PORTAL", "Y", "UV.PORTAL"));
      if (showShared == true)
        filterCriteria.Add(new FilterCriteria("SHARED", "Y", "UV.SHARED"));

      // Build the order criteria.
      var orderCriteria = new KeyedList { { "UV.DESCRIPTION", "ASC" } };

      // Load datasource.
      var data = manager.GetListOfViews(page, size, null, orderCriteria, filterCriteria, identity.UserId, identity.DirectoryId, identity.IsAdministrator);
      // The columns are renamed before either renderer runs, because both read the VIEW_ and
      // AUTHOR_ names, and the template branch selects author fields by the AUTHOR_ prefix. Each
      // source column must exist: DataColumnCollection returns null for an unknown name, so a
      // missing column stops the method with an exception.
      data.Tables["USERS_VIEWS"].Columns["NAME"].ColumnName = "VIEW_NAME";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["NUM_VIEW"].ColumnName = "VIEW_NUMBER";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["DESCRIPTION"].ColumnName = "VIEW_DESC";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["DEFAULT"].ColumnName = "VIEW_DEFAULT";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["QUERY"].ColumnName = "VIEW_QUERY";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["VALUE"].ColumnName = "VIEW_VALUE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["PORTAL"].ColumnName = "VIEW_PORTAL";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["SHARED"].ColumnName = "VIEW_SHARED";//Suppress Literal Output (Common.PerformanceRules)
      // VIEW_SCREEN and VIEW_LINK start empty. Only the template branch fills them; the RSS branch
      // builds the same values inline.
      data.Tables["USERS_VIEWS"].Columns.Add("VIEW_SCREEN", Type.GetType("System.String"));//Suppress Literal Output (DesignRules)
      data.Tables["USERS_VIEWS"].Columns.Add("VIEW_LINK", Type.GetType("System.String"));//Suppress Literal Output (DesignRules)
      // ID_USER becomes AUTHOR_ID, which both branches put into every view link.
      data.Tables["USERS_VIEWS"].Columns["ID_USER"].ColumnName = "AUTHOR_ID";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["ACTIVE"].ColumnName = "AUTHOR_ACTIVE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["ARCHIVE"].ColumnName = "AUTHOR_ARCHIVE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["DATE_CREATION"].ColumnName = "AUTHOR_DATE_CREATION";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["DATE_UPDATE"].ColumnName = "AUTHOR_DATE_UPDATE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["USERNAME"].ColumnName = "AUTHOR_USERNAME";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["FIRSTNAME"].ColumnName = "AUTHOR_FIRSTNAME";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["LASTNAME"].ColumnName = "AUTHOR_LASTNAME";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["EMAIL"].ColumnName = "AUTHOR_EMAIL";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["PHONE"].ColumnName = "AUTHOR_PHONE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["MOBILE"].ColumnName = "AUTHOR_MOBILE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["PAGER"].ColumnName = "AUTHOR_PAGER";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["FAX"].ColumnName = "AUTHOR_FAX";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["OFFICE"].ColumnName = "AUTHOR_OFFICE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["COMPANY"].ColumnName = "AUTHOR_COMPANY";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["DEPARTMENT"].ColumnName = "AUTHOR_DEPARTMENT";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["JOBTITLE"].ColumnName = "AUTHOR_JOBTITLE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["INITIALS"].ColumnName = "AUTHOR_INITIALS";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["PERSONALTITLE"].ColumnName = "AUTHOR_PERSONALTITLE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["EMPLOYEENUMBER"].ColumnName = "AUTHOR_EMPLOYEENUMBER";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["EMPLOYEETYPE"].ColumnName = "AUTHOR_EMPLOYEETYPE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["POSTALADDRESS"].ColumnName = "AUTHOR_POSTALADDRESS";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["POSTALCODE"].ColumnName = "AUTHOR_POSTALCODE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["CITY"].ColumnName = "AUTHOR_CITY";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["STATE"].ColumnName = "AUTHOR_STATE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["COUNTRY"].ColumnName = "AUTHOR_COUNTRY";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["EXTATT_1"].ColumnName = "AUTHOR_EXTATT_1";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["EXTATT_2"].ColumnName = "AUTHOR_EXTATT_2";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["EXTATT_3"].ColumnName = "AUTHOR_EXTATT_3";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["EXTATT_4"].ColumnName = "AUTHOR_EXTATT_4";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["EXTATT_5"].ColumnName = "AUTHOR_EXTATT_5";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["LANGUAGE"].ColumnName = "AUTHOR_LANGUAGE";//Suppress Literal Output (Common.PerformanceRules)
      data.Tables["USERS_VIEWS"].Columns["LANGUAGE_PREF"].ColumnName = "AUTHOR_LANGUAGE_PREF";//Suppress Literal Output (Common.PerformanceRules)
      // The password column is dropped so that neither the feed nor the template data can carry
      // it.
      data.Tables["USERS_VIEWS"].Columns.Remove("PASSWORD");

      // Create the XML document.
      var returnValue = new XmlDocument();

      // The channel header is written first, then one item per row. The wfg prefix binds the
      // extension elements to the namespace declared on the root element.
      if (rssMode)
      {
        // Create namespace.
        var extNamespace = "http://schemas.example/xsd/rss/schema-v1-0.xsd";

        // Create attributes list.
        var attributes = new KeyedList { { "version", "2.0" }, { "xmlns:wfg", extNamespace } };

        // Create root element.
        var root = Helper.AddXmlElement(returnValue, returnValue, "rss", string.Empty, attributes);
        var channel = Helper.AddXmlElement(returnValue, root, "channel", string.Empty, null);

        // Create content element.
        Helper.AddXmlElement(returnValue, channel, "title", GetLabel(language, "ViewListTitle"), null);
        Helper.AddXmlElement(returnValue, channel, "description", GetLabel(language, "ViewListDescription"), null);
        // When utc is false, the current time is converted to the user's zone and formatted with
        // the user's culture. When utc is true, the helper formats the raw UTC time without the
        // user's culture or zone.
        Helper.AddXmlElement(returnValue, channel, "pubDate", (!utc ? timeZone.ToLocalTime(DateTime.UtcNow).ToString(cultureInfo) : Helper.FormatDateTimeToUtc(DateTime.UtcNow)), null);
        Helper.AddXmlElement(returnValue, channel, "language", language, null);
        // The zone id and display name tell a client which zone the local times were converted to.
        Helper.AddXmlElement(returnValue, channel, "wfg", "userTimeZoneId", extNamespace, timeZone.Identifier.ToString(), null);
        Helper.AddXmlElement(returnValue, channel, "wfg", "userTimeZoneName", extNamespace, timeZone.DisplayName, null);
        // The channel link repeats the request's filters for the portal, each only when set: query
        // as VIEWS_QUERY, showPortal as PORTAL=Y and showShared as FILTER_SHARED=Y. For example,
        // query DATA_LIST with showShared true appends &VIEWS_QUERY=DATA_LIST&FILTER_SHARED=Y.
        Helper.AddXmlElement(returnValue, channel, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=CUSTOM_VIEWS_LIST" + (!string.IsNullOrEmpty(query) ? "&VIEWS_QUERY=" + query : string.Empty) + (showPortal ? "&PORTAL=Y" : string.Empty) + (showShared ? "&FILTER_SHARED=Y" : string.Empty), null);
        Helper.AddXmlElement(returnValue, channel, "wfg", "DalviVioServerVersion", extNamespace, GetDalviVioVersion(), null);

        // Locations.
        IEnumerator views;
        // Rows are enumerated through the table's default view, and that view is disposed once the
        // loop ends.
        var viewsView = data.Tables["USERS_VIEWS"].DefaultView;
        for (views = viewsView.GetEnumerator(); views.MoveNext();)
        {
          var view = (DataRowView)views.Current;

          // Create the item element.
          var item = Helper.AddXmlElement(returnValue, channel, "item", string.Empty, null);
          // A missing view number becomes -1 in both the guid and the link.
          Helper.AddXmlElement(returnValue, item, "guid", DataAccess.GetInt32FieldValue(view, "VIEW_NUMBER", -1).ToString(), null);
          Helper.AddXmlElement(returnValue, item, "title", DataAccess.GetStringFieldValue(view, "VIEW_DESC", string.Empty), null);
          // The description is a localized label looked up from the query name. For example,
          // ACTIVITY_REPORTS reads the label ViewListQuery_ACTIVITY_REPORTS, while the raw query
          // name goes into category.
          Helper.AddXmlElement(returnValue, item, "description", GetLabel(language, "ViewListQuery_" + DataAccess.GetStringFieldValue(view, "VIEW_QUERY", string.Empty)), null);
          Helper.AddXmlElement(returnValue, item, "category", DataAccess.GetStringFieldValue(view, "VIEW_QUERY", string.Empty), null);
          // The link opens this view in the portal using the author id, the view number and the
          // query together.
          Helper.AddXmlElement(returnValue, item, "link", settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=_GOTO_VIEW&ID_USER=" + DataAccess.GetInt32FieldValue(view, "AUTHOR_ID", -1) + "&NUM_VIEW=" + DataAccess.GetInt32FieldValue(view, "VIEW_NUMBER", -1) + "&QRY=" + DataAccess.GetStringFieldValue(view, "VIEW_QUERY", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "viewName", extNamespace, DataAccess.GetStringFieldValue(view, "VIEW_NAME", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "viewDefault", extNamespace, DataAccess.GetStringFieldValue(view, "VIEW_DEFAULT", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "viewValue", extNamespace, DataAccess.GetStringFieldValue(view, "VIEW_VALUE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "viewPortal", extNamespace, DataAccess.GetStringFieldValue(view, "VIEW_PORTAL", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "viewShared", extNamespace, DataAccess.GetStringFieldValue(view, "VIEW_SHARED", string.Empty), null);
          // An author id of -1 means the field was absent, and it is written as an empty element.
          // The guid, by contrast, keeps -1.
          Helper.AddXmlElement(returnValue, item, "wfg", "authorId", extNamespace, DataAccess.GetInt32FieldValue(view, "AUTHOR_ID", -1) != -1 ? DataAccess.GetInt32FieldValue(view, "AUTHOR_ID", -1).ToString() : string.Empty, null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorActive", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_ACTIVE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorArchive", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_ARCHIVE", string.Empty), null);
          // DateTime.MinValue stands for a missing date and yields an empty element. Other dates
          // follow the same local-or-UTC rule as pubDate.
          Helper.AddXmlElement(returnValue, item, "wfg", "authorDateCreation", extNamespace, DataAccess.GetDateTimeFieldValue(view, "AUTHOR_DATE_CREATION", DateTime.MinValue) != DateTime.MinValue ? !utc ? timeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(view, "AUTHOR_DATE_CREATION", DateTime.MinValue)).ToString(cultureInfo) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(view, "AUTHOR_DATE_CREATION", DateTime.MinValue)) : string.Empty, null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorDateUpdate", extNamespace, DataAccess.GetDateTimeFieldValue(view, "AUTHOR_DATE_UPDATE", DateTime.MinValue) != DateTime.MinValue ? !utc ? timeZone.ToLocalTime(DataAccess.GetDateTimeFieldValue(view, "AUTHOR_DATE_UPDATE", DateTime.MinValue)).ToString(cultureInfo) : Helper.FormatDateTimeToUtc(DataAccess.GetDateTimeFieldValue(view, "AUTHOR_DATE_UPDATE", DateTime.MinValue)) : string.Empty, null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorUsername", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_USERNAME", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorFirstName", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_FIRSTNAME", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorLastName", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_LASTNAME", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorEmail", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_EMAIL", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorPhone", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_PHONE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorMobile", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_MOBILE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorPager", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_PAGER", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorFax", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_FAX", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorOffice", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_OFFICE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorCompany", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_COMPANY", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorDepartment", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_DEPARTMENT", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorJobTitle", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_JOBTITLE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorInitials", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_INITIALS", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorPersonalTitle", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_PERSONALTITLE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorEmployeeNumber", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_EMPLOYEENUMBER", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorEmployeeType", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_EMPLOYEETYPE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorPostalAddress", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_POSTALADDRESS", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorPostalCode", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_POSTALCODE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorCity", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_CITY", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorState", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_STATE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorCountry", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_COUNTRY", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorExtendedAttribute1", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_EXTATT_1", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorExtendedAttribute2", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_EXTATT_2", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorExtendedAttribute3", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_EXTATT_3", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorExtendedAttribute4", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_EXTATT_4", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorExtendedAttribute5", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_EXTATT_5", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorLanguage", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_LANGUAGE", string.Empty), null);
          Helper.AddXmlElement(returnValue, item, "wfg", "authorLanguagePreferred", extNamespace, DataAccess.GetStringFieldValue(view, "AUTHOR_LANGUAGE_PREF", string.Empty), null);
        }
        viewsView.Dispose();
      }
      else if (autoMode)
      {
        // Create the datasource.
        var dataSource = new Hashtable
        {
          { "LIST_TITLE", GetLabel(language, "ViewListTitle") },
          { "LIST_DESC", GetLabel(language, "ViewListDescription") }
        };

        // One timestamp feeds all three system values, so the date, time and date-time always
        // agree.
        var currentDateTime = DateTime.UtcNow;
        // In UTC mode, date and time use the fixed yyyy-MM-dd and HH:mm:ss patterns. Otherwise the
        // user's culture picks the short date and long time patterns, such as month/day/year order
        // for en-US.
        dataSource.Add("SYSTEM_DATE", (!utc ? timeZone.ToLocalTime(currentDateTime).ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo) : currentDateTime.ToString("yyyy-MM-dd")));
        dataSource.Add("SYSTEM_TIME", (!utc ? timeZone.ToLocalTime(currentDateTime).ToString(cultureInfo.DateTimeFormat.LongTimePattern, cultureInfo) : currentDateTime.ToString("HH:mm:ss")));
        dataSource.Add("SYSTEM_DATETIME", (!utc ? timeZone.ToLocalTime(currentDateTime).ToString(cultureInfo) : Helper.FormatDateTimeToUtc(currentDateTime)));
        dataSource.Add("USER_LANGUAGE", language);
        dataSource.Add("USER_TIME_ZONE_ID", timeZone.Identifier.ToString());
        dataSource.Add("USER_TIME_ZONE_NAME", timeZone.DisplayName);
        dataSource.Add("DALVIVIO_SERVER_VERSION", GetDalviVioVersion());
        // The link is HTML-encoded because the filled template is loaded with LoadXml, and a bare
        // & between parameters is not well-formed XML.
        dataSource.Add("VIEW_LIST_LINK", Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=CUSTOM_VIEWS_LIST" + (!string.IsNullOrEmpty(query) ? "&VIEWS_QUERY=" + query : string.Empty) + (showPortal ? "&PORTAL=Y" : string.Empty) + (showShared ? "&FILTER_SHARED=Y" : string.Empty)));

        // Set HTML-encoded values
        foreach (DataRow view in data.Tables["USERS_VIEWS"].Rows)
        {
          // Text fields are encoded in place, because the table itself is handed to the template
          // builder. A DBNull description or value becomes an empty string here, since DBNull
          // converts to empty text.
          view["VIEW_DESC"] = Server.HtmlEncode(view["VIEW_DESC"].ToString());
          view["VIEW_VALUE"] = Server.HtmlEncode(view["VIEW_VALUE"].ToString());
          // VIEW_SCREEN and VIEW_LINK receive the same label and link that the RSS branch writes
          // inline.
          view["VIEW_SCREEN"] = Server.HtmlEncode(GetLabel(language, "ViewListQuery_" + view["VIEW_QUERY"]));
          view["VIEW_LINK"] = Server.HtmlEncode(settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=_GOTO_VIEW&ID_USER=" + DataAccess.GetInt32FieldValue(view, "AUTHOR_ID", -1) + "&NUM_VIEW=" + view["VIEW_NUMBER"] + "&QRY=" + view["VIEW_QUERY"]);

          // Append HTML-encoded values to special attributes.
          foreach (DataColumn column in data.Tables["USERS_VIEWS"].Columns)
          {
            // Only non-empty string columns with the AUTHOR_ prefix are encoded. DBNull cells
            // convert to empty text and so stay DBNull, and non-string columns are left unchanged.
            if(column.ColumnName.StartsWith("AUTHOR_") && column.DataType == Type.GetType("System.String") && !string.IsNullOrEmpty(view[column.ColumnName].ToString()))
            {
              view[column.ColumnName] = Server.HtmlEncode(view[column.ColumnName].ToString());
            }
          }
        }

        // Assign output to datasource
        dataSource.Add("VIEW_ITEM", data);

        // Build the response.
        try
        {
          // The whole DataSet goes under VIEW_ITEM, and the same key names the repeated section.
          // With a key such as LIST_TITLE, the two format strings produce <WF_LIST_TITLE> and
          // </WF_LIST_TITLE>. The template is read as UTF-8, and the language, the identity's zone
          // id and the utc flag are passed along with it.
          returnValue.LoadXml(Helper.BuildWsContentFromTemplate(templatePath, System.Text.Encoding.UTF8, dataSource, "VIEW_ITEM", "<WF_{0}>", "</WF_{0}>", language, identity.TimeZoneId, utc));
        }
        catch (Exception exception)
        {
          // Any failure while building or parsing the filled template, including output that is
          // not well-formed XML, is reported as a client fault. The original exception is kept as
          // the inner exception.
          throw new SoapException("An error occurred while loading the XML response template.", SoapException.ClientFaultCode, exception);
        }
      }

      // Cleanup
      data.Dispose();

      // The document element is returned: the rss root in feed mode, or the template's own root
      // element otherwise.
      return returnValue.DocumentElement;
    }

    /// <summary>
    /// Maps a template name to a full path inside baseFolder. It returns null when the name
    /// resolves outside that folder or cannot be resolved at all, and GetViewList treats null as a
    /// missing template.
    /// </summary>
    private static string ResolveTemplatePath(string baseFolder, string template)
    {
      try
      {
        // The root always ends in exactly one directory separator, so a sibling folder whose name
        // merely begins with the same text (App_Data2, for example) fails the prefix test below.
        // Without the trailing separator, "C:\site\App_Data2\x.xml" would pass a test against
        // "C:\site\App_Data".
        var root = System.IO.Path.GetFullPath(baseFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        // GetFullPath collapses . and .. segments, so the prefix test sees the real target. With
        // root C:\site\App_Data\, the name reports\list.xml gives
        // C:\site\App_Data\reports\list.xml and is returned, while ..\web.config gives
        // C:\site\web.config and yields null.
        var fullPath = System.IO.Path.GetFullPath(root + template);
        // The comparison ignores case, as Windows paths do, so APP_DATA and App_Data count as the
        // same folder.
        return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
      }
      catch (Exception)
      {
        // Any exception from path handling, such as illegal characters or an overlong name, yields
        // null instead of reaching the caller.
        return null;
      }
    }
    #endregion Web methods 

    #endregion Methods 
  }
}
