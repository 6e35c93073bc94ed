/*
 * Sends e-mail and push notifications about action assignments in a workflow process instance. One
 * method covers a cancelled or delay-reassigned assignment, and the other covers a self-service
 * action waiting to be assigned or started. Both read the action row through
 * GetActionWithNotificationInfo and build one Hashtable of template values and links. They then
 * expand each intended recipient through GetUsersToNotify and notify every resulting user who has
 * an e-mail address or a push token. Each mailed user gets a clone of the value table, so
 * delegator and assignee parameters appended to links never carry over to the next user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using System.Net.Mail;

namespace Selnotec.Workflow.Engine
{
    public partial class NotificationsManager
    {
        /// <summary>
        /// Notifies userId, plus the users GetUsersToNotify derives from them, that their
        /// assignment on the activity instance was cancelled. notificationType selects the mail
        /// template. The method returns without sending when notifications are disabled or the
        /// action's NOTIFY_CANCEL_ASSIGN flag is not Y. It throws when connectedUser is null or
        /// when notificationType is none of its three handled values.
        /// </summary>
        internal void SendActionAssignmentCancellationNotification(
            int processInstanceId, int activityInstanceId,
            int userId, ActionAssignmentCancelledNotificationType notificationType)
        {
            var tracer = GetTrace(
                "SendActionAssignmentCancellationNotification",
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                    new KeyValuePair<string, object>("userId", userId),
                    new KeyValuePair<string, object>("notificationType", notificationType)
                }
            );
            tracer.TraceEnter();

            // connectedUser supplies USER_FIRSTNAME, USER_LASTNAME and the self-notification
            // check, so the method fails here, before any data lookup.
            if (connectedUser == null)
            {
                var exn = new ArgumentNullException("connectedUser");
                tracer.TraceThrow(exn);
                throw exn;
            }

            if (!settings.EngineNotificationEnabled)
            {
                tracer.TraceReturn("Notifications are disabled");
                return;
            }

            // One row carries both the activity and the process fields. Missing string fields
            // default to empty and missing ids to -1.
            var dataRow = GetActionWithNotificationInfo(processInstanceId, activityInstanceId);

            var actInstDescription = DataAccess.GetStringFieldValue(dataRow, "DESCRIPTION", String.Empty);
            var actInstName = DataAccess.GetStringFieldValue(dataRow, "NAME", String.Empty);
            // Only the exact string Y enables the notification; an empty or lowercase value counts
            // as disabled.
            bool isNotifyOnCancellationChecked = DataAccess.GetStringFieldValue(dataRow, "NOTIFY_CANCEL_ASSIGN", String.Empty) == "Y";
            var participantId = DataAccess.GetInt32FieldValue(dataRow, "ID_PARTICIPANT", -1);
            var processId = DataAccess.GetInt32FieldValue(dataRow, "ID_PROCESS", -1);
            var processDescription = DataAccess.GetStringFieldValue(dataRow, "PROCESS_DESCRIPTION", String.Empty);
            var processName = DataAccess.GetStringFieldValue(dataRow, "PROCESS_NAME", String.Empty);

            // This check waits until after the row is read, because the flag lives on that row.
            if (!isNotifyOnCancellationChecked)
            {
                tracer.TraceReturn("Cancel action assignment notification is disabled");
                return;
            }

            string templateName;
            // An unknown value reaches the default branch and throws before anyone is notified, so
            // nothing is sent for it.
            switch (notificationType)
            {
                case ActionAssignmentCancelledNotificationType.Cancelled:
                    templateName = "NOTIFY_CANCEL_ASSIGN_TEMPLATE";
                    break;
                case ActionAssignmentCancelledNotificationType.CancelledForDelayAssignedBy:
                    templateName = "NOTIFY_REASSIGN_DELAY_ASSIGNEDBY_TEMPLATE";
                    break;
                case ActionAssignmentCancelledNotificationType.CancelledForDelayAssignee:
                    templateName = "NOTIFY_REASSIGN_DELAY_ASSIGNEE_TEMPLATE";
                    break;
                default:
                    var exn = new ArgumentException("The notificationType is invalid.");
                    tracer.TraceThrow(exn);
                    throw exn;
            }

            // ApplicationHostUrl is the base when it is non-empty, otherwise PortalUrl is. For
            // process instance 42 the link becomes the base followed by
            // ?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=42.
            var urlAppHost = !String.IsNullOrEmpty(settings.ApplicationHostUrl)
                ? settings.ApplicationHostUrl
                : settings.PortalUrl;
            urlAppHost += String.Format(
                "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST={0}", processInstanceId);

            // Values shared by every recipient. Each DISPNAME entry shows the code name when
            // PortalDisplayCodeNames is set and the description otherwise. The activity link
            // reuses the process link with the form name swapped, so for activity 7 it ends in
            // REQUEST_QUERY=ACTIVITY_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=42&ID_ACTIVITY_INST=7.
            Hashtable valuesList = new Hashtable
            {
                {"PROCESS_INST_ID", processInstanceId},
                {"PROCESS_INST_NAME", processName},
                {"PROCESS_INST_DESC", processDescription},
                {"PROCESS_INST_DISPNAME", (settings.PortalDisplayCodeNames ? processName : processDescription)},
                {"ACTIVITY_INST_NAME", actInstName},
                {"ACTIVITY_INST_DESC", actInstDescription},
                {"ACTIVITY_INST_DISPNAME", (settings.PortalDisplayCodeNames ? actInstName : actInstDescription)},
                {"LINK_PROCESS_INST_FORM", urlAppHost},
                {"LINK_ACTIVITY_INST_FORM", urlAppHost.Replace("PROCESS_INSTANCE_FORM", "ACTIVITY_INSTANCE_FORM") + "&ID_ACTIVITY_INST=" + activityInstanceId},
                {"USER_FIRSTNAME", connectedUser.Firstname},
                {"USER_LASTNAME", connectedUser.Lastname},
            };

            int mailsSent = 0;
            int pushCount = 0;

            // Any returned id other than userId is handled as a delegated recipient. Such a
            // recipient's links and reassign identity name userId as the delegator.
            var users = GetUsersToNotify(userId, processId, participantId, settings.EngineNotificationNotifyDelegator);
            foreach (var id in users)
            {
                bool isDelegated = userId != id;
                var user = new WorkflowUserIdentity(id, myDataAccess);

                //*** Email notification
                bool userHasEmail = !String.IsNullOrEmpty(user.Email) && !String.IsNullOrEmpty(user.Email.Trim());
                //*** Mobile app push notification
                bool userHasPushTokens = user.PushTokensList.Count > 0;
                // An e-mail made only of whitespace counts as none. A user with neither channel is
                // traced and skipped without touching the counters.
                if (!userHasEmail && !userHasPushTokens)
                {
                    tracer.TraceInformation(
                        "The recipient (" + user.Username + ") has no email address, nor push notification token");
                    continue;
                }

                // Outside the engine service, unless self-notification is allowed, the user
                // matching connectedUser.DelegatedUserId receives nothing on either channel.
                if (!settings.IsEngineService && !settings.EngineNotificationAllowSelfNotify
                    && connectedUser.DelegatedUserId == id)
                {
                    tracer.TraceInformation(
                        "Notification to oneself (" + user.Username + ") is disabled");
                    continue;
                }

                // The language is resolved once per user and serves both the mail subject and the
                // push title.
                string userLanguage = GetUserLanguage(user);

                if (userHasEmail)
                {
                    // Send an e-mail notification.
                    var valuesListCurrentUser = (Hashtable)valuesList.Clone();
                    // The clone is shallow, but each appended string is a new value stored only in
                    // the copy, so valuesList keeps its base links for the next user. With userId
                    // 15, both links gain &ID_USER_DELEGATOR=15.
                    if (isDelegated)
                    {
                        valuesListCurrentUser["LINK_ACTIVITY_INST_FORM"] +=
                            string.Format("&ID_USER_DELEGATOR={0}", userId);
                        valuesListCurrentUser["LINK_PROCESS_INST_FORM"] +=
                            string.Format("&ID_USER_DELEGATOR={0}", userId);
                    }

                    string mailSubject;
                    //Get Translation
                    if (settings.PortalDisplayCodeNames)
                    {
                        // The label depends on whether notificationType, cast to NotificationType,
                        // equals Confirmed; every other value gets the overdue label. The result
                        // looks like "ProcessName - label ActivityName".
                        mailSubject = String.Format("{0} - {1} {2}", processName,
                                                    GetLabel(userLanguage, (NotificationType)notificationType
                                                        == NotificationType.Confirmed
                                                        ? "NotifyActionAssignmentCancelled"
                                                        : "NotifyOverdueActionAssignmentAutomaticCancelled"), actInstName);
                    }
                    else
                    {
                        // Both descriptions pass through StringsHelper.Ellipses with
                        // NotificationSubjectEllipse before formatting. For instance 42 and
                        // activity 7 the subject reads "Process description #42 - label 7-Activity
                        // description".
                        mailSubject = string.Format("{0} #{1} - {2} {3}-{4}",
                            StringsHelper.Ellipses(processDescription, NotificationSubjectEllipse), processInstanceId,
                            GetLabel(userLanguage, (NotificationType)notificationType == NotificationType.Confirmed ? "NotifyActionAssignmentCancelled" : "NotifyOverdueActionAssignmentAutomaticCancelled"),
                            activityInstanceId, StringsHelper.Ellipses(actInstDescription, NotificationSubjectEllipse));
                    }

                    // Built from the delegator userId and the recipient id, and left null for a
                    // direct recipient.
                    WorkflowDelegatedUserIdentity loggedUserReassign = null;
                    if (isDelegated)
                        loggedUserReassign = new WorkflowDelegatedUserIdentity(userId, id, myDataAccess);

                    var message = BuildNotificationMessage(processInstanceId, activityInstanceId,
                        templateName, null, null, user, loggedUserReassign,
                        valuesListCurrentUser, mailSubject);

                    // The delegator id is passed only for delegated users, and no mail thread
                    // index is given here. Attachments are disposed before the message itself,
                    // after the send call returns.
                    SendMailNotification(message, user, isDelegated ? userId : (int?)null, null, notificationType.ToString());
                    mailsSent++;
                    DisposeMailMessageAttachments(message.Attachments);
                    message.Dispose();
                    tracer.TraceInformation("Email notification sent to " + user.Email.Trim());
                }

                // This branch is independent of the e-mail branch, so a user with both channels
                // receives both and raises both counters.
                if (userHasPushTokens)
                {
                    //Send a notification by push (mobile app)
                    string pushNotificationMessage;
                    if (settings.PortalDisplayCodeNames)
                    {
                        pushNotificationMessage = String.Format("{0} - {1}", processName, actInstName);
                    }
                    else
                    {
                        // Unlike the mail subject, the push text carries no label and its
                        // descriptions are not shortened, for example "Process description #42 -
                        // 7-Activity description".
                        pushNotificationMessage = string.Format("{0} #{1} - {2}-{3}",
                                                                processDescription,
                                                                processInstanceId, activityInstanceId, actInstDescription);
                    }
                    // The same delegator id feeds both the push URL and the push call, and is null
                    // for a direct recipient.
                    var pushIdUserReassign = isDelegated ? userId : (int?)null;
                    var pushUrl = GetPushNotificationUrl(processInstanceId, activityInstanceId, pushIdUserReassign);

                    // The title label is chosen by the same Confirmed test as the mail subject.
                    var title = GetLabel(userLanguage,
                        (NotificationType)notificationType == NotificationType.Confirmed
                        ? "NotifyActionAssignmentCancelledPushNotificationTitle"
                        : "NotifyOverdueActionAssignmentCancelledPushNotificationTitle");

                    PushNotification(user, title, pushNotificationMessage, pushUrl, pushIdUserReassign);
                    pushCount++;
                    tracer.TraceInformation("Push notification sent to " + user.Username);
                }
            }
            // The counts cover only users who were not skipped, summed over both channels.
            tracer.TraceReturn(string.Format("{0} email notification(s) and {1} push notification(s) sent",
                                             mailsSent, pushCount));
        }

        /// <summary>
        /// Notifies the recipients of a self-service action that is waiting to be taken.
        /// GetSelfServiceNotificationRecipients picks the recipients from the action row, limited
        /// by EngineNotificationMaxNotifiedUser. It also reports whether the action is taken with
        /// start, and that flag chooses the template, the subject label and the launch link.
        /// </summary>
        internal void SendActionSelfServiceAssignmentNotifications(int processInstanceId, int activityInstanceId, NotificationType notificationType)
        {
            var tracer = GetTrace(
                "SendActionSelfServiceAssignmentNotifications",
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>("processInstanceId", processInstanceId),
                    new KeyValuePair<string, object>("activityInstanceId", activityInstanceId),
                    new KeyValuePair<string, object>("notificationType", notificationType)
                }
            );
            tracer.TraceEnter();

            if (!settings.EngineNotificationEnabled)
            {
                tracer.TraceReturn("Notifications are disabled");
                return;
            }

            var dataRow = GetActionWithNotificationInfo(processInstanceId, activityInstanceId);

            bool isSelfAssignmentActionWithStart;
            var recipientsUsers = GetSelfServiceNotificationRecipients(dataRow, notificationType,
                settings.EngineNotificationMaxNotifiedUser, out isSelfAssignmentActionWithStart);
            // With no recipients, the method returns before any field or URL is built.
            if (recipientsUsers.Count == 0)
            {
                tracer.TraceReturn("No recipient to notify");
                return;
            }

            var actInstDescription = DataAccess.GetStringFieldValue(dataRow, "DESCRIPTION", String.Empty);
            var actInstName = DataAccess.GetStringFieldValue(dataRow, "NAME", String.Empty);
            var applicationId = DataAccess.GetInt32FieldValue(dataRow, "ID_APPLICATION", -1);
            var participantId = DataAccess.GetInt32FieldValue(dataRow, "ID_PARTICIPANT", -1);
            var processId = DataAccess.GetInt32FieldValue(dataRow, "ID_PROCESS", -1);
            var processDescription = DataAccess.GetStringFieldValue(dataRow, "PROCESS_DESCRIPTION", String.Empty);
            var processName = DataAccess.GetStringFieldValue(dataRow, "PROCESS_NAME", String.Empty);
            // The thread index is passed unchanged to every mail sent for this action.
            var mailMsgThreadIndex = DataAccess.GetStringFieldValue(dataRow, "MSG_THREAD_INDEX", String.Empty);

            var urlAppHost = !String.IsNullOrEmpty(settings.ApplicationHostUrl)
                                 ? settings.ApplicationHostUrl
                                 : settings.PortalUrl;
            // The fallback copies the base URL before the process-form query is appended, so the
            // launch link starts from the bare host.
            var urlAppHostFallback = urlAppHost;
            urlAppHost += String.Format(
                "?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST={0}",
                processInstanceId);
            urlAppHostFallback += String.Format(
                "?QUERY=CONTEXT&NO_REDIR=Y&ID_PROCESS_INST={0}&ID_ACTIVITY_INST={1}", processInstanceId, activityInstanceId);
            // A positive application id gives &REQUEST_QUERY=APPLICATION_START. Otherwise an
            // action request follows, for example
            // &REQUEST_QUERY=ACTIVITY_INSTANCE_ACTION&DOACTION=ASSIGN-START&QUERY_REDIR=ACTIVITY_INSTANCE_FORM
            // when the action is taken with start, or DOACTION=START when it is not.
            urlAppHostFallback
                += applicationId > 0
                    ? "&REQUEST_QUERY=APPLICATION_START"
                    : "&REQUEST_QUERY=ACTIVITY_INSTANCE_ACTION&DOACTION=" +
                      (isSelfAssignmentActionWithStart ? "ASSIGN-START" : "START") +
                      "&QUERY_REDIR=ACTIVITY_INSTANCE_FORM";

            // Same values as the cancellation method, without the connected user's names, plus
            // LINK_ACTIVITY_INST_LAUNCH for opening the action directly.
            Hashtable valuesList = new Hashtable
                                    {
                                        {"PROCESS_INST_ID", processInstanceId},
                                        {"PROCESS_INST_NAME", processName},
                                        {"PROCESS_INST_DESC", processDescription},
                                        {"PROCESS_INST_DISPNAME", (settings.PortalDisplayCodeNames ? processName : processDescription)},
                                        {"ACTIVITY_INST_NAME", actInstName},
                                        {"ACTIVITY_INST_DESC", actInstDescription},
                                        {"ACTIVITY_INST_DISPNAME", (settings.PortalDisplayCodeNames ? actInstName : actInstDescription)},
                                        {"LINK_PROCESS_INST_FORM", urlAppHost},
                                        {"LINK_ACTIVITY_INST_FORM", urlAppHost.Replace("PROCESS_INSTANCE_FORM", "ACTIVITY_INSTANCE_FORM")
                                          + "&ID_ACTIVITY_INST=" + activityInstanceId},
                                        {"LINK_ACTIVITY_INST_LAUNCH", urlAppHostFallback}
                                    };

            int mailsSent = 0;
            int pushCount = 0;

            // Each value is a user id that is expanded independently. recipientsUser plays the
            // role that userId plays in the cancellation method.
            foreach (var recipientsUser in recipientsUsers.Values)
            {
                var users = GetUsersToNotify(recipientsUser, processId, participantId, settings.EngineNotificationNotifyDelegator);
                foreach (var userIdentityId in users)
                {
                    bool isDelegated = recipientsUser != userIdentityId;
                    var user = new WorkflowUserIdentity(userIdentityId, myDataAccess);

                    //*** Email notification
                    var userHasEmail = !String.IsNullOrEmpty(user.Email) && !String.IsNullOrEmpty(user.Email.Trim());
                    //*** Mobile app push notification
                    bool userHasPushTokens = user.PushTokensList.Count > 0;

                    if (!userHasEmail && !userHasPushTokens)
                    {
                        tracer.TraceInformation(
                            "The recipient (" + user.Username + ") has no email address, nor push notification token");
                        continue;
                    }

                    if (!settings.IsEngineService && !settings.EngineNotificationAllowSelfNotify
                        && connectedUser.DelegatedUserId == userIdentityId)
                    {
                        tracer.TraceInformation(
                            "Notification to oneself (" + user.Username + ") is disabled");
                        continue;
                    }

                    string userLanguage = GetUserLanguage(user);

                    // Send an e-mail notification
                    if (userHasEmail)
                    {
                        var valuesListCurrentUser = (Hashtable)valuesList.Clone();
                        // ID_USER_ASSIGNEE is added only when ID_APPLICATION was missing (-1) and
                        // the action is taken with start. It carries the recipient id even when
                        // the mail goes to a delegate. For recipient 15 reached through a
                        // delegate, the launch link ends
                        // &ID_USER_ASSIGNEE=15&ID_USER_DELEGATOR=15.
                        if (applicationId == -1 & isSelfAssignmentActionWithStart)
                        {
                            valuesListCurrentUser["LINK_ACTIVITY_INST_LAUNCH"] += string.Format("&ID_USER_ASSIGNEE={0}", recipientsUser);
                        }
                        // Add delegator Id
                        if (isDelegated)
                        {
                            valuesListCurrentUser["LINK_ACTIVITY_INST_FORM"] += string.Format("&ID_USER_DELEGATOR={0}", recipientsUser);
                            valuesListCurrentUser["LINK_PROCESS_INST_FORM"] += string.Format("&ID_USER_DELEGATOR={0}", recipientsUser);
                            valuesListCurrentUser["LINK_ACTIVITY_INST_LAUNCH"] += string.Format("&ID_USER_DELEGATOR={0}", recipientsUser);
                        }

                        string mailSubject;
                        //Get Translation
                        if (settings.PortalDisplayCodeNames)
                        {
                            // NotifyNewActionToAssign is used when the action is not taken with
                            // start, and NotifyNewActionToDo otherwise.
                            mailSubject = String.Format("{0} - {1} {2}", processName,
                                                    GetLabel(userLanguage, !isSelfAssignmentActionWithStart ? "NotifyNewActionToAssign" : "NotifyNewActionToDo"), actInstName);
                        }
                        else
                        {
                            mailSubject = String.Format("{0} #{1} - {2} {3}-{4}",
                                StringsHelper.Ellipses(processDescription, NotificationSubjectEllipse), processInstanceId, GetLabel(userLanguage, !isSelfAssignmentActionWithStart ? "NotifyNewActionToAssign" : "NotifyNewActionToDo"),
                                activityInstanceId, StringsHelper.Ellipses(actInstDescription, NotificationSubjectEllipse));
                        }
                        // The overdue prefix is added after either subject form is built, so it
                        // always comes first.
                        if (notificationType == NotificationType.Overdue)
                        {
                            mailSubject = GetLabel(GetUserLanguage(user), "NotifyDelayAlert") + " " + mailSubject;
                        }

                        WorkflowDelegatedUserIdentity loggedUserReassign = null;
                        if (isDelegated)
                            loggedUserReassign = new WorkflowDelegatedUserIdentity(recipientsUser, userIdentityId, myDataAccess);

                        // The template follows the same flag: NOTIFY_TOASSIGN_TEMPLATE without
                        // start, NOTIFY_PULL_TEMPLATE with start.
                        var message = BuildNotificationMessage(processInstanceId, activityInstanceId,
                            !isSelfAssignmentActionWithStart ? "NOTIFY_TOASSIGN_TEMPLATE" : "NOTIFY_PULL_TEMPLATE", null, null, user, loggedUserReassign,
                            valuesListCurrentUser, mailSubject);

                        // Unlike the cancellation method, the action's thread index is passed
                        // along with the delegator id.
                        SendMailNotification(message, user, isDelegated ? recipientsUser : (int?)null, mailMsgThreadIndex, notificationType.ToString());
                        mailsSent++;
                        DisposeMailMessageAttachments(message.Attachments);
                        message.Dispose();
                        tracer.TraceInformation("Email notification sent to " + user.Email.Trim());
                    }

                    if (userHasPushTokens)
                    {
                        //Send a notification by push (mobile app)
                        string pushNotificationMessage;
                        if (settings.PortalDisplayCodeNames)
                        {
                            pushNotificationMessage = String.Format("{0} - {1}", processName, actInstName);
                        }
                        else
                        {
                            pushNotificationMessage = string.Format("{0} #{1} - {2}-{3}",
                                                                processDescription,
                                                                processInstanceId, activityInstanceId, actInstDescription);
                        }
                        var pushIdUserReassign = isDelegated ? recipientsUser : (int?)null;
                        var pushUrl = GetPushNotificationUrl(processInstanceId, activityInstanceId, pushIdUserReassign);
                        // The push title is one fixed label, whatever the notification type or
                        // start flag.
                        PushNotification(user, GetLabel(userLanguage,
                            "NotifyActionSelfServiceToAssignPushNotificationTitle"),
                            pushNotificationMessage, pushUrl, pushIdUserReassign);
                        pushCount++;
                        tracer.TraceInformation("Push notification sent to " + user.Username);
                    }
                }
            }
            // Both counters accumulate across all recipients and their derived users.
            tracer.TraceReturn(string.Format("{0} email notification(s) and {1} push notification(s) sent",
                                             mailsSent, pushCount));
        }
    }
}
