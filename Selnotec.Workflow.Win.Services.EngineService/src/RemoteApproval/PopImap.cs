/*
 * Polls a POP3, IMAP or Exchange EWS mailbox for approval replies, hands each message to
 * CoreProcess, and sends the notification emails that CoreProcess queues. Settings arrive through
 * write-only setters, and the caller must assign them before StartProcess runs. StartProcess
 * connects and reads the messages in the order the server lists them. For each message it pulls
 * the request and action numbers from the subject, copies the message data into CoreProcess's
 * static properties, calls ProcessEmailResponse, and sends each queued notification through one of
 * the two SendEmail overloads. Deletions are committed at the end only if ErrorMessage is still
 * empty, and ErrorMessage also carries the last failure text back to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Selnotec.My.Collections;
using Selnotec.My.Mail;
using Selnotec.Workflow.Engine;
using EAGetMail;
using ServerProtocol = EAGetMail.ServerProtocol;
using SmtpAuthType = EASendMail.SmtpAuthType;
using EASendMail;

namespace Selnotec.Workflow.Win.Services.EngineService.RemoteApproval
{
    internal class PopImap
    {
        /// <summary>
        /// Passed to the EAGetMail MailClient constructor in StartProcess.
        /// </summary>
        private const string EaGetMailRegistrationKey = "EAGETMAIL-REGISTRATION-KEY";
        /// <summary>
        /// Passed to the EASendMail SmtpMail constructor in the OAuth send path.
        /// </summary>
        private const string EaSendMailRegistrationKey = "EASENDMAIL-REGISTRATION-KEY";

        /// <summary>
        /// The four Auth values form the client-credentials token request, which is sent only when
        /// the server type is EXCHANGE_EWS_OAUTH2; a null value is sent as an empty string.
        /// </summary>
        public string AuthClientId { get; set; }
        public string AuthClientSecret { get; set; }
        public string AuthScope { get; set; }
        public string AuthAccessTokenUri { get; set; }
        /// <summary>
        /// An empty string means success. StartProcess compares it with String.Empty after the read
        /// loop to decide between committing deletions and just closing the connection.
        /// </summary>
        public string ErrorMessage { get; private set; } = "";
        /// <summary>
        /// Compared with TraceLevel values. At Information or above, StartProcess also writes the
        /// EAGetMail session log, and above Warning the per-message error text includes the
        /// exception message.
        /// </summary>
        private int logTraceLevel = 2;
        public int LogTraceLevel
        {
            set { logTraceLevel = value; }
        }
        private string appRootPath = "";
        public string AppRootPath
        {
            set { appRootPath = value; }
        }
        /// <summary>
        /// Only the exact value "SSL" enables SSL for the incoming connection; any other value,
        /// including the default "none", connects without it.
        /// </summary>
        private string mailServerSecurity = "none";
        public string MailServerSecurity
        {
            set { mailServerSecurity = value; }
        }
        /// <summary>
        /// "IMAP" and "EXCHANGE_EWS_OAUTH2" are tested by name, and any other value is treated as
        /// POP3. The value also chooses Expunge or Quit at the end and which SendEmail overload
        /// sends notifications.
        /// </summary>
        private string mailServerType = "POP";
        public string MailServerType
        {
            set { mailServerType = value; }
        }
        private string dalviVioDbSource = "";
        public string DalviVioDbSource
        {
            set { dalviVioDbSource = value; }
        }
        private string dalviVioDbProvider = "";
        public string DalviVioDbProvider
        {
            set { dalviVioDbProvider = value; }
        }
        /// <summary>
        /// Applied only to POP3 and IMAP connections; the EWS server object is built without
        /// setting a port.
        /// </summary>
        private int mailServerPort = 110;
        public int MailServerPort
        {
            set { mailServerPort = value; }
        }
        /// <summary>
        /// In OAuth mode the password is not used and the access token takes its place. The address
        /// and username are also reused to send notifications over EWS.
        /// </summary>
        private string incomingServerAddress = "";
        public string IncomingServerAddress
        {
            set { incomingServerAddress = value; }
        }
        private string incomingServerUsername = "";
        public string IncomingServerUsername
        {
            set { incomingServerUsername = value; }
        }
        private string incomingServerPassword = "";
        public string IncomingServerPassword
        {
            set { incomingServerPassword = value; }
        }
        private string outgoingServerAddress;
        public string OutgoingServerAddress {
            set {
                outgoingServerAddress = value;
            }
        }
        /// <summary>
        /// Only the exact value "SmtpServer" sends through the SMTP settings; any other value makes
        /// the public SendEmail use the pickup directory instead.
        /// </summary>
        private string applicationSmtpDeliveryMethod;
        public string ApplicationSmtpDeliveryMethod
        {
            set {
                applicationSmtpDeliveryMethod = value;
            }
        }
        private string outgoingSenderEmail;
        public string OutgoingSenderEmail
        {
            set {
                outgoingSenderEmail = value;
            }
        }
        private string outgoingSenderName;
        public string OutgoingSenderName
        {
            set {
                outgoingSenderName = value;
            }
        }
        private int applicationSmtpServerTimeout = 3000;
        public int ApplicationSmtpServerTimeout
        {
            set {
                applicationSmtpServerTimeout = value;
            }
        }
        private int applicationSmtpPort;
        public int ApplicationSmtpPort
        {
            set {
                applicationSmtpPort = value;
            }
        }
        private string applicationSmtpUsername;
        public string ApplicationSmtpUsername
        {
            set {
                applicationSmtpUsername = value;
            }
        }
        private string applicationSmtpPassword;
        public string ApplicationSmtpPassword
        {
            set {
                applicationSmtpPassword = value;
            }
        }
        private bool applicationSmtpEnableSsl;
        public bool ApplicationSmtpEnableSsl
        {
            set {
                applicationSmtpEnableSsl = value;
            }
        }
        private string applicationSmtpPickupDirectory;
        public string ApplicationSmtpPickupDirectory
        {
            set {
                applicationSmtpPickupDirectory = value;
            }
        }
        /// <summary>
        /// CaseSensitiveAnswer and QuickApprovalMode are only passed on to CoreProcess, which
        /// interprets them.
        /// </summary>
        private string caseSensitiveAnswer;
        public string CaseSensitiveAnswer
        {
            set {
                caseSensitiveAnswer = value;
            }
        }
        private string quickApprovalMode;
        public string QuickApprovalMode
        {
            set {
                quickApprovalMode = value;
            }
        }
        /// <summary>
        /// Names the header that carries the thread index. StartProcess reads it from each incoming
        /// message, ignoring case, and both SendEmail overloads add it to outgoing notifications.
        /// </summary>
        private string emailHeaderKey;
        public string EmailHeaderKey
        {
            set {
                emailHeaderKey = value;
            }
        }
        /// <summary>
        /// Only "Y" turns on parsing of #requestId-actionId from the subject. With any other value,
        /// both ids reach CoreProcess as 0.
        /// </summary>
        private string enableSubjectLineValidation;
        public string EnableSubjectLineValidation
        {
            set {
                enableSubjectLineValidation = value;
            }
        }
        /// <summary>
        /// TmpFileFolder is only passed on to CoreProcess. LogFileFolder is passed on too, and is
        /// also appended to the root path for the EAGetMail session log.
        /// </summary>
        private string tmpFileFolder;
        public string TmpFileFolder
        {
            set {
                tmpFileFolder = value;
            }
        }
        private string logFileFolder;
        public string LogFileFolder
        {
            set {
                logFileFolder = value;
            }
        }
        /// <summary>
        /// Also read by the EWS SendEmail overload for the default sender name and reply-to
        /// address, so it must be set before notifications go out in OAuth mode.
        /// </summary>
        private Settings settings;
        public Settings Settings
        {
            set {
                settings = value;
            }
        }
        /// <summary>
        /// Set only in OAuth mode, from the token response, and reused as the password when
        /// notifications are sent over EWS. The private SendEmail therefore works only after
        /// StartProcess has fetched the token.
        /// </summary>
        private string authAccessToken;
        /// <summary>
        /// This field and the ones below describe the message currently being handled. They are
        /// overwritten for each message and copied into CoreProcess before every
        /// ProcessEmailResponse call.
        /// </summary>
        private bool canDeleteEmail;
        private int emailCount;
        private int emailNb;
        private int wfgenProcessId;
        private int wfgenActivityId;
        private string originalEmailContent;
        private string emailSubject;
        private string emailThreadIndex;
        private string emailSenderAddress;
        private DateTime emailSendDate;
        private string tempTraceMsg;

        /// <summary>
        /// Runs one polling pass: it connects, reads every listed message, passes each to
        /// CoreProcess, sends the resulting notifications, and then commits the deletions or just
        /// closes.
        /// </summary>
        public void StartProcess()
        {
            MailServer oServer = null;
            // The OAuth path fetches a token first and connects over EWS with XOAUTH2; every other
            // server type logs in with username and password.
            if (mailServerType == "EXCHANGE_EWS_OAUTH2")
            {
                try
                {
                    // Uses a client-credentials form post. The values are URL encoded before they
                    // are joined.
                    var authResult = Helper.PostString(AuthAccessTokenUri, "grant_type=client_credentials&client_id=" + Uri.EscapeDataString(AuthClientId ?? "") + "&client_secret=" + Uri.EscapeDataString(AuthClientSecret ?? "") + "&scope=" + Uri.EscapeDataString(AuthScope ?? ""));
                    // The token is stored in authAccessToken, not just in a local, because the EWS
                    // notification sender needs it later in the same pass.
                    var OAuthParser = new EAGetMail.OAuthResponseParser();
                    OAuthParser.Load(authResult);
                    authAccessToken = OAuthParser.AccessToken;
                    oServer = new MailServer(incomingServerAddress, incomingServerUsername, authAccessToken, ServerProtocol.ExchangeEWS)
                    {
                        AuthType = ServerAuthType.AuthXOAUTH2,
                        SSLConnection = mailServerSecurity == "SSL"
                    };
                }
                catch (Exception ex)
                {
                    // A token failure ends the pass before any connection is tried. ErrorMessage
                    // keeps the stack trace as well as the message, and the text is logged at
                    // Information level.
                    ErrorMessage = "Unable to retrieve the access token from the authentication service provider: " + ex.Message + " " + ex.StackTrace;
                    Helper.WriteLog(appRootPath, ErrorMessage, logTraceLevel, TraceLevel.Information);
                    return;
                }
            }
            else
            {
                // Any type other than "IMAP" and the OAuth type reaches this branch as POP3, and
                // the configured port is applied only here.
                oServer = new MailServer(
                    incomingServerAddress,
                    incomingServerUsername,
                    incomingServerPassword,
                    mailServerSecurity == "SSL",
                    ServerAuthType.AuthLogin,
                    (mailServerType == "IMAP" ? EAGetMail.ServerProtocol.Imap4 : EAGetMail.ServerProtocol.Pop3)
                )
                {
                    Port = mailServerPort,
                };
            }
            MailClient oClient = new MailClient(EaGetMailRegistrationKey);
            if (logTraceLevel >= TraceLevel.Information)
            {
                // The root path, folder and file name are joined by plain string concatenation, so
                // any separator between the root and the folder must already be in the values.
                // There is one log file per UTC day, named year-month-day with zero padding.
                System.IO.Directory.CreateDirectory(appRootPath + logFileFolder);
                DateTime dt = DateTime.UtcNow;
                oClient.LogFileName = appRootPath + logFileFolder + String.Format(@"\{0:D4}-{1:D2}-{2:D2}.log", dt.Year, dt.Month, dt.Day);
            }
            try
            {
                // A connect or listing failure goes to the typed catch blocks below, which end the
                // pass and leave nothing processed.
                oClient.Connect(oServer);
                // The message list is fetched once, and both reading and deleting use indexes into
                // infos, so emailNb must stay in step with it.
                EAGetMail.MailInfo[] infos = oClient.GetMailInfos();
                emailCount = infos.Length;
                if (emailCount > 0)
                {
                    Helper.WriteLog(appRootPath, "......... begin processing incoming emails (Total of " + emailCount.ToString() + ") .......", logTraceLevel);
                }
                emailNb = 0;
                while (emailNb < emailCount)
                {
                    Helper.WriteLog(appRootPath, "Getting ready to read mail #" + (emailNb + 1).ToString() + " out of " + infos.Length.ToString(), logTraceLevel);
                    canDeleteEmail = false;
                    // Reset to DateTime's default value for each message, so the previous
                    // message's date cannot carry over.
                    emailSendDate = new DateTime();

                    //process this email only if the parsing of request # and action # is successful
                    bool hasParsedRequestActionNb = true;

                    // GetMail is outside the inner try. A failure downloading one message is
                    // caught by the outer handlers and stops the loop for all remaining messages.
                    Mail oMail = oClient.GetMail(infos[emailNb]);
                    try
                    {
                        // read subject to find Request Id and Action Id
                        emailSubject = oMail.Subject;
                        // Removes the last "(Trial Version)" and everything after it. For example,
                        // "Approve #12-3 (Trial Version)" becomes "Approve #12-3 " with a trailing
                        // space, which the pattern search below ignores.
                        if (emailSubject.Contains("(Trial Version)"))
                        {
                            emailSubject = emailSubject.Remove(emailSubject.LastIndexOf("(Trial Version)", StringComparison.Ordinal));
                        }

                        Helper.WriteLog(appRootPath, "Reading email with subject: " + emailSubject, logTraceLevel);

                        EAGetMail.HeaderCollection oCollection = oMail.Headers;

                        // The first header whose key matches emailHeaderKey, ignoring case,
                        // supplies the thread index; if none matches, it stays empty.
                        int count = oCollection.Count;
                        emailThreadIndex = "";

                        Helper.WriteLog(appRootPath, "parsing email header key: " + emailHeaderKey, logTraceLevel, TraceLevel.Information);
                        for (int i = 0; i < count; i++)
                        {
                            EAGetMail.HeaderItem item = oCollection[i];
                            if (String.Equals(item.HeaderKey, emailHeaderKey, StringComparison.CurrentCultureIgnoreCase))
                            {
                                emailThreadIndex = item.HeaderValue;
                                break;
                            }
                        }

                        // An exception from any step between reading the subject and here counts
                        // as a parse failure in the catch below.
                        EAGetMail.MailAddress sender = oMail.From;
                        emailSenderAddress = sender.Address;
                        emailSendDate = oMail.SentDate;
                        originalEmailContent = oMail.TextBody.Trim();
                        // A blank subject is the only case, besides an exception, in which the
                        // message is deleted without reaching CoreProcess.
                        if (String.IsNullOrEmpty(emailSubject.Trim()))
                        {
                            hasParsedRequestActionNb = false;
                            Helper.WriteLog(appRootPath, "Email has no subject. It will be ignored and removed.", logTraceLevel);
                            oClient.Delete(infos[emailNb]);
                        }
                        else if (enableSubjectLineValidation == "Y")
                        {
                            Helper.WriteLog(appRootPath, "subject line validation is enabled", logTraceLevel);
                            // Finds the first "#digits-digits" in the subject. For "Re: Approve
                            // #123-45 now", the match "#123-45" loses its '#' and splits into
                            // "123" and "45", giving request 123 and action 45.
                            var regex = new Regex("#[0-9]+-[0-9]+");
                            if (regex.IsMatch(emailSubject))
                            {
                                try
                                {
                                    Match reqActMatch = regex.Match(emailSubject);
                                    // A digit run too long for an int, such as "#99999999999-7",
                                    // fails TryParse, so that id becomes 0 while the other can
                                    // still parse.
                                    if (!int.TryParse(reqActMatch.Value.TrimStart('#').Split('-')[0], out wfgenProcessId))
                                    {
                                        Helper.WriteLog(appRootPath, "Cannot get `requestId` from subject line", logTraceLevel, TraceLevel.Information);
                                        wfgenProcessId = 0;
                                    }
                                    if (!int.TryParse(reqActMatch.Value.TrimStart('#').Split('-')[1], out wfgenActivityId))
                                    {
                                        Helper.WriteLog(appRootPath, "Cannot get `actionId` from subject line", logTraceLevel, TraceLevel.Information);
                                        wfgenActivityId = 0;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteLog(appRootPath, "An error occurred during the parsing of the `#requestId-actionId` from subject line: " + ex.Message, logTraceLevel, TraceLevel.Information);
                                    wfgenProcessId = 0;
                                    wfgenActivityId = 0;
                                }
                            }
                            else
                            {
                                // A subject without the pattern is still processed, not deleted:
                                // CoreProcess receives both ids as 0.
                                Helper.WriteLog(appRootPath, "Cannot find the pattern `#requestId-actionId` from subject line", logTraceLevel, TraceLevel.Information);
                                wfgenProcessId = 0;
                                wfgenActivityId = 0;
                            }
                        }
                        else
                        {
                            // With validation off, the ids are always 0, and CoreProcess must
                            // identify the request some other way.
                            wfgenProcessId = 0;
                            wfgenActivityId = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The message is marked for deletion, and ErrorMessage is set. That
                        // non-empty ErrorMessage later makes StartProcess close without running
                        // Expunge or Quit.
                        hasParsedRequestActionNb = false;
                        Helper.WriteLog(appRootPath, "Error parsing request information or reading email header/content before processing reply.", logTraceLevel, ex);
                        ErrorMessage = "Error parsing request information or reading email header/content before processing reply.: " + Environment.NewLine + ex.Message;
                        oClient.Delete(infos[emailNb]);
                    }

                    if (hasParsedRequestActionNb)
                    {
                        try
                        {
                            // CoreProcess is configured through static properties, so every value
                            // must be assigned before ProcessEmailResponse. Each call sees only
                            // the latest message's data.
                            CoreProcess.AppRootPath = appRootPath;
                            CoreProcess.LogTraceLevel = logTraceLevel;
                            CoreProcess.WfgenProcessId = wfgenProcessId;
                            CoreProcess.WfgenActivityId = wfgenActivityId;

                            CoreProcess.OriginalEmailContent = originalEmailContent;
                            CoreProcess.EmailSubject = emailSubject;
                            CoreProcess.EmailSendDate = emailSendDate;
                            CoreProcess.EmailThreadIndex = emailThreadIndex;
                            CoreProcess.EmailSenderAddress = emailSenderAddress;

                            CoreProcess.OutgoingServerAddress = outgoingServerAddress;
                            CoreProcess.OutgoingSenderEmail = outgoingSenderEmail;
                            CoreProcess.OutgoingSenderName = outgoingSenderName;

                            CoreProcess.DalviVioDbSource = dalviVioDbSource;
                            CoreProcess.DalviVioDbProvider = dalviVioDbProvider;

                            CoreProcess.CaseSensitiveAnswer = caseSensitiveAnswer;

                            CoreProcess.QuickApprovalMode = quickApprovalMode;


                            CoreProcess.Settings = settings;
                            CoreProcess.TmpFileFolder = tmpFileFolder;
                            CoreProcess.LogFileFolder = logFileFolder;

                            // Returns error text, empty when there is none, and fills
                            // NotificationEmailList, which is read right afterwards.
                            var errMsg = CoreProcess.ProcessEmailResponse();
                            foreach (CoreProcess.NotificationStruct notificationEmail in CoreProcess.NotificationEmailList)
                            {
                                string notificationResult;
                                // In OAuth mode, notifications go out over EWS with the token;
                                // otherwise they use the SMTP or pickup-directory settings,
                                // including each notification's own sender.
                                if (mailServerType == "EXCHANGE_EWS_OAUTH2")
                                {
                                    notificationResult = SendEmail(
                                        notificationEmail.RecipientEmail,
                                        notificationEmail.Subject,
                                        notificationEmail.EmailContent,
                                        notificationEmail.ThreadIndex,
                                        notificationEmail.EmailAttachments
                                    );
                                }
                                else
                                {
                                    notificationResult = SendEmail(
                                        applicationSmtpDeliveryMethod,
                                        outgoingServerAddress,
                                        applicationSmtpServerTimeout,
                                        applicationSmtpEnableSsl,
                                        applicationSmtpPort,
                                        applicationSmtpUsername,
                                        applicationSmtpPassword,
                                        applicationSmtpPickupDirectory,
                                        notificationEmail.SenderEmail,
                                        notificationEmail.SenderName,
                                        notificationEmail.RecipientEmail,
                                        notificationEmail.Subject,
                                        notificationEmail.EmailContent,
                                        notificationEmail.ThreadIndex,
                                        notificationEmail.EmailAttachments
                                    );
                                }
                                // Each overload catches errors in its sending step and returns
                                // them as text, empty on success, so a failed notification is
                                // logged here and the loop moves on to the next.
                                Helper.WriteLog(appRootPath,
                                    "Notification sent to " + notificationEmail.RecipientEmail +
                                    " | subject (" + notificationEmail.Subject + ") | result: " +
                                    notificationResult, logTraceLevel, TraceLevel.Warning);
                            }
                            // Only CoreProcess decides whether a processed message is removed;
                            // when it returns false, the message is left on the server.
                            canDeleteEmail = CoreProcess.CanDeleteEmail;

                            if (!String.IsNullOrEmpty(errMsg))
                            {
                                ErrorMessage = errMsg;
                                Helper.WriteLog(appRootPath, "Internal error occurs: " + ErrorMessage, logTraceLevel);
                            }
    
                            if (canDeleteEmail)
                            {
                                Helper.WriteLog(appRootPath, "Marking email #" + (emailNb + 1).ToString() + " as deleted", logTraceLevel);
                                oClient.Delete(infos[emailNb]);
                            }
                        }
                        catch (Exception ex)
                        {
                            // ErrorMessage includes exception detail only when the trace level is
                            // above Warning, and it uses the inner exception's message when there
                            // is one; the log entry always receives the exception.
                            tempTraceMsg = "Error processing current email content for Req# " + wfgenProcessId.ToString();
                            if (logTraceLevel > (int)TraceLevel.Warning)
                            {
                                ErrorMessage = ex.InnerException == null ? tempTraceMsg + ":" + ex.Message : tempTraceMsg + ":" + ex.InnerException.Message;
                            }
                            else
                            {
                                ErrorMessage = tempTraceMsg;
                            }
                            Helper.WriteLog(appRootPath, tempTraceMsg, logTraceLevel, ex);
                        }
                    }

                    // Advanced on every path, so each entry in infos is visited once.
                    emailNb++;
                } //while (emailNb < emailCount)
            }
            catch (MailServerException ep)
            {
                // These handlers end the pass for any remaining messages, and the ErrorMessage
                // they set means any deletions already marked are not committed below.
                Helper.WriteLog(appRootPath, "Server Respond: ", logTraceLevel, ep);
                ErrorMessage = "Server Respond: " + ep.Message;
            }
            catch (SocketException eso)
            {
                Helper.WriteLog(appRootPath, "Socket Error: ", logTraceLevel, eso);
                ErrorMessage = "Socket Error: " + eso.Message;
            }
            catch (Exception e)
            {
                Helper.WriteLog(appRootPath, "System Error: ", logTraceLevel, e);
                ErrorMessage = "System Error: " + e.Message;
            }
            finally
            {
                // Logged whenever any messages were listed, even if the pass then records an error
                // and skips the commit step.
                if (emailCount > 0)
                {
                    Helper.WriteLog(appRootPath, "Removing 'deleted' emails from server...", logTraceLevel, TraceLevel.Off);
                }
            }

            // Any recorded error, from one message or from the connection, skips the commit step;
            // the client is just closed, and errors from Close are ignored.
            if (ErrorMessage != String.Empty)
            {
                try { oClient.Close(); } catch (Exception) { }
                return;
            }

            //delete flagged-as-delete email from server
            try
            {
                if (oClient != null)
                {
                    // IMAP needs an explicit Expunge to remove messages marked as deleted. POP3
                    // commits them when the session ends with QUIT, and EWS also goes through Quit
                    // here.
                    if (mailServerType == "IMAP")
                    {
                        oClient.Expunge();
                    }
                    else
                    {
                        oClient.Quit();
                    }
                    oClient.Close();
                    Helper.WriteLog(appRootPath, "Deleted emails removed from server", logTraceLevel, TraceLevel.Off);
                }
            }
            catch (Exception e)
            {
                // Failures during the commit or close are only logged, and ErrorMessage stays
                // empty.
                Helper.WriteLog(appRootPath, "Email Client exits", logTraceLevel);
                Helper.WriteLog(appRootPath, "oClient: " + e.Message, (int)TraceLevel.Information);
            }
        } //start process

        /// <summary>
        /// Builds an HTML notification and sends it through MailsHelper, either to an SMTP server
        /// or into a pickup directory. It returns the exception message from the send, or an empty
        /// string on success.
        /// </summary>
        public string SendEmail(
            string deliveryMethod,
            string smtpServer,
            int smtpTimeout,
            bool smtpEnableSsl,
            int smtpPort,
            string smtpUsername,
            string smtpPassword,
            string smtpPickupDirectory,
            string senderAddress,
            string senderName,
            string recipientAddresses,
            string subject,
            string content,
            string threadIndex,
            IList attachments
        )
        {
            string retMsg = "";
            var message = new MailMessage();
            var recipientAddressAry = recipientAddresses.Split(',');
            var recipientKeyedlist = new KeyedList();
            foreach (var recipientAddress in recipientAddressAry)
            {
                recipientKeyedlist.Add(recipientAddress, recipientAddress);
            }
            message.Subject = subject;
            message.Body = content;
            // The body is always treated as HTML and encoded as UTF-8, whatever the content looks
            // like.
            message.IsBodyHtml = true;
            message.BodyEncoding = System.Text.Encoding.UTF8;
            // Attachments are created before the try, so an error opening an attachment path
            // reaches the caller instead of becoming the returned text.
            if (attachments != null)
            {
                foreach (var attachmentPath in attachments)
                {
                    System.Net.Mail.Attachment attachFile = new System.Net.Mail.Attachment((string)attachmentPath);
                    message.Attachments.Add(attachFile);
                }
            }
            // Adds the configured thread header with the value supplied by CoreProcess.
            message.Headers.Add(emailHeaderKey, threadIndex);
            try
            {
                // The two SendEmailEx calls differ only in where mail goes: the SMTP server with
                // its timeout, SSL, port and credentials, or the pickup directory.
                if (deliveryMethod == "SmtpServer")
                {
                    MailsHelper.SendMailEx(senderAddress, senderName, recipientKeyedlist, null, smtpServer, null, message, null, null, smtpTimeout, smtpEnableSsl, smtpPort, smtpUsername, smtpPassword);
                }
                else
                {
                    MailsHelper.SendMailEx(senderAddress, senderName, recipientKeyedlist, null, null, message, null, null, smtpPickupDirectory);
                }
            }
            catch (Exception ex)
            {
                retMsg = ex.Message;
            }
            return retMsg;
        }

        /// <summary>
        /// Sends a notification over Exchange EWS with XOAUTH2, using the incoming server address,
        /// username and the token from StartProcess. It returns the exception message, or an empty
        /// string on success.
        /// </summary>
        private string SendEmail(
            string recipientAddresses,
            string subject,
            string content,
            string threadIndex,
            System.Collections.IEnumerable attachments
        )
        {
            // The sender is always taken from settings, never from the notification itself, and
            // AddressCollection parses the comma-separated recipient string.
            try
            {
                // Create a SmtpServer instance
                var smtpServer = new EASendMail.SmtpServer(incomingServerAddress)
                {
                    User = incomingServerUsername,
                    Password = authAccessToken,
                    // Use OAUTH2 authentication
                    Protocol = EASendMail.ServerProtocol.ExchangeEWS,
                    AuthType = SmtpAuthType.XOAUTH2,
                    // Detect the SSL/TLS connection automatically
                    ConnectType = EASendMail.SmtpConnectType.ConnectSSLAuto
                };

                // Create an SmtpMail instance
                var smtpMail = new SmtpMail(EaSendMailRegistrationKey)
                {
                    From = new EASendMail.MailAddress(settings.EngineNotificationDefaultSenderName, settings.EngineNotificationDefaultReplyTo),
                    To = new EASendMail.AddressCollection(recipientAddresses),
                    Subject = subject,
                    HtmlBody = content,
                    Charset = "utf-8"
                };

                // Adds the same thread header the SMTP path adds, so both delivery routes tag
                // notifications the same way.
                smtpMail.Headers.Add(emailHeaderKey, threadIndex);

                // Check attachments and add attachments to the mail
                if (attachments != null)
                {
                    // Each element is cast to string, so a non-string attachment entry throws and
                    // is returned as the error text.
                    foreach (string attachment in attachments)
                    {
                        smtpMail.AddAttachment(attachment);
                    }
                }

                // Start the email operation
                var smtpClient = new EASendMail.SmtpClient();
                // SendMail runs synchronously; any failure is caught below, and nothing is
                // retried.
                smtpClient.SendMail(smtpServer, smtpMail);
            }
            catch (Exception ex)
            {
                // Returns only the top-level exception message; inner exception detail is dropped.
                return ex.Message;
            }
            return string.Empty;
        }
    }
}
