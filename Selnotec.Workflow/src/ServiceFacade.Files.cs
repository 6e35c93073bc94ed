using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Linq;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Directories;
using System.Threading.Tasks;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region file transfers

        /// <summary>
        /// Downloads a file from the server to the client.
        /// </summary>
        /// <param name="fileInfo">File info object that contains the public id of the file to download.</param>
        /// <param name="setHeader">Sets the message header.</param>
        /// <param name="writeResponse">Writes out the response.</param>
        /// <returns>The number of bytes sent.</returns>
        public async Task<long> DownloadFile(dynamic fileInfo, dynamic setHeader, dynamic writeResponse)
        {
            // Get the workflow data file ID.
            int fileID;
            int relativeID;
            GetFileDataRelativeIds(fileInfo.id, out fileID, out relativeID);

            // Get the workflow data file path.
            var db = new DataAccess(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);
            var manager = new WorkflowDataManager(this.settings, db);
            string fqDataFilePath = manager.GetWorkflowDataFilePath(fileID, externalizeIfPossible: true);
            // A missing file throws before any header is written, so the caller can still report
            // the error.
            if (File.Exists(fqDataFilePath) == false)
            {
                throw new InvalidOperationException("The file was not found.");
            }

            // Suppress the reponse content type to avoid browser issues with content-disposition headers.
            await setHeader(new { Name = "Content-Type", Value = string.Empty });

            // Stays zero when the file is empty, because nothing is sent in that case.
            long bytes = 0;

            using (FileStream fs = File.OpenRead(fqDataFilePath))
            {
                // Set the length of the stream content.
                await setHeader(new { Name = "Content-Length", Value = fs.Length });

                // An empty file still gets a Content-Length of zero, but the response writer is
                // never called.
                if (fs.Length > 0)
                {
                    // Send the stream through the response writer.
                    bytes = await SendFileFromStreamAsync(fs, writeResponse);
                }
            }

            return bytes;
        }

        public async Task<long> DownloadFileAsync(dynamic fileInfo, dynamic setHeader, dynamic writeResponse)
        {
            // Get the workflow data file ID.
            int fileID;
            int relativeID;
            GetFileDataRelativeIds(fileInfo.id, out fileID, out relativeID);

            // Get the workflow data file path.
            var db = new DataAccess(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);
            var manager = new WorkflowDataManager(this.settings, db);
            string fqDataFilePath = manager.GetWorkflowDataFilePath(fileID, externalizeIfPossible: true);
            // The file must exist on disk here, even though the bytes sent come from the database
            // row read below.
            if (File.Exists(fqDataFilePath) == false)
            {
                throw new InvalidOperationException("The file was not found.");
            }

            // Suppress the reponse content type to avoid browser issues with content-disposition headers.
            await setHeader(new { Name = "Content-Type", Value = string.Empty });

            DbCommand dbCommand = null;
            DbDataReader dataReader = null;
            try
            {
                dbCommand = db.CreateCommand();
                dbCommand.CommandText = "usp_workflowdata_select_by_id";
                dbCommand.AddParameter("@id", DbType.Int32, fileID);
                dataReader = await db.ExecuteReaderAsync(base.ProgramName, dbCommand);
                await dataReader.ReadAsync();
                var content = dataReader.GetBinary("content");

                // The whole content is held in memory, so Content-Length is simply the byte count
                // of the stored column.
                using (Stream fs = new MemoryStream(content))
                {
                    // Set the length of the stream content.
                    await setHeader(new { Name = "Content-Length", Value = fs.Length });

                    // Empty content returns zero without calling the response writer, just as the
                    // file-based download does.
                    if (fs.Length > 0)
                    {
                        // Send the stream through the response writer.
                        return await SendFileFromStreamAsync(fs, writeResponse);
                    }
                }

                return 0;
            }
            finally
            {
                // Runs after the send completes or fails, so the command and reader are released
                // on every path, including the early return.
                db.Close(dbCommand, dataReader);
            }
        }
        #endregion
    }
}
