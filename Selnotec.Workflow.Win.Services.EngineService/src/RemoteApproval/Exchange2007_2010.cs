/*
 * Polls the inbox of a mail account through Exchange Web Services, hands each reply to
 * CoreProcess, then sends the notifications CoreProcess queues and deletes the message when
 * allowed. A caller sets the write-only properties first, then calls StartProcess, which builds
 * one SOAP binding, lists inbox items, and fetches each message in full through GetItem.
 * Per-message data is copied into instance fields and then into CoreProcess's static properties
 * before CoreProcess.ProcessEmailResponse runs. Notifications go out through SendEmail on a
 * separate binding. Errors are logged through Helper.WriteLog and the latest one is kept in
 * ErrorMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Selnotec.Workflow.Win.Services.EngineService.RemoteApproval.EWS;
using Selnotec.My.Security;

namespace Selnotec.Workflow.Win.Services.EngineService.RemoteApproval
{
    /// <summary>
    /// Holds connection settings and the fields of the message being processed; the per-message
    /// fields are overwritten on every pass of the StartProcess loop, so one instance should not
    /// run StartProcess concurrently.
    /// </summary>
    public class Exchange2007_2010
    {
        // Exchange Server Setting information
        public int LogTraceLevel { set { logTraceLevel = value; } }
        /// <summary>
        /// Root path passed to every Helper.WriteLog call and also forwarded to CoreProcess.
        /// </summary>
        public string AppRootPath { set { appRootPath = value; } }
        /// <summary>
        /// Only the exact, case-sensitive value "SSL" selects an https endpoint; any other value,
        /// including "ssl", falls back to http.
        /// </summary>
        public string MailServerSecurity { set { mailServerSecurity = value; } }
        /// <summary>
        /// Only "EXCHANGE2007" and "EXCHANGE2010" set a requested server version; any other string
        /// leaves the version on the binding unassigned.
        /// </summary>
        public string MailServerType { set { mailServerType = value; } }
        /// <summary>
        /// Passed through to CoreProcess unchanged; nothing in this class reads it otherwise.
        /// </summary>
        public string DalviVioDbSource { set { dalviVioDbSource = value; } }
        public string DalviVioDbProvider { set { dalviVioDbProvider = value; } }
        public int MailServerPort { set { mailServerPort = value; } }

        // Incoming Exchange Server information
        public string IncomingServerAddress { set { incomingServerAddress = value; } }

        /// <summary>
        /// The username, password and domain together form the NetworkCredential used both for
        /// reading the inbox and for sending notifications.
        /// </summary>
        public string IncomingServerUsername { set { incomingServerUsername = value; } }

        public string IncomingServerPassword { set { incomingServerPassword = value; } }

        public string IncomingServerDomain { set { incomingServerDomain = value; } }


        // Outgoing SMTP Server information
        public string OutgoingServerAddress { set { outgoingServerAddress = value; } }

        /// <summary>
        /// Forwarded to CoreProcess only; SendEmail takes its sender from each notification entry
        /// instead.
        /// </summary>
        public string OutgoingSenderEmail { set { outgoingSenderEmail = value; } }

        // Global settings information
        public string CaseSensitiveAnswer { set { caseSensitiveAnswer = value; } }
        /// <summary>
        /// Forwarded to CoreProcess as is; this class does not interpret it.
        /// </summary>
        public string QuickApprovalMode { set { quickApprovalMode = value; } }
        /// <summary>
        /// Name of the internet header used in both directions: StartProcess reads its value from
        /// incoming messages as the thread index, and SendEmail writes it on outgoing
        /// notifications.
        /// </summary>
        public string EmailHeaderKey { set { emailHeaderKey = value; } }
        /// <summary>
        /// Only the exact string "Y" turns on parsing of the process and activity ids from the
        /// subject; any other value, including null, sets both ids to 0.
        /// </summary>
        public string EnableSubjectLineValidation { set { enableSubjectLineValidation = value; } }
        public string TmpFileFolder { set { tmpFileFolder = value; } }
        public string LogFileFolder { set { logFileFolder = value; } }
        /// <summary>
        /// Engine settings object passed by reference to CoreProcess for each processed message.
        /// </summary>
        public Selnotec.Workflow.Engine.Settings Settings { set { settings = value; } }

        /// <summary>
        /// Each failure in SendEmail or StartProcess overwrites this, so it holds only the most
        /// recent error message rather than a list.
        /// </summary>
        public String ErrorMessage { get; private set; } = "";
        /// <summary>
        /// Compared against 3 in the per-message catch: above 3, the exception text is added to
        /// ErrorMessage.
        /// </summary>
        private int logTraceLevel = 2;
        private string appRootPath = "";
        private string mailServerSecurity = "none"; // none or SSL
        /// <summary>
        /// Default used when MailServerType is never set.
        /// </summary>
        private string mailServerType = "EXCHANGE2007"; //valid values: EXCHANGE2007 , EXCHANGE2010
        private string dalviVioDbSource = "";
        private string dalviVioDbProvider = "";

        private int mailServerPort = 110;

        private string incomingServerAddress = "";
        private string incomingServerUsername = "";
        private string incomingServerPassword = "";
        private string incomingServerDomain = "";

        private string outgoingServerAddress;
        private string outgoingSenderEmail;
        private string caseSensitiveAnswer;
        private string quickApprovalMode;

        private string emailHeaderKey;
        private string enableSubjectLineValidation;
        private string tmpFileFolder;
        private string logFileFolder;

        private Selnotec.Workflow.Engine.Settings settings;

        /// <summary>
        /// Reset to false for every message and set only from CoreProcess.CanDeleteEmail, so a
        /// message is deleted after processing only when CoreProcess allows it.
        /// </summary>
        private bool canDeleteEmail = false;

        private int emailCount;
        /// <summary>
        /// Index of the last '#' and last '-' in the subject; the process id lies between them and
        /// the activity id follows the dash.
        /// </summary>
        private int tagPosition;
        private int separatorPosition;

        /// <summary>
        /// Set to -1 when a marker is missing, to 0 when parsing fails or validation is off, and to
        /// the parsed number otherwise.
        /// </summary>
        private int wfgenProcessId;
        private int wfgenActivityId;

        private string originalEmailContent;
        private string emailSubject;
        private string emailThreadIndex;
        private string emailSenderAddress;
        /// <summary>
        /// Reset to default(DateTime) at the start of each message so a failed read does not leave
        /// the previous message's date behind.
        /// </summary>
        private DateTime emailSendDate;

        /// <summary>
        /// Holds the short error text for the per-message catch so the same string goes into
        /// ErrorMessage and the log.
        /// </summary>
        private string tempTraceMsg;

        /// <summary>
        /// Installed as the process-wide ServicePointManager callback, so it governs every HTTPS
        /// certificate check in the process, not just the calls made here.
        /// </summary>
        private static bool CertificateValidationHandler(
          Object sender,
          X509Certificate certificate,
          X509Chain chain,
          SslPolicyErrors sslPolicyErrors)

        {
            // A certificate is accepted only when the platform reports no policy errors; a name
            // mismatch or an untrusted chain makes the request fail.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Gets a mail item
        /// </summary>
        /// <param name="esb">The ExchangeServiceBinding object</param>
        /// <param name="szItemId">The string representing the id of the item</param>
        private static ItemType GetItem(ExchangeServiceBinding esb, string szItemId)
        {
            // Null inputs give null, which StartProcess treats the same as a non-message item and
            // skips.
            if (esb == null || szItemId == null)
                return null;

            // FindItem results carry no body, so the item is fetched again with all properties, a
            // plain-text body and the MIME content included.
            ItemResponseShapeType itemResponseShape = new ItemResponseShapeType();
            itemResponseShape.BaseShape = DefaultShapeNamesType.AllProperties;
            itemResponseShape.BodyType = BodyTypeResponseType.Text;
            itemResponseShape.BodyTypeSpecified = true;
            itemResponseShape.IncludeMimeContent = true;
            itemResponseShape.IncludeMimeContentSpecified = true;

            ItemIdType itemId = new ItemIdType();
            itemId.Id = szItemId;

            BaseItemIdType[] baseItemIdArray = new BaseItemIdType[1];
            baseItemIdArray[0] = itemId;

            GetItemType getItem = new GetItemType();
            getItem.ItemShape = itemResponseShape;
            getItem.ItemIds = baseItemIdArray;

            GetItemResponseType getItemResponse = esb.GetItem(getItem);
            // Only the first response message is checked because exactly one id is requested; any
            // non-success class, such as an item removed in the meantime, gives null.
            if (getItemResponse.ResponseMessages.Items[0].ResponseClass != ResponseClassType.Success)
                return null;

            // The cast holds for a successful GetItem reply; the single requested item is the
            // first entry of its item array.
            ItemInfoResponseMessageType itemInfo = (ItemInfoResponseMessageType)getItemResponse.ResponseMessages.Items[0];
            return itemInfo.Items.Items[0];
        }

        /// <summary>
        /// Deletes a mail item
        /// </summary>
        /// <param name="esb">The ExchangeServiceBinding object</param>
        /// <param name="szItemId">The string representing the id of the item</param>
        private static bool DeleteItem(ExchangeServiceBinding esb, string szItemId)
        {
            // Builds a one-item delete request; no delete type is set here, so the server's
            // handling of that default decides where the item goes.
            DeleteItemType deleteItem = new DeleteItemType();
            deleteItem.ItemIds = new BaseItemIdType[1];

            ItemIdType itemId = new ItemIdType();
            itemId.Id = szItemId;
            deleteItem.ItemIds[0] = itemId;

            DeleteItemResponseType deleteItemResponse = esb.DeleteItem(deleteItem);
            // Checks the length before indexing so an empty response returns false instead of
            // throwing; every caller in this class ignores the result.
            if (deleteItemResponse.ResponseMessages.Items.Length > 0 && deleteItemResponse.ResponseMessages.Items[0].ResponseClass == ResponseClassType.Success)
                return true;

            return false;
        }

        /// <summary>
        /// Sends an e-mail message to a mailbox via the Exchange Web Service
        /// </summary>
        /// <param name="recipientAddr">Recipient e-mail address</param>
        /// <param name="messageSubject">Subject of the message</param>
        /// <param name="messageBody">HTML body of the message</param>
        /// <returns>The response code returned by the Exchange Web Service, empty on error</returns>
        private string SendEmail(string senderAddr, string recipientAddr, string messageSubject, string messageBody, string threadIndex, IList attachments)
        {
            // Stays empty when any exception is thrown, which is how the caller's log line shows a
            // failed send.
            string sendResult = "";
            // Re-registers the static certificate callback on each send so it is in place even if
            // SendEmail runs without StartProcess.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationHandler);

            ExchangeServiceBinding esb = new ExchangeServiceBinding();

            try
            {
                esb.RequestServerVersionValue = new RequestServerVersion();
                // Same version selection as in StartProcess; the two bindings must request the
                // same server version.
                switch (mailServerType)
                {
                    case "EXCHANGE2007":
                        esb.RequestServerVersionValue.Version = ExchangeVersionType.Exchange2007_SP1;
                        break;
                    case "EXCHANGE2010":
                        esb.RequestServerVersionValue.Version = ExchangeVersionType.Exchange2010_SP1;
                        break;
                }

                // The endpoint is always the /EWS/Exchange.asmx path on the incoming server
                // address, so notifications go through the same server that is read, not through
                // OutgoingServerAddress.
                if (mailServerSecurity == "SSL")
                {
                    esb.Url = "https://" + incomingServerAddress + "/EWS/Exchange.asmx";
                }
                else
                {
                    esb.Url = "http://" + incomingServerAddress + "/EWS/Exchange.asmx";
                }

                // Sends with the inbox account's credentials, so the sent copy is saved in that
                // mailbox.
                ICredentials credentials = new NetworkCredential(incomingServerUsername, incomingServerPassword, incomingServerDomain);
                esb.Credentials = credentials;

                // Create the email message.
                MessageType emailMessage = new MessageType();

                var messageHeader = new InternetHeaderType();
                messageHeader.HeaderName = emailHeaderKey;
                messageHeader.Value = threadIndex;
                // The custom header is attached only when both the key and the thread index are
                // non-empty; otherwise the message goes out with no extended property.
                if (!string.IsNullOrEmpty(messageHeader.HeaderName) && !string.IsNullOrEmpty(messageHeader.Value))
                {
                    var headerProperty = new ExtendedPropertyType();
                    headerProperty.ExtendedFieldURI = new PathToExtendedFieldType();
                    headerProperty.ExtendedFieldURI.DistinguishedPropertySetId = DistinguishedPropertySetType.InternetHeaders;
                    headerProperty.ExtendedFieldURI.DistinguishedPropertySetIdSpecified = true;
                    // The header is written as a string property in the internet-headers property
                    // set, which puts it on the sent message under the configured name.
                    headerProperty.ExtendedFieldURI.PropertyName = messageHeader.HeaderName;
                    headerProperty.ExtendedFieldURI.PropertyType = MapiPropertyTypeType.String;
                    headerProperty.Item = messageHeader.Value;
                    emailMessage.ExtendedProperty = new ExtendedPropertyType[] { headerProperty };
                }

                // Add primary recipient

                emailMessage.ToRecipients = new EmailAddressType[1];
                emailMessage.ToRecipients[0] = new EmailAddressType();
                emailMessage.ToRecipients[0].EmailAddress = recipientAddr;
                emailMessage.Subject = messageSubject;

                emailMessage.Body = new BodyType();
                emailMessage.Body.BodyType1 = BodyTypeType.HTML;
                emailMessage.Body.Value = messageBody;

                // Build the request.
                CreateItemType createItemRequest = new CreateItemType();
                createItemRequest.Items = new NonEmptyArrayOfAllItemsType();
                // One message per CreateItem request, so each notification is its own round trip.
                createItemRequest.Items.Items = new ItemType[1]; // 1 is the total number of email item processed per request

                // Add the message to the request.
                createItemRequest.Items.Items[0] = emailMessage;

                // Set the message disposition.
                createItemRequest.MessageDisposition = MessageDispositionType.SendAndSaveCopy;
                // Without the Specified flag the disposition is not serialized, and
                // SendAndSaveCopy would not be sent to the server.
                createItemRequest.MessageDispositionSpecified = true;

                // Send the request and get the response.
                CreateItemResponseType createItemResponse = esb.CreateItem(createItemRequest);
                // Returns the response code of the single item as text, for example "NoError" on
                // success; an empty response array throws here and ends up in the general catch.
                sendResult = createItemResponse.ResponseMessages.Items[0].ResponseCode.ToString();
            }
            catch (WebException eWeb)
            {
                // A WebException usually points to a wrong address, scheme or credentials, which
                // is why the log line names those.
                string errMsg = "WebException error: fail sending email via Exchange: " + eWeb.Message;
                ErrorMessage = errMsg;
                Helper.WriteLog(appRootPath, "WebException Error: fail sending email via Exchange: Check Exchange server address, security type and log-in information.", logTraceLevel, eWeb);
            }
            catch (Exception e)
            {
                string errMsg = "Error sending email via Exchange server (" + incomingServerAddress + ") :" + e.Message;
                ErrorMessage = errMsg;
                Helper.WriteLog(appRootPath, "Error sending email via Exchange server (" + incomingServerAddress + ")", logTraceLevel, e);
            }
            // Callers only log this value; a failed send does not stop the rest of the
            // notification loop.
            return sendResult;
        }

        /// <summary>
        /// Reads the e-mail received in the Exchange inbox mailbox folder trough the Exchange Web Service.
        /// </summary>
        public void StartProcess()
        {
            Helper.WriteLog(appRootPath, "Exchange class StartProcess...", logTraceLevel, 4);
            // Installs the certificate callback before the first HTTPS call so that FindItem and
            // GetItem are checked by it.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationHandler);

            ExchangeServiceBinding esb = new ExchangeServiceBinding();
            try
            {
                esb.RequestServerVersionValue = new RequestServerVersion();
                switch (mailServerType)
                {
                    case "EXCHANGE2007":
                        esb.RequestServerVersionValue.Version = ExchangeVersionType.Exchange2007_SP1;
                        break;
                    case "EXCHANGE2010":
                        esb.RequestServerVersionValue.Version = ExchangeVersionType.Exchange2010_SP1;
                        break;
                }

                if (mailServerSecurity == "SSL")
                {
                    esb.Url = "https://" + incomingServerAddress + "/EWS/Exchange.asmx";
                }
                else
                {
                    esb.Url = "http://" + incomingServerAddress + "/EWS/Exchange.asmx";
                }
                // The password goes through CryptographyHelper.CreateMask with '*' before logging;
                // the username and domain are logged as they are.
                Helper.WriteLog(appRootPath, "Exchange:" + incomingServerUsername + "/" + CryptographyHelper.CreateMask(incomingServerPassword, '*') + "/" + incomingServerDomain, logTraceLevel, 4);
                ICredentials credentials = new NetworkCredential(incomingServerUsername, incomingServerPassword, incomingServerDomain);
                esb.Credentials = credentials;

                // Create the item request
                FindItemType findItemRequest = new FindItemType();
                // Shallow lists only the inbox's own items, not those in subfolders.
                findItemRequest.Traversal = ItemQueryTraversalType.Shallow;  // Shallow : not for SearchFolderType ; all other folder types use shallow traversals only

                // Define which item properties are returned in the response.
                ItemResponseShapeType itemProperties = new ItemResponseShapeType();
                itemProperties.BaseShape = DefaultShapeNamesType.AllProperties;

                findItemRequest.ItemShape = itemProperties;

                // Defining which folder to search.
                DistinguishedFolderIdType[] folderIDArray = new DistinguishedFolderIdType[1];

                folderIDArray[0] = new DistinguishedFolderIdType();
                // Always searches the inbox of the account in the credentials; other folders are
                // not scanned.
                folderIDArray[0].Id = DistinguishedFolderIdNameType.inbox;

                findItemRequest.ParentFolderIds = folderIDArray;
                Helper.WriteLog(appRootPath, "Inbox ID:" + folderIDArray[0].Id.ToString(), logTraceLevel, 4);

                ItemResponseShapeType itemShape = new ItemResponseShapeType();
                itemShape.BaseShape = DefaultShapeNamesType.AllProperties;
                itemShape.BodyType = BodyTypeResponseType.Best;
                itemShape.BodyTypeSpecified = true;
                itemShape.IncludeMimeContent = true;
                itemShape.IncludeMimeContentSpecified = true;

                PathToUnindexedFieldType hierarchicalPropertiesSearch = new PathToUnindexedFieldType();
                hierarchicalPropertiesSearch.FieldURI = UnindexedFieldURIType.messageIsRead;

                // A single FindItem call lists the inbox; no paging is set, so what comes back is
                // whatever the server returns for one request.
                FindItemResponseType findItemResponse = esb.FindItem(findItemRequest);
                Helper.WriteLog(appRootPath, "Find Item Response item counts:" + findItemResponse.ResponseMessages.Items.Length.ToString(), logTraceLevel, 4);
                // Only one folder was requested, so the first response message is taken and cast
                // directly; an error response of another type would throw and land in the outer
                // catch.
                FindItemResponseMessageType firstFolderResponse = (FindItemResponseMessageType)findItemResponse.ResponseMessages.Items[0];
                // The root folder's item is cast to a plain item array, which is the shape
                // returned when no grouping is requested.
                ArrayOfRealItemsType realItems = (ArrayOfRealItemsType)firstFolderResponse.RootFolder.Item;
                Helper.WriteLog(appRootPath, "folder response code: " + firstFolderResponse.ResponseCode.ToString(), logTraceLevel, 4);
                Helper.WriteLog(appRootPath, "root folder total item in view " + firstFolderResponse.RootFolder.TotalItemsInView.ToString(), logTraceLevel, 4);

                // A null item array returns at once, without the "No message in inbox" log written
                // for an empty array.
                if (realItems.Items == null)
                {
                    return;
                }
                if (realItems.Items.Length > 0)
                {
                    Helper.WriteLog(appRootPath, "# items in exchange folder content" + realItems.Items.Length.ToString(), logTraceLevel, 4);
                    try
                    {
                        // Kept only for the start log line; the loop itself walks the array
                        // directly.
                        emailCount = realItems.Items.Length;
                        Helper.WriteLog(appRootPath, "......... begin processing incoming emails (Total of " + emailCount.ToString() + ") .......", logTraceLevel);
                        foreach (ItemType item in realItems.Items)
                        {
                            // Reset per message so a deletion decision for one message never
                            // applies to the next.
                            canDeleteEmail = false;    //initial assumption, may change, and used to determine whether or not to delete an email after processing
                            emailSendDate = new DateTime();

                            bool startProcessFlag = true;
                            Helper.WriteLog(appRootPath, "Getting ready to read mail #" + item.ItemId.Id, logTraceLevel);
                            // Non-message items, or items GetItem cannot read, become null and are
                            // skipped without being deleted, so they are listed again on the next
                            // run.
                            MessageType message = GetItem(esb, item.ItemId.Id) as MessageType;
                            if (message != null)
                            {
                                try
                                {
                                    emailSubject = message.Subject;
                                    Helper.WriteLog(appRootPath, "Reading email with subject: " + emailSubject, logTraceLevel);

                                    Helper.WriteLog(appRootPath, "parsing email header key: " + emailHeaderKey, logTraceLevel, 4);

                                    // Cleared first so a message without the header gets an empty
                                    // thread index instead of the previous message's value.
                                    emailThreadIndex = "";
                                    if (message.InternetMessageHeaders != null)
                                    {
                                        foreach (var header in message.InternetMessageHeaders)
                                        {
                                            // Header names match ignoring case and the first match
                                            // wins; with key "X-Thread" and headers "x-thread: A"
                                            // then "X-Thread: B", the index becomes "A".
                                            if (string.Equals(header.HeaderName, emailHeaderKey, StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                emailThreadIndex = header.Value;
                                                break;
                                            }
                                        }
                                    }

                                    // Any null along these paths (sender, body or subject) throws
                                    // into the catch below, which skips and deletes the message.
                                    emailSenderAddress = message.Sender.Item.EmailAddress;
                                    emailSendDate = message.DateTimeSent;
                                    originalEmailContent = message.Body.Value;

                                    // A whitespace-only subject counts as empty: the message is
                                    // deleted without being processed, and a null subject reaches
                                    // the same deletion through the catch.
                                    if (string.IsNullOrEmpty(emailSubject.Trim()))
                                    {
                                        startProcessFlag = false;
                                        Helper.WriteLog(appRootPath, "Email has no subject. It will be ignored and removed.", logTraceLevel);
                                        DeleteItem(esb, item.ItemId.Id);
                                    }
                                    else
                                    {
                                        if (enableSubjectLineValidation == "Y")
                                        {
                                            Helper.WriteLog(appRootPath, "subject line validation is enabled", logTraceLevel);
                                            // Both are last occurrences: for subject "RE: Approve
                                            // #123-45", '#' is at 12 and '-' at 16.
                                            tagPosition = emailSubject.LastIndexOf('#');
                                            separatorPosition = emailSubject.LastIndexOf('-');

                                            try
                                            {
                                                // Takes the text between '#' and '-': 16 - 12 - 1 =
                                                // 3 characters from 13 gives "123", so the id is
                                                // 123; if '-' comes before '#', the negative length
                                                // throws and the catch sets 0.
                                                wfgenProcessId = tagPosition == -1 || separatorPosition == -1 ? -1 :
                                                    Convert.ToInt32(emailSubject.Substring(tagPosition + 1, separatorPosition - tagPosition - 1));
                                            }
                                            catch
                                            {
                                                Helper.WriteLog(appRootPath, "Cannot get wfgenProcessId from subject line", logTraceLevel, 4);
                                                // 0 marks a present but unparsable id, distinct from
                                                // the -1 used when a marker is missing.
                                                wfgenProcessId = 0;
                                            }

                                            try
                                            {
                                                // Takes everything after the last '-': for "RE:
                                                // Approve #123-45", length 19 - 16 - 1 = 2 from 17
                                                // gives "45"; Convert.ToInt32 allows surrounding
                                                // spaces, so "#123 - 45" also gives 123 and 45.
                                                wfgenActivityId = tagPosition == -1 || separatorPosition == -1 ? -1 :
                                                    Convert.ToInt32(emailSubject.Substring(separatorPosition + 1, emailSubject.Length - separatorPosition - 1));
                                            }
                                            catch
                                            {
                                                Helper.WriteLog(appRootPath, "Cannot get wfgenActivityId from subject line", logTraceLevel, 4);
                                                // Text after the dash that is not an integer, such
                                                // as "45 thanks", throws a FormatException and
                                                // leaves the activity id at 0.
                                                wfgenActivityId = 0;
                                            }
                                        }
                                        else
                                        {
                                            // With validation off, both ids are 0, so CoreProcess
                                            // gets no subject-based identification.
                                            wfgenProcessId = 0;
                                            wfgenActivityId = 0;
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Any failure while reading headers, sender, date, body or
                                    // subject prevents processing and deletes the message, so a
                                    // bad message is not retried.
                                    startProcessFlag = false;
                                    Helper.WriteLog(appRootPath, "Error parsing request information or reading email header/content before processing reply.", logTraceLevel, e);
                                    ErrorMessage = "Error parsing request information or reading email header/content before processing reply.: " + System.Environment.NewLine + e.Message;
                                    DeleteItem(esb, item.ItemId.Id);
                                }

                                // Reached only when the subject is non-empty and parsing raised
                                // nothing; a message deleted above never reaches CoreProcess.
                                if (startProcessFlag)
                                {
                                    try
                                    {
                                        // CoreProcess is configured through static properties, so
                                        // every value must be set again for each message before
                                        // ProcessEmailResponse, or the previous message's values
                                        // would be used.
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
                                        CoreProcess.DalviVioDbSource = dalviVioDbSource;
                                        CoreProcess.DalviVioDbProvider = dalviVioDbProvider;
                                        CoreProcess.CaseSensitiveAnswer = caseSensitiveAnswer;
                                        CoreProcess.QuickApprovalMode = quickApprovalMode;
                                        CoreProcess.Settings = settings;
                                        CoreProcess.TmpFileFolder = tmpFileFolder;
                                        CoreProcess.LogFileFolder = logFileFolder;

                                        Helper.WriteLog(appRootPath, "calling CoreProcess.ProcessEmailResponse()", logTraceLevel, 4);
                                        // A non-empty return value is an error text; an empty or
                                        // null result means success.
                                        string coreFuncRes = CoreProcess.ProcessEmailResponse();

                                        // Trigger email notification
                                        foreach (CoreProcess.NotificationStruct item2 in CoreProcess.NotificationEmailList)
                                        {
                                            // The notification list is read after the call, so
                                            // only the notifications queued by this message's
                                            // processing are sent here, one SendEmail call each.
                                            string sendResult = SendEmail(item2.SenderEmail, item2.RecipientEmail, item2.Subject, item2.EmailContent, item2.ThreadIndex, item2.EmailAttachments);
                                            Helper.WriteLog(appRootPath, "Notification sent to " + item2.RecipientEmail + "| subject (" + item2.Subject + ") | result: " + sendResult, logTraceLevel, 3);
                                        }

                                        // Read after the notifications are sent, so a failed send
                                        // does not change whether the reply is deleted.
                                        canDeleteEmail = CoreProcess.CanDeleteEmail;

                                        // An internal error is recorded, but the deletion decision
                                        // below is still honoured.
                                        if (!string.IsNullOrEmpty(coreFuncRes))
                                        {
                                            ErrorMessage = coreFuncRes;
                                            Helper.WriteLog(appRootPath, "Internal error occurs: " + ErrorMessage, logTraceLevel);
                                        }

                                        // When CoreProcess does not allow deletion, the message
                                        // stays in the inbox and is listed again on the next
                                        // StartProcess call.
                                        if (canDeleteEmail)
                                        {
                                            Helper.WriteLog(appRootPath, "deleting email ID #" + item.ItemId.Id, logTraceLevel);
                                            DeleteItem(esb, item.ItemId.Id);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        tempTraceMsg = "Error processing current email content for Req#" + wfgenProcessId.ToString();
                                        // The exception text goes into ErrorMessage only above
                                        // trace level 3, using the inner exception's message when
                                        // there is one; the log always receives the full
                                        // exception.
                                        if (logTraceLevel > 3)
                                        { //in debug mode, more information is displayed.
                                            ErrorMessage = tempTraceMsg + ":" + (e.InnerException == null ? e.Message : e.InnerException.Message);
                                        }
                                        else
                                        {
                                            ErrorMessage = tempTraceMsg;
                                        }

                                        Helper.WriteLog(appRootPath, tempTraceMsg, logTraceLevel, e);
                                    }
                                }
                            }
                        } //foreach
                    }
                    catch (Exception e)
                    {
                        // Reached only for exceptions that escape the per-message handlers; it
                        // stops the remaining messages of this run.
                        Helper.WriteLog(appRootPath, "System Error: ", logTraceLevel, e);
                        ErrorMessage = "System Error: " + e.Message;
                    }
                    finally
                    {
                        Helper.WriteLog(appRootPath, "disposing binding to Exchange Web Service...", logTraceLevel);
                        // The binding is disposed here only on the non-empty path; the finally
                        // runs whether the loop completes or fails.
                        esb?.Dispose();
                    }
                }
                else
                {
                    // An empty item array is logged; a null item array returned earlier without
                    // this message.
                    Helper.WriteLog(appRootPath, "No message in inbox", logTraceLevel);
                }
            }
            catch (TimeoutException eTimeout)
            {
                // The catch clauses go from specific to general; each one records a different
                // message in ErrorMessage for the same failed run.
                string errMsg = "Timeout error: Please verify Exchange server status : " + eTimeout.Message;
                ErrorMessage = errMsg;
                Helper.WriteLog(appRootPath, "Timeout error: Please verify Exchange server status", logTraceLevel, eTimeout);
            }
            catch (UnauthorizedAccessException eAuth)
            {
                // Authorization failures are logged under their own message, apart from connection
                // errors.
                string errMsg = "Unauthorized access error: " + eAuth.Message;
                ErrorMessage = errMsg;
                Helper.WriteLog(appRootPath, "Unauthorized access error", logTraceLevel, eAuth);
            }
            catch (WebException eWeb)
            {
                // A WebException covers connection, TLS and HTTP authentication failures,
                // including a certificate rejected by CertificateValidationHandler.
                string errMsg = "WebException error: " + eWeb.Message;
                ErrorMessage = errMsg;
                Helper.WriteLog(appRootPath, "WebException Error: Check Exchange server address, security type and log-in information", logTraceLevel, eWeb);

            }
            catch (Exception e)
            {
                // Any other failure from building the binding or from FindItem is reported with
                // the server address to help locate the problem.
                string errMsg = "Error binding to Exchange server (" + incomingServerAddress + ") :" + e.Message;
                ErrorMessage = errMsg;
                Helper.WriteLog(appRootPath, "Error binding to Exchange server (" + incomingServerAddress + ")", logTraceLevel, e);
            }
        }
    }
}
