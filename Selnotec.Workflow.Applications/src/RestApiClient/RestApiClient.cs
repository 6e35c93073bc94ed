/*
 * Sends one HTTP request described by a workflow context string and writes the response back into
 * that context, returning the updated context as XML. Send and SendHttpPost both parse the context
 * into ContextParameters and pass it to SendWithContext. SendHttpPost first strips system,
 * authentication, URL and JSON-shaping parameters and forces a POST with a named payload.
 * SendWithContext loads configuration into instance fields (log path, log level, temp folder,
 * response limit, timeout) that every later step reads, so it must run before SendWebRequest and
 * ReadWebResponse. SendWebRequest builds URL, headers and body from APP_* parameters.
 * ReadWebResponse copies status, content, type, a file copy and parsed JSON back into the context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Selnotec.My;
using Selnotec.My.Convertion;
using Selnotec.My.IO;
using Selnotec.My.Logs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DalviVio.My.Data;
using static Selnotec.My.Logs.LogsHelper;
using static Selnotec.My.Logs.LogsHelper.LogLevel;

namespace Selnotec.Workflow.Applications.RestApiClient
{
    /// <summary>
    /// The only public entry points are Send and SendHttpPost. The fields below are overwritten by
    /// each call, so every call on one instance shares them.
    /// </summary>
    public class RestApiClient
    {
        /// <summary>
        /// Initial capacity for StreamToByteArray. The buffer doubles whenever a response is
        /// larger.
        /// </summary>
        private const int BufferSize = 80400;
        /// <summary>
        /// Compared in ReadStream against the decoded string length, so the limit counts
        /// characters, not bytes. It is the fallback when the
        /// "&lt;application&gt;MaxResponseLength" setting is absent.
        /// </summary>
        private const int DefaultMaxResponseLength = 4194304; //4MB.
        private const int DefaultRequestTimeout = 30000; //30 Segundos.
        /// <summary>
        /// Upper bound applied in SendWebRequest to APP_TIMEOUT or the configured timeout, in
        /// milliseconds.
        /// </summary>
        private const int MaxRequestTimeout = 3600000; //1 Hora = 1,000 * 60 * 60.
        private const LogLevel DefaultLogLevel = None;
        private const string DefaultContentType = JsonContentType;
        private const string DefaultRequestMethod = "GET";
        /// <summary>
        /// Appended to the configuration directory. Response files are created under it, and the
        /// optional cleanup deletes temporal folders there.
        /// </summary>
        private const string FilePath = "\\Files\\RestApiClient";
        private const string FormUrlEncodedContentType = "application/x-www-form-urlencoded";
        /// <summary>
        /// The Z is a literal, so DateTime parameters are written as stored, without any conversion
        /// to UTC.
        /// </summary>
        private const string Iso8601Pattern = "yyyy-MM-dd'T'HH:mm:ss'Z'";
        private const string JsonContentType = "application/json";
        private const string LogPath = "\\LogFiles\\";
        /// <summary>
        /// Naming conventions for context parameters. APP_HEADER_Accept becomes the Accept header
        /// and APP_URL_id fills {id} in APP_URL. A name ending in __JSON has its value parsed as
        /// JSON. Names ending in __0, __1 and so on are gathered into one array. A name ending in
        /// __JSONPATH is kept out of the body.
        /// </summary>
        private const string RegexHeaders = "^APP_HEADER_";
        private const string RegexJsonIndexParameters = "__\\d+$";
        private const string RegexJsonPathParameters = "__JSONPATH$";
        private const string RegexJsonSubParameters = "__JSON$";
        private const string RegexUrlParameters = "^APP_URL_";
        private const string ResponseFileName = "response";
        private const string RestApiClientApplicationName = "RestApiClient";
        /// <summary>
        /// Values of APP_CONTENT_TYPE for SendHttpPost. Only URLENCODED selects form encoding; any
        /// other value, or none, gives JSON.
        /// </summary>
        private const string SendHttpPostJsonContentType = "JSON";
        private const string SendHttpPostPayloadKeyName = "payload";
        private const string SendHttpPostRequestMethod = "POST";
        private const string SendHttpPostUrlEncodedContentType = "URLENCODED";
        private const string SendHttpPostApplicationName = "SendHttpPost";
        /// <summary>
        /// These fields are set by SendWithContext and read by the helpers of the same call.
        /// </summary>
        private int maxResponseLength;
        private LogLevel currentLogLevel;
        private string logFilePath;
        private string tempFolderPath;
        private int requestTimeOut;

        /// <summary>
        /// Uses the context as given, so every APP_* parameter described above is honoured.
        /// </summary>
        public string Send(string WFGEN_CONTEXT)
        {
            var contextDalviVio = new ContextParameters(WFGEN_CONTEXT);
            return SendWithContext(contextDalviVio, RestApiClientApplicationName);
        }

        public string SendHttpPost(string WFGEN_CONTEXT)
        {
            var contextDalviVio = new ContextParameters(WFGEN_CONTEXT);
            // APP_CONTENT_TYPE must be read here, because PrepareContextForSendHttpPost removes it
            // on the next line.
            var contentType = contextDalviVio.GetParameterValue("APP_CONTENT_TYPE", SendHttpPostJsonContentType);
            PrepareContextForSendHttpPost(contextDalviVio);
            // These three parameters are added after the cleanup, which would otherwise remove
            // them. The payload name makes a form-encoded body look like payload=<url-encoded
            // JSON>. GetRequestPayload reads the payload name only for form encoding, so it has no
            // effect on JSON bodies.
            contextDalviVio.Add(new ContextParameter(typeof(string),
                contentType == SendHttpPostUrlEncodedContentType ? FormUrlEncodedContentType : JsonContentType, "APP_REQUEST_CONTENT_TYPE"));
            contextDalviVio.Add(new ContextParameter(typeof(string), SendHttpPostRequestMethod, "APP_METHOD"));
            contextDalviVio.Add(
                new ContextParameter(typeof(string), SendHttpPostPayloadKeyName, "APP_REQUEST_CONTENT_PAYLOAD_NAME"));
            return SendWithContext(contextDalviVio, SendHttpPostApplicationName);
        }

        /// <summary>
        /// The configuration init may replace the context through ref. The log file is named by the
        /// current UTC year, month and day under LogFiles\&lt;applicationName&gt;.
        /// </summary>
        private string SendWithContext(ContextParameters contextDalviVio, string applicationName)
        {
            Helper.InitConfiguration(ref contextDalviVio, out var configuration, out var directoryPath);
            var utcNow = DateTime.UtcNow;
            logFilePath = directoryPath + LogPath + applicationName +
                              $"\\{utcNow.Year:D4}-{utcNow.Month:D2}-{utcNow.Day:D2}.log";
            // Log level and response limit use keys prefixed by the application name. The timeout
            // key is fixed to RestApiClientRequestTimeout for both entry points.
            currentLogLevel =
                (LogLevel)ConvertHelper.Parse(
                    configuration.AppSettings.Settings[applicationName + "LogLevel"]?.Value, (int)DefaultLogLevel);
            tempFolderPath = directoryPath + FilePath;
            maxResponseLength = ConvertHelper.Parse(
                configuration.AppSettings.Settings[applicationName + "MaxResponseLength"]?.Value,
                DefaultMaxResponseLength);
            requestTimeOut = ConvertHelper.Parse(
                configuration.AppSettings.Settings["RestApiClientRequestTimeout"]?.Value, DefaultRequestTimeout);
            // Cleanup runs only for Send. A failure is logged and swallowed so the request still
            // goes out. WriteLog is usable here because the log fields were assigned above.
            if (applicationName == RestApiClientApplicationName)
            {
                var needFilesCleanUp = ConvertHelper.Parse(
                    configuration.AppSettings.Settings["RestApiClientEnableFilesCleanUp"]?.Value, false);
                if (needFilesCleanUp)
                {
                    try
                    {
                        WriteLog("Deleting temporal folders...", Debugging);
                        IOHelper.DeleteTemporalFolders(tempFolderPath, DateTime.UtcNow);
                    }
                    catch (Exception e)
                    {
                        WriteLog(e.Message, Informative);
                    }
                }
            }
            // The request body is written inside SendWebRequest. The response is fetched and
            // applied here. The context is serialized before it is disposed.
            var webRequest = SendWebRequest(contextDalviVio);
            ReadWebResponse(webRequest, contextDalviVio);
            var contextReturn = contextDalviVio.GetXml();
            contextDalviVio.Dispose();
            WriteLog("contextReturn: " + contextReturn, Debugging);
            return contextReturn;
        }

        /// <summary>
        /// Without APP_RESPONSE_IGNORE_ERROR, any status of 300 or more ends in an exception whose
        /// message is the response body. With the flag set, error responses are stored in the
        /// context like successful ones. A WebException without a response, such as a timeout or a
        /// connection failure, is always rethrown.
        /// </summary>
        private void ReadWebResponse(WebRequest webRequest, ContextParameters context)
        {
            var isErrorIgnored = context.GetParameterValue("APP_RESPONSE_IGNORE_ERROR", false);
            try
            {
                using var webResponse = (HttpWebResponse)webRequest.GetResponse();
                var responseStatus = Convert.ToInt32(webResponse.StatusCode);
                // ReadStream may throw for an oversized body before any logging. That exception,
                // and the one thrown below for status 300 or more, are caught by the general catch
                // at the end, logged and rethrown.
                var responseContent = ReadStream(webResponse.GetResponseStream());
                var responseContentType = webResponse.ContentType;
                WriteLog($"Request URL: {webRequest.RequestUri}", Informative);
                WriteLog($"Request ContentLength: {webRequest.ContentLength}", Informative);
                WriteLog($"Response Status: {responseStatus}", Informative);
                WriteLog("Response Content Type: " + responseContentType, Informative);
                WriteLog("Response Content: " + responseContent, Informative);
                if (responseStatus >= 300 && !isErrorIgnored)
                {
                    throw new Exception(responseContent);
                }
                UpdateContextWithResponse(context, responseStatus, responseContent, responseContentType);
            }
            catch (WebException e)
            {
                // Exceptions thrown inside this catch block, at the throw below, do not reach the
                // sibling catch (Exception) and are not logged a second time.
                if (e.Response != null)
                {
                    var webException = (HttpWebResponse)e.Response;
                    var responseStatus = Convert.ToInt32(webException.StatusCode);
                    var responseContent = ReadStream(webException.GetResponseStream());
                    var responseContentType = webException.ContentType;
                    WriteLog(
                        $"Response Error Status: {responseStatus} , Url: {webRequest.RequestUri}, Response Error: {e.Message}",
                        Informative);
                    WriteLog("Response Error Content: " + responseContent, Debugging);
                    if (!isErrorIgnored)
                    {
                        throw new Exception(responseContent);
                    }
                    UpdateContextWithResponse(context, responseStatus, responseContent, responseContentType);
                }
                else
                {
                    WriteLog("Response Error: " + e.Message, Informative);
                    throw;
                }
            }
            catch (Exception ex)
            {
                WriteLog("Response Error: " + ex.Message, Informative);
                throw;
            }
        }

        /// <summary>
        /// The whole body is read into memory and decoded as UTF-8 whatever charset the server
        /// declares. Only then is its length checked. For example, a limit of 4194304 rejects a
        /// body that decodes to 4194305 characters.
        /// </summary>
        private string ReadStream(Stream stream)
        {
            var result = Encoding.UTF8.GetString(StreamToByteArray(stream, BufferSize));
            if (result.Length > maxResponseLength)
            {
                WriteLog(string.Format(Resource.ExceededLengthResponseContent, maxResponseLength), Debugging);
                throw new Exception(string.Format(Resource.ExceededLengthResponseContent, maxResponseLength));
            }
            return result;
        }

        /// <summary>
        /// APP_RESPONSE_STATUS is written only if the caller declared it, and it keeps its declared
        /// type. A double parameter receives 404.0 and any other type receives "404".
        /// APP_RESPONSE_CONTENT_IS_ARRAY is "Y" only when the whole body parses as a JSON array.
        /// JSON parsing errors are logged and rethrown, so the call fails.
        /// </summary>
        private void UpdateContextWithResponse(ContextParameters context, int responseStatus, string responseContent,
            string responseContentType)
        {
            context.SetParameterValue("APP_RESPONSE_CONTENT", responseContent);
            WriteLog("Response Content: " + responseContent, Debugging);
            SetContextFileParameter(context, "APP_RESPONSE_CONTENT_FILE", responseContent, responseContentType);
            if (context.Contains("APP_RESPONSE_STATUS"))
            {
                if (context["APP_RESPONSE_STATUS"].Type == typeof(double))
                {
                    context.SetParameterValue("APP_RESPONSE_STATUS", Convert.ToDouble(responseStatus));
                }
                else
                {
                    context.SetParameterValue("APP_RESPONSE_STATUS", responseStatus.ToString());
                }
            }
            WriteLog($"Response Status: {responseStatus}", Debugging);
            context.SetParameterValue("APP_RESPONSE_CONTENT_TYPE", responseContentType);
            WriteLog("Response Content Type: " + responseContentType, Debugging);
            context.SetParameterValue("APP_RESPONSE_CONTENT_IS_ARRAY", IsJsonArray(responseContent) ? "Y" : "N");
            if (ContextHelper.IsJson(responseContent))
            {
                try
                {
                    JsonHelper.UpdateContextWithJson(ref context, responseContent);
                }
                catch (Exception e)
                {
                    WriteLog("Error during JSON content parsing " + responseContent, Errors);
                    WriteLog("Message: " + e.Message, Errors);
                    WriteLog("Stack trace: " + e.StackTrace, Debugging);
                    throw;
                }
            }
            context.Update();
        }

        /// <summary>
        /// Does nothing unless the caller declared the parameter. A content type containing
        /// application/json, such as "application/json; charset=utf-8", gives response.json;
        /// anything else gives response.txt. The file on disk gets a GUID name. The reference's
        /// Name is "response.json" or "response.txt", while Path points at the GUID file.
        /// </summary>
        private void SetContextFileParameter(ContextParameters context, string name, string contentFile,
            string responseContentType)
        {
            if (!context.Contains(name))
            {
                return;
            }
            var fileName = ResponseFileName + (responseContentType.Contains(JsonContentType) ? ".json" : ".txt");
            var fileInfo = new FileInfo(CreateTempFile(contentFile, Path.GetExtension(fileName)));
            var contextFile = new ContextFileReference
            {
                Name = fileName,
                Size = fileInfo.Length,
                ContentType = MimeMapping.GetMimeMapping(fileInfo.Name),
                Description = fileInfo.Name,
                OriginalPath = fileInfo.FullName,
                Path = fileInfo.FullName,
                DateLastModified = fileInfo.LastWriteTime
            };
            context.SetParameterValue(name, contextFile);
        }

        /// <summary>
        /// Turns flat parameters into one JSON object by splitting keys on dots. For example,
        /// "a.b"="1" and "a.c"=2.0 become {"a":{"b":"1","c":2.0}}. A key ending in __JSON has its
        /// string value parsed as JSON. Keys ending in __N are collected into an array ordered by
        /// N. A key that repeats after stripping throws. An empty dictionary would fail at
        /// result[0], which is why callers check Count first.
        /// </summary>
        private static string DictionaryToJson(Dictionary<string, object> inValues)
        {
            var result = new List<Dictionary<string, object>>();
            var subRegex = new Regex(RegexJsonSubParameters);
            var indexRegex = new Regex(RegexJsonIndexParameters);
            var jsonArrays = new List<string>();
            var inValueKeys = new List<string>();
            var orderedValues = new Dictionary<int, dynamic>();
            foreach (var inValue in inValues)
            {
                var key = inValue.Key;
                dynamic value = inValue.Value;
                if (subRegex.IsMatch(key))
                {
                    key = key.Replace("__JSON", "");
                    value = JToken.Parse(value);
                }
                // The first indexed key of a group builds the whole array. Later keys of the same
                // group are skipped through jsonArrays. For example, items__1="y" and items__0="x"
                // give "items":["x","y"].
                if (indexRegex.IsMatch(key))
                {
                    key = Regex.Replace(key, RegexJsonIndexParameters, "");
                    if (jsonArrays.Contains(key))
                    {
                        continue;
                    }
                    // Collects every value whose name matches the stripped name followed by __ and
                    // digits. The number after the last "__" is the sort index.
                    var customIndexRegex = new Regex(key + RegexJsonIndexParameters);
                    foreach (var inValue2 in inValues)
                    {
                        if (customIndexRegex.IsMatch(inValue2.Key))
                        {
                            orderedValues.Add(
                                Convert.ToInt32(inValue2.Key
                                    .Substring(inValue2.Key.LastIndexOf("__", StringComparison.InvariantCulture) + 2)),
                                inValue2.Value);
                        }
                    }
                    jsonArrays.Add(key);
                    value = JArray.FromObject(orderedValues.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value)
                        .Values);
                    orderedValues = new Dictionary<int, dynamic>();
                }
                if (inValueKeys.Contains(key))
                {
                    throw new Exception("The key " + key + " already exists.");
                }
                inValueKeys.Add(key);
                result.Add(CreateDictionaryFromStringKeys(key.Split('.'), value, 0));
            }
            // Each single-key fragment is merged into the first one. Fragments sharing a prefix
            // such as "a." therefore end up in the same nested object.
            var output = JObject.Parse(JsonConvert.SerializeObject(result[0], Formatting.Indented));
            for (var i = 1; i < result.Count; i++)
            {
                var request = JObject.Parse(JsonConvert.SerializeObject(result[i], Formatting.Indented));
                output.Merge(request);
            }
            return output.ToString();
        }

        /// <summary>
        /// Builds a nested chain one level per recursion. For example, ["a","b","c"] with value v
        /// gives {a:{b:{c:v}}}. The value is placed only at the last node.
        /// </summary>
        private static Dictionary<string, object> CreateDictionaryFromStringKeys(IReadOnlyList<string> chainNodes,
            dynamic value, int index)
        {
            return new Dictionary<string, object>
            {
                {
                    chainNodes[index],
                    index == chainNodes.Count - 1 ? value : CreateDictionaryFromStringKeys(chainNodes, value, index + 1)
                }
            };
        }

        /// <summary>
        /// Writes the content as UTF-8 into the folder returned by IOHelper.CreateTemporalFolders
        /// for the current UTC time. A GUID file name keeps calls from overwriting each other. A
        /// write failure is replaced by an exception naming only the path.
        /// </summary>
        private string CreateTempFile(string contentFile, string extensionFile)
        {
            var utcNow = DateTime.UtcNow;
            var folderPath = IOHelper.CreateTemporalFolders(tempFolderPath, utcNow);
            var filePath = folderPath + $"\\{Guid.NewGuid()}{extensionFile}";
            try
            {
                File.WriteAllText(filePath, contentFile, Encoding.UTF8);
                return filePath;
            }
            catch
            {
                throw new Exception("Error on creating the file " + filePath);
            }
        }

        /// <summary>
        /// Any parse failure counts as false, so objects, scalars, empty text and non-JSON all give
        /// "N".
        /// </summary>
        private static bool IsJsonArray(string json)
        {
            try
            {
                JArray.Parse(json);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The order matters. Content type is set before the headers, so APP_HEADER_Content-Type
        /// overrides APP_REQUEST_CONTENT_TYPE on the wire. GetRequestPayload still reads
        /// APP_REQUEST_CONTENT_TYPE from the context, so it decides how the body is built. Writing
        /// the body here opens the request. The response is read later by ReadWebResponse.
        /// </summary>
        private HttpWebRequest SendWebRequest(ContextParameters context)
        {
            var requestUrl = GetRequestUrl(context);
            WriteLog("Request URL: " + requestUrl, Debugging);
            var webRequest = WebRequest.CreateHttp(requestUrl);
            webRequest.Method = context.GetParameterValue("APP_METHOD", DefaultRequestMethod);
            WriteLog($"Request Method: {webRequest.Method}", Debugging);
            webRequest.ContentType = context.GetParameterValue("APP_REQUEST_CONTENT_TYPE", DefaultContentType);
            WriteLog($"Request ContentType: {webRequest.ContentType}", Debugging);
            var requestTimeout = context.GetParameterValue("APP_TIMEOUT", requestTimeOut);
            // For example, APP_TIMEOUT=7200000 is cut to 3600000, and a value of 5000 is used
            // unchanged.
            webRequest.Timeout = requestTimeout > MaxRequestTimeout ? MaxRequestTimeout : requestTimeout;
            WriteLog($"Request Timeout: {webRequest.Timeout}", Debugging);
            WriteLog("Request Headers: ", Debugging);
            var requestHeaders = GetRequestHeaders(context);
            foreach (var requestHeader in requestHeaders)
            {
                SetRequestHeader(webRequest, requestHeader.Key, (string)requestHeader.Value);
                // Only a header named exactly Authorization is masked. All other header values are
                // logged as given.
                WriteLog($"Request Header Name: {requestHeader.Key}, Request Header Value: {(requestHeader.Key == "Authorization" ? "***" : requestHeader.Value)}",
                    Debugging);
            }
            var requestPayload = GetRequestPayload(context);
            WriteLog($"Request Payload: {requestPayload}", Debugging);
            WriteLog("Request Payload Length: " + requestPayload?.Length, Debugging);
            // A null or empty payload, including a file that could not be read, sends
            // ContentLength 0 and no body.
            if (string.IsNullOrEmpty(requestPayload))
            {
                webRequest.ContentLength = 0;
                return webRequest;
            }
            if (webRequest.Method == "PUT")
            {
                webRequest.ContentLength = Encoding.UTF8.GetByteCount(requestPayload);
            }
            Stream requestStream = null;
            try
            {
                var data = Encoding.UTF8.GetBytes(requestPayload);
                using (requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                }
            }
            finally
            {
                requestStream?.Dispose();
            }
            return webRequest;
        }

        /// <summary>
        /// Headers such as Accept and User-Agent must be set through HttpWebRequest properties,
        /// because adding them to Headers throws. The name is matched case-insensitively. Any other
        /// name goes through Headers.Add.
        /// </summary>
        private static void SetRequestHeader(HttpWebRequest webRequest, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "accept":
                    webRequest.Accept = value;
                    break;
                case "user-agent":
                    webRequest.UserAgent = value;
                    break;
                case "content-type":
                    webRequest.ContentType = value;
                    break;
                case "referer":
                    webRequest.Referer = value;
                    break;
                case "host":
                    webRequest.Host = value;
                    break;
                default:
                    webRequest.Headers.Add(name, value);
                    break;
            }
        }

        /// <summary>
        /// Each APP_URL_&lt;name&gt; with a value replaces the literal {&lt;name&gt;}. For example,
        /// "/items/{id}" with APP_URL_id=42 becomes "/items/42". Matching is case-sensitive, and
        /// values are inserted without URL encoding. APP_URL itself does not match the prefix,
        /// which requires a trailing underscore.
        /// </summary>
        private string GetRequestUrl(ContextParameters context)
        {
            var requestUrl = context.GetParameterValue("APP_URL", string.Empty);
            if (string.IsNullOrEmpty(requestUrl))
            {
                WriteLog(Resource.RequiredAPP_URL, Informative);
                throw new Exception(Resource.RequiredAPP_URL);
            }
            var urlParametersRegex = new Regex(RegexUrlParameters);
            foreach (var contextParameter in context)
            {
                if (urlParametersRegex.IsMatch(contextParameter.Name) && contextParameter.HasValue)
                {
                    var parameterName = "{" + contextParameter.Name.Replace("APP_URL_", "") + "}";
                    requestUrl = requestUrl.Replace(parameterName, contextParameter.Value.ToString());
                }
            }
            return requestUrl;
        }

        /// <summary>
        /// Sources are tried in order: a file reference, then literal APP_REQUEST_CONTENT, then a
        /// body built from IN parameters. The switch compares the exact content type string. Any
        /// other value, including one with a charset appended, leaves the body null, so no body is
        /// sent.
        /// </summary>
        private string GetRequestPayload(ContextParameters context)
        {
            string strBody = null;
            var contextFileReference =
                context.GetParameterValue("APP_REQUEST_CONTENT_FILE", (ContextFileReference)null);
            if (contextFileReference != null)
            {
                strBody = GetFileContent(contextFileReference);
                WriteLog("Request Payload built from APP_REQUEST_CONTENT_FILE parameter.", Debugging);
                return strBody;
            }
            var requestContent = context.GetParameterValue("APP_REQUEST_CONTENT", string.Empty);
            if (!string.IsNullOrEmpty(requestContent))
            {
                WriteLog("Request Payload built from APP_REQUEST_CONTENT parameter.", Debugging);
                return requestContent;
            }
            var requestContentType =
                context.GetParameterValue("APP_REQUEST_CONTENT_TYPE", DefaultContentType);
            var parameterValues = GetRequestContentParameters(context);
            switch (requestContentType)
            {
                case FormUrlEncodedContentType:
                    var payloadName = context.GetParameterValue("APP_REQUEST_CONTENT_PAYLOAD_NAME", string.Empty);
                    // With a payload name, the whole parameter set becomes one JSON field, such as
                    // payload=%7b...%7d. Without one, each parameter becomes key=value joined by
                    // &. Only the values are URL-encoded, not the keys.
                    if (!string.IsNullOrEmpty(payloadName))
                    {
                        var token = payloadName;
                        var separator = "=";
                        var value = parameterValues.Count <= 0 ? string.Empty : DictionaryToJson(parameterValues);
                        strBody = token + separator + HttpUtility.UrlEncode(value);
                    }
                    else
                    {
                        strBody = string.Join("&",
                            parameterValues
                                .Select(x => x.Key + "=" + HttpUtility.UrlEncode(x.Value.ToString()))
                                .ToArray());
                    }
                    break;
                case JsonContentType:
                    // APP_REQUEST_PAYLOAD_IS_ARRAY wraps the single object in brackets, giving
                    // [{...}].
                    var isJsonArray = context.GetParameterValue("APP_REQUEST_PAYLOAD_IS_ARRAY", false);
                    strBody = parameterValues.Count <= 0
                        ? string.Empty
                        : isJsonArray
                            ? "[" + DictionaryToJson(parameterValues) + "]"
                            : DictionaryToJson(parameterValues);
                    break;
            }
            WriteLog("Request Payload built from IN parameters.", Debugging);
            return strBody;
        }

        /// <summary>
        /// Reads only references whose content type is application/json or text/plain. Other types,
        /// or a missing file, are logged and give null.
        /// </summary>
        private string GetFileContent(ContextFileReference contextFileReference)
        {
            if (contextFileReference.ContentType == JsonContentType ||
                contextFileReference.ContentType == "text/plain")
            {
                if (File.Exists(contextFileReference.Path))
                {
                    return File.ReadAllText(contextFileReference.Path, Encoding.UTF8);
                }
                WriteLog(string.Format(Resource.FileNotFound, contextFileReference.Path), Informative);
            }
            else
            {
                WriteLog(Resource.FileExtensionNotSupported, Debugging);
            }
            return null;
        }

        /// <summary>
        /// APP_HEADER_X becomes header X. At most one Authorization source is allowed: an explicit
        /// header, a bearer token, basic credentials or a SAS token. Any second source throws
        /// ArgumentException. Basic authentication applies only when both username and password are
        /// non-empty. It sends base64 of "username:password" encoded as UTF-8.
        /// </summary>
        private static Dictionary<string, dynamic> GetRequestHeaders(ContextParameters context)
        {
            var headersRegex = new Regex(RegexHeaders);
            var requestHeaders = new Dictionary<string, dynamic>();
            foreach (var contextParameter in context)
            {
                if (headersRegex.IsMatch(contextParameter.Name) && contextParameter.HasValue)
                {
                    var parameterName = contextParameter.Name.Replace("APP_HEADER_", "");
                    requestHeaders.Add(parameterName, contextParameter.Value);
                }
            }
            var bearerToken = context.GetParameterValue("APP_AUTH_BEARER_TOKEN", string.Empty);
            if (!string.IsNullOrEmpty(bearerToken))
            {
                if (requestHeaders.ContainsKey("Authorization"))
                {
                    throw new ArgumentException("An Authorization header has already been defined.");
                }
                requestHeaders.Add("Authorization", "Bearer " + bearerToken);
            }
            var username = context.GetParameterValue("APP_AUTH_BASIC_USERNAME", string.Empty);
            var password = context.GetParameterValue("APP_AUTH_BASIC_PASSWORD", string.Empty);
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                if (requestHeaders.ContainsKey("Authorization"))
                {
                    throw new ArgumentException("An Authorization header has already been defined.");
                }
                requestHeaders.Add("Authorization",
                    "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));
            }
            var azStorageSasToken = context.GetParameterValue("APP_AUTH_AZ_SAS_TOKEN", string.Empty);
            if (string.IsNullOrEmpty(azStorageSasToken))
            {
                return requestHeaders;
            }
            if (requestHeaders.ContainsKey("Authorization"))
            {
                throw new ArgumentException("An Authorization header has already been defined.");
            }
            requestHeaders.Add("Authorization", "SharedAccessSignature " + azStorageSasToken);
            return requestHeaders;
        }

        /// <summary>
        /// Keeps only parameters that will form the body. It skips reserved names, authentication
        /// names, headers, URL placeholders and __JSONPATH names, as well as null values, file
        /// references and Output or Return parameters. DateTime values become ISO strings, doubles
        /// stay numeric and strings stay strings. Any other type is dropped. Names with __JSON or
        /// __N suffixes pass through for DictionaryToJson to handle.
        /// </summary>
        private static Dictionary<string, object> GetRequestContentParameters(ContextParameters context)
        {
            var parameterValues = new Dictionary<string, dynamic>();
            var comboNames = new List<string>
            {
                "APP_URL"
            };
            var systemNames = new List<string>
            {
                "APP_REQUEST_CONTENT",
                "APP_REQUEST_CONTENT_TYPE",
                "APP_REQUEST_CONTENT_FILE",
                "APP_REQUEST_CONTENT_PAYLOAD_NAME",
                "APP_TIMEOUT",
                "APP_REQUEST_PAYLOAD_IS_ARRAY",
                "APP_METHOD",
                "APP_JSONPATH_DELIMITER",
                "APP_RESPONSE_IGNORE_ERROR"
            };
            var authenticationNames = new List<string>
            {
                "APP_AUTH_BEARER_TOKEN",
                "APP_AUTH_BASIC_USERNAME",
                "APP_AUTH_BASIC_PASSWORD",
                "APP_AUTH_AZ_SAS_TOKEN"
            };
            var headersRegex = new Regex(RegexHeaders);
            var urlParametersRegex = new Regex(RegexUrlParameters);
            var jsonPathRegex = new Regex(RegexJsonPathParameters);
            foreach (var contextParameter in context)
            {
                if (systemNames.Contains(contextParameter.Name) || comboNames.Contains(contextParameter.Name) ||
                    authenticationNames.Contains(contextParameter.Name) ||
                    headersRegex.IsMatch(contextParameter.Name) || urlParametersRegex.IsMatch(contextParameter.Name) ||
                    jsonPathRegex.IsMatch(contextParameter.Name) || contextParameter.Value == null ||
                    contextParameter.Type.ToString().Equals("DalviVio.My.Data.ContextFileReference") ||
                    contextParameter.Direction == ContextParameter.Directions.Output ||
                    contextParameter.Direction == ContextParameter.Directions.Return)
                {
                    continue;
                }
                if (contextParameter.Type == typeof(DateTime))
                {
                    parameterValues.Add(contextParameter.Name,
                        Convert.ToDateTime(contextParameter.Value)
                            .ToString(Iso8601Pattern, System.Globalization.CultureInfo.InvariantCulture));
                    continue;
                }
                if (contextParameter.Type == typeof(double))
                {
                    parameterValues.Add(contextParameter.Name, contextParameter.Value);
                    continue;
                }
                if (contextParameter.Type == typeof(string))
                {
                    parameterValues.Add(contextParameter.Name, contextParameter.Value.ToString());
                }
            }
            return parameterValues;
        }

        /// <summary>
        /// Iterates from the end so removing an item does not shift the indices still to visit. It
        /// also removes APP_CONTENT_TYPE, the response parameters, and __JSON and __N names. As a
        /// result, SendHttpPost writes no response file and substitutes no URL placeholders.
        /// Headers, APP_URL and APP_TIMEOUT stay in place.
        /// </summary>
        private static void PrepareContextForSendHttpPost(ContextParameters context)
        {
            var systemNames = new List<string>
            {
                "APP_REQUEST_CONTENT",
                "APP_REQUEST_CONTENT_TYPE",
                "APP_CONTENT_TYPE",
                "APP_REQUEST_CONTENT_FILE",
                "APP_REQUEST_CONTENT_PAYLOAD_NAME",
                "APP_METHOD",
                "APP_JSONPATH_DELIMITER",
                "APP_RESPONSE_IGNORE_ERROR",
                "APP_RESPONSE_CONTENT_FILE",
                "APP_RESPONSE_CONTENT_TYPE",
                "APP_RESPONSE_CONTENT_IS_ARRAY"
            };
            var authenticationNames = new List<string>
            {
                "APP_AUTH_BEARER_TOKEN",
                "APP_AUTH_BASIC_USERNAME",
                "APP_AUTH_BASIC_PASSWORD",
                "APP_AUTH_AZ_SAS_TOKEN"
            };
            var urlParametersRegex = new Regex(RegexUrlParameters);
            var jsonPathRegex = new Regex(RegexJsonPathParameters);
            var subRegex = new Regex(RegexJsonSubParameters);
            var indexRegex = new Regex(RegexJsonIndexParameters);
            for (var i = context.Count - 1; i >= 0; i--)
            {
                var name = context[i].Name;
                if (systemNames.Contains(name) || authenticationNames.Contains(name) || subRegex.IsMatch(name) ||
                    urlParametersRegex.IsMatch(name) || jsonPathRegex.IsMatch(name) || indexRegex.IsMatch(name))
                {
                    context.Remove(name);
                }
            }
            context.Update();
        }

        /// <summary>
        /// Fills the buffer and, when it is exactly full, reads one probe byte to tell end of
        /// stream from more data. With the default 80400 bytes, an 80400-byte body returns the
        /// buffer itself. An 80401-byte body doubles it to 160800 and copies out 80401 bytes. A
        /// bufferLength below 1 falls back to 32768.
        /// </summary>
        private static byte[] StreamToByteArray(Stream stream, int bufferLength)
        {
            if (bufferLength < 1)
            {
                bufferLength = 32768;
            }
            var buffer = new byte[bufferLength];
            var count = 0;
            int read;
            while ((read = stream.Read(buffer, count, buffer.Length - count)) > 0)
            {
                count += read;
                if (count != buffer.Length)
                {
                    continue;
                }
                var nextByte = stream.ReadByte();
                if (nextByte == -1)
                {
                    return buffer;
                }
                var largerBuffer = new byte[buffer.Length * 2];
                Array.Copy(buffer, largerBuffer, buffer.Length);
                largerBuffer[count] = (byte)nextByte;
                buffer = largerBuffer;
                count++;
            }
            var result = new byte[count];
            Array.Copy(buffer, result, count);
            return result;
        }

        /// <summary>
        /// CR and LF are removed so each message stays on one log line. Both the configured level
        /// and the message level are passed on, so the level check happens in LogFile. This method
        /// depends on SendWithContext having set logFilePath first.
        /// </summary>
        private void WriteLog(string message, LogsHelper.LogLevel messageLogLevel)
        {
            LogFile.WriteLogEntry(logFilePath, Regex.Replace(message, "\n|\r", ""), currentLogLevel, messageLogLevel);
        }
    }
}
