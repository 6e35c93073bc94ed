/*
 * Runs one directory synchronization pass for a web application, driven entirely by that
 * application's web.config. LaunchScheduledSynchronization decides whether the pass may start,
 * builds the settings through GetDefaultProperties, and opens a SynchronizationManager on the
 * MainDbSource connection. It then fetches the candidate directories, narrows them by an optional
 * name filter, and synchronizes them one at a time. A static per-web.config record of the last run
 * minute is shared across calls so that a service run starts at most once per scheduled minute.
 * Results go to the Windows event log in service mode and to the console otherwise.
 */
using Selnotec.Directories.Synchronization;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace Selnotec.Directories.Win.Services.SynchronizationService
{
    //============================================================================
    public static class Synchronization
    {
        /// <summary>
        /// These folder suffixes start with a slash and are concatenated directly onto a path. For
        /// example, "/srv/site" + AppDataPath gives "/srv/site/App_Data", and LogPath then adds
        /// "/LogFiles/Dir/Synchro/" after the data path.
        /// </summary>
        private const string AppDataPath = "/App_Data";
        private const string AppGlobalResourcesPath = "/App_GlobalResources";
        private const string LogPath = "/LogFiles/Dir/Synchro/";
        private const string MainDatabaseSource = "MainDbSource";
        /// <summary>
        /// The dictionary is keyed by web.config path, so each site served by the same process gets
        /// its own once-per-minute guard. Entries last for the life of the process, and every
        /// access goes through a lock on the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, DateTime> LastScheduledRunMinutes = new Dictionary<string, DateTime>();

        /// <summary>
        /// Builds the synchronization settings from the web application's web.config, using fixed
        /// defaults for missing keys.
        /// </summary>
        private static SynchronizationDefaultProperties GetDefaultProperties(string webConfigFilePath)
        {
            // The web.config is loaded here separately from the copy loaded by the caller. The
            // null-conditional ?.Value on each key below turns a missing key into null, so the
            // literal after ?? or the second Parse argument becomes the value.
            KeyValueConfigurationCollection applicationSettings = Selnotec.My.Configuration.Configuration.GetWebConfiguration(webConfigFilePath).AppSettings.Settings;
            // The application root is the web.config folder: "/srv/site/web.config" becomes
            // "/srv/site".
            string applicationRootPath = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(webConfigFilePath));

            // If ApplicationDataPath is present, it replaces the whole data folder, and the log
            // path is built under it instead of under the application root.
            string applicationDataPathFromConfiguration = applicationSettings["ApplicationDataPath"]?.Value ?? "";
            // An empty ApplicationDataPath counts as missing, so the App_Data folder under the
            // root is used.
            string applicationDataPath = !string.IsNullOrEmpty(applicationDataPathFromConfiguration) ? applicationDataPathFromConfiguration : applicationRootPath + AppDataPath;

            // Every property gets a fixed fallback literal when its key is absent.
            // MaxUserDeletionCount falls back to 0, QueryPageSize to 1000, HistoryLogs to 31, and
            // each flag falls back to false.
            return new SynchronizationDefaultProperties()
            {
                ApplicationGlobalResourcesPath = applicationRootPath + AppGlobalResourcesPath,
                ApplicationSecurityPasswordSymmetricEncryptionMode = applicationSettings["ApplicationSecurityPasswordSymmetricEncryptionMode"]?.Value ?? "V5",
                ApplicationSecurityPasswordSymmetricEncryptionKey = applicationSettings["ApplicationSecurityPasswordSymmetricEncryptionKey"]?.Value ?? "",
                ApplicationSerialNumber = applicationSettings["ApplicationSerialNumber"]?.Value ?? "",

                DirectoryNewUserDefaultLanguage = applicationSettings["DirectoryNewUserDefaultLanguage"]?.Value ?? "en-US",
                DirectoryNewUserDefaultProfile = Selnotec.My.Convertion.ConvertHelper.Parse(applicationSettings["DirectoryNewUserDefaultProfile"]?.Value, 2),
                DirectoryNewUserDefaultTimezone = Selnotec.My.Convertion.ConvertHelper.Parse(applicationSettings["DirectoryNewUserDefaultTimezone"]?.Value, 9),

                DirectorySynchronizationLogFilePath = applicationDataPath + LogPath,
                DirectorySynchronizationTextUserPrefix = applicationSettings["DirectorySynchronizationTextUserPrefix"]?.Value ?? "USER_",
                DirectorySynchronizationTextGroupPrefix = applicationSettings["DirectorySynchronizationTextGroupPrefix"]?.Value ?? "GROUP_",
                DirectorySynchronizationHistoryLogs = Selnotec.My.Convertion.ConvertHelper.Parse(applicationSettings["DirectorySynchronizationHistoryLogs"]?.Value, 31),
                DirectorySynchronizationMaxUserDeletionCount = Selnotec.My.Convertion.ConvertHelper.Parse(applicationSettings["DirectorySynchronizationMaxUserDeletionCount"]?.Value, 0),
                DirectorySynchronizationWarningLogs = Selnotec.My.Convertion.ConvertHelper.Parse(applicationSettings["DirectorySynchronizationWarningLogs"]?.Value, false),
                DirectorySynchronizationDetailedLogs = Selnotec.My.Convertion.ConvertHelper.Parse(applicationSettings["DirectorySynchronizationDetailedLogs"]?.Value, false),
                DirectorySynchronizationDeleteTempFiles = Selnotec.My.Convertion.ConvertHelper.Parse(applicationSettings["DirectorySynchronizationDeleteTempFiles"]?.Value, false),
                DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly = Selnotec.My.Convertion.ConvertHelper.Parse(applicationSettings["DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly"]?.Value, false),
                DirectorySynchronizationQueryPageSize = Selnotec.My.Convertion.ConvertHelper.Parse(applicationSettings["DirectorySynchronizationQueryPageSize"]?.Value, 1000),
            };
        }

        /// <summary>
        /// Runs one synchronization pass. Service runs only proceed during the configured start
        /// minute; console runs always proceed and take every directory, not only those scheduled
        /// for today.
        /// </summary>
        public static void LaunchScheduledSynchronization(string serviceName, string webConfigFilePath, bool isConsoleMode = false,
            bool isTestMode = false, bool isSilenceMode = false, List<string> directoriesToSynchronize = null)
        {
            // This single configuration instance supplies the start hour, the weekday and
            // month-day defaults, and the MainDbSource connection string used below.
            System.Configuration.Configuration configuration = Selnotec.My.Configuration.Configuration.GetWebConfiguration(webConfigFilePath);

            if (!isConsoleMode)
            {
                // Only the hour and minute of this value are used. Its date part is ignored by the
                // comparison that follows.
                string directorySynchronizationStartHourFromConfiguration = configuration.AppSettings.Settings["DirectorySynchronizationStartHour"]?.Value;
                // A missing or unparsable start hour falls back to midnight, so the service runs
                // at 00:00 local time.
                DateTime directorySynchronizationStartHour = Selnotec.My.Convertion.ConvertHelper.Parse(directorySynchronizationStartHourFromConfiguration, DateTime.UtcNow.Date);

                // Local clock time is compared with the configured hour and minute. The timer
                // fires about every 30 seconds, so a run already started in the same minute is
                // skipped.
                DateTime now = DateTime.Now;
                if (now.Hour != directorySynchronizationStartHour.Hour || now.Minute != directorySynchronizationStartHour.Minute)
                {
                    return;
                }
                // Seconds are dropped so that every check within the same minute produces the same
                // key. For example, checks at 14:30:05 and 14:30:35 both become 14:30:00, and the
                // second one returns early.
                DateTime currentMinute = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                lock (LastScheduledRunMinutes)
                {
                    // The minute is recorded before synchronization starts. A pass that fails or
                    // takes longer than a minute is therefore still not started again in that same
                    // minute.
                    if (LastScheduledRunMinutes.TryGetValue(webConfigFilePath, out DateTime lastRunMinute) && lastRunMinute == currentMinute)
                    {
                        return;
                    }
                    LastScheduledRunMinutes[webConfigFilePath] = currentMinute;
                }
            }

            // If the MainDbSource connection string is absent, the indexer below returns null. The
            // property access then throws before any directory is read.
            var defaultProperties = GetDefaultProperties(webConfigFilePath);
            // The main database connection is read from the MainDbSource connection string in the
            // same web.config.
            var directorySynchronizationManager = new SynchronizationManager
            (
                configuration.ConnectionStrings.ConnectionStrings[MainDatabaseSource].ProviderName,
                configuration.ConnectionStrings.ConnectionStrings[MainDatabaseSource].ConnectionString,
                defaultProperties,
                SynchronizationManager.LaunchingMode.External
            );

            // Defaults of 1 are passed for directories that have no weekly or monthly day of their
            // own.
            int defaultSynchronizationWeekDay = Selnotec.My.Convertion.ConvertHelper.Parse(configuration.AppSettings.Settings["DirectorySynchronizationWeekDay"]?.Value, 1);
            // Both defaults are parsed even in console mode, although only the scheduled query
            // uses them.
            int defaultSynchronizationMonthDay = Selnotec.My.Convertion.ConvertHelper.Parse(configuration.AppSettings.Settings["DirectorySynchronizationMonthDay"]?.Value, 1);
            // Console mode ignores the schedule and asks for all directories. Service mode asks
            // only for those due according to their schedule and the two defaults.
            DataSet dataSetDirectoriesToSynchronize = isConsoleMode ? directorySynchronizationManager.GetAllDirectoriesToSynchronize() : directorySynchronizationManager.GetScheduledDirectoriesToSynchronize(defaultSynchronizationWeekDay, defaultSynchronizationMonthDay);
            // An empty filter, or one containing "*", keeps every directory. Otherwise only
            // directories whose lowercased DIRNAME is listed are kept.
            if (directoriesToSynchronize != null && directoriesToSynchronize.Count > 0 && !directoriesToSynchronize.Contains("*"))
            {
                // Matching rows are collected first and removed afterwards, because removing rows
                // while enumerating the collection would throw.
                List<DataRow> directoriesToRemove = new List<DataRow>();
                foreach (DataRow directoryRow in dataSetDirectoriesToSynchronize.Tables[0].Rows)
                {
                    // Only the DIRNAME is lowercased, so filter entries must already be lowercase
                    // to match. A row without a name yields the empty-string default, so it
                    // survives only when the list contains "".
                    if (!directoriesToSynchronize.Contains(Selnotec.My.Data.DataAccess.GetStringFieldValue(directoryRow, "DIRNAME", string.Empty).ToLowerInvariant()))
                    {
                        directoriesToRemove.Add(directoryRow);
                    }
                }
                foreach (var directoryRow in directoriesToRemove)
                {
                    // Removal works on Tables[0]. The synchronization loop below reads the table
                    // by the name DIRECTORIES.
                    dataSetDirectoriesToSynchronize.Tables[0].Rows.Remove(directoryRow);
                }
            }
            // The flag text is computed once and reused in every success and error message.
            string testModeString = isTestMode ? "Yes" : "No";

            // Each directory is synchronized independently; one failure is logged and the loop
            // moves on to the next.
            foreach (DataRow dataRow in dataSetDirectoriesToSynchronize.Tables["DIRECTORIES"].Rows)
            {
                // The name is read outside the try block because both the success and error
                // messages need it.
                string directoryName = Selnotec.My.Data.DataAccess.GetStringFieldValue(dataRow, "DIRNAME");

                try
                {
                    // The directory is identified to the manager by ID_DIRECTORY, with 0 when the
                    // field has no value. The test-mode flag is passed through unchanged.
                    directorySynchronizationManager.Synchronize(Selnotec.My.Data.DataAccess.GetInt32FieldValue(dataRow, "ID_DIRECTORY", 0), isTestMode);

                    // In service mode, a success always writes an event log entry and
                    // isSilenceMode has no effect. In console mode, silence suppresses the console
                    // line.
                    if (!isConsoleMode)
                    {
                        SynchronizationService.AddEventLogEntry(serviceName, $"Synchronize directory: {directoryName}, test mode: {testModeString}, completed.", System.Diagnostics.EventLogEntryType.SuccessAudit, (int)SynchronizationService.EventLogIdentifier.SynchronizationSuccess);
                    }
                    else if (!isSilenceMode)
                    {
                        Console.WriteLine($"Synchronize directory: {directoryName}, test mode: {testModeString}, completed.");
                    }
                }
                catch (Exception exception)
                {
                    // Only exception.Message is reported, with no stack trace or inner exception.
                    // After logging, the loop continues with the next directory row.
                    if (!isConsoleMode)
                    {
                        SynchronizationService.AddEventLogEntry(serviceName, $"Synchronize directory: {directoryName}, test mode: {testModeString}, error: {exception.Message}", System.Diagnostics.EventLogEntryType.Error, (int)SynchronizationService.EventLogIdentifier.SynchronizationError);
                    }
                    else if (!isSilenceMode)
                    {
                        Console.WriteLine($"Synchronize directory: {directoryName}, test mode: {testModeString}, error: {exception.Message}");
                    }
                }
            }

            // The data set is released only after every directory has been attempted.
            dataSetDirectoriesToSynchronize.Dispose();
        }
    }
}
