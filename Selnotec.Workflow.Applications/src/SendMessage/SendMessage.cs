/*
 * Sends one text message through an HTTP messaging API for a workflow step and returns the updated
 * context XML. Send parses the incoming context and loads configuration, then reads the message
 * and credential parameters; for the sender, account SID and auth token, a non-empty context value
 * takes priority over the matching app setting. It builds the endpoint URL from the account SID
 * and posts a form-encoded body with Basic authentication. It then writes the returned message
 * SID, or the provider's error code and message, back into context parameters that already exist.
 * Each missing required value is logged and raised as an ArgumentException after the context is
 * disposed.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using System.Net;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;
using Newtonsoft.Json.Linq;
using System.Configuration;
using DalviVio.My.Data;
using Selnotec.My.Convertion;
using Selnotec.My.Logs;

namespace Selnotec.Workflow.Applications.SendMessage
{
    /// <summary>
    /// All working values live in instance fields, so each call to Send overwrites the previous
    /// call's state, and one instance should not run two sends at the same time.
    /// </summary>
    public class SendMessage
    {
        #region Constants
        private const string DefaultRequestMethod = "POST";
        private const string DefaultRequestContentType = "application/x-www-form-urlencoded";
        private const LogsHelper.LogLevel DefaultLogLevel = LogsHelper.LogLevel.NONE;
        /// <summary>
        /// The path starts with a backslash because it is appended directly to the designer path,
        /// with no separator added in between.
        /// </summary>
        private const string LogPath = @"\LogFiles\SendMessage";
        #endregion

        #region Global Variables
        private string accountSid;
        private string token;
        private string senderNumber;
        private string apiUrl;
        private string recipientNumber;
        private string requestBody;
        private string provider;

        /// <summary>
        /// Scratch field that holds the name of the context parameter currently being written back;
        /// it is reused for each output key.
        /// </summary>
        private string contextKey;

        /// <summary>
        /// Built once per Send call, before the first WriteLog call, because WriteLog reads it on
        /// every call.
        /// </summary>
        private string logFilePath;

        private LogsHelper.LogLevel currentLogLevel;
        #endregion

        /// <summary>
        /// Send a message
        /// </summary>
        /// <param name="WFGEN_CONTEXT">DALVIVIO CONTEXT XML OBJECT PARAMETERS</param>
        /// <returns>RETURN GENERATED XML CONTEXT FROM SEND MESSAGE EXECUTION</returns>
        public string Send(string WFGEN_CONTEXT)
        {
            ContextParameters contextData = new ContextParameters(WFGEN_CONTEXT);

            // Initialize application configuration
            Configuration currentConfiguration;
            string designerPath;
            // Fills currentConfiguration and designerPath, which every later setting lookup and
            // the log path depend on.
            Helper.InitConfiguration(ref contextData, out currentConfiguration, out designerPath);

            // Enable logs if required
            currentLogLevel = ConvertHelper.Parse(currentConfiguration.AppSettings.Settings["SendMessageEnableLogs"]?.Value, false)
                ? LogsHelper.LogLevel.DEBUG
                : LogsHelper.LogLevel.NONE;

            // We store logs in the "LogFiles\SendMessage" directory next to the designer path.
            DateTime logDate = DateTime.UtcNow;
            // The date is taken in UTC, so the daily file rolls over at UTC midnight; zero padding
            // produces names such as yyyy-MM-dd.log in the SendMessage folder.
            logFilePath = designerPath + LogPath + $@"\{logDate.Year:D4}-{logDate.Month:D2}-{logDate.Day:D2}.log";

            #region Get REQUIRED parameters (BODY, TO)
            // Message body part
            if (contextData.Contains("BODY") && contextData["BODY"].HasValue)
            {
                // Unlike FROM, ACCOUNT_SID and AUTH_TOKEN, BODY is only checked for HasValue, so
                // an empty string is accepted and sent.
                requestBody = Convert.ToString(contextData["BODY"].Value);
            }
            else
            {
                contextData.Dispose();
                WriteLog(Resource.ErrorParameterBodyMissing, LogsHelper.LogLevel.INFO);
                throw new ArgumentException(Resource.ErrorParameterBodyMissing);
            }

            // Recipient number
            if (contextData.Contains("TO") && contextData["TO"].HasValue)
            {
                // TO is checked only for HasValue, so an empty recipient passes here and becomes
                // just "+" after FormatPhoneNumber.
                recipientNumber = Convert.ToString(contextData["TO"].Value);
            }
            else
            {
                contextData.Dispose();
                WriteLog(Resource.ErrorParameterToMissing, LogsHelper.LogLevel.INFO);
                throw new ArgumentException(Resource.ErrorParameterToMissing);
            }
            #endregion REQUIRED parameters (BODY, TO)

            #region Get Authentication parameters (FROM, ACCOUNT_SID, AUTH_TOKEN)
            // Sender number
            if (contextData.Contains("FROM") && contextData["FROM"].HasValue && contextData["FROM"].Value.ToString() != "")
            {
                senderNumber = Convert.ToString(contextData["FROM"].Value);
            }
            else
            {
                // This is the fallback when the context gives no non-empty FROM; a missing setting
                // becomes "", which the check below rejects.
                senderNumber = currentConfiguration.AppSettings.Settings["SendMessageFrom"]?.Value ?? "";

                if (senderNumber == "")
                {
                    contextData.Dispose();
                    WriteLog(Resource.ErrorParameterFromMissing, LogsHelper.LogLevel.INFO);
                    throw new ArgumentException(Resource.ErrorParameterFromMissing);
                }
            }

            // Account SID
            if (contextData.Contains("ACCOUNT_SID") && contextData["ACCOUNT_SID"].HasValue && contextData["ACCOUNT_SID"].Value.ToString() != "")
            {
                accountSid = Convert.ToString(contextData["ACCOUNT_SID"].Value);
            }
            else
            {
                // An account SID from the context takes priority; this configured value is used
                // only when the context value is absent or empty.
                accountSid = currentConfiguration.AppSettings.Settings["SendMessageAccountSID"]?.Value ?? "";

                if (accountSid == "")
                {
                    contextData.Dispose();
                    WriteLog(Resource.ErrorParameterAccountSidMissing, LogsHelper.LogLevel.INFO);
                    throw new ArgumentException(Resource.ErrorParameterAccountSidMissing);
                }
            }

            // Auth token
            if (contextData.Contains("AUTH_TOKEN") && contextData["AUTH_TOKEN"].HasValue && contextData["AUTH_TOKEN"].Value.ToString() != "")
            {
                token = Convert.ToString(contextData["AUTH_TOKEN"].Value);
            }
            else
            {
                // The token must end up non-empty, because the final log call uses it as the
                // search text in String.Replace, which throws on an empty search string.
                token = currentConfiguration.AppSettings.Settings["SendMessageAuthToken"]?.Value ?? "";

                if (token == "")
                {
                    contextData.Dispose();
                    WriteLog(Resource.ErrorParameterAuthTokenMissing, LogsHelper.LogLevel.INFO);
                    throw new ArgumentException(Resource.ErrorParameterAuthTokenMissing);
                }
            }
            #endregion Get Authentication parameters (FROM, ACCOUNT_SID, AUTH_TOKEN)

            #region Get Request parameters
            apiUrl = currentConfiguration.AppSettings.Settings["SendMessageApiUrl"]?.Value ?? "";

            if (apiUrl == "")
            {
                contextData.Dispose();
                WriteLog(Resource.ErrorWebConfigParameterApiUrlMissing, LogsHelper.LogLevel.INFO);
                throw new ArgumentException(Resource.ErrorWebConfigParameterApiUrlMissing);
            }

            provider = currentConfiguration.AppSettings.Settings["SendMessageProvider"]?.Value ?? "";

            // A missing provider is only logged and does not stop the send.
            if (provider == "")
            {
                WriteLog(Resource.ErrorWebConfigParameterProviderMissing, LogsHelper.LogLevel.INFO);
            }
            #endregion Get Request parameters

            #region Build apiUrl
            var apiUrlLength = apiUrl.Length;
            try {
                if (apiUrl[apiUrlLength-1] != Convert.ToChar("/"))
                {
                    apiUrl = apiUrl + "/" + accountSid + "/Messages.json";
                }
                else
                {
                    apiUrl = apiUrl + accountSid + "/Messages.json";
                }
            }
            catch
            {
                contextData.Dispose();
                WriteLog(Resource.ErrorWebConfigParameterApiUrlInvalid, LogsHelper.LogLevel.INFO);
                throw new ArgumentException(Resource.ErrorWebConfigParameterApiUrlInvalid);
            }
            #endregion Build apiUrl

            #region Create Request
            // Basic authentication credentials are "sid:token" encoded as UTF-8 bytes and then as
            // Base64.
            string authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(accountSid + ":" + token));

            // Both numbers are normalised to start with "+" only after all checks pass, so the
            // configured sender value itself is never changed.
            senderNumber = FormatPhoneNumber(senderNumber);

            recipientNumber = FormatPhoneNumber(recipientNumber);

            // Each value is URL-encoded separately, so "&", "=" or spaces in the body cannot break
            // the form fields.
            string requestData = "To=" + WebUtility.UrlEncode(recipientNumber) + "&From=" + WebUtility.UrlEncode(senderNumber) + "&Body=" + WebUtility.UrlEncode(requestBody);

            byte[] byteData = Encoding.UTF8.GetBytes(requestData);

            // The |= operator adds TLS 1.2 to the protocols already enabled without removing any,
            // and the change applies to the whole process.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            WriteLog($"SecurityProtocol: {ServicePointManager.SecurityProtocol}", LogsHelper.LogLevel.DEBUG);

            HttpWebRequest request = (HttpWebRequest)WebRequest.CreateHttp(apiUrl);
            request.Method = DefaultRequestMethod;
            request.ContentType = DefaultRequestContentType;
            request.Headers.Add("Authorization", authorization);

            // The body is written and the stream closed before GetResponse is called, which sends
            // the completed request.
            using (var postReqStream = request.GetRequestStream())
            {
                postReqStream.Write(byteData, 0, byteData.Length);
            }
            #endregion Create Request

            #region Get Response
            try
            {
                JObject successJson;
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader((response.GetResponseStream()) ?? throw new InvalidOperationException()))
                {
                    successJson = JObject.Parse(reader.ReadToEnd());
                }

                // All six fields are logged, but only the sid is written back into the context.
                var sid = successJson.SelectToken("sid").Value<string>();
                var dateCreated = successJson.SelectToken("date_created").Value<string>();
                var to = successJson.SelectToken("to").Value<string>();
                var from = successJson.SelectToken("from").Value<string>();
                var body = successJson.SelectToken("body").Value<string>();
                var status = successJson.SelectToken("status").Value<string>();

                WriteLog($"SendMessage: Message sid: {sid}, Date created: {dateCreated}, To: {to}, From: {from}, Body: {body}, Status: {status}", LogsHelper.LogLevel.DEBUG);

                contextKey = "MESSAGE_SID";
                // Output values are written only when the caller's context already declares the
                // key; no new parameter is created.
                if (contextData.Contains(contextKey))
                {
                    contextData[contextKey].Value = Convert.ToString(sid);
                }
            }
            catch (WebException errorMessage) when (apiUrl.Contains("twilio") && errorMessage.Response != null)
            {
                using (WebResponse response = errorMessage.Response)
                {
                    // Read the error returned by the provider
                    using (StreamReader reader = new StreamReader((response.GetResponseStream()) ?? throw new InvalidOperationException()))
                    {
                        JObject errorJson = JObject.Parse(reader.ReadToEnd());

                        var errorCode = errorJson.SelectToken("code").Value<string>();
                        var errorDetailedMessage = errorJson.SelectToken("message").Value<string>();
                        var errorMoreInfo = errorJson.SelectToken("more_info").Value<string>();
                        var errorStatus = errorJson.SelectToken("status").Value<string>();

                        WriteLog($"SendMessage Error: Provider error code: {errorCode}, Message: {errorDetailedMessage}, More info: {errorMoreInfo}, Status: {errorStatus}", LogsHelper.LogLevel.DEBUG);

                        contextKey = "ERROR_CODE";
                        if (contextData.Contains(contextKey))
                        {
                            contextData[contextKey].Value = Convert.ToString(errorCode);
                        }

                        contextKey = "ERROR_MESSAGE";
                        if (contextData.Contains(contextKey))
                        {
                            contextData[contextKey].Value = Convert.ToString(errorDetailedMessage);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged at INFO and rethrown unchanged, so the caller sees
                // the original exception.
                WriteLog(ex.Message, LogsHelper.LogLevel.INFO);
                throw;
            }
            #endregion Get Response

            #region Return
            // Update runs before GetXml, and Dispose runs only after the XML string has been
            // taken.
            contextData.Update();
            string contextReturn = contextData.GetXml();
            contextData.Dispose();

            // The token is replaced with asterisks wherever it appears in the returned XML before
            // that XML is logged.
            WriteLog($"SendMessage: contextReturn: {contextReturn.Replace(token, "********")}", LogsHelper.LogLevel.DEBUG);

            return contextReturn;
            #endregion Return
        }

        /// <summary>
        /// Format Phonenumber starts with '+'
        /// The format of phone numbers should follow the E.164 recommendation.
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns>phone-number</returns>
        private static string FormatPhoneNumber(string phoneNumber)
        {
            // An ordinal comparison checks for a literal leading "+": "+33123" is returned as is,
            // while "33123" becomes "+33123". No other digits or characters are checked or
            // removed.
            if (phoneNumber.StartsWith("+", StringComparison.Ordinal))
            {
                return phoneNumber;
            }

            return "+" + phoneNumber;
        }

        /// <summary>
        /// Write log information
        /// </summary>
        /// <param name="message"></param>
        private void WriteLog(string message, LogsHelper.LogLevel messageLogLevel)
        {
            // Carriage returns and line feeds are removed so each message stays on a single log
            // line. Both the configured level and the message's level are passed for the helper to
            // decide whether to write the entry.
            LogsHelper.LogFile.WriteLogEntry(
                logFilePath,
                Regex.Replace(message, $@"\n|\r", ""),
                currentLogLevel,
                messageLogLevel
            );
        }
    }
}
