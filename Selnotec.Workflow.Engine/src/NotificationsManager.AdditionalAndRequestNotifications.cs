/*
 * Sends workflow notifications for three events: the extra notifications configured on an action
 * instance, the cancellation or completion of a request, and a new delegation. Each method first
 * checks settings.EngineNotificationEnabled and then loads its context row through the data
 * helpers. It then builds a Hashtable of placeholder values and portal links, resolves the
 * recipients, and hands templates, subjects and recipients to BuildNotificationMessage,
 * SendMailNotification and PushNotification. For each recipient the shared parameter table is
 * cloned, so a delegator query string added for one recipient never reaches the next. In the
 * action and request paths, each mail and its attachments are disposed right after sending.
 */
using System;
using System.Data;
using System.Text;
using System.Net.Mail;
using System.Collections;
using System.Collections.Generic;

using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Diagnostics;
using Selnotec.My.Mail;
using Selnotec.My.Text;
using Selnotec.Security;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Engine
{
    /// <summary>
    /// Manages the sending of notifications.
    /// </summary>
    public partial class NotificationsManager
    {
        #region Core


        #region SendActionAdditionalNotifications

        /// <summary>
        /// Sends the 'additional' notifications that are linked to the specified action instance.
        /// </summary>
        /// <param name="processInstanceId">The process instance id.</param>
        /// <param name="activityInstanceId">The activity instance id.</param>
        /// <param name="notificationType">The type of the notification to send.</param>
        /// <param name="workflowException">The details of the occurred error, when the notification type is 'error' (NULL, otherwise).</param>
        internal void SendActionAdditionalNotifications(int processInstanceId, int activityInstanceId,
            NotificationType notificationType, WorkflowException workflowException)
        {
            // Builds the trace scope with every argument recorded by name. Each early return and
            // the normal end of the method call TraceReturn with a reason, and the explicit throw
            // calls TraceThrow first, so traces stay balanced on those paths.
            var method = GetTrace(nameof(SendActionAdditionalNotifications), new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
                new KeyValuePair<string, object>(nameof(activityInstanceId), activityInstanceId),
                new KeyValuePair<string, object>(nameof(notificationType), notificationType),
                new KeyValuePair<string, object>(nameof(workflowException), workflowException)
            });
            // Tracing starts before the enabled check so that even a disabled run leaves an enter
            // and return pair in the trace.
            method.TraceEnter();

            //Stop here, if notifications are disabled
            if (settings.EngineNotificationEnabled == false)
            {
                // Nothing is loaded or sent when notifications are disabled; the method returns
                // before any data access.
                method.TraceReturn("Notifications are disabled");
                return;
            }

            //Get notifications
            var notifications = GetAdditionalNotifications(processInstanceId, activityInstanceId, notificationType);
            // The notification rows are read from the table named "DATA" of the returned data set.
            // When it has no rows the data set is disposed here, because the normal disposal at
            // the end of the method is never reached on this path.
            if (notifications.Tables["DATA"].Rows.Count == 0)
            {
                notifications.Dispose();
                method.TraceReturn($"No additional notifications of type '{notificationType}' are found");
                return;
            }

            //Get action informations
            var actionInstance = GetActionWithNotificationInfo(processInstanceId, activityInstanceId);
            // Every field read falls back to a default when missing: empty strings for text and -1
            // for ids. With ID_APPLICATION missing, applicationDefinitionId is -1, which later
            // selects the non-application launch link.
            var actionInstanceDescription = DataAccess.GetStringFieldValue(actionInstance, "DESCRIPTION", string.Empty);
            var actionDefinitionName = DataAccess.GetStringFieldValue(actionInstance, "NAME", string.Empty);
            // Only a value above zero is treated as a linked application when the launch link is
            // built below.
            var applicationDefinitionId = DataAccess.GetInt32FieldValue(actionInstance, "ID_APPLICATION", -1);
            // The assignment type is not used directly here; it is passed to recipient resolution
            // through notificationData.
            var assignmentType = DataAccess.GetStringFieldValue(actionInstance, "ID_ASSIGN_TYPE", string.Empty);
            var participantDefinitionId = DataAccess.GetInt32FieldValue(actionInstance, "ID_PARTICIPANT", -1);
            var processDefinitionId = DataAccess.GetInt32FieldValue(actionInstance, "ID_PROCESS", -1);
            var processDefinitionDescription = DataAccess.GetStringFieldValue(actionInstance, "PROCESS_DESCRIPTION", string.Empty);
            var processDefinitionName = DataAccess.GetStringFieldValue(actionInstance, "PROCESS_NAME", string.Empty);
            // The message thread index read here is passed to SendMailNotification only for
            // assignment and overdue types.
            var threadId = DataAccess.GetStringFieldValue(actionInstance, "MSG_THREAD_INDEX", string.Empty);

            //Set out basic informations
            var portalUrl = !string.IsNullOrEmpty(settings.ApplicationHostUrl) ? settings.ApplicationHostUrl : settings.PortalUrl;

            //Get process instance form url
            var processInstanceFormUrl = portalUrl;
            // For process instance 42 the query appended to the portal URL ends in
            // "REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST=42". The activity
            // form link below is derived from this string.
            processInstanceFormUrl += $"?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST={processInstanceId}";

            // The launch link carries both instance ids, and its REQUEST_QUERY depends on whether
            // the action has an application.
            var activityInstanceFormUrl = portalUrl;
            activityInstanceFormUrl += $"?QUERY=CONTEXT&NO_REDIR=Y&ID_PROCESS_INST={processInstanceId}&ID_ACTIVITY_INST={activityInstanceId}";
            // With applicationDefinitionId 5 the link asks for APPLICATION_START. With -1 or 0 it
            // asks the portal to run ACTIVITY_INSTANCE_ACTION with DOACTION=START and then
            // redirect to ACTIVITY_INSTANCE_FORM.
            activityInstanceFormUrl += (applicationDefinitionId > 0 ? "&REQUEST_QUERY=APPLICATION_START" : "&REQUEST_QUERY=ACTIVITY_INSTANCE_ACTION&DOACTION=START&QUERY_REDIR=ACTIVITY_INSTANCE_FORM");

            // These placeholder values are shared by every notification row and recipient in this
            // call. They are never modified directly; each recipient gets a clone, so
            // per-recipient link changes stay isolated.
            var emailMessageParams = new Hashtable
            {
                { "PROCESS_INST_ID", processInstanceId },
                { "PROCESS_INST_NAME", processDefinitionName },
                { "PROCESS_INST_DESC", processDefinitionDescription },
                { "PROCESS_INST_DISPNAME", settings.PortalDisplayCodeNames ? processDefinitionName : processDefinitionDescription },
                { "ACTIVITY_INST_NAME", actionDefinitionName },
                { "ACTIVITY_INST_DESC", actionInstanceDescription },
                { "ACTIVITY_INST_DISPNAME", settings.PortalDisplayCodeNames ? actionDefinitionName : actionInstanceDescription },
                { "LINK_PROCESS_INST_FORM",  processInstanceFormUrl },
                { "LINK_ACTIVITY_INST_FORM",  $"{processInstanceFormUrl.Replace("PROCESS_INSTANCE_FORM", "ACTIVITY_INSTANCE_FORM")}&ID_ACTIVITY_INST={activityInstanceId}" },
                { "LINK_ACTIVITY_INST_LAUNCH",  activityInstanceFormUrl }
            };

            // Counts only mails actually handed to SendMailNotification. Recipients skipped for
            // missing addresses are not counted.
            var sentEmailsCount = 0;

            //Send notifications
            foreach (DataRow row in notifications.Tables["DATA"].Rows)
            {
                //Get the list of the requested users to notify for the current notification
                var notificationData = new KeyedList
                {
                    { "ID_PROCESS_INST", processInstanceId },
                    { "ID_ACTIVITY_INST", activityInstanceId },
                    { "ID_ASSIGN_TYPE", assignmentType }
                };
                // Every column of the current notification row is copied after the three fixed
                // keys. Later lookups such as ID_RELDATA_TEMPLATE, ID_NOTIFY_TYPE, ID_ACTIVITY and
                // NUM_NOTIFY read these copied values.
                foreach (DataColumn column in notifications.Tables["DATA"].Columns) notificationData.Add(column.ColumnName, row[column.ColumnName]);

                // The keys of the result are the recipients. Each key is either a numeric user id
                // or an e-mail address, and the parsing below tells them apart.
                // EngineNotificationMaxNotifiedUser is passed along with the row data.
                var userIdsToNotify = GetAdditionalNotificationRecipients(notificationData,
                    settings.EngineNotificationMaxNotifiedUser);
                // A row with no recipients is skipped entirely. This also skips the overdue date
                // update at the end of the loop body for that row.
                if (userIdsToNotify.Count == 0)
                {
                    method.TraceInformation("No recipient to notify");
                    // continue moves on to the next notification row, not the next recipient.
                    continue;
                }

                //Get optional notification template id
                string mailSubjectPrefix = null;
                // Both values stay null unless a relevant-data template is configured, and null is
                // passed as is to BuildNotificationMessage.
                string mailBodySuffix = null;
                // Convert.ToString returns an empty string for null and DBNull, so the template
                // lookup only runs when ID_RELDATA_TEMPLATE holds a value.
                if (string.IsNullOrEmpty(Convert.ToString(notificationData["ID_RELDATA_TEMPLATE"])) == false)
                {
                    GetNotificationTemplateFromRelevantData(processInstanceId, Convert.ToInt32(notificationData["ID_RELDATA_TEMPLATE"]), out mailSubjectPrefix, out mailBodySuffix);
                }

                //Loop the collected user ids
                foreach (var userId in userIdsToNotify.Keys)
                {
                    // Holds one entry per final recipient. An entry is either a user id with no
                    // address, or no id with a literal e-mail address.
                    var recipientIdList = new List<Tuple<int?,string>>();

                    int? notifiedUserId = null;
                    // A key of "15" yields notifiedUserId 15. A key holding an e-mail address
                    // fails to parse, leaving notifiedUserId null, so the key is used as an
                    // address.
                    if (int.TryParse(Convert.ToString(userId), out var parsedUserId))
                        notifiedUserId = parsedUserId;

                    //If the user identifier is a number, use it
                    if (notifiedUserId.HasValue)
                    {
                        //Resolve the id of the action participant, if mapped to the participant to notify
                        var actionParticipantDefinitionId = participantDefinitionId;
                        // MAPTO selects which participant definition is passed to
                        // GetUsersToNotify. Any value other than the three cases keeps the
                        // action's own participant.
                        switch (Convert.ToString(row["MAPTO"]))
                        {
                            case "REQUESTER":
                                // REQUESTER uses the participant that the process definition
                                // assigns to its requester.
                                actionParticipantDefinitionId = GetProcessRequesterParticipantId(processDefinitionId);
                                break;

                            case "PARTICIPANT":
                                // PARTICIPANT uses the row's own participant, but only when the
                                // column is not DBNull; otherwise the action's participant is
                                // kept.
                                if (row["ID_PARTICIPANT"] != DBNull.Value)
                                    actionParticipantDefinitionId = Convert.ToInt32(row["ID_PARTICIPANT"]);
                                break;

                            case "ACTIVITY":
                                // ACTIVITY looks up the participant of ID_ACTIVITY_NOTIFY only
                                // when it differs from the row's ID_ACTIVITY. When both are equal,
                                // the action's participant already applies.
                                if (Convert.ToString(row["ID_ACTIVITY"]) != Convert.ToString(row["ID_ACTIVITY_NOTIFY"])) //When Changing status of same activity, no need to fetch activity id.
                                    actionParticipantDefinitionId = GetProcessActivityParticipantId(processDefinitionId, Convert.ToInt32(row["ID_ACTIVITY_NOTIFY"]));
                                break;
                        }

                        //Resolve the list of the users to notify (including delegators)
                        foreach (var trgtUserId in GetUsersToNotify(notifiedUserId.Value, processDefinitionId, actionParticipantDefinitionId, settings.EngineNotificationNotifyDelegator))
                            recipientIdList.Add(new Tuple<int?, string>(trgtUserId, null));
                    }
                    else
                    {
                        //Otherwise, use the email address
                        recipientIdList.Add(new Tuple<int?, string>(null, Convert.ToString(userId)));
                    }

                    //Initialize the recipient indentities
                    foreach (var (recipientId, recipientEmail) in recipientIdList)
                    {
                        // recipientIdentity stays null for address-only recipients, and the trace
                        // message below uses it to choose its wording.
                        WorkflowUserIdentity recipientIdentity = null;
                        string recipientEmailAddress, recipientFullName, recipientEmailLanguage;
                        if (recipientId.HasValue)
                        {
                            // A user recipient's address, display name and language all come from
                            // its loaded identity.
                            recipientIdentity = new WorkflowUserIdentity(recipientId.Value, myDataAccess);
                            recipientEmailAddress = recipientIdentity.Email;
                            recipientFullName = GetUserFullName(recipientIdentity);
                            recipientEmailLanguage = GetUserLanguage(recipientIdentity);
                        }
                        else
                        {
                            //Set the email address infos from the mailTo, which is an email address
                            recipientEmailAddress = recipientEmail;
                            // For an address-only recipient, the address doubles as the display
                            // name, and the language falls back to
                            // EngineNotificationDefaultLanguage.
                            recipientFullName = recipientEmailAddress;
                            recipientEmailLanguage = settings.EngineNotificationDefaultLanguage;
                        }

                        //If the recipient's email address is valid
                        if (string.IsNullOrEmpty(recipientEmailAddress) || string.IsNullOrEmpty(recipientEmailAddress.Trim()))
                        {
                            method.TraceInformation(recipientIdentity != null ? $"The recipient ({recipientIdentity.Username}) has no email address" : "The recipient email address is empty");
                            continue;
                        }

                        //Clone and set the current recipient hashtable
                        var currentEmailMessageParams = (Hashtable)emailMessageParams.Clone();

                        //Append the delegator identifier to the link, if needed
                        if (recipientId != null && notifiedUserId != recipientId)
                        {
                            // The recipient differs from the user who was notified, so the links
                            // carry that user's id. For notified user 15 each link gains
                            // "&ID_USER_DELEGATOR=15". The += on the object value concatenates as
                            // a string.
                            currentEmailMessageParams["LINK_PROCESS_INST_FORM"] += $"&ID_USER_DELEGATOR={notifiedUserId}";
                            currentEmailMessageParams["LINK_ACTIVITY_INST_FORM"] += $"&ID_USER_DELEGATOR={notifiedUserId}";
                            currentEmailMessageParams["LINK_ACTIVITY_INST_LAUNCH"] += $"&ID_USER_DELEGATOR={notifiedUserId}";
                        }

                        //Set the other notification settings
                        string notificationTemplate;
                        string mailSubject;
                        // Each supported type maps to one "NOTIFY_EXTRA_..." template name and one
                        // localized subject label. The subject label uses the recipient's
                        // language, so recipients of one row can get subjects in different
                        // languages.
                        switch (notificationType)
                        {
                            case NotificationType.Assign:
                                notificationTemplate = "NOTIFY_EXTRA_TODO_TEMPLATE";
                                mailSubject = GetLabel(recipientEmailLanguage, "NotifyActionAssignmentNotification");
                                break;
                            case NotificationType.Cancel:
                                notificationTemplate = "NOTIFY_EXTRA_CANCEL_TEMPLATE";
                                mailSubject = GetLabel(recipientEmailLanguage, "NotifyActionCancellationNotification");
                                break;
                            case NotificationType.CancelAssign:
                                notificationTemplate = "NOTIFY_EXTRA_CANCEL_ASSIGN_TEMPLATE";
                                mailSubject = GetLabel(recipientEmailLanguage, "NotifyActionAssignmentCancelledNotification");
                                break;
                            case NotificationType.Closed:
                                notificationTemplate = "NOTIFY_EXTRA_COMPLETE_TEMPLATE";
                                mailSubject = GetLabel(recipientEmailLanguage, "NotifyActionRealizationNotification");
                                break;
                            case NotificationType.Error:
                                notificationTemplate = "NOTIFY_EXTRA_ERROR_TEMPLATE";
                                mailSubject = GetLabel(recipientEmailLanguage, "NotifyActionErrorNotification");
                                break;
                            case NotificationType.ErrorAssign:
                                notificationTemplate = "NOTIFY_EXTRA_ASSIGNMENT_ERROR_TEMPLATE";
                                mailSubject = GetLabel(recipientEmailLanguage, "NotifyAssignmentErrorNotification");
                                break;
                            case NotificationType.Overdue:
                                notificationTemplate = "NOTIFY_EXTRA_DELAY_TEMPLATE";
                                mailSubject = GetLabel(recipientEmailLanguage, "NotifyActionOverdueNotification");
                                break;
                            case NotificationType.PriorOverdue:
                                notificationTemplate = "NOTIFY_EXTRA_PRIOR_DELAY_TEMPLATE";
                                mailSubject = GetLabel(recipientEmailLanguage, "NotifyActionPriorOverdueNotification");
                                break;
                            default:
                                // Any other type ends the whole call with an exception. Recipients
                                // already handled in earlier iterations have already been sent
                                // their mail.
                                var argEx = new ArgumentException("The notifyTypeId is invalid.");
                                method.TraceThrow(argEx);
                                throw argEx;
                        }

                        //Prepare and transform the notification
                        mailSubject = $"{(settings.PortalDisplayCodeNames ? processDefinitionName : StringsHelper.Ellipses(processDefinitionDescription, NotificationSubjectEllipse) + " #" + processInstanceId)} - {mailSubject} {(settings.PortalDisplayCodeNames ? actionDefinitionName : activityInstanceId + "-" + StringsHelper.Ellipses(actionInstanceDescription, NotificationSubjectEllipse))}";
                        // Only the two overdue types get an extra localized alert label placed in
                        // front of the subject built above.
                        switch (notificationType)
                        {
                            case NotificationType.Overdue:
                                mailSubject = $"{GetLabel(recipientEmailLanguage, "NotifyDelayAlert")} {mailSubject}";
                                break;

                            case NotificationType.PriorOverdue:
                                mailSubject = $"{GetLabel(recipientEmailLanguage, "NotifyPriorDelayAlert")} {mailSubject}";
                                break;
                        }

                        //Build the current notification message
                        MailMessage currentMail;
                        // User recipients use the overload that takes identities. Address-only
                        // recipients use the overload without them.
                        if (recipientId.HasValue)
                        {
                            // A delegated identity is built only when the recipient is not the
                            // notified user itself. It pairs the notified user with the actual
                            // recipient.
                            WorkflowDelegatedUserIdentity selectedDelegatedUserIdentity = null;
                            if (notifiedUserId != recipientId)
                            {
                                selectedDelegatedUserIdentity = new WorkflowDelegatedUserIdentity(notifiedUserId.Value,
                                    recipientId.Value, myDataAccess);
                            }
                            currentMail = BuildNotificationMessage(processInstanceId, activityInstanceId, notificationTemplate, mailBodySuffix, mailSubjectPrefix,
                                recipientIdentity, selectedDelegatedUserIdentity, currentEmailMessageParams, mailSubject);
                        }
                        else
                        {
                            // Address-only recipients carry no identity, so the message is built
                            // from the parameters, template pieces and subject alone.
                            currentMail = BuildNotificationMessage(processInstanceId, activityInstanceId, notificationTemplate, mailBodySuffix, mailSubjectPrefix,
                                currentEmailMessageParams, mailSubject);
                        }

                        //Keep the notification thread index for assignment and overdue notifications only
                        threadId = notificationType == NotificationType.Assign || notificationType == NotificationType.Overdue || notificationType == NotificationType.PriorOverdue ? threadId : null;

                        //Send the notification
                        SendMailNotification(currentMail, recipientFullName, recipientEmailAddress, recipientId,
                            notifiedUserId == recipientId ? (int?) null : notifiedUserId, threadId, notificationType.ToString());

                        //Increase the sent emails count
                        sentEmailsCount++;

                        //Make sure we've disposed correctly the email attachments
                        DisposeMailMessageAttachments(currentMail.Attachments);
                        currentMail.Dispose();

                        // Logged once for each mail that was handed to SendMailNotification.
                        method.TraceInformation("Email notification sent to " + recipientEmailAddress);
                    }
                }

                //Update the overdue notification date
                if (Convert.ToString(notificationData["ID_NOTIFY_TYPE"]) == "overdue" ||
                    Convert.ToString(notificationData["ID_NOTIFY_TYPE"]) == "prior_overdue")
                {
                    // The activity id and notification number passed here come from the row's
                    // ID_ACTIVITY and NUM_NOTIFY columns.
                    UpdateOverdueNotificationDate(processInstanceId, activityInstanceId, processDefinitionId,
                        Convert.ToInt32(notificationData["ID_ACTIVITY"]), Convert.ToInt32(notificationData["NUM_NOTIFY"]));
                }
            }

            //Dispose the datasets
            notifications.Dispose();
            
            // The total covers every row and recipient handled in this call.
            method.TraceReturn($"{sentEmailsCount} email notification(s) sent");
        }

        #endregion


        #region SendRequestNotification

        /// <summary>
        /// Sends the notification linked to the specified request instance.
        /// </summary>
        /// <param name="processInstanceId">The process instance id.</param>
        /// <param name="notificationType">The type of the notification to send.</param>
        internal void SendRequestNotification(int processInstanceId, RequestNotificationType notificationType)
        {
            // Traces the request id and the notification type, following the same enter and return
            // pattern as the action method.
            var method = GetTrace(nameof(SendRequestNotification),
                new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>(nameof(processInstanceId), processInstanceId),
                    new KeyValuePair<string, object>(nameof(notificationType), notificationType)
                });
            method.TraceEnter();

            #region Check if a user was passed on the initialization

            // A connected user is required even when notifications are disabled, because this
            // check runs before the enabled check. It is used later to suppress self-notification.
            if (connectedUser == null)
            {
                var argEx = new ArgumentNullException(nameof(connectedUser));
                method.TraceThrow(argEx);
                throw argEx;
            }

            #endregion

            #region Check if Notifications are enabled

            // When notifications are disabled the method returns without loading the request.
            if (settings.EngineNotificationEnabled == false)
            {
                method.TraceReturn("Notifications are disabled");
                return;
            }

            #endregion

            #region Get Process Instance

            // The request row supplies the requester, the participant and the flag that enables
            // closure notifications.
            var processInstance = GetRequestWithRequester(processInstanceId);
            var processDefinitionName = DataAccess.GetStringFieldValue(processInstance, "PROCESS_NAME", string.Empty);
            var processDefinitionDescription = DataAccess.GetStringFieldValue(processInstance, "DESCRIPTION", string.Empty);
            var processInstanceName = DataAccess.GetStringFieldValue(processInstance, "NAME", string.Empty);
            var participantDefinitionId =
                DataAccess.GetInt32FieldValue(processInstance, "ID_PARTICIPANT", -1);
            var processDefinitionId = DataAccess.GetInt32FieldValue(processInstance, "ID_PROCESS", -1);
            // -1 is used when no requester is recorded, and that value is still passed to
            // GetUsersToNotify.
            var requesterId = DataAccess.GetInt32FieldValue(processInstance, "ID_USER_REQUESTER", -1);

            // Only the exact value "Y" in NOTIFY_COMPLETE allows sending. This gate applies to
            // both Cancelled and Completed notifications.
            if (!(DataAccess.GetStringFieldValue(processInstance, "NOTIFY_COMPLETE", string.Empty) == "Y"))
            {
                method.TraceReturn($"Request closure notification is disabled");
                return;
            }

            #endregion

            #region Prepare Notification Message

            // Same precedence as the action method: ApplicationHostUrl if set, otherwise
            // PortalUrl. The process form query is then appended directly.
            var portalUrl = !string.IsNullOrEmpty(settings.ApplicationHostUrl) ? settings.ApplicationHostUrl : settings.PortalUrl;

            portalUrl += $"?QUERY=CONTEXT&REQUEST_QUERY=PROCESS_INSTANCE_FORM&NO_REDIR=Y&ID_PROCESS_INST={processInstanceId}";

            // Unlike the action method, PROCESS_INST_NAME and the code-name display value use the
            // instance NAME here, and PROCESS_NAME carries the definition name.
            var commonMessageParams = new Hashtable
            {
                { "PROCESS_NAME",  processDefinitionName },
                { "PROCESS_INST_ID",  processInstanceId },
                { "PROCESS_INST_NAME",  processInstanceName },
                { "PROCESS_INST_DESC", processDefinitionDescription },
                { "PROCESS_INST_DISPNAME",  settings.PortalDisplayCodeNames ? processInstanceName : processDefinitionDescription },
                { "LINK_PROCESS_INST_FORM",  portalUrl }
            };

            #endregion

            // Mail and push deliveries are counted separately, because one user can receive both.
            var sentEmailsCount = 0;
            var sentPushNotificationsCount = 0;

            // Recipients start from the requester. GetUsersToNotify also receives the request's
            // participant and the EngineNotificationNotifyDelegator setting.
            foreach (var userIdToNotify in GetUsersToNotify(requesterId, processDefinitionId, participantDefinitionId,
                settings.EngineNotificationNotifyDelegator))
            {
                // Any recipient other than the requester is handled as delegated. This adds the
                // requester's id to the link and the send calls.
                var isNotificationDelegated = requesterId != userIdToNotify;

                //Create a user to notify
                var userToNotify = new WorkflowUserIdentity(userIdToNotify, myDataAccess);

                //Determine which notification means(s) to use based on user informations
                var canNotifyByEmail = !string.IsNullOrEmpty(userToNotify.Email) && !string.IsNullOrEmpty(userToNotify.Email.Trim());
                // A user with at least one push token gets a push notification in addition to, or
                // instead of, an e-mail.
                var canNotifyByPush = userToNotify.PushTokensList.Count > 0;
                // A user with neither channel is skipped without affecting the others.
                if (!canNotifyByEmail && !canNotifyByPush)
                {
                    method.TraceInformation($"The recipient ({userToNotify.Username}) has no email address, nor push notification token");
                    continue;
                }
                
                //Continue if self-notification is disabled
                if (settings.EngineNotificationAllowSelfNotify == false &&
                    connectedUser.DelegatedUserId == userIdToNotify)
                {
                    method.TraceInformation($"Notification to oneself ({userToNotify.Username}) is disabled");
                    continue;
                }

                var userLanguage = GetUserLanguage(userToNotify);
                // The template and subject start empty and the push title starts null. They stay
                // that way for any type other than Cancelled or Completed, since the switch has no
                // default.
                var notificationTemplate = string.Empty;
                var emailSubject = string.Empty;
                string pushTitle = null;

                //Set general notification properties
                switch (notificationType)
                {
                    case RequestNotificationType.Cancelled:
                        notificationTemplate = "NOTIFY_PROCESS_ABORT_TEMPLATE";
                        pushTitle = GetLabel(userLanguage, "NotifyRequestCancelled");
                        // pushTitle doubles as the subject suffix. For description "Purchase" on
                        // instance 42 with code names off, the subject is "Purchase #42 - "
                        // followed by the label.
                        emailSubject = $"{(settings.PortalDisplayCodeNames ? processInstanceName : $"{StringsHelper.Ellipses(processDefinitionDescription, NotificationSubjectEllipse)} #{processInstanceId}")} - {pushTitle}";
                        break;

                    case RequestNotificationType.Completed:
                        notificationTemplate = "NOTIFY_PROCESS_COMPLETE_TEMPLATE";
                        pushTitle = GetLabel(userLanguage, "NotifyRequestClosed");
                        emailSubject = $"{(settings.PortalDisplayCodeNames ? processInstanceName : $"{StringsHelper.Ellipses(processDefinitionDescription, NotificationSubjectEllipse)} #{processInstanceId}")} - {pushTitle}";
                        break;
                }

                //Send notification by email
                if (canNotifyByEmail)
                {
                    // Cloned per user, so the delegator parameter appended for one user does not
                    // leak to the next.
                    var emailMessageParams = (Hashtable)commonMessageParams.Clone();

                    //Append the delegated user informations, if needed
                    if (isNotificationDelegated)
                    {
                        // For requester 12 the form link gains "&ID_USER_DELEGATOR=12".
                        emailMessageParams[$"LINK_PROCESS_INST_FORM"] += $"&ID_USER_DELEGATOR={requesterId}";
                    }

                    //Create the delegated user identity
                    WorkflowDelegatedUserIdentity selectedDelegatedUserIdentity = null;
                    if (isNotificationDelegated)
                        selectedDelegatedUserIdentity = new WorkflowDelegatedUserIdentity(requesterId, userIdToNotify, myDataAccess);

                    //Build the notification message
                    var notificationMail = BuildNotificationMessage(processInstanceId, null, notificationTemplate,
                        null, null, userToNotify, selectedDelegatedUserIdentity, emailMessageParams, emailSubject);

                    //Send the notification by email
                    SendMailNotification(notificationMail, userToNotify, isNotificationDelegated ? requesterId : (int?) null, null, notificationType.ToString());

                    //Increase the sent emails count
                    sentEmailsCount++;

                    //Make sure we've disposed correctly the email attachments
                    DisposeMailMessageAttachments(notificationMail.Attachments);
                    // The message is disposed after its attachments, as in the action path.
                    notificationMail.Dispose();

                    method.TraceInformation($"Email notification sent to {userToNotify.Email.Trim()}");
                }

                //Send notification by push
                if (canNotifyByPush)
                {
                    //Build the push notification
                    var pushNotification = $"{(settings.PortalDisplayCodeNames ? processInstanceName : $"{processDefinitionDescription} #{processInstanceId}")}";

                    //Build notification portal url
                    var pushNotificationUrl = GetPushNotificationUrl(processInstanceId, null, isNotificationDelegated ? requesterId : (int?) null);
                    
                    //Send the push notification
                    PushNotification(userToNotify, pushTitle, pushNotification, pushNotificationUrl, isNotificationDelegated ? requesterId : (int?) null);

                    //Increase the count
                    sentPushNotificationsCount++;

                    method.TraceInformation($"Push notification sent to {userToNotify.Username}");
                }
            }

            // Both counts cover every resolved user, including those that received only one of the
            // two channels.
            method.TraceReturn($"{sentEmailsCount} email notification(s) and {sentPushNotificationsCount} push notification(s) sent");
        }

        #endregion


        #region SendDelegationNotification

        /// <summary>
        /// Sends a notification to a user when a delegation is defined for him.
        /// </summary>
        /// <param name="delegationId">The ID of the delegation for which to send a notification.</param>
        public void SendDelegationNotification(int delegationId)
        {
            ///////////////////////////////////////////
            // Preset
            ///////////////////////////////////////////

            var method = GetTrace(nameof(SendDelegationNotification), new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(delegationId), delegationId)
            });
            // Delegation notifications do not require a connected user; only the enabled flag is
            // checked.
            method.TraceEnter();

            //Stop here, if notifications are disabled
            if (settings.EngineNotificationEnabled == false)
            {
                method.TraceReturn("Notifications are disabled");
                return;
            }

            //Get delegation informations
            var delegationInformations = GetDelegation(delegationId);
            // Missing dates fall back to DateTime.MinValue and DateTime.MaxValue. These sentinels
            // are tested later to decide whether the delegation has dates.
            var dateBegin = DataAccess.GetDateTimeFieldValue(delegationInformations, "DATE_BEGIN", DateTime.MinValue);
            var dateEnd = DataAccess.GetDateTimeFieldValue(delegationInformations, "DATE_END", DateTime.MaxValue);
            // ID_USER_DELEGATE is the recipient of this notification, and ID_USER is the user on
            // whose behalf they act.
            var userToDelegate = DataAccess.GetInt32FieldValue(delegationInformations, "ID_USER_DELEGATE", -1);
            var userToDelegateFirstname = DataAccess.GetStringFieldValue(delegationInformations, "DELEGATE_FIRSTNAME", string.Empty);
            var userToDelegateLastname = DataAccess.GetStringFieldValue(delegationInformations, "DELEGATE_LASTNAME", string.Empty);
            var definitionDescription = DataAccess.GetStringFieldValue(delegationInformations, "PT_DESC", string.Empty);
            var definitionLabel = DataAccess.GetStringFieldValue(delegationInformations, "PT_NAME", string.Empty);
            var processDefinitionDescription = DataAccess.GetStringFieldValue(delegationInformations, "P_DESC", string.Empty);
            var processDefinitionLabel = DataAccess.GetStringFieldValue(delegationInformations, "P_NAME", string.Empty);
            var delegatedUserId = DataAccess.GetInt32FieldValue(delegationInformations, "ID_USER", -1);
            var delegatedUserFirstname = DataAccess.GetStringFieldValue(delegationInformations, "FIRSTNAME", string.Empty);
            var delegatedUserLastname = DataAccess.GetStringFieldValue(delegationInformations, "LASTNAME", string.Empty);

            //Create the user informations
            var userToDelegateIdentity = new WorkflowUserIdentity(userToDelegate, myDataAccess);

            //Determine which notification means(s) to use based on user informations
            var canNotifyByEmail = !string.IsNullOrEmpty(userToDelegateIdentity.Email) && !string.IsNullOrEmpty(userToDelegateIdentity.Email.Trim());
            // Same channel rule as request notifications: mail needs a non-blank address, and push
            // needs at least one token.
            var canNotifyByPush = userToDelegateIdentity.PushTokensList.Count > 0;
            if (!canNotifyByEmail && !canNotifyByPush)
            {
                // Unlike the request loop, there is a single recipient, so having no channel ends
                // the whole call.
                method.TraceReturn($"The recipient ({userToDelegateIdentity.Username}) has no email address, nor push notification token");
                return;
            }

            var delegatedUserIdentity = new WorkflowUserIdentity(delegatedUserId, myDataAccess);
            // The delegate's language drives every label, the template choice and date formatting.
            var userLanguage = GetUserLanguage(userToDelegateIdentity);

            //Send notification by email
            if (canNotifyByEmail)
            {
                ///////////////////////////////////////////
                // Notify 'new delegation'
                ///////////////////////////////////////////

                //Prepare the email message parameters
                var actionRowMessageParams = new Hashtable
                {
                    { "USER_ID", delegatedUserId },
                    { "USER_LASTNAME", delegatedUserLastname },
                    { "USER_FIRSTNAME", delegatedUserFirstname },
                    { "DELEGATED_USER_ID", userToDelegate },
                    { "DELEGATED_USER_LASTNAME", userToDelegateLastname },
                    { "DELEGATED_USER_FIRSTNAME", userToDelegateFirstname },
                    { "PROCESS_NAME", !string.IsNullOrEmpty(processDefinitionLabel) ? processDefinitionLabel : GetLabel(userLanguage, "NotifyNewDelegationAll") },
                    { "PROCESS_DESC", !string.IsNullOrEmpty(processDefinitionDescription) ? processDefinitionDescription : GetLabel(userLanguage, "NotifyNewDelegationAll") },
                    { "PROCESS_DISPNAME", settings.PortalDisplayCodeNames ? processDefinitionLabel : processDefinitionDescription },
                    { "PARTICIPANT_NAME", !string.IsNullOrEmpty(definitionLabel) ? definitionLabel : GetLabel(userLanguage, "NotifyNewDelegationAll") },
                    { "PARTICIPANT_DESC", !string.IsNullOrEmpty(definitionDescription) ? definitionDescription : GetLabel(userLanguage, "NotifyNewDelegationAll") }
                };

                //Check if dates were defined for the delegation
                if (dateBegin != DateTime.MinValue || dateEnd != DateTime.MaxValue)
                {
                    // Dates are formatted with the short date pattern "{0:d}", using the
                    // delegate's language and time zone id.
                    actionRowMessageParams.Add("DELEGATION_DATE_BEGIN", GetProcessDataDisplayValue(dateBegin, "{0:d}", userLanguage, userToDelegateIdentity.TimeZoneId));
                    actionRowMessageParams.Add("DELEGATION_DATE_END", GetProcessDataDisplayValue(dateEnd, "{0:d}", userLanguage, userToDelegateIdentity.TimeZoneId));
                }
                else
                {
                    // Without any dates, both placeholders get the "not defined" label instead.
                    actionRowMessageParams.Add("DELEGATION_DATE_BEGIN", GetLabel(userLanguage, "NotifyNewDelegationDateNotDefined"));
                    actionRowMessageParams.Add("DELEGATION_DATE_END", GetLabel(userLanguage, "NotifyNewDelegationDateNotDefined"));
                }

                //Create the notification with the parameter hashtable
                var mail = MailsHelper.BuildEmailFromTemplate(GetNotificationTemplatePath("NOTIFY_DELEGATE_TEMPLATE", userLanguage), Encoding.UTF8,
                    actionRowMessageParams, NotificationOpeningTagPattern, NotificationClosingTagPattern,
                    string.Format(GetLabel(userLanguage, "NotifyNewDelegationOnBehalfOf"), GetUserFullName(delegatedUserIdentity)));

                //Send the notification
                SendMailNotification(mail, userToDelegateIdentity, delegatedUserId, null, "Delegation");

                // This path does not dispose the built mail.
                method.TraceInformation($"Email notification sent to {userToDelegateIdentity.Email.Trim()}");
            }

            //Send notification by push
            if (canNotifyByPush)
            {
                //Send the push notification
                PushNotification(userToDelegateIdentity,
                    string.Format(GetLabel(userLanguage, "NotifyNewDelegationOnBehalfOfPushNotificationTitle")),
                    string.Format(Convert.ToString(GetLabel(userLanguage, "NotifyNewDelegationOnBehalfOfPushNotificationMessage")), GetUserFullName(delegatedUserIdentity)), null, delegatedUserId);

                method.TraceInformation($"Push notification sent to {userToDelegateIdentity.Username}");
            }

            // A plain TraceReturn marks completion after whichever channels were used.
            method.TraceReturn();
        }

        #endregion


        #endregion
    }
}
