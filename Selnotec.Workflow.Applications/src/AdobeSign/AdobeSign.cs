/*
 * Holds the Adobe Sign state shared by both entry points, namely the context, the configuration,
 * the log settings and the access token, and checks an agreement's progress. Each connection
 * setting (client id, secret, host and refresh token) is read from a context parameter first, with
 * an app setting as the fallback. UpdateAccessToken trades the refresh token for an access token
 * through /oauth/refresh. CheckAndDownload reads the agreement id written by Send, fetches the
 * agreement status, and downloads the combined signed document when the status is in the accepted
 * list. It always records the status in the context.
 */
using Selnotec.My.Convertion;
using Selnotec.My.Logs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;
using DalviVio.My.Data;

namespace Selnotec.Workflow.Applications.AdobeSign
{
    public partial class AdobeSign
    {
        private const string ValidStatusListParam = "VALID_STATUS_LIST";
        private const string AdobeSignDocumentParam = "ADOBESIGN_DOCUMENT";
        private const string AdobeSignStatusParam = "ADOBESIGN_STATUS";
        private const string LogCheckPath = "\\LogFiles\\AdobeSign\\Check";
        private const string LogCheckAppSettingsName = "AdobeSignCheckLogLevel";
        private const string TempDownloadFolderPath = "\\Files\\AdobeSign\\Check\\Temp";
        /// <summary>
        /// This is the enum's default value, used when the log level app setting is missing.
        /// </summary>
        private const LogsHelper.LogLevel DefaultLogLevel = default(LogsHelper.LogLevel);
        private const string AdobeSignAgreementIdParam = "ADOBESIGN_AGREEMENT_ID";
        /// <summary>
        /// The field is static, so every instance shares it, and each entry point overwrites it
        /// through InitConfiguration.
        /// </summary>
        private static Configuration config;
        private string applicationDataPath;
        private ContextParameters contextDalviVio;
        private LogsHelper.LogLevel CurrentLogLevel { get; set; }
        private string LogFilePath { get; set; }
        private string AccessToken { get; set; }
        private const string ClientIdParam = "ADOBESIGN_CLIENT_ID";
        private const string ClientIdAppSettingsName = "AdobeSignClientId";
        /// <summary>
        /// The property is evaluated on each access, so contextDalviVio and config must already be
        /// set by an entry point.
        /// </summary>
        private string ClientId => ContextHelper.GetParameterValue(contextDalviVio, ClientIdParam, config?.AppSettings.Settings[ClientIdAppSettingsName]?.Value);
        private const string ClientSecretParam = "ADOBESIGN_CLIENT_SECRET";
        private const string ClientSecretAppSettingsName = "AdobeSignClientSecret";
        private string ClientSecret => ContextHelper.GetParameterValue(contextDalviVio, ClientSecretParam, config?.AppSettings.Settings[ClientSecretAppSettingsName]?.Value);
        private const string HostServerParam = "ADOBESIGN_HOST_SERVER";
        private const string HostServerAppSettingsName = "AdobeSignHostServer";
        private string HostServer => ContextHelper.GetParameterValue(contextDalviVio, HostServerParam, config?.AppSettings.Settings[HostServerAppSettingsName]?.Value);
        private const string RefreshTokenParam = "ADOBESIGN_REFRESH_TOKEN"; 
        private const string RefreshTokenAppSettingsName = "AdobeSignRefreshToken";
        private string RefreshToken => ContextHelper.GetParameterValue(contextDalviVio, RefreshTokenParam, config?.AppSettings.Settings[RefreshTokenAppSettingsName]?.Value);
        /// <summary>
        /// Posts a refresh_token grant with the client credentials to /oauth/refresh and stores
        /// access_token. It throws when the response or that field is missing. Callers must run it
        /// before any bearer-authenticated request.
        /// </summary>
        private void UpdateAccessToken()
        {
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));

                HttpResponseMessage response = httpClient.PostAsync(HostServer + "/oauth/refresh",
                new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("grant_type", "refresh_token"),
                    new KeyValuePair<string, string>("client_id", ClientId),
                    new KeyValuePair<string, string>("client_secret", ClientSecret),
                    new KeyValuePair<string, string>("refresh_token", RefreshToken)
                })).Result;

                dynamic accessTokenResponse = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                if (accessTokenResponse == null)
                {
                    throw new NullReferenceException("Unable to get Access token");
                }

                AccessToken = accessTokenResponse.access_token?.ToString();

                if (AccessToken == null)
                {
                    throw new NullReferenceException("Unable to get Access token");
                }
            }
        }
        /// <summary>
        /// Each entry is written as level;message, with all CR and LF characters removed so one
        /// message takes exactly one line. The current and message levels are both passed to
        /// WriteLogEntry.
        /// </summary>
        private void WriteLog(string message, LogsHelper.LogLevel messageLogLevel)
        {
            string DataString = $"{messageLogLevel};{message}";
            LogsHelper.LogFile.WriteLogEntry(
                LogFilePath,
                System.Text.RegularExpressions.Regex.Replace(DataString, @"\n|\r", ""),
                CurrentLogLevel,
                messageLogLevel);
        }
        /// <summary>
        /// Needs ADOBESIGN_AGREEMENT_ID, normally set by Send. It logs to a daily file under the
        /// Check folder, built the same way as in Send.
        /// </summary>
        public string CheckAndDownload(string WFGEN_CONTEXT)
        {
            contextDalviVio = new ContextParameters(WFGEN_CONTEXT);
            Helper.InitConfiguration(ref contextDalviVio, out config, out applicationDataPath);

            CurrentLogLevel = (LogsHelper.LogLevel)ConvertHelper.Parse(config?.AppSettings.Settings[LogCheckAppSettingsName]?.Value, (int)DefaultLogLevel);
            var DateTimeUTC = DateTime.UtcNow;
            LogFilePath = $"{applicationDataPath}{LogCheckPath}\\{DateTimeUTC.Year:D4}-{DateTimeUTC.Month:D2}-{DateTimeUTC.Day:D2}.log";

            if (contextDalviVio == null)
            {
                throw new NullReferenceException($"Invalid DalviVio context");
            }

            if (!contextDalviVio.Contains(AdobeSignAgreementIdParam))
            {
                WriteLog(string.Format(Resource.AdobeSignMissingParameter, AdobeSignAgreementIdParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.AdobeSignMissingParameter, AdobeSignAgreementIdParam));
            }
            // The accepted statuses default to SIGNED, APPROVED, CANCELLED, EXPIRED and ARCHIVED,
            // and VALID_STATUS_LIST can override them.
            var validStatusList = ContextHelper.GetParameterValue(contextDalviVio, ValidStatusListParam, "SIGNED,APPROVED,CANCELLED,EXPIRED,ARCHIVED");
            var adobeSignAgreementId = ContextHelper.GetParameterValue(contextDalviVio, AdobeSignAgreementIdParam, "");

            try
            {
                UpdateAccessToken();
                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
                    httpClient.DefaultRequestHeaders.Accept.Clear();

                    // The agreement GET returns JSON whose status field drives the download
                    // decision.
                    HttpResponseMessage response = httpClient.GetAsync(HostServer + $"/api/rest/v6/agreements/{adobeSignAgreementId}").Result;
                    dynamic getAgreementInfo = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);

                    if (getAgreementInfo == null)
                    {
                        throw new NullReferenceException("Unable to get a valid result");
                    }

                    var adobeSignStatus = getAgreementInfo.status?.ToString();
                    if (adobeSignStatus == null)
                    {
                        throw new NullReferenceException("Unable to get the status");
                    }

                    // This is string.Contains on the raw list text, so the status is matched as a
                    // substring, not against parsed items.
                    if (validStatusList.Contains(adobeSignStatus))
                    {
                        HttpResponseMessage downloadcombinedDocumentResponse = httpClient.GetAsync(HostServer + $"/api/rest/v6/agreements/{adobeSignAgreementId}/combinedDocument").Result;
                        // A non-success download status throws here and reaches the catch below.
                        downloadcombinedDocumentResponse.EnsureSuccessStatusCode();
                        var streamToWrite = downloadcombinedDocumentResponse.Content.ReadAsStreamAsync().Result;
                        // The PDF stream is stored as the ADOBESIGN_DOCUMENT file parameter named
                        // document.pdf, using the temp folder under the application data path.
                        Helper.SetContextFileParameter(ref contextDalviVio, AdobeSignDocumentParam, streamToWrite, "document.pdf", applicationDataPath + TempDownloadFolderPath);
                    }
                    // The status is written whether or not it was in the accepted list.
                    ContextHelper.SetParameterValue(contextDalviVio, AdobeSignStatusParam, adobeSignStatus);
                    contextDalviVio?.Update();
                }
            }
            catch (Exception ex)
            {
                // The stack trace is logged at Debug before being rethrown as a new exception that
                // carries only the message.
                WriteLog(ex.Message, LogsHelper.LogLevel.Error);
                WriteLog(ex.StackTrace, LogsHelper.LogLevel.Debug);
                throw new Exception(ex.Message);
            }

            return contextDalviVio?.GetXml();
        }

    }
}
