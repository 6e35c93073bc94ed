/*
 * Declares the directory synchronization settings as one table of rows that the PageController's
 * ShowSettingsForm and SaveSettings both receive, so the tab's layout and its saved keys come from
 * the same list. Several keys, such as the user and group prefixes, the maximum deletion count and
 * the log options, share their names with the PageController properties that
 * SynchronizationPages.ShowOutput copies into a manual run.
 */
namespace Selnotec.Workflow.Web.UI.Configuration
{
    /// <summary>
    /// The directory synchronization tab: the settings the synchronization (001), its service
    /// (029) and the administration pages (006) read from appSettings.
    /// </summary>
    public class SynchroConfigPages
    {
        /// <summary>
        /// Rows follow the same kind, key, label pattern as the other configuration tabs. The
        /// weekday list is numbered 0 for Sunday through 6 for Saturday, the same numbering as
        /// System.DayOfWeek. The month-day list pairs each day 1 to 31 with its own number instead
        /// of a label key. The default profile offers only the values 1 and 2.
        /// </summary>
        private static readonly string[][] Settings =
        {
            new[] { "SECTION", null, "SynchroConfigMainPanelGeneral" },
            new[] { "SELECT", "DirectoryNewUserDefaultProfile", "SynchroConfigMainPanelDefaultProfileNewUser", "1=SynchroConfigMainPanelProfileAdministrator;2=SynchroConfigMainPanelProfileUser" },
            new[] { "TEXT", "DirectorySynchronizationTextUserPrefix", "SynchroConfigMainPanelUserSynchroPrefix" },
            new[] { "TEXT", "DirectorySynchronizationTextGroupPrefix", "SynchroConfigMainPanelGroupSynchroPrefix" },
            new[] { "NUMBER", "DirectorySynchronizationMaxUserDeletionCount", "SynchroConfigMainPanelMaxUsersToDelete" },
            new[] { "CHECK", "DirectorySynchronizationSyncGroupMembersUsedInParticipantOnly", "SynchroConfigMainPanelSynchParticipantsMembersOnly", "SynchroConfigMainPanelSynchParticipantsMembersOnlyText" },
            new[] { "SECTION", null, "SynchroConfigMainPanelAutomaticSynchronization" },
            new[] { "TEXT", "DirectorySynchronizationStartHour", "SynchroConfigMainPanelStartHour24h" },
            new[] { "SELECT", "DirectorySynchronizationWeekDay", "SynchroConfigMainPanelWeekDayWeeklySynchro", "0=SynchroConfigMainPanelWeekDaySynchroSunday;1=SynchroConfigMainPanelWeekDaySynchroMonday;2=SynchroConfigMainPanelWeekDaySynchroTuesday;3=SynchroConfigMainPanelWeekDaySynchroWednesday;4=SynchroConfigMainPanelWeekDaySynchroThursday;5=SynchroConfigMainPanelWeekDaySynchroFriday;6=SynchroConfigMainPanelWeekDaySynchroSaturday" },
            new[] { "SELECT", "DirectorySynchronizationMonthDay", "SynchroConfigMainPanelMonthDayMonthlySynchro", "1=1;2=2;3=3;4=4;5=5;6=6;7=7;8=8;9=9;10=10;11=11;12=12;13=13;14=14;15=15;16=16;17=17;18=18;19=19;20=20;21=21;22=22;23=23;24=24;25=25;26=26;27=27;28=28;29=29;30=30;31=31" },
            new[] { "SECTION", null, "SynchroConfigMainPanelLogs" },
            new[] { "NUMBER", "DirectorySynchronizationHistoryLogs", "SynchroConfigMainPanelKeepLogFilesHistory" },
            new[] { "CHECK", "DirectorySynchronizationWarningLogs", "SynchroConfigMainPanelDisplayWarningLogs", "SynchroConfigMainPanelDisplayWarningLogsText" },
            new[] { "CHECK", "DirectorySynchronizationDetailedLogs", "SynchroConfigMainPanelDetailedReport", "SynchroConfigMainPanelDetailedReportText" },
            new[] { "CHECK", "DirectorySynchronizationDeleteTempFiles", "SynchroConfigMainPanelRemoveTempFiles", "SynchroConfigMainPanelRemoveTempFilesText" }
        };

        public static void ShowForm(PageController pageController)
        {
            // The form and its save share the SynchroConfigHeaderTitle heading; SYNCHRO_SAVE names
            // the query the form posts to.
            pageController.ShowSettingsForm(Settings, pageController.GetLabel("SynchroConfigHeaderTitle"), "SYNCHRONIZATION", "SYNCHRO_SAVE", "SynchroConfigFooterSaveButton");
        }

        public static void Save(PageController pageController)
        {
            // Receives the same Settings table as ShowForm, with SYNCHRO_FORM as the form
            // identifier.
            pageController.SaveSettings(Settings, pageController.GetLabel("SynchroConfigHeaderTitle"), "SYNCHRO_FORM");
        }
    }
}
