using System;
using System.Collections.Generic;
using System.IO;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Win.Services.EngineService
{
    /// <summary>
    /// Removes files and folders from the API temp folder once they are older than the configured
    /// lifespan. Each call reads the settings fresh, so a change to the lifespan takes effect on
    /// the next run.
    /// </summary>
    public class TemporaryFilesOperations
    {
        /// <summary>
        /// Executes the operations
        /// </summary>
        /// <param name="webConfigFilePath">Path to the web.config file</param>
        /// <returns>The list of errors that occurred during the execution.</returns>
        public static List<KeyValuePair<string, Exception>> ExecuteOperations(string webConfigFilePath)
        {
            // IsEngineService is set here so that Settings is built for the service rather than
            // for the web application.
            Settings settings = new Settings(webConfigFilePath)
            {
                IsEngineService = true
            };
            List<KeyValuePair<string, Exception>> errors = new List<KeyValuePair<string, Exception>>();

            //First check the value of the EngineServiceTempApiFilesLifespan. If it's 0 or less, the operation
            //should never be executed.
            if (settings.EngineServiceTempApiFilesLifespan <= 0)
                return errors;

            // Any exception that escapes the cleanup is turned into a single error entry, so the
            // caller always gets back a list rather than an exception.
            try
            {
                errors.AddRange(TemporaryApiFilesCleanUp(settings.EngineServiceTempApiFilesLifespan, settings.ApplicationTempApiFilesPath));
            }
            catch (Exception ex)
            {
                errors.Add(new KeyValuePair<string, Exception>("TemporaryFilesOperationUnhandledException", ex));
            }

            return errors;
        }

        /// <summary>
        /// Deletes every temporary file and every folder older than daysKept days from the Temp folder if they exist.
        /// </summary>
        /// <param name="daysKept">The number of days to keep the files in the Temp folder</param>
        /// <param name="tempFolderPath">Path of the Temp folder</param>
        /// <returns>The list of errors that occurred during the execution.</returns>
        private static IEnumerable<KeyValuePair<string, Exception>> TemporaryApiFilesCleanUp(int daysKept, string tempFolderPath)
        {
            List<KeyValuePair<string, Exception>> errors = new List<KeyValuePair<string, Exception>>();

            // A missing path is treated as a fault, but a path that does not exist only means
            // there is nothing to clean yet.
            if (tempFolderPath == null)
                throw new ArgumentNullException("tempFolderPath");
            if (!Directory.Exists(tempFolderPath))
                return errors;

            DirectoryInfo tempFolderInfo = new DirectoryInfo(tempFolderPath);
            foreach (var info in tempFolderInfo.EnumerateFiles())
            {
                // The cutoff is counted from the last write time in UTC. With daysKept 7 and now
                // at the 10th 12:00 UTC, anything last written before the 3rd 12:00 UTC is
                // removed.
                if (info == null
                    || info.LastWriteTimeUtc >= DateTime.UtcNow.AddDays(-daysKept))
                    continue;
                try
                {
                    // A failed delete, for example on a locked file, is recorded and the loop
                    // carries on with the next entry.
                    info.Delete();
                }
                catch (Exception ex)
                {
                    errors.Add(new KeyValuePair<string, Exception>("TemporaryApiFilesCleanUp", ex));
                }
            }

            foreach (var info in tempFolderInfo.EnumerateDirectories())
            {
                if (info == null
                    || info.LastWriteTimeUtc >= DateTime.UtcNow.AddDays(-daysKept))
                    continue;
                try
                {
                    // Deletes recursively. Only the folder's own write time is checked, so older
                    // contents go with it, and so may newer files inside that did not change the
                    // folder's timestamp.
                    info.Delete(true);
                }
                catch (Exception ex)
                {
                    errors.Add(new KeyValuePair<string, Exception>("TemporaryApiFilesCleanUp", ex));
                }
            }

            return errors;
        }
    }
}
