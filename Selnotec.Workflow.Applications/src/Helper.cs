#region Using Directives

using System;
using System.Configuration;
using System.Data;
using System.IO;

using Selnotec.My.IO;

using DalviVio.My.Data;

#endregion

namespace Selnotec.Workflow.Applications
{
    /// <summary>
    /// Class that contains helper methods
    /// </summary>
    internal class Helper
    {
        /// <summary>
        /// Parameter name of application configuration path in workflow context
        /// </summary>
        private const string AppConfigPathParam = "APP_CONFIG_PATH";

        /// <summary>
        /// Parameter name of application data folder path in workflow context
        /// </summary>
        private const string AppDataPathParam = "APP_DATA_PATH";

        /// <summary>
        /// Initializes configuration instance
        /// </summary>
        /// <param name="context">Context to get application configuration and data folder paths</param>
        /// <param name="configuration">Configuration instance</param>
        /// <param name="applicationDataPath">Application data folder path</param>
        public static void InitConfiguration(ref ContextParameters context, out System.Configuration.Configuration configuration, out string applicationDataPath)
        {
            // The values are read before the two parameters are removed below; reversing this
            // order would give empty paths.
            configuration = Selnotec.My.Configuration.Configuration.GetWebConfiguration(ContextHelper.GetParameterValue(context, AppConfigPathParam, string.Empty));
            applicationDataPath = ContextHelper.GetParameterValue(context, AppDataPathParam, string.Empty);

            // Both parameters are removed so they are not sent back to the engine in the returned
            // context.
            if (context.Contains(AppConfigPathParam))
            {
                context.Remove(AppConfigPathParam);
            }

            if (context.Contains(AppDataPathParam))
            {
                context.Remove(AppDataPathParam);
            }

            context.Update();
        }

        /// <summary>
        /// Sets a file parameter in workflow context as a temporary file from a stream
        /// </summary>
        /// <param name="context">Context where the file parameter relies</param>
        /// <param name="dataName">File parameter name</param>
        /// <param name="stream">Stream that represents the content of the file</param>
        /// <param name="fileName">File name with extension</param>
        /// <param name="isFormData">True if the content is a Form data instead of a stream</param>
        /// <param name="formDataSet">Form data set</param>
        public static void SetContextFileParameter(ref ContextParameters context, string dataName, Stream stream, string fileName, string tempFolderPath, bool isFormData = false, DataSet formDataSet = null)
        {
            // Silently does nothing when the parameter is absent, and no temporary file is created
            // in that case.
            if (!context.Contains(dataName))
            {
                return;
            }

            // The file is always written to disk first, because the reference below takes its
            // size, date and MIME type from the file itself.
            FileInfo file = new FileInfo(isFormData ? CreateTempFormData(formDataSet, tempFolderPath) : CreateTempFile(stream, Path.GetExtension(fileName), tempFolderPath));

            ContextFileReference result = new ContextFileReference
            {
                Name = fileName,
                Size = file.Length,
                ContentType = System.Web.MimeMapping.GetMimeMapping(file.Name),
                Description = file.Name,
                OriginalPath = file.FullName,
                Path = file.FullName,
                DateLastModified = file.LastWriteTime
            };

            // Updates context 'dataName' parameter value
            ContextHelper.SetParameterValue(context, dataName, result);
            context.Update();
        }

        /// <summary>
        /// Creates a temporary file created from a stream
        /// </summary>
        /// <param name="stream">Stream that represents the content of the file</param>
        /// <param name="fileExtension">Extension of the file</param>
        /// <returns>Returns a string with the file path</returns>
        private static string CreateTempFile(Stream stream, string fileExtension, string tempFolderPath)
        {
            // A new GUID name avoids clashes between concurrent calls in the same dated folder.
            // The returned folder path must not end with a backslash, because one is added here.
            string filePath = IOHelper.CreateTemporalFolders(tempFolderPath, DateTime.UtcNow) + string.Format(@"\{0}{1}", Guid.NewGuid(), fileExtension);
            using (FileStream fileStream = File.Create(filePath))
            {
                // Copies from the stream's current position, so a stream that has already been
                // read adds nothing to the file.
                stream.CopyTo(fileStream);
            }

            return filePath;
        }

        /// <summary>
        /// Creates a temporary file created from form data
        /// </summary>
        /// <param name="formDataSet">Form data set</param>
        /// <returns>Returns a string with the file path</returns>
        private static string CreateTempFormData(System.Data.DataSet formDataSet, string tempFolderPath)
        {
            // The schema is written with the data so that column types survive when the file is
            // read back.
            string filePath = IOHelper.CreateTemporalFolders(tempFolderPath, DateTime.UtcNow) + string.Format(@"\{0}.xml", Guid.NewGuid());
            formDataSet.WriteXml(filePath, XmlWriteMode.WriteSchema);
            return filePath;
        }
    }
}
