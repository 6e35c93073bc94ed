#region Using Directives

using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Xsl;

using Selnotec.My.Convertion;
using Selnotec.My.Logs;
using Selnotec.My.IO;

using DalviVio.My.Data;

#endregion

namespace Selnotec.Workflow.Applications.XmlTrans
{
    /// <summary>
    /// Class that contains Xml Trans methods
    /// </summary>
    public class XmlTransService
    {
        /// <summary>
        /// Default log level of this action
        /// </summary>
        private const LogsHelper.LogLevel DefaultLogLevel = LogsHelper.LogLevel.None;

        /// <summary>
        /// Relative path to files folder from the Application Data Path folder.
        /// </summary>
        private const string FilePath = "\\Files\\XmlTrans";

        /// <summary>
        /// Relative path to log files folder from the Application Data Path folder.
        /// </summary>
        private const string LogPath = "\\LogFiles\\XmlTrans";

        /// <summary>
        /// Temporary folder path to use in this action
        /// </summary>
        private string tempFolderPath;

        /// <summary>
        /// Log file path to use in this action
        /// </summary>
        /// <remarks>The log file path is based on application data path, log folder path and current yyyy-MM-dd date</remarks>
        private string logFilePath;

        /// <summary>
        /// Current log level to use in this action
        /// </summary>
        private LogsHelper.LogLevel currentLogLevel = DefaultLogLevel;

        #region XmlTrans Logic

        /// <summary>
        /// Converts an Xml file (RESULT) according to a transformation (XSLT).
        /// </summary>
        /// <param name="WFGEN_CONTEXT">DalviVio context with configuration parameters.</param>
        /// <returns>Returns a context with action result data.</returns>
        public string Convert(string WFGEN_CONTEXT)
        {
            XslCompiledTransform xslTransform;

            // Get context form XML string
            ContextParameters context = new ContextParameters(WFGEN_CONTEXT);

            // Application general configuration, loaded with configPath parameter
            System.Configuration.Configuration configuration;
            string applicationDataPath;

            // Copies Context parameters in new instances of configuration 
            Helper.InitConfiguration(ref context,out configuration, out applicationDataPath);
          
            // Start configuration parameters
            bool enableFilesCleanUp = ConvertHelper.Parse(configuration.AppSettings.Settings["XmlTransEnableFilesCleanUp"]?.Value, false);
            // A missing or unparsable trace setting turns logging off except for what the None
            // level lets through.
            currentLogLevel = ConvertHelper.Parse(configuration.AppSettings.Settings["XmlTransEnableTrace"]?.Value, false) ? LogsHelper.LogLevel.Debug : LogsHelper.LogLevel.None;

            // Start temporary folder path
            tempFolderPath = applicationDataPath + FilePath;

            // Start log file log path
            DateTime now = DateTime.UtcNow;
            // One log file per UTC day. For example, 2024-03-05 gives "\2024-03-05.log".
            logFilePath = applicationDataPath + LogPath + string.Format(@"\{0:D4}-{1:D2}-{2:D2}.log", now.Year, now.Month, now.Day);

            // Deletes the temporal folders
            if (enableFilesCleanUp)
            {
                try
                {
                    this.WriteLog("XmlTrans: Deleting temporal folders...", LogsHelper.LogLevel.Debug);
                    // A cleanup failure is only logged, so the conversion still runs.
                    IOHelper.DeleteTemporalFolders(tempFolderPath, DateTime.UtcNow);
                }
                catch (Exception e)
                {
                    this.WriteLog(Resource.ErrorFilesCleanUp + " " + e.Message, LogsHelper.LogLevel.Error);
                }
            }

            // Xml Trans Variables
            string fileExt = "xml";
            string mimeType = "text/xml";
            if (!context.Contains("XML"))
            {
                context.Dispose();
                this.WriteLog(Resource.ErrorXMLMissing, LogsHelper.LogLevel.Error);
                throw new Exception(Resource.ErrorXMLMissing);
            }

            // The cast throws if XML holds no file reference; only a file that is missing from
            // disk gets its own error message.
            string xmlSource = ((ContextFileReference)context["XML"].Value).Path;
            if (!File.Exists(xmlSource))
            {
                context.Dispose();
                this.WriteLog(Resource.ErrorXMLNotFound, LogsHelper.LogLevel.Error);
                throw new Exception(Resource.ErrorXMLNotFound);
            }

            if (!context.Contains("XSLT"))
            {
                context.Dispose();
                this.WriteLog(Resource.ErrorXSLTMissing, LogsHelper.LogLevel.Error);
                throw new Exception(Resource.ErrorXSLTMissing);
            }

            string xslSource = ((ContextFileReference)context["XSLT"].Value).Path;
            if (!File.Exists(xslSource))
            {
                context.Dispose();
                this.WriteLog(Resource.ErrorXSLTNotFound, LogsHelper.LogLevel.Error);
                throw new Exception(Resource.ErrorXSLTNotFound);
            }
           
            if (!context.Contains("RESULT"))
            {
                context.Dispose();
                this.WriteLog(Resource.ErrorRESULTMissing, LogsHelper.LogLevel.Error);
                throw new Exception(Resource.ErrorRESULTMissing);
            }

            ContextFileReference Xml_Result = context["RESULT"].Value as ContextFileReference;
            // An empty RESULT_FILEEXT keeps the defaults "xml" and "text/xml". A non-empty one
            // requires RESULT_MIMETYPE to be non-empty too.
            if (context.Contains("RESULT_FILEEXT"))
            {
                if (!string.IsNullOrEmpty((string)context["RESULT_FILEEXT"].Value))
                {
                    fileExt = System.Convert.ToString(context["RESULT_FILEEXT"].Value).ToLower();
                    if (context.Contains("RESULT_MIMETYPE") && !string.IsNullOrEmpty((string)context["RESULT_MIMETYPE"].Value))
                    {
                        mimeType = System.Convert.ToString(context["RESULT_MIMETYPE"].Value).ToLower();
                    }
                    else
                    {
                        context.Dispose();
                        this.WriteLog(Resource.ErrorMIMETYPEMissing, LogsHelper.LogLevel.Error);
                        throw new Exception(Resource.ErrorMIMETYPEMissing);
                    }
                }
            }

            // A MIME type given without an extension parameter is rejected.
            if (!context.Contains("RESULT_FILEEXT"))
            {
                if (context.Contains("RESULT_MIMETYPE"))
                {
                    context.Dispose();
                    this.WriteLog(Resource.ErrorFILEEXTMissing, LogsHelper.LogLevel.Error);
                    throw new Exception(Resource.ErrorFILEEXTMissing);
                }
            }

            string folder = IOHelper.CreateTemporalFolders(tempFolderPath, DateTime.UtcNow);
            string fileName = Guid.NewGuid().ToString("N") + "." + fileExt;
            string filePath = folder + @"\" + fileName;
            string xmlTransFile = folder + @"\" + Guid.NewGuid().ToString("N") + ".xml";
            // The source files are copied so the transform reads a private copy.
            File.Copy(xmlSource, xmlTransFile);
            string xslTransFile = folder + @"\" + Guid.NewGuid().ToString("N") + ".xsl";
            File.Copy(xslSource, xslTransFile);

            try
            {
                xslTransform = new XslCompiledTransform();
                // The stylesheet is loaded from the original path, not from the copy made above.
                xslTransform.Load(xslSource);
            }
            catch (XsltException)
            {
                context.Dispose();
                this.WriteLog(Resource.ErrorInvalidXSLT, LogsHelper.LogLevel.Error);
                throw new Exception(Resource.ErrorInvalidXSLT);
            }

            try
            {
                TextWriter output = new StreamWriter(filePath);
                // Any exception other than IOException, such as bad source XML or a runtime XSLT
                // error, is reported as ErrorInvalidXML.
                xslTransform.Transform(xmlTransFile, null, output);
                output.Flush();
                output.Close();
            }
            catch (IOException)
            {
                context.Dispose();
                this.WriteLog(Resource.ErrorRESULTAccessDenied, LogsHelper.LogLevel.Error);
                throw new Exception(Resource.ErrorRESULTAccessDenied);
            }
            catch (Exception)
            {
                context.Dispose();
                this.WriteLog(Resource.ErrorInvalidXML, LogsHelper.LogLevel.Error);
                throw new Exception(Resource.ErrorInvalidXML);
            }

            FileInfo resultFile = new FileInfo(filePath);
           
            // If RESULT has no file reference yet, the file is still written, but RESULT is not
            // pointed at it.
            if (Xml_Result != null)
            {
                Xml_Result.Size = ((double)resultFile.Length);
                Xml_Result.Path = filePath;
                Xml_Result.OriginalPath = filePath;
                Xml_Result.Name = fileName;
                Xml_Result.DateLastModified = DateTime.UtcNow;
                Xml_Result.ContentType = mimeType;
            }

            // Only the RESULT parameter is written back into the context XML.
            context.Update("RESULT");
            string contextReturn = context.GetXml();
            context.Dispose();

            this.WriteLog("XmlTrans: contextReturn: " + contextReturn, LogsHelper.LogLevel.Debug);
            return contextReturn;
        }

        /// <summary>
        /// Makes a file of the log, according to the level of log.
        /// </summary>
        /// <param name="message">Exception's message or any log's message.</param>
        /// <param name="messageLogLevel">The level of log of the message.</param>
        private void WriteLog(string message, LogsHelper.LogLevel messageLogLevel)
        {
            // Line breaks are removed so that each message stays on a single log line.
            LogsHelper.LogFile.WriteLogEntry(logFilePath, Regex.Replace(message, "\n|\r", ""), currentLogLevel, messageLogLevel);
        }

        #endregion
    }
}
