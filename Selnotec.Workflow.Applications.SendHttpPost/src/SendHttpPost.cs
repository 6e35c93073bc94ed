/*
 * Runs a workflow step that posts process data to a URL and writes the reply back into the
 * workflow context. Send parses the context string, takes out the config and data paths, builds
 * settings and the logger and requires APP_URL; RetriveOptionalParameters then collects input
 * values and sets the content type and timeout. PrepareWebRequest turns the values into nested
 * JSON or a form field and writes the body, PostWebRequest sends it and copies matching JSON reply
 * fields into the context, and UpdateContextParameters stores status and body and returns the
 * context XML. The steps share instance fields, so they rely on this order.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.IO;
using System.Web.Services.Protocols;
using System.Web;
using DalviVio.My.Data;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Linq;

namespace Selnotec.Workflow.Applications.SendHttpPost
{
    /// <summary>
    /// Describes a HTTP request-response sent from workflow 
    /// </summary>
    public class SendHttpPost
    {
        #region Declaration
        /// <summary>
        /// Cast to int for LogHelper: LOG_DISABLE is 0, LOG_SIMPLE 1 and LOG_DEBUG 2, so a
        /// configured level of 1 keeps only entries sent as LOG_SIMPLE.
        /// </summary>
        private enum logLevel { LOG_DISABLE, LOG_SIMPLE, LOG_DEBUG };
        private String url;
        private String contentType;
        /// <summary>
        /// Milliseconds, assigned to HttpWebRequest.Timeout: 3000 is used when APP_TIMEOUT is
        /// missing or empty, and larger values are cut to 60000.
        /// </summary>
        private int timeOut;
        private const int defaultTimeOut = 3000;
        private const int maxTimeOut = 60000;
        /// <summary>
        /// Compared with the upper-cased APP_CONTENT_TYPE, so "json" or "Json" also selects a JSON
        /// body.
        /// </summary>
        private const string defaultContentType = "JSON";
        /// <summary>
        /// Caps, in characters, both the whole reply stored in APP_RESPONSE_CONTENT and each string
        /// field copied from a JSON reply; longer values fail the step rather than being cut.
        /// </summary>
        private const int responseMaxLength = 4000;
        /// <summary>
        /// The Z is a literal, so this format does not convert values to UTC; it labels outgoing
        /// dates and log timestamps.
        /// </summary>
        private const string iso8601Pattern = @"yyyy-MM-dd'T'HH:mm:ss'Z'";
        /// <summary>
        /// Set by PostWebRequest on success or from a WebException response, then read by
        /// UpdateContextParameters.
        /// </summary>
        private int responseStatus;
        private string responseContent;
        private SendHttpPostSettings settings;
        private LogHelper logHelper;
        private ContextParameters contextDalviVio;
        private string applicationConfigFilePath;
        private string applicationDataPath;
        #endregion Declaration
        /// <summary>
        /// Main Operation from the Web Service
        /// Fill all the needed parameters, send the request and parse the response
        /// fill the output parameters
        /// </summary>
        public String Send(String WFGEN_CONTEXT)
        {
            #region Context preparation

            try {
                //Extract variables from context
                contextDalviVio = new ContextParameters(WFGEN_CONTEXT);
            }
            catch (Exception ex)
            {
                CleanUp(contextDalviVio, ex);
            }

            // The two path parameters are read and taken out of the context before optional
            // parameters are gathered, so they are not posted with the other values.
            if (contextDalviVio.Contains("APP_CONFIG_PATH"))
            {
                if (contextDalviVio["APP_CONFIG_PATH"].HasValue)
                {
                    applicationConfigFilePath = (string)contextDalviVio["APP_CONFIG_PATH"].Value;
                }
                contextDalviVio.Remove("APP_CONFIG_PATH");
                contextDalviVio.Update();
            }

            if (contextDalviVio.Contains("APP_DATA_PATH"))
            {
                if (contextDalviVio["APP_DATA_PATH"].HasValue)
                {
                    applicationDataPath = (string)contextDalviVio["APP_DATA_PATH"].Value;
                }
                contextDalviVio.Remove("APP_DATA_PATH");
                contextDalviVio.Update();
            }

            // Either path stays null when its parameter is absent or has no value.
            settings = new SendHttpPostSettings(applicationConfigFilePath, applicationDataPath);
            logHelper = new LogHelper(settings.LogFilesPath, settings.LogLevel);

            //Mandatory parameters

            if (contextDalviVio.Contains("APP_URL") && contextDalviVio["APP_URL"].HasValue)
            {
                url = Convert.ToString(contextDalviVio["APP_URL"].Value);
            }
            else
            {
                CleanUp(contextDalviVio);
                // The context is disposed here and the step fails, since nothing can be sent
                // without a URL.
                if (logHelper != null) logHelper.WriteLog(Resource.MissingAPP_URL, Convert.ToInt32(logLevel.LOG_SIMPLE));
                throw new SoapException(Resource.MissingAPP_URL, SoapException.ServerFaultCode);
            }

            //Optional parameters

            var inParameters = new Dictionary<string, object>();
            // Besides filling inParameters, this sets contentType and timeOut, which
            // PrepareWebRequest and PostWebRequest read, so it has to run first.
            RetriveOptionalParameters(inParameters);
            
            #endregion
            // Any exception from building, sending or storing the reply becomes a SOAP server
            // fault that carries only its message; the finally disposes the context on success and
            // failure alike.
            try
            {
                // The body is already written here, since PrepareWebRequest opens the request
                // stream.
                HttpWebRequest webrequest = PrepareWebRequest(inParameters);

                #region Sending request and handling response

                PostWebRequest(webrequest);
                return UpdateContextParameters();

            #endregion

            }
            catch (Exception ex)
            {
                //Error sent to the caller as a SOAP fault
                throw new SoapException(ex.Message, SoapException.ServerFaultCode);
            }
            finally
            {
                CleanUp(contextDalviVio);
            }

        }

        /// <summary>
        /// Writes the reply into the process data and returns the updated context as XML. If
        /// APP_RESPONSE_CONTENT is not declared, a status outside 2xx fails the step with the reply
        /// body as the message.
        /// </summary>
        private String UpdateContextParameters()
        {
            String strContext = null;

            #region Updating context parameter APP_RESPONSE_STATUS

            strContext = "APP_RESPONSE_STATUS";
            // Written only when the workflow declares this parameter; the value is the numeric
            // status as text, such as "404".
            if (contextDalviVio.Contains(strContext))
            {
                contextDalviVio[strContext].Value = Convert.ToString(responseStatus.ToString());
                if (logHelper != null) logHelper.WriteLog(Resource.APP_RESPONSE_STATUSUpdated, Convert.ToInt32(logLevel.LOG_DEBUG));
            }
            #endregion
            #region Updating context parameter APP_RESPONSE_CONTENT
            strContext = "APP_RESPONSE_CONTENT";
            // A null body or an undeclared parameter skips storing. A 4001-character body throws
            // instead of being cut. When the parameter is declared, a non-2xx status does not fail
            // the step; the caller reads the status instead.
            if (contextDalviVio.Contains(strContext) && responseContent != null)
            {
                if (responseContent.Length <= responseMaxLength)
                {
                    contextDalviVio[strContext].Value = responseContent;
                    if (logHelper != null)
                    {
                        logHelper.WriteLog(Resource.APP_RESPONSE_CONTENTUpdated, Convert.ToInt32(logLevel.LOG_DEBUG));
                        logHelper.WriteLog("SendHttpPost: Response Content: " + responseContent, Convert.ToInt32(logLevel.LOG_DEBUG));
                    }
                }
                else
                {
                    if (logHelper != null)
                        logHelper.WriteLog(String.Format(Resource.ExceededLengthResponseContent, responseMaxLength), Convert.ToInt32(logLevel.LOG_DEBUG));
                    throw new Exception(String.Format(Resource.ExceededLengthResponseContent, responseMaxLength));
                }
            }
            else if (!contextDalviVio.Contains(strContext) && (responseStatus < 200 || responseStatus >= 300))
            {
                // Without APP_RESPONSE_CONTENT the error body becomes the exception message, so a
                // 500 reply fails the step with the server's text.
                if (logHelper != null) logHelper.WriteLog(responseContent, Convert.ToInt32(logLevel.LOG_SIMPLE));
                throw new Exception(responseContent);
            }
            #endregion
            // Update commits the changed values before GetXml serialises them, and the XML is
            // captured before the context is disposed.
            contextDalviVio.Update();
            string retrieveWfgContext = contextDalviVio.GetXml();
            CleanUp(contextDalviVio);
            return retrieveWfgContext;
        }

        private HttpWebRequest PrepareWebRequest(Dictionary<String,object> inParameters)
        {
            var reqParameters = string.Empty;
            byte[] data = new byte[0];

            // new Uri throws UriFormatException for a malformed APP_URL before any request is
            // created.
            Uri uri = new Uri(url);
            HttpWebRequest webrequest = (HttpWebRequest)(HttpWebRequest.CreateHttp(url));
            webrequest.Method = "POST";
            string jsonQuery = string.Empty;
            
            // With no input values jsonQuery stays empty: a JSON request then has a zero-length
            // body and a form request sends just "payload=".
            if (inParameters.Count > 0)
            {
                jsonQuery = DictionaryToJson(inParameters);
            }
            
            // The whole JSON document goes into one form field named payload;
            // HttpUtility.UrlEncode turns spaces into + and percent-encodes braces, quotes and
            // line breaks.
            if (contentType.ToUpper() == "URLENCODED") //URL Encoded
            {
                webrequest.ContentType = "application/x-www-form-urlencoded";
                reqParameters = "payload=" + HttpUtility.UrlEncode(jsonQuery);
                if (logHelper != null) logHelper.WriteLog("SendHttpPost: " + reqParameters, Convert.ToInt32(logLevel.LOG_DEBUG));
                data = Encoding.UTF8.GetBytes(reqParameters);
            }
            else if (contentType.ToUpper() == defaultContentType) //JSON
            {
                webrequest.ContentType = "application/json";
                if (logHelper != null && !String.IsNullOrEmpty(jsonQuery)) logHelper.WriteLog("SendHttpPost: " + jsonQuery, Convert.ToInt32(logLevel.LOG_DEBUG));
                data = Encoding.UTF8.GetBytes(jsonQuery);
            }
            
            // A content type other than URLENCODED or JSON leaves data empty and ContentType
            // unset, so an empty POST is sent. Getting the request stream opens the connection.
            using (var stream = webrequest.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            return webrequest;
        }

        private void PostWebRequest(HttpWebRequest webrequest)
        {
            try
            {
                // Timeout comes from RetriveOptionalParameters. GetResponse throws a WebException
                // for 4xx and 5xx replies, which the outer catch turns into a recorded status and
                // body.
                webrequest.Timeout = timeOut;
                using (HttpWebResponse response = (HttpWebResponse)webrequest.GetResponse())
                using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                {
                    responseContent = sr.ReadToEnd();
                    // StatusCode as its number, e.g. OK gives 200.
                    responseStatus = Convert.ToInt32(response.StatusCode);
                }

                try
                {
                    // Only a reply that ContextHelper.IsJson accepts is mapped; any other body is
                    // kept only as responseContent.
                    if (ContextHelper.IsJson(responseContent))
                    {
                        // Flattened keys such as "order.id" must equal a context parameter name
                        // exactly. Keys with no match are ignored, as are parameters of types
                        // other than DateTime, string and Double.
                        var desContextValues = JsonToDotSeparatedString(responseContent);
                        foreach (var valueKeyPair in desContextValues)
                        {
                            if (contextDalviVio.Contains(valueKeyPair.Key))
                            {
                                if (contextDalviVio[valueKeyPair.Key].Type == typeof(DateTime))
                                {
                                    // Every Z is removed first, so DateTime.Parse reads the time
                                    // as written instead of converting it from UTC to local time.
                                    contextDalviVio[valueKeyPair.Key].Value = DateTime.Parse(valueKeyPair.Value.Replace("Z", ""));
                                    if (logHelper != null) logHelper.WriteLog("SendHttpPost: The " + valueKeyPair.Key + " parameter has been updated in the context", Convert.ToInt32(logLevel.LOG_DEBUG));
                                }
                                else if (contextDalviVio[valueKeyPair.Key].Type == typeof(string))
                                {
                                    // A string field over 4000 characters throws; the catch below
                                    // logs it with the body and stack trace and rethrows.
                                    if (valueKeyPair.Value.Length <= responseMaxLength)
                                    {
                                        contextDalviVio[valueKeyPair.Key].Value = Convert.ChangeType((object)valueKeyPair.Value, contextDalviVio[valueKeyPair.Key].Type);
                                        if (logHelper != null) logHelper.WriteLog("SendHttpPost: The " + valueKeyPair.Key + " parameter has been updated in the context", Convert.ToInt32(logLevel.LOG_DEBUG));
                                    }
                                    else
                                    {
                                        if (logHelper != null)
                                            logHelper.WriteLog(String.Format(Resource.ExceededLength, responseMaxLength, valueKeyPair.Key), Convert.ToInt32(logLevel.LOG_DEBUG));
                                        throw new Exception(String.Format(Resource.ExceededLength, responseMaxLength, valueKeyPair.Key));
                                    }
                                }
                                else if (contextDalviVio[valueKeyPair.Key].Type == typeof(Double))
                                {
                                    contextDalviVio[valueKeyPair.Key].Value = Convert.ToDouble(valueKeyPair.Value);
                                    if (logHelper != null) logHelper.WriteLog("SendHttpPost: The " + valueKeyPair.Key + " parameter has been updated in the context", Convert.ToInt32(logLevel.LOG_DEBUG));
                                }
                            }
                        }

                        // This summary line is logged only for JSON replies; non-JSON success
                        // replies get no status line.
                        string strLogEntry = "SendHttpPost: " + DateTime.UtcNow.ToString(iso8601Pattern, System.Globalization.CultureInfo.InvariantCulture) + ", Status: " + responseStatus + ", Url: " + url;
                        if (logHelper != null) logHelper.WriteLog(strLogEntry, Convert.ToInt32(logLevel.LOG_SIMPLE));
                    }
                }
                catch (Exception ex)
                {
                    // Logs the full body, message and stack trace at debug level; the rethrown
                    // exception then reaches the last catch, which logs its message again at
                    // simple level.
                    if (logHelper != null)
                        logHelper.WriteLog("SendHttpPost: Response Content: " + responseContent
                            + "\n Message: " + ex.Message + "\n Stack trace: " + ex.StackTrace, Convert.ToInt32(logLevel.LOG_DEBUG));
                    throw;
                }
            }
            catch (WebException we)
            {
                // A WebException with a response is an HTTP error status: its status and body are
                // recorded and not rethrown, so UpdateContextParameters decides whether the step
                // fails. Its JSON is not mapped into the context.
                if (we.Response != null)
                {
                    using (WebResponse response = we.Response)
                    {

                        HttpWebResponse httpResponse = (HttpWebResponse)response;

                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            responseStatus = Convert.ToInt32(httpResponse.StatusCode);
                            responseContent = reader.ReadToEnd();

                            string strLogEntry = "SendHttpPost: " + DateTime.UtcNow.ToString(iso8601Pattern, System.Globalization.CultureInfo.InvariantCulture) + ", Status: " + responseStatus + ", Url: " + url;
                            if (logHelper != null) logHelper.WriteLog(strLogEntry, Convert.ToInt32(logLevel.LOG_SIMPLE));
                        }
                    }
                }
                else
                {
                    // No response, as with a timeout or a refused connection: the exception is
                    // rethrown and becomes a SOAP fault in Send.
                    if (logHelper != null) logHelper.WriteLog("SendHttpPost: Error: " + we.Message, Convert.ToInt32(logLevel.LOG_SIMPLE));
                    throw;
                }
            }
            catch (Exception ex)
            {
                if (logHelper != null) logHelper.WriteLog(ex.Message, Convert.ToInt32(logLevel.LOG_SIMPLE));
                throw;
            }
        }

        void RetriveOptionalParameters(Dictionary<String,object> inParameters)
        {
            #region Optional parameters
            //List of the mandatory parameters not to be treated as optional
            var listMandatoryParameters = new List<string> { "APP_URL" };
            //List of parameters not to be treated as other optional parameters, but for which we need to apply another logic
            var listOtherParameters = new List<string> { "APP_CONTENT_TYPE", "APP_TIMEOUT" };
            //List of parameters not to be treated as optional parameters (because already used as output of the web service, used to update the context)
            var listOutParameters = new List<string>();
            listOutParameters.Add("APP_RESPONSE_CONTENT");
            listOutParameters.Add("APP_RESPONSE_STATUS");

            // A parameter is posted only when it is not APP_URL, APP_CONTENT_TYPE or APP_TIMEOUT,
            // its value is non-null, it is not a file reference, its direction is In or InOut and
            // its type is DateTime, Double or String; others are skipped.
            foreach (ContextParameter p in contextDalviVio)
            {
                if (!listOtherParameters.Contains(p.Name) && !listMandatoryParameters.Contains(p.Name) && p.Value!=null &&
                    !p.Type.ToString().Equals("DalviVio.My.Data.ContextFileReference"))
                {
                    if (p.Direction==ContextParameter.Directions.In || p.Direction == ContextParameter.Directions.InOut)
                    {
                        if (p.Type == typeof(DateTime)) //Date Time special case
                        {
                            // The Z is added without converting to UTC, so a value at 14:05:00 is
                            // sent as ...T14:05:00Z.
                            inParameters.Add(p.Name, Convert.ToDateTime(p.Value).ToString(iso8601Pattern, System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else if (p.Type == typeof(Double))
                        {
                            // Doubles stay numeric in the JSON, while strings are quoted.
                            inParameters.Add(p.Name, (double)p.Value);
                        }
                        else if (p.Type == typeof(String))
                        {
                            inParameters.Add(p.Name, p.Value.ToString());
                        }
                    }
                }
            }
            #endregion

            #region Content type instantiation and log
            // A missing, valueless or empty APP_CONTENT_TYPE falls back to JSON and logs that at
            // debug level.
            if (contextDalviVio.Contains("APP_CONTENT_TYPE") && contextDalviVio["APP_CONTENT_TYPE"].HasValue && contextDalviVio["APP_CONTENT_TYPE"].Value.ToString()!="")
            {
                contentType = Convert.ToString(contextDalviVio["APP_CONTENT_TYPE"].Value);
            }
            else
            {
                contentType = defaultContentType;   //Default case when context parameter APP_CONTENT_TYPE is missing or empty
                if (logHelper != null) logHelper.WriteLog(Resource.DefaultAPP_CONTENT_TYPE, Convert.ToInt32(logLevel.LOG_DEBUG));
            }
            #endregion

            #region Timeout instantiation and log
            if (contextDalviVio.Contains("APP_TIMEOUT") && contextDalviVio["APP_TIMEOUT"].HasValue && contextDalviVio["APP_TIMEOUT"].Value.ToString() != "")
            {
                // Values above the cap are clamped: 90000 becomes 60000 and 5000 is kept. Text
                // that is not an integer makes Convert.ToInt32 throw FormatException.
                if (Convert.ToInt32(contextDalviVio["APP_TIMEOUT"].Value) > maxTimeOut)
                {
                    timeOut = maxTimeOut;
                }
                else
                {
                    timeOut = Convert.ToInt32(contextDalviVio["APP_TIMEOUT"].Value);
                }
            }
            else
            {
                timeOut = defaultTimeOut;   //Default timeout if not specified
                if (logHelper != null) logHelper.WriteLog(Resource.DefaultAPP_TIMEOUT, Convert.ToInt32(logLevel.LOG_DEBUG));
            }
            #endregion
        }

        /// <summary>
        /// Each dotted key becomes its own nested object, which is serialised, parsed and merged
        /// into the first. For "a.b"="x" and "a.c"=2.0 the result is {"a":{"b":"x","c":2.0}}. When
        /// two keys reach the same leaf, the later value is kept. At least one entry is needed,
        /// since index 0 is read; PrepareWebRequest only calls this when Count is above zero.
        /// </summary>
        private String DictionaryToJson(Dictionary<String, object> inValues)
        {
            var outputAsJObjects = new List<Dictionary<String, object>>();

            foreach (var kvPair in inValues)
            {
                var chainNodes = kvPair.Key.Split('.');

                dynamic output = CreateDictionaryFromStringKeys(chainNodes, kvPair.Value, 0);

                outputAsJObjects.Add(output);
            }

            var jsonOut = JObject.Parse(JsonConvert.SerializeObject(outputAsJObjects[0], Formatting.Indented));

            for (var i = 1; i < outputAsJObjects.Count; i++)
            {
                JObject b = JObject.Parse(JsonConvert.SerializeObject(outputAsJObjects[i], Formatting.Indented));
                jsonOut.Merge(b);
            }

            // JObject.ToString is indented, so the body contains line breaks and spaces.
            return jsonOut.ToString();
        }
        /// <summary>
        /// Flattens JSON into dotted paths. For example, {"a":{"b":1}} gives "a.b"="1". Null values
        /// and arrays are skipped, and a duplicate path throws on Add.
        /// </summary>
        private Dictionary<string, string> JsonToDotSeparatedString(string json)
        {
            var values = new Dictionary<string, string>();
            string previousChainWay = string.Empty;
            bool isPropertyName = false;

            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                while (reader.Read())
                {
                    // Arrays are not mapped; the reader moves to the matching end of the array.
                    if (reader.TokenType.ToString() == "StartArray") reader.Skip();
                    // Each property name is appended with a leading dot, giving ".a" then ".a.b"
                    // for {"a":{"b":1}}.
                    if (reader.TokenType.ToString() == "PropertyName")
                    {
                        previousChainWay += "." + reader.Value;
                        isPropertyName = true;
                    }
                    else if (isPropertyName)
                    {
                        // A value token ends the pending property: it is stored when non-null,
                        // then its last segment is popped. An object start keeps the flag set, so
                        // the next property name extends the path instead. After an array is
                        // skipped the reader sits on EndArray, which has no value, so only the pop
                        // happens.
                        if (reader.TokenType.ToString() != "StartObject")
                        {

                            if (reader.Value != null)
                            {

                                values.Add(previousChainWay, reader.Value.ToString());
                            }
                            var lastValue = previousChainWay.Split('.').LastOrDefault();
                            if (lastValue.Length > 0)
                            {
                                previousChainWay = previousChainWay.Remove(previousChainWay.Length - lastValue.Length - 1, lastValue.Length + 1);
                            }
                            isPropertyName = false;
                        }
                    }
                    // Leave the current object
                    if (reader.TokenType.ToString() == "EndObject")
                    {
                        // The end of an object pops the name of the property that held it, e.g.
                        // ".a" back to "". At the root the path is empty, Split yields one empty
                        // segment and nothing is removed.
                        var lastValue = previousChainWay.Split('.').LastOrDefault();
                        if (lastValue.Length > 0)
                        {
                            previousChainWay = previousChainWay.Remove(previousChainWay.Length - lastValue.Length - 1, lastValue.Length + 1);
                        }
                    }

                }
            }

            // Trimming the dots turns ".a.b" into "a.b".
            return values.ToDictionary(x => x.Key.Trim('.'), x => x.Value);
        }
        /// <summary>
        /// Builds one nested dictionary from a split key, starting at index 0: ["a","b"] with value
        /// 1 gives {"a":{"b":1}}, and a key with no dots gives a flat entry.
        /// </summary>
        private Dictionary<string, object> CreateDictionaryFromStringKeys(string[] chainNodes, object value, int index)
        {
            var result = new Dictionary<string, object>();
            if (index == chainNodes.Length - 1)
            {
                result.Add(chainNodes[index], value);
            }
            else
            {
                result.Add(chainNodes[index], CreateDictionaryFromStringKeys(chainNodes, value, index + 1));
            }

            return result;
        }
        private void CleanUp(ContextParameters myWfgContext)
        {
            CleanUp(myWfgContext, null);
        }
        /// <summary>
        /// Disposes the context when it is not null.
        /// </summary>
        private void CleanUp(ContextParameters myWfgContext, Exception myException)
        {
            if (!(myWfgContext == null))
            {
                myWfgContext.Dispose();
            }
        }
    }
}
