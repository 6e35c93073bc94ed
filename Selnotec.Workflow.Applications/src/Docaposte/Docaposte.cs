/*
 * Runs an e-signature workflow against a remote signing API over HTTP. Send creates a transaction,
 * uploads the numbered FILE documents, registers each signer, gets one signing URL and mails it to
 * every signer, then stores the transaction id in the workflow context. CheckAndDownload is the
 * later step: it reads that stored id, queries the transaction state, terminates an open
 * transaction once every signatory has signed, and downloads each final document whose name Send
 * recorded. Both entry points rebuild the shared fields (context, static configuration, log level
 * and daily log path) from the serialized context string, so WriteLog, the connection properties
 * and the HTTP helpers depend on one of them having started first. Each HTTP reply must have a
 * success status and, for text replies, parse as XML before it is used, and each entry point
 * returns the updated context as XML.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml;
using Selnotec.My.Convertion;
using Selnotec.My.Logs;
using DalviVio.My.Data;
using DalviVio.My.Web;

namespace Selnotec.Workflow.Applications.Docaposte
{
    /// <summary>
    /// Keeps per-call state in instance fields that each public method overwrites at its start, so
    /// calls share nothing except the static configuration.
    /// </summary>
    public class Docaposte
    {
        #region Parameters

        /// <summary>
        /// Base name of the context file parameters that receive downloaded final documents;
        /// CheckAndDownload appends a 1-based index to it.
        /// </summary>
        const string DocaposteDocumentParam = "DOCAPOSTE_DOCUMENT";
        /// <summary>
        /// Holds the last transaction state read from the API, or CLOSED once this code has
        /// terminated the transaction.
        /// </summary>
        const string DocaposteStatusParam = "DOCAPOSTE_STATUS";

        /// <summary>
        /// Relative to applicationDataPath; the check log is written as one file per UTC day inside
        /// this folder.
        /// </summary>
        const string LogCheckPath = @"\LogFiles\Docaposte\Check";
        const string LogCheckAppSettingsName = "DocaposteCheckLogLevel";
        /// <summary>
        /// Staging folder under applicationDataPath for downloaded documents before they are
        /// attached to the context.
        /// </summary>
        const string TempDownloadFolderPath = @"\Files\Docaposte\Check\Temp";

        /// <summary>
        /// Fallback passed with the log level app setting to ConvertHelper.Parse; it is the enum's
        /// default value.
        /// </summary>
        private const Selnotec.My.Logs.LogsHelper.LogLevel DefaultLogLevel = default(Selnotec.My.Logs.LogsHelper.LogLevel);
        /// <summary>
        /// Reassigned at the start of each entry point and read afterwards by the connection
        /// properties, the helpers and the signer parsing.
        /// </summary>
        private ContextParameters contextDalviVio;
        /// <summary>
        /// Filled by Helper.InitConfiguration; both log paths and the temp download folder are
        /// built under it.
        /// </summary>
        private string applicationDataPath;

        #endregion

        #region Connection

        /// <summary>
        /// Each connection value has a context parameter name and an app settings key; the
        /// properties below pass the app setting as the fallback when reading the context
        /// parameter.
        /// </summary>
        const string UsernameParam = "DOCAPOSTE_USERNAME";
        const string UsernameAppSettingsName = "DocaposteUsername";

        const string PasswordParam = "DOCAPOSTE_PASSWORD";
        const string PasswordAppSettingsName = "DocapostePassword";

        /// <summary>
        /// Concatenated directly in front of API paths that already start with '/', so it is the
        /// scheme and host part of every request URL.
        /// </summary>
        const string HostServerParam = "DOCAPOSTE_HOST_SERVER";
        const string HostServerAppSettingsName = "DocaposteHostServer";

        /// <summary>
        /// Sent in the transaction creation form and also placed in the creation URL path.
        /// </summary>
        const string OfferCodeParam = "DOCAPOSTE_OFFER_CODE";
        const string OfferCodeAppSettingsName = "DocaposteOfferCode";

        const string OrganizationalUnitCodeParam = "DOCAPOSTE_ORGANIZATIONAL_UNIT_CODE";
        const string OrganizationalUnitCodeAppSettingsName = "DocaposteOrganizationalUnitCode";

        /// <summary>
        /// Static, so it is shared by all instances; each entry point overwrites it through
        /// Helper.InitConfiguration.
        /// </summary>
        static System.Configuration.Configuration config;

        /// <summary>
        /// Written by Send once the transaction exists; CheckAndDownload refuses to run without it.
        /// </summary>
        const string TransactionIdParam = "DOCAPOSTE_TRANSACTION_ID";
        /// <summary>
        /// Semicolon-joined base names of the uploaded files, written by Send and split by
        /// CheckAndDownload to request each final document.
        /// </summary>
        const string DocumentNamesParam = "DOCAPOSTE_DOCUMENT_NAMES";

        #endregion

        #region CommonParameters

        /// <summary>
        /// Signers come either as indexed parameters (name plus 1, 2, ...) or as delimited list
        /// parameters; Send rejects a context that mixes both forms for first names, emails or
        /// signature types.
        /// </summary>
        const string SignersFirstNameParam = "SIGNER_FIRSTNAME";
        const string SignersFirstNameListParam = "SIGNER_FIRSTNAME_LIST";
        const string SignersLastNameParam = "SIGNER_LASTNAME";
        const string SignersLastNameListParam = "SIGNER_LASTNAME_LIST";
        const string SignersEmailParam = "SIGNER_EMAIL";
        const string SignersEmailListParam = "SIGNER_EMAIL_LIST";
        const string FileParam = "FILE";
        const string CustomReferenceParam = "CUSTOM_REFERENCE";
        /// <summary>
        /// Only the exact value "Y" adds the test mode field to the creation form.
        /// </summary>
        const string TestModeParam = "TEST_MODE";
        const string EmailSubjectParam = "EMAIL_SUBJECT";
        const string EmailFromParam = "EMAIL_FROM";
        /// <summary>
        /// Expected to be a file reference whose text is an HTML template; its placeholder for the
        /// signing URL is replaced per mail.
        /// </summary>
        const string EmailBodyTemplateParam = "EMAIL_BODY";
        /// <summary>
        /// Only its first character is used as the list delimiter, with "," as the fallback value.
        /// </summary>
        const string DataSeparatorParam = "DATA_SEPARATOR";
        /// <summary>
        /// One signature type per signer; indexed parameters fall back to "OTP", while the list
        /// form falls back to an empty type.
        /// </summary>
        const string SignatureTypeListParam = "SIGNATURE_TYPE_LIST";
        const string SignatureTypeParam = "SIGNATURE_TYPE";

        #endregion

        #region Loggin

        /// <summary>
        /// Set by Send from the created transaction; CheckAndDownload works with its own local
        /// variable of the same name.
        /// </summary>
        string transactionId;

        /// <summary>
        /// Send writes its own daily log here, separate from the check log.
        /// </summary>
        const string LogSendPath = @"\LogFiles\Docaposte\Send";
        const string LogSendAppSettingsName = "DocaposteSendLogLevel";

        #endregion

        #region Public Methods

        /// <summary>
        /// Requires the transaction id parameter; returns the context XML on every successful path,
        /// and any failure inside the try is logged and rethrown as a plain Exception carrying only
        /// the message.
        /// </summary>
        public string CheckAndDownload(string WFGEN_CONTEXT)
        {
            #region Logging and Context and Config

            // The context must be parsed before InitConfiguration, which fills config and
            // applicationDataPath from it; the log path below depends on that path.
            contextDalviVio = new ContextParameters(WFGEN_CONTEXT);
            Helper.InitConfiguration(ref contextDalviVio, out config, out applicationDataPath);

            // Log threshold comes from the check-specific app setting, with DefaultLogLevel passed
            // as the fallback.
            CurrentLogLevel = (LogsHelper.LogLevel)ConvertHelper.Parse(config?.AppSettings.Settings[LogCheckAppSettingsName]?.Value, (int)DefaultLogLevel);

            DateTime now = DateTime.UtcNow;
            // Year is padded to four digits and month and day to two, so month 3 appears as 03 and
            // files sort by date.
            LogFilePath = $"{applicationDataPath}{LogCheckPath}\\{now.Year:D4}-{now.Month:D2}-{now.Day:D2}.log";

            if (contextDalviVio == null)
            {
                throw new NullReferenceException("Invalid DalviVio context");
            }

            // Checked before any HTTP call so a missing id fails fast with a logged error.
            if (!contextDalviVio.Contains(TransactionIdParam))
            {
                WriteLog(string.Format(Resource.DocaposteMissingParameter, TransactionIdParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocaposteMissingParameter, TransactionIdParam));
            }

            var transactionId = DalviVio.My.Data.ContextHelper.GetParameterValue(contextDalviVio, TransactionIdParam, "");

            #endregion

            try
            {
                #region Get status

                // GET on the transaction; the XML reply carries the state and the per-signatory
                // signature flags read below.
                string response = ExecuteHttpCallAndGetStringResponse($"/Contralia/api/v2/transactions/{transactionId}", HttpMethod.Get);
                var xml = GetXmlDocumentFromXmlString(response);

                // A missing transaction element or state attribute yields null here and is
                // rejected just below.
                string status = xml.GetElementsByTagName("transaction")[0]?.Attributes?["state"]?.Value;

                if (string.IsNullOrEmpty(status))
                {
                    WriteLog("Unable to get transaction state", LogsHelper.LogLevel.Error);
                    throw new NullReferenceException("Unable to get transaction state");
                }

                // Status is stored and persisted before any branching, so abandoned or still
                // unsigned transactions also leave their state in the context.
                ContextHelper.SetParameterValue(contextDalviVio, DocaposteStatusParam, status);
                contextDalviVio?.Update();

                // An abandoned transaction stops here and no document is downloaded.
                if (status == "ABANDONED")
                {
                    return contextDalviVio?.GetXml();
                }

                #endregion

                #region Check of global consentment on open transaction

                // Only OPEN transactions are checked for signatures; any other state besides
                // ABANDONED goes straight to the download step.
                if (status == "OPEN")
                {
                    // Check if everybody have sign
                    var nodeList = xml.GetElementsByTagName("signatorySignature");
                    // Starts true so the transaction counts as fully signed only when every
                    // signatorySignature has signed equal to "true"; with no such elements the
                    // block is skipped and downloads proceed without terminating.
                    bool signed = true;

                    if (nodeList.Count > 0)
                    {
                        foreach (XmlNode node in nodeList)
                        {
                            // The first signatory with any other value ends the loop, and the else
                            // branch below then returns with the state left as read.
                            signed = node?.Attributes?["signed"].Value == "true";

                            // Stop if there is someone who didn't sign
                            if (!signed)
                            {
                                break;
                            }
                        }

                        // Terminate is called before CLOSED is stored, so a failed terminate call
                        // leaves the stored state unchanged.
                        if (signed)
                        {
                            // Close transaction
                            ExecuteHttpCallAndGetStringResponse($"/Contralia/api/v2/transactions/{transactionId}/terminate", HttpMethod.Post);
                            ContextHelper.SetParameterValue(contextDalviVio, DocaposteStatusParam, "CLOSED");
                            contextDalviVio?.Update();
                        }
                        else
                        {
                            return contextDalviVio?.GetXml();
                        }
                    }
                }

                #endregion

                #region Get documents

                // 1-based index following the order of names, so names "a;b" give file parameters
                // ending in 1 for a.pdf and 2 for b.pdf.
                int i = 1;

                // An empty names parameter splits into one empty name, so one download request is
                // still made.
                foreach (var documentName in ContextHelper.GetParameterValue(contextDalviVio, DocumentNamesParam, "").Split(';'))
                {
                    var fileResponse = ExecuteHttpCallAndGetStreamResponse($"/Contralia/api/v2/transactions/{transactionId}/finalDoc?name={documentName}", HttpMethod.Get);
                    // The response stream is saved as a .pdf under the temp folder and attached to
                    // the indexed context parameter.
                    Helper.SetContextFileParameter(ref contextDalviVio, string.Format("{0}{1}", DocaposteDocumentParam, i), fileResponse, $"{documentName}.pdf", $"{applicationDataPath}{TempDownloadFolderPath}", false, null);
                    i++;
                }

                // One Update persists all downloaded file parameters together after the loop.
                contextDalviVio?.Update();

                #endregion
            }
            catch (Exception e)
            {
                // Internal information logging
                WriteLog(e.Message, LogsHelper.LogLevel.Error);
                WriteLog(e.StackTrace, LogsHelper.LogLevel.VerboseError);

                // Only the message is carried on; the original stack trace survives only in the
                // VerboseError log entry.
                throw new Exception(e.Message);
            }

            return contextDalviVio?.GetXml();
        }

        /// <summary>
        /// Threshold that WriteLog passes along with each message's own level to decide whether it
        /// is written.
        /// </summary>
        private LogsHelper.LogLevel CurrentLogLevel { get; set; }
        private string LogFilePath { get; set; }
        /// <summary>
        /// These properties are read on every access, so the context value, with the app setting as
        /// fallback, is looked up again for each HTTP call.
        /// </summary>
        private string Username
        {
            get { return ContextHelper.GetParameterValue(contextDalviVio, UsernameParam, config?.AppSettings.Settings[UsernameAppSettingsName]?.Value); }
        }

        private string Password
        {
            get { return ContextHelper.GetParameterValue(contextDalviVio, PasswordParam, config?.AppSettings.Settings[PasswordAppSettingsName]?.Value); }
        }

        private string HostServer
        {
            get { return ContextHelper.GetParameterValue(contextDalviVio, HostServerParam, config?.AppSettings.Settings[HostServerAppSettingsName]?.Value); }
        }

        private string OfferCode
        {
            get
            {
                return ContextHelper.GetParameterValue(contextDalviVio, OfferCodeParam, config?.AppSettings.Settings[OfferCodeAppSettingsName]?.Value);
            }
        }

        private string OrganizationalUnitCode
        {
            get
            {
                return ContextHelper.GetParameterValue(contextDalviVio, OrganizationalUnitCodeParam, config?.AppSettings.Settings[OrganizationalUnitCodeAppSettingsName]?.Value);
            }
        }

        /// <summary>
        /// Prefixes the level and strips CR and LF so each entry stays on one line; an Error with
        /// text "a\nb" is written as "Error;ab".
        /// </summary>
        private void WriteLog(string message, LogsHelper.LogLevel messageLogLevel)
        {
            // Useful because special characters break log
            message = Regex.Replace(string.Format("{0};{1}", messageLogLevel, message), @"\n|\r", "");
            LogsHelper.LogFile.WriteLogEntry(LogFilePath, message, CurrentLogLevel, messageLogLevel);
        }

        /// <summary>
        /// Builds the full URL from HostServer, authenticates with Username and Password, and
        /// returns the body only for a success status; otherwise it logs and throws a WebException
        /// that includes status code and body.
        /// </summary>
        private string ExecuteHttpCallAndGetStringResponse(string apiPath, HttpMethod httpMethod, MultipartFormDataContent formData = null)
        {
            var postResponse = DalviVio.My.Web.Helpers.GetHttpResponseMessage($"{HostServer}{apiPath}", httpMethod, Username, Password, formData);
            var postResult = DalviVio.My.Web.Helpers.GetResultAsString(postResponse);

            if (postResponse.IsSuccessStatusCode)
            {
                return postResult;
            }

            WriteLog(string.Format(Resource.DocaposteInvalidHttpResultCode, postResponse.StatusCode, postResult), LogsHelper.LogLevel.Error);
            throw new WebException(string.Format(Resource.DocaposteInvalidHttpResultCode, postResponse.StatusCode, postResult));
        }

        /// <summary>
        /// Stream variant used for document downloads; on failure the body is not read into the
        /// message and an ArgumentException is thrown instead.
        /// </summary>
        private Stream ExecuteHttpCallAndGetStreamResponse(string apiPath, HttpMethod httpMethod, MultipartFormDataContent formData = null)
        {
            var postResponse = DalviVio.My.Web.Helpers.GetHttpResponseMessage($"{HostServer}{apiPath}", httpMethod, Username, Password, formData);
            var postResult = DalviVio.My.Web.Helpers.GetResultAsStream(postResponse);

            if (postResponse.IsSuccessStatusCode)
            {
                return postResult;
            }

            WriteLog(string.Format(Resource.DocaposteInvalidHttpResultCode, postResponse.StatusCode, ""), LogsHelper.LogLevel.Error);
            throw new ArgumentException(string.Format(Resource.DocaposteInvalidHttpResultCode, postResponse.StatusCode, ""));
        }

        /// <summary>
        /// Parses an API reply and treats both unparsable XML and error content as failures, so
        /// callers can read elements directly afterwards.
        /// </summary>
        private XmlDocument GetXmlDocumentFromXmlString(string xmlString)
        {
            XmlDocument xml = new XmlDocument();

            try
            {
                xml.LoadXml(xmlString);
            }
            catch
            {
                WriteLog("Unable to parse the API return - Invalid XML", LogsHelper.LogLevel.Error);
                throw new Exception("Unable to parse the API return - Invalid XML");
            }

            // Check for incorrect state
            if (xmlString.Contains("error"))
            {
                WriteLog("Invalid XML content return - Code: " + xml.GetElementsByTagName("code")[0]?.Value + " - Message: " + xml.GetElementsByTagName("message")[0]?.Value, LogsHelper.LogLevel.Error);
                throw new Exception("Invalid XML content return - Message: " + xml.GetElementsByTagName("message")[0]?.Value);
            }

            return xml;
        }

        #endregion

        #region Local parameters

        /// <summary>
        /// Built by Send before any HTTP call; its order sets the order in which signatories are
        /// registered and mailed.
        /// </summary>
        private List<(string FirstName, string LastName, string Email, string Role)> Signers { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the transaction, uploads files, registers signers, mails the signing link and
        /// stores the transaction id; it returns the updated context as XML, and any step that
        /// fails throws after logging.
        /// </summary>
        public string Send(string WFGEN_CONTEXT)
        {
            #region Logging, context and Config

            contextDalviVio = new ContextParameters(WFGEN_CONTEXT);
            Helper.InitConfiguration(ref contextDalviVio, out config, out applicationDataPath);

            CurrentLogLevel = (LogsHelper.LogLevel)ConvertHelper.Parse(config?.AppSettings.Settings[LogSendAppSettingsName]?.Value, (int)DefaultLogLevel);

            DateTime now = DateTime.UtcNow;
            // Same daily naming as the check log but under the send folder and with the
            // send-specific log level.
            LogFilePath = $"{applicationDataPath}{LogSendPath}\\{now.Year:D4}-{now.Month:D2}-{now.Day:D2}.log";

            if (contextDalviVio == null)
            {
                throw new NullReferenceException("Invalid DalviVio context");
            }

            #endregion

            // Check mandatory variables
            if (!contextDalviVio.Contains(FileParam + "1"))
            {
                WriteLog(string.Format(Resource.DocaposteMissingParameter, FileParam + "1"), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocaposteMissingParameter, FileParam + "1"));
            }

            // At least one first-name source and one email source must exist; last names are not
            // required in the indexed form.
            if (!contextDalviVio.Contains(SignersFirstNameListParam) && !contextDalviVio.Contains(SignersFirstNameParam + "1"))
            {
                WriteLog(string.Format(Resource.DocaposteMissingParameter, SignersFirstNameListParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocaposteMissingParameter, SignersFirstNameListParam));
            }

            if (!contextDalviVio.Contains(SignersEmailListParam) && !contextDalviVio.Contains(SignersEmailParam + "1"))
            {
                WriteLog(string.Format(Resource.DocaposteMissingParameter, SignersEmailListParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocaposteMissingParameter, SignersEmailListParam));
            }

            // Check uneeded variables
            if (contextDalviVio.Contains(SignersFirstNameListParam) && !contextDalviVio.Contains(SignersLastNameListParam))
            {
                WriteLog(string.Format(Resource.DocaposteMissingParameter, SignersLastNameListParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocaposteMissingParameter, SignersLastNameListParam));
            }

            if (contextDalviVio.Contains(SignersLastNameListParam) && !contextDalviVio.Contains(SignersFirstNameListParam))
            {
                WriteLog(string.Format(Resource.DocaposteMissingParameter, SignersFirstNameListParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocaposteMissingParameter, SignersFirstNameListParam));
            }

            // Mixing the list form with the indexed form is rejected for first names, emails and
            // signature types.
            if (contextDalviVio.Contains(SignersFirstNameListParam) && contextDalviVio.Contains(SignersFirstNameParam + "1"))
            {
                WriteLog(string.Format(Resource.DocaposteDuplicatedParameter, SignersFirstNameListParam, SignersFirstNameParam + "1"), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocaposteDuplicatedParameter, SignersFirstNameListParam, SignersFirstNameParam + "1"));
            }

            if (contextDalviVio.Contains(SignersEmailListParam) && contextDalviVio.Contains(SignersEmailParam + "1"))
            {
                WriteLog(string.Format(Resource.DocaposteDuplicatedParameter, SignersEmailListParam, SignersEmailParam + "1"), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocaposteDuplicatedParameter, SignersEmailListParam, SignersEmailParam + "1"));
            }

            if (contextDalviVio.Contains(SignatureTypeListParam) && contextDalviVio.Contains(SignatureTypeParam + "1"))
            {
                WriteLog(string.Format(Resource.DocaposteDuplicatedParameter, SignatureTypeListParam, SignatureTypeParam + "1"), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocaposteDuplicatedParameter, SignatureTypeListParam, SignatureTypeParam + "1"));
            }

            // A fresh list on each call, so signers from an earlier call on the same instance are
            // not kept.
            Signers = new List<(string, string, string, string)>();

            if (contextDalviVio.Contains(SignersFirstNameListParam))
            {
                // Only separator[0] is used below, so a multi-character DATA_SEPARATOR splits on
                // its first character only.
                char[] separator = ContextHelper.GetParameterValue(contextDalviVio, DataSeparatorParam, ",").ToCharArray();
                // Three comma-separated first names, three last names and three emails yield three
                // signers matched by position.
                var firstNameList = ContextHelper.GetParameterValue(contextDalviVio, SignersFirstNameListParam, "").Split(separator[0]).ToList();
                var lastNameList = ContextHelper.GetParameterValue(contextDalviVio, SignersLastNameListParam, "").Split(separator[0]).ToList();
                var emailList = ContextHelper.GetParameterValue(contextDalviVio, SignersEmailListParam, "").Split(separator[0]).ToList();
                string roleListAllString = ContextHelper.GetParameterValue(contextDalviVio, SignatureTypeListParam, "");
                // An empty type list means no roles at all; otherwise there must be exactly one
                // type per name.
                var roleList = roleListAllString == "" ? new List<string>() : roleListAllString.Split(separator[0]).ToList();
                
                // Counts are compared after splitting, so a trailing delimiter adds an empty entry
                // and can cause a mismatch.
                if (firstNameList.Count != lastNameList.Count)
                {
                    WriteLog("Number of first names doesn't match with last names", LogsHelper.LogLevel.Error);
                    throw new Exception("Number of first names doesn't match with last names");
                }

                if (firstNameList.Count != emailList.Count)
                {
                    WriteLog("Number of names doesn't match with emails", LogsHelper.LogLevel.Error);
                    throw new Exception("Number of names doesn't match with emails");
                }

                if (roleList.Count != 0 && roleList.Count != firstNameList.Count)
                {
                    WriteLog("Number of role doesn't match with name", LogsHelper.LogLevel.Error);
                    throw new Exception("Number of role doesn't match with name");
                }

                for (int i = 0; i < firstNameList.Count; i++)
                {
                    // Stays empty when no type list was given, and is then sent as an empty
                    // signatureType.
                    string role = "";

                    if (roleList.Count != 0)
                    {
                        role = roleList[i];
                    }

                    Signers.Add((firstNameList[i], lastNameList[i], emailList[i], role));
                }
            }
            else
            {
                // Indexed form: scanning stops at the first index missing either a first name or
                // an email, so first names 1 to 3 with emails 1 and 2 give two signers.
                bool signerRemaining = true;
                int i = 0;

                while (signerRemaining)
                {
                    i++;
                    if (contextDalviVio.Contains(SignersFirstNameParam + i) && contextDalviVio.Contains(SignersEmailParam + i))
                    {
                        Signers.Add(
                            (
                                ContextHelper.GetParameterValue(contextDalviVio, SignersFirstNameParam + i, ""),
                                ContextHelper.GetParameterValue(contextDalviVio, SignersLastNameParam + i, ""),
                                ContextHelper.GetParameterValue(contextDalviVio, SignersEmailParam + i, ""),
                                ContextHelper.GetParameterValue(contextDalviVio, SignatureTypeParam + i, "OTP")
                            )
                        );
                    }
                    else
                    {
                        signerRemaining = false;
                    }
                }
            }

            // Creation form with offer code, organizational unit code and a custom reference that
            // falls back to a fixed default.
            using (MultipartFormDataContent formData = new MultipartFormDataContent()
            {
                { new StringContent(OfferCode), "offerCode" },
                { new StringContent(OrganizationalUnitCode), "organizationalUnitCode" },
                { new StringContent(ContextHelper.GetParameterValue(contextDalviVio, CustomReferenceParam, "DalviVio")), "customRef" },
            })
            {
                // The count field is omitted when there is exactly one signer.
                if (Signers.Count != 1)
                {
                    formData.Add(new StringContent(Convert.ToString(Signers.Count)), "signatoriesCount");
                }

                if (ContextHelper.GetParameterValue(contextDalviVio, TestModeParam, "N") == "Y")
                {
                    formData.Add(new StringContent("true"), "testMode");
                }

                // POST to the offer-specific transactions endpoint; the id in the reply identifies
                // the transaction in every later call.
                var response = ExecuteHttpCallAndGetStringResponse($"/Contralia/api/v2/{OfferCode}/transactions", HttpMethod.Post, formData);
                var xml = GetXmlDocumentFromXmlString(response);
                
                // Stored in the field so it can be written to the context at the end of Send.
                transactionId = xml.GetElementsByTagName("transaction")[0]?.Attributes?["id"]?.Value;

                if (string.IsNullOrEmpty(transactionId))
                {
                    WriteLog("Unable to get valid transactionId", LogsHelper.LogLevel.Error);
                    throw new NullReferenceException("Unable to get valid transactionId");
                }

                // Add documents
                bool documentRemaining = true;
                // Files are uploaded in index order from FILE1 until the first index that is
                // missing or is not a file reference.
                int i = 1;
                var documentNames = new List<string>();

                while (documentRemaining)
                {
                    try
                    {
                        if (contextDalviVio != null && contextDalviVio.Contains(FileParam + i) && contextDalviVio[FileParam + i].Type == typeof(ContextFileReference))
                        {
                            var contextFileReference = (ContextFileReference)contextDalviVio[FileParam + i].Value;

                            if (contextFileReference == null)
                            {
                                throw new NullReferenceException($"Unable to get the file reference for {FileParam}{i}");
                            }

                            using (MultipartFormDataContent documentForm = new MultipartFormDataContent())
                            {
                                // The name field is the file name without extension; the same
                                // string goes into documentNames and is later sent back by
                                // CheckAndDownload as the final document name.
                                documentForm.Add(new StringContent(Path.GetFileNameWithoutExtension(contextFileReference.Path)), "name");

                                // The stream stays open until the upload call returns, since
                                // StreamContent reads from it during the request.
                                using (FileStream file = new FileStream(contextFileReference.Path ?? string.Empty, FileMode.Open, FileAccess.Read))
                                {
                                    documentForm.Add(new StreamContent(file), "file", Path.GetFileName(Path.GetFileName(contextFileReference.Path)));
                                    ExecuteHttpCallAndGetStringResponse($"/Contralia/api/v2/transactions/{transactionId}/document", HttpMethod.Post, documentForm);
                                    documentNames.Add(Path.GetFileNameWithoutExtension(contextFileReference.Path));
                                    // The index advances only after a successful upload, so the
                                    // catch below logs the index that failed.
                                    i++;
                                }
                            }
                        }
                        else
                        {
                            documentRemaining = false;
                        }
                    }
                    catch (Exception exception)
                    {
                        // Logs the failing file index and rethrows the original exception
                        // unchanged.
                        WriteLog($"Error during reading files {FileParam}{i}", LogsHelper.LogLevel.Error);
                        WriteLog($"Exception: {exception.Message}", LogsHelper.LogLevel.VerboseError);
                        throw;
                    }
                }

                // Names are persisted right after the uploads, so they stay in the context even if
                // a later step throws; contract.pdf and annex.pdf give "contract;annex".
                ContextHelper.SetParameterValue(contextDalviVio, DocumentNamesParam, string.Join(";", documentNames));
                contextDalviVio?.Update();

                // Adding signatories
                var signatureIds = new List<string>();

                // One signatory POST per signer in list order; each reply's signature id is kept
                // for the mail step.
                foreach (var signer in Signers)
                {
                    var firstName = signer.FirstName;
                    var lastName = signer.LastName;
                    var email = signer.Email;
                    var roleName = signer.Role;

                    using (MultipartFormDataContent signForm = new MultipartFormDataContent())
                    {
                        signForm.Add(new StringContent(lastName), "lastname");
                        signForm.Add(new StringContent(firstName), "firstname");
                        signForm.Add(new StringContent(email), "email");
                        // Role is sent as the signature type, empty when the list form had no
                        // types.
                        signForm.Add(new StringContent(roleName), "signatureType");

                        response = ExecuteHttpCallAndGetStringResponse($"/Contralia/api/v2/transactions/{transactionId}/signatory", HttpMethod.Post, signForm);
                    }

                    var signerId = GetXmlDocumentFromXmlString(response)
                           .GetElementsByTagName("signature")[0]?.Attributes?["id"]?.Value;

                    if (string.IsNullOrEmpty(signerId))
                    {
                        WriteLog($"Unable to get valid signatory ID for {lastName} {firstName}", LogsHelper.LogLevel.Error);
                        throw new NullReferenceException($"Unable to get valid signatory ID for {lastName} {firstName}");
                    }

                    signatureIds.Add(signerId);
                }

                // Getting signature url
                using (MultipartFormDataContent signUrlForm = new MultipartFormDataContent()
                {
                    { new StringContent(transactionId), "transactionId" },
                })
                {
                    // This endpoint sits under a different API path prefix than the transaction
                    // calls.
                    response = ExecuteHttpCallAndGetStringResponse("/eDoc/api/document/signUrl", HttpMethod.Post, signUrlForm);

                    var signURL = GetXmlDocumentFromXmlString(response)
                           .GetElementsByTagName("url")[0]?.InnerText;

                    if (string.IsNullOrEmpty(signURL))
                    {
                        WriteLog("Unable to get valid signature url ID", LogsHelper.LogLevel.Error);
                        throw new NullReferenceException("Unable to get valid signature url ID");
                    }

                    // Send mail
                    foreach (var signerId in signatureIds)
                    {
                        // Used when no template file is given or it is empty; only the signing URL
                        // placeholder is replaced by this code, the name tokens are sent as
                        // written.
                        string defaultBody = @"<!DOCTYPE html>
                                        <html lang=""en"" xmlns=""http://www.w3.org/1999/xhtml"">
                                        <head>
                                            <meta charset=""utf-8"" />
                                        </head>
                                        <body>
                                            <p>Hello {firstname} {lastname},</p>
                                            <p>
                                                Please sign the document sent from DalviVio.
                                                <br />
                                                <a href=""<DOCAPOSTE_SIGN_URL>"">Click here to sign on Docaposte</a>
                                            </p>
                                            <p>Regards,</p>
                                            <p>DalviVio</p>
                                        </body>
                                        </html>";

                        string emailBody = "";

                        // The template file is read again for each signer, inside the mail loop.
                        if (contextDalviVio != null && contextDalviVio.Contains(EmailBodyTemplateParam) && contextDalviVio[EmailBodyTemplateParam].Type == typeof(ContextFileReference))
                        {
                            var contextFileReference = (ContextFileReference)contextDalviVio[EmailBodyTemplateParam].Value;

                            if (contextFileReference == null)
                            {
                                throw new NullReferenceException("Unable to get the file reference for EMAIL_BODY");
                            }

                            emailBody = File.ReadAllText(contextFileReference.Path);
                        }

                        // An empty template file falls back to the built-in body.
                        emailBody = !string.IsNullOrEmpty(emailBody) ? emailBody : defaultBody;

                        using (MultipartFormDataContent sendMailForm = new MultipartFormDataContent()
                        {
                            { new StringContent(ContextHelper.GetParameterValue(contextDalviVio, EmailSubjectParam, "Please sign the document sent from DalviVio")), "mailSubject" },
                            { new StringContent(emailBody.Replace("<DOCAPOSTE_SIGN_URL>",signURL)), "mailBody" },
                            { new StringContent(signerId), "signatureId" },
                        })
                        {
                            // EMAIL_FROM is only the local part; a fixed domain is appended before
                            // it is sent as the sender.
                            if (contextDalviVio != null && contextDalviVio.Contains(EmailFromParam))
                            {
                                sendMailForm.Add(new StringContent(ContextHelper.GetParameterValue(contextDalviVio, EmailFromParam, "") + "@contralia.fr"), "from");
                            }

                            // One sendMail call per signature id, each with the same subject, body
                            // and signing URL.
                            response = ExecuteHttpCallAndGetStringResponse($"/Contralia/api/v2/transactions/{transactionId}/sendMail", HttpMethod.Post, sendMailForm);
                        }
                    }
                }

                // The transaction id is stored only after all mails are sent, so an earlier
                // failure leaves document names in the context without a transaction id.
                ContextHelper.SetParameterValue(contextDalviVio, TransactionIdParam, transactionId);

                contextDalviVio?.Update();
                return contextDalviVio?.GetXml();
            }
        }

        #endregion
    }
}
