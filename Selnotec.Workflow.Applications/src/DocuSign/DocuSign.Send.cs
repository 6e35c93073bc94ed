/*
 * Creates and sends a DocuSign envelope from workflow context parameters, then stores the new
 * envelope id in the context, where CheckAndDownload later reads it. Send first checks that a
 * first file and the signer names and emails are present. Each of these may be given as one
 * delimited list or as numbered parameters, but not in both forms. Send then fills the Signers
 * list of (name, email, access code) tuples. CreateEnvelopeDefinition turns the numbered FILE
 * parameters into documents and each signer into a recipient with anchor-placed sign, date and
 * full-name tabs. Send then posts the envelope through the shared ApiClient after UpdateToken,
 * with the same log setup and error wrapping as the check path.
 */
namespace Selnotec.Workflow.Applications.DocuSign
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Selnotec.My.Convertion;
    using LogsHelper = Selnotec.My.Logs.LogsHelper;
    using global::DocuSign.eSign.Api;
    using global::DocuSign.eSign.Client;
    using static global::DocuSign.eSign.Client.Auth.OAuth;
    using static global::DocuSign.eSign.Client.Auth.OAuth.UserInfo;
    using global::DocuSign.eSign.Model;
    using DalviVio.My.Data;

    public partial class DocuSign
    {
        // Context parameters input
        private const string SignersNameParam = "SIGNER_NAME";
        private const string SignersNameListParam = "SIGNER_NAME_LIST";
        private const string SignersEmailParam = "SIGNER_EMAIL";
        private const string SignersEmailListParam = "SIGNER_EMAIL_LIST";
        private const string FileParam = "FILE";
        /// <summary>
        /// Access codes are optional; a signer whose code is empty gets none.
        /// </summary>
        private const string SignersAccessCodeParam = "SIGNER_ACCESS_CODE";
        private const string SignersAccessCodeListParam = "SIGNER_ACCESS_CODE_LIST";
        private const string EmailSubjectParam = "EMAIL_SUBJECT";

        private const string EmailSubjectDefaultValue = "Please sign this document sent from DalviVio";

        // Anchor SignHere
        private const string PrefixSignHereParam = "PREFIX_SIGNHERE";
        /// <summary>
        /// The prefix, the signer number and the suffix together form the text searched for in the
        /// documents; the X and Y offsets shift the tab away from that text.
        /// </summary>
        private const string SuffixSignHereParam = "SUFFIX_SIGNHERE";
        private const string XOffSetSignHereParam = "X_OFFSET_SIGNHERE";
        private const string YOffSetSignHereParam = "Y_OFFSET_SIGNHERE";

        // Anchor FullName
        private const string PrefixFullNameParam = "PREFIX_FULLNAME";
        private const string SuffixFullNameParam = "SUFFIX_FULLNAME";
        private const string XOffSetFullNameParam = "X_OFFSET_FULLNAME";
        private const string YOffSetFullNameParam = "Y_OFFSET_FULLNAME";

        // Anchor OffSetDate
        private const string PrefixDateParam = "PREFIX_DATE";
        private const string SuffixDateParam = "SUFFIX_DATE";
        private const string XOffSetDateParam = "X_OFFSET_DATE";
        private const string YOffSetDateParam = "Y_OFFSET_DATE";

        // Data Separator
        private const string DataSeparatorParam = "DATA_SEPARATOR";

        // Context parameters output
        private const string DocuSignEnvelopeIdParam = "DOCUSIGN_ENVELOPE_ID";

        // Logs
        private const string LogSendPath = @"\LogFiles\DocuSign\Send";
        private const string LogSendAppSettingsName = "DocuSignSendLogLevel";

        /// <summary>
        /// One entry per signer, in order: name, email and access code, the code being an empty
        /// string when none is given. Send fills it and CreateEnvelopeDefinition reads it, so Send
        /// must fill it first.
        /// </summary>
        private List<Tuple<string, string, string>> Signers { get; set; }

        /// <summary>
        /// Returns the updated context XML. Each validation failure is logged at Error and thrown
        /// as ArgumentException before any DocuSign call is made.
        /// </summary>
        public string Send(string WFGEN_CONTEXT)
        {
            contextDalviVio = new ContextParameters(WFGEN_CONTEXT);

            Helper.InitConfiguration(ref contextDalviVio, out config, out applicationDataPath);
            CurrentLogLevel = (LogsHelper.LogLevel)ConvertHelper.Parse(config.AppSettings.Settings[LogSendAppSettingsName]?.Value, (int)DefaultLogLevel);
            var now = DateTime.UtcNow;
            LogFilePath = $@"{applicationDataPath}{LogSendPath}\{now.Year:D4}-{now.Month:D2}-{now.Day:D2}.log";

            // FileParam + 1 concatenates to "FILE1"; documents are numbered from 1, and at least
            // the first must exist.
            if (!contextDalviVio.Contains(FileParam + 1))
            {
                WriteLog(string.Format(Resource.DocuSignMissingParameter, FileParam + 1), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocuSignMissingParameter, FileParam + 1));
            }
            // Names are required either as SIGNER_NAME_LIST or starting at SIGNER_NAME1; the email
            // check below follows the same rule.
            if (!contextDalviVio.Contains(SignersNameListParam) && !contextDalviVio.Contains(SignersNameParam + 1))
            {
                WriteLog(string.Format(Resource.DocuSignMissingParameter, SignersNameListParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocuSignMissingParameter, SignersNameListParam));
            }
            if (!contextDalviVio.Contains(SignersEmailListParam) && !contextDalviVio.Contains(SignersEmailParam + 1))
            {
                WriteLog(string.Format(Resource.DocuSignMissingParameter, SignersEmailListParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocuSignMissingParameter, SignersEmailListParam));
            }
            // Giving both forms of the same field is rejected rather than merged.
            if (contextDalviVio.Contains(SignersNameListParam) && contextDalviVio.Contains(SignersNameParam + 1))
            {
                WriteLog(string.Format(Resource.DocuSignDuplicatedParameter, SignersNameListParam, SignersNameParam + 1), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocuSignDuplicatedParameter, SignersNameListParam, SignersNameParam + 1));
            }
            if (contextDalviVio.Contains(SignersEmailListParam) && contextDalviVio.Contains(SignersEmailParam + 1))
            {
                WriteLog(string.Format(Resource.DocuSignDuplicatedParameter, SignersEmailListParam, SignersEmailParam + 1), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocuSignDuplicatedParameter, SignersEmailListParam, SignersEmailParam + 1));
            }
            // Access codes are not required, so for them only the both-forms case is checked.
            if (contextDalviVio.Contains(SignersAccessCodeListParam) && contextDalviVio.Contains(SignersAccessCodeParam + 1))
            {
                WriteLog(string.Format(Resource.DocuSignDuplicatedParameter, SignersAccessCodeListParam, SignersAccessCodeParam + 1), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocuSignDuplicatedParameter, SignersAccessCodeListParam, SignersAccessCodeParam + 1));
            }

            Signers = new List<Tuple<string, string, string>>();

            // List mode is chosen when either list is present; numbered mode is chosen only when
            // neither is.
            if (contextDalviVio.Contains(SignersNameListParam) || contextDalviVio.Contains(SignersEmailListParam))
            {
                // Only the first character of this value is used to split the lists.
                char[] DataSeparator = ContextHelper.GetParameterValue(contextDalviVio, DataSeparatorParam, ",").ToCharArray();
                // Entries are not trimmed, so "a, b" yields " b" as the second value.
                // A form given as numbered parameters beside the other's list is read from them.
                List<string> SignerName = contextDalviVio.Contains(SignersNameListParam) ? ContextHelper.GetParameterValue(contextDalviVio, SignersNameListParam, string.Empty).Split(DataSeparator[0]).ToList() : ContextHelper.GetNumberedValues(contextDalviVio, SignersNameParam);
                List<string> SignerEmail = contextDalviVio.Contains(SignersEmailListParam) ? ContextHelper.GetParameterValue(contextDalviVio, SignersEmailListParam, string.Empty).Split(DataSeparator[0]).ToList() : ContextHelper.GetNumberedValues(contextDalviVio, SignersEmailParam);
                // Access codes come from the list when it is non-empty. Otherwise, if
                // SIGNER_ACCESS_CODE1 exists, they are read from numbered parameters 1 up to the
                // name count, and a missing number reads as empty. Otherwise there are none.
                string SignersAccessCodeListString = ContextHelper.GetParameterValue(contextDalviVio, SignersAccessCodeListParam, string.Empty);
                List<string> SignerAccessCode = string.IsNullOrEmpty(SignersAccessCodeListString)
                    ? (contextDalviVio.Contains(SignersAccessCodeParam + 1)
                        ? Enumerable.Range(1, SignerName.Count).Select(i => ContextHelper.GetParameterValue(contextDalviVio, $"{SignersAccessCodeParam}{i}", string.Empty)).ToList()
                        : new List<string>())
                    : SignersAccessCodeListString.Split(DataSeparator[0]).ToList();

                // Names and emails are paired by position, so for example three names against two
                // emails fail here.
                if (SignerName.Count != SignerEmail.Count)
                {
                    WriteLog("Number of names doesn't match with emails", LogsHelper.LogLevel.Error);
                    throw new Exception("Number of names doesn't match with emails");
                }
                // An empty access-code list is allowed and gives every signer an empty code;
                // otherwise it must pair one-to-one with the names.
                if (SignerAccessCode.Count != 0 && SignerAccessCode.Count != SignerName.Count)
                {
                    WriteLog("Number of access code doesn't match with name", LogsHelper.LogLevel.Error);
                    throw new Exception("Number of access code doesn't match with name");
                }

                for (int i = 0; i < SignerName.Count; i++)
                {
                    string accessCode = "";
                    if (SignerAccessCode.Count != 0)
                    {
                        accessCode = SignerAccessCode[i];
                    }
                    Signers.Add(new Tuple<string, string, string>(SignerName[i], SignerEmail[i], accessCode));
                }
            }
            else
            {
                // Numbered mode reads SIGNER_NAME1 and SIGNER_EMAIL1 upward and stops at the first
                // index missing either one. With NAME1, EMAIL1 and NAME2 only, one signer results.
                // An absent access code reads as empty.
                var NumberOfSigner = true;
                var count = 0;
                while (NumberOfSigner)
                {
                    count++;
                    if (contextDalviVio.Contains($"{SignersNameParam}{count}") && contextDalviVio.Contains($"{SignersEmailParam}{count}"))
                    {
                        Signers.Add(new Tuple<string, string, string>(ContextHelper.GetParameterValue(contextDalviVio, $"{SignersNameParam}{count}", string.Empty), ContextHelper.GetParameterValue(contextDalviVio, $"{SignersEmailParam}{count}", string.Empty), ContextHelper.GetParameterValue(contextDalviVio, $"{SignersAccessCodeParam}{count}", string.Empty)));
                    }
                    else
                    {
                        NumberOfSigner = false;
                    }
                }
            }

            try
            {
                UpdateToken();

                EnvelopesApi envelopesApi = new EnvelopesApi(ApiClient.Configuration);
                // ApiClient and AccountId here depend on the UpdateToken call just above.
                EnvelopeSummary envelopeSummary = envelopesApi.CreateEnvelope(AccountId, CreateEnvelopeDefinition());

                // Stored for CheckAndDownload, which refuses to run without this parameter.
                ContextHelper.SetParameterValue(contextDalviVio, DocuSignEnvelopeIdParam, envelopeSummary.EnvelopeId);
                contextDalviVio.Update();
            }
            catch (Exception e)
            {
                WriteLog($"{e.Message}", LogsHelper.LogLevel.Error);
                WriteLog($"{e.StackTrace}", LogsHelper.LogLevel.Debug);
                // Only the message is kept in the new exception; the stack trace is only in the
                // Debug log line above.
                throw new Exception(e.Message);
            }

            return contextDalviVio.GetXml();
        }

        /// <summary>
        /// Builds the envelope from the context and the Signers list. Documents and signers keep
        /// their 1-based order, which becomes their DocumentId and RecipientId.
        /// </summary>
        private EnvelopeDefinition CreateEnvelopeDefinition()
        {
            EnvelopeDefinition env = new EnvelopeDefinition();

            env.EmailSubject = ContextHelper.GetParameterValue(contextDalviVio, EmailSubjectParam, EmailSubjectDefaultValue);
            env.Documents = new List<Document>();

            var DocumentsPresent = true;
            var count = 1;

            while (DocumentsPresent)
            {
                try
                {
                    // Reading stops at the first FILEn that is missing or not a file reference, so
                    // FILE1, FILE2 and FILE4 yield two documents.
                    if (contextDalviVio.Contains($"{FileParam}{count}") && contextDalviVio[$"{FileParam}{count}"].Type == typeof(ContextFileReference))
                    {
                        var contextparameters = (ContextFileReference)contextDalviVio[$"{FileParam}{count}"].Value;

                        WorkflowFile file = new WorkflowFile();
                        file.Load(contextparameters.Path);

                        Document doc = new Document();
                        // The document content is sent inline as Base64 text.
                        doc.DocumentBase64 = file.GetContentBase64String();
                        doc.Name = contextparameters.Name;
                        doc.FileExtension = file.ContentType;
                        // DocumentId matches the FILE number: FILE2 becomes document "2".
                        doc.DocumentId = count.ToString();
                        env.Documents.Add(doc);

                        count = count + 1;
                    }
                    else
                    {
                        DocumentsPresent = false;
                    }
                }
                catch
                {
                    // Logs and rethrows the original exception; Send's own catch then wraps it
                    // with its message only.
                    this.WriteLog("Error during reading files", LogsHelper.LogLevel.Error);
                    throw;
                }
            }

            // 1-based signer number, used in the anchor strings and as RecipientId and
            // RoutingOrder.
            var currentSigner = 0;

            List<Signer> signerlist = new List<Signer>();

            // With the defaults, signer 2's tabs anchor on the text /s2/, /d2/ and /f2/ in the
            // documents, with zero offset in pixels.
            string PrefixSignHere = ContextHelper.GetParameterValue(contextDalviVio, PrefixSignHereParam, "/s");
            string SuffixSignHere = ContextHelper.GetParameterValue(contextDalviVio, SuffixSignHereParam, "/");
            // Offsets are read as int and formatted back to strings, which is the form the tab
            // objects take.
            int XOffSetSignHere = ContextHelper.GetParameterValue(contextDalviVio, XOffSetSignHereParam, 0);
            int YOffSetSignHere = ContextHelper.GetParameterValue(contextDalviVio, YOffSetSignHereParam, 0);

            string PrefixDate = ContextHelper.GetParameterValue(contextDalviVio, PrefixDateParam, "/d");
            string SuffixDate = ContextHelper.GetParameterValue(contextDalviVio, SuffixDateParam, "/");
            int XOffSetDate = ContextHelper.GetParameterValue(contextDalviVio, XOffSetDateParam, 0);
            int YOffSetDate = ContextHelper.GetParameterValue(contextDalviVio, YOffSetDateParam, 0);

            string PrefixFullName = ContextHelper.GetParameterValue(contextDalviVio, PrefixFullNameParam, "/f");
            string SuffixFullName = ContextHelper.GetParameterValue(contextDalviVio, SuffixFullNameParam, "/");
            int XOffSetFullName = ContextHelper.GetParameterValue(contextDalviVio, XOffSetFullNameParam, 0);
            int YOffSetFullName = ContextHelper.GetParameterValue(contextDalviVio, YOffSetFullNameParam, 0);

            // Signers is iterated in list order, which fixes each signer's number.
            foreach (var (SignerName, SignerEmail, SignerAccessCode) in Signers)
            {
                currentSigner++;

                SignHere signhere = new SignHere()
                {
                    AnchorString = $"{PrefixSignHere}{currentSigner}{SuffixSignHere}",
                    AnchorXOffset = $"{XOffSetSignHere}",
                    AnchorYOffset = $"{YOffSetSignHere}",
                    AnchorUnits = "pixels",
                };

                DateSigned datesigned = new DateSigned()
                {
                    AnchorString = $"{PrefixDate}{currentSigner}{SuffixDate}",
                    AnchorXOffset = $"{XOffSetDate}",
                    AnchorYOffset = $"{YOffSetDate}",
                    AnchorUnits = "pixels"
                };

                FullName fullname = new FullName()
                {
                    AnchorString = $"{PrefixFullName}{currentSigner}{SuffixFullName}",
                    AnchorXOffset = $"{XOffSetFullName}",
                    AnchorYOffset = $"{YOffSetFullName}",
                    AnchorUnits = "pixels"
                };

                // Each signer gets exactly one sign-here, one date-signed and one full-name tab.
                Tabs signerTab = new Tabs()
                {
                    SignHereTabs = new List<SignHere>() { signhere },
                    DateSignedTabs = new List<DateSigned>() { datesigned },
                    FullNameTabs = new List<FullName>() { fullname }
                };

                // Using the signer number as RoutingOrder routes signers one after another in list
                // order. An empty access code becomes null, so that signer gets no access code.
                Signer signer = new Signer()
                {
                    Name = SignerName,
                    Email = SignerEmail,
                    RecipientId = currentSigner.ToString(),
                    RoutingOrder = currentSigner.ToString(),
                    Tabs = signerTab,
                    AccessCode = SignerAccessCode == "" ? null : SignerAccessCode
                };

                signerlist.Add(signer);
            }
            Recipients recipients = new Recipients();
            recipients.Signers = signerlist;

            env.Recipients = recipients;
            // "sent" makes CreateEnvelope send the envelope at once instead of keeping it as a
            // draft.
            env.Status = "sent";

            return env;
        }
    }
}
