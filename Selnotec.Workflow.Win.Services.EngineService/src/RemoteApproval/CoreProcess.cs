/*
 * Turns an e-mailed reply to a workflow approval request into either a closed workflow action or a
 * reply asking for a correction. The caller assigns the static properties and then calls
 * ProcessEmailResponse. That method resolves the request and action IDs against the thread index,
 * checks the sender through EngineFacade and loads the action's context parameters. Answers come
 * from bracketed keywords, or from the first line in quick approval mode; valid answers are merged
 * into the context, a temp XML form data file and an HTML archive, and the action is closed.
 * CanDeleteEmail and NotificationEmailList report the outcome, and .tmp files are swept at the
 * end.
 */
using System.Data;

using System.Collections;

using DalviVio.My.Data;

using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;

using System.Text;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Selnotec.My.Globalization;
using System.IO;
using System.Collections.Generic;

using ContextParameter = DalviVio.My.Data.ContextParameter;
using ContextFileReference = DalviVio.My.Data.ContextFileReference;

namespace Selnotec.Workflow.Win.Services.EngineService.RemoteApproval
{
    /// <summary>
    /// All state lives in static fields and write-only static properties. Each call to
    /// ProcessEmailResponse works on whatever the caller last assigned and leaves its results in
    /// CanDeleteEmail, NotificationEmailList and the returned string. Two calls running at the same
    /// time would share every one of these fields.
    /// </summary>
    public class CoreProcess : object
    {
        /// <summary>
        /// CRLF sequence that is replaced by &lt;br&gt; when the original reply is quoted in an
        /// HTML notification. It also ends each line when quick-mode comment lines are joined.
        /// </summary>
        private const string EmailNewLinePatternReplace = "\r\n";
        private const string EmailNewLinePatternReplacer = "\\r\\n";
        /// <summary>
        /// Base folder passed to every log call and to EngineFacade. tmpFileFolder is appended to
        /// it with no separator added, so "." and "\Temp" give a temp location of ".\Temp".
        /// </summary>
        static string appRootPath = ".";
        /// <summary>
        /// Trace level handed to Helper.WriteLog and EngineFacade. The quick-mode multi-word match
        /// entry is logged only when this level is above 3.
        /// </summary>
        static int logTraceLevel = 2;
        /// <summary>
        /// Temp folder path rebuilt at the start of each ProcessEmailResponse call. Temporary form
        /// data, archive and INOUT file copies are written here, and files whose names contain
        /// ".tmp" are removed from it at the end of the call.
        /// </summary>
        static string tmpFileLocation = string.Empty;
        /// <summary>
        /// Result of EngineFacade.CloseWfgAction. An empty string is treated as acceptance of the
        /// reply; any other text keeps the e-mail for a later attempt and requests an assignment
        /// reset.
        /// </summary>
        static string wfgResponse = string.Empty;
        /// <summary>
        /// Path returned by CreateTempFormDataFile for the updated XML form data, or empty. A
        /// non-empty value is deleted during the final cleanup.
        /// </summary>
        static string wfgLastFormDataFolderPath = "";
        /// <summary>
        /// Extension of the FORM_DATA file including the dot, such as ".xml". The FORM_ARCHIVE
        /// update runs only when it is exactly ".xml".
        /// </summary>
        static string wfgFormDataExtension = "";
        /// <summary>
        /// Path of the rebuilt HTML archive returned by CreateTempWebArchiveFile. Its file name has
        /// no ".tmp" part, so the explicit delete in the cleanup is what removes it, not the folder
        /// sweep.
        /// </summary>
        static string updatedArchiveFolderPath = "";
        /// <summary>
        /// Original FORM_DATA file path. It is later cut back to give the folder passed to
        /// EngineFacade.PrepareLastFormArchiveFilePath.
        /// </summary>
        static string wfgFormDataPath = "";

        /// <summary>
        /// Request ID. When it and the action ID are both above zero on entry, they drive the
        /// thread-index lookup; otherwise both are filled from the message's thread index.
        /// </summary>
        static int wfgenProcessId;

        /// <summary>
        /// Read by the caller after ProcessEmailResponse. True means the reply has been dealt with
        /// (accepted, answered with a notification, or discarded as invalid) and the message may be
        /// removed. False means the message must be kept, as for a locked request or a rejected
        /// close. Only this class can set it.
        /// </summary>
        public static bool CanDeleteEmail { get; private set; }

        /// <summary>
        /// Body text of the reply. It is split, matched by regex and quoted into notifications, so
        /// it must not be null once questions are found.
        /// </summary>
        static string originalEmailContent = null;

        static int wfgenActivityId;
        static string emailSubject;
        static DateTime emailSendDate;
        static string emailThreadIndex;
        static string emailSenderAddress;
        static string outgoingServerAddress;
        static string outgoingSenderEmail;
        static string outgoingSenderName;
        static string dalviVioDbSource;
        static string dalviVioDbProvider;

        static string caseSensitiveAnswer;
        /// <summary>
        /// "Y" or "N", compared exactly. A QUICKAPPROVALMODE context parameter can overwrite it
        /// during a call, and because the field is static the new value stays until the caller
        /// assigns the property again.
        /// </summary>
        static string quickApprovalMode;
        static string tmpFileFolder;
        static string logFileFolder;

        /// <summary>
        /// Cleared at the start of each ProcessEmailResponse call and filled with
        /// NotificationStruct values for the incorrect-format and missing-comment replies. Nothing
        /// in this class sends them; they are only queued here for the caller.
        /// </summary>
        public static ArrayList NotificationEmailList { get; } = new ArrayList();

        /// <summary>
        /// One queued reply e-mail. The sender fields come from the outgoing settings and the
        /// recipient is the approver who replied. Subject and thread index are reused from the
        /// incoming message, and EmailAttachments is always null here.
        /// </summary>
        public struct NotificationStruct
        {
            public string SenderEmail;
            public string SenderName;
            public string RecipientEmail;
            public string Subject;
            public string EmailContent;
            public string ThreadIndex;
            public IList EmailAttachments;
        }

        /// <summary>
        /// HTML body of the notification being built; it is reassigned from scratch for each
        /// notification.
        /// </summary>
        static string emailContent = null;
        static string tempTraceMsg;
        /// <summary>
        /// Trimmed, uppercased decision text of the question being processed. After the question
        /// loop it holds the last question's decision, which is the value the trace messages
        /// report.
        /// </summary>
        static string userDecision;
        /// <summary>
        /// Comment found in the reply. In normal mode it is the bracketed COMMENT value; in quick
        /// mode it is the lines after the first line.
        /// </summary>
        static string userComment;
        /// <summary>
        /// These flags are static. isDecisionFound is reset for each keyword parameter, and
        /// isAllDecisionsFound and isAllCommentsFound are set to true before their checks.
        /// isLockedFormData is assigned only when a FORM_DATA file reference with a path is found.
        /// </summary>
        static bool isDecisionFound = false;
        static bool isAllDecisionsFound = false;
        static bool isAllCommentsFound = false;
        static bool isLockedFormData = false;

        /// <summary>
        /// Rebuilt for each question and for the comment, because the pattern embeds the question
        /// prefix and the configured bracket characters.
        /// </summary>
        static Regex firstWordRegex;
        static Selnotec.Workflow.Engine.Settings settings;
        static DalviVio.My.Data.ContextParameters dalviVioContext;

        /// <summary>
        /// keywordsList maps Qn_KEYWORDS_m parameter names to their comma-separated keyword strings
        /// and is rebuilt for each question. questionsList and answerList are keyed by
        /// Qn_RETURN_FIELDNAME names, and outParameterList maps those same names to the context
        /// parameter that receives the answer.
        /// </summary>
        static Hashtable keywordsList;
        static Hashtable questionsList;
        static Hashtable answerList;
        static Hashtable outParameterList;
        /// <summary>
        /// Map from form field name to value, built from the context and then written into both the
        /// XML form data and the HTML archive.
        /// </summary>
        static Hashtable formDataUpdateValues;
        /// <summary>
        /// Keywords of the keyword parameter being checked, split on commas but not trimmed. Each
        /// keyword is trimmed and uppercased only when it is compared.
        /// </summary>
        static string[] keywords;

        /// <summary>
        /// Question prefix such as "Q1", cut from a key like "Q1_RETURN_FIELDNAME" at its first
        /// underscore.
        /// </summary>
        static string question;
        /// <summary>
        /// Number after the last underscore of a matched keyword parameter, e.g. 2 from
        /// "Q1_KEYWORDS_2". It is used to find the matching Q1_RESULT_2 value.
        /// </summary>
        static int paramId;
        
        /// <summary>
        /// These properties only set their backing fields, and ProcessEmailResponse reads those
        /// fields directly. Every value the method needs must therefore be assigned before the
        /// call.
        /// </summary>
        public static string AppRootPath
        {
            set { appRootPath = value; }
        }

        public static int LogTraceLevel
        {
            set { logTraceLevel = value; }
        }

        public static int WfgenProcessId
        {
            set { wfgenProcessId = value; }
        }
        public static int WfgenActivityId
        {
            set { wfgenActivityId = value; }
        }

        public static string OriginalEmailContent
        {
            set { originalEmailContent = value; }
        }
        public static string EmailSubject
        {
            set { emailSubject = value; }
        }
        public static DateTime EmailSendDate
        {
            set { emailSendDate = value; }
        }
        /// <summary>
        /// Thread index of the received message. It may be empty when the IDs are given, in which
        /// case the engine's index replaces it; it is cleared when it cannot be matched.
        /// </summary>
        public static string EmailThreadIndex
        {
            set { emailThreadIndex = value; }
        }
        public static string EmailSenderAddress
        {
            set { emailSenderAddress = value; }
        }
        public static string OutgoingServerAddress
        {
            set { outgoingServerAddress = value; }
        }
        public static string OutgoingSenderEmail
        {
            set { outgoingSenderEmail = value; }
        }

        public static string OutgoingSenderName
        {
            set { outgoingSenderName = value; }
        }
        public static string DalviVioDbSource
        {
            set { dalviVioDbSource = value; }
        }
        public static string DalviVioDbProvider
        {
            set { dalviVioDbProvider = value; }
        }

        public static string CaseSensitiveAnswer
        {
            set { caseSensitiveAnswer = value; }
        }
        public static string QuickApprovalMode
        {
            set { quickApprovalMode = value; }
        }

        /// <summary>
        /// Appended to the root path to form the temp folder, which ProcessEmailResponse creates if
        /// it does not exist.
        /// </summary>
        public static string TmpFileFolder
        {
            set { tmpFileFolder = value; }
        }

        public static string LogFileFolder
        {
            set { logFileFolder = value; }
        }

        /// <summary>
        /// Passed to the WorkflowsManager created for each request. This is the only property with
        /// a getter.
        /// </summary>
        public static Settings Settings { get => settings; set => settings = value; }

        //-------------------------------------------

        public static string ProcessEmailResponse()
        {

            // ProcessEmailResponse runs one reply end to end: identify the action, validate the
            // approver, load the context, evaluate each question, then either queue a correction
            // e-mail or write the answers back and close the action. It returns an error text that
            // is usually empty. isAssignmentResetRequired gathers every branch that wants the
            // assignment cancelled; that flag is acted on only together with
            // isAssignmemntResetRequired below.
            bool isAssignmentResetRequired = false;
            WorkflowUserIdentity approverUserIdentity = null;
            WorkflowsManager manager = null;

            // The temp folder is created if missing, before any temp file is written or swept.
            tmpFileLocation = appRootPath + tmpFileFolder;
            Helper.WriteLog(appRootPath, "Temp file location: " + tmpFileLocation, logTraceLevel, 4);

            if (new System.IO.DirectoryInfo(tmpFileLocation).Exists == false)
            {
                System.IO.Directory.CreateDirectory(tmpFileLocation);
            }

            // Returned to the caller. It stays empty unless EngineFacade reports an error message
            // right after configuration, or the incorrect-answer notification cannot be queued.
            string errorAlert = "";
            // Notifications from a previous call are discarded, so the caller sees only this
            // reply's messages.
            NotificationEmailList.Clear();

            //get database detail
            EngineFacade.AppRootPath = appRootPath;
            // EngineFacade receives the same root path, trace level and database settings before
            // any lookup. Its ErrorMessage is checked right after, so an error raised during
            // configuration ends up in the returned text.
            EngineFacade.LogTraceLevel = logTraceLevel;
            EngineFacade.DalviVioDbSource = dalviVioDbSource;
            EngineFacade.DalviVioDbProvider = dalviVioDbProvider;

            if (EngineFacade.ErrorMessage != string.Empty)
                errorAlert = EngineFacade.ErrorMessage;

            // does it need to reset the assignment?
            bool isAssignmemntResetRequired = false;
            // Reset because the field is static. The checks that follow rely on null meaning that
            // no context was loaded in this call.
            dalviVioContext = null;


            // ----------------------------------------------------------------------
            string tempEmailThreadIndex;

            //identify request id and action id from email subject / thread index -------------
            if (wfgenProcessId > 0 && wfgenActivityId > 0)
            {
                // With both IDs supplied, the engine's thread index for that action replaces
                // whatever index came with the message.
                tempEmailThreadIndex = EngineFacade.GetMsgThreadIndex(wfgenProcessId, wfgenActivityId);
                Helper.WriteLog(appRootPath, "obtain email thread index based on request Id (" + wfgenProcessId.ToString() + ") and action ID (" + wfgenActivityId.ToString() + "): " + tempEmailThreadIndex, logTraceLevel, 4);
                emailThreadIndex = tempEmailThreadIndex;
            }
            else
            {
                // subject / thread index contain wotrkflow request/action Id
                if (emailThreadIndex != string.Empty)
                {
                    // convert thread index to workflow request and action  id
                    int tempProcessId;
                    int tempActivityId;
                    // The IDs are derived from the message's thread index. The engine is then
                    // asked for the index it holds for those IDs, so the two indexes can be
                    // compared below.
                    EngineFacade.GetProcessInstIdActivityInstIdFromThreadIndex(emailThreadIndex, out tempProcessId, out tempActivityId);
                    wfgenProcessId = tempProcessId;
                    wfgenActivityId = tempActivityId;
                    Helper.WriteLog(appRootPath, "obtain request/action ID based on email thread index (" + emailThreadIndex + ")... :" + wfgenProcessId.ToString() + "/" + wfgenActivityId.ToString(), logTraceLevel, 4);

                    tempEmailThreadIndex = EngineFacade.GetMsgThreadIndex(wfgenProcessId, wfgenActivityId);
                    Helper.WriteLog(appRootPath, "obtain request thread index based on retrieved request Id and action ID: " + tempEmailThreadIndex, logTraceLevel, 4);
                }
                else
                {
                    // Neither IDs nor a thread index are available. At least one ID stays
                    // non-positive, so the request check below fails and the mail is discarded as
                    // invalid.
                    tempEmailThreadIndex = string.Empty;
                    Helper.WriteLog(appRootPath, "Invalid email : Email thread Index, Request Id and Action ID are not available", logTraceLevel);
                }
            }

            // Both IDs must be positive to go on; otherwise the final else marks the mail
            // deletable.
            if (wfgenProcessId > 0 && wfgenActivityId > 0)
            {
                // Only the first 29 characters of the two indexes are compared, and only when both
                // have at least that many. When the IDs were supplied, emailThreadIndex was just
                // set to the engine value, so this test passes whenever that value is long enough.
                // A match adopts the engine's full index.
                if (tempEmailThreadIndex != null && emailThreadIndex != null
                    && tempEmailThreadIndex.Length >= 29 && emailThreadIndex.Length >= 29)
                {
                    // 29 chars length never string empty 
                    if (emailThreadIndex.Substring(0, 29) == tempEmailThreadIndex.Substring(0, 29))
                    {
                        Helper.WriteLog(appRootPath, "Email thread (29 chars) matches: " + emailThreadIndex, logTraceLevel, 4);
                        emailThreadIndex = tempEmailThreadIndex;
                    }
                    else
                    {
                        Helper.WriteLog(appRootPath, "EmailThreadIndex found (" + emailThreadIndex + ") but not matching the one (" + tempEmailThreadIndex + ") in Activity Inst record", logTraceLevel, 3);
                        emailThreadIndex = string.Empty;
                    }
                }
                else if (tempEmailThreadIndex != string.Empty && emailThreadIndex == string.Empty)
                {
                    emailThreadIndex = tempEmailThreadIndex;
                }
                else if (tempEmailThreadIndex == string.Empty)
                {
                    // The engine had no index for these IDs. Clearing the message index makes the
                    // approver check below fail, so no context is loaded.
                    Helper.WriteLog(appRootPath, "Unable to get thread index from Activity Inst table based on RequestID ("
                        + wfgenProcessId.ToString() + ") / Action ID ("
                        + wfgenActivityId.ToString() + ")", logTraceLevel);
                    emailThreadIndex = string.Empty;
                }
                else
                {
                    // Any other combination, such as a message index shorter than 29 characters,
                    // is treated as invalid and the index is cleared.
                    Helper.WriteLog(appRootPath, "Invalid EmailThreadIndex found (" + emailThreadIndex + ")", logTraceLevel);
                    emailThreadIndex = string.Empty;
                }
                // ----------------------------------------------------------------------

                // --------------------------------------------------------------------------
                bool isValidMailBoxUser = false;

                // This one manager, built from Settings, is shared by the context load, the close
                // and the assignment cancel.
                manager = new WorkflowsManager(Settings, null);

                try
                {
                    // Identity of the approver that matches the sender address for this action.
                    // Null means the sender is not accepted as approver.
                    approverUserIdentity = EngineFacade.ValidateApprover(
                        emailSenderAddress, wfgenProcessId, wfgenActivityId);
                }
                catch (Exception ex)
                {
                    // If the action no longer exists, the exception message becomes the return
                    // value and the mail is marked deletable. Any other exception propagates out
                    // of ProcessEmailResponse to the caller.
                    if (ex.Message.Contains("The action does not exist."))
                    {
                        CanDeleteEmail = true;
                        return ex.Message;
                    }
                    else
                    {
                        throw;
                    }
                }

                // The context is loaded only for a known approver with a usable thread index.
                // Otherwise dalviVioContext stays null, and the null-context branch below decides
                // what happens to the mail.
                if (emailThreadIndex != string.Empty && approverUserIdentity != null)
                {
                    isValidMailBoxUser = true;

                    // An assignee ID of 0 here is the condition that allows the assignment to be
                    // cancelled at the end of the call.
                    if (EngineFacade.GetAssigneeId(wfgenProcessId, wfgenActivityId) == 0)
                    {
                        isAssignmemntResetRequired = true;
                    }

                    try
                    {
                        // Exceptions here are only logged. The context stays null, so the mail is
                        // handled by the null-context branch.
                        dalviVioContext =  EngineFacade.GetWfgContext(
                           emailThreadIndex ,wfgenProcessId, wfgenActivityId, approverUserIdentity, manager);
                        if (EngineFacade.ErrorMessage != string.Empty)
                            Helper.WriteLog(appRootPath,EngineFacade.ErrorMessage,logTraceLevel);
                    }

                    catch(Exception e)
                    {
                        Helper.WriteLog(appRootPath, "CoreProcess: ProcessEmailResponse : Error when getting WFG Context : Exception:", logTraceLevel, e);
                    }

                }
                else
                {
                    Helper.WriteLog(appRootPath, "Cannot find matched username based on sender email address: " + emailSenderAddress, logTraceLevel);
                }


                // --------------------------------------------------------------------------
                if (dalviVioContext == null || dalviVioContext.Count == 0)
                {
                    // With no context, a data-locking error keeps the mail so it can be retried
                    // later. Any other cause discards the mail and asks for the assignment reset.
                    if (EngineFacade.ErrorType == EngineFacade.DalviVioErrorType.DataLocking)
                    {
                        CanDeleteEmail = false;
                        Helper.WriteLog(appRootPath, "Data is locked for the request, will retry processing later", logTraceLevel);
                    }
                    else
                    {
                        CanDeleteEmail = true;
                        isAssignmentResetRequired = true;
                        Helper.WriteLog(appRootPath, "Cannot find matching DalviVio activity record, email has been removed from mailbox ", logTraceLevel);

                    }      
                }
                else if (isValidMailBoxUser == false)
                {
                    Helper.WriteLog(appRootPath, "Invalid approver found (" + emailSenderAddress +
                        "). Email sender is not part of the recipient list, email has been removed from mailbox.", logTraceLevel);
                    CanDeleteEmail = true;
                }
                else
                {
                    // Defaults used when the context has no KEYWORDS_BRACKETS or USER_NAME_FORMAT
                    // parameter: answers look like "Q1: [Approve]" and names are written as "First
                    // Last".
                    string leftBracket = "[";
                    string rightBracket = "]";
                    string nameFormat = "F L";

                    // Null name parts become empty strings, so the formatted name and the form
                    // fields never receive null.
                    string userFirstName = approverUserIdentity.Firstname ?? "";
                    string userLastName = approverUserIdentity.Lastname ?? "";
                    string userJobTitle = approverUserIdentity.JobTitle ?? "";

                    foreach (DalviVio.My.Data.ContextParameter param in dalviVioContext)
                    {
                        // A value of at least two characters supplies both brackets. "()" gives
                        // "(" and ")". "( )" also gives ")", because the remainder is trimmed
                        // before its first character is taken.
                        if (param.Name.Equals("KEYWORDS_BRACKETS"))
                        {
                            if (param.Value.ToString().Length >= 2)
                            {
                                leftBracket = param.Value.ToString().Substring(0, 1);
                                rightBracket = param.Value.ToString().Substring(1).Trim().Substring(0, 1);
                            }
                        }
                        else if (param.Name.Equals("USER_NAME_FORMAT"))
                        {
                            // The format is accepted only if it contains F or L; those letters are
                            // later turned into format placeholders.
                            if (param.Value.ToString().Contains("F") || param.Value.ToString().Contains("L"))
                            {
                                nameFormat = param.Value.ToString();
                            }
                        }
                        else if (param.Name.Equals("QUICKAPPROVALMODE"))
                        {
                            // Only Y or N, in any case, change the mode. Other values leave the
                            // configured mode as it is, although the override log line is still
                            // written.
                            if (param.Value.ToString().ToUpper().Equals("Y"))
                            {
                                quickApprovalMode = "Y";
                            }
                            else if (param.Value.ToString().ToUpper().Equals("N"))
                            {
                                quickApprovalMode = "N";
                            }
                            Helper.WriteLog(appRootPath, "RemoteApproval action overrides global setting. Quick Approval Mode change to :" + quickApprovalMode, logTraceLevel);
                        }
                    }

                    // F becomes {0} and L becomes {1}. A format "L, F" with first name Ann and
                    // last name Lee therefore yields "Lee, Ann"; all other characters are copied
                    // unchanged.
                    nameFormat = nameFormat.Replace("F", "{0}").Replace("L", "{1}");
                    string userName = string.Format(nameFormat, userFirstName,
                        userLastName);

                    Helper.WriteLog(appRootPath, "Current approver is: " + userName +
                        ", username=" + approverUserIdentity.Username, logTraceLevel, 4);

                    // Fresh tables are created for each call, so answers from the previous call
                    // are never reused.
                    questionsList = new Hashtable();
                    answerList = new Hashtable();
                    keywordsList = new Hashtable();

                    outParameterList = new Hashtable();

                    foreach (DalviVio.My.Data.ContextParameter param in dalviVioContext)
                    {
                        // Each parameter whose name starts with Q and ends with _RETURN_FIELDNAME
                        // is one question. Its value names the context parameter that receives the
                        // answer.
                        if (param.Name.EndsWith("_RETURN_FIELDNAME") && param.Name.StartsWith("Q"))
                        {
                            Helper.WriteLog(appRootPath, "Adding question " + param.Name + " to the list", logTraceLevel, 4);
                            questionsList.Add(param.Name, "");
                            Helper.WriteLog(appRootPath, "Adding out parameter " + param.Name + " > " + param.Value + " to the list", logTraceLevel, 4);
                            outParameterList.Add(param.Name, param.Value);
                            
                            // since Quick Approval Mode, we need only one email-response for all approval in a single action
                            if (quickApprovalMode == "Y")
                                break;
                        }
                    }
                    Helper.WriteLog(appRootPath, @"There are " + questionsList.Count.ToString() + " questions to be answered", logTraceLevel);

                    // Without any question, the else branch at the end discards the mail and
                    // requests an assignment reset.
                    if (questionsList.Count > 0)
                    {
                        foreach (string quest in questionsList.Keys)
                        {
                            // "Q1_RETURN_FIELDNAME" gives "Q1". Every answer slot starts empty, so
                            // a question left unanswered can be detected below.
                            question = quest.Substring(0, quest.IndexOf("_"));
                            answerList.Add(quest, "");

                            if (quickApprovalMode == "Y")
                            {
                                // get first rows of email -- not case sensitive
                                userDecision = originalEmailContent.Split(System.Environment.NewLine.ToCharArray())[0].Trim().ToUpper();
                            }
                            else
                            {
                                // search keyword in "()" in the content -- not case sensitive
                                firstWordRegex = new
                                Regex(question + "\\s?:?\\s?\\" + leftBracket + "([^\\" + rightBracket + "]*)\\" + rightBracket,
                                    RegexOptions.IgnoreCase);
                                // With brackets [ and ] and question Q1, the pattern is
                                // Q1\s?:?\s?\[([^\]]*)\]. In a body containing "q1 : [approve]" it
                                // captures "approve". Only the first match counts, and no match
                                // yields an empty decision; the result is uppercased for
                                // comparison.
                                userDecision = ((firstWordRegex.IsMatch(originalEmailContent)) ? firstWordRegex.Matches(originalEmailContent)[0].Groups[1].Value : string.Empty).ToUpper();
                            }
                            // In quick mode the decision is the reply's first line, cut at the
                            // first CR or LF: "Approve\r\nThanks" gives "APPROVE". The trim here
                            // also applies to the regex result.
                            userDecision = userDecision.Trim();
                            Helper.WriteLog(appRootPath, "User Decision (" + quest + ") is : " + userDecision, logTraceLevel);

                            //GET ALL POSSIBLE ANSWERS, SEPERATED BY COMMA
                            keywordsList = new Hashtable();
                            // Keyword parameters for this question are those whose names contain,
                            // for example, "Q1_KEYWORDS_" but not "_FIELDNAME". Their values are
                            // comma-separated lists.
                            foreach (ContextParameter param in dalviVioContext)
                            {
                                if (param.Name.Contains(question + "_KEYWORDS_") && !param.Name.Contains("_FIELDNAME"))
                                {
                                    keywordsList.Add(param.Name, param.Value);
                                }
                            }
                            Helper.WriteLog(appRootPath, "... looking for keyword for : " + question + "; keyword count = " + keywordsList.Count, logTraceLevel, 4);
                            // A question without keyword parameters is free-form, and the else
                            // branch below uses the decision itself as the answer.
                            if (keywordsList.Count > 0)
                            {
                                foreach (string keyw in keywordsList.Keys)
                                {
                                    // Only the first two characters of the keyword parameter name
                                    // are compared with the question prefix.
                                    if (keyw.Substring(0, 2) == question)
                                    {


                                        Helper.WriteLog(appRootPath, "Validating keyword (" + keyw + ") for answer " + quest, logTraceLevel, 4);

                                        // A keyword value of exactly "[0-9]" marks a numeric
                                        // question. Any decision that matches the number pattern
                                        // is stored as the answer itself, instead of a mapped
                                        // result value.
                                        if (keywordsList[keyw].ToString() == "[0-9]")
                                        {
                                            isDecisionFound = false;

                                            string floatBasedOnCulture;
                                            //DB decision value may include alphabet character with just simple numeric comparison
                                            //method is still valid

                                            if (approverUserIdentity.Language.Substring(0, 2).ToLower().Contains("fr"))
                                            {
                                                // 12.000,33
                                                floatBasedOnCulture = "^([-]|[,]|[-,]|[0-9])[0-9]*[,]*[0-9]+$";

                                            }
                                            else
                                            {
                                                // French approvers use a comma as decimal separator;
                                                // everyone else uses a dot. The dot pattern accepts
                                                // "12.5", "-3" and ".5", and the integer alternative
                                                // accepts "-42". Letters fail both, so "12 EUR" is
                                                // rejected. Language must be at least two characters
                                                // long for the Substring call above.
                                                floatBasedOnCulture = "^([-]|[.]|[-.]|[0-9])[0-9]*[.]*[0-9]+$";
                                            }

                                            string integerPattern = "^([-]|[0-9])[0-9]*$";
                                            Regex decisionNumberPattern =
                                                new Regex("(" + floatBasedOnCulture + ")|(" + integerPattern + ")", RegexOptions.IgnoreCase);

                                            // isDecisionFound was set to false just above, so this
                                            // is simply the match result. A decision that does not
                                            // match leaves the answer empty.
                                            isDecisionFound = isDecisionFound || decisionNumberPattern.IsMatch(userDecision);

                                            if (isDecisionFound)
                                                answerList[quest] = userDecision;
                                        }
                                        else
                                        {
                                            isDecisionFound = false;

                                            // Each keyword parameter of the question is tried in
                                            // turn. The break at the end of this branch stops at
                                            // the first parameter that matches, so the first match
                                            // in Hashtable enumeration order wins.
                                            keywords = keywordsList[keyw].ToString().Split(',');

                                            Helper.WriteLog(appRootPath, "Possible keywords: ("
                                                + keywordsList[keyw] + "), user decision: "
                                                + userDecision, logTraceLevel, 4);

                                            for (int keywordNum = 0; keywordNum < keywords.Length; keywordNum++)
                                            {
                                                // Exact match comes first. "Approve, Yes" accepts a
                                                // decision of "YES", because each keyword is trimmed
                                                // and uppercased before the comparison.
                                                isDecisionFound = isDecisionFound || keywords[keywordNum].ToUpper().Trim() == userDecision;
                                            }


                                            //Reply by single word or multi-words where its first word is a valid keyword
                                            //Multi-words contains valid keyword on its first word (other words are just comment)
                                            if (!isDecisionFound && userDecision.Length > 0)
                                            {
                                                // Fallback when the whole decision is not a keyword.
                                                // Every space-separated word is compared in turn,
                                                // and the first one equal to a keyword is accepted,
                                                // so "APPROVE BUT HURRY" matches Approve. Words keep
                                                // any attached punctuation, so "APPROVE," does not
                                                // match.
                                                foreach (string oneWordInReply in userDecision.Split(' '))
                                                {
                                                    for (int keywordNum = 0; keywordNum < keywords.Length; keywordNum++)
                                                    {
                                                        if (keywords[keywordNum].ToUpper().Trim() == oneWordInReply)
                                                        {
                                                            isDecisionFound = true;
                                                            if (logTraceLevel > 3)
                                                            {
                                                                Helper.WriteLog(appRootPath, "Multi-word reply contains first matching keyword to predefined keyword: ("
                                                                     + oneWordInReply + ") from user decision: (" + userDecision
                                                                     + ")", logTraceLevel);
                                                            };
                                                            break;
                                                        }
                                                    }
                                                    if (isDecisionFound)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }

                                            if (isDecisionFound)
                                            {
                                                // The number after the last underscore links keyword
                                                // set m to result value Qn_RESULT_m, e.g.
                                                // Q1_KEYWORDS_2 to Q1_RESULT_2. That result
                                                // parameter's value becomes the answer. The suffix
                                                // must be numeric or Convert.ToInt32 throws, and the
                                                // answer stays empty if no such result parameter
                                                // exists.
                                                paramId = Convert.ToInt32(keyw.Substring(keyw.LastIndexOf("_") + 1));
                                                foreach (ContextParameter param in dalviVioContext)
                                                {
                                                    if (param.Name.Contains(question + "_RESULT_" + paramId.ToString()) && !param.Name.Contains("_FIELDNAME"))
                                                    {
                                                        Helper.WriteLog(appRootPath, "adding parameter (" + param.Name + ") value (" + param.Value + ") to answerlist", logTraceLevel, 4);
                                                        answerList[quest] = param.Value.ToString();
                                                        break;
                                                    }
                                                }
                                            }
                                            // exit current loop if the result value is found
                                            if (isDecisionFound) { break; }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Free-form: the decision text is the answer. An empty reply still
                                // leaves the slot empty, so it fails the check below.
                                isDecisionFound = true;
                                answerList[quest] = userDecision;
                                Helper.WriteLog(appRootPath, quest + " is free-form answer: " + userDecision, logTraceLevel);

                            }
                        }

                        // Every question needs a non-empty answer. Each answer found is copied
                        // into the context parameter named by its Qn_RETURN_FIELDNAME value, and
                        // Update is called even when some answers are missing.
                        isAllDecisionsFound = true;

                        foreach (string ansListKey in answerList.Keys)
                        {
                            if (answerList[ansListKey].ToString() == "")
                            {
                                Helper.WriteLog(appRootPath, ansListKey + " is incorrect", logTraceLevel);
                                isAllDecisionsFound = false;
                            }
                            else
                            {
                                //Update context parameter that maps to answer with keyword value
                                Helper.WriteLog(appRootPath, "updating OUT parameter (" + outParameterList[ansListKey] + ") with value ("
                                    + answerList[ansListKey] + ")", logTraceLevel, 4);

                                // The target parameter must already exist in the context. If it is
                                // missing, this is only logged and the answer is not stored.
                                if (dalviVioContext.Contains(outParameterList[ansListKey].ToString()))
                                {
                                    dalviVioContext[outParameterList[ansListKey].ToString()].Value = answerList[ansListKey].ToString();
                                }
                                else
                                {
                                    Helper.WriteLog(appRootPath, "Parameter " + outParameterList[ansListKey] + " does not exist as OUT parameter", logTraceLevel);


                                }
                            }
                        }

                        dalviVioContext.Update();

                        Helper.WriteLog(appRootPath, "All Decisions found? " + isAllDecisionsFound.ToString(), logTraceLevel);

                        // if RETURN results are incorrect - send reply email back to avoid email bounce back
                        if (isAllDecisionsFound == false)
                        {
                            // A wrong answer requests the assignment reset and produces an
                            // explanatory reply; the action is not closed.
                            isAssignmentResetRequired = true;

                            tempTraceMsg = "The response for Request #" + wfgenProcessId.ToString() + " is in an incorrect format (" + userDecision + "). An email has been sent;      ";
                            Helper.WriteLog(appRootPath, tempTraceMsg, logTraceLevel);

                            Helper.WriteLog(appRootPath, "original reply: " + originalEmailContent, logTraceLevel, 4);

                            // The notification text is French when the approver's language starts
                            // with "fr" and English otherwise. The same test picks the language
                            // for every fragment below.
                            if (approverUserIdentity.Language.Substring(0, 2).ToLower().Contains("fr"))
                            {
                                emailContent = @"Votre réponse est incorrecte, répondre avec un des mots-clés suivants:<br>";
                            }
                            else
                            {
                                emailContent = @"Your decision is in an incorrect format. Please reply to this email with one of the valid keywords or numeric type value.<br>";
                            }

                            foreach (string quest in questionsList.Keys)
                            {
                                // In normal mode each question gets its own line, such as "<br>Q1:
                                // ", followed by its accepted answers. Quick mode lists the
                                // keywords without the prefix or the brackets.
                                question = quest.Substring(0, quest.IndexOf("_"));

                                if (quickApprovalMode == "N")
                                {
                                    emailContent = emailContent + "<br>" + question + ": ";
                                }

                                //GET ALL POSSIBLE ANSWERS, SEPERATED BY COMMA
                                keywordsList = new Hashtable();
                                foreach (ContextParameter param in dalviVioContext)
                                {
                                    if (param.Name.Contains(question + "_KEYWORDS_") && !param.Name.Contains("_FIELDNAME"))
                                    {
                                        keywordsList.Add(param.Name, param.Value);
                                    }
                                }

                                // What is appended depends on how many keyword parameters the
                                // question has. None gives the free-form label. One adds the
                                // numeric label only when its value equals the bracketed 0-9 text
                                // plus a trailing space, and otherwise adds nothing. Two or more
                                // are joined with " or " or " ou ", e.g. "[Approve,Yes or
                                // Reject,No]", in Hashtable order.
                                switch (keywordsList.Keys.Count)
                                {
                                    case 0:
                                        if (approverUserIdentity.Language.Substring(0, 2).ToLower().Contains("fr"))
                                        {
                                            emailContent = emailContent + leftBracket + "réponse en forme libre" +
                                                rightBracket + " ";
                                        }
                                        else
                                        {
                                            emailContent = emailContent + leftBracket + "free form answer" +
                                                rightBracket + " ";
                                        }
                                        break;
                                    case (1):
                                        foreach (string keyw in keywordsList.Keys)
                                        {
                                            if (keywordsList[keyw].ToString() == leftBracket + "0-9" + rightBracket + " ")
                                            {
                                                if (approverUserIdentity.Language.Substring(0, 2).ToLower().Contains("fr"))
                                                {
                                                    emailContent = emailContent + leftBracket + "valeur numerique" +
                                                        rightBracket + " ";
                                                }
                                                else
                                                {
                                                    emailContent = emailContent + leftBracket + "numeric value" +
                                                        rightBracket + " ";
                                                }
                                            }
                                        }
                                        break;

                                    default:
                                        int i = 0;
                                        if (quickApprovalMode == "N")
                                        {
                                            emailContent += leftBracket;
                                        }

                                        foreach (string keyw in keywordsList.Keys)
                                        {
                                            if (i > 0)
                                            {
                                                if (approverUserIdentity.Language.Substring(0, 2).ToLower().Contains("fr"))
                                                {
                                                    emailContent += " ou ";
                                                }
                                                else
                                                {
                                                    emailContent += " or ";
                                                }
                                            }
                                            emailContent += keywordsList[keyw]?.ToString();
                                            i += 1;
                                        }

                                        if (quickApprovalMode == "N")
                                        {
                                            emailContent += rightBracket;
                                        }

                                        break;
                                }
                            }
                            // The reply is quoted under a separator line with CRLF turned into
                            // <br>; line breaks that are a lone LF are left as they are.
                            if (approverUserIdentity.Language.Substring(0, 2).ToLower().Contains("fr"))
                            {
                                emailContent = emailContent + "<br><br>-----Votre résponse était -----<br>" +
                                    originalEmailContent.Replace(CoreProcess.EmailNewLinePatternReplace, "<br>");
                            }
                            else
                            {
                                emailContent = emailContent + "<br><br>-----Your reply was-----<br>" +
                                    originalEmailContent.Replace(CoreProcess.EmailNewLinePatternReplace, "<br>");
                            }

                            // Wrapping the body in <html> makes the queued content a complete HTML
                            // document.
                            emailContent = "<html>" + emailContent + "</html>";


                            try
                            {
                                // The notification goes back to the person who replied, with the
                                // incoming subject and thread index. Queuing it counts as handling
                                // the mail, so the mail becomes deletable. A failure here records
                                // an error in the return text and keeps the mail.
                                NotificationStruct notification;
                                notification.SenderEmail = outgoingSenderEmail;
                                notification.SenderName = outgoingSenderName;
                                notification.RecipientEmail = emailSenderAddress;
                                notification.Subject = emailSubject;
                                notification.EmailContent = emailContent;
                                notification.ThreadIndex = emailThreadIndex;
                                notification.EmailAttachments = null;

                                NotificationEmailList.Add(notification);

                                CanDeleteEmail = true;
                            }
                            catch (Exception e)
                            {
                                Helper.WriteLog(appRootPath, "Error sending incorrect answer email notification.", logTraceLevel, e);

                                errorAlert = "Error sending incorrect answer email notification (Request #"
                                    + wfgenProcessId.ToString() + ": "
                                    + e.Message + ":" + e.StackTrace;
                                CanDeleteEmail = false;
                            }


                        }
                        else
                        {

                            // get userComment
                            //all result ok. 
                            //check comment
                            Hashtable commentList = new Hashtable();
                            // commentRequiredList holds result parameter names such as
                            // "Q1_RESULT_2, Q2_RESULT_1". It stays null when
                            // COMMENT_REQUIRED_RESULTS is absent, and then no comment is required.
                            string[] commentRequiredList = null;

                            foreach (DalviVio.My.Data.ContextParameter param in dalviVioContext)
                            {
                                // COMMENT_FIELDNAME only registers that the reply's comment is
                                // wanted. Its value names the form field that receives the comment
                                // later.
                                if (param.Name.Equals("COMMENT_FIELDNAME"))
                                {
                                    commentList.Add(param.Name, "");
                                    Helper.WriteLog(appRootPath, "field name holding the comment (" + param.Value +
                                        ") is specified in " + param.Name, logTraceLevel);
                                }
                                else if (param.Name.Equals("COMMENT_REQUIRED_RESULTS"))
                                {
                                    commentRequiredList = param.Value.ToString().Split(',');
                                    Helper.WriteLog(appRootPath, "Questions that require comment are specified: " + param.Value, logTraceLevel);
                                }
                            }

                            //now scan user entered comment
                            if (commentList.Count > 0)
                            {
                                if (quickApprovalMode == "Y")
                                {
                                    // Splitting CRLF text on CR leaves a leading LF on each
                                    // following line, which Trim removes. A body with only LF
                                    // breaks splits into one piece, so it is split on LF instead.
                                    string[] arrEmailLines = originalEmailContent.Split('\r');
                                    if (arrEmailLines.Length == 1)
                                    {
                                        // try again with different line break
                                        arrEmailLines = originalEmailContent.Split('\n');

                                    }

                                    string comments = "";

                                    int consecutiveEmptyLineCount = 0;
                                    for (int i = 1; i < arrEmailLines.Length; i++)
                                    {
                                        if (arrEmailLines[i].Trim() != string.Empty)
                                        {
                                            consecutiveEmptyLineCount = 0;
                                            comments = comments + arrEmailLines[i].Trim().Replace(
                                               "\"", "'") + CoreProcess.EmailNewLinePatternReplace;
                                        }
                                        else
                                        {
                                            consecutiveEmptyLineCount += 1;
                                        }
                                        //comments are assumed to be at the beginning of the email response
                                        //two consecutive empty lines will terminate the comment scanning
                                        if (consecutiveEmptyLineCount == 2)
                                        {
                                            break;
                                        }
                                    }

                                    userComment = comments;
                                }
                                else
                                {
                                    // Normal mode reads the first bracketed COMMENT value:
                                    // "Comment: [needs budget]" gives "needs budget", with its
                                    // case kept.
                                    firstWordRegex = new
                                    Regex("COMMENT" + "\\s?:?\\s?\\" + leftBracket + "([^\\" + rightBracket + "]*)\\" + rightBracket,
                                        RegexOptions.IgnoreCase);
                                    userComment = ((firstWordRegex.IsMatch(originalEmailContent)) ?
                                        firstWordRegex.Matches(originalEmailContent)[0].Groups[1].Value : string.Empty);
                                }

                                // commentList can only hold COMMENT_FIELDNAME, so when this block
                                // runs, a non-empty comment is stored for that form field.
                                if (userComment != string.Empty)
                                {
                                    Helper.WriteLog(appRootPath, "Reply COMMENT is : " + userComment, logTraceLevel);

                                    if (commentList.ContainsKey("COMMENT_FIELDNAME"))
                                    {
                                        commentList["COMMENT_FIELDNAME"] = userComment;
                                    }
                                }
                            }

                            //check the required results that need comments to be added
                            isAllCommentsFound = true;

                            Helper.WriteLog(appRootPath, "Checking required result....", logTraceLevel);

                            // For each answered question, every required result with the same
                            // prefix is looked up in the context. If the answer equals that
                            // result's value and no comment was given, the reply is refused.
                            // Example: Q1_RESULT_2 is REJECTED, the answer is REJECTED and the
                            // comment is empty.
                            foreach (string ansListKey in answerList.Keys)
                            {
                                string ansPrefix = ansListKey.Substring(0, ansListKey.IndexOf("_"));
                                Helper.WriteLog(appRootPath, "Scanning answer list: " + ansPrefix, logTraceLevel);

                                if (commentRequiredList != null)
                                {
                                    // Each entry is trimmed and must contain an underscore,
                                    // because its prefix is cut at the first one.
                                    foreach (string requiresCommentResult in commentRequiredList)
                                    {
                                        Helper.WriteLog(appRootPath, "Checking answer that requires comment: "
                                            + ansListKey + " / " + requiresCommentResult.Trim() + " / " + answerList[ansListKey].ToString(),
                                            logTraceLevel);

                                        //Find the result in the list of result requiring comment (e.g. "Q1_RESULT_2" != "Q1_KEYWORDS_OTHERS_2")
                                        if (requiresCommentResult.Trim().Substring(0, requiresCommentResult.Trim().IndexOf("_")) == ansPrefix)
                                        {
                                            // An entry that names a parameter absent from the
                                            // context is only logged and does not block the reply.
                                            if (dalviVioContext[requiresCommentResult.Trim()] != null)
                                            {
                                                if (answerList[ansListKey].ToString() == dalviVioContext[requiresCommentResult.Trim()].Value.ToString()
                                                    && userComment == string.Empty)
                                                {
                                                    isAllCommentsFound = false;
                                                }
                                            }
                                            else
                                            {
                                                Helper.WriteLog(appRootPath, "Answer that requires comment does not exist in WFG parameter: "
                                            + requiresCommentResult.Trim(), logTraceLevel);
                                            }
                                        }
                                    }
                                }
                            }

                            // A missing mandatory comment produces a reply that lists the keywords
                            // and asks for a comment. The reply is queued, the mail is marked
                            // deletable, the assignment reset is requested, and the action stays
                            // open.
                            if (!isAllCommentsFound)
                            {
                                //send "email response required comment"
                                tempTraceMsg = "The response for Request#" + wfgenProcessId.ToString() + " is missing a mandatory comment for answer (" + userDecision + "). An email has been sent;      ";
                                Helper.WriteLog(appRootPath, tempTraceMsg, logTraceLevel);

                                if (approverUserIdentity.Language.Substring(0, 2).ToLower().Contains("fr"))
                                {
                                    emailContent = @"Votre réponse a besoin d'un commentaire obligatoire (COMMENT), répondre avec un des mots-clés suivants aussi bien qu'un commentaire:<br>";
                                }
                                else
                                {
                                    emailContent = @"Your decision requires a mandatory COMMENT. Please reply to this email again with the valid keywords as well as a comment.<br>";
                                }

                                foreach (string quest in questionsList.Keys)
                                {
                                    question = quest.Substring(0, quest.IndexOf("_"));

                                    if (quickApprovalMode == "N")
                                    {
                                        // Unlike the incorrect-format reply, every keyword value
                                        // is listed here whatever the count. A free-form question
                                        // therefore shows empty brackets in normal mode.
                                        emailContent = emailContent + "<br>" + question + ": " + leftBracket;
                                    }

                                    //GET ALL POSSIBLE ANSWERS, SEPERATED BY COMMA
                                    keywordsList = new Hashtable();
                                    foreach (ContextParameter param in dalviVioContext)
                                    {
                                        if (param.Name.Contains(question + "_KEYWORDS_") && !param.Name.Contains("_FIELDNAME"))
                                        {
                                            keywordsList.Add(param.Name, param.Value);
                                        }
                                    }

                                    int i = 0;
                                    foreach (string keyw in keywordsList.Keys)
                                    {
                                        if (i > 0)
                                        {
                                            if (approverUserIdentity.Language.Substring(0, 2).ToLower().Contains("fr"))
                                            {
                                                emailContent += " ou ";
                                            }
                                            else
                                            {
                                                emailContent += " or ";
                                            }
                                        }
                                        emailContent += keywordsList[keyw]?.ToString();
                                        i += 1;
                                    }

                                    if (quickApprovalMode == "N")
                                    {
                                        emailContent = emailContent + rightBracket + "<br>";
                                    }
                                }

                                // Normal mode adds an empty "COMMENT: []" line for the approver to
                                // fill in; quick mode adds a plain "your comment" line.
                                if (approverUserIdentity.Language.Substring(0, 2).ToLower().Contains("fr"))
                                {
                                    if (quickApprovalMode == "N")
                                    {
                                        emailContent = emailContent + "<br>COMMENT: " + leftBracket + rightBracket + "&lt;&lt;===== mettre votre commentaire entre les parenthèses<br>";
                                    }
                                    else
                                    {
                                        emailContent += "<br>votre commentaire<br>";
                                    }
                                }
                                else
                                {
                                    if (quickApprovalMode == "N")
                                    {
                                        emailContent = emailContent + "<br>COMMENT: " + leftBracket + rightBracket + " &lt;&lt;===== put your comment inside the parentheses<br>";
                                    }
                                    else
                                    {
                                        emailContent += "<br>your comment<br>";
                                    }

                                }

                                if (approverUserIdentity.Language.Substring(0, 2).ToLower().Contains("fr"))
                                {
                                    emailContent = emailContent + "<br><br>-----Votre message-----<br>" +
                                        originalEmailContent.Replace(CoreProcess.EmailNewLinePatternReplace, "<br>");
                                }
                                else
                                {
                                    emailContent = emailContent + "<br><br>-----Your message-----<br>" +
                                        originalEmailContent.Replace(CoreProcess.EmailNewLinePatternReplace, "<br>");
                                }

                                emailContent = "<html>" + emailContent + "</html>";


                                // Unlike the incorrect-format reply, adding this notification is
                                // not wrapped in a try block.
                                NotificationStruct notification;
                                notification.SenderEmail = outgoingSenderEmail;
                                notification.SenderName = outgoingSenderName;
                                notification.RecipientEmail = emailSenderAddress;
                                notification.Subject = emailSubject;
                                notification.EmailContent = emailContent;
                                notification.ThreadIndex = emailThreadIndex;
                                notification.EmailAttachments = null;

                                NotificationEmailList.Add(notification);

                                CanDeleteEmail = true;
                                isAssignmentResetRequired = true;
                            }
                            else
                            {
                                // All answers and required comments are present. The values are
                                // now merged into the form data, the archive and the context
                                // before the close.
                                Helper.WriteLog(appRootPath, "preparing list of regular form data fields...", logTraceLevel);

                                //fill in the Content Parameter values that can be populated as form data as well
                                formDataUpdateValues = new Hashtable();
                                // Every ordinary parameter becomes a form field keyed by its own
                                // name. Excluded are file references and the control parameters:
                                // FORM_FIELDS_ entries, FORM_URL, FORM_ARCHIVE, question results
                                // and keywords, brackets, mode, the required-comment list and all
                                // *_FIELDNAME mappings.
                                foreach (ContextParameter param in dalviVioContext)
                                {
                                    if (!(param.Type == typeof(ContextFileReference)) &&
                                        !param.Name.StartsWith("FORM_FIELDS_") &&
                                        !param.Name.Equals("FORM_URL") &&
                                        !param.Name.Equals("FORM_ARCHIVE") &&
                                        !(param.Name.StartsWith("Q") && param.Name.Contains("_RESULT_")) &&
                                        !(param.Name.StartsWith("Q") && param.Name.Contains("_KEYWORDS_")) &&
                                        !param.Name.Contains("KEYWORDS_BRACKETS") &&
                                        !param.Name.Contains("QUICKAPPROVALMODE") &&
                                        !param.Name.Contains("COMMENT_REQUIRED_RESULTS") &&
                                        !param.Name.EndsWith("_FIELDNAME"))
                                    {
                                        if (param.Direction != ContextParameter.Directions.Out && param.Value != null)
                                        {
                                            if (param.Type == typeof(System.DateTime))
                                            {
                                                formDataUpdateValues.Add(param.Name, param.Value);
                                                Helper.WriteLog(appRootPath, "date time from context parameter : "
                                                    + formDataUpdateValues[param.Name], logTraceLevel, 4);
                                            }
                                            else if (param.Type == typeof(Double))
                                            {
                                                formDataUpdateValues.Add(param.Name, Convert.ToDouble(param.Value));
                                            }
                                            else
                                            {
                                                formDataUpdateValues.Add(param.Name, param.Value);
                                            }
                                            Helper.WriteLog(appRootPath, "adding formdata field (" + param.Name + ") : " + formDataUpdateValues[param.Name] + "  ", logTraceLevel, 4);
                                        }
                                        else
                                        {
                                            Helper.WriteLog(appRootPath, "adding formdata field only without data (" + param.Name + ")", logTraceLevel, 4);
                                            formDataUpdateValues.Add(param.Name, string.Empty);
                                        }
                                    }
                                }

                                Helper.WriteLog(appRootPath, "preparing mapping of *_FIELDNAME form data fields...", logTraceLevel);

                                //fill in the Content Parameter values (FORM DATA fields) that mapped to its value!
                                foreach (ContextParameter param in dalviVioContext)
                                {
                                    // Each *_FIELDNAME parameter's value names a form field. The
                                    // USER_* entries fill that field with the approver's title or
                                    // name parts, COMMENT_FIELDNAME fills it with the comment, and
                                    // the rest fill it with the answer stored under the same
                                    // parameter name; such answers exist only for
                                    // Qn_RETURN_FIELDNAME entries.
                                    if (!(param.Type == typeof(ContextFileReference)) && param.Name.EndsWith("_FIELDNAME"))
                                    {
                                        if (param.Name.Equals("USER_TITLE_FIELDNAME"))
                                        {
                                            if (formDataUpdateValues.ContainsKey(param.Value.ToString()))
                                            {
                                                formDataUpdateValues[param.Value] = userJobTitle;
                                                Helper.WriteLog(appRootPath, "updating formdata field (" + param.Value + ") for USER_TITLE: " + userJobTitle, logTraceLevel);
                                            }
                                            else
                                            {
                                                formDataUpdateValues.Add(param.Value.ToString(), userJobTitle);
                                                Helper.WriteLog(appRootPath, "adding formdata field (" + param.Value + ") for USER_TITLE: " + userJobTitle, logTraceLevel);
                                            }
                                        }
                                        else if (param.Name.Equals("USER_NAME_FIELDNAME"))
                                        {
                                            if (formDataUpdateValues.ContainsKey(param.Value.ToString()))
                                            {
                                                formDataUpdateValues[param.Value] = userName;
                                                Helper.WriteLog(appRootPath, "updating formdata field (" + param.Value + ") for USER_NAME: " + userName, logTraceLevel);
                                            }
                                            else
                                            {
                                                formDataUpdateValues.Add(param.Value.ToString(), userName);
                                                Helper.WriteLog(appRootPath, "adding formdata field (" + param.Value + ") for USER_NAME: " + userName, logTraceLevel);
                                            }
                                        }
                                        else if (param.Name.Equals("USER_FIRSTNAME_FIELDNAME"))
                                        {
                                            if (formDataUpdateValues.ContainsKey(param.Value.ToString()))
                                            {
                                                formDataUpdateValues[param.Value] = userFirstName;
                                                Helper.WriteLog(appRootPath, "updating formdata field (" + param.Value + ") for USER_FIRSTNAME: " + userFirstName, logTraceLevel);
                                            }
                                            else
                                            {
                                                formDataUpdateValues.Add(param.Value.ToString(), userFirstName);
                                                Helper.WriteLog(appRootPath, "adding formdata field (" + param.Value + ") for USER_FIRSTNAME: " + userFirstName, logTraceLevel);
                                            }
                                        }
                                        else if (param.Name.Equals("USER_LASTNAME_FIELDNAME"))
                                        {
                                            if (formDataUpdateValues.ContainsKey(param.Value.ToString()))
                                            {
                                                formDataUpdateValues[param.Value] = userLastName;
                                                Helper.WriteLog(appRootPath, "updating formdata field (" + param.Value + ") for USER_LASTNAME: " + userLastName, logTraceLevel);
                                            }
                                            else
                                            {
                                                formDataUpdateValues.Add(param.Value.ToString(), userLastName);
                                                Helper.WriteLog(appRootPath, "adding formdata field (" + param.Value + ") for USER_LASTNAME: " + userLastName, logTraceLevel);
                                            }
                                        }
                                        else if (param.Name.Equals("COMMENT_FIELDNAME"))
                                        {
                                            if (formDataUpdateValues.ContainsKey(param.Value.ToString()))
                                            {
                                                // commentList holds this key because the earlier
                                                // loop added it for the same COMMENT_FIELDNAME
                                                // parameter. If no comment was found, its value is
                                                // an empty string.
                                                formDataUpdateValues[param.Value] = commentList[param.Name].ToString();
                                                Helper.WriteLog(appRootPath, "updating formdata field (" + param.Value + ") for comment: " + commentList[param.Name], logTraceLevel);
                                            }
                                            else
                                            {
                                                formDataUpdateValues.Add(param.Value.ToString(), commentList[param.Name].ToString());
                                                Helper.WriteLog(appRootPath, "adding formdata field (" + param.Value + ") for comment: " + commentList[param.Name], logTraceLevel);
                                            }
                                        }
                                        else if (param.Name.EndsWith("_FIELDNAME"))
                                        {
                                            //update the field name (based on context parameter mapping) with the new values
                                            if (formDataUpdateValues.ContainsKey(param.Value) && answerList.ContainsKey(param.Name) && answerList[param.Name] != null)
                                            {
                                                formDataUpdateValues[param.Value] = answerList[param.Name].ToString();
                                                Helper.WriteLog(appRootPath, "getting value (" + answerList[param.Name] + ") from " + param.Name + " for formdata field " + param.Value, logTraceLevel, 4);

                                            }
                                            Helper.WriteLog(appRootPath, "writing formdata field " + param.Value + " : " + formDataUpdateValues[param.Value], logTraceLevel);
                                        }
                                    }
                                }

                                foreach (ContextParameter param in dalviVioContext)
                                {

                                    // Form values are copied back into non-file context parameters
                                    // whose names are form fields. Out parameters are always set,
                                    // InOut parameters only when the text differs or the value is
                                    // null, and In parameters never.
                                    if ((param.Type == typeof(ContextFileReference)) == false &&
                                        param.Direction != ContextParameter.Directions.In && formDataUpdateValues.ContainsKey(param.Name))
                                    {
                                        Helper.WriteLog(appRootPath, "comparing context parameter value to formDataUpdateValues[" + param.Name + "]...", logTraceLevel, 4);

                                        if (param.Value != null)
                                        {
                                            Helper.WriteLog(appRootPath, param.Name + ": " + param.Value + " / " + formDataUpdateValues[param.Name], logTraceLevel, 4);

                                        }

                                        bool needToUpdate = false;

                                        switch (param.Direction)
                                        {
                                            case ContextParameter.Directions.InOut:
                                                if (param.Value == null ||
                                                    formDataUpdateValues[param.Name].ToString() != param.Value.ToString())
                                                {
                                                    Helper.WriteLog(appRootPath, "updating context OUT parameter " + param.Name + " with value " + formDataUpdateValues[param.Name].ToString(), logTraceLevel, 4);
                                                    needToUpdate = true;
                                                }
                                                break;
                                            case ContextParameter.Directions.Out:
                                                Helper.WriteLog(appRootPath, "setting context OUT parameter " + param.Name + " with value " + formDataUpdateValues[param.Name].ToString(), logTraceLevel, 4);
                                                needToUpdate = true;
                                                break;
                                            default:
                                                break;
                                        }

                                        if (needToUpdate)
                                        {
                                            Helper.WriteLog(appRootPath, "context OUT parameter " + param.Name + " type is " + param.Type.FullName, logTraceLevel, 4);

                                            // Only String, Double and DateTime parameters are
                                            // converted; other types keep their value even when an
                                            // update is flagged. A Double that fails to parse
                                            // becomes 0.
                                            if (param.Type == typeof(String))
                                            {
                                                param.Value = formDataUpdateValues[param.Name].ToString();
                                            }
                                            else if (param.Type == typeof(Double))
                                            {
                                                Double tmpValue; Double.TryParse(formDataUpdateValues[param.Name].ToString(), out tmpValue);
                                                param.Value = tmpValue;

                                            }
                                            else if (param.Type == typeof(System.DateTime))
                                            {
                                                System.DateTime tmpValue;
                                                // A failed TryParse yields DateTime.MinValue
                                                // (1/1/0001), the value this check rejects, so an
                                                // unparsable date leaves the parameter unchanged.
                                                System.DateTime.TryParse(formDataUpdateValues[param.Name].ToString(), out tmpValue);

                                                // a value like "01/01/0001 12:00:00 AM" will be saved as "NULL" regardless what was typed by the user in the form
                                                if (tmpValue != new DateTime(1, 1, 1))
                                                {
                                                    param.Value = tmpValue;
                                                }
                                                else
                                                {
                                                    Helper.WriteLog(appRootPath, "Form data has no valid date time value to be set to OUT parameter: ", logTraceLevel, 4);
                                                }
                                            }
                                        }
                                    }
                                }

                                //lastly, update the form data
                                dalviVioContext.Update();

                                // The FORM_DATA file reference is replaced by a temp XML copy that
                                // holds the merged values. If no copy is produced, the form data
                                // is marked locked: the archive update and the close are skipped
                                // and a reset is requested.
                                foreach (ContextParameter param in dalviVioContext)
                                {
                                    if (param.Name.Equals("FORM_DATA") && param.Type == typeof(ContextFileReference))
                                    {
                                        ContextFileReference formDataFile =
                                            (ContextFileReference)param.Value;


                                        if (formDataFile.Path != null)
                                        {
                                            Helper.WriteLog(appRootPath, ">> last form data >>" + formDataFile.Path, logTraceLevel, 4);

                                            wfgFormDataPath = formDataFile.Path;

                                            // The extension runs from the last dot, e.g. ".xml".
                                            // CreateTempFormDataFile returns an empty path for
                                            // anything but .xml, so other form types always end in
                                            // the failure branch below.
                                            wfgFormDataExtension = formDataFile.Path.Substring(formDataFile.Path.LastIndexOf("."));
                                            Helper.WriteLog(appRootPath, "Form type:" + wfgFormDataExtension, logTraceLevel);

                                            wfgLastFormDataFolderPath = (string)CreateTempFormDataFile(
                                                formDataFile.Path, formDataUpdateValues, wfgFormDataExtension);
                                            Helper.WriteLog(appRootPath, "Updating FORM_DATA, reference: " + wfgLastFormDataFolderPath, logTraceLevel, 4);

                                            if (wfgLastFormDataFolderPath.Trim() != string.Empty)
                                            {

                                                FileInfo fi = new FileInfo(wfgLastFormDataFolderPath);
                                                if (fi.Exists == true)
                                                {
                                                    // "form953.tmp.xml" is registered under the name
                                                    // "form953.xml", while Path still points at the .tmp
                                                    // file that the final sweep deletes after the close.
                                                    formDataFile.Name = fi.Name.Replace(".tmp", "");
                                                    formDataFile.Size = fi.Length;
                                                    formDataFile.Path = fi.FullName;
                                                    formDataFile.OriginalPath = fi.FullName;
                                                    formDataFile.DateLastModified = fi.LastWriteTimeUtc;
                                                    formDataFile.ContentType = "application/xml";

                                                    param.Value = formDataFile;
                                                    dalviVioContext.Update();

                                                    isLockedFormData = false;
                                                    break;
                                                }
                                                else
                                                {
                                                    Helper.WriteLog(appRootPath, "FORM_DATA path for update does not exist", logTraceLevel);
                                                    isLockedFormData = true;
                                                    CanDeleteEmail = true;
                                                    isAssignmentResetRequired = true;
                                                    break;
                                                }

                                            }
                                            else
                                            {
                                                Helper.WriteLog(appRootPath, "Cannot generating FORM_DATA for update. Request ", logTraceLevel);
                                                isLockedFormData = true;
                                                CanDeleteEmail = true;
                                                isAssignmentResetRequired = true;
                                                break;
                                            }

                                        }
                                    }
                                }

                                // The HTML archive is rebuilt only for XML form data that was
                                // updated successfully. Every outcome breaks out of the loop after
                                // the first FORM_ARCHIVE parameter.
                                foreach (ContextParameter param in dalviVioContext)
                                {
                                    if (param.Name.Equals("FORM_ARCHIVE"))
                                    {
                                        Helper.WriteLog(appRootPath, "parameter FORM_ARCHIVE exists, FormData lock is " + isLockedFormData, logTraceLevel, 4);
                                        if (isLockedFormData == false)
                                        {
                                            if (wfgFormDataExtension == ".xml"
                                                && wfgFormDataPath != "")
                                            {
                                                // The folder passed on is the form data path cut to
                                                // end ten characters before its last backslash.
                                                string tempFormPath = wfgFormDataPath.Substring(0, wfgFormDataPath.LastIndexOf("\\") - 10);
                                                updatedArchiveFolderPath = EngineFacade.PrepareLastFormArchiveFilePath(wfgenProcessId, tempFormPath, tmpFileLocation);
                                                Helper.WriteLog(appRootPath, "updated form archive file path: " + updatedArchiveFolderPath, logTraceLevel, 4);

                                                // An empty result only logs and leaves FORM_ARCHIVE
                                                // as it was; the close still happens.
                                                updatedArchiveFolderPath = (string)CreateTempWebArchiveFile(updatedArchiveFolderPath, formDataUpdateValues, approverUserIdentity);
                                                if (updatedArchiveFolderPath != string.Empty)
                                                {
                                                    // The parameter is switched to a text/html file
                                                    // reference that points at the new temp archive.
                                                    param.Type = typeof(ContextFileReference);

                                                    ContextFileReference formArchiveFile = new ContextFileReference();
                                                    FileInfo fi = new FileInfo(updatedArchiveFolderPath);
                                                    formArchiveFile.Name = fi.Name;
                                                    formArchiveFile.Size = fi.Length;
                                                    formArchiveFile.OriginalPath = fi.FullName;
                                                    formArchiveFile.DateLastModified = fi.LastWriteTimeUtc;
                                                    formArchiveFile.ContentType = "text/html";
                                                    formArchiveFile.Path = fi.FullName;

                                                    param.Value = formArchiveFile;

                                                    dalviVioContext.Update();

                                                    Helper.WriteLog(appRootPath, ">> temp archive file created for update >>" + updatedArchiveFolderPath, logTraceLevel, 4);
                                                    break;
                                                }
                                                else
                                                {
                                                    Helper.WriteLog(appRootPath, "Cannot updating FORM_ARCHIVE, temp archive file not available.", logTraceLevel);
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                Helper.WriteLog(appRootPath, "WFG form data path not found", logTraceLevel);
                                                break;
                                            }

                                        }
                                    }
                                }

                                if (!isLockedFormData)
                                {

                                    Helper.WriteLog(appRootPath, "Re-copy INOUT file parameters before sending back the context to DalviVio", logTraceLevel);
                                    //do not lose INOUT parameter file context after save
                                    foreach (ContextParameter param in dalviVioContext)
                                    {
                                        // Each InOut file parameter other than FORM_DATA and
                                        // FORM_ARCHIVE is copied into the temp folder and
                                        // re-pointed at the copy before the close.
                                        // "C:\docs\plan.pdf" at 9:05:03 becomes tmpFileLocation +
                                        // "plan953.tmp.pdf", and the ".tmp" part lets the final
                                        // sweep remove it.
                                        if (param.Direction == ContextParameter.Directions.InOut && param.Name != "FORM_DATA" && param.Name != "FORM_ARCHIVE")
                                        {
                                            if ((param.Type == typeof(ContextFileReference)) == true)
                                            {
                                                ContextFileReference sourceFile = (ContextFileReference)param.Value;

                                                if (sourceFile.Path != null)
                                                {
                                                    Helper.WriteLog(appRootPath, ">> INOUT parameter file path >>"
                                                        + sourceFile.Path, logTraceLevel, 4);

                                                    string strTempFileCopyFullPath = null;

                                                    try
                                                    {

                                                        strTempFileCopyFullPath = tmpFileLocation +
                                                            System.IO.Path.GetFileNameWithoutExtension(sourceFile.Path) +
                                                            DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + ".tmp"
                                                            + System.IO.Path.GetExtension(sourceFile.Path);

                                                        System.IO.File.Copy(sourceFile.Path, strTempFileCopyFullPath);

                                                        Helper.WriteLog(appRootPath, "Created temporary INOUT parameter file: "
                                                                     + strTempFileCopyFullPath, logTraceLevel, 4);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Helper.WriteLog(appRootPath, "Error writing the temporary INOUT parameter file: "
                                                                     + strTempFileCopyFullPath, logTraceLevel, ex);
                                                    }

                                                    if (strTempFileCopyFullPath != null)
                                                    {
                                                        FileInfo fi = new FileInfo(strTempFileCopyFullPath);
                                                        if (fi.Exists == true)
                                                        {
                                                            sourceFile.Size = fi.Length;
                                                            sourceFile.Path = fi.FullName;
                                                            sourceFile.OriginalPath = fi.FullName;
                                                            sourceFile.DateLastModified = fi.LastWriteTimeUtc;
                                                            param.Value = sourceFile;

                                                            dalviVioContext.Update();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    Helper.WriteLog(appRootPath, "try closing the action...", logTraceLevel);
                                    try
                                    {
                                        // CloseWfgAction returns an empty string when the reply is
                                        // accepted. Any other text, or an exception, keeps the
                                        // mail and requests a reset.
                                        wfgResponse = EngineFacade.CloseWfgAction(emailThreadIndex, dalviVioContext, approverUserIdentity, manager);

                                        if (wfgResponse != string.Empty)
                                        {
                                            Helper.WriteLog(appRootPath, "Error: remote reply for action (Req#:" + wfgenProcessId.ToString() + ") cannot be accepted. WFG Response: " + wfgResponse, logTraceLevel);
                                            CanDeleteEmail = false;
                                            isAssignmentResetRequired = true;
                                        }
                                        else
                                        {
                                            tempTraceMsg = "The action for Request#" + wfgenProcessId.ToString() + " has been closed";
                                            Helper.WriteLog(appRootPath, tempTraceMsg, logTraceLevel);
                                            CanDeleteEmail = true;
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        Helper.WriteLog(appRootPath, "Error calling DalviVioRuntimeService for closing action: " + ee.Message, logTraceLevel);
                                        CanDeleteEmail = false;
                                        isAssignmentResetRequired = true;
                                    }


                                }
                                else
                                {
                                    // Locked or missing form data leaves the action open and
                                    // requests the assignment reset.
                                    Helper.WriteLog(appRootPath, "FORM_DATA file for REQ# " + wfgenProcessId.ToString() + " is not available.", logTraceLevel);
                                    isAssignmentResetRequired = true;
                                }
                            }

                        }
                    }
                    else
                    {
                        Helper.WriteLog(appRootPath,"No question found in the action parameter. Please check Remote Approval action parameter, probably missing Q1_RETURN parameter. "
                            ,logTraceLevel);
                        CanDeleteEmail = true;
                        isAssignmentResetRequired = true;
                    }
                    // Close DalviVio Connection
                    dalviVioContext.Dispose();
                    Helper.WriteLog(appRootPath, "Closing DalviVio connection...", logTraceLevel);
                }
            }
            else
            {
                CanDeleteEmail = true;
                Helper.WriteLog(appRootPath, "Invalid email : unable to obtain Request Id and Action ID; email has been removed from mailbox", logTraceLevel);
            }

            // Any context loaded during this call is disposed here, before the assignment reset
            // and the file cleanup.
            if ((dalviVioContext != null))
            {
                Helper.WriteLog(appRootPath, "disposing dalvivio context...", logTraceLevel, 4);
                dalviVioContext.Dispose();

            }

            // The assignment is cancelled only when some branch asked for a reset and the action
            // had no assignee (ID 0) at the time the context was loaded. A failed cancel is logged
            // and does not change the result.
            if (isAssignmentResetRequired == true && isAssignmemntResetRequired == true)
            {
                //must reset assignment
                try
                {
                    EngineFacade.CancelAssignment(wfgenProcessId, wfgenActivityId, manager, approverUserIdentity);
                    Helper.WriteLog(appRootPath, "Cancelling action assignment.", logTraceLevel);
                }
                catch (Exception ex)
                {
                    Helper.WriteLog(appRootPath, "Could not cancel action assignment.", logTraceLevel);
                    Helper.WriteLog(appRootPath, "With message: " + ex.Message, logTraceLevel, 4);
                }
            }

            try
            {
                // The temp form data and archive files are deleted first, then every file in the
                // temp folder whose name contains ".tmp", including the INOUT copies. Any failure
                // stops the sweep and is only logged.
                if (wfgLastFormDataFolderPath != "")
                {
                    System.IO.File.Delete(wfgLastFormDataFolderPath);
                }
                if (updatedArchiveFolderPath != "")
                {
                    System.IO.File.Delete(updatedArchiveFolderPath);
                }
                //clean up temp folder
                DirectoryInfo di = new DirectoryInfo(tmpFileLocation);

                FileInfo[] files = di.GetFiles();
                foreach (FileInfo file in files)
                {
                    if (file.Name.Contains(".tmp"))
                        file.Delete();
                }
            }
            catch
            {
                Helper.WriteLog(appRootPath, "Could not delete temporary files at : " + tmpFileLocation, logTraceLevel);
            }

            // Empty on the usual paths. The only other return is the missing-action message
            // returned earlier.
            return errorAlert;
        }

        /// <summary>
        /// Writes a copy of an XML form data file with updated values into the temp folder and
        /// returns its path. It returns an empty string when the extension is not .xml, the file is
        /// missing, Table1 is absent or has no rows, or writing fails. Only row 0 of Table1 is
        /// changed, and errors from ReadXml reach the caller.
        /// </summary>
        private static string CreateTempFormDataFile(
            string formDataFullPath, Hashtable formDataValues, string formDataFileExtension)
        {
            string formFile = "";
            if (formDataFileExtension.ToLower() != ".xml")
                return formFile;

            if (File.Exists(formDataFullPath))
            {
                DataSet tempDataSet = new DataSet();
                tempDataSet.ReadXml(formDataFullPath);
                if (!tempDataSet.Tables.Contains("Table1"))
                {
                    Helper.WriteLog(appRootPath, "error Table1 was not found in form data. Skipping form data update", logTraceLevel);
                    return formFile;
                }
                if (tempDataSet.Tables["Table1"].Rows.Count == 0)
                {
                    Helper.WriteLog(appRootPath, "error No rows were found in Table1. Skipping form data update", logTraceLevel);
                    return formFile;
                }

                foreach (string param in formDataValues.Keys)
                {
                    // Null and empty values are skipped, so fields that received an empty string
                    // keep their existing form data.
                    if (formDataValues[param] != null && formDataValues[param].ToString() != string.Empty)
                    {
                        if (!tempDataSet.Tables["Table1"].Columns.Contains(param))
                        {
                            // Columns added this way hold strings, so only columns that already
                            // exist as DateTime get a parsed date. An unparsable date is logged
                            // and skipped.
                            tempDataSet.Tables["Table1"].Columns.Add(param);
                        }
                        if (tempDataSet.Tables["Table1"].Columns[param].DataType.ToString() == "System.DateTime")
                        {
                            try
                            {
                                DateTime tempDate = DateTime.Parse(formDataValues[param].ToString());
                                tempDataSet.Tables["Table1"].Rows[0][param] = tempDate;
                            }
                            catch
                            {
                                Helper.WriteLog(appRootPath, "Invalid date/time value is found for : [" + param + "] value [" + formDataValues[param] + "] , no value will be added to formdata", logTraceLevel);
                            }
                        }
                        else
                        {
                            tempDataSet.Tables["Table1"].Rows[0][param] = formDataValues[param].ToString();
                        }
                    }
                }

                string fileName = "";
                try
                {
                    // The name is the temp folder plus the original file name with hour, minute
                    // and second inserted and ".tmp" added: "\form.xml" at 9:05:03 becomes
                    // "\form953.tmp.xml". The parts are not zero-padded. WriteSchema keeps the
                    // column types in the output.
                    fileName = tmpFileLocation + formDataFullPath.Substring(formDataFullPath.LastIndexOf('\\'));
                    fileName = fileName.Replace(".xml", DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + ".xml");
                    fileName = fileName.Replace(".xml", ".tmp.xml");
                    tempDataSet.WriteXml(fileName, XmlWriteMode.WriteSchema);
                    formFile = fileName;
                }
                catch (Exception e)
                {
                    Helper.WriteLog(appRootPath, "error writing tmp formdata : " + fileName, logTraceLevel, e);
                }
            }
            else
            {
                Helper.WriteLog(appRootPath, "error formdata does not exist : " + formDataFullPath, logTraceLevel);
            }
            return formFile;
        }
        /// <summary>
        /// write new temporary archive file containing the updated archive
        /// </summary>
        private static string CreateTempWebArchiveFile(
            string formDataFullPath, Hashtable formDataValues, WorkflowUserIdentity approverUserIdentity)
        {

            // Reads an HTML archive and splits it into markup and script at the archive script
            // marker or at the first field script. For each non-empty form value it replaces or
            // appends a script block, then writes the result to a new temp file. It deletes the
            // input file and returns the new path, or an empty string on any exception.
            string formFile = "";

            try
            {
                if (formDataFullPath != "" && File.Exists(formDataFullPath))
                {
                    Helper.WriteLog(appRootPath, "Writing archive value to archive file...", logTraceLevel);

                    // The archive is read and later written as UTF-8.
                    string archiveScripts = System.IO.File.ReadAllText(formDataFullPath, Encoding.UTF8);

                    string html, script;

                    int startIndex = archiveScripts.IndexOf("//---- form archive scripts -------");
                    int tempStartIndex = archiveScripts.IndexOf("var objFormElement");
                    // A marker found at position 0 counts as absent. If neither marker is found, a
                    // new script block is opened after the whole document, and the closing tag
                    // added at the end completes it.
                    if (startIndex > 0)
                    {
                        html = archiveScripts.Substring(0, startIndex);

                        script = archiveScripts.Substring(startIndex);
                        // The script part stops before the last </script>; that tag is added back
                        // once, after all fields are processed.
                        script = script.Substring(0, script.LastIndexOf("</script>"));
                    }
                    else if (tempStartIndex > 0)
                    {
                        html = archiveScripts.Substring(0, tempStartIndex);

                        script = archiveScripts.Substring(tempStartIndex);
                        script = script.Substring(0, script.LastIndexOf("</script>"));
                    }
                    else
                    {
                        html = archiveScripts + "<script language=\"javascript\" type=\"text/javascript\">\n";
                        html += "   //---- form archive scripts -------\n";

                        script = "";
                    }

                    foreach (string param in formDataValues.Keys)
                    {
                        string fieldValue = formDataValues[param].ToString();

                        // The field's tag is found by the exact text <input name="x" or <span
                        // id="x". Only then are its FieldDataType and FieldFormat attributes read,
                        // case-insensitively.
                        int strFieldIndex = archiveScripts.IndexOf("<input name=\"" + param + "\"");

                        if (strFieldIndex <= 0)
                            strFieldIndex = archiveScripts.IndexOf("<span id=\"" + param + "\"");

                        if (strFieldIndex > 0)
                        {
                            Helper.WriteLog(appRootPath, "field (" + param + ") found in the archive htm file", logTraceLevel, 4);

                            string inputSpanField = archiveScripts.Substring(strFieldIndex);
                            inputSpanField = inputSpanField.Substring(0,
                                inputSpanField.IndexOf(">") + 1);

                            int fieldDataTypeIndx = inputSpanField.ToLower().IndexOf("fielddatatype");
                            int fieldFormatIndx = inputSpanField.ToLower().IndexOf("fieldformat");

                            if (fieldDataTypeIndx >= 0)
                            {
                                // The data type is the text between the first pair of quotes after
                                // the attribute name, so FieldDataType="DateTime" yields DateTime.
                                string fdataType = inputSpanField.Substring(fieldDataTypeIndx);
                                fdataType = fdataType.Substring(fdataType.IndexOf("\"") + 1);
                                fdataType = fdataType.Substring(0, fdataType.IndexOf("\""));
                                Helper.WriteLog(appRootPath, "FieldDataType specified in the html tag as " + fdataType, logTraceLevel, 4);

                                if (fdataType.ToLower() == "datetime" || fdataType.ToLower() == "date")
                                {
                                    Helper.WriteLog(appRootPath, "FieldDataType is " + fdataType, logTraceLevel, 4);

                                    CultureInfo cultInfo = new CultureInfo(approverUserIdentity.Language);

                                    string fFormat;
                                    if (fieldFormatIndx >= 0)
                                    {
                                        Helper.WriteLog(appRootPath, "FieldFormat is specified for field " + param, logTraceLevel, 4);
                                        // FieldFormat="{0:yyyy-MM-dd}" is reduced to yyyy-MM-dd:
                                        // the text is cut from the first { through the first },
                                        // which must have a character after it, and then quotes,
                                        // braces and "0:" are removed. A malformed or empty result
                                        // falls back to the short date pattern d.
                                        fFormat = inputSpanField.Substring(fieldFormatIndx);
                                        if (fFormat.IndexOf("{") >= 0)
                                            fFormat = fFormat.Substring(fFormat.IndexOf("{"));
                                        else
                                        {
                                            Helper.WriteLog(appRootPath, "fieldFormat does not have proper structure with {} :" + fFormat + ", no field format will be applied", logTraceLevel, 4);
                                            fFormat = "";
                                        }
                                        if (fFormat.IndexOf("}") >= 0 && fFormat.Length - 1 >= fFormat.IndexOf("}") + 1)
                                        {
                                            fFormat = fFormat.Substring(0, fFormat.IndexOf("}") + 1);
                                        }
                                        else
                                        {
                                            Helper.WriteLog(appRootPath, "fieldFormat does not have proper structure with {} :" + fFormat + ", no field format will be applied", logTraceLevel, 4);
                                            fFormat = "";
                                        }
                                        fFormat = fFormat.Replace("\"", "");
                                        Helper.WriteLog(appRootPath, "fieldFormat String " + fFormat, logTraceLevel, 4);
                                        fFormat = fFormat.Replace("{", "").Replace("}", "").Replace("0:", "");
                                        if (fFormat == "")
                                        {
                                            Helper.WriteLog(appRootPath, "fieldFormat String defaulted to 'd'", logTraceLevel, 4);
                                            fFormat = "d";
                                        }
                                    }
                                    else
                                    {
                                        fFormat = "d";
                                    }
                                    Helper.WriteLog(appRootPath, "FieldFormat is " + fFormat, logTraceLevel, 4);
                                    try
                                    {
                                        // The stored value is converted to the approver's time
                                        // zone and formatted in the approver's culture; on failure
                                        // the unformatted value is kept. A language that
                                        // CultureInfo rejects throws earlier, outside this try,
                                        // and the outer catch then returns an empty path.
                                        fieldValue = TimeZoneInformation.ToLocalTime(TimeZoneInformation.GetTimeZone(approverUserIdentity.TimeZoneId), Convert.ToDateTime(fieldValue)).ToString(fFormat, cultInfo.DateTimeFormat);
                                        Helper.WriteLog(appRootPath, "Formatted date for archive is " + fieldValue, logTraceLevel, 4);
                                    }
                                    catch (Exception e)
                                    {
                                        Helper.WriteLog(appRootPath, "Error formatting date time value " + fieldValue, logTraceLevel, 4, e);
                                    }
                                }

                            }



                        }

                        // Only non-empty values get a script block. Fields without a matching tag
                        // in the HTML still get one, but with the unformatted value.
                        StringBuilder scriptCode = new StringBuilder();
                        string sfirstHalf = "";
                        string slastHalf = "";
                        if (formDataValues[param] != null &&
                            !(formDataValues[param].Equals(string.Empty)))
                        {
                            // An existing block for the field is found by its exact getElementById
                            // line. The block runs until the next such line or the end of the
                            // script, and it is replaced. A block at position 0 is not found, so a
                            // new one is appended instead.
                            int strHTMLFieldIndex = script.IndexOf("var objFormElement = " +
                                "document.getElementById(\"" + EncodeJsString(param) + "\");");
                            if (strHTMLFieldIndex > 0 && script != string.Empty)
                            {
                                //archive contains the script
                                sfirstHalf = script.Substring(0, strHTMLFieldIndex);

                                scriptCode.Append(script.Substring(strHTMLFieldIndex));
                                // The search skips the first character, so the field's own opening
                                // line is not found again.
                                int strSecondHalfIndex = scriptCode.ToString().Substring(1).IndexOf(
                                    "var objFormElement = document.getElementById");
                                // no other field's script follows: the field's script runs to the end
                                if (strSecondHalfIndex < 0)
                                {
                                    strSecondHalfIndex = scriptCode.Length;
                                }
                                {
                                    slastHalf = scriptCode.ToString().Substring(strSecondHalfIndex);

                                    scriptCode = new StringBuilder();

                                    scriptCode.Append("   var objFormElement = " +
                                            "document.getElementById(\"" + EncodeJsString(param) + "\"); \n");

                                    scriptCode.Append("   if (objFormElement != null && typeof objFormElement != \"undefined\")\n   {\n");

                                    scriptCode.Append("       if (objFormElement.nodeName === \"SPAN\")\n");
                                    scriptCode.Append("       {\n");
                                    // Spans get the HTML-encoded formatted value and text boxes
                                    // the formatted value. Dropdown options and radio buttons are
                                    // matched against the raw stored value, so a date is shown
                                    // formatted but option values are compared unformatted.
                                    scriptCode.Append("           objFormElement.innerHTML = \"" + EncodeJsString(System.Net.WebUtility.HtmlEncode(fieldValue)) + "\";\n");
                                    scriptCode.Append("       }\n");
                                    scriptCode.Append("       else if (objFormElement.value != null)\n");
                                    scriptCode.Append("       {\n");

                                    scriptCode.Append("          if (!isNaN(objFormElement.selectedIndex)) \n");
                                    scriptCode.Append("           {   // dropdown list ---- \n");
                                    scriptCode.Append("               for (var i=0; i<objFormElement.options.length; i++) \n");
                                    scriptCode.Append("               {   if (objFormElement.options[i].value == \"" + EncodeJsString(formDataValues[param].ToString()) + "\") \n");
                                    scriptCode.Append("                   {    objFormElement.selectedIndex = i;  break;   } \n");
                                    scriptCode.Append("               }\n");
                                    scriptCode.Append("           }\n");
                                    scriptCode.Append("           else // textbox value ----\n");
                                    scriptCode.Append("           {   objFormElement.value = \"" + EncodeJsString(fieldValue) + "\"; }\n");

                                    scriptCode.Append("       }\n");
                                    scriptCode.Append("       else  \n");
                                    scriptCode.Append("       {   // radio box --------- \n");
                                    scriptCode.Append("           var objRadioElement = document.getElementsByName(\"" + EncodeJsString(param) + "\"); \n");
                                    scriptCode.Append("           if (objRadioElement.length > 1)\n");
                                    scriptCode.Append("               for (var i=0; i<objRadioElement.length; i++) \n");
                                    scriptCode.Append("               {   if (objRadioElement[i].value == \"" + EncodeJsString(formDataValues[param].ToString()) + "\") \n");
                                    scriptCode.Append("                   {    objRadioElement[i].checked = true;  break;  }\n");
                                    scriptCode.Append("               }\n");
                                    scriptCode.Append("       }\n");
                                    scriptCode.Append("   }\n\n\n");

                                    script = sfirstHalf + scriptCode?.ToString() + slastHalf;
                                }
                            }
                            else
                            {
                                //archive does not have the script, let's add it
                                script = script + "   var objFormElement = document.getElementById(\"" + EncodeJsString(param) + "\"); \n";

                                script += "   if (objFormElement != null && typeof objFormElement != \"undefined\")\n   {\n";
                                script += "       if (objFormElement.nodeName === \"SPAN\")\n";
                                script += "       {\n";
                                script = script + "           objFormElement.innerHTML = \"" + EncodeJsString(System.Net.WebUtility.HtmlEncode(fieldValue)) + "\";\n";
                                script += "       }\n";
                                script += "       else if (objFormElement.value != null)\n";
                                script += "       {\n";

                                script += "           // dropdown list --------- \n";
                                script += "           if (!isNaN(objFormElement.selectedIndex)) \n";
                                script += "           {\n";
                                script += "               for (var i=0; i<objFormElement.options.length; i++) \n";
                                script = script + "               {   if (objFormElement.options[i].value == \"" + EncodeJsString(formDataValues[param].ToString()) + "\") \n";
                                script += "                       objFormElement.selectedIndex = i; \n";
                                script += "               }\n";
                                script += "           }\n";
                                script += "           else // textbox value ----\n";
                                script = script + "           {   objFormElement.value = \"" + EncodeJsString(fieldValue) + "\"; }\n";

                                script += "       }\n";
                                script += "       else  \n";
                                script += "       {   // radio box --------- \n";
                                script = script + "           var objRadioElement = document.getElementsByName(\"" + EncodeJsString(param) + "\"); \n";
                                script += "           if (objRadioElement.length > 1)\n";
                                script += "               for (var i=0; i<objRadioElement.length; i++) \n";
                                script = script + "               {   if (objRadioElement[i].value == \"" + EncodeJsString(formDataValues[param].ToString()) + "\") \n";
                                script += "                       objRadioElement[i].checked = true; \n";
                                script += "               }\n";
                                script += "       }\n";
                                script += "   }\n\n\n";
                            }
                        }
                    } //loop - field param keys
                    // The markup, the edited script and a single closing </script> make up the new
                    // document.
                    archiveScripts = html + script;

                    archiveScripts += "\n</script>\n";

                    Helper.WriteLog(appRootPath, "tmpFileLocation =" + tmpFileLocation, logTraceLevel, 4);
                    Helper.WriteLog(appRootPath, "FormDataFullPath =" + formDataFullPath, logTraceLevel, 4);
                    // With "\form.htm" at 9:05:03, the new file is "form953.htm" in the temp
                    // folder. It has no ".tmp" part, so ProcessEmailResponse removes it by its
                    // path, not through the sweep.
                    string fileName = tmpFileLocation + formDataFullPath.Substring(formDataFullPath.LastIndexOf('\\'));
                    fileName = fileName.Replace(".htm", DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + ".htm");
                    System.IO.File.WriteAllText(fileName, archiveScripts, Encoding.UTF8);

                    try
                    {
                        // The input file is deleted only after the new file is written; a failed
                        // delete is only logged.
                        if (formDataFullPath != "")
                        {
                            System.IO.File.Delete(formDataFullPath);
                        }
                    }
                    catch
                    {
                        Helper.WriteLog(appRootPath, "Could not delete temporary copy of form html at : " + formDataFullPath, logTraceLevel, 4);
                    }

                    formFile = fileName;
                }
            }
            catch (Exception e)
            {
                Helper.WriteLog(appRootPath, "error updating archive file", logTraceLevel, e);
            }
            return formFile;
        }

        /// <summary>
        /// encode a value for use inside a double-quoted javascript string literal in an html script block
        /// </summary>
        private static string EncodeJsString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\'': sb.Append("\\'"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '<': sb.Append("\\u003c"); break;
                    case '>': sb.Append("\\u003e"); break;
                    case '&': sb.Append("\\u0026"); break;
                    default:
                        if (c < 0x20 || c == '\u2028' || c == '\u2029')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
