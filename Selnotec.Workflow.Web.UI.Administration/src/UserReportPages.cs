/*
 * Builds a printable HTML report about one directory user, chosen by the ID_USER request
 * parameter, for viewers who are administrators or process folder managers. ShowReport checks
 * access, loads the user's name and dates, and writes the page head with a client-side moduleUser
 * function. It then calls the section writers in a fixed order: usage counts, delegations granted,
 * delegations received, participant memberships, managed folders and global list managers. The
 * user's id, names, directory name and report manager are kept in thread-static fields that
 * ShowReport assigns before any section writer reads them, so the writers only work when called
 * from ShowReport. The user's groups are loaded once into an id-to-name table and a
 * comma-separated id list, which feed the last three queries and label their rows.
 */
using System;
using System.Collections;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Web.UI;
using ReportManager = Selnotec.Workflow.Directories.ReportManager;
namespace Selnotec.Workflow.Web.UI.Administration
{
  /// <summary>
  /// Every member is static. All output goes through the PageController passed in, which also
  /// supplies labels, HTML encoding, database settings and the current identity.
  /// </summary>
  public class UserReportPages
  {
    /// <summary>
    /// Id of the reported user, read from the ID_USER parameter in ShowReport, or -1 when the
    /// parameter is absent. ThreadStatic gives each thread its own copy, so requests served on
    /// different threads do not overwrite each other's value.
    /// </summary>
    [ThreadStatic]
    static int userId;
    /// <summary>
    /// Surname of the reported user. It is combined with firstName through the FullNamePattern
    /// label wherever the report shows the user's full name.
    /// </summary>
    [ThreadStatic]
    static string lastName;
    /// <summary>
    /// Given name of the reported user, assigned in ShowReport from the USERS row before any
    /// section is written.
    /// </summary>
    [ThreadStatic]
    static string firstName;
    /// <summary>
    /// Name of the reported user's directory, stored already HTML-encoded, so the participant,
    /// folder and list sections write it without encoding it again. It is assigned only when the
    /// directory lookup in ShowReport returns a row.
    /// </summary>
    [ThreadStatic]
    static string directoryName;
    
    /// <summary>
    /// Report data access object, created in ShowReport from the page's provider name and
    /// connection string. The delegation and participant sections use it for per-row lookups, so it
    /// must be set before they run.
    /// </summary>
    [ThreadStatic]
    static ReportManager myReportManager;

    /// <summary>
    /// Writes the whole report page, or only an error message when the viewer lacks the rights.
    /// Section writers are called in page order, and each query result is disposed right after its
    /// section is written.
    /// </summary>
    public static void ShowReport(PageController pageController)
    {
      // Directory id passed to the participant, folder and list queries. It stays 0 when the
      // directory lookup returns no row.
      int intIdDirectory = 0;

      // Only administrators or process folder managers may see the report. Anyone else gets the
      // security error, and no data is queried.
      if (!(pageController.CurrentUserIdentity.IsAdministrator) && !(pageController.CurrentUserIdentity.IsProcessFolderManager))
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleSecurity"), pageController.GetLabel("ErrorDescriptionUnauthorizedAccess"));
      }
      else
      {
        // -1 is the fallback when the request carries no ID_USER value.
        userId = pageController.GetInt32HttpParameter("ID_USER", -1);

        myReportManager = new ReportManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
        DirectoriesManager directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
        // Reused for each top-level query. Every block adds its criterion, runs the query and
        // clears the collection, so each query sees only its own criterion.
        FilterCriteriaCollection filterCriteriaUserSelection = new FilterCriteriaCollection();
        // Scratch criteria handed to both delegation sections, which clear and refill it for each
        // process, folder and participant lookup.
        FilterCriteriaCollection filterCriteriaSpecificSelection = new FilterCriteriaCollection();
        // Maps each of the user's group ids, as int, to its group name, so the later sections can
        // label group rows without another query.
        Hashtable hashGroups = new Hashtable();
     
        System.Data.DataSet dataSetUsers = directoriesManager.GetUser(userId);
        // The user must exist: an empty USERS table makes Rows[0] throw, and the page stops
        // partway through its output.
        System.Data.DataRow dataRow = dataSetUsers.Tables["USERS"].Rows[0];
        firstName = DataAccess.GetStringFieldValue(dataRow["FIRSTNAME"]);
        lastName = DataAccess.GetStringFieldValue(dataRow["LASTNAME"]);
        string strUserName = DataAccess.GetStringFieldValue(dataRow["USERNAME"]);
        
        // DateTime.UtcNow is passed to the field helper as the fallback value for both dates.
        DateTime dtCreation    = DataAccess.GetDateTimeFieldValue(dataRow, "DATE_CREATION", DateTime.UtcNow);
        DateTime dtLastUpdated = DataAccess.GetDateTimeFieldValue(dataRow, "DATE_UPDATE", DateTime.UtcNow);

        // BuildHtmlHeader opens the document. The scripts written next stay inside the head, which
        // is closed explicitly after them.
        pageController.BuildHtmlHeader(pageController.GetLabel("TitleReportWindows"));
        string title = pageController.GetLabel("TitleReportWindows");
        // When this page sits in a frame whose parent exposes $WFD_USERS_LVL2, the parent dialog's
        // title is set to the report title; otherwise the script does nothing.
        pageController.Write("<script>if(window.parent.$WFD_USERS_LVL2 != null) { window.parent.$WFD_USERS_LVL2.dialog('option', 'title', \"" + title + "\"); }</script>");
        pageController.Write("<script type=\"text/javascript\">");
        // moduleUser fills the hidden fields of FORM_USER_MODULE and submits it. ShowUsageSection
        // writes that form later in the body, but the function only runs on a click after the page
        // has loaded. type is '1' for request cells and '2' for action cells; id_state is 'open',
        // 'closed' or '' for totals; test is 'N' or 'Y'.
        pageController.Write("function moduleUser(type, id_state, test) {");
        pageController.Write("  document.getElementById('FORM_USER_MODULE').QUERY.value='CONTEXT';");
        pageController.Write("  document.getElementById('FORM_USER_MODULE').REQUEST_QUERY.value='MANAGE_INSTANCE_LIST';");
        pageController.Write("  document.getElementById('FORM_USER_MODULE').TYPE.value=type;");
        pageController.Write("  document.getElementById('FORM_USER_MODULE').ID_STATE.value=id_state;");
        pageController.Write("  document.getElementById('FORM_USER_MODULE').TEST.value=test;");
        // JavaScriptStringEncode escapes quotes and control characters so the user name can sit
        // inside the single-quoted literal.
        pageController.Write("  document.getElementById('FORM_USER_MODULE').USERNAME.value='" + System.Web.HttpUtility.JavaScriptStringEncode(strUserName) + "';");
        // Request cells ('1') pass the user as PERSON_ID. Action cells pass -1 there and rely on
        // ID_USER_ASSIGNEE, which is set below for both types.
        pageController.Write("  if (type=='1') {");
        pageController.Write("    document.getElementById('FORM_USER_MODULE').PERSON_ID.value='" + userId.ToString() + "';");
        pageController.Write("  }");
        pageController.Write("  else {");
        pageController.Write("    document.getElementById('FORM_USER_MODULE').PERSON_ID.value='-1';");
        pageController.Write("  }");
        pageController.Write("  document.getElementById('FORM_USER_MODULE').ID_USER_ASSIGNEE.value='" + userId.ToString() + "';");
        pageController.Write("  document.getElementById('FORM_USER_MODULE').submit();");
        pageController.Write("}");
        pageController.Write("</script>");
        
        // Closes the head opened by BuildHtmlHeader, after the two scripts.
        pageController.Write("</head>");
        pageController.Write("<body class=\"ReportPage\">");

        // FORM_REFRESH posts QUERY=USER_REPORT and the same ID_USER back to the script path, so
        // the Refresh link rebuilds this report for the same user.
        pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_REFRESH\" action=\"" + pageController.ScriptPath + "\">", false);
        pageController.Write("<input type=\"hidden\" name=\"QUERY\" id=\"QUERY\" value=\"USER_REPORT\"></input>");
        pageController.Write("<input type=\"hidden\" name=\"ID_USER\" id=\"ID_USER\" value=\"" + userId.ToString() + "\">");
        pageController.Write("</form>");

        pageController.Write("<table class=\"ReportTitleHeader\" cellspacing=\"0\" cellpadding=\"0\"  border=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        // The full name is built from the label pattern first and then HTML-encoded as one string.
        pageController.Write("<td class=\"CellTitle\"><span class=\"Title\">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", firstName, lastName)) + " </span></td>");
        pageController.Write("</tr>");
        pageController.Write("<tr class=\"Row\">");
        // Subtitle shows the user id plus the creation and update dates. Both dates use
        // ToShortDateString, which follows the current thread culture.
        pageController.Write("<td class=\"CellSubTitle\" ><span class=\"SubTitle\">" + pageController.GetLabel("UserFormHeaderUserInformation", userId) + " - " + pageController.GetLabel("GroupFormHeaderCreationDate", dtCreation.ToShortDateString()) + ",&nbsp;" + pageController.GetLabel("GroupFormHeaderUpdatingDate", dtLastUpdated.ToShortDateString()) + " </span></td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");
        
        pageController.Write("<table class=\"ReportLinks no_print\" cellspacing=\"0\" cellpadding=\"0\">");
        pageController.Write("<tr class=\"Row\">");
        // Print calls window.print(); Refresh submits the FORM_REFRESH form written above.
        pageController.Write("<td class=\"Cell\"><span class=\"Label\"><a href=\"javascript:{window.print();}\" class=\"Link\">" + pageController.GetLabel("UsersReportPrintLink") + "</a><a href=\"javascript:{document.getElementById('FORM_REFRESH').submit();}\" class=\"Link\">" + pageController.GetLabel("UsersReportRefreshLink") + "</a></span></td>");
        pageController.Write("</tr>");
        pageController.Write("</table>");

        // --------------------------
        // USED SECTION
        // --------------------------
        ShowUsageSection(pageController);

        // --------------------------
        // DELEGATION SECTION 1
        // Delegations from the selected user to other users
        // --------------------------
        filterCriteriaUserSelection.Add(new FilterCriteria("ID_USER", userId, "WFDELEGATE.ID_USER"));
        // Delegations the user has granted, selected by WFDELEGATE.ID_USER. The section writer
        // reads the rows from the WFDELEGATE_USERS table of this data set.
        System.Data.DataSet dataSetDelegations = myReportManager.GetUserDelegators(filterCriteriaUserSelection);
        ShowDelegationsFromCurrentUser(pageController, dataSetDelegations, filterCriteriaSpecificSelection);
        dataSetDelegations.Dispose();
        // Clearing here keeps the next query filtering only on ID_USER_DELEGATE instead of on both
        // ids.
        filterCriteriaUserSelection.Clear();

        // --------------------------
        // DELEGATION SECTION 2
        // Delegations from other users to the selected user
        // --------------------------
        filterCriteriaUserSelection.Add(new FilterCriteria("ID_USER_DELEGATE", userId, "WFDELEGATE.ID_USER_DELEGATE"));
        // Same query, now selected by WFDELEGATE.ID_USER_DELEGATE: delegations other users have
        // granted to this user. The data set variable is reused after the first one was disposed.
        dataSetDelegations = myReportManager.GetUserDelegators(filterCriteriaUserSelection);
        ShowDelegationsFromOtherUsers(pageController, dataSetDelegations, filterCriteriaSpecificSelection);
        dataSetDelegations.Dispose();
        filterCriteriaUserSelection.Clear();

        // ---------------------------------------
        // FILL HASHTABLE + SHOW SECTION MANAGEMENT
        // ---------------------------------------
        filterCriteriaUserSelection.Add(new FilterCriteria("ID_USER", userId));
        // Groups matched by the user's ID_USER, returning only GROUPNAME and ID_GROUP. The
        // criterion added just above stays in the collection for the GetUsers call below.
        System.Data.DataSet dataSetGroups = directoriesManager.GetGroups(0, 0, new string[] { "GROUPNAME", "ID_GROUP" }, null, filterCriteriaUserSelection);

        // Comma-separated group ids; for example, groups 4, 9 and 12 give "4,9,12". It stays empty
        // when the user belongs to no group.
        string strGroups = "";

        for (int i = 0; i < dataSetGroups.Tables["GROUPS"].Rows.Count; i++)
        {
          // Keys are ints from GetInt32FieldValue, -1 for a null id, which matches the int lookups
          // in the section writers. Hashtable.Add throws if the same id appears twice.
          hashGroups.Add(DataAccess.GetInt32FieldValue(dataSetGroups.Tables["GROUPS"].Rows[i]["ID_GROUP"], -1), dataSetGroups.Tables["GROUPS"].Rows[i]["GROUPNAME"]);
          // The first id is appended without a comma and later ones with a leading comma, so the
          // list never starts or ends with a separator.
          strGroups += (i > 0) ? "," + dataSetGroups.Tables["GROUPS"].Rows[i]["ID_GROUP"]?.ToString() : dataSetGroups.Tables["GROUPS"].Rows[i]["ID_GROUP"].ToString();
        }
        dataSetGroups.Dispose();

        // Same ID_USER filter, used here only to fetch the user's directory name and id.
        dataSetUsers = directoriesManager.GetUsers(0, 0, new string[] { "USERNAME", "ID_USER", "DIRNAME", "ID_DIRECTORY" }, null, filterCriteriaUserSelection);
        // Only the first row is read. When none comes back, intIdDirectory keeps 0 and
        // directoryName is not assigned.
        if (dataSetUsers.Tables["USERS"].Rows.Count > 0)
        {
          // Encoded once here, so the sections write directoryName as it is.
          directoryName = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(dataSetUsers.Tables["USERS"].Rows[0]["DIRNAME"]));
          intIdDirectory = DataAccess.GetInt32FieldValue(dataSetUsers.Tables["USERS"].Rows[0]["ID_DIRECTORY"], -1);
        }
        dataSetUsers.Dispose();

        // Participant rows matched through the user, its groups or its directory, passed as the
        // user id, the group list string and the directory id.
        System.Data.DataSet dataSetParticipant = myReportManager.GetProcessParticipant(userId, strGroups, intIdDirectory);
        ShowParticipantSection(pageController, dataSetParticipant, hashGroups);
        dataSetParticipant.Dispose();
        
        // Folder management rows matched the same three ways; group names are taken from
        // hashGroups.
        System.Data.DataSet dataSetFolders = myReportManager.GetManagedFolders(userId, strGroups, intIdDirectory);
        ShowFoldersSection(pageController, dataSetFolders, hashGroups);
        dataSetFolders.Dispose();
        
        // Global list manager rows, matched by user, groups and directory like the two sections
        // above.
        System.Data.DataSet dataSetGlobalLists = myReportManager.GetGlobalListManagers(userId, strGroups, intIdDirectory);
        ShowGlobalListsSection(pageController, dataSetGlobalLists, hashGroups);
        dataSetGlobalLists.Dispose();
        
        // Closes the body and the document opened by BuildHtmlHeader.
        pageController.Write("</body></html>");
      }
    }

    /// <summary>
    /// Writes the usage tables and then the hidden form that moduleUser submits. Eight counts come
    /// from the instance manager, one for each mix of requester or assignee, open or closed, and
    /// TEST N or Y. Request counts filter on PI.ID_USER_REQUESTER and call GetRequestListCount;
    /// action counts filter on AI.ID_USER_ASSIGNEE and call GetActionListCount.
    /// </summary>
    static void ShowUsageSection(PageController pageController)
    {
      ManageInstancesManager manageInstancesManager = new ManageInstancesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      
      // For a viewer flagged as process supervisor with limited access, each count is also given
      // the SQL restriction built by the identity for alias "PI". For other viewers the string is
      // empty and the flag passed along is false.
      string requestsForSuperUsers = (pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight) ? pageController.CurrentUserIdentity.GetRequestsForSuperUsersSQLQuery("PI", null) : string.Empty;

      FilterCriteriaCollection filterCriteria;
      filterCriteria = new FilterCriteriaCollection();
      // Action count, open, TEST N: the assignee is the user and the state is open.
      filterCriteria.Add(new FilterCriteria("ID_USER", userId, "AI.ID_USER_ASSIGNEE"));
      filterCriteria.Add(new FilterCriteria("ID_STATE", "open", "AI.ID_STATE"));
      filterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST"));
      int intRowOpenNormalRequestAssigned = manageInstancesManager.GetActionListCount(filterCriteria, "", new Hashtable(), "", "", "", pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestsForSuperUsers);

      // Each count clears the collection first, so only its own three criteria apply.
      filterCriteria.Clear();
      filterCriteria.Add(new FilterCriteria("ID_USER", userId, "AI.ID_USER_ASSIGNEE"));
      filterCriteria.Add(new FilterCriteria("ID_STATE", "closed", "AI.ID_STATE"));
      filterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST"));
      int intRowClosedNormalRequestAssigned = manageInstancesManager.GetActionListCount(filterCriteria, "", new Hashtable(), "", "", "", pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestsForSuperUsers);

      filterCriteria.Clear();
      // Request counts filter on the requester rather than the assignee.
      filterCriteria.Add(new FilterCriteria("ID_USER_REQUESTER", userId, "PI.ID_USER_REQUESTER"));
      filterCriteria.Add(new FilterCriteria("ID_STATE", "open", "PI.ID_STATE"));
      filterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST"));
      int intRowOpenNormalRequest = manageInstancesManager.GetRequestListCount(filterCriteria, "", new Hashtable(), "", false, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestsForSuperUsers);

      filterCriteria.Clear();
      filterCriteria.Add(new FilterCriteria("ID_USER_REQUESTER", userId, "PI.ID_USER_REQUESTER"));
      filterCriteria.Add(new FilterCriteria("ID_STATE", "closed", "PI.ID_STATE"));
      filterCriteria.Add(new FilterCriteria("TEST", "N", "PI.TEST"));
      int intRowClosedNormalRequest = manageInstancesManager.GetRequestListCount(filterCriteria, "", new Hashtable(), "", false, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestsForSuperUsers);

      filterCriteria.Clear();
      filterCriteria.Add(new FilterCriteria("ID_USER", userId, "AI.ID_USER_ASSIGNEE"));
      filterCriteria.Add(new FilterCriteria("ID_STATE", "open", "AI.ID_STATE"));
      // The four counts from here on mirror the four above, with TEST = Y in place of N.
      filterCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST"));
      int intRowOpenTestRequestAssigned = manageInstancesManager.GetActionListCount(filterCriteria, "", new Hashtable(), "", "", "", pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestsForSuperUsers);

      filterCriteria.Clear();
      filterCriteria.Add(new FilterCriteria("ID_USER", userId, "AI.ID_USER_ASSIGNEE"));
      filterCriteria.Add(new FilterCriteria("ID_STATE", "closed", "AI.ID_STATE"));
      filterCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST"));
      int intRowClosedTestRequestAssigned = manageInstancesManager.GetActionListCount(filterCriteria, "", new Hashtable(), "", "", "", pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestsForSuperUsers);

      filterCriteria.Clear();
      filterCriteria.Add(new FilterCriteria("ID_USER_REQUESTER", userId, "PI.ID_USER_REQUESTER"));
      filterCriteria.Add(new FilterCriteria("ID_STATE", "open", "PI.ID_STATE"));
      filterCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST"));
      int intRowOpenTestRequest = manageInstancesManager.GetRequestListCount(filterCriteria, "", new Hashtable(), "", false, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestsForSuperUsers);

      filterCriteria.Clear();
      filterCriteria.Add(new FilterCriteria("ID_USER_REQUESTER", userId, "PI.ID_USER_REQUESTER"));
      filterCriteria.Add(new FilterCriteria("ID_STATE", "closed", "PI.ID_STATE"));
      filterCriteria.Add(new FilterCriteria("TEST", "Y", "PI.TEST"));
      int intRowClosedTestRequest = manageInstancesManager.GetRequestListCount(filterCriteria, "", new Hashtable(), "", false, pageController.CurrentUserIdentity.IsProcessSupervisorWithLimitedAccessRight, requestsForSuperUsers);

      pageController.Write("<table class=\"MainSection\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("UsersReportUsageTitle") + "</span></td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");

      // Posts to show.aspx under the application root into the window named WFGEN_TEST. Its hidden
      // fields start empty and are filled by moduleUser on click; FILTER_PROCESSID is fixed at -1.
      pageController.Write("<form style=\"margin:0px\" method=\"POST\" id=\"FORM_USER_MODULE\" action=\"" + pageController.ResolveUrl("~") + "show.aspx\" method=\"post\" target=\"WFGEN_TEST\">", false);
      pageController.RegisterHiddenField("QUERY", "");
      pageController.RegisterHiddenField("REQUEST_QUERY", "");
      pageController.RegisterHiddenField("TYPE", "");
      pageController.RegisterHiddenField("ID_STATE", "");
      pageController.RegisterHiddenField("TEST", "");
      pageController.RegisterHiddenField("USERNAME", "");
      pageController.RegisterHiddenField("PERSON_ID", "");
      pageController.RegisterHiddenField("ID_USER_ASSIGNEE", "");
      pageController.RegisterHiddenField("FILTER_PROCESSID", "-1");
      pageController.Write("</form>");
     
      // Requests table: the columns are in progress, closed and total, and the rows are normal and
      // test.
      pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellHeaderCaption\">" + pageController.GetLabel("UsersReportUsageRequestTitle") + "</td>");
      pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("UsersReportUsageInprogressRequestHeader") + "</td>");
      pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("UsersReportUsageClosedRequestHeader") + "</td>");
      pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("UsersReportUsageTotalRequestHeader") + "</td>");
      pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("UsersReportRealRequestCell") + "</span></td>");
      // A non-zero count becomes a clickable cell that calls moduleUser with its type, state and
      // test flag; a zero count is plain text. Example: 3 open and 0 closed normal requests give a
      // clickable 3, a plain 0 and a clickable total of 3.
      if (intRowOpenNormalRequest != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('1','open','N')\"><span class=\"Label\">" + intRowOpenNormalRequest.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + intRowOpenNormalRequest.ToString() + "</span></td>");
      }
      
      if (intRowClosedNormalRequest != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('1','closed','N')\"><span class=\"Label\">" + intRowClosedNormalRequest.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\" ><span class=\"Label\">" + intRowClosedNormalRequest.ToString() + "</span></td>");
      }

      // Total of the open and closed counts. Its link passes '' as the state.
      int sumUsageNormalRequest = intRowOpenNormalRequest + intRowClosedNormalRequest;
      if (sumUsageNormalRequest != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('1','','N')\"><span class=\"Label\">" + sumUsageNormalRequest.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + sumUsageNormalRequest.ToString() + "</span></td>");
      }
      
      pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");
      pageController.Write("<tr class=\"AltRow\">");
      // The test row uses the AltRow class and passes 'Y' as the test flag.
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\"> " + pageController.GetLabel("UsersReportRequestInTestCell") + "</span></td>");
      if (intRowOpenTestRequest != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('1','open','Y')\"><span class=\"Label\">" + intRowOpenTestRequest.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + intRowOpenTestRequest.ToString() + "</span></td>");
      }
      if (intRowClosedTestRequest != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('1','closed','Y')\"><span class=\"Label\">" + intRowClosedTestRequest.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + intRowClosedTestRequest.ToString() + "</span></td>");
      }
      // Test total, same rule as the normal total: it is clickable only when non-zero.
      int sumUsageTestRequest = intRowOpenTestRequest + intRowClosedTestRequest;
      if (sumUsageTestRequest != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('1','','Y')\"><span class=\"Label\">" + sumUsageTestRequest.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + sumUsageTestRequest.ToString() + "</span></td>");
      }
      
			pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      
      // Actions table with the same layout as the requests table, built from the assignee counts
      // and type '2'.
      pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellHeaderCaption\">" + pageController.GetLabel("UsersReportUsageActionsTitle") + "</td>");
      pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("UsersReportUsageInprogressActionsHeader") + "</td>");
      pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("UsersReportUsageClosedActionsHeader") + "</td>");
      pageController.Write("<td class=\"CellHeader\">" + pageController.GetLabel("UsersReportUsageTotalActionsHeader") + "</td>");
      pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("UsersReportRealActionsCell") + "</span></td>");
      // type '2' makes moduleUser set PERSON_ID to -1, so only ID_USER_ASSIGNEE identifies the
      // user.
      if (intRowOpenNormalRequestAssigned != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('2','open','N')\"><span class=\"Label\">" + intRowOpenNormalRequestAssigned.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\" ><span class=\"Label\">" + intRowOpenNormalRequestAssigned.ToString() + "</span></td>");
      }
      if (intRowClosedNormalRequestAssigned != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('2','closed','N')\"><span class=\"Label\">" + intRowClosedNormalRequestAssigned.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + intRowClosedNormalRequestAssigned.ToString() + "</span></td>");
      }
      // Total of the open and closed normal actions; a zero total stays plain text.
      int sumNormalRequestAssigned = intRowOpenNormalRequestAssigned + intRowClosedNormalRequestAssigned;
      if (sumNormalRequestAssigned != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('2','','N')\"><span class=\"Label\">" + sumNormalRequestAssigned.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + sumNormalRequestAssigned.ToString() + "</span></td>");
      }
      
      pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");
      pageController.Write("<tr class=\"AltRow\">");
      pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + pageController.GetLabel("UsersReportActionsInTestCell") + " </span></td>");
      if (intRowOpenTestRequestAssigned != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('2','open','Y')\"><span class=\"Label\">" + intRowOpenTestRequestAssigned.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + intRowOpenTestRequestAssigned.ToString() + "</span></td>");
      }
      if (intRowClosedTestRequestAssigned != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('2','closed','Y')\"><span class=\"Label\">" + intRowClosedTestRequestAssigned.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + intRowClosedTestRequestAssigned.ToString() + "</span></td>");
      }
      // Total of the open and closed test actions, linked with state '' and test 'Y' when
      // non-zero.
      int sumTestRequestAssigned = intRowOpenTestRequestAssigned + intRowClosedTestRequestAssigned;
      if (sumTestRequestAssigned != 0)
      {
        pageController.Write("<td class=\"CellValueLink\" onmouseover=\"this.className='CellValueLinkHighLight'\" onmouseout=\"this.className='CellValueLink'\" onclick=\"javascript:moduleUser('2','','Y')\"><span class=\"Label\">" + sumTestRequestAssigned.ToString() + "</span></td>");
      }
      else
      {
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + sumTestRequestAssigned.ToString() + "</span></td>");
      }
      pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
    }

    /// <summary>
    /// Writes the table of delegations the reported user has granted, one HTML row per row of
    /// WFDELEGATE_USERS. Process, folder and participant names are fetched for each row through
    /// myReportManager, using the caller's scratch criteria collection.
    /// </summary>
    static void ShowDelegationsFromCurrentUser(PageController pageController, System.Data.DataSet delegations, FilterCriteriaCollection filterCriteriaSpecificSelection)
    {
      // Toggled before each row, so the first row is Row, the second AltRow, and so on. The hover
      // class adds HighLight to the current class name.
      bool flip = false;

      pageController.Write("<table class=\"MainSection\" cellpadding=\"0\" cellspacing=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      // Section title is the label followed by the encoded full name of the reported user.
      pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("UsersReportDelegationTitlePart1") + " " + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", firstName, lastName)) + "</span></td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");
      
      pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellHeaderCaption\"><span class=\"Label\">" + pageController.GetLabel("UsersReportProcessLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportParticipantLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportGlobalLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportDelegatedUserNameLabelTo") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportFromLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportToLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");

      foreach (System.Data.DataRow row in delegations.Tables["WFDELEGATE_USERS"].Rows)
      {
        flip = !flip;

        pageController.Write("<tr class=\"" + ((flip) ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + ((flip) ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + ((flip) ? "Row" : "AltRow") + "'\">");

        DateTime? dtDateBegin = DataAccess.GetNullableDateTimeFieldValue(row, "DATE_BEGIN");
        DateTime? dtDateEnd   = DataAccess.GetNullableDateTimeFieldValue(row, "DATE_END");

        // A delegation is greyed (LabelDisabled) only when both dates are set and the current UTC
        // time is before the start or after the end. A delegation with either date missing always
        // shows as active. Example: a begin date of tomorrow gives LabelDisabled.
        string strClass = (dtDateBegin != null && dtDateEnd != null && (dtDateBegin > DateTime.UtcNow || dtDateEnd < DateTime.UtcNow)) ? "class=\"LabelDisabled\"" : "class=\"Label\"";

        // A null process shows the UsersReportAllLabel text instead of a process name.
        if (row["ID_PROCESS"] == System.DBNull.Value)
        {
          pageController.Write("<td class=\"CellCaption\"><span " + strClass + ">" + pageController.GetLabel("UsersReportAllLabel") + "</span></td>");
        }
        else
        {
          // Two lookups: the process row gives its folder id, then the folder row gives the folder
          // name. Both tables must return a row, because Rows[0] is read directly.
          filterCriteriaSpecificSelection.Clear();
          filterCriteriaSpecificSelection.Add(new FilterCriteria("ID_PROCESS", DataAccess.GetInt32FieldValue(row["ID_PROCESS"], -1)));
          System.Data.DataSet information = myReportManager.GetProcessInformation(filterCriteriaSpecificSelection);
          filterCriteriaSpecificSelection.Clear();
          filterCriteriaSpecificSelection.Add(new FilterCriteria("ID_FOLDER", DataAccess.GetInt32FieldValue(information.Tables["WFPROCESS"].Rows[0]["ID_FOLDER"], -1)));
          System.Data.DataSet informationFolder = myReportManager.GetFolderInformation(filterCriteriaSpecificSelection);

          // Caption reads "folder / process vN". Each name is encoded separately, and the version
          // is appended as an integer.
          pageController.Write("<td class=\"CellCaption\"><span " + strClass + ">" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(informationFolder.Tables["WFFOLDER"].Rows[0], "NAME")) + " / " + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(information.Tables["WFPROCESS"].Rows[0], "NAME")) + " v" + DataAccess.GetInt32FieldValue(information.Tables["WFPROCESS"].Rows[0], "VERSION").ToString() + "</span></td>");
        }

        // A null participant shows UsersReportAllLabel and leaves the global column blank.
        if (row["ID_PARTICIPANT"] == System.DBNull.Value)
        {
          pageController.Write("<td class=\"CellValue\"><span " + strClass + ">" + pageController.GetLabel("UsersReportAllLabel") + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span " + strClass + ">&nbsp;</span></td>");
        }
        else
        {
          filterCriteriaSpecificSelection.Clear();
          filterCriteriaSpecificSelection.Add(new FilterCriteria("ID_PARTICIPANT", DataAccess.GetInt32FieldValue(row["ID_PARTICIPANT"], -1)));
          System.Data.DataSet information = myReportManager.GetParticipantInformation(filterCriteriaSpecificSelection);
          // Global-scope participants (GLOBAL_SCOPE "Y") get " (G)" after the name and an "x" in
          // the global column. The name is encoded; the suffix is literal.
          pageController.Write((DataAccess.GetStringFieldValue(information.Tables["WFPARTICIPANT"].Rows[0], "GLOBAL_SCOPE") == "Y") ? "<td class=\"CellValue\"><span " + strClass + ">" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(information.Tables["WFPARTICIPANT"].Rows[0], "NAME")) + " (G)</span></td>" : "<td class=\"CellValue\"><span " + strClass + ">" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(information.Tables["WFPARTICIPANT"].Rows[0], "NAME")) + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span " + strClass + ">");
          pageController.Write((DataAccess.GetStringFieldValue(information.Tables["WFPARTICIPANT"].Rows[0], "GLOBAL_SCOPE") == "Y") ? "x" : "&nbsp;");
          pageController.Write("</span></td>");
        }

        // The name here comes from the delegation row's own FIRSTNAME and LASTNAME, not from the
        // reported user.
        pageController.Write("<td class=\"CellValue\"><span " + strClass + ">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", DataAccess.GetStringFieldValue(row, "FIRSTNAME"), DataAccess.GetStringFieldValue(row, "LASTNAME"))) + "</span></td>");
        // A missing date shows as a blank cell. A present date is treated as UTC and formatted in
        // local time with the short date pattern.
        pageController.Write((dtDateBegin == null) ? "<td class=\"CellValue\"><span " + strClass + ">&nbsp;</span></td>" : "<td class=\"CellValue\"><span " + strClass + ">" + pageController.FormatUtcToLocal(dtDateBegin.Value, pageController.DateTimeFormat.ShortDatePattern) + "</span></td>");
        pageController.Write((dtDateEnd == null) ? "<td class=\"CellValue\"><span " + strClass + ">&nbsp;</span></td>" : "<td class=\"CellValue\"><span " + strClass + ">" + pageController.FormatUtcToLocal(dtDateEnd.Value, pageController.DateTimeFormat.ShortDatePattern) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
      }

      pageController.Write("</table>");
    }

    /// <summary>
    /// Same layout and per-row logic as ShowDelegationsFromCurrentUser, applied to delegations
    /// granted to the reported user; only the title label and the name column header differ. A
    /// layout change in one of the two has to be repeated in the other to keep the tables alike.
    /// </summary>
    static void ShowDelegationsFromOtherUsers(PageController pageController, System.Data.DataSet delegations, FilterCriteriaCollection filterCriteriaSpecificSelection)
    {
      bool flip = false;

      pageController.Write("<table class=\"MainSection\" cellpadding=\"0\" cellspacing=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("UsersReportDelegationTitlePart2") + " " + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", firstName, lastName)) + "</span></td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");

      pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellHeaderCaption\"><span class=\"Label\">" + pageController.GetLabel("UsersReportProcessLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportParticipantLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportGlobalLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportUserNameLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportFromLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportToLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");

      foreach (System.Data.DataRow row in delegations.Tables["WFDELEGATE_USERS"].Rows)
      {
        flip = !flip;

        pageController.Write("<tr class=\"" + ((flip) ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + ((flip) ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + ((flip) ? "Row" : "AltRow") + "'\">");

        DateTime? dtDateBegin = DataAccess.GetNullableDateTimeFieldValue(row, "DATE_BEGIN");
        DateTime? dtDateEnd   = DataAccess.GetNullableDateTimeFieldValue(row, "DATE_END");

        // Same greying rule as the other delegation table: both dates must be present and now must
        // fall outside them.
        string strClass = (dtDateBegin != null && dtDateEnd != null && (dtDateBegin > DateTime.UtcNow || dtDateEnd < DateTime.UtcNow)) ? "class=\"LabelDisabled\"" : "class=\"Label\"";

        if (row["ID_PROCESS"] == System.DBNull.Value)
        {
          pageController.Write("<td class=\"CellCaption\"><span " + strClass + ">" + pageController.GetLabel("UsersReportAllLabel") + "</span></td>");
        }
        else
        {
          // Process lookup, then folder lookup, both reading Rows[0] directly.
          filterCriteriaSpecificSelection.Clear();
          filterCriteriaSpecificSelection.Add(new FilterCriteria("ID_PROCESS", DataAccess.GetInt32FieldValue(row["ID_PROCESS"], -1)));
          System.Data.DataSet information = myReportManager.GetProcessInformation(filterCriteriaSpecificSelection);
          filterCriteriaSpecificSelection.Clear();
          filterCriteriaSpecificSelection.Add(new FilterCriteria("ID_FOLDER", DataAccess.GetInt32FieldValue(information.Tables["WFPROCESS"].Rows[0]["ID_FOLDER"], -1)));
          System.Data.DataSet informationFolder = myReportManager.GetFolderInformation(filterCriteriaSpecificSelection);
          pageController.Write("<td class=\"CellCaption\"><span " + strClass + ">" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(informationFolder.Tables["WFFOLDER"].Rows[0], "NAME")) + " / " + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(information.Tables["WFPROCESS"].Rows[0], "NAME")) + " v" + DataAccess.GetInt32FieldValue(information.Tables["WFPROCESS"].Rows[0], "VERSION").ToString() + "</span></td>");
        }

        if (row["ID_PARTICIPANT"] == System.DBNull.Value)
        {
          pageController.Write("<td class=\"CellValue\"><span " + strClass + ">" + pageController.GetLabel("UsersReportAllLabel") + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span " + strClass + ">&nbsp;</span></td>");
        }
        else
        {
          // Participant lookup; the "(G)" suffix and the "x" both depend on GLOBAL_SCOPE being
          // "Y".
          filterCriteriaSpecificSelection.Clear();
          filterCriteriaSpecificSelection.Add(new FilterCriteria("ID_PARTICIPANT", DataAccess.GetInt32FieldValue(row["ID_PARTICIPANT"], -1)));
          System.Data.DataSet information = myReportManager.GetParticipantInformation(filterCriteriaSpecificSelection);
          pageController.Write((DataAccess.GetStringFieldValue(information.Tables["WFPARTICIPANT"].Rows[0], "GLOBAL_SCOPE") == "Y") ? "<td class=\"CellValue\"><span " + strClass + ">" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(information.Tables["WFPARTICIPANT"].Rows[0], "NAME")) + " (G)</span></td>" : "<td class=\"CellValue\"><span " + strClass + ">" + pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(information.Tables["WFPARTICIPANT"].Rows[0], "NAME")) + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span " + strClass + ">");
          pageController.Write((DataAccess.GetStringFieldValue(information.Tables["WFPARTICIPANT"].Rows[0], "GLOBAL_SCOPE") == "Y") ? "x" : "&nbsp;");
          pageController.Write("</span></td>");
        }

        pageController.Write("<td class=\"CellValue\"><span " + strClass + ">" + pageController.Server.HtmlEncode(pageController.GetLabel("FullNamePattern", DataAccess.GetStringFieldValue(row, "FIRSTNAME"), DataAccess.GetStringFieldValue(row, "LASTNAME"))) + "</span></td>");
        pageController.Write((dtDateBegin == null) ? "<td class=\"CellValue\"><span " + strClass + ">&nbsp;</span></td>" : "<td class=\"CellValue\"><span " + strClass + ">" + pageController.FormatUtcToLocal(dtDateBegin.Value, pageController.DateTimeFormat.ShortDatePattern) + "</span></td>");
        pageController.Write((dtDateEnd == null) ? "<td class=\"CellValue\"><span " + strClass + ">&nbsp;</span></td>" : "<td class=\"CellValue\"><span " + strClass + ">" + pageController.FormatUtcToLocal(dtDateEnd.Value, pageController.DateTimeFormat.ShortDatePattern) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
      }

     pageController.Write("</table>");
    }

    /// <summary>
    /// Writes the participant table, merging consecutive rows that share PROCESS_NAME and
    /// PARTICIPANT_NAME into one HTML row. The current group's values are held in the str...NP
    /// variables and written only when the next row starts a new group, or after the loop for the
    /// last group. Merging only covers neighbouring rows, so the data must arrive ordered by
    /// process and participant for each pair to appear once.
    /// </summary>
    static void ShowParticipantSection(PageController pageController, System.Data.DataSet informationProcess, Hashtable groupsCollection)
    {
      // strProcess and strParticipant hold the key of the group being collected. They are empty
      // before the first row, which prevents a flush on that row.
      string strProcess = "";
      string strParticipant = "";
      string strDirectoryNP = "";
      string strFolderNP_VP = "";
      string strParticipantNP = "";
      string strGlobalNP = "";
      string strRoleNP = "";
      string strGroupNP = "";
      string strUserNP = "";
      string strCoordinatorNP = "";
      bool flip = false;
      
      // Local criteria, used only for the per-row folder lookup.
      FilterCriteriaCollection filterCriteriaSpecificSelection = new FilterCriteriaCollection();

      pageController.Write("<table class=\"MainSection\" cellpadding=\"0\" cellspacing=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("UsersReportParticipantTitle") + "</span></td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");

      pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellHeaderCaption\"><span class=\"Label\">" + pageController.GetLabel("UsersReportProcessLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportParticipantLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportGlobalLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\" ><span class=\"Label\">" + pageController.GetLabel("UsersReportRoleLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportDirectoryLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportGroupLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportUserNameLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportCoordinatorNameLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");

      foreach (System.Data.DataRow row in informationProcess.Tables["WFPARTICIPANT"].Rows)
      {
        // && binds tighter than ||, so the code flushes when the process or the participant
        // changed, in each case only once a previous row exists. Example: rows (P1, A), (P1, A),
        // (P1, B) write nothing on the first two rows and write the P1/A row on the third.
        if (row["PROCESS_NAME"].ToString() != strProcess && strProcess != "" || row["PARTICIPANT_NAME"].ToString() != strParticipant && strParticipant != "")
        {
          flip = !flip;

          pageController.Write("<tr class=\"" + ((flip) ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + ((flip) ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + ((flip) ? "Row" : "AltRow") + "'\">");
          // Folder, participant, role and directory values are already encoded when stored. The
          // user and coordinator names are encoded here, at output.
          pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + strFolderNP_VP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strParticipantNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strGlobalNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strRoleNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strDirectoryNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strGroupNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(strUserNP) + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(strCoordinatorNP) + "</span></td>");
          pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
          pageController.Write("</tr>");

          // Only the columns that accumulate or are set conditionally are reset. Folder,
          // participant, global and role are overwritten by every row anyway.
          strDirectoryNP = "";
          strGroupNP = "";
          strUserNP = "";
          strCoordinatorNP = "";
        }

        filterCriteriaSpecificSelection.Clear();
        filterCriteriaSpecificSelection.Add(new FilterCriteria("ID_FOLDER", DataAccess.GetInt32FieldValue(row["ID_FOLDER"], -1)));
        // One folder query per row to get the folder name; the table must return a row.
        System.Data.DataSet informationFolder = myReportManager.GetFolderInformation(filterCriteriaSpecificSelection);
        // Folder, process name and version are joined into "folder/process vN" and encoded as one
        // string; a null version shows as v-1.
        strFolderNP_VP = pageController.Server.HtmlEncode(informationFolder.Tables["WFFOLDER"].Rows[0]["NAME"]?.ToString() + "/" + DataAccess.GetStringFieldValue(row["PROCESS_NAME"]) + " v" + DataAccess.GetInt32FieldValue(row["VERSION"], -1).ToString());
        strParticipantNP = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(row["PARTICIPANT_NAME"]));
        strGlobalNP = (DataAccess.GetStringFieldValue(row["GLOBAL_SCOPE"]) == "Y") ? "x" : "&nbsp;";
        // The role text is taken from DESCRIPTION_EN.
        strRoleNP = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(row["DESCRIPTION_EN"]));
      
        // A non-null directory id shows the reported user's directory name. -1, the fallback for a
        // null id, leaves the column as it was.
        if (DataAccess.GetInt32FieldValue(row["ID_DIRECTORY"], -1) != -1)
        {
          strDirectoryNP = directoryName;
        }

        // Group names accumulate within a group: rows matched through groups 4 and 9 give the name
        // of group 4, a <br/>, then the name of group 9. The id must be a key in groupsCollection;
        // a missing key yields null, and ToString then throws.
        if (DataAccess.GetInt32FieldValue(row["ID_GROUP"], -1) != -1)
        {
          if (string.IsNullOrEmpty(strGroupNP))
          {
            strGroupNP = pageController.Server.HtmlEncode(groupsCollection[DataAccess.GetInt32FieldValue(row["ID_GROUP"], -1)].ToString());
          }
          else
          {
            // Later group names get a line break in front. The names are encoded; the break tag is
            // not.
            strGroupNP += "<br/>" + pageController.Server.HtmlEncode(groupsCollection[DataAccess.GetInt32FieldValue(row["ID_GROUP"], -1)].ToString());
          }
        }

        if (DataAccess.GetInt32FieldValue(row["ID_USER"], -1) != -1)
        {
          // The user column shows the reported user's full name whenever any row of the group has
          // a non-null ID_USER.
          strUserNP = pageController.GetLabel("FullNamePattern", firstName, lastName);
        }

        // The coordinator column is filled when the row has a user id and its COORDINATOR value is
        // anything other than "N".
        if (DataAccess.GetInt32FieldValue(row["ID_USER"], -1) != -1 && DataAccess.GetStringFieldValue(row["COORDINATOR"]) != "N")
        {
          strCoordinatorNP = pageController.GetLabel("FullNamePattern", firstName, lastName);
        }

        // Stores this row's key for the comparison at the top of the next iteration.
        strProcess = row["PROCESS_NAME"].ToString();
        strParticipant = row["PARTICIPANT_NAME"].ToString();
      }

      // Flushes the last group. With no rows both strings are still empty, so only the header row
      // appears.
      if (strFolderNP_VP != "" && strParticipantNP != "")
      {
        flip = !flip;

        pageController.Write("<tr class=\"" + ((flip) ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + ((flip) ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + ((flip) ? "Row" : "AltRow") + "'\">");
        pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + strFolderNP_VP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strParticipantNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strGlobalNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strRoleNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strDirectoryNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strGroupNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(strUserNP) + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(strCoordinatorNP) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
      }

      pageController.Write("</table>");
    }

    /// <summary>
    /// Writes the folder management table with the same merge-on-key logic as
    /// ShowParticipantSection, keyed on FOLDER_NAME and PARTICIPANT_NAME, without per-row lookups.
    /// Here strFolderNP_VP holds only the encoded folder name, and the user match is read from the
    /// USERID column.
    /// </summary>
    static void ShowFoldersSection(PageController pageController, System.Data.DataSet informationFolder, Hashtable groupsCollection)
    {
      string strParticipant = "";
      string strDirectoryNP = "";
      string strFolder = "";
      string strFolderNP_VP = "";
      string strParticipantNP = "";
      string strGroupNP = "";
      string strUserNP = "";
      bool flip = false;

      pageController.Write("<table class=\"MainSection\" cellpadding=\"0\" cellspacing=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("UsersReportManagementTitle") + "</span></td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");

      pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellHeaderCaption\"><span class=\"Label\">" + pageController.GetLabel("UsersReportFolderLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportParticipantLabelSectionFolderManager") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportDirectoryLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportGroupLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportUserNameLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");

      foreach (System.Data.DataRow row in informationFolder.Tables["WFFOLDERS"].Rows)
      {
        // Flushes the previous folder and participant group once either key differs from the last
        // row's, skipping the first row.
        if (row["FOLDER_NAME"].ToString() != strFolder && strFolder != "" || row["PARTICIPANT_NAME"].ToString() != strParticipant && strParticipant != "")
        {
          flip = !flip;

          pageController.Write("<tr class=\"" + ((flip) ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + ((flip) ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + ((flip) ? "Row" : "AltRow") + "'\">");
          pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + strFolderNP_VP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strParticipantNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strDirectoryNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strGroupNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(strUserNP) + "</span></td>");
          pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
          pageController.Write("</tr>");

          // Clears the accumulated columns so the next group starts without the previous group's
          // directory, groups or user.
          strDirectoryNP = "";
          strGroupNP = "";
          strUserNP = "";
        }

        // Folder and participant names are encoded when stored, and the next flush writes them as
        // they are.
        strFolderNP_VP = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(row["FOLDER_NAME"]));
        strParticipantNP = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(row["PARTICIPANT_NAME"]));
      
        // Non-null directory id: the column shows the pre-encoded directoryName.
        if (DataAccess.GetInt32FieldValue(row["ID_DIRECTORY"], -1) != -1)
        {
          strDirectoryNP = directoryName;
        }

        // Groups accumulate with <br/> separators; the group id must be present in
        // groupsCollection.
        if (DataAccess.GetInt32FieldValue(row["ID_GROUP"], -1) != -1)
        {
          if (string.IsNullOrEmpty(strGroupNP))
          {
            strGroupNP = pageController.Server.HtmlEncode(groupsCollection[DataAccess.GetInt32FieldValue(row["ID_GROUP"], -1)].ToString());
          }
          else
          {
            strGroupNP += "<br/>" + pageController.Server.HtmlEncode(groupsCollection[DataAccess.GetInt32FieldValue(row["ID_GROUP"], -1)].ToString());
          }
        }

        // This table's user id column is USERID, unlike ID_USER in the participant and list
        // sections.
        if (DataAccess.GetInt32FieldValue(row["USERID"], -1) != -1)
        {
          strUserNP = pageController.GetLabel("FullNamePattern", firstName, lastName);
        }

        // Stores the raw, unencoded names as the key, so comparisons use the same form as the row
        // values.
        strFolder = DataAccess.GetStringFieldValue(row["FOLDER_NAME"]);
        strParticipant = DataAccess.GetStringFieldValue(row["PARTICIPANT_NAME"]);
      }

      // Writes the last folder group when at least one row was read.
      if (strFolderNP_VP != "" && strParticipantNP != "")
      {
        flip = !flip;

        pageController.Write("<tr class=\"" + ((flip) ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + ((flip) ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + ((flip) ? "Row" : "AltRow") + "'\">");
        pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + strFolderNP_VP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strParticipantNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strDirectoryNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strGroupNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(strUserNP) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
      }

      pageController.Write("</table>");
    }

    /// <summary>
    /// Writes the global list managers table, again merging consecutive rows with the same
    /// LIST_NAME and PARTICIPANT_NAME. strFolderNP_VP carries the encoded list name here, and the
    /// user match is read from ID_USER.
    /// </summary>
    static void ShowGlobalListsSection(PageController pageController, System.Data.DataSet informationGlobalLists, Hashtable groupsCollection)
    {
      string strParticipant = "";
      string strDirectoryNP = "";
      string strList = "";
      string strFolderNP_VP = "";
      string strParticipantNP = "";
      string strGroupNP = "";
      string strUserNP = "";
      bool flip = false;

      pageController.Write("<table class=\"MainSection\" cellpadding=\"0\" cellspacing=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"Cell\"><span class=\"Title\">" + pageController.GetLabel("UsersReportGlobalListManagersTitle") + "</span></td>");
      pageController.Write("</tr>");
      pageController.Write("</table>");

      pageController.Write("<table class=\"Table\" cellspacing=\"0\" cellpadding=\"0\">");
      pageController.Write("<tr class=\"Row\">");
      pageController.Write("<td class=\"CellHeaderCaption\"><span class=\"Label\">" + pageController.GetLabel("UsersReportGlobalListLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportParticipantLabelSectionFolderManager") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportDirectoryLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportGroupLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeader\"><span class=\"Label\">" + pageController.GetLabel("UsersReportUserNameLabel") + "</span></td>");
      pageController.Write("<td class=\"CellHeaderSpacing\">&nbsp;</td>");
      pageController.Write("</tr>");

      foreach (System.Data.DataRow row in informationGlobalLists.Tables["WFLIST"].Rows)
      {
        // Flushes the previous list and participant group when either key changes, skipping the
        // first row.
        if (row["LIST_NAME"].ToString() != strList && strList != "" || row["PARTICIPANT_NAME"].ToString() != strParticipant && strParticipant != "")
        {
          flip = !flip;

          pageController.Write("<tr class=\"" + ((flip) ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + ((flip) ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + ((flip) ? "Row" : "AltRow") + "'\">");
          pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + strFolderNP_VP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strParticipantNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strDirectoryNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strGroupNP + "</span></td>");
          pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(strUserNP) + "</span></td>");
          pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
          pageController.Write("</tr>");

          // Resets the conditional columns before the new group starts accumulating.
          strDirectoryNP = "";
          strGroupNP = "";
          strUserNP = "";
        }

        // List and participant names are encoded when stored.
        strFolderNP_VP = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(row["LIST_NAME"]));
        strParticipantNP = pageController.Server.HtmlEncode(DataAccess.GetStringFieldValue(row["PARTICIPANT_NAME"]));
      
        if (DataAccess.GetInt32FieldValue(row["ID_DIRECTORY"], -1) != -1)
        {
          strDirectoryNP = directoryName;
        }

        // Same group accumulation as in the other two sections, with lookup by int id in
        // groupsCollection.
        if (DataAccess.GetInt32FieldValue(row["ID_GROUP"], -1) != -1)
        {
          if (string.IsNullOrEmpty(strGroupNP))
          {
            strGroupNP = pageController.Server.HtmlEncode(groupsCollection[DataAccess.GetInt32FieldValue(row["ID_GROUP"], -1)].ToString());
          }
          else
          {
            strGroupNP += "<br/>" + pageController.Server.HtmlEncode(groupsCollection[DataAccess.GetInt32FieldValue(row["ID_GROUP"], -1)].ToString());
          }
        }
        
        // A non-null ID_USER puts the reported user's full name in the user column.
        if (DataAccess.GetInt32FieldValue(row["ID_USER"], -1) != -1)
        {
          strUserNP = pageController.GetLabel("FullNamePattern", firstName, lastName);
        }

        // Stores the key of this row for the next comparison.
        strList = DataAccess.GetStringFieldValue(row["LIST_NAME"]);
        strParticipant = DataAccess.GetStringFieldValue(row["PARTICIPANT_NAME"]);
      }

      // Flushes the last list group; nothing is written when the data set had no rows.
      if (strFolderNP_VP != "" && strParticipantNP != "")
      {
        flip = !flip;

        pageController.Write("<tr class=\"" + ((flip) ? "Row" : "AltRow") + "\" onmouseover=\"this.className='" + ((flip) ? "Row" : "AltRow") + "HighLight'\" onmouseout=\"this.className='" + ((flip) ? "Row" : "AltRow") + "'\">");
        pageController.Write("<td class=\"CellCaption\"><span class=\"Label\">" + strFolderNP_VP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strParticipantNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strDirectoryNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + strGroupNP + "</span></td>");
        pageController.Write("<td class=\"CellValue\"><span class=\"Label\">" + pageController.Server.HtmlEncode(strUserNP) + "</span></td>");
        pageController.Write("<td class=\"CellSpacing\">&nbsp;</td>");
        pageController.Write("</tr>");
      }

      pageController.Write("</table>");
      // A spacer after the last section, before ShowReport closes the document.
      pageController.Write("<div class=\"Spacer\"></div>");
    }
  }
}
