/*
 * Works out who should receive a workflow notification, builds the email from a template, and
 * sends it with its outcome logged. Recipient lookup reads an action row and picks users by
 * assignment type: the team, the coordinator, the last action assignee, or the process supervisor
 * or folder manager. It caps the number of users it returns. The three BuildNotificationMessage
 * overloads decide the template source and macro values, then pass them to the last overload,
 * which renders the message and adds any file attachments the template asks for that the recipient
 * may see. Sending goes through SendMail, which picks SMTP server or pickup-directory delivery
 * from settings. The methods share settings, connectedUser and myDataAccess, which the constructor
 * sets, and member and data managers that are created on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Mail;
using Selnotec.My.Diagnostics;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using System.IO;

namespace Selnotec.Workflow.Engine
{
    public partial class NotificationsManager
    {
        #region Private Helpers

        /// <summary>
        /// Returns a map whose keys and values are the same user id, so it works as a set of users
        /// to notify about the action row; isTeamTodo reports whether ID_ASSIGN_TYPE is PULL. The
        /// map comes back empty when the notification flag for this case is off, when the
        /// assignment type is not handled, or when no user set is found. Dictionary.Add throws
        /// ArgumentException if the same ID_USER appears twice among the result rows.
        /// </summary>
        private Dictionary<int, int> GetSelfServiceNotificationRecipients(DataRow action, NotificationType notificationType, int maxUsersToNotify, out bool isTeamTodo)
        {
            // Trace method
            var trace = GetTrace("GetSelfServiceNotificationRecipients", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("action", action), new KeyValuePair<string, object>("notificationType", notificationType), new KeyValuePair<string, object>("maxUsersToNotify", maxUsersToNotify), new KeyValuePair<string, object>("isTeamTodo", false) });
            trace.TraceEnter();

            var selfServiceRecipientUserIds = new Dictionary<int, int>();

            var prmColl = new Hashtable();

            isTeamTodo = false;

            int processInstanceId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS_INST");
            int activityInstanceId = DataAccess.GetInt32FieldValue(action, "ID_ACTIVITY_ASSIGN_AS");
            string assignmentType = DataAccess.GetStringFieldValue(action, "ID_ASSIGN_TYPE");
            // Each flag is on only for the exact string "Y"; any other stored value, including
            // "y", counts as disabled.
            bool notifyMemberAssigStatusChanged = DataAccess.GetStringFieldValue(action, "NOTIFY_ASSIGN_TODO") == "Y";
            bool notifyMemberOfOpenAssignment = DataAccess.GetStringFieldValue(action, "NOTIFY_TODO") == "Y";
            bool notifyMemberIfLateAssigns = DataAccess.GetStringFieldValue(action, "NOTIFY_DELAY") == "Y";
            int participantId = DataAccess.GetInt32FieldValue(action, "ID_PARTICIPANT");
            int processId = DataAccess.GetInt32FieldValue(action, "ID_PROCESS");
            int reldataIdAssignWith = DataAccess.GetInt32FieldValue(action, "ID_RELDATA_ASSIGN");
            // A value of -1 is taken to mean that the activity has no related data item to assign
            // with, so the plain participant member lookups are used instead.
            bool doesActivityHaveReldataIdAssignWith = reldataIdAssignWith != -1;
            isTeamTodo = assignmentType == "PULL";

            // The last action assignee is looked up only for PUSH_MANUAL_BYACTION_ASSIGNEE; every
            // other type gets -1. The switch below reads it three ways: a value above 0 is the
            // single recipient, -1 falls through to the supervisor lookup, and any other value
            // ends with no recipients.
            var requestLastActionAssignee = assignmentType == "PUSH_MANUAL_BYACTION_ASSIGNEE"
                                                ? GetRequestActivityLastActionAssignee(processInstanceId, activityInstanceId)
                                                : -1;

            // Gate before any user lookup. Any type other than PULL depends only on
            // NOTIFY_ASSIGN_TODO, whatever the notification type. PULL checks NOTIFY_DELAY for
            // Overdue and NOTIFY_TODO for any other notification type.
            if (!isTeamTodo) // Is an individual assignee
            {
                if (!notifyMemberAssigStatusChanged) // And assignment status changed notifications are disabled
                {
                    trace.TraceInformation("Assignment to do notification is disabled");
                    trace.TraceReturnValue(selfServiceRecipientUserIds);
                    return selfServiceRecipientUserIds;
                }
            }
            else if (notificationType == NotificationType.Overdue) // PULL: is a team assignee
            {
                if (!notifyMemberIfLateAssigns) // And late assignments notifications are disabled
                {
                    trace.TraceInformation("Overdue notification is disabled");
                    trace.TraceReturnValue(selfServiceRecipientUserIds);
                    return selfServiceRecipientUserIds;
                }
            }
            else if (!notifyMemberOfOpenAssignment) // And to do notifications are disabled
            {
                trace.TraceInformation("To do notification is disabled");
                trace.TraceReturnValue(selfServiceRecipientUserIds);
                return selfServiceRecipientUserIds;
            }

            DataSet participantUsers = null;

            switch (assignmentType)
            {
                /*
                 * CASE 1: Default, notify all participant directly
                 *         - added for the case of a pull team user is notified
                 */
                case "PULL":
                    // When a related data item is set, the request-specific member list is tried
                    // first, and a null result falls back to the participant's general member list
                    // with only ID_USER selected.
                    participantUsers = doesActivityHaveReldataIdAssignWith
                                        ? GetRequestParticipantUsers(participantId, processInstanceId, reldataIdAssignWith, false) ??
                                        ParticipantMembersManager.GetParticipantUsers(participantId, false, new string[] { "ID_USER" })
                                        : ParticipantMembersManager.GetParticipantUsers(participantId, false, new string[] { "ID_USER" });
                    break;
                /*
                 * PUSH, notify the coordinator
                 */
                case "PUSH_MANUAL_BYCOORD":
                    // prmColl is shared by the cases below. Each path adds a given key at most
                    // once, which matters because Hashtable.Add throws on a duplicate key.
                    prmColl.Add("@ID_PARTICIPANT", participantId);
                    object participantType = myDataAccess.ExecuteScalar("SELECT ID_PARTICIPANT_TYPE FROM WFPARTICIPANT WHERE ID_PARTICIPANT=@ID_PARTICIPANT", prmColl);
                    // Only a COORDINATOR participant yields users. Any other participant type
                    // leaves participantUsers null, so the method returns an empty map.
                    if (DataAccess.GetStringFieldValue(participantType) == "COORDINATOR") {
                        participantUsers = doesActivityHaveReldataIdAssignWith
                                            ? GetRequestParticipantUsers(participantId, processInstanceId, reldataIdAssignWith, true) ??
                                                ParticipantMembersManager.GetParticipantUsers(participantId, true, new string[] { "ID_USER" })
                                            : ParticipantMembersManager.GetParticipantUsers(participantId, true, new string[] { "ID_USER" });
                    }
                    break;
                /*
                 * PUSH, notify based on action assignee
                 */
                case "PUSH_MANUAL_BYACTION_ASSIGNEE":
                    // In this case, if the action has an assignee user info attached to it, use it. Otherwise, use the participant defined for the process
                    if (requestLastActionAssignee > 0)
                    {
                        // This single user is the whole result. participantUsers stays null, so
                        // the check after the switch returns the map holding just this entry.
                        selfServiceRecipientUserIds.Add(requestLastActionAssignee, requestLastActionAssignee);
                        break;
                    }
                    // ELSE, if requestLastActionAssignee == -1 try to find a supervisor for the process
                    else if (requestLastActionAssignee != -1)
                    {
                        break;
                    }
                    /*
                     * PUSH, notify the supervisor or owner
                     */
                    goto case "SAME_AS";
                // Used for SAME_AS, SAME_AS_MANAGER, and for PUSH_MANUAL_BYACTION_ASSIGNEE when no
                // last assignee (-1) was found. The process SUPERVISOR participant is tried first,
                // then the participant with MANAGER permission on the process's folder. Both
                // queries read the same @ID_PROCESS parameter.
                case "SAME_AS":
                case "SAME_AS_MANAGER":
                    prmColl.Add("@ID_PROCESS", processId);

                    // -1 is passed as the fallback value, so when the scalar returns no row the >
                    // 0 check below fails and the folder manager lookup is tried.
                    int supervisorParticipantId = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar("SELECT ID_PARTICIPANT FROM WFPROCESS_PARTICIPANT WHERE ID_PROCESS=@ID_PROCESS AND ID_PARTICIPANT_ROLE='SUPERVISOR'", prmColl), -1);
                    if (supervisorParticipantId > 0)
                    {
                        participantUsers = doesActivityHaveReldataIdAssignWith
                                            ? GetRequestParticipantUsers(supervisorParticipantId, processInstanceId, reldataIdAssignWith, false) ??
                                                ParticipantMembersManager.GetParticipantUsers(supervisorParticipantId, false, new string[] { "ID_USER" })
                                            : ParticipantMembersManager.GetParticipantUsers(supervisorParticipantId, false, new string[] { "ID_USER" });
                        break;
                    }

                    // Not a project supervisor, get the folder owner
                    int folderOwnerParticipantId = DataAccess.GetInt32FieldValue(myDataAccess.ExecuteScalar("SELECT WF.ID_PARTICIPANT FROM WFPROCESS WP, WFFOLDER_PERM WF WHERE WP.ID_FOLDER=WF.ID_FOLDER AND WP.ID_PROCESS=@ID_PROCESS AND WF.ID_PERM_TYPE='MANAGER'", prmColl), -1);
                    // If no folder manager is found either, participantUsers stays null and an
                    // empty map is returned.
                    if (folderOwnerParticipantId > 0)
                    {
                        participantUsers = doesActivityHaveReldataIdAssignWith
                                            ? GetRequestParticipantUsers(folderOwnerParticipantId, processInstanceId, reldataIdAssignWith, false) ??
                                                ParticipantMembersManager.GetParticipantUsers(folderOwnerParticipantId, false, new string[] { "ID_USER" })
                                            : ParticipantMembersManager.GetParticipantUsers(folderOwnerParticipantId, false, new string[] { "ID_USER" });
                    }

                    break;
                // Any assignment type without a case here returns an empty map, even when it
                // passed the flag checks above.
                default:
                    trace.TraceReturnValue(selfServiceRecipientUserIds);
                    return selfServiceRecipientUserIds;
            }

            // Null or table-less results end here. For the single-assignee path the map already
            // holds that user; otherwise it is empty.
            if (participantUsers == null || participantUsers.Tables.Count <= 0)
            {
                trace.TraceReturnValue(selfServiceRecipientUserIds);
                return selfServiceRecipientUserIds;
            }

            // count starts at 1 and is checked before each add, so at most maxUsersToNotify users
            // are kept. For example, with a limit of 2 and 5 rows, rows 1 and 2 are added (count
            // becomes 3), and the third pass breaks and logs 3. A limit of 0 or less adds no one.
            int count = 1;

            foreach (DataRow row in participantUsers.Tables[0].Rows)
            {
                if (count > maxUsersToNotify)
                {
                    trace.TraceInformation(String.Format("Maximum of users to notify have been reached: {0}", count));
                    break;
                }

                int userId = DataAccess.GetInt32FieldValue(row, "ID_USER");
                selfServiceRecipientUserIds.Add(userId, userId);

                count++;
            }

            // Releases any resources held by the participant users
            participantUsers.Dispose();

            // Reached after the loop ends normally or after the break, so the dataset has been
            // disposed on both paths.
            trace.TraceReturnValue(selfServiceRecipientUserIds);
            return selfServiceRecipientUserIds;
        }

        /// <summary>
        /// Returns the delegatees of userId for this process and participant. userId itself is
        /// added when there are no delegatees, or when isNotifyDelegator is set and userId is not
        /// already in the list. For example, if user 3 has delegatees [7, 9], the default call
        /// gives [7, 9] and the isNotifyDelegator call gives [7, 9, 3].
        /// </summary>
        private List<int> GetUsersToNotify(int userId, int processId, int participantId, bool isNotifyDelegator = false)
        {
            // Trace method
            var trace = GetTrace("GetUsersToNotify", new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>("userId", userId), new KeyValuePair<string, object>("processId", processId), new KeyValuePair<string, object>("participantId", participantId), new KeyValuePair<string, object>("isNotifyDelegator", isNotifyDelegator) });
            trace.TraceEnter();

            // Find the assignee or users delegating to the assignee
            List<int> delegateeUserIds = GetDelegateeUsers(userId, processId, participantId);

            // Handle the assignee in case there are delegatees or not
            if (delegateeUserIds.Count == 0 || (isNotifyDelegator && !delegateeUserIds.Contains(userId)))
            {
                // No delegatees found or PUSH request and assignee does not have any delegatees (2nd operand). A PUSH request assignee may have delegatees but we need to always send a notification to it since the request was meant for it.
                delegateeUserIds.Add(userId);
            }

            trace.TraceReturnValue(delegateeUserIds);
            return delegateeUserIds;
        }

        /// <summary>
        /// Tags every trace with this instance's classInstanceId and classInstanceCreatedAt, so
        /// entries from one manager can be told apart from those of other instances.
        /// </summary>
        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            return new TraceMethod(MyTraceSource, methodName, parameters: parameters, classInstanceId: classInstanceId, classInstanceCreatedAt: classInstanceCreatedAt);
        }
        #endregion

        #region Mail message building
        /// <summary>
        /// Builds a message that has no specific recipient. It uses the engine's default
        /// notification language and passes null as the macro user. It also passes a null recipient
        /// to the core builder, so file attachments are not filtered by recipient access.
        /// </summary>
        private MailMessage BuildNotificationMessage(int processInstanceId, int activityInstanceId, string templateName, string templatePath, string templateContent, Hashtable tagValues, string subject)
        {
            // Trace method
            var trace = GetTrace("BuildNotificationMessage", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("processInstanceId", processInstanceId), new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), new KeyValuePair<string, object>("templateName", templateName), new KeyValuePair<string, object>("templatePath", templatePath), new KeyValuePair<string, object>("templateContent", templateContent), new KeyValuePair<string, object>("tagValues", tagValues), new KeyValuePair<string, object>("subject", subject) });
            trace.TraceEnter();

            // This repeats the constructor's check and throws before any template work is done.
            if (connectedUser == null)
            {
                var ex = new ArgumentNullException("connectedUser");
                trace.TraceThrow(ex);
                throw ex;
            }

            string language = settings.EngineNotificationDefaultLanguage;

            // Template source precedence is content, then path, then a path derived from the name
            // and language. A name is required only when neither content nor path is given.
            if (templateContent == null && templatePath == null)
            {
                if (templateName == null)
                {
                    var ex = new ArgumentException("A template name is required if template path and template content are not provided.");
                    trace.TraceThrow(ex);
                    throw ex;
                }

                templatePath = GetNotificationTemplatePath(templateName, language);
            }

            Hashtable templateKeyValue = GetTemplateMacroValues(processInstanceId, activityInstanceId, GetLabel(language, "NotifyDownloadACopy"), tagValues, null);

            // Passing templateContent along with the derived path is harmless, because the core
            // builder uses the content whenever it is non-null.
            MailMessage result = BuildNotificationMessage(processInstanceId, templatePath, templateContent, null, tagValues, subject, templateKeyValue);

            trace.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Per-recipient variant. The language comes from the recipient, and a null
        /// activityInstanceId becomes -1. Macro values are computed for the delegator when one is
        /// given, otherwise for the recipient.
        /// </summary>
        private MailMessage BuildNotificationMessage(int processInstanceId, int? activityInstanceId, string templateName, string templatePath, string templateContent, WorkflowUserIdentity recipient, WorkflowUserIdentity delegator, Hashtable tagValues, string subject)
        {
            // Trace method
            var trace = GetTrace("BuildNotificationMessage", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("processInstanceId", processInstanceId), new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), new KeyValuePair<string, object>("templateName", templateName), new KeyValuePair<string, object>("templatePath", templatePath), new KeyValuePair<string, object>("templateContent", templateContent), new KeyValuePair<string, object>("recipient", recipient), new KeyValuePair<string, object>("delegator", delegator), new KeyValuePair<string, object>("tagValues", tagValues), new KeyValuePair<string, object>("subject", subject) });
            trace.TraceEnter();

            if (connectedUser == null)
            {
                var ex = new ArgumentNullException("connectedUser");
                trace.TraceThrow(ex);
                throw ex;
            }

            // Unlike the first overload, a recipient is required here, because it sets the
            // language and limits which attachments are added.
            if (recipient == null)
            {
                var ex = new ArgumentNullException("recipient");
                trace.TraceThrow(ex);
                throw ex;
            }

            string language = GetUserLanguage(recipient);

            if (templateContent == null && templatePath == null)
            {
                if (templateName == null) {
                    var ex = new ArgumentException("A template name is required if template path and template content are not provided");
                    trace.TraceThrow(ex);
                    throw ex;
                }
                templatePath = GetNotificationTemplatePath(templateName, language);
            }

            // If a delegator is given, macro values are computed for the delegator, while the
            // recipient still sets the language and attachment access.
            Hashtable templateKeyValue = GetTemplateMacroValues(processInstanceId, activityInstanceId ?? -1, GetLabel(language, "NotifyDownloadACopy"), tagValues, delegator == null ? recipient : delegator);

            MailMessage result = BuildNotificationMessage(processInstanceId, templatePath, templateContent, recipient, tagValues, subject, templateKeyValue);

            trace.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Core builder shared by both overloads above. It renders from templateContent when that
        /// is non-null, otherwise from the file at templatePath read as UTF-8. The helper is also
        /// given the PROCESS_INST_RELDATA_FILE. prefix and the fileTags list, which this method
        /// reads afterwards.
        /// </summary>
        private MailMessage BuildNotificationMessage(int processInstanceId, string templatePath, string templateContent, WorkflowUserIdentity recipient, Hashtable tagValues, string subject, Hashtable templateKeyValue)
        {
            // Trace method
            TraceMethod trace = GetTrace("BuildNotificationMessage", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("processInstanceId", processInstanceId), new KeyValuePair<string, object>("templatePath", templatePath), new KeyValuePair<string, object>("templateContent", templateContent), new KeyValuePair<string, object>("recipient", recipient), new KeyValuePair<string, object>("tagValues", tagValues), new KeyValuePair<string, object>("subject", subject) });
            trace.TraceEnter();

            var fileTags = new List<string>();
            MailMessage result;

            if (templateContent == null)
            {
                result = MailsHelper.BuildEmailFromTemplate(templatePath, System.Text.Encoding.UTF8, templateKeyValue, NotificationOpeningTagPattern, NotificationClosingTagPattern, subject, "PROCESS_INST_RELDATA_FILE.", fileTags);
            }
            else
            {
                result = MailsHelper.BuildEmailFromTemplate(templateContent, templateKeyValue, NotificationOpeningTagPattern, NotificationClosingTagPattern, subject, "PROCESS_INST_RELDATA_FILE.", fileTags);
            }

            // An empty fileTags list means no attachment lookup is needed, so the rendered message
            // is returned as is.
            if (fileTags.Count <= 0) {
                trace.TraceReturnValue(result);
                return result;
            }

            // An attachment failure does not fail the message. The exception is traced, any
            // attachments already added are disposed and removed, and the message is returned
            // without them.
            try
            {
                // -- Set mail message attachments --
                SetMailMessageAttachments(processInstanceId, fileTags, recipient, result.Attachments);
            }
            catch (Exception ex)
            {
                // -- Log exception --
                trace.TraceCatch(ex);

                // -- Clean up memory --
                DisposeMailMessageAttachments(result.Attachments);
            }

            trace.TraceReturnValue(result);
            return result;
        }

        /// <summary>
        /// Closes and disposes each attachment's content stream and the attachment itself, then
        /// empties the collection. A null collection throws ArgumentNullException.
        /// </summary>
        private void DisposeMailMessageAttachments(AttachmentCollection attachments)
        {
            // Trace method
            var trace = GetTrace("DisposeMailMessageAttachments", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("attachments", attachments) });
            trace.TraceEnter();

            if (attachments == null)
            {
                var ex = new ArgumentNullException("attachments");
                trace.TraceThrow(ex);
                throw ex;
            }

            // The early return still calls Clear, which does nothing on an empty collection, so
            // the collection ends empty on every path.
            if (attachments.Count == 0)
            {
                trace.TraceReturn("No attachments to dispose");
                attachments.Clear();
                return;
            }

            int disposedAttachments = 0;
            int attachmentCount = attachments.Count;

            foreach (Attachment attachment in attachments)
            {
                // Attachments without a stream are counted as not disposed, but Clear below still
                // removes them from the message.
                if (attachment.ContentStream == null) continue; // no content steam associated to current attachment, skip it
                
                disposedAttachments++;
                attachment.ContentStream.Close();
                attachment.ContentStream.Dispose();
                attachment.Dispose(); // no need to check, Dispose will do on its own
            }

            // Clear runs after the loop so the collection is not changed while the foreach is
            // still reading it.
            attachments.Clear();

            trace.TraceReturn(String.Format("{0} on {1} attachments disposed", disposedAttachments, attachmentCount));
        }
        #endregion

        #region Mail Sending
        /// <summary>
        /// Sends one message to a single recipient. Only the exact setting value "SmtpServer" uses
        /// the configured server, port, SSL, credentials and timeout; any other value writes the
        /// mail to the pickup directory. Exceptions are not caught here and reach the caller.
        /// </summary>
        private void SendMail(MailMessage message, string senderEmail, string senderName, string recipientEmail, string recipientName, string threadIndex)
        {
            // Trace method
            TraceMethod trace = GetTrace("SendMail", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("message", message), new KeyValuePair<string, object>("senderEmail", senderEmail), new KeyValuePair<string, object>("senderName", senderName), new KeyValuePair<string, object>("senderName", senderName), new KeyValuePair<string, object>("recipientEmail", recipientEmail), new KeyValuePair<string, object>("recipientName", recipientName), new KeyValuePair<string, object>("threadIndex", threadIndex) });
            trace.TraceEnter();

            // Get recipient
            var to = new KeyedList { { recipientEmail, recipientName } };

            if (settings.ApplicationSmtpDeliveryMethod == "SmtpServer")
            {
                // -- Send mail via SMTP server --
                MailsHelper.SendMailEx(senderEmail, senderName, to, null, settings.ApplicationSmtpServer, null, message, threadIndex, settings.EngineNotificationDefaultReplyTo, settings.ApplicationSmtpServerTimeout, settings.ApplicationSmtpEnableSsl, settings.ApplicationSmtpPort, settings.ApplicationSmtpUsername, settings.ApplicationSmtpPassword);
            }
            else
            {
                // -- Send mail via SMTP file --
                MailsHelper.SendMailEx(senderEmail, senderName, to, null, null, message, threadIndex, settings.EngineNotificationDefaultReplyTo, settings.ApplicationSmtpPickupDirectory);
            }

            trace.TraceReturn();
        }

        /// <summary>
        /// The recipient and its Email are read before the try block, so a null there throws to the
        /// caller instead of being logged. A send failure is caught, traced and logged as "error",
        /// and success is logged as "ok". No exception from SendMail leaves this method.
        /// </summary>
        private void SendMailNotification(MailMessage message, WorkflowUserIdentity recipient, int? delegatorUserId, string threadIndex, string notificationType)
        {
            // Trace method
            TraceMethod trace = GetTrace("SendMail", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("message", message), new KeyValuePair<string, object>("recipient", recipient), new KeyValuePair<string, object>("delegatorUserId", delegatorUserId), new KeyValuePair<string, object>("threadIndex", threadIndex), new KeyValuePair<string, object>("notificationType", notificationType) });
            trace.TraceEnter();

            string senderName = settings.EngineNotificationDefaultSenderName;
            string senderEmail = settings.EngineNotificationDefaultSender;
            string recipientEmail = recipient.Email.Trim();
            string recipientName = GetUserFullName(recipient);

            try
            {
                SendMail(message, senderEmail, senderName, recipientEmail, recipientName, threadIndex);

                WriteEmailNotificationLog("ok", notificationType, senderEmail, senderName, recipientEmail, recipientName, recipient.UserId, delegatorUserId, message, threadIndex, null);
            }
            catch (Exception ex)
            {
                // -- Log exception --
                trace.TraceCatch(ex);

                WriteEmailNotificationLog("error", notificationType, senderEmail, senderName, recipientEmail, recipientName, recipient.UserId, delegatorUserId, message, threadIndex, ex);
            }

            trace.TraceReturn();
        }

        /// <summary>
        /// Variant for an address that is not tied to a WorkflowUserIdentity, where recipientUserId
        /// may be null. Unlike the overload above, the email is not trimmed and success is logged
        /// as "info" rather than "ok".
        /// </summary>
        private void SendMailNotification(MailMessage message, string recipientName, string recipientEmail, int? recipientUserId, int? delegatorUserId, string threadIndex, string notificationType)
        {
            // Trace method
            TraceMethod trace = GetTrace("SendMail", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("message", message), new KeyValuePair<string, object>("recipientName", recipientName), new KeyValuePair<string, object>("recipientEmail", recipientEmail), new KeyValuePair<string, object>("delegatorUserId", delegatorUserId), new KeyValuePair<string, object>("threadIndex", threadIndex), new KeyValuePair<string, object>("notificationType", notificationType) });
            trace.TraceEnter();

            string senderName = settings.EngineNotificationDefaultSenderName;
            string senderEmail = settings.EngineNotificationDefaultSender;

            try
            {
                SendMail(message, senderEmail, senderName, recipientEmail, recipientName, threadIndex);

                WriteEmailNotificationLog("info", notificationType, senderEmail, senderName, recipientEmail, recipientName, recipientUserId, delegatorUserId, message, threadIndex, null);
            }
            catch (Exception ex)
            {
                // -- Log exception --
                trace.TraceCatch(ex);

                WriteEmailNotificationLog("error", notificationType, senderEmail, senderName, recipientEmail, recipientName, recipientUserId, delegatorUserId, message, threadIndex, ex);
            }

            trace.TraceReturn();
        }
        #endregion

        #region Mail Atachment
        /// <summary>
        /// Adds as attachments the FILE related data of the process instance whose names appear in
        /// fileTags. A file is skipped when it is not found, when it is not VISIBLE, when the
        /// recipient lacks access to it, when its size is out of range, or when it has no readable
        /// content. A null recipient skips the access check.
        /// </summary>
        private void SetMailMessageAttachments(int processInstanceId, List<string> fileTags, WorkflowUserIdentity recipient, AttachmentCollection attachments)
        {
            // Trace method
            TraceMethod trace = GetTrace("SetMailMessageAttachments", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("processInstanceId", processInstanceId), new KeyValuePair<string, object>("fileTags", fileTags), new KeyValuePair<string, object>("recipient", recipient), new KeyValuePair<string, object>("attachments", attachments) });
            trace.TraceEnter();

            if (fileTags == null)
            {
                var ex = new ArgumentNullException("fileTags");
                trace.TraceThrow(ex);
                throw ex;
            }

            if (attachments == null)
            {
                var ex = new ArgumentNullException("attachments");
                trace.TraceThrow(ex);
                throw ex;
            }

            // -- Get process instance file attachment(s) --
            var prmColl = new Hashtable { { "@ID_PROCESS_INST", processInstanceId } };

            var tagParameterNames = new List<string>();

            // Builds one parameter per tag. For example, tags ["Contract", "Invoice"] produce
            // @NAME0 and @NAME1, and the IN list below becomes (@NAME0,@NAME1).
            for (int i = 0; i < fileTags.Count; i++)
            {
                string parameterName = "@NAME" + i;
                tagParameterNames.Add(parameterName);
                prmColl.Add(parameterName, fileTags[i]);
            }

            // When the tag list is empty, a placeholder is used so the IN clause still has an item
            // and the SQL stays valid.
            string query = "SELECT R.NAME, PIR.ID_RELDATA, PIR.ID_DATASET, PI.ID_PROCESS, PR.VISIBLE FROM WFPROCESS_INST PI, WFPROCESS_INST_RELDATA PIR, WFPROCESS_RELDATA PR, WFRELDATA R WHERE PI.ID_PROCESS_INST=PIR.ID_PROCESS_INST   AND PI.ID_PROCESS=PR.ID_PROCESS   AND PIR.ID_RELDATA=PR.ID_RELDATA   AND PR.ID_RELDATA=R.ID_RELDATA   AND PI.ID_PROCESS_INST=@ID_PROCESS_INST   AND R.ID_DATATYPE='FILE'   AND R.NAME IN (" + (tagParameterNames.Count > 0 ? string.Join(",", tagParameterNames) : "''") + ")";

            DataSet processInstanceAttachments = myDataAccess.ExecuteQuery(query, prmColl, "WFPROCESS_INST_RELDATA");

            // -- Add attachment(s) to message where needed--
            DataView processInstanceAttachmentsView = processInstanceAttachments.Tables["WFPROCESS_INST_RELDATA"].DefaultView;
            // DataView.Find searches on the sort key, so sorting by NAME is required for the
            // lookup below. Find returns -1 when no row has that name.
            processInstanceAttachmentsView.Sort = "NAME ASC";

            foreach (string fileTag in fileTags)
            {
                // Find current tag
                int tagIndex = processInstanceAttachmentsView.Find(fileTag);
                if (tagIndex == -1) continue;

                // Check if attachment should be available
                if (DataAccess.GetStringFieldValue(processInstanceAttachmentsView[tagIndex], "VISIBLE", "N") != "Y") continue;

                bool isRecipientValidated = recipient == null || recipient.HasProcessDataAccess(DataAccess.GetInt32FieldValue(processInstanceAttachmentsView[tagIndex], "ID_PROCESS"), DataAccess.GetInt32FieldValue(processInstanceAttachmentsView[tagIndex], "ID_RELDATA"));
                if (!isRecipientValidated) continue;

                // -- Retrieve current file attachment dataset --
                query = "SELECT D.STOREINDB, DV.NUM_VALUE, DV.VALUE_FILE_NAME, DV.VALUE_FILE_SIZE, DV.VALUE_FILE_ORIGINALPATH, DV.VALUE_FILE_CONTENT FROM WFDATASET D, WFDATASET_VALUE DV WHERE D.ID_DATASET=DV.ID_DATASET   AND DV.NUM_VALUE=1  AND D.ID_DATASET=@ID_DATASET";
                // The tag parameters are no longer needed once the first query has run, so prmColl
                // is cleared and reused for the per-dataset query.
                prmColl.Clear();
                prmColl.Add("@ID_DATASET", DataAccess.GetInt32FieldValue(processInstanceAttachmentsView[tagIndex], "ID_DATASET"));

                DataSet fileValues = myDataAccess.ExecuteQuery(query, prmColl, "WFDATASET_VALUE");

                // -- Add file in dataset as attachment --
                foreach (DataRow fileRow in fileValues.Tables["WFDATASET_VALUE"].Rows)
                {
                    // The limit setting is in megabytes and is compared against the size in bytes.
                    // For example, a setting of 5 allows up to 5 * 1024 * 1024 = 5,242,880 bytes,
                    // so a 6 MB file is skipped. A size of zero or less is also skipped.
                    if (DataAccess.GetDoubleFieldValue(fileRow, "VALUE_FILE_SIZE") <= 0 || DataAccess.GetDoubleFieldValue(fileRow, "VALUE_FILE_SIZE") > (settings.EngineNotificationMaxFileAttSize * 1024 * 1024))
                        continue;

                    string fileName = DataAccess.GetStringFieldValue(fileRow, "VALUE_FILE_NAME");

                    // A missing STOREINDB value defaults to "N", so the file is read from disk by
                    // default.
                    if (DataAccess.GetStringFieldValue(fileRow, "STOREINDB", "N") == "N")
                    {
                        // Get file from disk
                        string filePathName = WorkflowDataManager.GetWorkflowDataFilePath(DataAccess.GetInt32FieldValue(processInstanceAttachmentsView[tagIndex], "ID_DATASET"));

                        if (File.Exists(filePathName))
                        {
                            // The FileStream stays open, owned by the attachment, until the
                            // attachment is disposed, for example by DisposeMailMessageAttachments
                            // when attaching fails.
                            attachments.Add(new Attachment(new FileStream(filePathName, FileMode.Open, FileAccess.Read), fileName));
                        }
                        else
                        {
                            trace.TraceInformation("File " + filePathName + " does not exist");
                        }
                    }
                    else if (fileRow["VALUE_FILE_CONTENT"] != DBNull.Value)
                    {
                        // Get file from database
                        attachments.Add(new Attachment(new MemoryStream((byte[])fileRow["VALUE_FILE_CONTENT"]), fileName));
                    }
                }

                // Dispose dataset
                fileValues.Dispose();
            }

            // Dispose unused datasets and views
            processInstanceAttachmentsView.Dispose();
            processInstanceAttachments.Dispose();

            trace.TraceReturn(String.Format("{0} attachments added", attachments.Count));
        }
        #endregion

        #region Other private helpers

        /// <summary>
        /// Created on first use with this manager's settings and data access, then reused for later
        /// calls. WorkflowDataManager below follows the same pattern.
        /// </summary>
        private ParticipantMembersManager ParticipantMembersManager => participantMembersManager ?? (participantMembersManager = new ParticipantMembersManager(settings, myDataAccess));

        private WorkflowDataManager WorkflowDataManager => workflowDataManager ?? (workflowDataManager = new WorkflowDataManager(settings, myDataAccess));

        #endregion

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="settings">Required.</param>
        /// <param name="connectedUser">Required.</param>
        /// <param name="dataAccess"></param>
        public NotificationsManager(Settings settings, WorkflowUserIdentity connectedUser, DataAccess dataAccess = null)
        {
            // Trace constructor
            var trace = GetTrace("NotificationsManager", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("settings", settings), new KeyValuePair<string, object>("connectedUser", connectedUser), new KeyValuePair<string, object>("dataAccess", dataAccess) });
            trace.TraceEnter();

            // settings and connectedUser are required. When dataAccess is omitted, a DataAccess is
            // built from the settings' provider name and connection string.
            if (settings == null)
            {
                var ex = new ArgumentNullException("settings");
                trace.TraceThrow(ex);
                throw ex;
            }

            if (connectedUser == null)
            {
                var ex = new ArgumentNullException("connectedUser");
                trace.TraceThrow(ex);
                throw ex;
            }

            // These fields are read by every helper in the class, so they are set only after both
            // arguments have been checked.
            this.settings = settings;
            this.connectedUser = connectedUser;

            // Set data access
            this.myDataAccess = dataAccess ?? new DataAccess(settings.DatabaseProviderName, settings.DatabaseConnectionString);

            trace.TraceReturn();
        }

        #region Process instance data

        /// <summary>
        /// Returns the related data values of one activity instance, joined with their definitions
        /// and the process's VISIBLE flag, in a table named DATA ordered by display order and then
        /// name. A null or empty dataNames list returns every item without a name filter.
        /// </summary>
        private DataSet GetActionDataset(int processInstanceId, int activityInstanceId, List<string> dataNames = null)
        {
            // Trace method
            var trace = GetTrace("GetActionDataset", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("processInstanceId", processInstanceId), new KeyValuePair<string, object>("activityInstanceId", activityInstanceId), new KeyValuePair<string, object>("dataNames", dataNames) });
            trace.TraceEnter();

            string query = "SELECT R.NAME,R.ID_DATATYPE,R.DESCRIPTION,R.FORMAT_STRING,R.FORMAT_CULTURE,R.FORMAT_PRECISION,R.FORMAT_TIMEZONE,PI.ID_PROCESS,AIR.*, PR.VISIBLE FROM WFRELDATA R,WFACTIVITY_INST_RELDATA AIR,WFPROCESS_RELDATA PR,WFPROCESS_INST PI WHERE AIR.ID_PROCESS_INST=PI.ID_PROCESS_INST   AND PR.ID_PROCESS=PI.ID_PROCESS   AND AIR.ID_PROCESS_INST=@ID_PROCESS_INST   AND AIR.ID_ACTIVITY_INST=@ID_ACTIVITY_INST   AND AIR.ID_RELDATA=R.ID_RELDATA   AND R.ID_RELDATA=PR.ID_RELDATA ";

            var prmColl = new Hashtable { { "@ID_PROCESS_INST", processInstanceId }, { "@ID_ACTIVITY_INST", activityInstanceId } };

            if (dataNames != null && dataNames.Count > 0)
            {
                // For example, ["A", "B"] adds " AND R.NAME IN (@NAME0,@NAME1)" once the trailing
                // comma is removed below.
                query += "  AND R.NAME IN (";

                int dataNameIndex = 0;

                foreach (string dataName in dataNames)
                {
                    string parameterName = "@NAME" + dataNameIndex++;
                    prmColl.Add(parameterName, dataName);
                    query += parameterName + ",";
                }

                // Removes the comma left after the last parameter name before closing the list.
                query = query.Remove(query.Length - 1);
                query += ")";
            }

            query += " ORDER BY PR.DISP_ORDER,R.NAME";

            DataSet result = myDataAccess.ExecuteQuery(query, prmColl, "DATA");

            trace.TraceReturnValue(result);
            return result;
        }

        #endregion

    }
}
