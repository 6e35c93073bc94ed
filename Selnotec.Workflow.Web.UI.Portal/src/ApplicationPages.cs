/*
 * Starts and completes workflow actions that are carried out by a separate application, writing
 * each step as an HTML page through the PageController. ApplicationStart loads the activity
 * instance and refuses actions that are missing, closed, without an application, not open to the
 * user or still held by another user. It then creates data locks, starts the action and writes an
 * auto-submitting form that posts the process context to the application's URL, or hands the same
 * data to EFormAspxPages for EFORMASPX. That form carries a reply URL with
 * QUERY=APPLICATION_COMPLETE, the IDs, ENCTYPE and back URLs, which the parameterless
 * ApplicationComplete reads back before passing a KeyedList to the second overload. The overload
 * repeats the existence and state checks, enforces the data lock timeout, parses the returned JSON
 * or XML context, completes the action inline or on a background task, and redirects; no state is
 * shared between calls, as each builds its own managers from the PageController.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Web.UI;
using Microsoft.Security.Application;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Globalization;
using Selnotec.My.Security;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using DalviVio.My.Data;

namespace Selnotec.Workflow.Web.UI.Portal
{
  /// <summary>
  /// Holds only constants and static page methods; every method writes its output through the
  /// PageController it is given, and an early return after WriteErrorMessage is the usual way a
  /// failed check ends the page.
  /// </summary>
  internal class ApplicationPages
  {
    /// <summary>
    /// Used both as the fallback when the application has no CONTEXT_SCHEMA and as the switch case
    /// that selects JSON for the context and for the time zone information.
    /// </summary>
    private const string DefaultContextSchema = "JSON";
    /// <summary>
    /// Default form encoding when the application defines no ENCTYPE, and also the form enctype
    /// used for any value the HTML form cannot carry.
    /// </summary>
    private const string ApplicationFormUrlencoded = "application/x-www-form-urlencoded";
    /// <summary>
    /// Multipart and plain text are passed through as the HTML form enctype; the other encodings
    /// are not.
    /// </summary>
    private const string ApplicationMultipartFormData = "multipart/form-data";
    private const string ApplicationTextPlain = "text/plain";
    /// <summary>
    /// The JSON and the two XML values are not HTML form encodings: ApplicationStart posts
    /// url-encoded for them but still sends the original value in WFGEN_ENCTYPE and the reply URL,
    /// and ApplicationComplete then reads the raw request body. The charset variant is compared as
    /// an exact string.
    /// </summary>
    private const string ApplicationJson = "application/json";
    private const string ApplicationXmlUtf8 = "application/xml; charset=UTF-8";
    private const string ApplicationXml = "application/xml";

    /// <summary>
    /// Renders the launch page for one activity instance: validates it, initializes and locks its
    /// data, starts it, and writes the form that opens the application; each refusal writes an
    /// error and returns after the page header has already been sent.
    /// </summary>
    public static void ApplicationStart(PageController pageController)
    {
      // A missing numeric parameter becomes -1; the two instance IDs go straight into the lookup
      // filter below.
      int filterProcessId = pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1);
      int delegatingUserId = pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1);
      int processInstId = pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1);
      int activityInstanceId = pageController.GetInt32HttpParameter("ID_ACTIVITY_INST", -1);
      // The back URLs and targets are not used to navigate here; they travel through the reply URL
      // to ApplicationComplete, and a non-empty backUrlSubmit also makes this page submit the form
      // at once instead of coordinating with the top frame.
      string backUrlSubmit = pageController.GetHttpParameter("BACKURL_SUBMIT", string.Empty);
      string backUrlCancel = pageController.GetHttpParameter("BACKURL_CANCEL", string.Empty);
      // Forwarded to the external application as a hidden field only when it is not empty.
      string formBgColor = pageController.GetHttpParameter("FORM_BGCOLOR", string.Empty);
      string backTargetSubmit = pageController.GetHttpParameter("BACKTARGET_SUBMIT", string.Empty);
      string backTargetCancel = pageController.GetHttpParameter("BACKTARGET_CANCEL", string.Empty);

      // Each manager is created per call from the controller's connection settings; the comments
      // manager is used only to decide whether comments are shown.
      ApplicationManager objApplication = new ApplicationManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      CommentsManager objComments = new CommentsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
      WorkflowsManager objWorkflow = new WorkflowsManager(pageController.Settings, null);

      // HTML PAGE BEGIN
      pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"));
      // The version query string changes the script and style URLs whenever the version changes;
      // dialog.js and dialog.css back the dialog that the lock report below sets up.
      pageController.Write("<script src=\"" + pageController.JsCommonFolderPath + "dialog.js?v=" + pageController.Version + "\" type=\"text/javascript\"></script>");
      pageController.Write("<link href=\"" + pageController.CssCommonFolderPath + "dialog.css?v=" + pageController.Version + "\" rel=\"stylesheet\"  type=\"text/css\" />");
      pageController.Write("</head>");
      pageController.Write("<body class=\"Portal\">");
      pageController.RegisterHiddenField("WFGEN_CSRF_TOKEN", pageController.GetDalviVioCsrfToken());

      // Calling Action Initialization State
      string processName;
      string actionName;
      string assignType;
      int processId;
      int activityId;
      int assignUserId;
      int applicationId;
      DateTime activitySystemDateStart;
      // Both criteria together select the single row of this activity instance inside this process
      // instance.
      FilterCriteriaCollection filters = new FilterCriteriaCollection();
      filters.Add(new FilterCriteria("ID_PROCESS_INST", processInstId, "AI.ID_PROCESS_INST", ComparisonOperators.Equal));
      filters.Add(new FilterCriteria("ID_ACTIVITY_INST", activityInstanceId, "AI.ID_ACTIVITY_INST", ComparisonOperators.Equal));
      // Starts as null so the finally block can tell whether the lookup returned anything before
      // failing.
      DataSet dsTmp = null;
      try
      {
        dsTmp = objApplication.GetExistingProcessActivityInformation(filters);
        if (dsTmp.Tables["WFACTIVITY_INST"].Rows.Count == 0)
        {
          // Check if the action exists
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ApplicationStartCheckIfActionExistErrorTheActionCannotBeFound"));
          return;
        }
        // The state comparison is exact and case-sensitive, so only the value "closed" blocks the
        // start.
        if (DataAccess.GetStringFieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "ID_STATE", string.Empty).Equals("closed"))
        {
          // Check is action is still running
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ApplicationStartCheckIfActionIsClosedErrorTheActionHasAlreadyBeenDone"));
          return;
        }
        // The assignment type decides below whether another assignee only blocks within the lock
        // timeout ("PULL") or always.
        assignType = DataAccess.GetStringFieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "ID_ASSIGN_TYPE", string.Empty);
        // With code names on, the raw names are shown; otherwise the instance ID is prefixed, so
        // process instance 1520 with description "Expense" gives "1520-Expense". These two strings
        // are only passed to the top frame's switchMode call.
        if (pageController.PortalDisplayCodeNames)
        {
          processName = DataAccess.GetStringFieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "PI_NAME", string.Empty);
          actionName = DataAccess.GetStringFieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "AI_NAME", string.Empty);
        }
        else
        {
          processName = processInstId + "-" + DataAccess.GetStringFieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "PI_DESCRIPTION", string.Empty);
          actionName = activityInstanceId + "-" + DataAccess.GetStringFieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "AI_DESCRIPTION", string.Empty);
        }
        // The -1 fallbacks are tested later: an ID_APPLICATION of -1 stops the start, and an
        // assignee of -1 counts as unassigned in the PULL check.
        processId = DataAccess.GetInt32FieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "ID_PROCESS", -1);
        activityId = DataAccess.GetInt32FieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "ID_ACTIVITY", -1);
        applicationId = DataAccess.GetInt32FieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "ID_APPLICATION", -1);
        assignUserId = DataAccess.GetInt32FieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "ID_USER_ASSIGNEE", -1);
        // DateTime.MinValue stands for "no start date" and lets a PULL action be taken over
        // regardless of the timeout.
        activitySystemDateStart = DataAccess.GetDateTimeFieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "DATE_START", DateTime.MinValue);
      }
      catch (Exception ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionActionStartFailed"), ex);
        return;
      }
      finally
      {
        // Runs on the early returns above as well; all needed values have already been copied into
        // locals, so disposing here loses nothing.
        if (dsTmp != null) dsTmp.Dispose();
      }

      // Check if the action is related to a form
      if (applicationId == -1)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionActionStartFailedNotSupportedApplication"));
        return;
      }

      // Check if the user is participant of the action
      if (!(pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.IsMemberOfActivitiesParticipant(processId, activityId) : pageController.CurrentUserIdentity.IsMemberOfActivitiesParticipant(processId, activityId)))
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ApplicationStartCheckIfUserIsParticipantOfActionErrorTitleSecurity"), pageController.GetLabel("ApplicationStartCheckIfUserIsParticipantOfActionErrorYouAreNotAParticipantOfTheActionsRequest"));
        return;
      }
      // Whether the user may view the process graphically is passed to the top frame's switchMode
      // call as a JavaScript boolean.
      bool viewAccess;
      try
      {
        viewAccess = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.HasProcessGraphicalViewAccess(processId) : pageController.CurrentUserIdentity.HasProcessGraphicalViewAccess(processId);
      }
      catch (Exception ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionActionStartFailed"), ex);
        return;
      }

      // For a PULL action held by someone else, the start is refused only while the holder's lock
      // is fresh; with a 30 minute timeout, a start by user 7 ten minutes ago blocks user 9, one
      // 45 minutes ago does not. An unassigned action (-1) or one held by the user proceeds.
      if (assignType == "PULL")
      {
        if (assignUserId != -1 && assignUserId != (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId))
        {
          // The subtraction treats DATE_START as a UTC time.
          TimeSpan lTimeSpan = DateTime.UtcNow - activitySystemDateStart;
          // Check if the action is still affected to the user and not timeout
          if (activitySystemDateStart != DateTime.MinValue && lTimeSpan.TotalMinutes <= Convert.ToDouble(pageController.EngineDataProtectionLockTimeout))
          {
            pageController.WriteErrorMessage(pageController.GetLabel("ApplicationStartCheckIfUserIsAllowedStartActionTitle"), pageController.GetLabel("ApplicationStartCheckIfUserIsAllowedStartActionDescription"));
            return;
          }
        }
      }
      else if (assignUserId != (pageController.IsDelegationMode ? pageController.DelegatedUserIdentity.UserId : pageController.CurrentUserIdentity.UserId))
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ApplicationStartCheckIfUserIsParticipantOfActionErrorTitleSecurity"),
                                         pageController.GetLabel("ApplicationStartCheckIfUserIsAssigneeOfActionErrorYouAreNotTheAssigneeOfTheActionsRequest"));
        return;
      }

      // Calling Action APPLICATION Initialization State
      string encType;
      string applicationName;
      string applicationUrl;
      string contextSchema;
      string contextSchemaEmbedded;
      try
      {
        // An application with no WFAPPLICATION row makes Rows[0] throw, which lands in the catch
        // and ends the page with the generic error.
        dsTmp = objApplication.GetApplicationRedirectionInformation(applicationId);
        applicationUrl = DataAccess.GetStringFieldValue(dsTmp.Tables["WFAPPLICATION"].Rows[0], "URL", string.Empty);
        applicationName = DataAccess.GetStringFieldValue(dsTmp.Tables["WFAPPLICATION"].Rows[0], "NAME", string.Empty);
        // Only "Y" turns on the embedded schema when the context is written in WFCONTEXT XML.
        contextSchemaEmbedded = DataAccess.GetStringFieldValue(dsTmp.Tables["WFAPPLICATION"].Rows[0], "CONTEXT_SCHEMA_EMBEDDED", "N");
        contextSchema = DataAccess.GetStringFieldValue(dsTmp.Tables["WFAPPLICATION"].Rows[0], "CONTEXT_SCHEMA", string.Empty);
        if (string.IsNullOrEmpty(contextSchema)) contextSchema = DefaultContextSchema;
        encType = DataAccess.GetStringFieldValue(dsTmp.Tables["WFAPPLICATION"].Rows[0], "ENCTYPE", string.Empty);
        if (string.IsNullOrEmpty(encType)) encType = ApplicationFormUrlencoded;
      }
      catch (Exception ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionActionStartFailed"), ex);
        return;
      }
      finally
      {
        dsTmp.Dispose();
      }

      try
      {
        // Must succeed before locks are taken and the action is started; a WorkflowException shows
        // its own message, anything else the generic label.
        objWorkflow.InitializeActionDataset(processInstId, activityInstanceId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity);
      }
      catch (WorkflowException ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), ex.Message, ex);
        return;
      }
      catch (Exception ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionActionStartFailed"), ex);
        return;
      }

      // TryCreateActionDataLocks returns false when data needed by the action is already locked
      // and lists those locks; each row holds the data name at index 0, the locking user's ID at 1
      // and the lock date at 2, which is shown in local time.
      try
      {
        ArrayList applicationDataLocks;
        if (!objWorkflow.TryCreateActionDataLocks(processInstId, activityInstanceId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity,
                                                  out applicationDataLocks))
        {
          // Each lock gets one line with the data name, a calling card for the user who holds it,
          // and the date; the action is not started in this branch.
          foreach (ArrayList dataLockRow in applicationDataLocks)
          {
            DataSet dsUserInfosLocked = objApplication.GetUserInfosFromId(Convert.ToInt32(dataLockRow[1]));
            pageController.Write(pageController.GetLabel("ApplicationStartCheckIfSomeLockDataWhereFoundTheData") + "<b>" + dataLockRow[0] + "</b> "
                                 + pageController.GetLabel("ApplicationStartCheckIfSomeLockDataWhereFoundHasBeenLockedBy") + " ");
            Helper.CallingCard(pageController, Convert.ToInt32(dataLockRow[1]), DataAccess.GetStringFieldValue(dsUserInfosLocked.Tables["USERS"].Rows[0], "FIRSTNAME", string.Empty),
                               DataAccess.GetStringFieldValue(dsUserInfosLocked.Tables["USERS"].Rows[0], "LASTNAME", string.Empty), false, pageController.PortalEnableCallingCard);
            pageController.Write(" " + pageController.GetLabel("ApplicationStartCheckIfSomeLockDataWhereFoundOnThe")
                                 + "<b>" + pageController.FormatUtcToLocal(Convert.ToDateTime(dataLockRow[2]), pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern)
                                 + "</b><br>");
            dsUserInfosLocked.Dispose();
          }
          pageController.Write("<br>");
          pageController.Write(pageController.GetLabel("ApplicationStartCheckIfSomeLockDataWhereFoundApplicationsLaunchingCancelledSomeRequiredDataHasBeenLockedPleaseTryLater"));
          // Adds a jQuery UI dialog container that stays closed until opened, 415 by 430 pixels,
          // positioned at 40% of the top document's height.
          string calledScriptJs = "<div id='callingCardDialogWindow'></div>" +
                                  "<script type='text/javascript'>" +
                                  "  $(document).ready(function() {" +
                                  "    $('#callingCardDialogWindow').dialog({ dialogClass: 'dialogWindow', autoOpen: false, width: 415, height: 430, position: { my: 'center', at: 'top+' + $(top.document).height() * 0.40, of: top.document} });" +
                                  "  });" +
                                  "</script>";
          pageController.Write(calledScriptJs);
          // This branch ends before the common page ending, so it closes body and html itself.
          pageController.Write("</body>");
          pageController.Write("</html>");
          return;
        }
      }
      catch (Exception ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionActionStartFailed"), ex);
        return;
      }

      // Unlike the steps above, StartAction and GetActionContext are not wrapped in try blocks, so
      // an exception from either leaves this method instead of being written as an error message.
      objWorkflow.StartAction(processInstId, activityInstanceId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity);
      DataSet dsContext = objWorkflow.GetActionContext(processInstId, activityInstanceId, pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity);
      // Applies only to DOCUPLOAD and DOCAPPROVAL, compared case-insensitively, and only in secure
      // mode; such applications get an encrypted reply URL and context, and ApplicationComplete
      // decodes their result with the same key.
      bool isSecuredApplication = (applicationName.ToUpper().Equals("DOCUPLOAD") || applicationName.ToUpper().Equals("DOCAPPROVAL")) && pageController.ApplicationSecurityEnableWebAppsSecureMode;

      // Compute the POST URL
      string replyTo = (!applicationName.ToUpper().Equals("EFORMASPX") ? pageController.PortalUrl : pageController.ScriptPath)
                       + "?QUERY=APPLICATION_COMPLETE&ID_PROCESS_INST=" + processInstId + "&ID_ACTIVITY_INST=" + activityInstanceId
                       + "&FILTER_PROCESSID=" + filterProcessId + "&ID_USER_DELEGATOR=" + delegatingUserId + "&ENCTYPE=" + pageController.Server.UrlEncode(encType)
                       + "&BACKURL_SUBMIT=" + pageController.Server.UrlEncode(backUrlSubmit) + "&BACKURL_CANCEL=" + pageController.Server.UrlEncode(backUrlCancel) + "&BACKTARGET_SUBMIT=" + pageController.Server.UrlEncode(backTargetSubmit) + "&BACKTARGET_CANCEL="
                       + pageController.Server.UrlEncode(backTargetCancel);

      // The offset is the negated bias in minutes, with DaylightBias added during daylight time;
      // for Bias 300 and DaylightBias -60 it is -300 minutes outside daylight time and -(300 - 60)
      // = -240 minutes inside it.
      var userUtcOffset = !pageController.CurrentUserTimeZone.IsDaylightSavingTime(DateTime.UtcNow) ? new TimeSpan(0, pageController.CurrentUserTimeZone.NativeStructure.Bias * -1, 0)
        : new TimeSpan(0, (pageController.CurrentUserTimeZone.NativeStructure.Bias + pageController.CurrentUserTimeZone.NativeStructure.DaylightBias) * -1, 0);
      // TimeSpan text such as "-04:00:00" is cut at its last colon to "-04:00"; a positive
      // "05:30:00" becomes "05:30" and then "+05:30", and zero becomes "+00:00".
      var userUtcOffsetString = userUtcOffset.ToString().Substring(0, userUtcOffset.ToString().LastIndexOf(":", StringComparison.Ordinal));
      if (!userUtcOffsetString.StartsWith("-")) userUtcOffsetString = "+" + userUtcOffsetString;

      // The time zone description follows the context format: JSON for the JSON schema, XML for
      // every other schema.
      var timeZoneInformation = contextSchema == DefaultContextSchema ? TimeZoneInformation.GetTimeZoneJson(pageController.CurrentUserTimeZone.Identifier) : TimeZoneInformation.GetTimeZoneXml(pageController.CurrentUserTimeZone.Identifier);

      // Call the eform
      if (applicationName.ToUpper().Equals("EFORMASPX"))
      {
        KeyedList parameters = new KeyedList
        {
          {"ID_PROCESS_INST", processInstId},
          {"ID_ACTIVITY_INST", activityInstanceId},
          {"REPLY_TO", replyTo},
          {"ENCTYPE", encType},
          {"LANG", Helper.GetUserLanguage(pageController, false)},
          {"USER_TZ", userUtcOffsetString},
          {"USER_TZ_INFO", !string.IsNullOrEmpty(timeZoneInformation) ? timeZoneInformation : string.Empty},
          {"WFGEN_CONTEXT", dsContext.GetXml()},
          {"FILTER_PROCESSID", filterProcessId},
          {"ID_USER_DELEGATOR", delegatingUserId},
          {"BACKURL_SUBMIT", backUrlSubmit},
          {"BACKTARGET_SUBMIT", backTargetSubmit},
        };
        EFormAspxPages.ShowForm(pageController, parameters);
      }
      else
      {
        // Unsupported form encodings fall back to ApplicationFormUrlencoded
        string formEncType = (encType != ApplicationFormUrlencoded && encType != ApplicationMultipartFormData && encType != ApplicationTextPlain) ? ApplicationFormUrlencoded : encType;

        // Call the external application
        pageController.Write("<form method=\"post\" enctype=\"" + formEncType + "\" id=\"FORM_STARTAPP\" name=\"FORM_STARTAPP\" action=\"" + applicationUrl + "\">");
        pageController.RegisterHiddenField("WFGEN_ID_PROCESS_INST", processInstId);
        pageController.RegisterHiddenField("WFGEN_ID_ACTIVITY_INST", activityInstanceId);
        // The reply URL is encrypted only for the secured applications determined above.
        pageController.RegisterHiddenField("WFGEN_REPLY_TO", isSecuredApplication ? CryptographyHelper.Encode(replyTo, pageController.ApplicationSecurityEncryptionKey) : replyTo);
        pageController.RegisterHiddenField("WFGEN_TARGET_FRAME", "WFGEN_MAIN");
        pageController.RegisterHiddenField("WFGEN_ENCTYPE", encType);
        pageController.RegisterHiddenField("WFGEN_LANG", Helper.GetUserLanguage(pageController, false));
        pageController.RegisterHiddenField("WFGEN_USER_TZ", userUtcOffsetString);
        pageController.RegisterHiddenField("WFGEN_USER_TZ_INFO", !string.IsNullOrEmpty(timeZoneInformation) ? timeZoneInformation : string.Empty);

        if (!string.IsNullOrEmpty(formBgColor)) pageController.RegisterHiddenField("FORM_BGCOLOR", formBgColor);

        string contextValue;
        // "JSON" produces JSON, "WFCONTEXT" produces XML with or without the embedded schema, and
        // any other schema leaves the context value null.
        switch (contextSchema)
        {
          case DefaultContextSchema:
            contextValue = ContextHelper.GetJsonFromContext(dsContext);
            break;
          case "WFCONTEXT":
            contextValue = ContextHelper.GetXmlFromContext(dsContext, contextSchemaEmbedded == "Y");
            break;
          default:
            contextValue = null;
            break;
        }

        pageController.RegisterHiddenField("WFGEN_CONTEXT", isSecuredApplication ? CryptographyHelper.Encode(contextValue, pageController.ApplicationSecurityEncryptionKey) : contextValue);
        pageController.Write("</form>");
      }

      // Load the external application
      pageController.Write("<script type=\"text/javascript\">");
      // With a back URL the form is posted at once and the top frame is not told about the action.
      if (!string.IsNullOrEmpty(backUrlSubmit))
      {
        pageController.Write("  document.getElementById('FORM_STARTAPP').submit();");
      }
      else
      {
        // Comment visibility is only worked out when comments are enabled; administrators, process
        // managers and supervisors always see them, anyone else only if CanReadComment allows it
        // for this process instance.
        bool displayComment = false;
        if (pageController.PortalEnableComments)
        {
          bool isAdminOrSupervisor;
          int userId;
          int directoryId;
          if (!pageController.IsDelegationMode)
          {
            isAdminOrSupervisor = pageController.CurrentUserIdentity.IsAdministrator || pageController.CurrentUserIdentity.IsMemberOfProcessManager(processId)
                                  || pageController.CurrentUserIdentity.IsMemberOfProcessSupervisor(processId);
            userId = pageController.CurrentUserIdentity.UserId;
            directoryId = pageController.CurrentUserIdentity.DirectoryId;
          }
          else
          {
            isAdminOrSupervisor = pageController.DelegatedUserIdentity.IsAdministrator || pageController.DelegatedUserIdentity.IsMemberOfProcessManager(processId)
                                  || pageController.DelegatedUserIdentity.IsMemberOfProcessSupervisor(processId);
            userId = pageController.DelegatedUserIdentity.UserId;
            directoryId = pageController.DelegatedUserIdentity.DirectoryId;
          }
          displayComment = isAdminOrSupervisor || objComments.CanReadComment(processInstId, userId, directoryId);
        }

        string viewAccessValue = viewAccess ? "true" : "false";
        string displayCommentValue = displayComment ? "true" : "false";

        // The script waits for the top frame to expose switchMode and a #RequestComments element,
        // then passes it the action details and posts the form. It retries every 20 ms; once count
        // reaches 50 (about one second of retries) it posts the form without notifying the frame.
        pageController.Write("var count = 0;");
        pageController.Write("function startApp(ms) {");
        pageController.Write("  setTimeout(function() {");
        pageController.Write("    if (parent.WFGEN_TOP.switchMode != undefined && $(parent.WFGEN_TOP.document.documentElement).find('#RequestComments').length > 0) {");
        // The process and action names are written as hexadecimal text through
        // FormatUnicodeStringToHexa rather than raw inside the quotes.
        pageController.Write("      parent.WFGEN_TOP.switchMode(" + processInstId + ", " + activityInstanceId + ", " + processId + ", " + activityId + ", '"
                             + StringsHelper.FormatUnicodeStringToHexa(processName) + "', '" + StringsHelper.FormatUnicodeStringToHexa(actionName) + "', " + viewAccessValue + ", " + displayCommentValue + ");");
        pageController.Write("      document.getElementById('FORM_STARTAPP').submit();");
        pageController.Write("    } else if (count < 50) {");
        pageController.Write("      count++;");
        pageController.Write("      startApp(20);");
        pageController.Write("    } else {");
        pageController.Write("      document.getElementById('FORM_STARTAPP').submit();");
        pageController.Write("    }");
        pageController.Write("  }, ms);");
        pageController.Write("}");
        // Without a WFGEN_TOP frame there is nothing to notify, so the form is posted right away.
        pageController.Write("if (parent.WFGEN_TOP != undefined) {");
        pageController.Write("  startApp(0);");
        pageController.Write("} else {");
        pageController.Write("  document.getElementById('FORM_STARTAPP').submit();");
        pageController.Write("}");
      }
      pageController.Write("</script>");

      pageController.Write("</body>");
      pageController.Write("</html>");

      if (dsContext != null) dsContext.Dispose();
    }

    /// <summary>
    /// Entry point for the application's reply: reads the result according to ENCTYPE, collects the
    /// request parameters into a KeyedList and hands them to the overload that does the work.
    /// </summary>
    public static void ApplicationComplete(PageController pageController)
    {
      string encType = pageController.GetHttpParameter("ENCTYPE", string.Empty);
      string applicationResultValue = null;

      // An empty, url-encoded or multipart ENCTYPE reads the WFGEN_RESULT field, XML and JSON read
      // the raw body; text/plain matches neither branch, so the result stays null and no context
      // is applied.
      if (string.IsNullOrEmpty(encType) || encType == ApplicationFormUrlencoded || encType == ApplicationMultipartFormData)
      {
        applicationResultValue = pageController.GetHttpParameter("WFGEN_RESULT", string.Empty);
      }
      else if (encType == ApplicationXmlUtf8 || encType == ApplicationXml || encType == ApplicationJson)
      {
        // Rewinds the body so ReadToEnd returns all of it even if the stream was already read;
        // disposing the reader at the end of the block also closes the request stream.
        pageController.Request.InputStream.Position = 0;
        using (StreamReader reader = new StreamReader(pageController.Request.InputStream, System.Text.Encoding.UTF8))
        {
          applicationResultValue = reader.ReadToEnd();
        }
      }

      // ID_APP_TYPE comes only from the request; the overload treats "WEBPROCASYNC" as an
      // asynchronous call.
      KeyedList parameters = new KeyedList
      {
        {"FILTER_PROCESSID", pageController.GetInt32HttpParameter("FILTER_PROCESSID", -1)},
        {"ID_USER_DELEGATOR", pageController.GetInt32HttpParameter("ID_USER_DELEGATOR", -1)},
        {"ID_PROCESS_INST", pageController.GetInt32HttpParameter("ID_PROCESS_INST", -1)},
        {"ID_ACTIVITY_INST", pageController.GetInt32HttpParameter("ID_ACTIVITY_INST", -1)},
        {"ID_APP_TYPE", pageController.GetHttpParameter("ID_APP_TYPE", string.Empty)},
        {"BACKURL_SUBMIT", pageController.GetHttpParameter("BACKURL_SUBMIT", string.Empty)},
        {"BACKTARGET_SUBMIT", pageController.GetHttpParameter("BACKTARGET_SUBMIT", string.Empty)},
        {"ENCTYPE", encType},
        {"WFGEN_RESULT", applicationResultValue}
      };
      ApplicationComplete(pageController, parameters);
    }

    /// <summary>
    /// Validates the reply, parses the returned context, completes the action and redirects. For an
    /// asynchronous call no HTML page, loading image or redirect form is written, though error
    /// messages still are.
    /// </summary>
    public static void ApplicationComplete(PageController pageController, KeyedList parameters)
    {
      // Convert.ToString turns a null value into an empty string, so the Equals call on the
      // application type cannot be made on null.
      int filterProcessId = Convert.ToInt32(parameters["FILTER_PROCESSID"]);
      int delegatingUserId = Convert.ToInt32(parameters["ID_USER_DELEGATOR"]);
      int processInstId = Convert.ToInt32(parameters["ID_PROCESS_INST"]);
      int activityInstanceId = Convert.ToInt32(parameters["ID_ACTIVITY_INST"]);
      string applicationType = Convert.ToString(parameters["ID_APP_TYPE"]);
      string backUrlSubmit = Convert.ToString(parameters["BACKURL_SUBMIT"]);
      string backTargetSubmit = Convert.ToString(parameters["BACKTARGET_SUBMIT"]);
      string applicationResultValue = Convert.ToString(parameters["WFGEN_RESULT"]);
      bool isAsyncCall = applicationType.Equals("WEBPROCASYNC");

      ApplicationManager objApplication = new ApplicationManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

      if (!isAsyncCall)
      {
        // HTML PAGE BEGIN
        pageController.BuildHtmlHeader(pageController.GetLabel("PageTitle"), true);
        pageController.Write("<body>");
      }

      // Check if the action exists
      FilterCriteriaCollection filters = new FilterCriteriaCollection();
      filters.Add(new FilterCriteria("ID_PROCESS_INST", processInstId, "AI.ID_PROCESS_INST", ComparisonOperators.Equal));
      filters.Add(new FilterCriteria("ID_ACTIVITY_INST", activityInstanceId, "AI.ID_ACTIVITY_INST", ComparisonOperators.Equal));
      DataSet dsTmp;
      try
      {
        dsTmp = objApplication.GetExistingActivityInformation(filters);
      }
      catch (Exception ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionActionCompleteFailed"), ex);
        return;
      }

      if (dsTmp.Tables["WFACTIVITY_INST"].Rows.Count == 0)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ApplicationCompleteCheckIfActionExistErrorTheActionCannotBeFound"));
        return;
      }

      // Check if the action is still waiting
      if (DataAccess.GetStringFieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "ID_STATE", string.Empty).Equals("closed"))
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ApplicationCompleteCheckIfActionIsClosedErrorTheActionHasAlreadyBeenDone"));
        return;
      }

      int processId = DataAccess.GetInt32FieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "ID_PROCESS", -1);
      DateTime activitySystemDateStart = DataAccess.GetDateTimeFieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "DATE_START", DateTime.MinValue);
      // Only "Y" in COMPLETE_ASYNC sends completion to a background task below.
      bool asyncComplete = DataAccess.GetStringFieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "COMPLETE_ASYNC") == "Y";
      int applicationId = DataAccess.GetInt32FieldValue(dsTmp.Tables["WFACTIVITY_INST"].Rows[0], "ID_APPLICATION", -1);
      dsTmp.Dispose();

      // Retrieve the application name
      string applicationName;
      bool isAsyncApplication;
      try
      {
        dsTmp = objApplication.GetApplicationRedirectionInformation(applicationId);
        applicationName = DataAccess.GetStringFieldValue(dsTmp.Tables["WFAPPLICATION"].Rows[0], "NAME", string.Empty);
        // The async exemption needs both the request's claim and the application's own stored
        // type, so a request claiming WEBPROCASYNC for another application is still checked.
        isAsyncApplication = DataAccess.GetStringFieldValue(dsTmp.Tables["WFAPPLICATION"].Rows[0], "ID_APP_TYPE", string.Empty).Equals("WEBPROCASYNC");
      }
      catch (Exception ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionActionCompleteFailed"), ex);
        return;
      }
      finally
      {
        if (dsTmp != null) dsTmp.Dispose();
      }

      // Check if the user is participant of the process before completing any action; only the reply
      // of an asynchronous web procedure (by the action's own application type) is exempt
      WorkflowUserIdentity completedByUser = pageController.IsDelegationMode ? pageController.DelegatedUserIdentity : pageController.CurrentUserIdentity;
      // This is a process-level participant check, unlike the activity-level and assignee checks
      // in ApplicationStart.
      if (!(isAsyncCall && isAsyncApplication) && !completedByUser.IsMemberOfProcessParticipant(processId))
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ApplicationCompleteCheckIfUserIsParticipantOfActionErrorTitleSecurity"),
                                         pageController.GetLabel("ApplicationCompleteCheckIfUserIsParticipantOfActionErrorYouAreNotAParticipantOfTheActionsRequest"));
        return;
      }

      DataSet dsNbLock;
      // Check that the Data Lock timeout does not hit for already affected action
      try
      {
        // The lock timeout matters only while the instance still holds data locks; with none, a
        // reply is accepted however late it arrives.
        dsNbLock = objApplication.CountNumberOfLock(processInstId, activityInstanceId);
      }
      catch (Exception ex)
      {
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionActionCompleteFailed"), ex);
        return;
      }

      // A missing NBLOCK reads as -1 and is treated as no lock.
      if (DataAccess.GetInt32FieldValue(dsNbLock.Tables["LOCK"].Rows[0], "NBLOCK", -1) > 0)
      {
        // Measured from the action's start: with a 30 minute timeout and a 10:00 UTC start, a
        // reply at 10:29 passes and one at 10:30 is refused.
        if ((DateTime.UtcNow - activitySystemDateStart).TotalMinutes >= pageController.EngineDataProtectionLockTimeout)
        {
          // The interactive message adds a "please try again" line and passes false; the
          // asynchronous one reports only the start time.
          if (!isAsyncCall)
            pageController
              .WriteErrorMessage(pageController.GetLabel("ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorTitleErrorDuringTheActionsEnding"),
                                 pageController.GetLabel("ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorTheActionHasBeenCancelledBecauseTheTimeoutDelayHasExpired") + " "
                                 + pageController.FormatUtcToLocal(activitySystemDateStart, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern) + ". "
                                 + pageController.GetLabel("ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorPleaseTryAgain"), false);
          else
            pageController.WriteErrorMessage(pageController.GetLabel("ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorTitleErrorDuringTheActionsEnding"),
                                             pageController.GetLabel("ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorTheActionHasBeenCancelledBecauseTheTimeoutDelayHasExpired") + " "
                                             + pageController.FormatUtcToLocal(activitySystemDateStart, pageController.DateTimeFormat.ShortDatePattern + " " + pageController.DateTimeFormat.ShortTimePattern));
          return;
        }
      }
      dsNbLock.Dispose();

      // Security verification
      if (applicationName.ToUpper().Equals("DOCUPLOAD") || applicationName.ToUpper().Equals("DOCAPPROVAL"))
      {
        if (pageController.ApplicationSecurityEnableWebAppsSecureMode)
          applicationResultValue = CryptographyHelper.Decode(applicationResultValue, pageController.ApplicationSecurityEncryptionKey);
      }

      // Application Context processing
      DataSet dataSetContext = null;
      // An empty result leaves the context null, so the action completes without new data; text
      // IsJson accepts goes to the JSON parser and everything else to the XML parser.
      if (!string.IsNullOrEmpty(applicationResultValue))
      {
        if (ContextHelper.IsJson(applicationResultValue))
        {
          try
          {
            dataSetContext = ContextHelper.GetContextFromJson(applicationResultValue);
          }
          catch (Exception ex)
          {
            pageController.WriteErrorMessage(pageController.GetLabel("ApplicationCompleteRetrieveJsonResultErrorTitleContextInvalidJson"), ex.GetHashCode() + ":" + ex.GetBaseException());
            return;
          }
        }
        else
        {
          try
          {
            dataSetContext = ContextHelper.GetContextFromXml(applicationResultValue);
          }
          catch (Exception ex)
          {
            pageController.WriteErrorMessage(pageController.GetLabel("ApplicationCompleteRetrieveXmlResultErrorTitleContextInvalidXml"), ex.GetBaseException() + ":" + ex.Message);
            return;
          }
        }
      }

      try
      {
        // Complete the action
        WorkflowsManager objWorkflow = new WorkflowsManager(pageController.Settings, null);
        // Completion runs inline unless the action is flagged for asynchronous completion or the
        // portal completes in the background.
        if (!asyncComplete && !pageController.PortalActivityCompleteInBackground)
        {
          if (!isAsyncCall)
          {
            // The loading image is flushed with buffering off so the browser can show it while
            // CompleteAction runs.
            pageController.Write("<img id=\"loadingImage\" style=\"position:absolute; left:50%; top:40%; margin-left:-16px; margin-top:-16px;\" src=\"" + pageController.ImagesFolderPath + "ajax_loader.gif\" />   ",
                                 true);
            pageController.Response.BufferOutput = false;
            pageController.Response.Flush();
          }
          objWorkflow.CompleteAction(processInstId, activityInstanceId, completedByUser, dataSetContext);
        }
        else
        {
          // A fire-and-forget task: exceptions thrown inside it never reach the catch blocks
          // below, and the page goes on to redirect at once.
          Task.Run(() => { objWorkflow.CompleteAction(processInstId, activityInstanceId, completedByUser, dataSetContext); });
        }
      }
      catch (WorkflowException ex)
      {
        // A failed notification only raises an alert and falls through to the redirection, so the
        // action counts as completed.
        if ((int)ex.Number == (int)WorkflowException.ExceptionCode.ErrorSendingNotification)
        {
          pageController.WriteAlert(pageController.GetLabel("FollowUpPagesEmailNotSent"));
        }
        else
        {
          if (!isAsyncCall)
          {
            // Hides the loading image written earlier before the error is shown; asynchronous
            // calls never wrote it.
            pageController.Write("<script type=\"text/javascript\">$('#loadingImage').hide();</script>   ", true);
            pageController.Response.BufferOutput = false;
            pageController.Response.Flush();
          }
          pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), ex.Message, ex);
          return;
        }
      }
      catch (Exception ex)
      {
        if (!isAsyncCall)
        {
          pageController.Write("<script type=\"text/javascript\">$('#loadingImage').hide();</script>   ", true);
          pageController.Response.BufferOutput = false;
          pageController.Response.Flush();
        }
        pageController.WriteErrorMessage(pageController.GetLabel("ErrorTitleWorkflowError"), pageController.GetLabel("ErrorDescriptionActionCompleteFailed"), ex);
        return;
      }

      // With a back URL the script navigates the target frame; redirectionUrl, the activity
      // instance form through the CONTEXT query, is passed to GetSanitizedUrl as its second
      // argument.
      if (!string.IsNullOrEmpty(backUrlSubmit))
      {
        pageController.Write("<script type=\"text/javascript\">");
        pageController.Write("$(document).ready(function() {");
        string redirectionUrl = pageController.ScriptPath + "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_FORM&ID_PROCESS_INST=" + processInstId + "&ID_ACTIVITY_INST=" + activityInstanceId + "&FILTER_PROCESSID="
                                + filterProcessId + "&ID_USER_DELEGATOR=" + delegatingUserId;
        if (!string.IsNullOrEmpty(backTargetSubmit))
        {
          // Quick view targets drop the CONTEXT indirection, so
          // "?QUERY=CONTEXT&REQUEST_QUERY=ACTIVITY_INSTANCE_FORM&..." becomes
          // "?QUERY=ACTIVITY_INSTANCE_FORM&...". A QUICK_VIEW_ target ending in neither _NEWREQ
          // nor _ACT writes nothing inside the ready handler.
          if (pageController.PortalQuickViewEnabled && backTargetSubmit.StartsWith("QUICK_VIEW_"))
          {
            redirectionUrl = redirectionUrl.Replace("CONTEXT&REQUEST_QUERY=", "");
            if (backTargetSubmit.EndsWith("_NEWREQ"))
            {
              // For a new request the process instance ID is appended to the back URL, and the
              // parent's footers and edit mode are reset.
              pageController.Write("  document.location.href=\"" + Helper.GetSanitizedUrl(backUrlSubmit + processInstId, redirectionUrl) + "\";");
              pageController.Write("  parent.$('#cboxFooterLeft').html('');");
              pageController.Write("  parent.$('#cboxFooterCenter').html('');");
              pageController.Write("  parent.$('#cboxFooterRight').html('');");
              pageController.Write("  parent.$('#QV_EDIT_MODE').val('N');");
            }
            else if (backTargetSubmit.EndsWith("_ACT"))
            {
              // For an action the parent's current item is marked done and a page refresh is
              // requested.
              pageController.Write("  document.location.href=\"" + Helper.GetSanitizedUrl(backUrlSubmit, redirectionUrl) + "\";");
              pageController.Write("  parent.$('#cboxFooterLeft').html('');");
              pageController.Write("  parent.$('#cboxFooterCenter').html('');");
              pageController.Write("  parent.$('#cboxFooterRight').html('');");
              pageController.Write("  var sectionName = parent.$('#QV_SECTION_NAME').val();");
              pageController.Write("  var itemId = parent.$('#QV_ITEM_ID').val();");
              pageController.Write("  parent.$('#'+sectionName+'_'+itemId+'_DONE').val('Y');");
              pageController.Write("  parent.$('#QV_REFRESH_PAGE').val('Y');");
              pageController.Write("  parent.$('#QV_EDIT_MODE').val('N');");
            }
          }
          else
          {
            // The target is JavaScript-encoded and used as the name of the window whose location
            // is set.
            pageController.Write("  " + Encoder.JavaScriptEncode(backTargetSubmit, false) + ".location.href=\"" + Helper.GetSanitizedUrl(backUrlSubmit, redirectionUrl) + "\";");
          }
        }
        else
        {
          // Without a target the parent document is navigated.
          pageController.Write("  parent.document.location.href=\"" + Helper.GetSanitizedUrl(backUrlSubmit, redirectionUrl) + "\";");
        }
        pageController.Write("});");
        pageController.Write("</script>");
      }
      else if (!isAsyncCall)
      {
        // Without a back URL the page returns to the process instance form; QUERY_FROM records
        // that it comes from action completion.
        pageController.Write("<form method=\"POST\" id=\"FORM_REDIR\" name=\"FORM_REDIR\" action=\"" + pageController.ScriptPath + "\">");
        pageController.RegisterHiddenField("QUERY", "PROCESS_INSTANCE_FORM");
        pageController.RegisterHiddenField("ID_PROCESS_INST", processInstId);
        pageController.RegisterHiddenField("ID_ACTIVITY_INST", activityInstanceId);
        pageController.RegisterHiddenField("FILTER_PROCESSID", filterProcessId);
        pageController.RegisterHiddenField("ID_USER_DELEGATOR", delegatingUserId);
        pageController.RegisterHiddenField("QUERY_FROM", "APPLICATION_COMPLETE");
        pageController.Write("</form>");

        pageController.Write("<script type='text/javascript'>");
        pageController.Write("$(document).ready(function() {");
        // Inside the portal frameset the top frame is reset through switchMode with no arguments
        // before posting; inside a HomeViewPopup frame the frame reloads its own source; otherwise
        // the form is simply posted.
        pageController.Write("  if (parent.WFGEN_TOP != undefined ) {");
        pageController.Write("    if (parent.WFGEN_TOP.switchMode != undefined) {");
        pageController.Write("      parent.WFGEN_TOP.switchMode();");
        pageController.Write("    }");
        pageController.Write("    document.getElementById('FORM_REDIR').submit();");
        pageController.Write("  }");
        pageController.Write("  else if (window.frameElement != undefined && window.frameElement.id.indexOf('HomeViewPopup') > -1) {");
        pageController.Write("    window.location = window.frameElement.src;");
        pageController.Write("  }");
        pageController.Write("  else {");
        pageController.Write("    document.getElementById('FORM_REDIR').submit();");
        pageController.Write("  }");
        pageController.Write("});");
        pageController.Write("</script>");
      }

      // An asynchronous call never opened an HTML page, so it has nothing to close.
      if (isAsyncCall) return;
      pageController.Write("</body>");
      pageController.Write("</html>");
    }
  }
}
