/*
 * Exposes five SOAP web methods: one lists the users who can be assigned to an open activity, two
 * import and export workflow applications for administrators, and two post or update comments on a
 * request. Each method reloads the shared settings field from the controller and builds its
 * manager objects from those values before it touches the database. Errors from the managers are
 * rethrown as SoapException client errors that carry only the message. The two comment methods
 * take the delegate and impersonate names from the query string or form, or from the SOAP header.
 * They then resolve the acting identity and check permissions in the same order.
 */
using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml;
using Selnotec.My.Collections;
using Selnotec.My.Globalization;

#pragma warning disable CS0108, CS1591

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
	public partial class RuntimeService : WebService
	{
		/// <summary>
		/// Resolves the caller (impersonated when allowed), checks the optional template, and
		/// queries the assignable users. It then renders them either as an RSS document with extra
		/// wfg elements or by filling the chosen template, and returns the root element.
		/// </summary>
		[WebMethod(Description = "Returns a list of users who can be assigned to an open action.")]
		[SoapHeader("ActivityInstanceAssignableUserListHeader")]
		public XmlNode GetActivityInstanceAssignableUserList(int processInstanceId, int activityInstanceId, bool isSuperUserMode)
		{
			// Becomes true only when no Template value is supplied. That choice selects the RSS
			// branch further down instead of the template branch.
			var defaultTemplate = false;
			string responseTemplate = null;

			// Settings have to be loaded here, because the DataAccess on the next lines is built
			// from their provider name and connection string.
			settings = myWebServiceController.LoadSettings();

			DataSet ds;
			var dataAccess = new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);
			var workflowsManager = new WorkflowsManager(settings, dataAccess);

			// All optional values come from ActivityInstanceAssignableUserListHeader. A null
			// default means the value was not supplied. Name is passed unchanged to the user query
			// as its userName argument.
			var delegateUsername = GetWebMethodOptionalParameterStringValue("DelegateUsername", ActivityInstanceAssignableUserListHeader, null);
			var impersonateUsername = GetWebMethodOptionalParameterStringValue("ImpersonateUsername", ActivityInstanceAssignableUserListHeader, null);
			var userName = GetWebMethodOptionalParameterStringValue("Name", ActivityInstanceAssignableUserListHeader, null);
			var template = GetWebMethodOptionalParameterStringValue("Template", ActivityInstanceAssignableUserListHeader, null);
			// The getter returns a nullable bool, and .Value works because the default false is
			// supplied. Utc switches every date in the response from the user's zone and culture
			// to UTC formats.
			var utc = GetWebMethodOptionalParameterBoolValue("Utc", ActivityInstanceAssignableUserListHeader, false).Value;

			settings = myWebServiceController.LoadSettings();


			// Current user must be authorized to impersonate the specified user
			GetCurrentUserContext(impersonateUsername, delegateUsername, out var currentUser, out var impersonateUser, out _, out var bImpersonateOk, out var workflowCultureName, out var userCulture, out var userTimeZone);

			// The template name is resolved under App_Data. A null path or a missing file is
			// rejected as a client error before any database work is done.
			if (!String.IsNullOrEmpty(template))
			{
				responseTemplate = ResolveTemplatePath(Server.MapPath("~/App_Data"), template);
				if (responseTemplate == null || !File.Exists(responseTemplate))
					throw new SoapException("The specified template '" + template + "' does not exists.", SoapException.ClientFaultCode);
			}
			else
			{
				defaultTemplate = true;
			}

			try
			{
				// The array has one element, which is a single comma-separated string naming all
				// the columns, not one element per column.
				var userAttributesList = new[] { "ID_USER, ID_DIRECTORY, DATE_CREATION, DATE_UPDATE, LASTNAME, FIRSTNAME, USERNAME, EMAIL, ACTIVE, READONLY, BUILTIN, PHONE, MOBILE, PAGER, FAX, OFFICE, DEPARTMENT, COMPANY, JOBTITLE, INITIALS, PERSONALTITLE, EMPLOYEENUMBER, EMPLOYEETYPE, POSTALADDRESS, POSTALCODE, CITY, STATE, COUNTRY, ADS_PATH, ADS_DN, ADS_CN, ARCHIVE, DATE_ARCHIVE, DATE_LAST_VISIT, EXTATT_1, EXTATT_2, EXTATT_3, EXTATT_4, EXTATT_5, OBJECTSID, SYNCHRO, LANGUAGE, LANGUAGE_PREF, ID_USER_MANAGER, ID_TIMEZONE" };
				// The query runs as the impersonated user when GetCurrentUserContext reported
				// impersonation as allowed, otherwise as the current user.
				// settings.PortalMaxMapToUsers is passed along unchanged.
				ds = workflowsManager.GetActionAssignableUsers(processInstanceId, activityInstanceId, bImpersonateOk ? impersonateUser : currentUser, isSuperUserMode, userName, settings.PortalMaxMapToUsers, userAttributesList);
			}
			catch (Exception ex)
			{
				throw new SoapException(ex.Message, SoapException.ClientFaultCode);
			}

			// The same document is filled by either branch, and its DocumentElement is what the
			// method returns.
			var _xmlDoc = new XmlDocument();
			var attributes = new KeyedList();

			if (defaultTemplate)
			{
				// The wfg prefix is declared on the rss root with xmlns:wfg. Every extension
				// element added with this namespace then shares that one declaration.
				var wfgNameSpace = @"http://www.product.example/xsd/rss/schema-v1-0.xsd";

				attributes.Add("version", "2.0");
				attributes.Add("xmlns:wfg", wfgNameSpace);

				var elemRSS = Helper.AddXmlElement(_xmlDoc, _xmlDoc, "rss", string.Empty, attributes);
				var elemChannel = Helper.AddXmlElement(_xmlDoc, elemRSS, "channel", string.Empty, null);

				Helper.AddXmlElement(_xmlDoc, elemChannel, "title", GetLabel(workflowCultureName, "UserListTitle"));
				Helper.AddXmlElement(_xmlDoc, elemChannel, "description", GetLabel(workflowCultureName, "UserListDescription"));
				// pubDate
				Helper.AddXmlElement(_xmlDoc, elemChannel, "pubDate", utc ? Helper.FormatDateTimeToUtc(DateTime.UtcNow) : userTimeZone.ToLocalTime(DateTime.UtcNow).ToString(userCulture));
				Helper.AddXmlElement(_xmlDoc, elemChannel, "language", workflowCultureName);

				Helper.AddXmlElement(_xmlDoc, elemChannel, "wfg", "userTimeZoneId", wfgNameSpace, userTimeZone.Identifier.ToString());
				Helper.AddXmlElement(_xmlDoc, elemChannel, "wfg", "userTimeZoneName", wfgNameSpace, userTimeZone.DisplayName);
				Helper.AddXmlElement(_xmlDoc, elemChannel, "wfg", "DalviVioServerVersion", wfgNameSpace, GetDalviVioVersion());

				// One item element is written per row of the USERS default view, in view order.
				var dv = ds.Tables["USERS"].DefaultView;
				var dvEnum = dv.GetEnumerator();
				while (dvEnum.MoveNext())
				{
					var drv = (DataRowView)dvEnum.Current;

					var elemItem = Helper.AddXmlElement(_xmlDoc, elemChannel, "item", string.Empty, null);

					// guid and wfg:userId both carry ID_USER, and the field getter is given -1 as
					// its fallback.
					Helper.AddXmlElement(_xmlDoc, elemItem, "guid", DataAccess.GetInt32FieldValue(drv, "ID_USER", -1).ToString());
					// The title is built as first name, upper-cased last name and username in
					// parentheses. For example, FIRSTNAME "Jo", LASTNAME "Roe" and USERNAME "jroe"
					// give "Jo ROE (jroe)".
					Helper.AddXmlElement(_xmlDoc, elemItem, "title", DataAccess.GetStringFieldValue(drv, "FIRSTNAME", string.Empty) + " " + DataAccess.GetStringFieldValue(drv, "LASTNAME", string.Empty).ToUpper() + " (" + DataAccess.GetStringFieldValue(drv, "USERNAME", string.Empty) + ")");
					Helper.AddXmlElement(_xmlDoc, elemItem, "description", DataAccess.GetStringFieldValue(drv, "EMAIL", string.Empty));
					Helper.AddXmlElement(_xmlDoc, elemItem, "category", DataAccess.GetStringFieldValue(drv, "DEPARTMENT", string.Empty));
					Helper.AddXmlElement(_xmlDoc, elemItem, "wfg", "userId", wfgNameSpace, DataAccess.GetInt32FieldValue(drv, "ID_USER", -1).ToString());
					Helper.AddXmlElement(_xmlDoc, elemItem, "wfg", "userUsername", wfgNameSpace, DataAccess.GetStringFieldValue(drv, "USERNAME", string.Empty));
					Helper.AddXmlElement(_xmlDoc, elemItem, "wfg", "userFirstName", wfgNameSpace, DataAccess.GetStringFieldValue(drv, "FIRSTNAME", string.Empty));
					Helper.AddXmlElement(_xmlDoc, elemItem, "wfg", "userLastName", wfgNameSpace, DataAccess.GetStringFieldValue(drv, "LASTNAME", string.Empty));
					Helper.AddXmlElement(_xmlDoc, elemItem, "wfg", "userEmail", wfgNameSpace, DataAccess.GetStringFieldValue(drv, "EMAIL", string.Empty));
					Helper.AddXmlElement(_xmlDoc, elemItem, "wfg", "userCompany", wfgNameSpace, DataAccess.GetStringFieldValue(drv, "COMPANY", string.Empty));
					Helper.AddXmlElement(_xmlDoc, elemItem, "wfg", "userDepartment", wfgNameSpace, DataAccess.GetStringFieldValue(drv, "DEPARTMENT", string.Empty));
				}
				// Disposes the view once all items have been written.
				dv.Dispose();
			}
			else
			{
				// In template mode these keys, together with the ones added below, are the values
				// handed to BuildWsContentFromTemplate for substitution.
				var hashArrayLabel = new Hashtable
				{
					{"LIST_TITLE", GetLabel(workflowCultureName, "UserListTitle")},
					{"LIST_DESC", GetLabel(workflowCultureName, "UserListDescription")}
				};

				var dtUtc = DateTime.UtcNow;

				// UTC mode uses the fixed patterns "yyyy-MM-dd" and "HH:mm:ss". Local mode uses
				// the user culture's short date and long time patterns in the user's zone.
				hashArrayLabel.Add("SYSTEM_DATE", utc ? dtUtc.ToString("yyyy-MM-dd") : userTimeZone.ToLocalTime(dtUtc).ToString(userCulture.DateTimeFormat.ShortDatePattern, userCulture));
				hashArrayLabel.Add("SYSTEM_TIME", utc ? dtUtc.ToString("HH:mm:ss") : userTimeZone.ToLocalTime(dtUtc).ToString(userCulture.DateTimeFormat.LongTimePattern, userCulture));
				hashArrayLabel.Add("SYSTEM_DATETIME", utc ? Helper.FormatDateTimeToUtc(dtUtc) : userTimeZone.ToLocalTime(dtUtc).ToString(userCulture));
				hashArrayLabel.Add("USER_LANGUAGE", workflowCultureName);
				hashArrayLabel.Add("USER_TIME_ZONE_ID", userTimeZone.Identifier.ToString());
				hashArrayLabel.Add("USER_TIME_ZONE_NAME", userTimeZone.DisplayName);
				hashArrayLabel.Add("DALVIVIO_SERVER_VERSION", GetDalviVioVersion());

				// Encode texts to be sent in the XML response
				foreach (DataRow dr in ds.Tables["USERS"].Rows)
				{
					// Encoding is done in place on the DataSet itself, column by column, so a
					// value such as "A&B" becomes "A&amp;B" before it reaches the template.
					foreach (DataColumn dc in ds.Tables["USERS"].Columns)
					{
						// Only string columns are rewritten. Integer, date and other typed columns
						// keep their values.
						if (dc.DataType == System.Type.GetType("System.String"))
						{
							dr[dc.ColumnName] = Server.HtmlEncode(dr[dc.ColumnName].ToString());
						}
					}
				}

				// The whole DataSet goes under USER_ITEM, which is also the item name passed to
				// the helper along with the "<WF_{0}>" and "</WF_{0}>" marker patterns.
				hashArrayLabel.Add("USER_ITEM", ds);

				try
				{
					// The time zone passed here is currentUser.TimeZoneId, while the dates above
					// use userTimeZone. Any failure while building or parsing is rethrown with the
					// original exception kept as the inner exception.
					_xmlDoc.LoadXml(Helper.BuildWsContentFromTemplate(responseTemplate, Encoding.UTF8, hashArrayLabel, "USER_ITEM", "<WF_{0}>", "</WF_{0}>", workflowCultureName, currentUser.TimeZoneId, utc));
				}
				catch (Exception ex)
				{
					throw new SoapException("An error occurred while loading the XML response template.", SoapException.ClientFaultCode, ex);
				}
			}

			// Runs after either branch; an exception thrown earlier skips it.
			ds.Dispose();

			// Returns the rss root in default mode, or the template's own root element otherwise.
			return _xmlDoc.DocumentElement;
		}

		/// <summary>
		/// Administrator-only import. The definition and options go into a hashtable for
		/// ApplicationsManager.ImportApplication, and the method returns the applicationId found in
		/// its result.
		/// </summary>
		[WebMethod(Description = "Creates a workflow application")]
		[SoapHeader("WorkflowApplicationHeader")]
		public int CreateWorkflowApplication(string applicationDefinition)
		{
			// Carries named arguments to ImportApplication, so its keys must match the names that
			// method reads.
			var ht = new Hashtable();
			settings = myWebServiceController.LoadSettings();
			var applicationsManager = new ApplicationsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));

			// Current user must be part of the allowed user list
			// Current user must be an administrator
			// Note that impersonate and/or delegate is not admitted for administrative services
			if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
			{
				// The allowed-users check uses the caller's own login. No impersonate or delegate
				// header is read by this method.
				throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
			}

			var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

			if (!currentUser.IsAdministrator)
			{
				// A plain Exception is thrown here rather than a SoapException, so this refusal is
				// not reported with the client error code that the other checks use.
				throw new Exception("Security error: User does not have the required privileges.");
			}

			// Stores the nullable bool returned by the getter, which is false when the header
			// omits the value.
			ht["defaultApp"] = GetWebMethodOptionalParameterBoolValue("DefaultApp", WorkflowApplicationHeader, false);
			ht["replaceIfExists"] = GetWebMethodOptionalParameterBoolValue("ReplaceIfExists", WorkflowApplicationHeader, false);
			ht["applicationDefinition"] = applicationDefinition;
			// The ANSI name restriction comes from settings rather than from the request.
			ht["restrictAnsi"] = settings.AdministrationRestrictNamesToAnsi;

			Hashtable ret;
			try
			{
				// The encryption mode and key from settings are passed through to the import.
				ret = applicationsManager.ImportApplication(ht, settings.ApplicationSecurityPasswordSymmetricEncryptionMode, settings.ApplicationSecurityPasswordSymmetricEncryptionKey);
			}
			catch (Exception ex)
			{
				throw new SoapException(ex.Message, SoapException.ClientFaultCode);
			}

			// The unboxing cast needs a boxed int under applicationId; any other type raises
			// InvalidCastException.
			return (int)ret["applicationId"];
		}

		/// <summary>
		/// Administrator-only export, protected by the same two checks as the import. It returns
		/// the serialized definition that ExportApplication places in its result.
		/// </summary>
		[WebMethod(Description = "Gets a workflow application")]
		[SoapHeader("WorkflowApplicationHeader")]
		public string GetWorkflowApplication(string applicationName, string filterFields)
		{
			var ht = new Hashtable();
			settings = myWebServiceController.LoadSettings();
			var applicationsManager = new ApplicationsManager(new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString));

			// Current user must be part of the allowed user list
			// Current user must be an administrator
			// Note that impersonate and/or delegate is not admitted for administrative services
			if (!myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig))
			{
				throw new SoapException("Security error: User is not part of the allowed users.", SoapException.ClientFaultCode);
			}

			var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

			if (!currentUser.IsAdministrator)
			{
				throw new Exception("Security error: User does not have the required privileges.");
			}

			// The id comes from the header with -1 when absent, and it is passed along with the
			// name argument.
			ht["applicationId"] = GetWebMethodOptionalParameterIntValue("ApplicationId", WorkflowApplicationHeader, -1);
			ht["applicationName"] = applicationName;
			ht["filterFields"] = filterFields;

			Hashtable ret;
			try
			{
				// settings.ApplicationUrl is passed along with the encryption mode and key.
				ret = applicationsManager.ExportApplication(ht, settings.ApplicationUrl, settings.ApplicationSecurityPasswordSymmetricEncryptionMode, settings.ApplicationSecurityPasswordSymmetricEncryptionKey);
			}
			catch (Exception ex)
			{
				throw new SoapException(ex.Message, SoapException.ClientFaultCode);
			}

			// Convert.ToString turns a null entry into an empty string instead of returning null.
			return Convert.ToString(ret["applicationDefinition"]);
		}


		/// <summary>
		/// Adds a comment to an open request after resolving who is acting, and returns the new
		/// comment number.
		/// </summary>
		[WebMethod(Description = "Post a new request comment.")]
		[SoapHeader("ProcessInstanceCommentHeader")]
		public int PostProcessInstanceComment(int processInstanceId, string message)
		{
			string delegateUsername = null;
			string impersonateUsername = null;

			// The source of the delegate and impersonate names depends on the HTTP verb. With any
			// verb other than GET or POST both names stay null.
			switch (HttpContext.Current.Request.HttpMethod)
			{
				case "GET":
					delegateUsername = HttpContext.Current.Request["delegateUsername"];
					impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					break;

				case "POST":
					// A POST counts as SOAP when it has a SOAPAction header or an
					// application/soap+xml content type. Only then are the header fields used, and
					// a missing header leaves both names null. A plain form POST reads the request
					// collection, like GET.
					if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
					{
						if (ProcessInstanceCommentHeader != null)
						{
							delegateUsername = ProcessInstanceCommentHeader.DelegateUsername;
							impersonateUsername = ProcessInstanceCommentHeader.ImpersonateUsername;
						}
					}
					else
					{
						delegateUsername = HttpContext.Current.Request["delegateUsername"];
						impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					}
					break;
			}

			settings = myWebServiceController.LoadSettings();
			// Built from the controller's provider and connection string, not from the settings
			// loaded on the previous line.
			var commentsManager = new CommentsManager(myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString);

			// Verify if the request (process insct) exists
			// Verify if the request's state is opened
			// Verify if the current user or delegated user is administrator or if it is a manager or a supervisor of the process
			int idProcess;
			int userId;
			int directoryId;
			bool bIsProcessManagerOrSupervisor;

			// A missing request is rejected. For an existing one, the first row supplies the
			// process id, and only the state "open" lets the method continue.
			var ds = commentsManager.GetProcessInstInfo(processInstanceId);
			var bProcessInstanceOpened = false;

			if (ds.Tables["WFPROCESS_INST"].Rows.Count > 0)
			{
				idProcess = System.Convert.ToInt32(ds.Tables["WFPROCESS_INST"].Rows[0]["ID_PROCESS"]);
				bProcessInstanceOpened = ds.Tables["WFPROCESS_INST"].Rows[0]["ID_STATE"].ToString() == "open";
			}
			else
			{
				ds.Dispose();
				throw new SoapException("The request #" + processInstanceId.ToString() + " does not exists!", SoapException.ClientFaultCode);
			}
			ds.Dispose();

			// Verify if the request is opened before veryfing permission to write a new comment
			if (!bProcessInstanceOpened)
			{
				throw new SoapException("Posting a new comment to a closed request is not permitted!", SoapException.ClientFaultCode);
			}

			// Load current user (to whom the operation will apply)
			var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

			// Impersonation is honoured only when the real caller is in the allowed-users list.
			// Otherwise the impersonate name is ignored and the caller acts as themselves.
			if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
			{
				currentUser = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

				// An impersonated name that cannot be identified stops the call instead of falling
				// back to the caller.
				if (!currentUser.IsIdentified)
				{
					throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
				}
			}

			if (!string.IsNullOrEmpty(delegateUsername))
			{
				// The delegation is looked up against currentUser.UserId, which is the
				// impersonated user when impersonation was applied.
				var delegateUser = new WorkflowDelegatedUserIdentity(delegateUsername, currentUser.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

				if (delegateUser.IsIdentified)
				{
					// The delegate must be identified and have at least one participant entry.
					// Zero entries is treated as no active delegation.
					if (delegateUser.Participants.Count > 0)
					{
						// With a delegate, the manager or supervisor check and the CanWriteComment
						// ids all come from the delegate rather than the current user.
						bIsProcessManagerOrSupervisor = delegateUser.IsAdministrator || delegateUser.IsMemberOfProcessManager(idProcess) || delegateUser.IsMemberOfProcessSupervisor(idProcess);
						userId = delegateUser.UserId;
						directoryId = delegateUser.DirectoryId;
					}
					else
					{
						throw new SoapException(@"There are no active delegations found from delegate user '" + delegateUsername + "' to current user '" + myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
					}
				}
				else
				{
					throw new SoapException(@"The specified delegate username '" + delegateUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
				}
			}
			else
			{
				bIsProcessManagerOrSupervisor = currentUser.IsAdministrator || currentUser.IsMemberOfProcessManager(idProcess) || currentUser.IsMemberOfProcessSupervisor(idProcess);
				userId = currentUser.UserId;
				directoryId = currentUser.DirectoryId;
			}

			// Administrators, process managers and supervisors skip CanWriteComment. Everyone else
			// must pass it.
			if (!bIsProcessManagerOrSupervisor && !commentsManager.CanWriteComment(processInstanceId, userId, directoryId))
			{
				throw new SoapException("You do not have permission to post a new comment!", SoapException.ClientFaultCode);
			}

			// The -1, -1 lookup supplies the WFPROCESS_INST_COMMENT table into which the new row
			// is added.
			var ds2 = commentsManager.Comment(-1, -1);
			var dr = ds2.Tables["WFPROCESS_INST_COMMENT"].NewRow();
			dr["ID_PROCESS_INST"] = processInstanceId;
			// The number is taken before the insert, and the same value is stored and returned.
			var commentNumber = commentsManager.CommentNewIdentifier(processInstanceId);
			dr["NUM_COMMENT"] = commentNumber;
			// The author is currentUser even when a delegate passed the permission check.
			dr["ID_USER_AUTHOR"] = currentUser.UserId;
			// The post date is stored in UTC.
			dr["DATE_POST"] = DateTime.UtcNow;
			dr["MESSAGE"] = message;

			ds2.Tables["WFPROCESS_INST_COMMENT"].Rows.Add(dr);
			// Persists the added row and then releases the DataSet.
			commentsManager.UpdateComment(ds2);
			ds2.Dispose();

			return commentNumber;
		}

		/// <summary>
		/// Runs the same request, identity and permission checks as posting. It then loads the
		/// numbered comment and rewrites its message, author and date.
		/// </summary>
		[WebMethod(Description = "Update an existing request comment.")]
		[SoapHeader("ProcessInstanceCommentHeader")]
		public void UpdateProcessInstanceComment(int processInstanceId, int commentNumber, string message)
		{
			string delegateUsername = null;
			string impersonateUsername = null;

			switch (HttpContext.Current.Request.HttpMethod)
			{
				case "GET":
					delegateUsername = HttpContext.Current.Request["delegateUsername"];
					impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					break;

				case "POST":
					if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
					{
						if (ProcessInstanceCommentHeader != null)
						{
							delegateUsername = ProcessInstanceCommentHeader.DelegateUsername;
							impersonateUsername = ProcessInstanceCommentHeader.ImpersonateUsername;
						}
					}
					else
					{
						delegateUsername = HttpContext.Current.Request["delegateUsername"];
						impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					}
					break;
			}

			settings = myWebServiceController.LoadSettings();
			var commentsManager = new CommentsManager(myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString);

			// Verify if the request (process insct) exists
			// Verify if the request's state is opened
			// Verify if the current user or delegated user is administrator or if it is a manager or a supervisor of the process
			int idProcess;
			int userId;
			int directoryId;
			bool bIsProcessManagerOrSupervisor;

			var ds = commentsManager.GetProcessInstInfo(processInstanceId);
			var bProcessInstanceOpened = false;

			if (ds.Tables["WFPROCESS_INST"].Rows.Count > 0)
			{
				idProcess = System.Convert.ToInt32(ds.Tables["WFPROCESS_INST"].Rows[0]["ID_PROCESS"]);
				bProcessInstanceOpened = ds.Tables["WFPROCESS_INST"].Rows[0]["ID_STATE"].ToString() == "open";
			}
			else
			{
				ds.Dispose();
				throw new SoapException("The request #" + processInstanceId.ToString() + " does not exists!", SoapException.ClientFaultCode);
			}
			ds.Dispose();

			// Verify if the request is opened before veryfing permission to write a new comment
			if (!bProcessInstanceOpened)
			{
				throw new SoapException("Updating an existing comment of a closed request is not permitted!", SoapException.ClientFaultCode);
			}

			// Load current user (to whom the operation will apply)
			var currentUser = new WorkflowUserIdentity(myWebServiceController.CurrentIdentityFullUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

			if (myWebServiceController.IsAllowedUser(myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !string.IsNullOrEmpty(impersonateUsername))
			{
				currentUser = new WorkflowUserIdentity(impersonateUsername, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

				if (!currentUser.IsIdentified)
				{
					throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
				}
			}

			if (!string.IsNullOrEmpty(delegateUsername))
			{
				var delegateUser = new WorkflowDelegatedUserIdentity(delegateUsername, currentUser.UserId, myWebServiceController.DalviVioProviderName, myWebServiceController.DalviVioConnectionString, myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

				if (delegateUser.IsIdentified)
				{
					if (delegateUser.Participants.Count > 0)
					{
						bIsProcessManagerOrSupervisor = delegateUser.IsAdministrator || delegateUser.IsMemberOfProcessManager(idProcess) || delegateUser.IsMemberOfProcessSupervisor(idProcess);
						userId = delegateUser.UserId;
						directoryId = delegateUser.DirectoryId;
					}
					else
					{
						throw new SoapException(@"There are no active delegations found from delegate user '" + delegateUsername + "' to current user '" + myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
					}
				}
				else
				{
					throw new SoapException(@"The specified delegate username '" + delegateUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
				}
			}
			else
			{
				bIsProcessManagerOrSupervisor = currentUser.IsAdministrator || currentUser.IsMemberOfProcessManager(idProcess) || currentUser.IsMemberOfProcessSupervisor(idProcess);
				userId = currentUser.UserId;
				directoryId = currentUser.DirectoryId;
			}

			if (!bIsProcessManagerOrSupervisor && !commentsManager.CanWriteComment(processInstanceId, userId, directoryId))
			{
				throw new SoapException("You do not have permission to update an existing comment!", SoapException.ClientFaultCode);
			}

			// The comment is looked up by request and number. No matching row is rejected as a
			// client error.
			var ds2 = commentsManager.Comment(processInstanceId, commentNumber);
			if (ds2.Tables["WFPROCESS_INST_COMMENT"].Rows.Count > 0)
			{
				var dr = ds2.Tables["WFPROCESS_INST_COMMENT"].Rows[0];

				// A non-manager who passed CanWriteComment may edit only a comment whose author is
				// currentUser. A manager may edit any comment, and the author is then rewritten to
				// currentUser, with DATE_POST reset to now.
				if (bIsProcessManagerOrSupervisor || System.Convert.ToInt32(dr["ID_USER_AUTHOR"]) == currentUser.UserId)
				{
					dr["ID_USER_AUTHOR"] = currentUser.UserId;
					dr["DATE_POST"] = DateTime.UtcNow;
					dr["MESSAGE"] = message;
					commentsManager.UpdateComment(ds2);
				}
				else
				{
					ds2.Dispose();
					throw new SoapException("You do not have permission to update the comment #" + commentNumber.ToString() + "!", SoapException.ClientFaultCode);
				}
			}
			else
			{
				ds2.Dispose();
				throw new SoapException("The comment #" + commentNumber.ToString() + " does not exists!", SoapException.ClientFaultCode);
			}
			// Reached only after a successful update, because both error paths dispose and throw
			// first.
			ds2.Dispose();
		}
	}
}
