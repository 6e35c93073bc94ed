/*
 * Holds synchronization and application settings as independent read-write properties with no
 * logic. Properties that are never set keep the initializers shown; the rest start at zero, false
 * or null.
 */
namespace Selnotec.Directories.Synchronization;

public class SynchronizationDefaultProperties
{
    public int DirectorySynchronizationMaxUserDeletionCount { get; set; }

    public bool DirectorySynchronizationDetailedLogs { get; set; }

    public bool DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly { get; set; }

    public string DirectorySynchronizationTextUserPrefix { get; set; }

    public string DirectorySynchronizationTextGroupPrefix { get; set; }

    public string DirectoryNewUserDefaultLanguage { get; set; }

    /// <summary>
    /// These initializers apply only to new instances; the setters accept any value, so range
    /// checks fall to whatever code reads these properties.
    /// </summary>
    public int DirectoryNewUserDefaultProfile { get; set; } = 2;

    public int DirectoryNewUserDefaultTimezone { get; set; } = 9;

    public int DirectorySynchronizationHistoryLogs { get; set; } = 31;

    public bool DirectorySynchronizationWarningLogs { get; set; } = true;

    public bool DirectorySynchronizationDeleteTempFiles { get; set; } = true;

    public string DirectorySynchronizationLogFilePath { get; set; }

    public string ApplicationGlobalResourcesPath { get; set; }

    public string ApplicationSecurityPasswordSymmetricEncryptionMode { get; set; }

    public string ApplicationSecurityPasswordSymmetricEncryptionKey { get; set; }

    public string ApplicationSerialNumber { get; set; }

    public int DirectorySynchronizationQueryPageSize { get; set; } = 1000;
}
