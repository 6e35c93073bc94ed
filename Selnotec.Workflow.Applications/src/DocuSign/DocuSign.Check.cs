/*
 * Reads back a DocuSign envelope created earlier by Send. It loads the workflow context, sets up
 * logging for this call and refreshes the shared API client. It then fetches the envelope's status
 * and, when that status is accepted, attaches the combined signed document to the context. The
 * status is written to the context either way, and the updated context XML is returned.
 */
namespace Selnotec.Workflow.Applications.DocuSign
{
    using System;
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
        private const string ValidStatusListParam = "VALID_STATUS_LIST";

        // Context parameters output
        private const string DocuSignDocumentParam = "DOCUSIGN_DOCUMENT";
        private const string DocuSignStatusParam = "DOCUSIGN_STATUS";

        // Logs
        private const string LogCheckPath = @"\LogFiles\DocuSign\Check";
        private const string LogCheckAppSettingsName = "DocuSignCheckLogLevel";
        /// <summary>
        /// The enum's zero value, passed to ConvertHelper.Parse as the fallback for when the app
        /// setting is absent.
        /// </summary>
        private const LogsHelper.LogLevel DefaultLogLevel = default(LogsHelper.LogLevel);

        // Others
        private const string TempDownloadFolderPath = @"\Files\DocuSign\Check\Temp";

        private ContextParameters contextDalviVio;
        private string applicationDataPath;
        private string rsaDefaultPath;

        public string CheckAndDownload(string WFGEN_CONTEXT)
        {
            contextDalviVio = new ContextParameters(WFGEN_CONTEXT);

            Helper.InitConfiguration(ref contextDalviVio, out config, out applicationDataPath);
            CurrentLogLevel = (LogsHelper.LogLevel)ConvertHelper.Parse(config.AppSettings.Settings[LogCheckAppSettingsName]?.Value, (int)DefaultLogLevel);
            var now = DateTime.UtcNow;
            // One log file per UTC day, named with the zero-padded year, month and day, under the
            // application data path.
            LogFilePath = $@"{applicationDataPath}{LogCheckPath}\{now.Year:D4}-{now.Month:D2}-{now.Day:D2}.log";

            // The envelope id is the output of Send; without it there is no envelope to query, so
            // the call fails before any API access.
            if (!contextDalviVio.Contains(DocuSignEnvelopeIdParam))
            {
                WriteLog(string.Format(Resource.DocuSignMissingParameter, DocuSignEnvelopeIdParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.DocuSignMissingParameter, DocuSignEnvelopeIdParam));
            }

            var ValidStatusList = ContextHelper.GetParameterValue(contextDalviVio, ValidStatusListParam, "signed,completed,voided,declined");
            var envelopeId = ContextHelper.GetParameterValue(contextDalviVio, DocuSignEnvelopeIdParam, string.Empty);

            try
            {
                // Must run before any API use: it sets the static ApiClient and, on first use, the
                // Account that AccountId reads.
                UpdateToken();

                EnvelopesApi envelopesApi = new EnvelopesApi(ApiClient.Configuration);
                var envelopeStatusCurrent = envelopesApi.GetEnvelope(AccountId, envelopeId).Status;

                // ValidStatusList is one string, so this is a substring test: with the default
                // list, a status of "completed" passes and "sent" does not.
                if (ValidStatusList.Contains(envelopeStatusCurrent))
                {
                    // "combined" asks DocuSign for all of the envelope's documents merged into one
                    // file.
                    var file = envelopesApi.GetDocument(AccountId, envelopeId, "combined");
                    Helper.SetContextFileParameter(ref contextDalviVio, DocuSignDocumentParam, file, envelopesApi.ListDocuments(AccountId, envelopeId).EnvelopeDocuments.FirstOrDefault()?.Name, applicationDataPath + TempDownloadFolderPath);
                }

                // Written whether or not a document was downloaded, so the caller can see a status
                // that is not yet final.
                ContextHelper.SetParameterValue(contextDalviVio, DocuSignStatusParam, envelopeStatusCurrent);
                contextDalviVio.Update();
            }
            catch (Exception e)
            {
                WriteLog($"{e.Message}", LogsHelper.LogLevel.Error);
                WriteLog($"{e.StackTrace}", LogsHelper.LogLevel.Debug);
                // Only the message is kept in the new exception; the stack trace survives only in
                // the Debug log line above.
                throw new Exception(e.Message);
            }

            return contextDalviVio.GetXml();
        }

        #region private properties

        private LogsHelper.LogLevel CurrentLogLevel { get; set; }
        private string LogFilePath { get; set; }

        #endregion private properties
    }
}
