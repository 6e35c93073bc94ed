/*
 * Copies a stream to an awaited dynamic write callback in chunks and returns the total number of
 * bytes handed over.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using Selnotec.My.Diagnostics;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        public async Task<long> SendFileAsync(dynamic writeResponse, Stream stream)
        {
            long bytesSent = 0;
            // Disposing the reader also closes the caller's stream.
            using (BinaryReader reader = new BinaryReader(stream))
            {
                byte[] buffer = reader.ReadBytes(sendFileBufferSize);
                // ReadBytes returns an empty array only at end of stream, so a shorter final chunk
                // is still sent.
                while (buffer.Length != 0)
                {
                    await writeResponse(buffer);
                    bytesSent += buffer.Length;
                    buffer = reader.ReadBytes(sendFileBufferSize);
                }
            }

            return bytesSent;
        }
    }
}
