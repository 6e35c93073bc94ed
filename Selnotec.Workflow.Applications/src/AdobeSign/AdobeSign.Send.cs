/*
 * Sends PDF files from a workflow context to Adobe Sign for e-signature. Send builds the context
 * and configuration, checks the file and signer parameters, and turns them into the Signers list.
 * It then refreshes the access token and uploads each numbered FILE parameter as a transient
 * document. Last, SendAgreement creates one agreement over the uploaded documents and the signers,
 * and writes the returned agreement id back into the context. Send must run these steps in this
 * order: the upload and agreement calls use AccessToken and HostServer, and SendAgreement reads
 * Signers, which only Send fills.
 */
using Selnotec.My.Convertion;
using Selnotec.My.Logs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using DalviVio.My.Data;

namespace Selnotec.Workflow.Applications.AdobeSign
{
    public  partial class AdobeSign
    {
        private const string SignersNameParam = "SIGNER_NAME";
        private const string SignersNameListParam = "SIGNER_NAME_LIST";
        private const string SignersEmailParam = "SIGNER_EMAIL";
        private const string SignersEmailListParam = "SIGNER_EMAIL_LIST";
        private const string FileParam = "FILE";
        private const string SignerMessageParam = "SIGNER_MESSAGE";        
        private const string DataSeparatorParam = "DATA_SEPARATOR";
        private const string SignersRoleListParam = "SIGNER_ROLE_LIST";
        private const string SignersRoleParam = "SIGNER_ROLE";
        private const string AgreementNameParam = "AGREEMENT_NAME";
        private const string LogSendPath = "\\LogFiles\\AdobeSign\\Send";
        private const string LogSendAppSettingsName = "AdobeSignSendLogLevel";
        /// <summary>
        /// Each entry holds name, email and role, in that order. Its position in the list gives the
        /// signing order that SendAgreement sends.
        /// </summary>
        private List<(string, string, string)> Signers { get; set; }

        public string Send(string WFGEN_CONTEXT)
        {
            // InitConfiguration takes the context by ref, so it may replace it. It also fills
            // config and applicationDataPath, which the log level, the log path and the credential
            // properties below all read.
            contextDalviVio = new ContextParameters(WFGEN_CONTEXT);

            Helper.InitConfiguration(ref contextDalviVio, out config, out applicationDataPath);

            // The level comes from the AdobeSignSendLogLevel app setting, with DefaultLogLevel
            // passed as the fallback.
            CurrentLogLevel = (LogsHelper.LogLevel)ConvertHelper.Parse(config?.AppSettings.Settings[LogSendAppSettingsName]?.Value, (int)DefaultLogLevel);
 
            var DateTimeUTC = DateTime.UtcNow;
            // Logs go to one file per UTC day under the application data path. The file name is
            // the zero-padded year, month and day joined by hyphens.
            LogFilePath = $"{applicationDataPath}{LogSendPath}\\{DateTimeUTC.Year:D4}-{DateTimeUTC.Month:D2}-{DateTimeUTC.Day:D2}.log";

            if (contextDalviVio == null)
            {
                throw new NullReferenceException($"Invalid DalviVio context");
            }

            // Only FILE1 is required here; any further numbered files are picked up by the upload
            // loop.
            if (!contextDalviVio.Contains(FileParam + "1"))
            {
                WriteLog(string.Format(Resource.AdobeSignMissingParameter, FileParam + "1"), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.AdobeSignMissingParameter, FileParam + "1"));
            }
            // Names may come as one separated list or as numbered parameters, and at least one of
            // the two forms must exist. The email check below uses the same rule.
            if (!contextDalviVio.Contains(SignersNameListParam) && !contextDalviVio.Contains(SignersNameParam + "1"))
            {
                WriteLog(string.Format(Resource.AdobeSignMissingParameter, SignersNameListParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.AdobeSignMissingParameter, SignersNameListParam));
            }
            if (!contextDalviVio.Contains(SignersEmailListParam) && !contextDalviVio.Contains(SignersEmailParam+"1"))
            {
                WriteLog(string.Format(Resource.AdobeSignMissingParameter, SignersEmailListParam), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.AdobeSignMissingParameter, SignersEmailListParam));
            }
            // The list form and the numbered form cannot be mixed for the same field. The checks
            // reject both forms being present for names, emails and roles.
            if (contextDalviVio.Contains(SignersNameListParam) && contextDalviVio.Contains(SignersNameParam + "1"))
            {
                WriteLog(string.Format(Resource.AdobeSignDuplicatedParameter, SignersNameListParam, SignersNameParam + "1"), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.AdobeSignDuplicatedParameter, SignersNameListParam, SignersNameParam + "1"));
            }
            if (contextDalviVio.Contains(SignersEmailListParam) && contextDalviVio.Contains(SignersEmailParam + "1"))
            {
                WriteLog(string.Format(Resource.AdobeSignDuplicatedParameter, SignersEmailListParam, SignersEmailParam + "1"), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.AdobeSignDuplicatedParameter, SignersEmailListParam, SignersEmailParam + "1"));
            }
            if (contextDalviVio.Contains(SignersRoleListParam) && contextDalviVio.Contains(SignersRoleParam + "1"))
            {
                WriteLog(string.Format(Resource.AdobeSignDuplicatedParameter, SignersRoleListParam, SignersRoleParam + "1"), LogsHelper.LogLevel.Error);
                throw new ArgumentException(string.Format(Resource.AdobeSignDuplicatedParameter, SignersRoleListParam, SignersRoleParam + "1"));
            }

            Signers = new List<(string, string, string)>();
            // This branch runs when either list is given. The other field may still use numbered
            // parameters, which is why names and emails each pick their own source below.
            if (contextDalviVio.Contains(SignersNameListParam) || contextDalviVio.Contains(SignersEmailListParam))
            {
                // Only the first character of DATA_SEPARATOR is used, and it defaults to a comma.
                // For example, "Ann;Bob" with separator ";" yields two names.
                var DataSeparator = ContextHelper.GetParameterValue(contextDalviVio, DataSeparatorParam, ",").ToCharArray();
                List<string> signersName = contextDalviVio.Contains(SignersNameListParam) ? ContextHelper.GetParameterValue(contextDalviVio, SignersNameListParam, "").Split(DataSeparator[0]).ToList() : ContextHelper.GetNumberedValues(contextDalviVio, SignersNameParam);
                // An absent email list is read from the numbered email parameters instead.
                List<string> signersEmail = contextDalviVio.Contains(SignersEmailListParam) ? ContextHelper.GetParameterValue(contextDalviVio, SignersEmailListParam, "").Split(DataSeparator[0]).ToList() : ContextHelper.GetNumberedValues(contextDalviVio, SignersEmailParam);
                string SignersRole= ContextHelper.GetParameterValue(contextDalviVio, SignersRoleListParam, "");
                // An absent or empty role list gives an empty list, so the roles then come from
                // numbered parameters in the loop.
                List<string> signersRole = string.IsNullOrEmpty(SignersRole) ? new List<string>() : SignersRole.Split(DataSeparator[0]).ToList();

                if (signersName.Count != signersEmail.Count)
                {
                    WriteLog("Number of names doesn't match with emails", LogsHelper.LogLevel.Error);
                    throw new Exception("Number of names doesn't match with emails");
                }

                // The role list is optional, but if given it must have exactly one role per
                // signer.
                if (signersRole.Count != 0 && signersRole.Count != signersName.Count)
                {
                    WriteLog("Number of role doesn't match with name", LogsHelper.LogLevel.Error);
                    throw new Exception("Number of role doesn't match with name");
                }

                for (int i = 0; i < signersName.Count; i++)
                {
                    // The numbered role for this position is used unless a role list exists, in
                    // which case the list entry replaces it. An empty role is later sent as
                    // SIGNER.
                    string temprole = ContextHelper.GetParameterValue(contextDalviVio, $"{SignersRoleParam}{i + 1}", "");
                    if (signersRole.Count != 0)
                    {
                        temprole = signersRole[i];
                    }
                    Signers.Add((signersName[i], signersEmail[i], temprole));
                }
            }
            else
            {
                // Numbered scan starting at 1. It stops at the first index missing either a name
                // or an email. For example, NAME1, EMAIL1 and NAME2 alone yield one signer. Roles
                // here default to SIGNER.
                bool continueAddingSigners = true;
                int signers_counter = 0;
                while (continueAddingSigners)
                {
                    signers_counter++;
                    if (contextDalviVio.Contains($"{SignersNameParam}{signers_counter}") && contextDalviVio.Contains($"{SignersEmailParam}{signers_counter}"))
                    {
                        Signers.Add((
                            ContextHelper.GetParameterValue(contextDalviVio, $"{SignersNameParam}{signers_counter}", ""),
                            ContextHelper.GetParameterValue(contextDalviVio, $"{SignersEmailParam}{signers_counter}", ""),
                            ContextHelper.GetParameterValue(contextDalviVio, $"{SignersRoleParam}{signers_counter}", "SIGNER")
                            ));
                    }
                    else
                    {
                        continueAddingSigners = false;
                    }

                }
            }

            // The token must be refreshed before any upload because every API call below sends it
            // as the bearer header.
            try
            {
                UpdateAccessToken();
            }
            catch(Exception ex)
            {
                WriteLog("Error during Access Token update", LogsHelper.LogLevel.Error);
                WriteLog("Exception: " + ex.Message, LogsHelper.LogLevel.Debug);
                throw;
            }

            var continueReadingFiles = true;
            var id = 1;
            var DocumentIdList = new List<string>();

            while (continueReadingFiles)
            {

                try
                {
                    // Files are read in number order until the first FILEn that is absent or not a
                    // file reference. For example, FILE1, FILE2 and FILE4 upload only the first
                    // two.
                    if (contextDalviVio != null && (contextDalviVio.Contains($"{FileParam}{id}") && (contextDalviVio[$"{FileParam}{id}"].Type == typeof(ContextFileReference))))
                    {
                        var fileReference = (ContextFileReference)contextDalviVio[$"{FileParam}{id}"].Value;

                        using (var httpClient = new HttpClient())
                        {
                            httpClient.DefaultRequestHeaders.Accept.Clear();
                            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
                            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));


                            if (fileReference == null)
                            {
                                throw new NullReferenceException($"Unable to get the file reference for {FileParam}{id}");
                            }

                            // The multipart body carries the file bytes as a PDF part named File,
                            // plus a separate File-Name part holding the bare file name.
                            MultipartFormDataContent form = new MultipartFormDataContent();

                            ByteArrayContent fileContent = new ByteArrayContent(File.ReadAllBytes(fileReference.Path));
                            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
                            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                            {
                                Name = "File",
                                FileName = Path.GetFileName(fileReference.Path)
                            };
                            form.Add(fileContent);
                            form.Add(new StringContent(Path.GetFileName(fileReference.Path)), "\"File-Name\"");

                            // The transientDocuments endpoint returns JSON holding
                            // transientDocumentId. The ids are collected in file order, and that
                            // order becomes fileInfos in the agreement.
                            HttpResponseMessage uploadResponse = httpClient.PostAsync(HostServer + $"/api/rest/v6/transientDocuments", form).Result;
                            dynamic transientDocumentResponse = JsonConvert.DeserializeObject(uploadResponse.Content.ReadAsStringAsync().Result);

                            if (transientDocumentResponse == null)
                            {
                                throw new Exception($"Unable to get an upload ID for {FileParam}{id}");
                            }

                            DocumentIdList.Add(transientDocumentResponse["transientDocumentId"].ToString());

                            // The counter advances only after a successful upload, so the catch
                            // below reports the index of the failing file.
                            id++;
                        }
                    }
                    else
                    {
                        continueReadingFiles = false;
                    }
                }
                catch (Exception ex)
                {
                    WriteLog($"Error during reading files {FileParam}{id}", LogsHelper.LogLevel.Error);
                    WriteLog("Exception: " + ex.Message, LogsHelper.LogLevel.Debug);
                    throw;
                }
            }

            try
            {
                SendAgreement(DocumentIdList);
            }
            catch (Exception ex)
            {
                WriteLog("Error during sending agreement", LogsHelper.LogLevel.Error);
                WriteLog("Exception: " + ex.Message, LogsHelper.LogLevel.Debug);
                throw;
            }

            // The returned XML includes the agreement id that SendAgreement stored.
            return contextDalviVio?.GetXml();
        }
        /// <summary>
        /// Builds the agreement JSON from the transient document ids and Signers, posts it to the
        /// agreements endpoint, and stores the resulting id in the context.
        /// </summary>
        private void SendAgreement(List<string> documentIdList)
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var FilesList = new object[documentIdList.Count];
                for (int i = 0; i < documentIdList.Count; i++)
                {
                     FilesList[i] = new { transientDocumentId = documentIdList[i] };
                }

                var SignersList = new object[Signers.Count];
                for (int i = 0; i < Signers.Count; i++)
                {
                    // Each signer becomes its own participant set with a single member. order is
                    // i+1, so signers sign one after another in list order. An empty role falls
                    // back to SIGNER.
                    var TempSigner = new
                    {
                        recipientSetMembers = new[]
                        {
                            new {
                                email = Signers[i].Item2
                            }
                        },
                        order = i+1,
                        recipientSetRole = string.IsNullOrEmpty(Signers[i].Item3)? "SIGNER": Signers[i].Item3,
                        name = Signers[i].Item1

                    };
                    SignersList[i] = TempSigner;
                }

                // The agreement name defaults to "DalviVio" and the message to an empty string.
                // The state IN_PROCESS asks for the agreement to be sent on creation.
                string jsonString = JsonConvert.SerializeObject(new
                {
                    fileInfos = FilesList,
                    participantSetsInfo = SignersList,
                    name = ContextHelper.GetParameterValue(contextDalviVio, AgreementNameParam, "DalviVio"),
                    signatureType = "ESIGN",
                    state = "IN_PROCESS",
                    message = ContextHelper.GetParameterValue(contextDalviVio, SignerMessageParam, "")
                });

                HttpResponseMessage response = httpClient.PostAsync(HostServer + $"/api/rest/v6/agreements", new StringContent(jsonString, Encoding.UTF8, "application/json")).Result;

                dynamic sendAgreementReponse = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);


                // The id goes into ADOBESIGN_AGREEMENT_ID, the parameter CheckAndDownload
                // requires. Update then writes the changed context.
                ContextHelper.SetParameterValue(contextDalviVio, AdobeSignAgreementIdParam, sendAgreementReponse?["id"].ToString());
                contextDalviVio?.Update();
            }
        }
    }
}
