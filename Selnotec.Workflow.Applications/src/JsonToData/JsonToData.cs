/*
 * Reads JSON either inline from JSON_CONTENT or from the file referenced by JSON_CONTENT_FILE,
 * applies it to the DalviVio context, and returns the context XML. Transform first loads
 * configuration and sets the daily log path, so WriteLog can be used from the parameter checks
 * onward. Exactly one of the two parameters must be present. Log entries are filtered against the
 * level taken from the JsonToDataLogLevel app setting.
 */
using LogsHelper = Selnotec.My.Logs.LogsHelper;
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using DalviVio.My.Data;

namespace Selnotec.Workflow.Applications.JsonToData
{
    /// <summary>
    /// This class transforms JSON to DalviVio data (Context).
    /// </summary>
    public class JsonToData
    {

        // JSON Content parameter
        private const string JsonContentParam = "JSON_CONTENT";

        // JSON Content file parameter
        private const string JsonContentFileParam = "JSON_CONTENT_FILE";

        // Default Log level. 
        private const LogsHelper.LogLevel DefaultLogLevel = LogsHelper.LogLevel.None;

        // Default Log path
        private const string LogPath = @"\LogFiles\JsonToData";

        // Setting name for Log Level
        private const string LogAppSettingsName = "JsonToDataLogLevel";

        // DalviVio context
        private ContextParameters contextDalviVio;

        // Configuration of this DLL client
        private Configuration config;

        // ApplicationData path
        private string applicationDataPath;

        // Specifies current Log Level of the applications.
        private LogsHelper.LogLevel CurrentLogLevel { get; set; }

        // Specifies Log file path on which Transform information will be written.
        private string LogFilePath { get; set; }

        /// <summary>
        /// Transform function converts Json to Data and returns a string which contais context xml
        /// </summary>
        /// <param name="WFGEN_CONTEXT">Context XML</param>
        /// <returns>DalviVio.My.Data.ContextParameters.GetXml()</returns>
        public string Transform(string WFGEN_CONTEXT)
        {
            // Each call replaces the context, config, log level and log path fields, so the
            // instance holds the state of the latest Transform.
            this.contextDalviVio = new DalviVio.My.Data.ContextParameters(WFGEN_CONTEXT);
            Helper.InitConfiguration(ref this.contextDalviVio, out this.config, out this.applicationDataPath);

            // The ?. yields null when the setting is absent; Parse then receives null with 0 as
            // its default, and the result is cast to LogLevel.
            string logLevel = this.config.AppSettings.Settings[LogAppSettingsName]?.Value;
            this.CurrentLogLevel = (LogsHelper.LogLevel) Selnotec.My.Convertion.ConvertHelper.Parse(logLevel, 0);

            DateTime now = DateTime.UtcNow;
            // Produces ...\LogFiles\JsonToData\YYYY-MM-DD.log under the application data path, one
            // file per UTC day.
            this.LogFilePath = $"{this.applicationDataPath}{LogPath}\\{now.Year:D4}-{now.Month:D2}-{now.Day:D2}.log";

            // When neither parameter exists, the error message names only JSON_CONTENT.
            if (!this.contextDalviVio.Contains(JsonContentParam) && !this.contextDalviVio.Contains(JsonContentFileParam))
            {
                this.WriteLog(string.Format(Resource.JsonToDataMissingParameter, JsonContentParam), LogsHelper.LogLevel.ErrorsOnly);
                throw new ArgumentException(string.Format(Resource.JsonToDataMissingParameter, JsonContentParam));
            }

            if (this.contextDalviVio.Contains(JsonContentParam) && this.contextDalviVio.Contains(JsonContentFileParam))
            {
                this.WriteLog(string.Format(Resource.JsonToDataDuplicatedParameters, JsonContentParam, JsonContentFileParam), LogsHelper.LogLevel.ErrorsOnly);
                throw new ArgumentException(string.Format(Resource.JsonToDataDuplicatedParameters, JsonContentParam, JsonContentFileParam));
            }

            string json;

            // The file is read only when the reference has a value. A present but empty
            // JSON_CONTENT_FILE falls to the else branch; since the checks above rule out
            // JSON_CONTENT in that case, the "" default is passed.
            if (this.contextDalviVio.Contains(JsonContentFileParam) && this.contextDalviVio[JsonContentFileParam].HasValue)
            {
                string filePath = ContextHelper.GetParameterValue(
                    this.contextDalviVio,
                    JsonContentFileParam,
                    new ContextFileReference()).Path;

                json = File.ReadAllText(filePath, Encoding.UTF8);
            }
            else
            {
                json = ContextHelper.GetParameterValue(this.contextDalviVio, JsonContentParam, "");
            }

            try
            {
                // The context is passed by ref, so the helper may replace the instance that GetXml
                // later reads.
                JsonHelper.UpdateContextWithJson(ref this.contextDalviVio, json);
            }
            catch (Exception e)
            {
                // The full JSON and the message are logged at ErrorsOnly; the stack trace is
                // logged only at the All level. The bare throw rethrows the original exception
                // with its stack.
                this.WriteLog($@"Error during JSON content parsing {json}", LogsHelper.LogLevel.ErrorsOnly);
                this.WriteLog($@"Message: {e.Message}", LogsHelper.LogLevel.ErrorsOnly);
                this.WriteLog($@"Stack trace: {e.StackTrace}", LogsHelper.LogLevel.All);
                throw;
            }

            return this.contextDalviVio.GetXml();
        }

        /// <summary>
        /// Writes log
        /// </summary>
        private void WriteLog(string message, LogsHelper.LogLevel messageLogLevel)
        {
            // CR and LF are removed so each entry stays on one line; the text is prefixed with the
            // message level and a semicolon.
            LogsHelper.LogFile.WriteLogEntry(this.LogFilePath, Regex.Replace($"{messageLogLevel};{message}", "\n|\r", ""), this.CurrentLogLevel, messageLogLevel);
        }
    }
}
