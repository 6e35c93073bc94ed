/*
 * Implements two web methods on the partial RuntimeService class. One deletes a single comment of
 * a process instance. The other returns the instance's comments as an RSS 2.0 document or as XML
 * built from an XSL template. Both take their options from a SOAP header when the POST is a SOAP
 * call and from request parameters otherwise, then load the instance row and resolve the acting
 * identity, which may be a delegate. Administrators, process managers and process supervisors of
 * the instance's process pass directly; anyone else must pass a CommentsManager permission check.
 * Every rejection is raised as a SoapException carrying the client fault code.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Data;
using System.Collections;
using System.Globalization;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

using Selnotec.Security;
using Selnotec.Workflow.Web.Services;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.My.Collections;
using Selnotec.My.Globalization;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.Services.Processes.Runtime
{
    public partial class RuntimeService : WebService 
	{
    	/// <summary>
    	/// Checks run in a fixed order and the first failure throws: unknown instance, closed
    	/// instance, unknown impersonated user, invalid delegate, no write permission, unknown
    	/// comment, then neither privileged nor the author. The comment is deleted only when every
    	/// check passes.
    	/// </summary>
    	[WebMethod(Description="Delete an existing request comment.")]
		[SoapHeader("ProcessInstanceCommentHeader")]
		public void DeleteProcessInstanceComment(int processInstanceId, int commentNumber)
		{
			// Both stay null when neither the header nor the request parameters supply them, and
			// then impersonation and delegation are skipped.
			string delegateUsername = null;
			string impersonateUsername = null;
			
			// Any HTTP method other than POST or GET matches no case, so no options are read at
			// all.
			switch (HttpContext.Current.Request.HttpMethod)
			{
				// Method called by network using web service proxy
				case "POST":
					// A POST counts as a SOAP call when it carries a SOAPAction header or a SOAP
					// 1.2 content type. A plain form POST jumps to the GET branch and reads
					// request parameters instead.
					if (!String.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
					{
						// The header is optional; a SOAP call without it runs with no delegate and
						// no impersonation.
						if (this.ProcessInstanceCommentHeader != null)
						{
							delegateUsername = this.ProcessInstanceCommentHeader.DelegateUsername;
							impersonateUsername = this.ProcessInstanceCommentHeader.ImpersonateUsername;
						}
						break;
					}
					// The HttpRequest indexer used in the GET branch also searches posted form
					// fields, so form POSTs are served by the same code.
					goto case "GET";

				// Method called by network using RESTful
				case "GET":
					delegateUsername = HttpContext.Current.Request["delegateUsername"];
					impersonateUsername = HttpContext.Current.Request["impersonateusername"];
					break;
			}
			
			// Refreshes the shared settings field before any other work in this call.
			this.settings = this.myWebServiceController.LoadSettings();
			// This manager is built from a single provider name and connection string, unlike the
			// one in the list method.
			CommentsManager commentsManager = new CommentsManager(this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString);
			DataSet dataSetProcessInst = commentsManager.GetProcessInstInfo(processInstanceId);
			int idProcess = 0;
			bool isProcessInstanceOpen = false;

			// An empty WFPROCESS_INST table means the id is unknown. The dataset is disposed on
			// both the success and the throwing path.
			if (dataSetProcessInst.Tables["WFPROCESS_INST"].Rows.Count > 0)
			{
				idProcess = Convert.ToInt32(dataSetProcessInst.Tables["WFPROCESS_INST"].Rows[0]["ID_PROCESS"]);
				// The comparison is exact and case-sensitive. Any other state value, for example
				// "closed" or "Open", counts as closed and blocks the deletion at the next check.
				isProcessInstanceOpen = dataSetProcessInst.Tables["WFPROCESS_INST"].Rows[0]["ID_STATE"].ToString() == "open";
			}
			else
			{
				dataSetProcessInst.Dispose();
				throw new SoapException("The request #" + processInstanceId + " does not exists!", SoapException.ClientFaultCode);
			}

			dataSetProcessInst.Dispose();
			
			// This runs before any identity work, so a closed instance is rejected whatever the
			// caller's role.
			if (!isProcessInstanceOpen)
			{
				throw new SoapException("Deleting an existing comment of a closed request is not permitted!", SoapException.ClientFaultCode);
			}
			
			// Starts as the authenticated caller and may be replaced by the impersonated user
			// below.
			WorkflowUserIdentity userIdentity = new WorkflowUserIdentity(this.myWebServiceController.CurrentIdentityFullUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

			// Check if user is allowed to impersonate
			if (this.myWebServiceController.IsAllowedUser(this.myWebServiceController.CurrentIdentityFullUsername, AllowedUsersConfig) && !String.IsNullOrEmpty(impersonateUsername))
			{
				// Reached only when the authenticated caller is listed in AllowedUsersConfig and a
				// name was supplied. For other callers a supplied impersonate name is ignored
				// without error. From here on, userIdentity is the impersonated user for the
				// delegation lookup and for the author comparison.
				userIdentity = new WorkflowUserIdentity(impersonateUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
				
				// An unknown impersonate name throws rather than falling back to the authenticated
				// caller.
				if (!userIdentity.IsIdentified)
				{
					throw new SoapException("Security: Impersonate username '" + impersonateUsername + "' does not exist.", SoapException.ClientFaultCode);
				}
			}
			
			// Every path through the branch below that does not throw assigns all three values,
			// which definite assignment requires before they are read.
			bool UserIsAllowed;
			int idUser;
			int idDirectory;
			
			if (!String.IsNullOrEmpty(delegateUsername))
			{
				// The delegate is resolved against userIdentity.UserId, so delegation is looked up
				// between the named delegate and the current or impersonated user.
				WorkflowDelegatedUserIdentity delegatedUserIdentity = new WorkflowDelegatedUserIdentity(delegateUsername, userIdentity.UserId, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

				if (delegatedUserIdentity.IsIdentified)
				{
					// An empty Participants collection is reported as having no active
					// delegations, even when the delegate user itself exists.
					if (delegatedUserIdentity.Participants.Count > 0)
					{
						// Privilege is judged on the delegate's roles for idProcess, and the
						// delegate's user and directory ids feed the CanWriteComment check.
						UserIsAllowed = delegatedUserIdentity.IsAdministrator || delegatedUserIdentity.IsMemberOfProcessManager(idProcess) || delegatedUserIdentity.IsMemberOfProcessSupervisor(idProcess);
						idUser = delegatedUserIdentity.UserId;
						idDirectory = delegatedUserIdentity.DirectoryId;
					}
					else
					{
						throw new SoapException("There are no active delegations found from delegate user '" + delegateUsername + "' to current user '" + this.myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
					}
				}
				else
				{
					throw new SoapException("The specified delegate username '" + delegateUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
				}
			}
			else
			{
				// A caller is privileged when they are an administrator or a member of the manager
				// or supervisor group of the instance's process.
				UserIsAllowed = userIdentity.IsAdministrator || userIdentity.IsMemberOfProcessManager(idProcess) || userIdentity.IsMemberOfProcessSupervisor(idProcess);
				idUser = userIdentity.UserId;
				idDirectory = userIdentity.DirectoryId;
			}

			// A non-privileged caller needs CanWriteComment on the instance. Passing it still does
			// not allow deleting other people's comments, as the author check below shows.
			if (!UserIsAllowed)
			{
				if (!commentsManager.CanWriteComment(processInstanceId, idUser, idDirectory))
				{
					throw new SoapException("You do not have permission to delete an existing comment!", SoapException.ClientFaultCode);
				}
			}

			// The comment is looked up by the pair of instance id and comment number.
			DataSet dataSetComment = commentsManager.Comment(processInstanceId, commentNumber);

			if (dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Rows.Count > 0)
			{
				// The author id is read before the dataset is disposed; only this scalar is needed
				// afterwards.
				int idAuthor = Convert.ToInt32(dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Rows[0]["ID_USER_AUTHOR"]);
				dataSetComment.Dispose();

				// Privileged callers may delete any comment; others may delete only their own. The
				// author is compared with userIdentity.UserId, which is the current or
				// impersonated user, not with idUser. So under delegation, a non-privileged caller
				// can delete the acting user's own comments, not the delegate's.
				if (UserIsAllowed || (idAuthor == userIdentity.UserId))
				{
					commentsManager.DeleteComment(processInstanceId, commentNumber);
				}
				else
				{
					throw new SoapException("You do not have permission to delete the comment #" + commentNumber + "!", SoapException.ClientFaultCode);
				}
			}
			else
			{
				// Disposed before throwing, matching the disposal on the found path.
				dataSetComment.Dispose();
				throw new SoapException("The comment #" + commentNumber + " does not exists!", SoapException.ClientFaultCode);
			}
		}
		
		/// <summary>
		/// Returns the root element of either an RSS document or the template output. A positive
		/// comment number narrows the result to that single comment.
		/// </summary>
		[WebMethod(Description="Returns a list of request comments."), SoapHeader("ProcessInstanceCommentListHeader")]
		public XmlNode GetProcessInstanceCommentList(int processInstanceId)
		{
			string processName;
			string delegateUsername = null;
			string template = null;
			string xslFilePath = null;
			string sortBy = null;
			string sortOrder = null;
			// Zero means all comments; only a value greater than zero selects a single comment.
			int commentNumber = 0;
			bool UserIsAllowed;
			int idProcess = 0;
			int idUser;
			int idDirectory;
			// Exactly one of isWs and isXsl is set further down: isWs when no template is given
			// and isXsl when one is. isXml becomes true only when a delegate is resolved.
			bool isWs = false;
			bool isXml = false;
			bool isXsl = false;
			bool utc = false;

			switch (HttpContext.Current.Request.HttpMethod)
			{
				// Method called by network using web service proxy
				case "POST":
					if (!String.IsNullOrEmpty(HttpContext.Current.Request.Headers["SOAPAction"]) || HttpContext.Current.Request.ContentType.Contains("application/soap+xml"))
					{
						if (this.ProcessInstanceCommentListHeader != null)
						{
							// Header values are not range-checked here. A header CommentNumber of
							// zero or less lists every comment, because only values greater than
							// zero select one.
							commentNumber = this.ProcessInstanceCommentListHeader.CommentNumber;
							delegateUsername = this.ProcessInstanceCommentListHeader.DelegateUsername;
							template = this.ProcessInstanceCommentListHeader.Template;
							sortBy = this.ProcessInstanceCommentListHeader.SortBy;
							sortOrder = this.ProcessInstanceCommentListHeader.SortOrder;
							utc = this.ProcessInstanceCommentListHeader.Utc;
						}
						break;
					}
					goto case "GET";
					
				// Method called by network using RESTful
				case "GET":
					// A missing or empty parameter keeps the value 0, which means all comments.
					// For example, "5" gives 5, "0" fails the greater-than-zero check and "abc"
					// fails as non-numeric.
					if (!String.IsNullOrEmpty(HttpContext.Current.Request["commentNumber"]))
					{
						if (int.TryParse(HttpContext.Current.Request["commentNumber"], out commentNumber))
						{
							if (commentNumber < 1)
							{
								throw new SoapException("The specified comment number '" + HttpContext.Current.Request["commentNumber"] + "' is invalid. The value must be greater than 0.", SoapException.ClientFaultCode);
							}
						}
						else
						{
							throw new SoapException("The specified comment number '" + HttpContext.Current.Request["commentNumber"] + "' is invalid. The value must be numeric.", SoapException.ClientFaultCode);
						}
					}
					
					delegateUsername = HttpContext.Current.Request["delegateUsername"];
					template = HttpContext.Current.Request["template"];
					sortBy = HttpContext.Current.Request["sortBy"];
					sortOrder = HttpContext.Current.Request["sortOrder"];

					// The flag is lowercased before matching: "TRUE" sets utc to true, "False"
					// leaves it false, and "yes" throws. A missing value keeps false.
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
								throw new SoapException("The specified UTC flag '" + HttpContext.Current.Request["utc"] + "' is invalid. The value must be True or False.", SoapException.ClientFaultCode);
						}
					}
					break;
			}
			
			// Maps the public option to the column list passed to CommentsManager.Comments and
			// embedded in the portal links. For example, "Author" becomes "author" and then
			// "LASTNAME,FIRSTNAME"; an absent value defaults to DATE_POST.
			if (String.IsNullOrEmpty(sortBy))
			{
				sortBy = "DATE_POST";
			}
			else
			{
				sortBy = sortBy.ToLower();

				switch (sortBy)
				{
					case "date":
						sortBy = "DATE_POST";
						break;
					case "author":
						sortBy = "LASTNAME,FIRSTNAME";
						break;
					default:
						// The error message echoes the lowercased value, not what the caller sent.
						throw new SoapException("The specified sort by '" + sortBy + "' is invalid. The sort by must be one of the following values: Date (by default if null or empty) or Author.", SoapException.ClientFaultCode);
				}
			}

			// For example, "Desc" becomes "DESC"; an absent value defaults to "ASC".
			if (String.IsNullOrEmpty(sortOrder))
			{
				sortOrder = "ASC";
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
						throw new SoapException("The specified sort order '" + sortOrder + "' is invalid. The sort order must be one of the following values: Asc (by default if null or empty) or Desc.", SoapException.ClientFaultCode);
				}
			}
						
			this.settings = this.myWebServiceController.LoadSettings();
			
			// Built from the lists of provider names and connection strings plus the
			// distributed-database flag, unlike the single-source manager used by the delete
			// method.
			CommentsManager commentsManager = new CommentsManager(this.myWebServiceController.DalviVioProviderNames, this.myWebServiceController.DalviVioConnectionStrings, this.myWebServiceController.ApplicationEnableDistributedDatabaseSourceWebServiceApi);
			DataSet dataSetProcessInst = commentsManager.GetProcessInstInfo(processInstanceId);
			
			if (dataSetProcessInst.Tables["WFPROCESS_INST"].Rows.Count > 0)
			{
				idProcess = Convert.ToInt32(dataSetProcessInst.Tables["WFPROCESS_INST"].Rows[0]["ID_PROCESS"]);
				// The instance NAME is formatted into the list title in both output forms.
				processName = dataSetProcessInst.Tables["WFPROCESS_INST"].Rows[0]["NAME"].ToString();
			}
			else
			{
				dataSetProcessInst.Dispose();
				throw new SoapException("The request #" + processInstanceId + " does not exists!", SoapException.ClientFaultCode);
			}
			
			dataSetProcessInst.Dispose();
			
			// This method has no impersonation step, so the identity here is always the
			// authenticated caller.
			WorkflowUserIdentity userIdentity = new WorkflowUserIdentity(this.myWebServiceController.CurrentIdentityFullUsername, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);

			if (!String.IsNullOrEmpty(delegateUsername))
			{
				WorkflowDelegatedUserIdentity delegatedUserIdentity = new WorkflowDelegatedUserIdentity(delegateUsername, userIdentity.UserId, this.myWebServiceController.DalviVioProviderName, this.myWebServiceController.DalviVioConnectionString, this.myWebServiceController.ApplicationSecurityRemoveDomainPrefix);
				
				if (delegatedUserIdentity.IsIdentified)
				{
					if (delegatedUserIdentity.Participants.Count > 0)
					{
						UserIsAllowed = delegatedUserIdentity.IsAdministrator || delegatedUserIdentity.IsMemberOfProcessManager(idProcess) || delegatedUserIdentity.IsMemberOfProcessSupervisor(idProcess);
						idUser = delegatedUserIdentity.UserId;
						idDirectory = delegatedUserIdentity.DirectoryId;
						// Marks that delegation is in use. Links then gain "&ID_USER_DELEGATOR="
						// plus the delegate's id, for example "&ID_USER_DELEGATOR=17", and the
						// delegator fields are filled.
						isXml = true;
					}
					else
					{
						throw new SoapException("There are no active delegations found from delegate user '" + delegateUsername + "' to current user '" + this.myWebServiceController.CurrentIdentityFullUsername + "'.", SoapException.ClientFaultCode);
					}
				}
				else
				{
					throw new SoapException("The specified delegate username '" + delegateUsername + "' is not a valid user in DalviVio.", SoapException.ClientFaultCode);
				}
			}
			else
			{
				UserIsAllowed = userIdentity.IsAdministrator || userIdentity.IsMemberOfProcessManager(idProcess) || userIdentity.IsMemberOfProcessSupervisor(idProcess);
				idUser = userIdentity.UserId;
				idDirectory = userIdentity.DirectoryId;
			}

			// A non-privileged caller needs CanReadComment, checked with the delegate's ids when a
			// delegate was resolved.
			if (!UserIsAllowed)
			{
				if (!commentsManager.CanReadComment(processInstanceId, idUser, idDirectory))
				{
					throw new SoapException("You do not have permission to access the comments!", SoapException.ClientFaultCode);
				}
			}

			// Language, culture and time zone come from userIdentity even under delegation. They
			// drive the labels and every formatted date below.
			string userLanguage = this.GetUserLanguage(userIdentity);
			CultureInfo culture = CultureInfo.CreateSpecificCulture(userLanguage);
			TimeZoneInformation timeZoneInformation = TimeZoneInformation.GetTimeZone(userIdentity.TimeZoneId);

			// When the user's TimeZoneId does not resolve, the default zone is used so that the
			// later ToLocalTime calls always have a zone.
			if (timeZoneInformation == null)
			{
				timeZoneInformation = TimeZoneInformation.GetDefaultTimeZone();
			}

			if (!String.IsNullOrEmpty(template))
			{
				// The template name is resolved under App_Data. A null result or a missing file is
				// reported as an unknown template.
				xslFilePath = ResolveTemplatePath(this.Server.MapPath("~/App_Data"), template);
				
				if (xslFilePath == null || !File.Exists(xslFilePath))
				{
					throw new SoapException("The specified template '" + template + "' does not exists.", SoapException.ClientFaultCode);
				}
				
				isXsl = true;
			}
			else
			{
				isWs = true;
			}
			
			DataSet dataSetComment;
			// The single-comment query takes an extra true argument and ignores sortBy and
			// sortOrder, which apply only to the full list.
			if (commentNumber > 0)
			{
				dataSetComment = commentsManager.Comment(processInstanceId, commentNumber, true);
			}
			else
			{
				dataSetComment = commentsManager.Comments(processInstanceId, sortBy, sortOrder);
			}
			// Renames the query columns to the names read by both loops below and by the template.
			// Both query shapes must return these five columns; a missing one fails here.
			dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Columns["ID_PROCESS_INST"].ColumnName = "COMMENT_PROCESS_INST_ID";
			dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Columns["NUM_COMMENT"].ColumnName = "COMMENT_NUMBER";
			dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Columns["ID_USER_AUTHOR"].ColumnName = "AUTHOR_ID";
			dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Columns["DATE_POST"].ColumnName = "COMMENT_DATE_POST";
			dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Columns["MESSAGE"].ColumnName = "COMMENT_TEXT";
			// These two added columns are filled only in the template branch and stay empty in RSS
			// output.
			dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Columns.Add("COMMENT_TITLE", typeof(string));
			dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Columns.Add("COMMENT_LINK", typeof(string));
			
			// Both branches fill this document; because one of isWs or isXsl is always set, one of
			// them always runs.
			XmlDocument xmlDocument = new XmlDocument();
			KeyedList xmlAttributes = new KeyedList();
			
			// Builds an RSS 2.0 document, with custom fields placed under the wfg namespace
			// prefix.
			if (isWs)
			{
				string rssUri = "http://schemas.example/xsd/rss/schema-v1-0.xsd";
				xmlAttributes.Add("version", "2.0");
				xmlAttributes.Add("xmlns:wfg", rssUri);
				XmlNode xmlNodeRss = Helper.AddXmlElement(xmlDocument, xmlDocument, "rss", String.Empty, xmlAttributes);
				XmlNode xmlNodeChannel = Helper.AddXmlElement(xmlDocument, xmlNodeRss, "channel", String.Empty, null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "title", String.Format(this.GetLabel(userLanguage, "ProcessInstanceCommentListTitle"), processName), null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "description", this.GetLabel(userLanguage, "ProcessInstanceCommentListDescription"), null);
				// For example, with instance 42, sorting by author in descending order and no
				// delegate, the link is PortalUrl followed by
				// "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=42&EXPAND_COMMENTS=Y&SORT_BY=LASTNAME,FIRSTNAME&SORT_ORDER=DESC".
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "link", this.settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=" + processInstanceId + "&EXPAND_COMMENTS=Y" + (isXml ? "&ID_USER_DELEGATOR=" + idUser : String.Empty) + "&SORT_BY=" + sortBy + "&SORT_ORDER=" + sortOrder, null);
				// In UTC mode the time is formatted by Helper.FormatDateTimeToUtc. Otherwise it is
				// converted to the user's zone and formatted with the culture's default pattern.
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "pubDate", (utc ? Helper.FormatDateTimeToUtc(System.DateTime.UtcNow) : timeZoneInformation.ToLocalTime(System.DateTime.UtcNow).ToString(culture)), null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "language", userLanguage, null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "userId", rssUri, userIdentity.UserId.ToString(), null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "userName", rssUri, userIdentity.Username, null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "userFirstName", rssUri, userIdentity.Firstname, null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "userLastName", rssUri, userIdentity.Lastname, null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "userEmail", rssUri, userIdentity.Email, null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "userCompany", rssUri, userIdentity.Company, null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "userDepartment", rssUri, userIdentity.Department, null);
				// A LastVisitDate of DateTime.MinValue is treated as having no value and produces
				// an empty element.
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "userLastVisitDate", rssUri, (userIdentity.LastVisitDate != System.DateTime.MinValue ? (utc ? Helper.FormatDateTimeToUtc(userIdentity.LastVisitDate) : timeZoneInformation.ToLocalTime(userIdentity.LastVisitDate).ToString(culture)) : String.Empty), null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "userTimeZoneId", rssUri, timeZoneInformation.Identifier.ToString(), null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "userTimeZoneName", rssUri, timeZoneInformation.DisplayName, null); 
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "processInstanceId", rssUri, processInstanceId.ToString(), null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "delegatorUserId", rssUri, (isXml ? idUser.ToString() : String.Empty), null);
				Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "wfg", "DalviVioServerVersion", rssUri, GetDalviVioVersion(), null);
				
				// The rss attributes are no longer needed, so the list is reused with only
				// isPermaLink for each item's guid.
				xmlAttributes.Clear();
				xmlAttributes.Add("isPermaLink", "false");
				
				foreach (DataRow dataRow in dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Rows)
				{
					XmlNode xmlNodeItem = Helper.AddXmlElement(xmlDocument, xmlNodeChannel, "item", String.Empty, null);
					// The guid joins the instance and comment numbers; for example, instance 42
					// and comment 3 give "42-3". It is marked as not a permalink.
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "guid", processInstanceId + "-" + dataRow["COMMENT_NUMBER"], xmlAttributes);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "pubDate", (utc ? Helper.FormatDateTimeToUtc(Convert.ToDateTime(dataRow["COMMENT_DATE_POST"])) : timeZoneInformation.ToLocalTime(Convert.ToDateTime(dataRow["COMMENT_DATE_POST"])).ToString(culture)), null);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "author", dataRow["AUTHOR_FIRSTNAME"] + " " + dataRow["AUTHOR_LASTNAME"], null); 
					// The title is the comment text passed through StringsHelper.Ellipses with a
					// limit of 30, while the description carries the full text.
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "title", StringsHelper.Ellipses(dataRow["COMMENT_TEXT"].ToString(), 30), null);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "description", dataRow["COMMENT_TEXT"].ToString(), null);
					// Every item gets the same link, to the instance's comment list, not to the
					// individual comment.
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "link", this.settings.PortalUrl + "?QUERY=SHOW_COMMENTS_LIST&ID_PROCESS_INST=" + processInstanceId + "&SHOW_POPUP=Y" + (isXml ? "&ID_USER_DELEGATOR=" + idUser : String.Empty) + "&SORT_BY=" + sortBy + "&SORT_ORDER=" + sortOrder, null);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "wfg", "number", rssUri, dataRow["COMMENT_NUMBER"].ToString(), null);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "wfg", "authorUserId", rssUri, dataRow["AUTHOR_ID"].ToString(), null);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "wfg", "authorUserName", rssUri, dataRow["AUTHOR_USERNAME"].ToString(), null);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "wfg", "authorFirstName", rssUri, dataRow["AUTHOR_FIRSTNAME"].ToString(), null);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "wfg", "authorLastName", rssUri, dataRow["AUTHOR_LASTNAME"].ToString(), null);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "wfg", "authorEmail", rssUri, dataRow["AUTHOR_EMAIL"].ToString(), null);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "wfg", "authorCompany", rssUri, dataRow["AUTHOR_COMPANY"].ToString(), null);
					Helper.AddXmlElement(xmlDocument, xmlNodeItem, "wfg", "authorDepartment", rssUri, dataRow["AUTHOR_DEPARTMENT"].ToString(), null);
				}
			}
			else if (isXsl)
			{
				// Create an hashtable with all references from DalviVio (to be used with XSL template)
				Hashtable parametersTable = new Hashtable
				{
					{ "LIST_TITLE", Server.HtmlEncode(String.Format(this.GetLabel(userLanguage, "ProcessInstanceCommentListTitle"), processName)) },
					{ "LIST_DESC", this.GetLabel(userLanguage, "ProcessInstanceCommentListDescription") }
				};

				// One timestamp is captured so the date, time and datetime parameters agree with
				// each other.
				DateTime dateNow = System.DateTime.UtcNow;
				// UTC mode uses the fixed patterns "yyyy-MM-dd" and "HH:mm:ss". Local mode uses
				// the culture's short date and long time patterns after converting to the user's
				// zone.
				parametersTable.Add("SYSTEM_DATE", (utc ? dateNow.ToString("yyyy-MM-dd") : timeZoneInformation.ToLocalTime(dateNow).ToString(culture.DateTimeFormat.ShortDatePattern, culture)));
				parametersTable.Add("SYSTEM_TIME", (utc ? dateNow.ToString("HH:mm:ss") : timeZoneInformation.ToLocalTime(dateNow).ToString(culture.DateTimeFormat.LongTimePattern, culture)));
				parametersTable.Add("SYSTEM_DATETIME", (utc ? Helper.FormatDateTimeToUtc(dateNow) : timeZoneInformation.ToLocalTime(dateNow).ToString(culture)));
				parametersTable.Add("USER_ID", userIdentity.UserId.ToString());
				parametersTable.Add("USER_NAME", Server.HtmlEncode(userIdentity.Username));
				// A null profile field becomes an empty string; a non-null one is HTML-encoded
				// like the other text parameters.
				parametersTable.Add("USER_FIRSTNAME", (userIdentity.Firstname != null ? Server.HtmlEncode(userIdentity.Firstname) : String.Empty));
				parametersTable.Add("USER_LASTNAME", (userIdentity.Lastname != null ? Server.HtmlEncode(userIdentity.Lastname) : String.Empty));
				parametersTable.Add("USER_EMAIL", (userIdentity.Email != null ? Server.HtmlEncode(userIdentity.Email) : String.Empty));
				parametersTable.Add("USER_COMPANY", (userIdentity.Company != null ? Server.HtmlEncode(userIdentity.Company) : String.Empty));
				parametersTable.Add("USER_DEPARTMENT", (userIdentity.Department != null ? Server.HtmlEncode(userIdentity.Department) : String.Empty));
				parametersTable.Add("USER_LASTVISITDATE", (userIdentity.LastVisitDate != System.DateTime.MinValue ? (utc ? Helper.FormatDateTimeToUtc(userIdentity.LastVisitDate) : timeZoneInformation.ToLocalTime(userIdentity.LastVisitDate).ToString(culture)) : String.Empty));
				parametersTable.Add("USER_LANGUAGE", userLanguage);
				parametersTable.Add("USER_TIME_ZONE_ID", timeZoneInformation.Identifier.ToString());
				parametersTable.Add("USER_TIME_ZONE_NAME", timeZoneInformation.DisplayName);
				parametersTable.Add("PROCESS_INST_COMMENT_LIST_LINK", Server.HtmlEncode(this.settings.PortalUrl + "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=" + processInstanceId + "&EXPAND_COMMENTS=Y" + (isXml ? "&ID_USER_DELEGATOR=" + idUser : String.Empty) + "&SORT_BY=" + sortBy + "&SORT_ORDER=" + sortOrder));
				parametersTable.Add("PROCESS_INST_ID", processInstanceId.ToString());
				parametersTable.Add("DELEGATOR_USER_ID", (isXml ? idUser.ToString() : String.Empty));
				parametersTable.Add("DALVIVIO_SERVER_VERSION", GetDalviVioVersion());
				
				foreach (DataRow dataRow in dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Rows)
				{
					// The title is taken from the raw text before the next line overwrites
					// COMMENT_TEXT with its encoded form. Swapping the two lines would encode the
					// title twice.
					dataRow["COMMENT_TITLE"] = Server.HtmlEncode(StringsHelper.Ellipses(dataRow["COMMENT_TEXT"].ToString(), 30));
					dataRow["COMMENT_TEXT"] = Server.HtmlEncode(dataRow["COMMENT_TEXT"].ToString());
					dataRow["COMMENT_LINK"] = Server.HtmlEncode(this.settings.PortalUrl + "?QUERY=SHOW_COMMENTS_LIST&ID_PROCESS_INST=" + processInstanceId + "&SHOW_POPUP=Y" + (isXml ? "&ID_USER_DELEGATOR=" + idUser : String.Empty) + "&SORT_BY=" + sortBy + "&SORT_ORDER=" + sortOrder);
					foreach (DataColumn dataColumn in dataSetComment.Tables["WFPROCESS_INST_COMMENT"].Columns)
					{
						// Only string columns whose names start with AUTHOR_ and that hold a
						// non-empty value are encoded in place. Non-string columns fail the type
						// check and are left as they are.
						if (dataColumn.ColumnName.StartsWith("AUTHOR_") && dataColumn.DataType == Type.GetType("System.String") && !String.IsNullOrEmpty(dataRow[dataColumn.ColumnName].ToString()))
						{
							dataRow[dataColumn.ColumnName] = Server.HtmlEncode(dataRow[dataColumn.ColumnName].ToString());
						}
					}
				}

				// The dataset is stored under the same key that is passed to
				// BuildWsContentFromTemplate as the item name.
				parametersTable.Add("PROCESS_INST_COMMENT_ITEM", dataSetComment);
				
				// Build web service content based on template and result of dataset
				try
				{
					// The template output is parsed as XML, so it must be a well-formed document
					// with a single root element.
					xmlDocument.LoadXml(Helper.BuildWsContentFromTemplate(xslFilePath, Encoding.UTF8, parametersTable, "PROCESS_INST_COMMENT_ITEM", "<WF_{0}>", "</WF_{0}>", userLanguage, userIdentity.TimeZoneId, utc));
				}
				catch (Exception ex)
				{
					// Any failure while building or parsing the output is reported as a client
					// fault, with the original exception kept as the inner exception.
					throw new SoapException("An error occurred while loading the XML response template.", SoapException.ClientFaultCode, ex);
				}
			}
			
			// Disposed only after both branches have finished reading its rows.
			dataSetComment.Dispose();
			// The root element is the rss element or the root produced by the template.
			return xmlDocument.DocumentElement;
		}
	}
}
