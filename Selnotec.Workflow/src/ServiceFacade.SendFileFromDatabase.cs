/*
 * Streams a file kept in the database to the response. The first method selects VALUE_FILE_CONTENT
 * of the XMLVALUE row given by datasetId and numValue, and the second copies the opened blob
 * stream out in chunks through the writeResponse callback. The return value is the byte count
 * sent.
 */
using Selnotec.My.Data;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private async Task<long> SendFileFromDatabaseAsync(dynamic fileInfo, dynamic setHeader, dynamic writeResponse)
        {
            int datasetId = fileInfo.datasetId;
            int numValue = fileInfo.numValue;
            var connectionString = (string)fileInfo.connectionString;

            // The header is set before the query, so it goes out even when no file is found.
            setHeader("Content-Type", (string)fileInfo.contentTypeHeader);

            using (var connection = DataAccess.NewConnection((string)fileInfo.databaseProvider, connectionString))
            {
                connection.Open();

                var command = connection.CreateCommand();

                // Values are bound as parameters, and the SQL text uses the provider's parameter
                // names for them.
                var parameters = new List<DbParameter>
                {
                    DataManager.NewParameter(0, DataManager.GetDbParameterName("DATASETID"), datasetId),
                    DataManager.NewParameter(1, DataManager.GetDbParameterName("NUMVALUE"), numValue),
                };

                DataAccess.AddInParameters(command, parameters);

                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT VALUE_FILE_CONTENT FROM XMLVALUE " +
                    "WHERE DATASETID = " + DataAccess.GetDbParameterName(command, "DATASETID") + " " +
                    "AND NUMVALUE = " + DataAccess.GetDbParameterName(command, "NUMVALUE");

                // SequentialAccess lets the column be read as a stream instead of loaded whole.
                using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SequentialAccess))
                {
                    // A row is sent only if it has a single binary column.
                    if (await reader.ReadAsync() && (reader.FieldCount == 1)
                        && (reader.GetFieldType(0) == typeof(byte[])))
                    {
                        using (var stream = reader.GetStream(0))
                        {
                            return await SendFileFromStreamAsync(stream, writeResponse);
                        }
                    }
                }
            }

            // 0 when there is no row or the column is not binary.
            return 0;
        }

        private async Task<long> SendFileFromStreamAsync(Stream stream, dynamic writeResponse)
        {
            // SendFileChunkSize is in kilobytes; 64 gives a 65536-byte buffer. At 0, the first
            // read returns 0 and nothing is sent.
            var bufferSize = this.settings.SendFileChunkSize * 1024;
            var buffer = new byte[bufferSize];
            var totalBytesRead = 0L;

            for (; ; )
            {
                var bytesRead = await stream.ReadAsync(buffer, 0, bufferSize);

                if (bytesRead <= 0)
                {
                    break;
                }

                totalBytesRead += bytesRead;

                // The same buffer is refilled on the next read, so writeResponse must use the
                // bytes before returning. For example, a 150000-byte file read in full 64 KB
                // chunks goes out as 65536, 65536 and 18928 bytes.
                writeResponse(buffer, bytesRead);
            }

            return totalBytesRead;
        }
    }
}
