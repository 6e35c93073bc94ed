using Selnotec.My.Data;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Serves as the service facade for
    /// executing DalviVio engine tasks.
    /// </summary>
    public partial class ServiceFacade
    {
        /// <summary>
        /// Outputs a file into a response object, and ensures that additional file system
        /// access is removed
        /// in order to serve the file.
        /// </summary>
        /// <param name="fileInfo">file information</param>
        /// <param name="setHeader">method used to set response headers</param>
        /// <param name="writeResponse">method used to write the response output</param>
        public async Task<long> SendFileAsync(dynamic fileInfo, dynamic setHeader, dynamic writeResponse)
        {
            int idDataset;
            int numValue;
            GetFileDataRelativeIds(fileInfo.id, out idDataset, out numValue);

            string query = "SELECT VALUE_FILE_CONTENT FROM WFDATASET_VALUE " +
                           "WHERE ID_DATASET=@ID_DATASET AND NUM_VALUE=@NUM_VALUE";

            Hashtable parameters = new Hashtable
            {
                { "@ID_DATASET", idDataset },
                { "@NUM_VALUE", numValue }
            };
            var db = new DataAccess(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            var dbCommand = db.GetCommandWithConnection(query, parameters);
            // SequentialAccess lets the content column be read as a stream instead of loading the
            // whole row into memory first.
            var reader = await dbCommand.ExecuteReaderAsync(System.Data.CommandBehavior.SequentialAccess);

            // When no row matches, the reader and connection are released before throwing, because
            // the normal cleanup below is never reached.
            if (!await reader.ReadAsync())
            {
                reader.Close();
                db.CloseCommandConnection(dbCommand);
                dbCommand.Dispose();
                throw new InvalidOperationException("The file was not found.");
            }

            await setHeader(new KeyValuePair<string, string>("Content-Type", string.Empty));

            // Content-Length comes from fileInfo.size rather than from the stored content, so the
            // header relies on both values agreeing.
            await setHeader(new KeyValuePair<string, long>("Content-Length", (long)fileInfo.size));

            long bytesWritten;
            using (Stream contentStream = reader.GetStream(0))
            {
                bytesWritten = await SendFileFromStreamAsync(contentStream, writeResponse);
            }

            // The reader is closed before its connection, and the command is disposed last.
            reader.Close();
            db.CloseCommandConnection(dbCommand);
            dbCommand.Dispose();
            return bytesWritten;
        }

        private async Task<long> SendFileFromStreamAsync(Stream stream, dynamic writeResponse)
        {
            // 100MB buffer
            const int bufferSizeInBytes = 104857600;

            long bytesWritten = 0;
            // The loop keeps reading while each read fills the whole buffer, so the stream length is not needed.
            int remainingFileSizeInBytes = bufferSizeInBytes;
            byte[] buffer;

            using (BinaryReader reader = new BinaryReader(stream))
            {
                while (remainingFileSizeInBytes > 0)
                {
                    if (remainingFileSizeInBytes > bufferSizeInBytes)
                    {
                        buffer = reader.ReadBytes(bufferSizeInBytes);
                    }
                    else
                    {
                        buffer = reader.ReadBytes(remainingFileSizeInBytes);
                    }

                    await writeResponse(buffer);
                    bytesWritten += buffer.Length;
                    // A read shorter than the buffer means the end of the stream was reached, so
                    // the loop ends. For example, 250 MB is sent
                    // as 100, 100 and 50 MB.
                    if (buffer.Length < bufferSizeInBytes)
                    {
                        remainingFileSizeInBytes = 0;
                    }
                }
            }

            // The returned count is the sum of the chunk sizes handed to writeResponse.
            return bytesWritten;
        }
    }
}
