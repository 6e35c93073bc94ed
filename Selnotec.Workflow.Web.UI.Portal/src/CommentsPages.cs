/*
 * Serves the comment feature of a workflow portal through static entry points that read HTTP
 * parameters from the PageController they receive and write their result back through it. One
 * group works on a single process instance. ShowRss builds an RSS 2.0 feed, ShowList renders the
 * comment panel, ShowListJavaScripts emits that panel's browser script, and Save, Delete and
 * RefreshList answer the script's POST requests (SAVE_COMMENT, DELETE_COMMENT,
 * REFRESH_COMMENTS_LIST). A parallel group ending in Welcome lists recent comments across
 * instances, read-only, with its own feed, script and refresh endpoint. Server markup and emitted
 * script share element ids, hidden fields and reply formats ("true", "number,time,name", text
 * starting with "<table"), so a change on one side must be mirrored on the other.
 */
using System;
using System.Text;
using System.Data;
using System.Xml;

using Selnotec.Web.UI;
using Selnotec.My.Collections;
using Selnotec.Security;

namespace Selnotec.Workflow.Web.UI.Portal
{
  /// <summary>
  /// A stateless container that declares no fields. Every call depends only on the PageController
  /// passed in and on what CommentsManager returns, so concurrent requests share nothing held in
  /// this class.
  /// </summary>
  public class CommentsPages
  {
    #region Public methods
    /// <summary>
    /// Writes either an RSS 2.0 XML document with one item per comment of the instance named by
    /// ID_PROCESS_INST, or a plain localized message. The message is written when the instance does
    /// not exist, or when the user neither manages the process nor may read its comments. Both
    /// outcomes go through pageController.Write, so the receiver gets text either way and must tell
    /// them apart by content.
    /// </summary>
    public static void ShowRss(PageController pageController)
    {
      string processName;
      Int32 idProcess;
      Int32 idDirectory, idUser;
      bool isManager;
      // When ID_PROCESS_INST falls back to its -1 default, the value is still passed to
      // GetProcessInstInfo. If no row comes back, the "request does not exist" message below is
      // written with -1 as its argument.
      Int32 processInstanceID = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
      // -1 means there is no delegator. Links and the wfg:delegatorUserId element include the id
      // only when it differs from -1, so a delegated view of the feed links back into the same
      // delegated context.
      Int32 delegatorUserID = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
      // The default sort comes from the portal setting, with one substitution. The literal setting
      // "FIRSTNAME,LASTNAME" is replaced by the FullNameOrderPattern label built from FIRSTNAME
      // and LASTNAME, so the author sort follows the column order that label produces. Any other
      // setting, such as DATE_POST, is used unchanged.
      string sortBy = pageController.GetHttpParameter("SORT_BY", pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy);
      string sortOrder = pageController.GetHttpParameter("SORT_ORDER", pageController.PortalCommentsSortOrder);
      // Acts as a whitelist for the sort column. The upper-cased request value must equal
      // DATE_POST or the full-name label, otherwise the configured default is used. Example:
      // SORT_BY=date_post is accepted and keeps its lower-case spelling, while SORT_BY=MESSAGE
      // falls back to the default. The value later reaches CommentsManager.Comments, so only these
      // choices get that far.
      if ((sortBy.ToUpper() != "DATE_POST") && (sortBy.ToUpper() != pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME")))
      {
        sortBy = pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy;
      }
      // Does the same for the direction. Any casing of ASC or DESC passes and keeps its original
      // spelling, for example "desc". Anything else, including an empty value, is replaced by the
      // configured sort order.
      if ((sortOrder.ToUpper() != "ASC") && (sortOrder.ToUpper() != "DESC"))
      {
        sortOrder = pageController.PortalCommentsSortOrder;
      }
      // Per-instance methods always use the single-database constructor. Only the Welcome methods
      // switch to the multi-database constructor, depending on the license edition.
      Selnotec.Workflow.Processes.Runtime.CommentsManager commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      //
      // 1. Get process instance info
      //
      DataSet processInstInfo = commentsManager.GetProcessInstInfo(processInstanceID);
      // An empty WFPROCESS_INST table is the only signal that the instance is unknown. When rows
      // exist, only the first one is read, for the process definition id and the display name.
      if (processInstInfo.Tables["WFPROCESS_INST"].Rows.Count > 0)
      {
        idProcess = Convert.ToInt32(processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["ID_PROCESS"]);
        processName = processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["NAME"].ToString();
      }
      else
      {
        // On this error path the message label receives the requested id as its format argument.
        // The dataset is disposed and the method returns before any rights check, so an unknown id
        // never reaches CanReadComment.
        pageController.Write(string.Format(pageController.GetLabel("CommentsPagesErrorMessageTheRequestDoesNotExists"), processInstanceID));
        processInstInfo.Dispose();
        return;
      }
      // From here on only idProcess and processName are needed, so the dataset is released before
      // the rights checks and the comment query run.
      processInstInfo.Dispose();
      //
      // 2. Check user membership
      //
      if (!pageController.IsDelegationMode)
      {
        // Administrators and members of the manager or supervisor group of the instance's process
        // definition count as managers and skip the per-instance CanReadComment check below. The
        // process id comes from the instance row, so these rights follow the definition the
        // instance belongs to.
        isManager = pageController.CurrentUserIdentity.IsAdministrator ||
                    pageController.CurrentUserIdentity.IsMemberOfProcessManager(idProcess) ||
                    pageController.CurrentUserIdentity.IsMemberOfProcessSupervisor(idProcess);
        idUser = pageController.CurrentUserIdentity.UserId;
        idDirectory = pageController.CurrentUserIdentity.DirectoryId;
      }
      else
      {
        // In delegation mode every check uses the delegated identity instead of the signed-in one.
        // idUser and idDirectory, which go to CanReadComment, also come from that identity.
        isManager = pageController.DelegatedUserIdentity.IsAdministrator ||
                    pageController.DelegatedUserIdentity.IsMemberOfProcessManager(idProcess) ||
                    pageController.DelegatedUserIdentity.IsMemberOfProcessSupervisor(idProcess);
        idUser = pageController.DelegatedUserIdentity.UserId;
        idDirectory = pageController.DelegatedUserIdentity.DirectoryId;
      }
      // Because of short-circuit evaluation, CanReadComment runs only for non-managers. It
      // receives the instance id together with the user and directory ids chosen above.
      if (isManager || commentsManager.CanReadComment(processInstanceID, idUser, idDirectory))
      {
        // This is the RSS 2.0 version
        XmlDocument xmlDoc = new XmlDocument();
        // One KeyedList serves two purposes. First it holds the version and namespace attributes
        // of the rss root; after Clear it holds the isPermaLink attribute shared by every item
        // guid.
        KeyedList attributes = new KeyedList();
        // The same URI string is used for the xmlns:wfg declaration on the root and for every
        // wfg-prefixed element added later. The two must stay identical, or the extension elements
        // would not belong to the declared namespace.
        string rssWfgNamespaceURI = "http://schemas.example/xsd/rss/schema-v1-0.xsd";
        attributes.Add("version", "2.0");
        attributes.Add("xmlns:wfg", rssWfgNamespaceURI);
        // The document itself is passed as the parent, so rss becomes the root element. channel is
        // then added under rss, and every later element goes under channel or under an item.
        XmlNode rssNode = Helper.AddXmlElement(xmlDoc, xmlDoc, "rss", String.Empty, attributes);
        XmlNode channelNode = Helper.AddXmlElement(xmlDoc, rssNode, "channel", String.Empty, null);
        // The feed title is the CommentsPagesShowRssTitle label formatted with the process
        // instance name read in step 1.
        Helper.AddXmlElement(xmlDoc, channelNode, "title", string.Format(pageController.GetLabel("CommentsPagesShowRssTitle"), processName), null);
        Helper.AddXmlElement(xmlDoc, channelNode, "description", pageController.GetLabel("CommentsPagesShowRssDescription"), null);
        // The channel links back to the portal form of this instance with EXPAND_COMMENTS=Y, so
        // the comments panel opens expanded. Delegator, SORT_BY and SORT_ORDER are appended only
        // when present in the request, but the appended values are the normalized ones. Example: a
        // request with SORT_ORDER=xyz produces a link whose SORT_ORDER is the configured default
        // order.
        Helper.AddXmlElement(xmlDoc, channelNode, "link", pageController.PortalUrl + @"?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&QUERY_FROM=REQUEST_QUICK_SEARCH&ID_PROCESS_INST=" + processInstanceID.ToString() + @"&EXPAND_COMMENTS=Y" + (delegatorUserID != -1 ? "&ID_USER_DELEGATOR=" + delegatorUserID.ToString() : string.Empty) + (!string.IsNullOrEmpty(pageController.GetHttpParameter("SORT_BY")) ? "&SORT_BY=" + sortBy : string.Empty) + (!string.IsNullOrEmpty(pageController.GetHttpParameter("SORT_ORDER")) ? "&SORT_ORDER=" + sortOrder : string.Empty), null);
        // "R" is the RFC 1123 date pattern, which matches the date style RSS 2.0 uses. For a
        // DateTime it formats the value as given without converting it, so UtcNow is what makes
        // the GMT suffix true. The channel date is the time of generation, not the date of the
        // newest comment.
        Helper.AddXmlElement(xmlDoc, channelNode, "pubDate", System.DateTime.UtcNow.ToString(@"R"), null);
        Helper.AddXmlElement(xmlDoc, channelNode, "language", Helper.GetUserLanguage(pageController, false), null);
        // These extension elements in the wfg namespace carry data a plain RSS reader ignores: the
        // user's time zone identifier and display name, the instance id and the delegator id. The
        // delegator id is written with an empty value when there is no delegator.
        Helper.AddXmlElement(xmlDoc, channelNode, "wfg", "userTimeZoneId", rssWfgNamespaceURI, pageController.CurrentUserTimeZone.Identifier.ToString(), null);
        Helper.AddXmlElement(xmlDoc, channelNode, "wfg", "userTimeZoneName", rssWfgNamespaceURI, pageController.CurrentUserTimeZone.DisplayName, null);
        Helper.AddXmlElement(xmlDoc, channelNode, "wfg", "processInstanceId", rssWfgNamespaceURI, processInstanceID.ToString(), null);
        Helper.AddXmlElement(xmlDoc, channelNode, "wfg", "delegatorUserId", rssWfgNamespaceURI, delegatorUserID != -1 ? delegatorUserID.ToString() : string.Empty, null);
        // Clear is required before reuse. Without it, the version and xmlns attributes meant for
        // the root would also be added to each guid.
        attributes.Clear();
        attributes.Add("isPermaLink", "false");
        // The comments are requested with the normalized sort, so the feed order matches the order
        // ShowList shows for the same parameters.
        DataSet comments = commentsManager.Comments(processInstanceID, sortBy, sortOrder);
        foreach (DataRow commentRow in comments.Tables["WFPROCESS_INST_COMMENT"].Rows)
        {
          XmlNode itemRow = Helper.AddXmlElement(xmlDoc, channelNode, "item", string.Empty, null);
          // The guid is "<instance id>-<comment number>": instance 1520 and comment 3 give
          // "1520-3". It identifies the comment but is not a URL, hence isPermaLink=false.
          Helper.AddXmlElement(xmlDoc, itemRow, "guid", processInstanceID.ToString() + "-" + commentRow["NUM_COMMENT"], attributes);
          // DATE_POST is formatted with "R" without conversion. Comments stored by Save hold
          // UtcNow in this column, which keeps the GMT suffix consistent with the value.
          Helper.AddXmlElement(xmlDoc, itemRow, "pubDate", Convert.ToDateTime(commentRow["DATE_POST"]).ToString(@"R"), null);
          // The author text is the FullNamePattern label formatted with the first name as argument
          // 0 and the last name as argument 1. Save and the HTML lists use the same pattern.
          Helper.AddXmlElement(xmlDoc, itemRow, "author", string.Format(pageController.GetLabel("FullNamePattern"), commentRow["AUTHOR_FIRSTNAME"].ToString(), commentRow["AUTHOR_LASTNAME"].ToString()), null);
          // The item title is the message shortened by Ellipses with a limit of 30, while the
          // description carries the full text. Item titles here carry no instance name because the
          // channel title already names the instance.
          Helper.AddXmlElement(xmlDoc, itemRow, "title", Selnotec.My.Text.StringsHelper.Ellipses(commentRow["MESSAGE"].ToString(), 30), null);
          Helper.AddXmlElement(xmlDoc, itemRow, "description", commentRow["MESSAGE"].ToString(), null);
          // Every item links to the same instance form as the channel. No per-comment anchor is
          // added, so readers land on the whole comment panel.
          Helper.AddXmlElement(xmlDoc, itemRow, "link", pageController.PortalUrl + @"?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&QUERY_FROM=REQUEST_QUICK_SEARCH&ID_PROCESS_INST=" + processInstanceID.ToString() + @"&EXPAND_COMMENTS=Y" + (delegatorUserID != -1 ? "&ID_USER_DELEGATOR=" + delegatorUserID.ToString() : string.Empty) + (!string.IsNullOrEmpty(pageController.GetHttpParameter("SORT_BY")) ? "&SORT_BY=" + sortBy : string.Empty) + (!string.IsNullOrEmpty(pageController.GetHttpParameter("SORT_ORDER")) ? "&SORT_ORDER=" + sortOrder : string.Empty), null);
          // wfg:number repeats the comment number and wfg:authorUserId gives the author's user id.
          // A client can therefore match items to comments without parsing the guid.
          Helper.AddXmlElement(xmlDoc, itemRow, "wfg", "number", rssWfgNamespaceURI, commentRow["NUM_COMMENT"].ToString(), null);
          Helper.AddXmlElement(xmlDoc, itemRow, "wfg", "authorUserId", rssWfgNamespaceURI, commentRow["ID_USER_AUTHOR"].ToString(), null);
        }
        // Once their values are copied into the XML the rows are no longer needed, so the dataset
        // is released before the document is written.
        comments.Dispose();
        pageController.Write(xmlDoc.OuterXml);
      }
      else
      {
        // The unauthorized case writes a localized sentence, not XML. A feed reader therefore
        // receives text that is not a feed.
        pageController.Write(pageController.GetLabel("CommentsPagesErrorMessageYouAreNotAuthorizeToViewCommentsRss"));
      }
    }
    /// <summary>
    /// Builds an RSS 2.0 feed of recent comments across all instances, for the signed-in or
    /// delegated user, for the welcome page. There is no instance lookup and no manager shortcut:
    /// only the user-level CanReadComment(idUser, idDirectory) decides. The query receives
    /// PortalCommentsListSize along with fixed date ordering.
    /// </summary>
    public static void ShowRssWelcome(PageController pageController)
    {
      Int32 idDirectory, idUser;
      Int32 delegatorUserID = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
      string sortBy = pageController.GetHttpParameter("SORT_BY", pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy);
      string sortOrder = pageController.GetHttpParameter("SORT_ORDER", pageController.PortalCommentsSortOrder);
      if ((sortBy.ToUpper() != "DATE_POST") && (sortBy.ToUpper() != pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME")))
      {
        sortBy = pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy;
      }
      if ((sortOrder.ToUpper() != "ASC") && (sortOrder.ToUpper() != "DESC"))
      {
        sortOrder = pageController.PortalCommentsSortOrder;
      }
      Selnotec.Workflow.Processes.Runtime.CommentsManager commentsManager;
      // The manager depends on the license. Enterprise and Evaluation editions get the plural
      // provider names and connection strings plus the distributed-source home flag. Any other
      // edition, or a null LicenseProperties, gets the single database. ShowListWelcome and
      // RefreshListWelcome repeat the same choice, so the three must change together to stay
      // consistent.
      if (pageController.LicenseProperties != null)
      {
        if (pageController.LicenseProperties.Edition == Selnotec.Web.UI.LicenseProperties.Editions.EnterpriseEdition
            || pageController.LicenseProperties.Edition == Selnotec.Web.UI.LicenseProperties.Editions.EvaluationEdition)
          commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceHome);
        else
          commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      }
      else
        commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      //
      // 1. Get the current user ID
      //
      if (!pageController.IsDelegationMode)
      {
        idUser = pageController.CurrentUserIdentity.UserId;
        idDirectory = pageController.CurrentUserIdentity.DirectoryId;
      }
      else
      {
        idUser = pageController.DelegatedUserIdentity.UserId;
        idDirectory = pageController.DelegatedUserIdentity.DirectoryId;
      }
      // Unlike ShowRss, this check involves no instance and has no administrator, manager or
      // supervisor override.
      if (commentsManager.CanReadComment(idUser, idDirectory))
      {
        // This is the RSS 2.0 version
        XmlDocument xmlDoc = new XmlDocument();
        KeyedList attributes = new KeyedList();
        string rssWfgNamespaceURI = "http://schemas.example/xsd/rss/schema-v1-0.xsd";
        attributes.Add("version", "2.0");
        attributes.Add("xmlns:wfg", rssWfgNamespaceURI);
        XmlNode rssNode = Helper.AddXmlElement(xmlDoc, xmlDoc, "rss", String.Empty, attributes);
        XmlNode channelNode = Helper.AddXmlElement(xmlDoc, rssNode, "channel", String.Empty, null);
        // The channel title uses the same label as ShowRss, but is formatted with a fixed literal
        // instead of an instance name because this feed spans instances.
        Helper.AddXmlElement(xmlDoc, channelNode, "title", string.Format(pageController.GetLabel("CommentsPagesShowRssTitle"), @"DalviVio"), null);
        Helper.AddXmlElement(xmlDoc, channelNode, "description", pageController.GetLabel("CommentsPagesShowRssDescription"), null);
        // The channel links to the portal's WELCOME query with EXPAND_COMMENTS=Y. Delegator and
        // sort parameters are added under the same rules as in ShowRss.
        Helper.AddXmlElement(xmlDoc, channelNode, "link", pageController.PortalUrl + @"?QUERY=CONTEXT&REQUEST_QUERY=WELCOME&NO_REDIR=Y&EXPAND_COMMENTS=Y" + (delegatorUserID != -1 ? "&ID_USER_DELEGATOR=" + delegatorUserID.ToString() : string.Empty) + (!string.IsNullOrEmpty(pageController.GetHttpParameter("SORT_BY")) ? "&SORT_BY=" + sortBy : string.Empty) + (!string.IsNullOrEmpty(pageController.GetHttpParameter("SORT_ORDER")) ? "&SORT_ORDER=" + sortOrder : string.Empty), null);
        Helper.AddXmlElement(xmlDoc, channelNode, "pubDate", System.DateTime.UtcNow.ToString(@"R"), null);
        Helper.AddXmlElement(xmlDoc, channelNode, "language", Helper.GetUserLanguage(pageController, false), null);
        Helper.AddXmlElement(xmlDoc, channelNode, "wfg", "userTimeZoneId", rssWfgNamespaceURI, pageController.CurrentUserTimeZone.Identifier.ToString(), null);
        Helper.AddXmlElement(xmlDoc, channelNode, "wfg", "userTimeZoneName", rssWfgNamespaceURI, pageController.CurrentUserTimeZone.DisplayName, null);
        Helper.AddXmlElement(xmlDoc, channelNode, "wfg", "delegatorUserId", rssWfgNamespaceURI, delegatorUserID != -1 ? delegatorUserID.ToString() : string.Empty, null);
        attributes.Clear();
        attributes.Add("isPermaLink", "false");
        // The query always asks for DATE_POST DESC, with the arguments 1 and
        // PortalCommentsListSize, whatever the user chose. The user's sort is applied afterwards
        // through the DataView, so it reorders only the rows this call returned. The identity
        // passed is the delegated one in delegation mode, cast to UserIdentity for this overload.
        DataSet comments = commentsManager.Comments(!pageController.IsDelegationMode ? (Selnotec.Security.UserIdentity)pageController.CurrentUserIdentity : (Selnotec.Security.UserIdentity)pageController.DelegatedUserIdentity, pageController.Settings, DateTime.MinValue, @"DATE_POST", @"DESC", 1, pageController.PortalCommentsListSize);
        //
        // Sorting
        //
        DataView dv = comments.Tables["WFPROCESS_INST_COMMENT"].DefaultView;
        // Builds the sort expression for the DataView. For the author sort, the
        // FullNameOrderPattern label is formatted again, this time with "AUTHOR_FIRSTNAME <order>"
        // and "AUTHOR_LASTNAME <order>", so both columns get the direction in the label's column
        // order. Otherwise column and direction are simply joined, for example "DATE_POST asc".
        if (sortBy == pageController.GetLabel("FullNameOrderPattern", @"FIRSTNAME", @"LASTNAME"))
          dv.Sort = pageController.GetLabel("FullNameOrderPattern", @"AUTHOR_FIRSTNAME " + sortOrder, @"AUTHOR_LASTNAME " + sortOrder);
        else
          dv.Sort = sortBy + " " + sortOrder;
        // Enumerating the DataView yields DataRowView items in the sort order set above.
        // Enumerating the table's rows directly would ignore that order.
        foreach (DataRowView commentRow in dv)
        {
          XmlNode itemRow = Helper.AddXmlElement(xmlDoc, channelNode, "item", string.Empty, null);
          // Rows here come from many instances, so the guid uses each row's own ID_PROCESS_INST
          // instead of a single instance id.
          Helper.AddXmlElement(xmlDoc, itemRow, "guid", commentRow["ID_PROCESS_INST"]?.ToString() + "-" + commentRow["NUM_COMMENT"], attributes);
          Helper.AddXmlElement(xmlDoc, itemRow, "pubDate", Convert.ToDateTime(commentRow["DATE_POST"]).ToString(@"R"), null);
          Helper.AddXmlElement(xmlDoc, itemRow, "author", string.Format(pageController.GetLabel("FullNamePattern"), commentRow["AUTHOR_FIRSTNAME"].ToString(), commentRow["AUTHOR_LASTNAME"].ToString()), null);
          // Titles here start with the instance name, then " - ", then the message shortened with
          // a limit of 20, so readers can tell instances apart within one feed.
          Helper.AddXmlElement(xmlDoc, itemRow, "title", commentRow["PROCESS_INST_NAME"] + " - " + Selnotec.My.Text.StringsHelper.Ellipses(commentRow["MESSAGE"].ToString(), 20), null);
          Helper.AddXmlElement(xmlDoc, itemRow, "description", commentRow["MESSAGE"].ToString(), null);
          // Each item links to the form of its own instance, with the same delegator and sort
          // suffix as the channel link.
          Helper.AddXmlElement(xmlDoc, itemRow, "link", pageController.PortalUrl + @"?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&QUERY_FROM=REQUEST_QUICK_SEARCH&ID_PROCESS_INST=" + commentRow["ID_PROCESS_INST"]?.ToString() + @"&EXPAND_COMMENTS=Y" + (delegatorUserID != -1 ? "&ID_USER_DELEGATOR=" + delegatorUserID.ToString() : string.Empty) + (!string.IsNullOrEmpty(pageController.GetHttpParameter("SORT_BY")) ? "&SORT_BY=" + sortBy : string.Empty) + (!string.IsNullOrEmpty(pageController.GetHttpParameter("SORT_ORDER")) ? "&SORT_ORDER=" + sortOrder : string.Empty), null);
          Helper.AddXmlElement(xmlDoc, itemRow, "wfg", "number", rssWfgNamespaceURI, commentRow["NUM_COMMENT"].ToString(), null);
          // wfg:processInstanceId is written on every item here, whereas the instance feed writes
          // it once on the channel.
          Helper.AddXmlElement(xmlDoc, itemRow, "wfg", "processInstanceId", rssWfgNamespaceURI, commentRow["ID_PROCESS_INST"].ToString(), null);
          Helper.AddXmlElement(xmlDoc, itemRow, "wfg", "authorUserId", rssWfgNamespaceURI, commentRow["ID_USER_AUTHOR"].ToString(), null);
        }
        // The view is disposed before the dataset that owns its table.
        dv.Dispose();
        comments.Dispose();
        pageController.Write(xmlDoc.OuterXml);
      }
      else
      {
        pageController.Write(pageController.GetLabel("CommentsPagesErrorMessageYouAreNotAuthorizeToViewCommentsRss"));
      }
    }
    /// <summary>
    /// AJAX endpoint called by postComment. It stores the MESSAGE parameter as a new comment on an
    /// open instance and answers "number,time,full name"; refusals and exceptions answer with a
    /// message instead. The browser treats a 200 reply that splits into exactly three
    /// comma-separated parts as success, so that format must be kept.
    /// </summary>
    public static void Save(PageController pageController)
    {
      string output;
      Int32 idProcess;
      Int32 idDirectory, idUser;
      bool isManager, isOpen;
      // Starts as null so the catch block can tell whether a dataset is still open.
      DataSet comment = null;
      Int32 processInstanceID = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
      // The message is stored as received. ShowList and RefreshList HTML-encode it when they
      // render it.
      string message = pageController.GetHttpParameter("MESSAGE");
      Selnotec.Workflow.Processes.Runtime.CommentsManager commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      //
      // 1. Get process instance info
      //
      DataSet processInstInfo = commentsManager.GetProcessInstInfo(processInstanceID);
      if (processInstInfo.Tables["WFPROCESS_INST"].Rows.Count > 0)
      {
        idProcess = Convert.ToInt32(processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["ID_PROCESS"]);
        // isOpen is true only when ID_STATE is exactly "open". Any other state, or a different
        // casing, counts as closed.
        isOpen = processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["ID_STATE"].ToString() == "open";
      }
      else
      {
        pageController.Write(string.Format(pageController.GetLabel("CommentsPagesErrorMessageTheRequestDoesNotExists"), processInstanceID));
        processInstInfo.Dispose();
        return;
      }
      processInstInfo.Dispose();
      // Posting on a closed instance is refused with a dedicated message before any rights check.
      if (!isOpen)
      {
        pageController.Write(pageController.GetLabel("CommentsPagesErrorMessageClosedRequestCommentsPostingNotAllowed"));
        return;
      }
      //
      // 2. Check user membership
      //
      if (!pageController.IsDelegationMode)
      {
        isManager = pageController.CurrentUserIdentity.IsAdministrator ||
                    pageController.CurrentUserIdentity.IsMemberOfProcessManager(idProcess) ||
                    pageController.CurrentUserIdentity.IsMemberOfProcessSupervisor(idProcess);
        idUser = pageController.CurrentUserIdentity.UserId;
        idDirectory = pageController.CurrentUserIdentity.DirectoryId;
      }
      else
      {
        isManager = pageController.DelegatedUserIdentity.IsAdministrator ||
                    pageController.DelegatedUserIdentity.IsMemberOfProcessManager(idProcess) ||
                    pageController.DelegatedUserIdentity.IsMemberOfProcessSupervisor(idProcess);
        idUser = pageController.DelegatedUserIdentity.UserId;
        idDirectory = pageController.DelegatedUserIdentity.DirectoryId;
      }
      // Managers always have write rights; other users only when CanWriteComment allows it for
      // this instance.
      bool canWriteComment = isManager || commentsManager.CanWriteComment(processInstanceID, idUser, idDirectory);
      try
      {
        //
        // 3. If authorized, store the new comment
        //
        if (canWriteComment)
        {
          // Comment(-1, -1) is called to obtain a WFPROCESS_INST_COMMENT table whose schema NewRow
          // can copy. The new comment is built as a row of that table and added to it.
          comment = commentsManager.Comment(-1, -1);
          DataRow newCommentRow = comment.Tables["WFPROCESS_INST_COMMENT"].NewRow();
          newCommentRow["ID_PROCESS_INST"] = processInstanceID;
          // CommentNewIdentifier supplies the number before insertion, and it becomes NUM_COMMENT.
          // It is also sent back to the browser, where it forms the row id
          // CommentsListRow-<number> and the argument of later delete requests.
          Int32 newIdentifier = commentsManager.CommentNewIdentifier(processInstanceID);
          newCommentRow["NUM_COMMENT"] = newIdentifier;
          // The stored author is the signed-in user's id, even in delegation mode. The rights
          // above, however, were computed from the delegated identity.
          newCommentRow["ID_USER_AUTHOR"] = pageController.CurrentUserIdentity.UserId;
          // A single UtcNow value is both stored and echoed, so the time the browser shows matches
          // the stored DATE_POST.
          DateTime currentDate = System.DateTime.UtcNow;
          newCommentRow["DATE_POST"] = currentDate;
          newCommentRow["MESSAGE"] = message;
          comment.Tables["WFPROCESS_INST_COMMENT"].Rows.Add(newCommentRow);
          // UpdateComment receives the whole dataset, including the row added above.
          commentsManager.UpdateComment(comment);
          // Nulled after disposal so the conditional dispose in the catch block skips it.
          comment.Dispose();
          comment = null;
          // The success reply looks like "4,14:05,<full name>". It holds the new number, the post
          // time converted by FormatUtcToLocal with the short time pattern, and the signed-in
          // user's name through FullNamePattern. postComment splits it on commas and passes the
          // three parts to addCommentToList.
          output = newIdentifier.ToString() +
                   @"," + pageController.FormatUtcToLocal(currentDate, pageController.DateTimeFormat.ShortTimePattern) +
                   @"," + string.Format(pageController.GetLabel("FullNamePattern"), pageController.CurrentUserIdentity.Firstname, pageController.CurrentUserIdentity.Lastname);
        }
        else
        {
          output = pageController.GetLabel("CommentsPagesErrorMessageYouAreNotAuthorizeToPostNewComments");
        }
      }
      catch (Exception e)
      {
        // Any exception raised while storing is reported by its message. The browser receives it
        // in the same way as a refusal message.
        output = e.Message;
        comment?.Dispose();
      }
      pageController.Write(output, true);
    }
    /// <summary>
    /// AJAX endpoint called by deleteComment. It removes comment NUM_COMMENT from an open instance
    /// and answers the literal "true", which the browser compares exactly; every other reply is a
    /// message shown in an alert.
    /// </summary>
    public static void Delete(PageController pageController)
    {
      string output;
      Int32 idProcess;
      Int32 idDirectory, idUser;
      bool isManager, isOpen;
      DataSet comment = null;
      Int32 processInstanceID = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
      // When NUM_COMMENT falls back to its -1 default, the value is passed to Comment. If no row
      // comes back, the not-found message is formatted with it.
      Int32 commentIdentifier = pageController.GetInt32HttpParameter("NUM_COMMENT", -1);
      Selnotec.Workflow.Processes.Runtime.CommentsManager commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      //
      // 1. Get process instance info
      //
      DataSet processInstInfo = commentsManager.GetProcessInstInfo(processInstanceID);
      if (processInstInfo.Tables["WFPROCESS_INST"].Rows.Count > 0)
      {
        idProcess = Convert.ToInt32(processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["ID_PROCESS"]);
        isOpen = processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["ID_STATE"].ToString() == "open";
      }
      else
      {
        pageController.Write(string.Format(pageController.GetLabel("CommentsPagesErrorMessageTheRequestDoesNotExists"), processInstanceID));
        processInstInfo.Dispose();
        return;
      }
      processInstInfo.Dispose();
      // Deletion on a closed instance is refused before any rights check.
      if (!isOpen)
      {
        pageController.Write(pageController.GetLabel("CommentsPagesErrorMessageClosedRequestCommentsDeletionNotAllowed"));
        return;
      }
      //
      // 2. Check user membership
      //
      if (!pageController.IsDelegationMode)
      {
        isManager = pageController.CurrentUserIdentity.IsAdministrator ||
                    pageController.CurrentUserIdentity.IsMemberOfProcessManager(idProcess) ||
                    pageController.CurrentUserIdentity.IsMemberOfProcessSupervisor(idProcess);
        idUser = pageController.CurrentUserIdentity.UserId;
        idDirectory = pageController.CurrentUserIdentity.DirectoryId;
      }
      else
      {
        isManager = pageController.DelegatedUserIdentity.IsAdministrator ||
                    pageController.DelegatedUserIdentity.IsMemberOfProcessManager(idProcess) ||
                    pageController.DelegatedUserIdentity.IsMemberOfProcessSupervisor(idProcess);
        idUser = pageController.DelegatedUserIdentity.UserId;
        idDirectory = pageController.DelegatedUserIdentity.DirectoryId;
      }
      // The general write right is required before ownership is considered. A user who may not
      // write cannot delete even their own comments.
      bool canWriteComment = isManager || commentsManager.CanWriteComment(processInstanceID, idUser, idDirectory);
      try
      {
        //
        // 3. If authorized, delete the comment
        //
        if (canWriteComment)
        {
          // The comment is loaded only to learn its author; the deletion itself is a separate call
          // by instance and number.
          comment = commentsManager.Comment(processInstanceID, commentIdentifier);
          if (comment.Tables["WFPROCESS_INST_COMMENT"].Rows.Count > 0)
          {
            Int32 authorUserId = Convert.ToInt32(comment.Tables["WFPROCESS_INST_COMMENT"].Rows[0]["ID_USER_AUTHOR"]);
            comment.Dispose();
            comment = null;
            // Managers may delete any comment; other users only comments whose author is the
            // signed-in user. Example: in delegation mode, a non-manager with write rights can
            // delete comments they posted, which Save stored under the signed-in id, but not
            // comments by the delegated user.
            if (isManager || authorUserId == pageController.CurrentUserIdentity.UserId)
            {
              commentsManager.DeleteComment(processInstanceID, commentIdentifier);
              // Must stay exactly "true", because deleteComment removes the row from the page only
              // on this reply.
              output = "true";
            }
            else
            {
              output = pageController.GetLabel("CommentsPagesErrorMessageYouAreNotAuthorizeToDeleteThisComment");
            }
          }
          else
          {
            comment.Dispose();
            comment = null;
            // When no row exists for that number, the message label receives the requested number.
            output = string.Format(pageController.GetLabel("CommentsPagesErrorMessageTheCommentDoesNotExists"), commentIdentifier);
          }
        }
        else
        {
          output = pageController.GetLabel("CommentsPagesErrorMessageYouAreNotAuthorizeToDeleteComments");
        }
      }
      catch (Exception e)
      {
        output = e.Message;
        comment?.Dispose();
      }
      pageController.Write(output, true);
    }
    /// <summary>
    /// Writes a script element defining the browser functions the per-instance panel uses: opening,
    /// closing and sizing it, posting and deleting comments, refreshing and sorting the list, and
    /// periodic refresh. Instance id, delegator id, labels and the script path are fixed into the
    /// text at render time. ShowList writes this script itself in popup mode. The script relies on
    /// jQuery ($) and a $.confirm function on the page.
    /// </summary>
    public static void ShowListJavaScripts(PageController pageController)
    {
      Int32 processInstanceID = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
      Int32 delegatorUserID = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
      // SHOW_POPUP counts as set only for the exact value "Y".
      bool showPopup = pageController.GetHttpParameter("SHOW_POPUP", "N") == "Y";
      // EXPAND_COMMENTS defaults to Y or N from the portal setting, so the initial state follows
      // configuration unless the URL overrides it. ShowList applies the same rule, which keeps the
      // script and the markup in agreement.
      bool expandComments = pageController.GetHttpParameter("EXPAND_COMMENTS", pageController.PortalCommentsExpandView ? "Y" : "N") == "Y";
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("$(document).ready(function(){");
      // On page load, the popup focuses the message field, and an expanded panel is sized first
      // and then focused. A collapsed panel needs neither.
      if (showPopup)
      {
        pageController.Write("  setMessageFieldFocus();");
      }
      else if (expandComments)
      {
        pageController.Write("  resizeCommentsView();");
        pageController.Write("  setMessageFieldFocus();");
      }
      // PortalCommentsRefreshFrequency becomes the setInterval delay, which browsers read in
      // milliseconds. For example, 30000 refreshes every 30 seconds; 0 or less means polling is
      // never started.
      if (pageController.PortalCommentsRefreshFrequency > 0)
      {
        pageController.Write("  autoRefreshCommentsList();");
      }
      pageController.Write("});");
      // The resize, show and hide functions are left out in popup mode, because ShowList writes no
      // collapsible tab there.
      if (!showPopup)
      {
        // Resizing happens only while the panel element exists on the page.
        pageController.Write("window.onresize = function() {");
        pageController.Write("  if (document.getElementById('CommentsViewOpened') != null) {");
        pageController.Write("    resizeCommentsView();");
        pageController.Write("  }");
        pageController.Write("};");
        // resizeCommentsView takes the viewport height from whichever property the browser offers,
        // or the body scroll height when that is larger. It sets the panel to that height, and the
        // list body to 190 pixels less when the message box exists, or 49 less otherwise. Example:
        // an 800-pixel viewport with shorter content gives an 800-pixel panel and a 610-pixel list
        // with the input box.
        pageController.Write("function resizeCommentsView() {");
        pageController.Write("  var myHeight = 0;");
        pageController.Write("  if (typeof(window.innerHeight) == 'number') {");
        pageController.Write("    //Non-IE");
        pageController.Write("    myHeight = window.innerHeight;");
        pageController.Write("  } else if (document.documentElement && document.documentElement.clientHeight) {");
        pageController.Write("    //IE 6+ in 'standards compliant mode'");
        pageController.Write("    myHeight = document.documentElement.clientHeight;");
        pageController.Write("  } else if (document.body && document.body.clientHeight) {");
        pageController.Write("    //IE 4 compatible");
        pageController.Write("    myHeight = document.body.clientHeight;");
        pageController.Write("  }");
        pageController.Write("  if (document.body.scrollHeight > myHeight) {");
        // This browser test runs on the server against the request's browser capabilities. The
        // emitted line therefore differs per browser (scroll height alone, or plus 12 pixels)
        // rather than being decided in the script.
        if (!string.IsNullOrEmpty(pageController.Request.Browser.Browser) && pageController.Request.Browser.Browser.Contains("Safari"))
          pageController.Write("    myHeight = document.body.scrollHeight;");
        else
          pageController.Write("    myHeight = document.body.scrollHeight+12;");
        pageController.Write("  }");
        pageController.Write("  $('#CommentsViewOpened').css('height', myHeight);");
        pageController.Write("  if (document.getElementById('txtMessage') != null) {");
        pageController.Write("    $('#CommentsListBody').css('height', myHeight-190);");
        pageController.Write("  }");
        pageController.Write("  else {");
        pageController.Write("    $('#CommentsListBody').css('height', myHeight-49);");
        pageController.Write("  }");
        pageController.Write("}");
        // showCommentsView first checks for a panel still carrying the Hidden class. Such a panel
        // is hidden by jQuery and given the RightAlign class, so that show("slow") can animate it
        // in. The hidden field CommentsListExpandView then records the open state as Y.
        pageController.Write("function showCommentsView() {");
        pageController.Write("  if (document.getElementById('CommentsViewOpened').className == 'CommentsViewOpenedHidden') {");
        pageController.Write("    $(\"#CommentsViewOpened\").hide();");
        pageController.Write("    document.getElementById('CommentsViewOpened').className = 'CommentsViewOpenedRightAlign';");
        pageController.Write("  }");
        pageController.Write("  resizeCommentsView();");
        pageController.Write("  $(\"#CommentsViewOpened\").show(\"slow\", setMessageFieldFocus);");
        pageController.Write("  document.getElementById('CommentsListExpandView').value = 'Y';");
        pageController.Write("}");
        // hideCommentsView animates the panel out and records N in the same hidden field.
        pageController.Write("function hideCommentsView() {");
        pageController.Write("  $(\"#CommentsViewOpened\").hide(\"slow\");");
        pageController.Write("  document.getElementById('CommentsListExpandView').value = 'N';");
        pageController.Write("}");
      }
      pageController.Write("function setMessageFieldFocus() {");
      pageController.Write("  if (document.getElementById('txtMessage') != null) {");
      pageController.Write("    document.getElementById('txtMessage').focus();");
      pageController.Write("  }");
      pageController.Write("}");
      // ShowCommentsJSDeleteConfirm asks for confirmation through $.confirm with a localized
      // message and title, and calls deleteComment only when the user confirms. Labels pass
      // through FormatUnicodeStringToHexa before they are placed inside quoted script strings.
      pageController.Write("function ShowCommentsJSDeleteConfirm(aNumComment){");
      pageController.Write("      $.confirm(");
      pageController.Write("          '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSDeleteConfirmation")) + " ' , ");
      pageController.Write("          \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleConfirmDeletion")) + "\", ");
      pageController.Write("          function(){ ");
      pageController.Write("              deleteComment( aNumComment);");
      pageController.Write("          },");
      pageController.Write("          function(){ } ");
      pageController.Write("      ); ");
      pageController.Write("}");
      // addCommentToList appends a row shaped like the server-rendered ones. Its id
      // CommentsListRow-<number> lets removeCommentFromList find it later. The function then
      // updates the open and closed counters and scrolls to the bottom.
      pageController.Write("function addCommentToList(aNumComment, aDate, aName, aMessage) {");
      pageController.Write("  var spanName = '<strong><span class=Text>' + aName + '</span></strong>';");
      pageController.Write("  var spanDate = '<strong><span class=Text>' + aDate + '</span></strong>';");
      // A locally added row always gets the delete icon. This matches the server rule that authors
      // with write rights may delete their own comments.
      pageController.Write("  var imgDelete = '<a href=\"javascript:ShowCommentsJSDeleteConfirm(' + aNumComment+ ')\"><img alt =\"\" border=\"0\" title=\"" + pageController.GetLabel("CommentsPagesShowListJSDeleteToolTip") + "\" src=\"" + pageController.ImagesFolderPath + "garbage.png\" /></a>';");
      pageController.Write("  var td3 = document.createElement('TD');");
      pageController.Write("  td3.className = 'CellHeader';");
      pageController.Write("  td3.innerHTML=spanDate + '&nbsp;&ndash;&nbsp;' + spanName + '&nbsp;&nbsp;&nbsp;&nbsp;' + imgDelete;");
      // Line breaks typed in the textarea become <br/>, as in the server rendering.
      pageController.Write("  var spanMessage = '<span class=Text>' + aMessage.replace(/\\n/g, '<br/>') + '</span>';");
      pageController.Write("  var td2 = document.createElement('TD');");
      pageController.Write("  td2.className = 'CellMessage';");
      pageController.Write("  td2.innerHTML=spanMessage;");
      pageController.Write("  var subTable = document.createElement('TABLE');");
      pageController.Write("  subTable.className = 'Comment';");
      pageController.Write("  subTable.cellPadding = 0;");
      pageController.Write("  subTable.cellSpacing = 0;");
      pageController.Write("  var tr3 = subTable.insertRow(0);");
      pageController.Write("  tr3.className = 'Row';");
      pageController.Write("  tr3.appendChild(td3);");
      pageController.Write("  var tr2 = subTable.insertRow(1);");
      pageController.Write("  tr2.className = 'Row';");
      pageController.Write("  tr2.appendChild(td2);");
      pageController.Write("  var td1 = document.createElement('TD');");
      pageController.Write("  td1.className = 'ListCell';");
      pageController.Write("  td1.appendChild(subTable);");
      pageController.Write("  var mainTable = document.getElementById('CommentsList');");
      // The empty check runs before the new row is inserted. With no rows, the list body is
      // unhidden, the counter (then holding the "No" label) is set to '0' so the increment below
      // can parse it, and the singular label is chosen. Example: a first comment turns '0' into 1,
      // labelled as one comment.
      pageController.Write("  if (mainTable.rows.length == 0) {");
      pageController.Write("    if (document.getElementById('CommentsListBody').className.indexOf('Hidden') >= 0)");
      pageController.Write("    {");
      pageController.Write("      document.getElementById('CommentsListBody').className = document.getElementById('CommentsListBody').className.replace('Hidden', '');");
      pageController.Write("    }");
      pageController.Write("    document.getElementById('NbTotalCommentsOpened').innerHTML = '0';");
      pageController.Write("    document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSComment")) + "';");
      pageController.Write("  }");
      // A list that already had rows gets the plural label, since it will hold at least two after
      // insertion.
      pageController.Write("  else {");
      pageController.Write("    document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSComments")) + "';");
      pageController.Write("  }");
      pageController.Write("  var tr1 = mainTable.insertRow(mainTable.rows.length);");
      pageController.Write("  tr1.className = 'ListRow';");
      pageController.Write("  tr1.id = 'CommentsListRow-' + aNumComment;");
      pageController.Write("  tr1.setAttribute('name', 'CommentsListRow-' + aNumComment);");
      pageController.Write("  tr1.className = 'ListRow';");
      pageController.Write("  tr1.appendChild(td1);");
      // parseInt with radix 0 parses as decimal, so "4" becomes 5 after the increment.
      pageController.Write("  document.getElementById('NbTotalCommentsOpened').innerHTML = parseInt(document.getElementById('NbTotalCommentsOpened').innerHTML, 0)+1;");
      // The collapsed tab exists only outside popup mode, hence the null check. When present, it
      // mirrors the open counter and its label.
      pageController.Write("  if (document.getElementById('NbTotalCommentsClosed') != null) {");
      pageController.Write("    document.getElementById('NbTotalCommentsClosed').innerHTML = document.getElementById('NbTotalCommentsOpened').innerHTML;");
      pageController.Write("    document.getElementById('NbTotalCommentsClosedDesc').innerHTML = document.getElementById('NbTotalCommentsOpenedDesc').innerHTML;");
      pageController.Write("  }");
      pageController.Write("  document.getElementById('CommentsListBody').scrollTop=document.getElementById('CommentsListBody').scrollHeight;");
      pageController.Write("}");
      // postComment sends the URL-encoded textarea content with QUERY=SAVE_COMMENT to the page
      // script path, along with the instance and delegator ids fixed at render time (-1 when there
      // is no delegator). A 200 reply with three comma parts adds the row and clears the textarea.
      // Any other 200 reply is shown in an alert; other statuses show a generic server error.
      pageController.Write("function postComment() {");
      pageController.Write("\tvar xmlhttp;");
      pageController.Write("\tif (window.XMLHttpRequest)");
      pageController.Write("\t{");
      pageController.Write("\t  // code for IE7+, Firefox, Chrome, Opera, Safari");
      pageController.Write("\t  xmlhttp=new XMLHttpRequest();");
      pageController.Write("\t}");
      pageController.Write("\telse");
      pageController.Write("\t{");
      pageController.Write("\t  // code for IE6, IE5");
      pageController.Write("\t  xmlhttp=new ActiveXObject(\"Microsoft.XMLHTTP\");");
      pageController.Write("\t}");
      pageController.Write("\txmlhttp.onreadystatechange=function()");
      pageController.Write("\t{");
      pageController.Write("\t  if (xmlhttp.readyState == 4)");
      pageController.Write("\t  {");
      pageController.Write("\t    document.getElementById('AjaxLoaderIndicator').className = 'AjaxLoaderHidden';");
      pageController.Write("\t    if (xmlhttp.status == 200)");
      pageController.Write("\t    {");
      pageController.Write("\t      if (xmlhttp.responseText != '' && xmlhttp.responseText.split(',').length == 3)");
      pageController.Write("        {");
      // The displayed message is the browser's own textarea value, not text returned by the
      // server. The server rendering replaces it at the next refresh.
      pageController.Write("          addCommentToList(xmlhttp.responseText.split(',')[0], xmlhttp.responseText.split(',')[1], xmlhttp.responseText.split(',')[2], document.getElementById('txtMessage').value);");
      pageController.Write("\t        document.getElementById('txtMessage').value='';");
      pageController.Write("        }");
      pageController.Write("\t      else");
      pageController.Write("        {");
      pageController.Write("          alert( ");
      pageController.Write("              xmlhttp.responseText , ");
      pageController.Write("              \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
      pageController.Write("          );");
      pageController.Write("        }");
      pageController.Write("      }");
      pageController.Write("      else");
      pageController.Write("      {");
      pageController.Write("        alert( ");
      pageController.Write("            \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesErrorMessageServerErrorWhilePostingNewComment")) + "\", ");
      pageController.Write("            \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
      pageController.Write("        );");
      pageController.Write("      }");
      pageController.Write("\t  }");
      pageController.Write("\t}");
      pageController.Write("\txmlhttp.open(\"POST\",\"" + pageController.ScriptPath + "\",true);");
      pageController.Write("\txmlhttp.setRequestHeader(\"Content-Type\", \"application/x-www-form-urlencoded\");");
      pageController.Write("\txmlhttp.send(\"QUERY=SAVE_COMMENT&ID_PROCESS_INST=" + processInstanceID.ToString() + "&ID_USER_DELEGATOR=" + delegatorUserID.ToString() + "&MESSAGE=\" + encodeURIComponent(document.getElementById('txtMessage').value));");
      // Before the reply arrives, the error indicator is hidden and the loader shown. The callback
      // hides the loader once readyState reaches 4, whatever the status.
      pageController.Write("\tdocument.getElementById('AjaxErrorIndicator').className = 'AjaxLoaderHidden';");
      pageController.Write("\tdocument.getElementById('AjaxLoaderIndicator').className = 'AjaxLoader';");
      pageController.Write("}");
      // removeCommentFromList deletes the row by id and recounts. With no rows left, the list body
      // gets the Hidden suffix and the counter the "No" label; otherwise the counter is
      // decremented. The label follows the remaining row count: none, one, or more.
      pageController.Write("function removeCommentFromList(aNumComment) {");
      pageController.Write("  var mainTable = document.getElementById('CommentsList');");
      pageController.Write("  var tr = document.getElementById('CommentsListRow-' + aNumComment);");
      pageController.Write("  tr.parentNode.removeChild(tr);");
      pageController.Write("  if (mainTable.rows.length == 0) {");
      pageController.Write("    if (document.getElementById('CommentsListBody').className.indexOf('Hidden') == -1)");
      pageController.Write("    {");
      pageController.Write("      document.getElementById('CommentsListBody').className = document.getElementById('CommentsListBody').className + 'Hidden';");
      pageController.Write("    }");
      pageController.Write("    document.getElementById('NbTotalCommentsOpened').innerHTML = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSNo")) + "';");
      pageController.Write("  }");
      pageController.Write("  else {");
      pageController.Write("    document.getElementById('NbTotalCommentsOpened').innerHTML = parseInt(document.getElementById('NbTotalCommentsOpened').innerHTML, 0)-1;");
      pageController.Write("  }");
      pageController.Write("  if (mainTable.rows.length == 0) {");
      pageController.Write("    document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSNoComments")) + "';");
      pageController.Write("  }");
      pageController.Write("  else if (mainTable.rows.length == 1) {");
      pageController.Write("    document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSComment")) + "';");
      pageController.Write("  }");
      pageController.Write("  else {");
      pageController.Write("    document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSComments")) + "';");
      pageController.Write("  }");
      pageController.Write("  if (document.getElementById('NbTotalCommentsClosed') != null) {");
      pageController.Write("    document.getElementById('NbTotalCommentsClosed').innerHTML = document.getElementById('NbTotalCommentsOpened').innerHTML;");
      pageController.Write("    document.getElementById('NbTotalCommentsClosedDesc').innerHTML = document.getElementById('NbTotalCommentsOpenedDesc').innerHTML;");
      // The closed tab goes back to the plain Link class when no NewCommentBlueDot markers remain
      // in the list, and keeps LinkNew otherwise.
      pageController.Write("    if (document.getElementsByName('NewCommentBlueDot').length == 0) {");
      pageController.Write("      $('#NbTotalCommentsClosed').parent().attr('class', 'Link');");
      pageController.Write("    }");
      pageController.Write("    else {");
      pageController.Write("      $('#NbTotalCommentsClosed').parent().attr('class', 'LinkNew');");
      pageController.Write("    }");
      pageController.Write("  }");
      pageController.Write("}");
      // deleteComment posts QUERY=DELETE_COMMENT with the comment number. It removes the row only
      // when the reply is exactly "true". Other 200 replies are shown as a message; other statuses
      // as a server error.
      pageController.Write("function deleteComment(numComment) {");
      pageController.Write("\tvar xmlhttp;");
      pageController.Write("\tif (window.XMLHttpRequest)");
      pageController.Write("\t{");
      pageController.Write("\t  // code for IE7+, Firefox, Chrome, Opera, Safari");
      pageController.Write("\t  xmlhttp=new XMLHttpRequest();");
      pageController.Write("\t}");
      pageController.Write("\telse");
      pageController.Write("\t{");
      pageController.Write("\t  // code for IE6, IE5");
      pageController.Write("\t  xmlhttp=new ActiveXObject(\"Microsoft.XMLHTTP\");");
      pageController.Write("\t}");
      pageController.Write("\txmlhttp.onreadystatechange=function()");
      pageController.Write("\t{");
      pageController.Write("\t  if (xmlhttp.readyState == 4)");
      pageController.Write("\t  {");
      pageController.Write("\t    document.getElementById('AjaxLoaderIndicator').className = 'AjaxLoaderHidden';");
      pageController.Write("\t    if (xmlhttp.status == 200)");
      pageController.Write("\t    {");
      pageController.Write("\t      if (xmlhttp.responseText == 'true')");
      pageController.Write("        {");
      pageController.Write("          removeCommentFromList(numComment);");
      pageController.Write("        }");
      pageController.Write("\t      else");
      pageController.Write("        {");
      pageController.Write("          alert( ");
      pageController.Write("              xmlhttp.responseText , ");
      pageController.Write("              \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleMessage")) + "\"  ");
      pageController.Write("          );");
      pageController.Write("        }");
      pageController.Write("      }");
      pageController.Write("\t    else");
      pageController.Write("      {");
      pageController.Write("          alert( ");
      pageController.Write("              \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesErrorMessageServerErrorWhileDeletingCommentPart1")) + "' + numComment + '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesErrorMessageServerErrorWhileDeletingCommentPart2")) + "\" , ");
      pageController.Write("              \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
      pageController.Write("          );");
      pageController.Write("      }");
      pageController.Write("\t  }");
      pageController.Write("\t}");
      pageController.Write("\txmlhttp.open(\"POST\",\"" + pageController.ScriptPath + "\",true);");
      pageController.Write("\txmlhttp.setRequestHeader(\"Content-Type\", \"application/x-www-form-urlencoded\");");
      pageController.Write("\txmlhttp.send(\"QUERY=DELETE_COMMENT&ID_PROCESS_INST=" + processInstanceID.ToString() + "&ID_USER_DELEGATOR=" + delegatorUserID.ToString() + "&NUM_COMMENT=\" + numComment);");
      pageController.Write("\tdocument.getElementById('AjaxErrorIndicator').className = 'AjaxLoaderHidden';");
      pageController.Write("\tdocument.getElementById('AjaxLoaderIndicator').className = 'AjaxLoader';");
      pageController.Write("}");
      // showAjaxError is bound to double-clicking the error indicator. It shows the reason that
      // refreshCommentsList stored in the indicator's title.
      pageController.Write("function showAjaxError() {");
      pageController.Write("  alert( ");
      pageController.Write("      document.getElementById('AjaxErrorIndicator').title , ");
      pageController.Write("      \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
      pageController.Write("  );");
      pageController.Write("}");
      // refreshCommentsList posts QUERY=REFRESH_COMMENTS_LIST with the requested sort and the
      // popup flag. A reply starting with "<table" replaces the list body and updates counters,
      // labels, hidden sort fields and sort icons. Any other non-empty reply becomes the error
      // indicator's title and shows the indicator; an empty reply or a non-200 status stores a
      // generic error instead.
      pageController.Write("function refreshCommentsList(sortBy, sortOrder) {");
      pageController.Write("\tvar xmlhttp;");
      pageController.Write("\tif (window.XMLHttpRequest)");
      pageController.Write("\t{");
      pageController.Write("\t  // code for IE7+, Firefox, Chrome, Opera, Safari");
      pageController.Write("\t  xmlhttp=new XMLHttpRequest();");
      pageController.Write("\t}");
      pageController.Write("\telse");
      pageController.Write("\t{");
      pageController.Write("\t  // code for IE6, IE5");
      pageController.Write("\t  xmlhttp=new ActiveXObject(\"Microsoft.XMLHTTP\");");
      pageController.Write("\t}");
      pageController.Write("\txmlhttp.onreadystatechange=function()");
      pageController.Write("\t{");
      pageController.Write("\t  if (xmlhttp.readyState == 4)");
      pageController.Write("\t  {");
      pageController.Write("\t    document.getElementById('AjaxLoaderIndicator').className = 'AjaxLoaderHidden';");
      pageController.Write("\t    if (xmlhttp.status == 200)");
      pageController.Write("\t    {");
      pageController.Write("\t      if (xmlhttp.responseText != '')");
      pageController.Write("        {");
      // RefreshList's successful output starts with exactly "<table", while its refusals are
      // localized messages or exception text. This prefix test is what separates the two.
      pageController.Write("\t        if (xmlhttp.responseText.indexOf('<table')==0)");
      pageController.Write("          {");
      pageController.Write("            // 1. Update comments list header and content");
      pageController.Write("            document.getElementById('CommentsListBody').innerHTML=xmlhttp.responseText;");
      pageController.Write("            var mainTable = document.getElementById('CommentsList');");
      pageController.Write("            if (mainTable.rows.length == 0) {");
      pageController.Write("              if (document.getElementById('CommentsListBody').className.indexOf('Hidden') == -1)");
      pageController.Write("              {");
      pageController.Write("                document.getElementById('CommentsListBody').className = document.getElementById('CommentsListBody').className + 'Hidden';");
      pageController.Write("              }");
      pageController.Write("              document.getElementById('NbTotalCommentsOpened').innerHTML = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSNo")) + "';");
      pageController.Write("            }");
      pageController.Write("            else {");
      pageController.Write("              if (document.getElementById('CommentsListBody').className.indexOf('Hidden') >= 0)");
      pageController.Write("              {");
      pageController.Write("                document.getElementById('CommentsListBody').className = document.getElementById('CommentsListBody').className.replace('Hidden', '');");
      pageController.Write("              }");
      // After a refresh the counter is the number of rows actually received. This corrects any
      // drift left by local adds and removes.
      pageController.Write("              document.getElementById('NbTotalCommentsOpened').innerHTML = mainTable.rows.length;");
      pageController.Write("            }");
      pageController.Write("            if (mainTable.rows.length == 0) {");
      pageController.Write("              document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSNoComments")) + "';");
      pageController.Write("            }");
      pageController.Write("            else if (mainTable.rows.length == 1) {");
      pageController.Write("              document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSComment")) + "';");
      pageController.Write("            }");
      pageController.Write("            else {");
      pageController.Write("              document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSComments")) + "';");
      pageController.Write("            }");
      pageController.Write("            if (document.getElementById('NbTotalCommentsClosed') != null) {");
      pageController.Write("              document.getElementById('NbTotalCommentsClosed').innerHTML = document.getElementById('NbTotalCommentsOpened').innerHTML;");
      pageController.Write("              document.getElementById('NbTotalCommentsClosedDesc').innerHTML = document.getElementById('NbTotalCommentsOpenedDesc').innerHTML;");
      pageController.Write("              if (document.getElementsByName('NewCommentBlueDot').length == 0) {");
      pageController.Write("                $('#NbTotalCommentsClosed').parent().attr('class', 'Link');");
      pageController.Write("              }");
      pageController.Write("              else {");
      pageController.Write("                $('#NbTotalCommentsClosed').parent().attr('class', 'LinkNew');");
      pageController.Write("              }");
      pageController.Write("            }");
      pageController.Write("            // 2. Update sorting UI elements");
      // The hidden sort fields change only after a successful refresh. A failed request leaves the
      // previous sort in place for the next click or polling tick.
      pageController.Write("            document.getElementById('CommentsListSortBy').value = sortBy;");
      pageController.Write("            document.getElementById('CommentsListSortOrder').value = sortOrder;");
      // Icon files are named sort_asc.svg or sort_desc.svg from the lower-cased order. Only the
      // icon of the active column is shown.
      pageController.Write("            if (sortBy == 'DATE_POST') {");
      pageController.Write("              document.getElementById('DateSortOrder').src = '" + pageController.ImagesFolderPath + "sort_' + sortOrder.toLowerCase() + '.svg';");
      pageController.Write("              document.getElementById('DateSortOrder').className = 'SortOrderImage';");
      pageController.Write("              document.getElementById('AuthorSortOrder').className = 'SortOrderImageHidden';");
      pageController.Write("            }");
      pageController.Write("            else {");
      pageController.Write("              document.getElementById('AuthorSortOrder').src = '" + pageController.ImagesFolderPath + "sort_' + sortOrder.toLowerCase() + '.svg';");
      pageController.Write("              document.getElementById('AuthorSortOrder').className = 'SortOrderImage';");
      pageController.Write("              document.getElementById('DateSortOrder').className = 'SortOrderImageHidden';");
      pageController.Write("            }");
      pageController.Write("          }");
      pageController.Write("\t        else");
      pageController.Write("          {");
      pageController.Write("\t          document.getElementById('AjaxErrorIndicator').className = 'AjaxLoader';");
      pageController.Write("\t          document.getElementById('AjaxErrorIndicator').title = xmlhttp.responseText;");
      pageController.Write("          }");
      pageController.Write("        }");
      pageController.Write("\t      else");
      pageController.Write("        {");
      pageController.Write("\t        document.getElementById('AjaxErrorIndicator').className = 'AjaxLoader';");
      pageController.Write("\t        document.getElementById('AjaxErrorIndicator').title = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesErrorMessageServerErrorWhileRetrievingComments")) + "';");
      pageController.Write("        }");
      pageController.Write("      }");
      pageController.Write("\t    else");
      pageController.Write("      {");
      pageController.Write("\t      document.getElementById('AjaxErrorIndicator').className = 'AjaxLoader';");
      pageController.Write("\t      document.getElementById('AjaxErrorIndicator').title = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesErrorMessageServerErrorWhileRetrievingComments")) + "';");
      pageController.Write("      }");
      pageController.Write("\t  }");
      pageController.Write("\t}");
      pageController.Write("\txmlhttp.open(\"POST\",\"" + pageController.ScriptPath + "\",true);");
      pageController.Write("\txmlhttp.setRequestHeader(\"Content-Type\", \"application/x-www-form-urlencoded\");");
      pageController.Write("\txmlhttp.send(\"QUERY=REFRESH_COMMENTS_LIST&ID_PROCESS_INST=" + processInstanceID.ToString() + "&ID_USER_DELEGATOR=" + delegatorUserID.ToString() + "&SHOW_POPUP=" + (showPopup ? "Y" : "N") + "&SORT_BY=\" + sortBy + \"&SORT_ORDER=\" + sortOrder);");
      pageController.Write("\tdocument.getElementById('AjaxErrorIndicator').className = 'AjaxLoaderHidden';");
      pageController.Write("\tdocument.getElementById('AjaxLoaderIndicator').className = 'AjaxLoader';");
      pageController.Write("}");
      // Clicking the date header toggles the order when the list is already sorted by date.
      // Otherwise it switches to date and keeps the current order.
      pageController.Write("function sortCommentsListByDate() {");
      pageController.Write("  if (document.getElementById('CommentsListSortBy').value == 'DATE_POST') {");
      pageController.Write("    if (document.getElementById('CommentsListSortOrder').value == 'ASC') {");
      pageController.Write("      refreshCommentsList('DATE_POST', 'DESC');");
      pageController.Write("    }");
      pageController.Write("    else {");
      pageController.Write("      refreshCommentsList('DATE_POST', 'ASC');");
      pageController.Write("    }");
      pageController.Write("  }");
      pageController.Write("  else {");
      pageController.Write("      refreshCommentsList('DATE_POST', document.getElementById('CommentsListSortOrder').value);");
      pageController.Write("  }");
      pageController.Write("}");
      // The full-name sort key is computed on the server from the same label string RefreshList
      // compares against. Clicking the author header then toggles or switches exactly as the date
      // header does.
      string sortByFullName = pageController.GetLabel("FullNameOrderPattern", @"FIRSTNAME", @"LASTNAME");
      pageController.Write("function sortCommentsListByAuthor() {");
      pageController.Write("  if (document.getElementById('CommentsListSortBy').value == '" + sortByFullName + "') {");
      pageController.Write("    if (document.getElementById('CommentsListSortOrder').value == 'ASC') {");
      pageController.Write("      refreshCommentsList('" + sortByFullName + "', 'DESC');");
      pageController.Write("    }");
      pageController.Write("    else {");
      pageController.Write("      refreshCommentsList('" + sortByFullName + "', 'ASC');");
      pageController.Write("    }");
      pageController.Write("  }");
      pageController.Write("  else {");
      pageController.Write("      refreshCommentsList('" + sortByFullName + "', document.getElementById('CommentsListSortOrder').value);");
      pageController.Write("  }");
      pageController.Write("}");
      pageController.Write("function autoRefreshCommentsList() {");
      pageController.Write("  if (document.getElementById('CommentsListSortBy') != null && document.getElementById('CommentsListSortOrder') != null) {");
      // The interval is given as a code string that is evaluated on each tick. It rereads the
      // hidden sort fields every time and so follows the latest sort. Polling starts only when
      // both fields exist.
      pageController.Write("    setInterval(\"refreshCommentsList(document.getElementById('CommentsListSortBy').value, document.getElementById('CommentsListSortOrder').value)\", " + pageController.PortalCommentsRefreshFrequency.ToString() + ");");
      pageController.Write("  }");
      pageController.Write("}");
      pageController.Write("</script> ");
    }
    /// <summary>
    /// Renders the comment panel of one instance. In popup mode it writes a complete HTML page that
    /// includes the ShowListJavaScripts script; otherwise it writes a fragment with a collapsed tab
    /// and an expandable panel. Users without read rights get no output at all. The ids, classes
    /// and hidden fields written here are the ones the emitted script reads and changes.
    /// </summary>
    public static void ShowList(PageController pageController)
    {
      string processName;
      Int32 idProcess;
      Int32 idDirectory, idUser;
      bool isOpen, isManager, writeAllowed, readAllowed;
      Int32 processInstanceID = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
      Int32 delegatorUserID = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
      bool showPopup = pageController.GetHttpParameter("SHOW_POPUP", "N") == "Y";
      bool expandComments = pageController.GetHttpParameter("EXPAND_COMMENTS", pageController.PortalCommentsExpandView ? "Y" : "N") == "Y";
      string sortBy = pageController.GetHttpParameter("SORT_BY", pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy);
      string sortOrder = pageController.GetHttpParameter("SORT_ORDER", pageController.PortalCommentsSortOrder);
      if ((sortBy.ToUpper() != "DATE_POST") && (sortBy.ToUpper() != pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME")))
      {
        sortBy = pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy;
      }
      if ((sortOrder.ToUpper() != "ASC") && (sortOrder.ToUpper() != "DESC"))
      {
        sortOrder = pageController.PortalCommentsSortOrder;
      }
      Selnotec.Workflow.Processes.Runtime.CommentsManager commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      // A suffix appended to several class names so the panel uses its right-aligned styles.
      string rightAlign = "RightAlign";
      //
      // 1. Get process instance info
      //
      DataSet processInstInfo = commentsManager.GetProcessInstInfo(processInstanceID);
      if (processInstInfo.Tables["WFPROCESS_INST"].Rows.Count > 0)
      {
        idProcess = Convert.ToInt32(processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["ID_PROCESS"]);
        processName = processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["NAME"].ToString();
        isOpen = processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["ID_STATE"].ToString() == "open";
      }
      else
      {
        pageController.Write(string.Format(pageController.GetLabel("CommentsPagesErrorMessageTheRequestDoesNotExists"), processInstanceID));
        processInstInfo.Dispose();
        return;
      }
      processInstInfo.Dispose();
      //
      // 2. Check user membership
      //
      if (!pageController.IsDelegationMode)
      {
        isManager = pageController.CurrentUserIdentity.IsAdministrator ||
                    pageController.CurrentUserIdentity.IsMemberOfProcessManager(idProcess) ||
                    pageController.CurrentUserIdentity.IsMemberOfProcessSupervisor(idProcess);
        idUser = pageController.CurrentUserIdentity.UserId;
        idDirectory = pageController.CurrentUserIdentity.DirectoryId;
      }
      else
      {
        isManager = pageController.DelegatedUserIdentity.IsAdministrator ||
                    pageController.DelegatedUserIdentity.IsMemberOfProcessManager(idProcess) ||
                    pageController.DelegatedUserIdentity.IsMemberOfProcessSupervisor(idProcess);
        idUser = pageController.DelegatedUserIdentity.UserId;
        idDirectory = pageController.DelegatedUserIdentity.DirectoryId;
      }
      // Managers get both rights. Other users need CanWriteComment or CanReadComment, and a write
      // right alone also implies read.
      if (isManager)
      {
        writeAllowed = true;
        readAllowed = true;
      }
      else
      {
        writeAllowed = commentsManager.CanWriteComment(processInstanceID, idUser, idDirectory);
        readAllowed = writeAllowed || commentsManager.CanReadComment(processInstanceID, idUser, idDirectory);
      }
      // Without read rights the method writes nothing, not even the popup header, so the panel
      // does not appear.
      if (!readAllowed)
      {
        return;
      }
      //
      // 3. Check for new comment flag
      //
      DateTime userLastVisitDate;
      // The last-visit date comes from the WFGEN_DATELASTVISIT cookie when it is present and
      // DateTime.TryParse accepts it, and from the identity's LastVisitDate otherwise. Comments by
      // other authors posted after this date are marked as new.
      if (pageController.Request.Cookies["WFGEN_DATELASTVISIT"] != null)
      {
        if (!DateTime.TryParse(pageController.Request.Cookies["WFGEN_DATELASTVISIT"].Value, out userLastVisitDate))
        {
          // Both fallbacks read CurrentUserIdentity, even in delegation mode.
          userLastVisitDate = pageController.CurrentUserIdentity.LastVisitDate;
        }
      }
      else
      {
        userLastVisitDate = pageController.CurrentUserIdentity.LastVisitDate;
      }
      //
      // 4. Display comments view
      //
      if (showPopup)
      {
        // Popup mode starts a complete page: header, dialog script and stylesheet with a version
        // query string, the panel's script, then the body element.
        pageController.BuildHtmlHeader(string.Format(pageController.GetLabel("CommentsPagesShowListTitle"), processName),
                                       false, false, true, "HTML5", false, true, true, "");
        pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
        pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
        ShowListJavaScripts(pageController);
        pageController.Write("</head>");
        pageController.Write("<body class=\"PortalDialogPage\">");
      }
      // The comments are loaded before any panel markup because their count drives the tab and
      // header texts.
      DataSet comments = commentsManager.Comments(processInstanceID, sortBy, sortOrder);
      int nbItems = comments.Tables["WFPROCESS_INST_COMMENT"].Rows.Count;
      if (!showPopup)
      {
        pageController.Write("<div id=\"CommentsViewClosed\" name=\"CommentsViewClosed\" class=\"CommentsViewClosed" + rightAlign + "\">");
        pageController.Write("  <a href=\"javascript:{showCommentsView();}\">");
        pageController.Write("    <img class=\"TabImage\" title=\"" + pageController.GetLabel("CommentsPagesShowListOpenCommentsViewToolTip") + "\" border=\"0\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "tab-arrows-closed-" + rightAlign + ".svg\"/>");
        pageController.Write("  </a>");
        pageController.Write("  <table class=\"CommentsListHeader\" cellpadding=\"0\" cellspacing=\"0\">");
        pageController.Write("    <tr class=\"ListRow\">");
        pageController.Write("      <td class=\"CellClosed" + rightAlign + "\">");
        pageController.Write("        <span class=\"Title\"></span><br/>");
        // The closed tab's link gets the LinkNew class when the instance has comments and
        // CommentsCount returns non-zero; that call receives the last-visit date, true and idUser.
        // With no comments at all, short-circuit evaluation skips the count query.
        pageController.Write("        <a class=\"Link" + ((nbItems == 0) || (commentsManager.CommentsCount(processInstanceID, userLastVisitDate, true, idUser) == 0) ? string.Empty : "New") + "\" title=\"" + pageController.GetLabel("CommentsPagesShowListOpenCommentsViewToolTip") + "\" href=\"javascript:{showCommentsView();}\">");
        // The count text is the "No" label for zero and the number otherwise; the description
        // picks NoComments, Comment or Comments. Example: one comment gives "1" with the singular
        // label. The closed and open headers use the same rule, so the script can copy one into
        // the other.
        pageController.Write("          <span id=\"NbTotalCommentsClosed\">" + (nbItems == 0 ? pageController.GetLabel("CommentsPagesShowListNo") : nbItems.ToString()) + "</span>");
        pageController.Write("          <span id=\"NbTotalCommentsClosedDesc\"> " + (nbItems == 0 ? pageController.GetLabel("CommentsPagesShowListNoComments") : (nbItems > 1 ? pageController.GetLabel("CommentsPagesShowListComments") : pageController.GetLabel("CommentsPagesShowListComment"))) + "</span>");
        pageController.Write("        </a>");
        pageController.Write("      </td>");
        pageController.Write("    </tr>");
        pageController.Write("  </table>");
        pageController.Write("</div>");
      }
      if (!showPopup)
      {
        // The opened panel's class is CommentsViewOpenedRightAlign when expanded and
        // CommentsViewOpenedHidden otherwise. showCommentsView compares against that exact Hidden
        // class name.
        pageController.Write("<div id=\"CommentsViewOpened\" name=\"CommentsViewOpened\" class=\"CommentsViewOpened" + (expandComments ? rightAlign : "Hidden") + "\">");
        pageController.Write("  <a href=\"javascript:{hideCommentsView();}\">");
        pageController.Write("    <img class=\"TabImage\" title=\"" + pageController.GetLabel("CommentsPagesShowListCloseCommentsViewToolTip") + "\" border=\"0\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "tab-comments-close.svg\"/>");
        pageController.Write("  </a>");
      }
      else
      {
        // Popup mode writes an always-open panel with its own class and no close tab.
        pageController.Write("<div id=\"CommentsViewOpened\" name=\"CommentsViewOpened\" class=\"CommentsViewOpenedPopUp" + rightAlign + "\">");
      }
      // Both indicators start hidden. The AJAX functions switch their class between AjaxLoader and
      // AjaxLoaderHidden.
      pageController.Write("  <img id=\"AjaxLoaderIndicator\" name=\"AjaxLoaderIndicator\" class=\"AjaxLoaderHidden\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\"/>");
      pageController.Write("  <img id=\"AjaxErrorIndicator\" name=\"AjaxErrorIndicator\" class=\"AjaxLoaderHidden\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "ajax-error-indicator.svg\" ondblclick=\"javascript:{showAjaxError();}\"/>");
      if (!showPopup)
      {
        pageController.Write("  <div class=\"CommentsViewSubOpened" + rightAlign + "\">");
      }
      else
      {
        pageController.Write("  <div class=\"CommentsViewSubOpenedPopUp" + rightAlign + "\">");
      }
      pageController.Write("    <table class=\"CommentsListHeader\" cellpadding=\"0\" cellspacing=\"0\">");
      pageController.Write("      <tr class=\"ListRow\">");
      pageController.Write("        <td class=\"CellOpened" + rightAlign + "\">");
      pageController.Write("          <span id=\"NbTotalCommentsOpened\" class=\"Title\">" + (nbItems == 0 ? pageController.GetLabel("CommentsPagesShowListNo") : nbItems.ToString()) + "</span>");
      pageController.Write("          <span id=\"NbTotalCommentsOpenedDesc\" class=\"Title\"> " + (nbItems == 0 ? pageController.GetLabel("CommentsPagesShowListNoComments") : (nbItems > 1 ? pageController.GetLabel("CommentsPagesShowListComments") : pageController.GetLabel("CommentsPagesShowListComment"))) + "</span><br />");
      // A manual refresh reuses the current values of the hidden sort fields.
      pageController.Write("          <a class=\"Link\" href=\"javascript:{refreshCommentsList(document.getElementById('CommentsListSortBy').value, document.getElementById('CommentsListSortOrder').value);}\">" + pageController.GetLabel("CommentsPagesShowListRefresh") + "</a>");
      // The RSS link carries the instance, and the delegator when present, but no sort parameters,
      // so the feed uses the configured default order.
      pageController.Write("          <a class=\"Link\" href=\"" + pageController.PortalUrl + "?QUERY=SHOW_COMMENTS_RSS&ID_PROCESS_INST=" + processInstanceID.ToString() + (delegatorUserID != -1 ? "&ID_USER_DELEGATOR=" + delegatorUserID.ToString() : string.Empty) + "\" target=\"_blank\">" + pageController.GetLabel("CommentsPagesShowListSubscribeRssFeed") + "</a>");
      pageController.Write("          <span class=\"Separator\">" + pageController.GetLabel("CommentsPagesShowListSortBy") + "</span>");
      pageController.Write("          <a class=\"Link NoMargin\" href=\"javascript:{sortCommentsListByDate();}\">" + pageController.GetLabel("CommentsPagesShowListDate") + "</a>");
      // The date icon is visible only when sortBy equals DATE_POST exactly, and the author icon in
      // every other case. Both show the current direction through sort_asc or sort_desc.
      pageController.Write("          <img id=\"DateSortOrder\" name=\"DateSortOrder\" class=\"SortOrderImage" + (sortBy != "DATE_POST" ? "Hidden" : string.Empty) + "\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "sort_" + pageController.Server.HtmlEncode(sortOrder.ToLower()) + ".svg\"/>");
      pageController.Write("          <span class=\"Separator\">" + pageController.GetLabel("CommentsPagesShowListOr") + "</span>");
      pageController.Write("          <a class=\"Link NoMargin\" href=\"javascript:{sortCommentsListByAuthor();}\">" + pageController.GetLabel("CommentsPagesShowListAuthor") + "</a>");
      pageController.Write("          <img id=\"AuthorSortOrder\" name=\"AuthorSortOrder\" class=\"SortOrderImage" + (sortBy == "DATE_POST" ? "Hidden" : string.Empty) + "\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "sort_" + pageController.Server.HtmlEncode(sortOrder.ToLower()) + ".svg\"/>");
      pageController.Write("        </td>");
      pageController.Write("      </tr>");
      pageController.Write("    </table>");
      // These hidden fields hold the client-side sort and expand state. refreshCommentsList, the
      // sort toggles and autoRefreshCommentsList read them.
      pageController.RegisterHiddenField("CommentsListSortBy", sortBy);
      pageController.RegisterHiddenField("CommentsListSortOrder", sortOrder);
      pageController.RegisterHiddenField("CommentsListExpandView", expandComments ? "Y" : "N");
      // An empty list still gets its body and table, so addCommentToList has somewhere to insert.
      // The body's class ends with Hidden after optional PopUp and ReadOnly parts, e.g.
      // CommentsListBodyPopUpReadOnlyHidden for a read-only popup.
      if (nbItems == 0)
      {
        pageController.Write("    <div id=\"CommentsListBody\" name=\"CommentsListBody\" class=\"CommentsListBody" + (showPopup ? "PopUp" : string.Empty) + (!writeAllowed ? "ReadOnly" : string.Empty) + "Hidden\">");
        pageController.Write("      <table id=\"CommentsList\" name=\"CommentsList\" class=\"CommentsList\" cellpadding=\"0\" cellspacing=\"0\">");
        pageController.Write("      </table>");
        pageController.Write("    </div>");
      }
      else
      {
        // With comments present, the body is marked ReadOnly when the user cannot write or the
        // instance is closed. This matches the absence of the input area further down.
        pageController.Write("    <div id=\"CommentsListBody\" name=\"CommentsListBody\" class=\"CommentsListBody" + (showPopup ? "PopUp" : string.Empty) + (!writeAllowed || !isOpen ? "ReadOnly" : string.Empty) + "\">");
        pageController.Write("      <table id=\"CommentsList\" name=\"CommentsList\" class=\"CommentsList\" cellpadding=\"0\" cellspacing=\"0\">");
        foreach (DataRow commentRow in comments.Tables["WFPROCESS_INST_COMMENT"].Rows)
        {
          DateTime commentDate = Convert.ToDateTime(commentRow["DATE_POST"]);
          // A comment is new when it was posted after the last visit and written by someone other
          // than idUser, who is the delegated user in delegation mode.
          bool bNewComment = ((commentDate > userLastVisitDate)
                              && (Convert.ToInt32(commentRow["ID_USER_AUTHOR"]) != idUser));
          // The row id CommentsListRow-<number> is how removeCommentFromList finds the row after a
          // delete.
          pageController.Write("        <tr id=\"CommentsListRow-" + commentRow["NUM_COMMENT"]?.ToString() + "\" name=\"CommentsListRow-" + commentRow["NUM_COMMENT"]?.ToString() + "\" class=\"ListRow\">");
          pageController.Write("          <td class=\"ListCell\">");
          pageController.Write("            <table class=\"Comment" + (bNewComment ? " NewComment" : "") + "\" cellpadding=\"0\" cellspacing=\"0\">");
          pageController.Write("              <tr class=\"Row\">");
          pageController.Write("                <td class=\"CellHeader\">");
          if (bNewComment)
          {
            // An invisible marker whose name the scripts count with getElementsByName. The count
            // decides the LinkNew class and, on the welcome page, the new-comment total.
            pageController.Write("<strong><span style=\"display:none;\" id=\"NewCommentBlueDot\" name=\"NewCommentBlueDot\"></span></strong>");
          }
          // A relative date label computed in the user's time zone. Same day: time only. Since
          // yesterday's midnight: "Yesterday at" plus time. Since midnight four days ago: weekday
          // label CommentsPagesShowListDay0 to Day6 (Sunday is 0) plus time. Older: short date
          // plus time. Example: now Friday 10:00, comment Tuesday 18:00 is after Monday 00:00,
          // giving Day2 at 18:00.
          DateTime commentUserTz = pageController.CurrentUserTimeZone.ToLocalTime(commentDate);
          DateTime nowUserTz = pageController.CurrentUserTimeZone.ToLocalTime(System.DateTime.UtcNow);
          string commentDateUserLang;
          if (commentUserTz >= nowUserTz.Date)
          {
            commentDateUserLang = pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
          }
          else if (commentUserTz >= nowUserTz.Date.AddDays(-1))
          {
            commentDateUserLang = pageController.GetLabel("CommentsPagesShowListYesterday") + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
          }
          else if (commentUserTz >= nowUserTz.Date.AddDays(-4))
          {
            commentDateUserLang = pageController.GetLabel("CommentsPagesShowListDay" + Convert.ToUInt32(commentUserTz.DayOfWeek)) + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
          }
          else
          {
            commentDateUserLang = pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortDatePattern) + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
          }
          // The author's name is HTML-encoded before output. The date label is assembled from
          // labels and formatted times.
          pageController.Write("<span class=\"CommentHeaderText\"><strong><span class=\"Text DateText\">" + commentDateUserLang + "</span></strong><span class=\"Text\">&nbsp;&ndash;&nbsp;</span><strong><span class=\"Text NameText\">" + pageController.Server.HtmlEncode(string.Format(pageController.GetLabel("FullNamePattern"), commentRow["AUTHOR_FIRSTNAME"].ToString(), commentRow["AUTHOR_LASTNAME"].ToString())) + "</span></strong></span>&nbsp;&nbsp;&nbsp;");
          // The delete icon appears only on open instances, for managers and for writers who
          // authored the comment. These are the same conditions Delete checks on the server.
          if (isOpen)
          {
            if (isManager || (writeAllowed && Convert.ToInt32(commentRow["ID_USER_AUTHOR"]) == pageController.CurrentUserIdentity.UserId))
            {
              pageController.Write("  <a href=\"javascript:ShowCommentsJSDeleteConfirm(" + commentRow["NUM_COMMENT"]?.ToString() + ");\">");
              pageController.Write("      <img title=\"" + pageController.GetLabel("CommentsPagesShowListDeleteToolTip") + "\" border=\"0\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "garbage.png\" />");
              pageController.Write("  </a>");
            }
          }
          pageController.Write("                </td>");
          pageController.Write("              </tr>");
          pageController.Write("              <tr class=\"Row\">");
          pageController.Write("                <td class=\"CellMessage\">");
          // The message is HTML-encoded first, then Environment.NewLine and any remaining "\n" are
          // replaced with <br/>. Where Environment.NewLine is CRLF, replacing it first turns each
          // pair into a single break.
          pageController.Write("                  <span class=\"Text\">" + pageController.Server.HtmlEncode(commentRow["MESSAGE"].ToString()).Replace(Environment.NewLine, @"<br/>").Replace("\n", @"<br/>") + "</span>");
          pageController.Write("                </td>");
          pageController.Write("              </tr>");
          pageController.Write("            </table>");
          pageController.Write("          </td>");
          pageController.Write("        </tr>");
        }
        pageController.Write("      </table>");
        pageController.Write("    </div>");
      }
      comments.Dispose();
      // The input area is written only for open instances and users with write rights.
      // resizeCommentsView and setMessageFieldFocus test for its txtMessage element.
      if (isOpen && writeAllowed)
      {
        pageController.Write("    <table class=\"CommentsListInput\" cellpadding=\"0\" cellspacing=\"0\">");
        pageController.Write("      <tr class=\"ListRow\">");
        pageController.Write("        <td class=\"ListCell\">");
        pageController.Write("          <table class=\"NewComment\" cellpadding=\"0\" cellspacing=\"0\">");
        pageController.Write("            <tr class=\"Row\">");
        pageController.Write("              <td class=\"Cell\">");
        pageController.Write("                <span class=\"Label\">" + pageController.GetLabel("CommentsPagesShowListMessageTitle") + "</span><br />");
        pageController.Write("                <textarea class=\"TextArea\" id=\"txtMessage\" name=\"txtMessage\"></textarea>");
        pageController.Write("              </td>");
        pageController.Write("            </tr>");
        pageController.Write("            <tr class=\"Row\">");
        pageController.Write("              <td class=\"Cell\">");
        pageController.Write("                <input class=\"Button\" id=\"btnPostComment\" name=\"btnPostComment\" type=\"button\" value=\"" + pageController.GetLabel("CommentsPagesShowListSend") + "\" onclick=\"javascript:{postComment();}\" />");
        pageController.Write("              </td>");
        pageController.Write("            </tr>");
        pageController.Write("          </table>");
        pageController.Write("        </td>");
        pageController.Write("      </tr>");
        pageController.Write("    </table>");
      }
      pageController.Write("  </div>");
      pageController.Write("</div>");
      // Containers that the closing script turns into dialogs with autoOpen set to false.
      pageController.Write("<div id=\"WFD_ALERT\" style=\"display: none;\" ></div>");
      pageController.Write("<div id=\"WFD_CONFIRM\" style=\"display: none;\" ></div>");
      if (showPopup)
      {
        pageController.Write("</body>");
        pageController.Write("</html>");
      }
      // This trailing script runs in both modes. It defines the image path and the LabelsPopup
      // entries for the dialog buttons, creates the alert and confirm dialogs, and stores the
      // window in $WFD_SHOW_FORM_COMMENTSLIST_DOC.
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("  var imagesFolderPath = '" + pageController.ImagesFolderPath + "';");
      pageController.Write("  var LabelsPopup = new Array();");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonCancel\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonCancel")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonOK\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonOK")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignAlertButtonOK\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogAlertButtonOK")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonYes\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonYes")) + "\";");
      pageController.Write("  LabelsPopup[\"ProcessWorkflowDesignConfirmButtonNo\"] = \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogConfirmButtonNo")) + "\";");
      pageController.Write("  $WFD_ALERT = $(\"#WFD_ALERT\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_CONFIRM = $(\"#WFD_CONFIRM\").dialog({ autoOpen : false });");
      pageController.Write("  $WFD_SHOW_FORM_COMMENTSLIST_DOC = window;");
      pageController.Write("</script>");
    }
    /// <summary>
    /// AJAX endpoint behind refreshCommentsList. It returns only the CommentsList table markup,
    /// built in a StringBuilder with the same row layout and rights rules as ShowList. When the
    /// instance is unknown, reading is refused or an exception occurs, it returns a message that
    /// does not start with "&lt;table".
    /// </summary>
    public static void RefreshList(PageController pageController)
    {
      Int32 idProcess;
      Int32 idDirectory, idUser;
      bool isOpen, isManager, writeAllowed, readAllowed;
      DataSet comments = null;
      Int32 processInstanceID = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
      // The values normally come from the script's sort toggles, but they are checked again with
      // the same whitelist as the other methods before reaching Comments.
      string sortBy = pageController.GetHttpParameter("SORT_BY", pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy);
      string sortOrder = pageController.GetHttpParameter("SORT_ORDER", pageController.PortalCommentsSortOrder);
      if ((sortBy.ToUpper() != "DATE_POST") && (sortBy.ToUpper() != pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME")))
      {
        sortBy = pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy;
      }
      if ((sortOrder.ToUpper() != "ASC") && (sortOrder.ToUpper() != "DESC"))
      {
        sortOrder = pageController.PortalCommentsSortOrder;
      }
      Selnotec.Workflow.Processes.Runtime.CommentsManager commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      StringBuilder output = new StringBuilder();
      //
      // 1. Get process instance info
      //
      DataSet processInstInfo = commentsManager.GetProcessInstInfo(processInstanceID);
      if (processInstInfo.Tables["WFPROCESS_INST"].Rows.Count > 0)
      {
        idProcess = Convert.ToInt32(processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["ID_PROCESS"]);
        isOpen = processInstInfo.Tables["WFPROCESS_INST"].Rows[0]["ID_STATE"].ToString() == "open";
      }
      else
      {
        // The unknown-instance message is not table markup, so the browser shows it through the
        // error indicator.
        pageController.Write(string.Format(pageController.GetLabel("CommentsPagesErrorMessageTheRequestDoesNotExists"), processInstanceID));
        processInstInfo.Dispose();
        return;
      }
      processInstInfo.Dispose();
      //
      // 2. Check user membership
      //
      if (!pageController.IsDelegationMode)
      {
        isManager = pageController.CurrentUserIdentity.IsAdministrator ||
                    pageController.CurrentUserIdentity.IsMemberOfProcessManager(idProcess) ||
                    pageController.CurrentUserIdentity.IsMemberOfProcessSupervisor(idProcess);
        idUser = pageController.CurrentUserIdentity.UserId;
        idDirectory = pageController.CurrentUserIdentity.DirectoryId;
      }
      else
      {
        isManager = pageController.DelegatedUserIdentity.IsAdministrator ||
                    pageController.DelegatedUserIdentity.IsMemberOfProcessManager(idProcess) ||
                    pageController.DelegatedUserIdentity.IsMemberOfProcessSupervisor(idProcess);
        idUser = pageController.DelegatedUserIdentity.UserId;
        idDirectory = pageController.DelegatedUserIdentity.DirectoryId;
      }
      if (isManager)
      {
        writeAllowed = true;
        readAllowed = true;
      }
      else
      {
        writeAllowed = commentsManager.CanWriteComment(processInstanceID, idUser, idDirectory);
        readAllowed = writeAllowed || commentsManager.CanReadComment(processInstanceID, idUser, idDirectory);
      }
      //
      // 3. Display comments view
      //
      try
      {
        if (readAllowed)
        {
          //
          // 3.a. Check for new comment flag
          //
          DateTime userLastVisitDate;
          // Same last-visit rule as ShowList: a parseable cookie wins, otherwise the signed-in
          // identity's LastVisitDate is used.
          if (pageController.Request.Cookies["WFGEN_DATELASTVISIT"] != null)
          {
            if (!DateTime.TryParse(pageController.Request.Cookies["WFGEN_DATELASTVISIT"].Value, out userLastVisitDate))
            {
              userLastVisitDate = pageController.CurrentUserIdentity.LastVisitDate;
            }
          }
          else
          {
            userLastVisitDate = pageController.CurrentUserIdentity.LastVisitDate;
          }
          //
          // 3.b. Get comments data and building view
          //
          comments = commentsManager.Comments(processInstanceID, sortBy, sortOrder);
          // An empty result still returns an empty table. The browser accepts it as success, hides
          // the list body and shows the "No" counter.
          if (comments.Tables["WFPROCESS_INST_COMMENT"].Rows.Count == 0)
          {
            output.Append("<table id=\"CommentsList\" name=\"CommentsList\" class=\"CommentsList\" cellpadding=\"0\" cellspacing=\"0\">");
            output.Append("</table>");
          }
          else
          {
            output.Append("<table id=\"CommentsList\" name=\"CommentsList\" class=\"CommentsList\" cellpadding=\"0\" cellspacing=\"0\">");
            foreach (DataRow commentRow in comments.Tables["WFPROCESS_INST_COMMENT"].Rows)
            {
              DateTime commentDate = Convert.ToDateTime(commentRow["DATE_POST"]);
              bool bNewComment = ((commentDate > userLastVisitDate)
                                  && (Convert.ToInt32(commentRow["ID_USER_AUTHOR"]) != idUser));
              output.Append("  <tr id=\"CommentsListRow-" + commentRow["NUM_COMMENT"] + "\" name=\"CommentsListRow-" + commentRow["NUM_COMMENT"] + "\" class=\"ListRow\">");
              output.Append("    <td class=\"ListCell\">");
              output.Append("      <table class=\"Comment" + (bNewComment ? " NewComment" : "") + "\" cellpadding=\"0\" cellspacing=\"0\">");
              output.Append("        <tr class=\"Row\">");
              output.Append("          <td class=\"CellHeader\">");
              if (bNewComment)
              {
                output.Append("<strong><span style=\"display:none;\" id=\"NewCommentBlueDot\" name=\"NewCommentBlueDot\"></span></strong>");
              }
              // Same relative date rule as ShowList, so a refreshed row shows the same label as
              // the initial rendering.
              DateTime commentUserTz = pageController.CurrentUserTimeZone.ToLocalTime(commentDate);
              DateTime nowUserTz = pageController.CurrentUserTimeZone.ToLocalTime(System.DateTime.UtcNow);
              string commentDateUserLang;
              if (commentUserTz >= nowUserTz.Date)
              {
                commentDateUserLang = pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
              }
              else if (commentUserTz >= nowUserTz.Date.AddDays(-1))
              {
                commentDateUserLang = pageController.GetLabel("CommentsPagesShowListYesterday") + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
              }
              else if (commentUserTz >= nowUserTz.Date.AddDays(-4))
              {
                commentDateUserLang = pageController.GetLabel("CommentsPagesShowListDay" + Convert.ToUInt32(commentUserTz.DayOfWeek)) + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
              }
              else
              {
                commentDateUserLang = pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortDatePattern) + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
              }
              output.Append("<span class=\"CommentHeaderText\"><strong><span class=\"Text DateText\">" + commentDateUserLang + "</span></strong><span class=\"Text\">&nbsp;&ndash;&nbsp;</span><strong><span class=\"Text NameText\">" + pageController.Server.HtmlEncode(string.Format(pageController.GetLabel("FullNamePattern"), commentRow["AUTHOR_FIRSTNAME"].ToString(), commentRow["AUTHOR_LASTNAME"].ToString())) + "</span></strong></span>&nbsp;&nbsp;&nbsp;");
              if (isOpen)
              {
                // Same delete-icon rule as ShowList and Delete: open instance, and either a
                // manager or a writer who authored the comment.
                if (isManager || (writeAllowed && (Convert.ToInt32(commentRow["ID_USER_AUTHOR"]) == pageController.CurrentUserIdentity.UserId)))
                {
                  output.Append("            <a href=\"javascript:ShowCommentsJSDeleteConfirm(" + commentRow["NUM_COMMENT"] + ");\"> ");
                  // The tooltip here uses the CommentsPagesRefreshListDeleteToolTip label, which
                  // differs from the one ShowList uses.
                  output.Append("<img title=\"" + pageController.GetLabel("CommentsPagesRefreshListDeleteToolTip") + "\" border=\"0\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "garbage.png\" /></a>");
                }
              }
              output.Append("          </td>");
              output.Append("        </tr>");
              output.Append("        <tr class=\"Row\">");
              output.Append("          <td class=\"CellMessage\">");
              output.Append("            <span class=\"Text\">" + pageController.Server.HtmlEncode(commentRow["MESSAGE"].ToString()).Replace(Environment.NewLine, @"<br/>").Replace("\n", @"<br/>") + "</span>");
              output.Append("          </td>");
              output.Append("        </tr>");
              output.Append("      </table>");
              output.Append("    </td>");
              output.Append("  </tr>");
            }
            output.Append("</table>");
          }
          comments.Dispose();
          comments = null;
        }
        else
        {
          // When reading is refused, a message is returned instead of a table, and the browser
          // shows it through the error indicator.
          output.Append(pageController.GetLabel("CommentsPagesErrorMessageYouAreNotAuthorizeToViewComments"));
        }
      }
      catch (Exception e)
      {
        // On failure the partial markup is discarded and only the exception message is returned. A
        // half-built table therefore cannot pass the browser's "<table" prefix test.
        output = new StringBuilder();
        output.Append(e.Message);
        comments?.Dispose();
      }
      pageController.Write(output.ToString(), false);
    }

    /// <summary>
    /// Writes the welcome-page variant of the panel script. It has no post or delete functions, and
    /// it sends refreshes as QUERY=REFRESH_COMMENTS_LIST_WELCOME without an instance id. Its
    /// counters show new comments, counted from NewCommentBlueDot markers, instead of totals. With
    /// isAjaxMode set, a refresh on document ready fills the list; ShowListWelcome renders no rows
    /// in that mode.
    /// </summary>
    public static void ShowListJavaScriptsWelcome(PageController pageController, bool isAjaxMode)
    {
      Int32 delegatorUserID = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
      bool expandComments = pageController.GetHttpParameter("EXPAND_COMMENTS", pageController.PortalCommentsExpandView ? "Y" : "N") == "Y";
      pageController.Write("<script type=\"text/javascript\">");
      pageController.Write("$(document).ready(function(){");
      if (isAjaxMode)
      {
        // The initial refresh runs only when the hidden sort field exists, which is when
        // ShowListWelcome rendered the panel for a user with read rights.
        pageController.Write("if (document.getElementById('CommentsListSortBy') != null){");
        pageController.Write("  refreshCommentsList(document.getElementById('CommentsListSortBy').value, document.getElementById('CommentsListSortOrder').value);}");
      }
      if (expandComments)
      {
        // An expanded welcome panel is only resized; it has no message field to focus.
        pageController.Write("  resizeCommentsView();");
      }
      if (pageController.PortalCommentsRefreshFrequency > 0)
      {
        pageController.Write("  autoRefreshCommentsList();");
      }
      pageController.Write("});");
      pageController.Write("window.onresize = function() {");
      pageController.Write("  if (document.getElementById('CommentsViewOpened') != null) {");
      pageController.Write("    resizeCommentsView();");
      pageController.Write("  }");
      pageController.Write("};");
      pageController.Write("function resizeCommentsView() {");
      pageController.Write("  var myHeight = 0;");
      pageController.Write("  if (typeof(window.innerHeight) == 'number') {");
      pageController.Write("    //Non-IE");
      pageController.Write("    myHeight = window.innerHeight;");
      pageController.Write("  } else if (document.documentElement && document.documentElement.clientHeight) {");
      pageController.Write("    //IE 6+ in 'standards compliant mode'");
      pageController.Write("    myHeight = document.documentElement.clientHeight;");
      pageController.Write("  } else if (document.body && document.body.clientHeight) {");
      pageController.Write("    //IE 4 compatible");
      pageController.Write("    myHeight = document.body.clientHeight;");
      pageController.Write("  }");
      pageController.Write("  if (document.body.scrollHeight > myHeight) {");
      if (!string.IsNullOrEmpty(pageController.Request.Browser.Browser) && pageController.Request.Browser.Browser.Contains("Safari"))
        pageController.Write("    myHeight = document.body.scrollHeight;");
      else
        pageController.Write("    myHeight = document.body.scrollHeight+12;");
      pageController.Write("  }");
      pageController.Write("  $('#CommentsViewOpened').css('height', myHeight);");
      // A fixed 49-pixel offset, because the welcome panel never has a message box.
      pageController.Write("  $('#CommentsListBody').css('height', myHeight-49);");
      pageController.Write("}");
      pageController.Write("function showCommentsView() {");
      pageController.Write("  if (document.getElementById('CommentsViewOpened').className == 'CommentsViewOpenedHidden') {");
      pageController.Write("    $(\"#CommentsViewOpened\").hide();");
      pageController.Write("    document.getElementById('CommentsViewOpened').className = 'CommentsViewOpenedRightAlign';");
      pageController.Write("  }");
      pageController.Write("  resizeCommentsView();");
      // Shown without the focus callback that the instance panel uses.
      pageController.Write("  $(\"#CommentsViewOpened\").show(\"slow\");");
      pageController.Write("  document.getElementById('CommentsListExpandView').value = 'Y';");
      pageController.Write("}");
      pageController.Write("function hideCommentsView() {");
      pageController.Write("  $(\"#CommentsViewOpened\").hide(\"slow\");");
      pageController.Write("  document.getElementById('CommentsListExpandView').value = 'N';");
      pageController.Write("}");
      pageController.Write("function showAjaxError() {");
      pageController.Write("  alert( ");
      pageController.Write("      document.getElementById('AjaxErrorIndicator').title , ");
      pageController.Write("      \"" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("ProcessDialogTitleError")) + "\"  ");
      pageController.Write("  );");
      pageController.Write("}");
      pageController.Write("function refreshCommentsList(sortBy, sortOrder) {");
      pageController.Write("\tvar xmlhttp;");
      pageController.Write("\tif (window.XMLHttpRequest)");
      pageController.Write("\t{");
      pageController.Write("\t  // code for IE7+, Firefox, Chrome, Opera, Safari");
      pageController.Write("\t  xmlhttp=new XMLHttpRequest();");
      pageController.Write("\t}");
      pageController.Write("\telse");
      pageController.Write("\t{");
      pageController.Write("\t  // code for IE6, IE5");
      pageController.Write("\t  xmlhttp=new ActiveXObject(\"Microsoft.XMLHTTP\");");
      pageController.Write("\t}");
      pageController.Write("\txmlhttp.onreadystatechange=function()");
      pageController.Write("\t{");
      pageController.Write("\t  if (xmlhttp.readyState == 4)");
      pageController.Write("\t  {");
      pageController.Write("\t    document.getElementById('AjaxLoaderIndicator').className = 'AjaxLoaderHidden';");
      pageController.Write("\t    if (xmlhttp.status == 200)");
      pageController.Write("\t    {");
      pageController.Write("\t      if (xmlhttp.responseText != '')");
      pageController.Write("        {");
      pageController.Write("\t        if (xmlhttp.responseText.indexOf('<table')==0)");
      pageController.Write("          {");
      pageController.Write("            document.getElementById('CommentsListBody').innerHTML=xmlhttp.responseText;");
      pageController.Write("            var mainTable = document.getElementById('CommentsList');");
      pageController.Write("            if (mainTable.rows.length == 0) {");
      pageController.Write("              if (document.getElementById('CommentsListBody').className.indexOf('Hidden') == -1)");
      pageController.Write("              {");
      pageController.Write("                document.getElementById('CommentsListBody').className = document.getElementById('CommentsListBody').className + 'Hidden';");
      pageController.Write("              }");
      pageController.Write("            }");
      pageController.Write("            else {");
      pageController.Write("              if (document.getElementById('CommentsListBody').className.indexOf('Hidden') >= 0)");
      pageController.Write("              {");
      pageController.Write("                document.getElementById('CommentsListBody').className = document.getElementById('CommentsListBody').className.replace('Hidden', '');");
      pageController.Write("              }");
      pageController.Write("            }");
      // After a refresh, the counter is the number of new-comment markers in the received markup,
      // or the "No" label when there are none. The label is NoNewComments, NewComment or
      // NewComments. Example: five rows, two of them newer than the last visit, give "2" with the
      // plural new-comments label.
      pageController.Write("            if (document.getElementsByName('NewCommentBlueDot').length == 0) {");
      pageController.Write("              document.getElementById('NbTotalCommentsOpened').innerHTML = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSNo")) + "';");
      pageController.Write("            }");
      pageController.Write("            else {");
      pageController.Write("              document.getElementById('NbTotalCommentsOpened').innerHTML = document.getElementsByName('NewCommentBlueDot').length;");
      pageController.Write("            }");
      pageController.Write("            if (document.getElementsByName('NewCommentBlueDot').length == 0) {");
      pageController.Write("              document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSNoNewComments")) + "';");
      pageController.Write("            }");
      pageController.Write("            else if (document.getElementsByName('NewCommentBlueDot').length == 1) {");
      pageController.Write("              document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSNewComment")) + "';");
      pageController.Write("            }");
      pageController.Write("            else {");
      pageController.Write("              document.getElementById('NbTotalCommentsOpenedDesc').innerHTML = ' " + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesShowListJSNewComments")) + "';");
      pageController.Write("            }");
      pageController.Write("            if (document.getElementById('NbTotalCommentsClosed') != null) {");
      pageController.Write("              document.getElementById('NbTotalCommentsClosed').innerHTML = document.getElementById('NbTotalCommentsOpened').innerHTML;");
      pageController.Write("              document.getElementById('NbTotalCommentsClosedDesc').innerHTML = document.getElementById('NbTotalCommentsOpenedDesc').innerHTML;");
      pageController.Write("              if (document.getElementsByName('NewCommentBlueDot').length == 0) {");
      pageController.Write("                $('#NbTotalCommentsClosed').parent().attr('class', 'Link');");
      pageController.Write("              }");
      pageController.Write("              else {");
      pageController.Write("                $('#NbTotalCommentsClosed').parent().attr('class', 'LinkNew');");
      pageController.Write("              }");
      pageController.Write("            }");
      pageController.Write("            document.getElementById('CommentsListSortBy').value = sortBy;");
      pageController.Write("            document.getElementById('CommentsListSortOrder').value = sortOrder;");
      pageController.Write("            if (sortBy == 'DATE_POST') {");
      pageController.Write("              document.getElementById('DateSortOrder').src = '" + pageController.ImagesFolderPath + "sort_' + sortOrder.toLowerCase() + '.svg';");
      pageController.Write("              document.getElementById('DateSortOrder').className = 'SortOrderImage';");
      pageController.Write("              document.getElementById('AuthorSortOrder').className = 'SortOrderImageHidden';");
      pageController.Write("            }");
      pageController.Write("            else {");
      pageController.Write("              document.getElementById('AuthorSortOrder').src = '" + pageController.ImagesFolderPath + "sort_' + sortOrder.toLowerCase() + '.svg';");
      pageController.Write("              document.getElementById('AuthorSortOrder').className = 'SortOrderImage';");
      pageController.Write("              document.getElementById('DateSortOrder').className = 'SortOrderImageHidden';");
      pageController.Write("            }");
      pageController.Write("          }");
      pageController.Write("\t        else");
      pageController.Write("          {");
      pageController.Write("\t          document.getElementById('AjaxErrorIndicator').className = 'AjaxLoader';");
      pageController.Write("\t          document.getElementById('AjaxErrorIndicator').title = xmlhttp.responseText;");
      pageController.Write("          }");
      pageController.Write("        }");
      pageController.Write("\t      else");
      pageController.Write("        {");
      pageController.Write("\t        document.getElementById('AjaxErrorIndicator').className = 'AjaxLoader';");
      pageController.Write("\t        document.getElementById('AjaxErrorIndicator').title = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesErrorMessageServerErrorWhileRetrievingComments")) + "';");
      pageController.Write("        }");
      pageController.Write("      }");
      pageController.Write("\t    else");
      pageController.Write("      {");
      pageController.Write("\t      document.getElementById('AjaxErrorIndicator').className = 'AjaxLoader';");
      pageController.Write("\t      document.getElementById('AjaxErrorIndicator').title = '" + Selnotec.My.Text.StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel("CommentsPagesErrorMessageServerErrorWhileRetrievingComments")) + "';");
      pageController.Write("      }");
      pageController.Write("\t  }");
      pageController.Write("\t}");
      pageController.Write("\txmlhttp.open(\"POST\",\"" + pageController.ScriptPath + "\",true);");
      pageController.Write("\txmlhttp.setRequestHeader(\"Content-Type\", \"application/x-www-form-urlencoded\");");
      // Only the delegator and the sort travel with the request. RefreshListWelcome takes the user
      // from the controller's identities.
      pageController.Write("\txmlhttp.send(\"QUERY=REFRESH_COMMENTS_LIST_WELCOME&ID_USER_DELEGATOR=" + delegatorUserID.ToString() + "&SORT_BY=\" + sortBy + \"&SORT_ORDER=\" + sortOrder);");
      pageController.Write("\tdocument.getElementById('AjaxErrorIndicator').className = 'AjaxLoaderHidden';");
      pageController.Write("\tdocument.getElementById('AjaxLoaderIndicator').className = 'AjaxLoader';");
      pageController.Write("}");
      pageController.Write("function sortCommentsListByDate() {");
      pageController.Write("  if (document.getElementById('CommentsListSortBy').value == 'DATE_POST') {");
      pageController.Write("    if (document.getElementById('CommentsListSortOrder').value == 'ASC') {");
      pageController.Write("      refreshCommentsList('DATE_POST', 'DESC');");
      pageController.Write("    }");
      pageController.Write("    else {");
      pageController.Write("      refreshCommentsList('DATE_POST', 'ASC');");
      pageController.Write("    }");
      pageController.Write("  }");
      pageController.Write("  else {");
      pageController.Write("      refreshCommentsList('DATE_POST', document.getElementById('CommentsListSortOrder').value);");
      pageController.Write("  }");
      pageController.Write("}");
      string sortByFullName = pageController.GetLabel("FullNameOrderPattern", @"FIRSTNAME", @"LASTNAME");
      pageController.Write("function sortCommentsListByAuthor() {");
      pageController.Write("  if (document.getElementById('CommentsListSortBy').value == '" + sortByFullName + "') {");
      pageController.Write("    if (document.getElementById('CommentsListSortOrder').value == 'ASC') {");
      pageController.Write("      refreshCommentsList('" + sortByFullName + "', 'DESC');");
      pageController.Write("    }");
      pageController.Write("    else {");
      pageController.Write("      refreshCommentsList('" + sortByFullName + "', 'ASC');");
      pageController.Write("    }");
      pageController.Write("  }");
      pageController.Write("  else {");
      pageController.Write("      refreshCommentsList('" + sortByFullName + "', document.getElementById('CommentsListSortOrder').value);");
      pageController.Write("  }");
      pageController.Write("}");
      pageController.Write("function autoRefreshCommentsList() {");
      pageController.Write("  if (document.getElementById('CommentsListSortBy') != null && document.getElementById('CommentsListSortOrder') != null) {");
      pageController.Write("    setInterval(\"refreshCommentsList(document.getElementById('CommentsListSortBy').value, document.getElementById('CommentsListSortOrder').value)\", " + pageController.PortalCommentsRefreshFrequency.ToString() + ");");
      pageController.Write("  }");
      pageController.Write("}");
      pageController.Write("</script> ");
    }
    /// <summary>
    /// Renders the welcome-page panel of recent comments across instances, read-only, with each row
    /// linking to its instance through editProcessFromComment. Outside AJAX mode, this call
    /// produces the rows and the new-comment count; in AJAX mode it writes an empty shell that
    /// ShowListJavaScriptsWelcome fills with a refresh. Users without the user-level read right get
    /// no output.
    /// </summary>
    public static void ShowListWelcome(PageController pageController, bool isAjaxMode)
    {
      // In AJAX mode both counters stay zero, so the header first shows the "No" label and the
      // body is written empty and hidden.
      int nbNewComments = 0;
      int nbItems = 0;
      Int32 idDirectory, idUser;
      DataSet comments = null;
      Selnotec.Workflow.Processes.Runtime.CommentsManager commentsManager;
      Int32 delegatorUserID = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
      bool expandComments = pageController.GetHttpParameter("EXPAND_COMMENTS", pageController.PortalCommentsExpandView ? "Y" : "N") == "Y";
      string sortBy = pageController.GetHttpParameter("SORT_BY", pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy);
      string sortOrder = pageController.GetHttpParameter("SORT_ORDER", pageController.PortalCommentsSortOrder);
      if ((sortBy.ToUpper() != "DATE_POST") && (sortBy.ToUpper() != pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME")))
      {
        sortBy = pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy;
      }
      if ((sortOrder.ToUpper() != "ASC") && (sortOrder.ToUpper() != "DESC"))
      {
        sortOrder = pageController.PortalCommentsSortOrder;
      }
      // Same edition-based choice of manager constructor as ShowRssWelcome and RefreshListWelcome.
      if (pageController.LicenseProperties != null)
      {
        if (pageController.LicenseProperties.Edition == Selnotec.Web.UI.LicenseProperties.Editions.EnterpriseEdition
            || pageController.LicenseProperties.Edition == Selnotec.Web.UI.LicenseProperties.Editions.EvaluationEdition)
          commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceHome);
        else
          commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      }
      else
        commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      string rightAlign = "RightAlign";
      //
      // 1. Get the current user ID
      //
      if (!pageController.IsDelegationMode)
      {
        idUser = pageController.CurrentUserIdentity.UserId;
        idDirectory = pageController.CurrentUserIdentity.DirectoryId;
      }
      else
      {
        idUser = pageController.DelegatedUserIdentity.UserId;
        idDirectory = pageController.DelegatedUserIdentity.DirectoryId;
      }
      // Without the read right nothing is written, so the panel does not appear.
      if (!commentsManager.CanReadComment(idUser, idDirectory))
      {
        return;
      }
      //
      // 2. Check for new comment flag
      //
      DateTime userLastVisitDate;
      if (pageController.Request.Cookies["WFGEN_DATELASTVISIT"] != null)
      {
        if (!DateTime.TryParse(pageController.Request.Cookies["WFGEN_DATELASTVISIT"].Value, out userLastVisitDate))
        {
          userLastVisitDate = pageController.CurrentUserIdentity.LastVisitDate;
        }
      }
      else
      {
        userLastVisitDate = pageController.CurrentUserIdentity.LastVisitDate;
      }
      //
      // 3. Display comments view
      //
      if (!isAjaxMode)
      {
        // Same query as the welcome feed: fixed DATE_POST DESC order with the list size setting.
        // The user's sort is applied later on a DataView.
        comments = commentsManager.Comments(!pageController.IsDelegationMode ? (Selnotec.Security.UserIdentity)pageController.CurrentUserIdentity : (Selnotec.Security.UserIdentity)pageController.DelegatedUserIdentity, pageController.Settings, DateTime.MinValue, @"DATE_POST", @"DESC", 1, pageController.PortalCommentsListSize);
        nbItems = comments.Tables["WFPROCESS_INST_COMMENT"].Rows.Count;
        foreach (DataRow commentRow in comments.Tables["WFPROCESS_INST_COMMENT"].Rows)
        {
          // The new-comment count uses the same rule as the per-row flag below. Example: of three
          // rows, one posted by idUser after the last visit and one by another author after it
          // give a count of 1.
          if (Convert.ToDateTime(commentRow["DATE_POST"]) > userLastVisitDate
            && Convert.ToInt32(commentRow["ID_USER_AUTHOR"]) != idUser)
          {
            nbNewComments++;
          }
        }
      }
      pageController.Write("<div id=\"CommentsViewClosed\" name=\"CommentsViewClosed\" class=\"CommentsViewClosed" + rightAlign + "\">");
      pageController.Write("  <a href=\"javascript:{showCommentsView();}\">");
      pageController.Write("    <img class=\"TabImage\" title=\"" + pageController.GetLabel("CommentsPagesShowListOpenCommentsViewToolTip") + "\" border=\"0\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "tab-arrows-closed-" + rightAlign + ".svg\"/>");
      pageController.Write("  </a>");
      pageController.Write("  <table class=\"CommentsListHeader\" cellpadding=\"0\" cellspacing=\"0\">");
      pageController.Write("    <tr class=\"ListRow\">");
      pageController.Write("      <td class=\"CellClosed" + rightAlign + "\">");
      pageController.Write("        <span class=\"Title\"></span><br/>");
      // Both headers here count new comments, not all comments, and use the NewComment label
      // family.
      pageController.Write("        <a class=\"Link" + (nbNewComments == 0 ? string.Empty : "New") + "\" title=\"" + pageController.GetLabel("CommentsPagesShowListOpenCommentsViewToolTip") + "\" href=\"javascript:{showCommentsView();}\">");
      pageController.Write("          <span id=\"NbTotalCommentsClosed\">" + (nbNewComments == 0 ? pageController.GetLabel("CommentsPagesShowListNo") : nbNewComments.ToString()) + "</span>");
      pageController.Write("          <span id=\"NbTotalCommentsClosedDesc\"> " + (nbNewComments == 0 ? pageController.GetLabel("CommentsPagesShowListNoNewComments") : (nbNewComments > 1 ? pageController.GetLabel("CommentsPagesShowListNewComments") : pageController.GetLabel("CommentsPagesShowListNewComment"))) + "</span>");
      pageController.Write("        </a>");
      pageController.Write("      </td>");
      pageController.Write("    </tr>");
      pageController.Write("  </table>");
      pageController.Write("</div>");
      pageController.Write("<div id=\"CommentsViewOpened\" name=\"CommentsViewOpened\" class=\"CommentsViewOpened" + (expandComments ? rightAlign : "Hidden") + "\">");
      pageController.Write("  <a href=\"javascript:{hideCommentsView();}\">");
      pageController.Write("    <img class=\"TabImage\" title=\"" + pageController.GetLabel("CommentsPagesShowListCloseCommentsViewToolTip") + "\" border=\"0\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "tab-comments-close.svg\"/>");
      pageController.Write("  </a>");
      pageController.Write("  <img id=\"AjaxLoaderIndicator\" name=\"AjaxLoaderIndicator\" class=\"AjaxLoaderHidden\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "ajax-loader-indicator.gif\"/>");
      pageController.Write("  <img id=\"AjaxErrorIndicator\" name=\"AjaxErrorIndicator\" class=\"AjaxLoaderHidden\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "ajax-error-indicator.svg\" ondblclick=\"javascript:{showAjaxError();}\"/>");
      pageController.Write("  <div class=\"CommentsViewSubOpened" + rightAlign + "\">");
      pageController.Write("    <table class=\"CommentsListHeader\" cellpadding=\"0\" cellspacing=\"0\">");
      pageController.Write("      <tr class=\"ListRow\">");
      pageController.Write("        <td class=\"CellOpened" + rightAlign + "\">");
      pageController.Write("          <span id=\"NbTotalCommentsOpened\" class=\"Title\">" + (nbNewComments == 0 ? pageController.GetLabel("CommentsPagesShowListNo") : nbNewComments.ToString()) + "</span>");
      pageController.Write("          <span id=\"NbTotalCommentsOpenedDesc\" class=\"Title\"> " + (nbNewComments == 0 ? pageController.GetLabel("CommentsPagesShowListNoNewComments") : (nbNewComments > 1 ? pageController.GetLabel("CommentsPagesShowListNewComments") : pageController.GetLabel("CommentsPagesShowListNewComment"))) + "</span><br />");
      pageController.Write("          <a class=\"Link\" href=\"javascript:{refreshCommentsList(document.getElementById('CommentsListSortBy').value, document.getElementById('CommentsListSortOrder').value);}\">" + pageController.GetLabel("CommentsPagesShowListRefresh") + "</a>");
      // The feed link uses the SHOW_COMMENTS_RSS_WELCOME query and carries only the delegator.
      pageController.Write("          <a class=\"Link\" href=\"" + pageController.PortalUrl + "?QUERY=SHOW_COMMENTS_RSS_WELCOME" + (delegatorUserID != -1 ? "&ID_USER_DELEGATOR=" + delegatorUserID.ToString() : string.Empty) + "\" target=\"_blank\">" + pageController.GetLabel("CommentsPagesShowListSubscribeRssFeed") + "</a>");
      pageController.Write("          <span class=\"Separator\">" + pageController.GetLabel("CommentsPagesShowListSortBy") + "</span>");
      pageController.Write("          <a class=\"Link NoMargin\" href=\"javascript:{sortCommentsListByDate();}\">" + pageController.GetLabel("CommentsPagesShowListDate") + "</a>");
      pageController.Write("          <img id=\"DateSortOrder\" name=\"DateSortOrder\" class=\"SortOrderImage" + (sortBy != "DATE_POST" ? "Hidden" : string.Empty) + "\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "sort_" + pageController.Server.HtmlEncode(sortOrder.ToLower()) + ".svg\"/>");
      pageController.Write("          <span class=\"Separator\">" + pageController.GetLabel("CommentsPagesShowListOr") + "</span>");
      pageController.Write("          <a class=\"Link NoMargin\" href=\"javascript:{sortCommentsListByAuthor();}\">" + pageController.GetLabel("CommentsPagesShowListAuthor") + "</a>");
      pageController.Write("          <img id=\"AuthorSortOrder\" name=\"AuthorSortOrder\" class=\"SortOrderImage" + (sortBy == "DATE_POST" ? "Hidden" : string.Empty) + "\" alt=\"\" src=\"" + pageController.ImagesFolderPath + "sort_" + pageController.Server.HtmlEncode(sortOrder.ToLower()) + ".svg\"/>");
      pageController.Write("        </td>");
      pageController.Write("      </tr>");
      pageController.Write("    </table>");
      pageController.RegisterHiddenField("CommentsListSortBy", sortBy);
      pageController.RegisterHiddenField("CommentsListSortOrder", sortOrder);
      pageController.RegisterHiddenField("CommentsListExpandView", expandComments ? "Y" : "N");
      if (nbItems == 0)
      {
        // The welcome panel never has an input area, so the body is always ReadOnly, with Hidden
        // added when no rows are written.
        pageController.Write("    <div id=\"CommentsListBody\" name=\"CommentsListBody\" class=\"CommentsListBodyReadOnlyHidden\">");
        pageController.Write("      <table id=\"CommentsList\" name=\"CommentsList\" class=\"CommentsList\" cellpadding=\"0\" cellspacing=\"0\">");
        pageController.Write("      </table>");
        pageController.Write("    </div>");
      }
      else
      {
        pageController.Write("    <div id=\"CommentsListBody\" name=\"CommentsListBody\" class=\"CommentsListBodyReadOnly\">");
        pageController.Write("      <table id=\"CommentsList\" name=\"CommentsList\" class=\"CommentsList\" cellpadding=\"0\" cellspacing=\"0\">");
        // Same DataView sort construction as ShowRssWelcome. It reorders only the rows fetched
        // above.
        DataView dv = comments.Tables["WFPROCESS_INST_COMMENT"].DefaultView;
        if (sortBy == pageController.GetLabel("FullNameOrderPattern", @"FIRSTNAME", @"LASTNAME"))
          dv.Sort = pageController.GetLabel("FullNameOrderPattern", @"AUTHOR_FIRSTNAME " + sortOrder, @"AUTHOR_LASTNAME " + sortOrder);
        else
          dv.Sort = sortBy + " " + sortOrder;
        foreach (DataRowView commentRow in dv)
        {
          DateTime commentDate = Convert.ToDateTime(commentRow["DATE_POST"]);
          bool bNewComment = ((commentDate > userLastVisitDate)
                              && (Convert.ToInt32(commentRow["ID_USER_AUTHOR"]) != idUser));
          pageController.Write("        <tr id=\"CommentsListRow-" + commentRow["NUM_COMMENT"]?.ToString() + "\" name=\"CommentsListRow-" + commentRow["NUM_COMMENT"]?.ToString() + "\" class=\"ListRow\">");
          pageController.Write("          <td class=\"ListCell\">");
          pageController.Write("            <table class=\"Comment" + (bNewComment ? " NewComment" : "") + "\" cellpadding=\"0\" cellspacing=\"0\">");
          pageController.Write("              <tr class=\"Row\">");
          pageController.Write("                <td class=\"CellHeader\">");
          if (bNewComment)
          {
            pageController.Write("<strong><span style=\"display:none;\" id=\"NewCommentBlueDot\" name=\"NewCommentBlueDot\"></span></strong>");
          }
          DateTime commentUserTz = pageController.CurrentUserTimeZone.ToLocalTime(commentDate);
          DateTime nowUserTz = pageController.CurrentUserTimeZone.ToLocalTime(System.DateTime.UtcNow);
          string commentDateUserLang;
          if (commentUserTz >= nowUserTz.Date)
          {
            commentDateUserLang = pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
          }
          else if (commentUserTz >= nowUserTz.Date.AddDays(-1))
          {
            commentDateUserLang = pageController.GetLabel("CommentsPagesShowListYesterday") + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
          }
          else if (commentUserTz >= nowUserTz.Date.AddDays(-4))
          {
            commentDateUserLang = pageController.GetLabel("CommentsPagesShowListDay" + Convert.ToUInt32(commentUserTz.DayOfWeek)) + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
          }
          else
          {
            commentDateUserLang = pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortDatePattern) + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
          }
          // Each row header starts with a link to the row's instance. Its text is the
          // request-number label plus the instance id, its title is the HTML-encoded instance
          // name, and it calls editProcessFromComment with that id.
          pageController.Write("  <a class=\"Link\" href=\"javascript:{editProcessFromComment(" + commentRow["ID_PROCESS_INST"]?.ToString() + ");}\" title=\"" + pageController.Server.HtmlEncode(commentRow["PROCESS_INST_NAME"].ToString()) + "\">" + pageController.GetLabel("CommentsPagesShowListRequestNumber") + commentRow["ID_PROCESS_INST"]?.ToString() + "</a>&nbsp;&nbsp;");
          pageController.Write("  <span class=\"CommentHeaderText\"><strong><span class=\"Text DateText\">" + commentDateUserLang + "</span></strong><span class=\"Text\">&nbsp;&ndash;&nbsp;</span><strong><span class=\"Text NameText\">" + pageController.Server.HtmlEncode(string.Format(pageController.GetLabel("FullNamePattern"), commentRow["AUTHOR_FIRSTNAME"].ToString(), commentRow["AUTHOR_LASTNAME"].ToString())) + "</span></strong></span>&nbsp;&nbsp;&nbsp;");
          pageController.Write("                </td>");
          pageController.Write("              </tr>");
          pageController.Write("              <tr class=\"Row\">");
          pageController.Write("                <td class=\"CellMessage\">");
          pageController.Write("                  <span class=\"Text\">" + pageController.Server.HtmlEncode(commentRow["MESSAGE"].ToString()).Replace(Environment.NewLine, @"<br/>").Replace("\n", @"<br/>") + "</span>");
          pageController.Write("                </td>");
          pageController.Write("              </tr>");
          pageController.Write("            </table>");
          pageController.Write("          </td>");
          pageController.Write("        </tr>");
        }
        dv.Dispose();
        pageController.Write("      </table>");
        pageController.Write("    </div>");
      }
      // Null-conditional, because in AJAX mode no dataset was loaded.
      comments?.Dispose();
      pageController.Write("  </div>");
      pageController.Write("</div>");
    }
    /// <summary>
    /// AJAX endpoint behind the welcome refreshCommentsList. It returns the CommentsList table of
    /// the user's recent comments across instances, sorted on a DataView, or a message when reading
    /// is refused or an exception occurs. Rows carry the instance link and new-comment markers but
    /// never delete icons.
    /// </summary>
    public static void RefreshListWelcome(PageController pageController)
    {
      Int32 idDirectory, idUser;
      DataSet comments = null;
      // Declared outside the try so the catch block can dispose whatever was created before a
      // failure.
      DataView commentsDv = null;
      Selnotec.Workflow.Processes.Runtime.CommentsManager commentsManager;
      string sortBy = pageController.GetHttpParameter("SORT_BY", pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy);
      string sortOrder = pageController.GetHttpParameter("SORT_ORDER", pageController.PortalCommentsSortOrder);
      if ((sortBy.ToUpper() != "DATE_POST") && (sortBy.ToUpper() != pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME")))
      {
        sortBy = pageController.PortalCommentsSortBy == "FIRSTNAME,LASTNAME" ? pageController.GetLabel("FullNameOrderPattern", "FIRSTNAME", "LASTNAME") : pageController.PortalCommentsSortBy;
      }
      if ((sortOrder.ToUpper() != "ASC") && (sortOrder.ToUpper() != "DESC"))
      {
        sortOrder = pageController.PortalCommentsSortOrder;
      }
      if (pageController.LicenseProperties != null)
      {
        if (pageController.LicenseProperties.Edition == Selnotec.Web.UI.LicenseProperties.Editions.EnterpriseEdition
            || pageController.LicenseProperties.Edition == Selnotec.Web.UI.LicenseProperties.Editions.EvaluationEdition)
          commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceHome);
        else
          commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      }
      else
        commentsManager = new Selnotec.Workflow.Processes.Runtime.CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      StringBuilder output = new StringBuilder();
      //
      // 1. Get the current user ID and check user rights
      //
      if (!pageController.IsDelegationMode)
      {
        idUser = pageController.CurrentUserIdentity.UserId;
        idDirectory = pageController.CurrentUserIdentity.DirectoryId;
      }
      else
      {
        idUser = pageController.DelegatedUserIdentity.UserId;
        idDirectory = pageController.DelegatedUserIdentity.DirectoryId;
      }
      // The read check here is user-level only: no instance and no manager override.
      bool readAllowed = commentsManager.CanReadComment(idUser, idDirectory);
      //
      // 2. Display comments view
      //
      try
      {
        if (readAllowed)
        {
          //
          // 2.a. Check for new comment flag
          //
          DateTime userLastVisitDate;
          if (pageController.Request.Cookies["WFGEN_DATELASTVISIT"] != null)
          {
            if (!DateTime.TryParse(pageController.Request.Cookies["WFGEN_DATELASTVISIT"].Value, out userLastVisitDate))
            {
              userLastVisitDate = pageController.CurrentUserIdentity.LastVisitDate;
            }
          }
          else
          {
            userLastVisitDate = pageController.CurrentUserIdentity.LastVisitDate;
          }
          //
          // 2.b. Get comments data and building view
          //
          comments = commentsManager.Comments(!pageController.IsDelegationMode ? (Selnotec.Security.UserIdentity)pageController.CurrentUserIdentity : (Selnotec.Security.UserIdentity)pageController.DelegatedUserIdentity, pageController.Settings, DateTime.MinValue, @"DATE_POST", @"DESC", 1, pageController.PortalCommentsListSize);
          // An empty result still returns an empty table, which the browser treats as success; it
          // then hides the body and shows the "No" counter.
          if (comments.Tables["WFPROCESS_INST_COMMENT"].Rows.Count == 0)
          {
            output.Append("<table id=\"CommentsList\" name=\"CommentsList\" class=\"CommentsList\" cellpadding=\"0\" cellspacing=\"0\">");
            output.Append("</table>");
          }
          else
          {
            output.Append("<table id=\"CommentsList\" name=\"CommentsList\" class=\"CommentsList\" cellpadding=\"0\" cellspacing=\"0\">");
            // The user's sort is applied to the returned rows only, because the query itself
            // always orders by DATE_POST DESC.
            commentsDv = comments.Tables["WFPROCESS_INST_COMMENT"].DefaultView;
            if (sortBy == pageController.GetLabel("FullNameOrderPattern", @"FIRSTNAME", @"LASTNAME"))
              commentsDv.Sort = pageController.GetLabel("FullNameOrderPattern", @"AUTHOR_FIRSTNAME " + sortOrder, @"AUTHOR_LASTNAME " + sortOrder);
            else
              commentsDv.Sort = sortBy + " " + sortOrder;
            foreach (DataRowView commentRow in commentsDv)
            {
              DateTime commentDate = Convert.ToDateTime(commentRow["DATE_POST"]);
              bool bNewComment = ((commentDate > userLastVisitDate)
                                  && (Convert.ToInt32(commentRow["ID_USER_AUTHOR"]) != idUser));
              output.Append("  <tr id=\"CommentsListRow-" + commentRow["NUM_COMMENT"]?.ToString() + "\" name=\"CommentsListRow-" + commentRow["NUM_COMMENT"]?.ToString() + "\" class=\"ListRow\">");
              output.Append("    <td class=\"ListCell\">");
              output.Append("      <table class=\"Comment" + (bNewComment ? " NewComment" : "") + "\" cellpadding=\"0\" cellspacing=\"0\">");
              output.Append("        <tr class=\"Row\">");
              output.Append("          <td class=\"CellHeader\">");
              if (bNewComment)
              {
                output.Append("<strong><span style=\"display:none;\" id=\"NewCommentBlueDot\" name=\"NewCommentBlueDot\"></span></strong>");
              }
              DateTime commentUserTz = pageController.CurrentUserTimeZone.ToLocalTime(commentDate);
              DateTime nowUserTz = pageController.CurrentUserTimeZone.ToLocalTime(System.DateTime.UtcNow);
              string commentDateUserLang;
              if (commentUserTz >= nowUserTz.Date)
              {
                commentDateUserLang = pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
              }
              else if (commentUserTz >= nowUserTz.Date.AddDays(-1))
              {
                commentDateUserLang = pageController.GetLabel("CommentsPagesShowListYesterday") + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
              }
              else if (commentUserTz >= nowUserTz.Date.AddDays(-4))
              {
                commentDateUserLang = pageController.GetLabel("CommentsPagesShowListDay" + Convert.ToUInt32(commentUserTz.DayOfWeek)) + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
              }
              else
              {
                commentDateUserLang = pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortDatePattern) + " " + pageController.GetLabel("CommentsPagesShowListAt") + " " + pageController.FormatUtcToLocal(commentDate, pageController.DateTimeFormat.ShortTimePattern);
              }
              output.Append("  <a class=\"Link\" href=\"javascript:{editProcessFromComment(" + commentRow["ID_PROCESS_INST"]?.ToString() + ");}\" title=\"" + pageController.Server.HtmlEncode(commentRow["PROCESS_INST_NAME"].ToString()) + "\">" + pageController.GetLabel("CommentsPagesShowListRequestNumber") + commentRow["ID_PROCESS_INST"]?.ToString() + "</a>&nbsp;&nbsp;");
              output.Append("  <span class=\"CommentHeaderText\"><strong><span class=\"Text DateText\">" + commentDateUserLang + "</span></strong><span class=\"Text\">&nbsp;&ndash;&nbsp;</span><strong><span class=\"Text NameText\">" + pageController.Server.HtmlEncode(string.Format(pageController.GetLabel("FullNamePattern"), commentRow["AUTHOR_FIRSTNAME"].ToString(), commentRow["AUTHOR_LASTNAME"].ToString())) + "</span></strong></span>");
              output.Append("          </td>");
              output.Append("        </tr>");
              output.Append("        <tr class=\"Row\">");
              output.Append("          <td class=\"CellMessage\">");
              output.Append("            <span class=\"Text\">" + pageController.Server.HtmlEncode(commentRow["MESSAGE"].ToString()).Replace(Environment.NewLine, @"<br/>").Replace("\n", @"<br/>") + "</span>");
              output.Append("          </td>");
              output.Append("        </tr>");
              output.Append("      </table>");
              output.Append("    </td>");
              output.Append("  </tr>");
            }
            // The view is disposed and nulled on the success path, so the catch block disposes
            // only objects that are still open.
            commentsDv.Dispose();
            commentsDv = null;
            output.Append("</table>");
          }
          comments.Dispose();
          comments = null;
        }
        else
        {
          output.Append(pageController.GetLabel("CommentsPagesErrorMessageYouAreNotAuthorizeToViewComments"));
        }
      }
      catch (Exception e)
      {
        // On failure the partial markup is replaced by the exception message alone, which keeps
        // the browser's "<table" prefix test reliable.
        output = new StringBuilder();
        output.Append(e.Message);
        commentsDv?.Dispose();
        comments?.Dispose();
      }
      pageController.Write(output.ToString(), false);
    }
    #endregion
  }
}
