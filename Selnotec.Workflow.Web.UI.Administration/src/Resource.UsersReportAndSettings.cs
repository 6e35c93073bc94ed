/*
 * Exposes display strings as static read-only properties, each of which fetches one text resource
 * by a fixed key that matches its own name. The keys here cover a user selection dialog, a user
 * settings window, a users report, validation messages and warnings. Every getter passes
 * resourceCulture to ResourceManager.GetString, so the text follows whatever culture is set on
 * that shared field at the moment of the read. The class keeps no state of its own, and no call
 * order is needed beyond ResourceManager and resourceCulture being usable when a property is first
 * read.
 */
namespace Selnotec.Workflow.Web.UI.Administration {
    
    
    internal partial class Resource {
        
        /// <summary>
        /// The key passed to GetString is the property name as a literal. Renaming the property
        /// alone leaves the lookup working, but changing the literal breaks the link to the stored
        /// text. What comes back for a key with no entry is decided by ResourceManager, not by this
        /// getter.
        /// </summary>
        internal static string UserSelectChooseUserUserFound {
            get {
                return ResourceManager.GetString("UserSelectChooseUserUserFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key and the one above differ only by the plural ending, and the next one adds a _0
        /// suffix. Each is a separate lookup, and nothing in this class chooses among them, so the
        /// caller must pick the key that fits the count it shows.
        /// </summary>
        internal static string UserSelectChooseUserUsersFound {
            get {
                return ResourceManager.GetString("UserSelectChooseUserUsersFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _0 suffix is part of the key literal and is not an index or a format argument. No
        /// formatting is applied here, so any placeholders in the text have to be filled by the
        /// caller.
        /// </summary>
        internal static string UserSelectChooseUserUsersFound_0 {
            get {
                return ResourceManager.GetString("UserSelectChooseUserUsersFound_0", resourceCulture);
            }
        }
        
        /// <summary>
        /// The string is looked up again on every access rather than cached, so a change to
        /// resourceCulture between two reads can make this property return text in different
        /// languages.
        /// </summary>
        internal static string UserSelectFooterButtonClose {
            get {
                return ResourceManager.GetString("UserSelectFooterButtonClose", resourceCulture);
            }
        }
        
        internal static string UserSelectFooterButtonSave {
            get {
                return ResourceManager.GetString("UserSelectFooterButtonSave", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key and UserSelectHeaderTitleReplace below are distinct entries. Picking one over
        /// the other happens at the call site, not in this class.
        /// </summary>
        internal static string UserSelectHeaderTitle {
            get {
                return ResourceManager.GetString("UserSelectHeaderTitle", resourceCulture);
            }
        }
        
        internal static string UserSelectHeaderTitleReplace {
            get {
                return ResourceManager.GetString("UserSelectHeaderTitleReplace", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UserSelectMainPanelBodyForm keys from here to UserSelectMainPanelBodyFormSelected
        /// each map to their own entry, and the pattern is the same for all of them: one literal,
        /// one lookup, the current resourceCulture.
        /// </summary>
        internal static string UserSelectMainPanelBodyFormAvailable {
            get {
                return ResourceManager.GetString("UserSelectMainPanelBodyFormAvailable", resourceCulture);
            }
        }
        
        internal static string UserSelectMainPanelBodyFormDirectory {
            get {
                return ResourceManager.GetString("UserSelectMainPanelBodyFormDirectory", resourceCulture);
            }
        }
        
        internal static string UserSelectMainPanelBodyFormFilterName {
            get {
                return ResourceManager.GetString("UserSelectMainPanelBodyFormFilterName", resourceCulture);
            }
        }
        
        internal static string UserSelectMainPanelBodyFormGroupName {
            get {
                return ResourceManager.GetString("UserSelectMainPanelBodyFormGroupName", resourceCulture);
            }
        }
        
        internal static string UserSelectMainPanelBodyFormSelected {
            get {
                return ResourceManager.GetString("UserSelectMainPanelBodyFormSelected", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UserSelectMainPanelGroup and UserSelectMainPanelParticipant getters follow the same
        /// pattern. Their key literals must keep the exact case used in the resource store, since
        /// the lookup is by that string.
        /// </summary>
        internal static string UserSelectMainPanelGroup {
            get {
                return ResourceManager.GetString("UserSelectMainPanelGroup", resourceCulture);
            }
        }
        
        internal static string UserSelectMainPanelParticipant {
            get {
                return ResourceManager.GetString("UserSelectMainPanelParticipant", resourceCulture);
            }
        }
        
        internal static string UserSelectPageTitle {
            get {
                return ResourceManager.GetString("UserSelectPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UserSettings keys begin here. Like the rest, each getter returns only the stored
        /// text and does no checking of its own.
        /// </summary>
        internal static string UserSettingsChangePasswordTitle {
            get {
                return ResourceManager.GetString("UserSettingsChangePasswordTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UserSettingsError keys from here through UserSettingsErrorVerifyingOldPassword only
        /// supply text. Showing one of them is up to the caller, and no error state is kept in this
        /// class.
        /// </summary>
        internal static string UserSettingsErrorCreatingNewPassword {
            get {
                return ResourceManager.GetString("UserSettingsErrorCreatingNewPassword", resourceCulture);
            }
        }
        
        internal static string UserSettingsErrorOldPasswordDoesNotMatch {
            get {
                return ResourceManager.GetString("UserSettingsErrorOldPasswordDoesNotMatch", resourceCulture);
            }
        }
        
        internal static string UserSettingsErrorSave {
            get {
                return ResourceManager.GetString("UserSettingsErrorSave", resourceCulture);
            }
        }
        
        internal static string UserSettingsErrorUpdatingLang {
            get {
                return ResourceManager.GetString("UserSettingsErrorUpdatingLang", resourceCulture);
            }
        }
        
        internal static string UserSettingsErrorUpdatingTimezone {
            get {
                return ResourceManager.GetString("UserSettingsErrorUpdatingTimezone", resourceCulture);
            }
        }
        
        internal static string UserSettingsErrorVerifyingOldPassword {
            get {
                return ResourceManager.GetString("UserSettingsErrorVerifyingOldPassword", resourceCulture);
            }
        }
        
        internal static string UserSettingsLanguageAndTimeZoneTitle {
            get {
                return ResourceManager.GetString("UserSettingsLanguageAndTimeZoneTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned value is whatever the resource entry holds for this key. This getter does
        /// not build or substitute an empty string itself.
        /// </summary>
        internal static string UserSettingsLanguageOptionEmpty {
            get {
                return ResourceManager.GetString("UserSettingsLanguageOptionEmpty", resourceCulture);
            }
        }
        
        internal static string UserSettingsTimeZoneTitle {
            get {
                return ResourceManager.GetString("UserSettingsTimeZoneTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UserSettingsWindow keys from here through UserSettingsWindowTitle each do an
        /// independent lookup, so adding a new one means adding both a getter with a matching
        /// literal and a resource entry with that key.
        /// </summary>
        internal static string UserSettingsWindowCancel {
            get {
                return ResourceManager.GetString("UserSettingsWindowCancel", resourceCulture);
            }
        }
        
        internal static string UserSettingsWindowConfirmPassword {
            get {
                return ResourceManager.GetString("UserSettingsWindowConfirmPassword", resourceCulture);
            }
        }
        
        internal static string UserSettingsWindowLang {
            get {
                return ResourceManager.GetString("UserSettingsWindowLang", resourceCulture);
            }
        }
        
        internal static string UserSettingsWindowNewPassword {
            get {
                return ResourceManager.GetString("UserSettingsWindowNewPassword", resourceCulture);
            }
        }
        
        internal static string UserSettingsWindowOk {
            get {
                return ResourceManager.GetString("UserSettingsWindowOk", resourceCulture);
            }
        }
        
        internal static string UserSettingsWindowOldPassword {
            get {
                return ResourceManager.GetString("UserSettingsWindowOldPassword", resourceCulture);
            }
        }
        
        internal static string UserSettingsWindowTimezone {
            get {
                return ResourceManager.GetString("UserSettingsWindowTimezone", resourceCulture);
            }
        }
        
        internal static string UserSettingsWindowTitle {
            get {
                return ResourceManager.GetString("UserSettingsWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key literal spells Lable as it stands, as do UsersReportActionsNumberLable,
        /// UsersReportRequestsClosedNumberLable and UsersReportRequestsNumberLable below. The
        /// resource entry must carry the same spelling for the lookup to match.
        /// </summary>
        internal static string UsersReportActionsClosedNumberLable {
            get {
                return ResourceManager.GetString("UsersReportActionsClosedNumberLable", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key and UsersReportRequestInTestCell further down are read separately from the
        /// UsersReportRealActionsCell and UsersReportRealRequestCell keys. Which pair a caller uses
        /// is chosen outside this class.
        /// </summary>
        internal static string UsersReportActionsInTestCell {
            get {
                return ResourceManager.GetString("UsersReportActionsInTestCell", resourceCulture);
            }
        }
        
        internal static string UsersReportActionsNumberLable {
            get {
                return ResourceManager.GetString("UsersReportActionsNumberLable", resourceCulture);
            }
        }
        
        internal static string UsersReportAllLabel {
            get {
                return ResourceManager.GetString("UsersReportAllLabel", resourceCulture);
            }
        }
        
        internal static string UsersReportClosedLink {
            get {
                return ResourceManager.GetString("UsersReportClosedLink", resourceCulture);
            }
        }
        
        internal static string UsersReportCoordinatorNameLabel {
            get {
                return ResourceManager.GetString("UsersReportCoordinatorNameLabel", resourceCulture);
            }
        }
        
        internal static string UsersReportDelegatedUserNameLabelTo {
            get {
                return ResourceManager.GetString("UsersReportDelegatedUserNameLabelTo", resourceCulture);
            }
        }
        
        /// <summary>
        /// UsersReportDelegationTitlePart1 and UsersReportDelegationTitlePart2 are two separate
        /// entries. Nothing here joins them, so the caller decides how and in what order they are
        /// combined with other text.
        /// </summary>
        internal static string UsersReportDelegationTitlePart1 {
            get {
                return ResourceManager.GetString("UsersReportDelegationTitlePart1", resourceCulture);
            }
        }
        
        internal static string UsersReportDelegationTitlePart2 {
            get {
                return ResourceManager.GetString("UsersReportDelegationTitlePart2", resourceCulture);
            }
        }
        
        internal static string UsersReportDirectoryLabel {
            get {
                return ResourceManager.GetString("UsersReportDirectoryLabel", resourceCulture);
            }
        }
        
        internal static string UsersReportFolderLabel {
            get {
                return ResourceManager.GetString("UsersReportFolderLabel", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UsersReportFromLabel and UsersReportToLabel getters return only their label text.
        /// Any dates shown beside them are formatted elsewhere.
        /// </summary>
        internal static string UsersReportFromLabel {
            get {
                return ResourceManager.GetString("UsersReportFromLabel", resourceCulture);
            }
        }
        
        internal static string UsersReportGlobalLabel {
            get {
                return ResourceManager.GetString("UsersReportGlobalLabel", resourceCulture);
            }
        }
        
        /// <summary>
        /// UsersReportGlobalListLabel and UsersReportGlobalListManagersTitle differ from
        /// UsersReportGlobalLabel above by their full key, not by a suffix rule, so each needs its
        /// own entry in every culture.
        /// </summary>
        internal static string UsersReportGlobalListLabel {
            get {
                return ResourceManager.GetString("UsersReportGlobalListLabel", resourceCulture);
            }
        }
        
        internal static string UsersReportGlobalListManagersTitle {
            get {
                return ResourceManager.GetString("UsersReportGlobalListManagersTitle", resourceCulture);
            }
        }
        
        internal static string UsersReportGroupLabel {
            get {
                return ResourceManager.GetString("UsersReportGroupLabel", resourceCulture);
            }
        }
        
        internal static string UsersReportManagementTitle {
            get {
                return ResourceManager.GetString("UsersReportManagementTitle", resourceCulture);
            }
        }
        
        internal static string UsersReportParticipantLabel {
            get {
                return ResourceManager.GetString("UsersReportParticipantLabel", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key extends UsersReportParticipantLabel with a longer suffix. It is still a single
        /// literal lookup, with no fallback to the shorter key when its own entry is absent.
        /// </summary>
        internal static string UsersReportParticipantLabelSectionFolderManager {
            get {
                return ResourceManager.GetString("UsersReportParticipantLabelSectionFolderManager", resourceCulture);
            }
        }
        
        internal static string UsersReportParticipantTitle {
            get {
                return ResourceManager.GetString("UsersReportParticipantTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UsersReportPrintLink, UsersReportRefreshLink and UsersReportClosedLink getters
        /// return link text only. No URL or action is attached here.
        /// </summary>
        internal static string UsersReportPrintLink {
            get {
                return ResourceManager.GetString("UsersReportPrintLink", resourceCulture);
            }
        }
        
        internal static string UsersReportProcessLabel {
            get {
                return ResourceManager.GetString("UsersReportProcessLabel", resourceCulture);
            }
        }
        
        internal static string UsersReportRealActionsCell {
            get {
                return ResourceManager.GetString("UsersReportRealActionsCell", resourceCulture);
            }
        }
        
        internal static string UsersReportRealRequestCell {
            get {
                return ResourceManager.GetString("UsersReportRealRequestCell", resourceCulture);
            }
        }
        
        internal static string UsersReportRefreshLink {
            get {
                return ResourceManager.GetString("UsersReportRefreshLink", resourceCulture);
            }
        }
        
        internal static string UsersReportRequestInTestCell {
            get {
                return ResourceManager.GetString("UsersReportRequestInTestCell", resourceCulture);
            }
        }
        
        internal static string UsersReportRequestsClosedNumberLable {
            get {
                return ResourceManager.GetString("UsersReportRequestsClosedNumberLable", resourceCulture);
            }
        }
        
        internal static string UsersReportRequestsNumberLable {
            get {
                return ResourceManager.GetString("UsersReportRequestsNumberLable", resourceCulture);
            }
        }
        
        internal static string UsersReportRoleLabel {
            get {
                return ResourceManager.GetString("UsersReportRoleLabel", resourceCulture);
            }
        }
        
        internal static string UsersReportToLabel {
            get {
                return ResourceManager.GetString("UsersReportToLabel", resourceCulture);
            }
        }
        
        /// <summary>
        /// The UsersReportUsage keys from here through UsersReportUsageTotalRequestHeader come in
        /// parallel Actions and Request forms. Each form is read on its own, so both must be
        /// present for the headers to be complete.
        /// </summary>
        internal static string UsersReportUsageActionsTitle {
            get {
                return ResourceManager.GetString("UsersReportUsageActionsTitle", resourceCulture);
            }
        }
        
        internal static string UsersReportUsageClosedActionsHeader {
            get {
                return ResourceManager.GetString("UsersReportUsageClosedActionsHeader", resourceCulture);
            }
        }
        
        internal static string UsersReportUsageClosedRequestHeader {
            get {
                return ResourceManager.GetString("UsersReportUsageClosedRequestHeader", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Inprogress spelling is part of the key literal, as it is for
        /// UsersReportUsageInprogressRequestHeader, and it must match the resource entry exactly.
        /// </summary>
        internal static string UsersReportUsageInprogressActionsHeader {
            get {
                return ResourceManager.GetString("UsersReportUsageInprogressActionsHeader", resourceCulture);
            }
        }
        
        internal static string UsersReportUsageInprogressRequestHeader {
            get {
                return ResourceManager.GetString("UsersReportUsageInprogressRequestHeader", resourceCulture);
            }
        }
        
        internal static string UsersReportUsageRequestTitle {
            get {
                return ResourceManager.GetString("UsersReportUsageRequestTitle", resourceCulture);
            }
        }
        
        internal static string UsersReportUsageTitle {
            get {
                return ResourceManager.GetString("UsersReportUsageTitle", resourceCulture);
            }
        }
        
        internal static string UsersReportUsageTotalActionsHeader {
            get {
                return ResourceManager.GetString("UsersReportUsageTotalActionsHeader", resourceCulture);
            }
        }
        
        internal static string UsersReportUsageTotalRequestHeader {
            get {
                return ResourceManager.GetString("UsersReportUsageTotalRequestHeader", resourceCulture);
            }
        }
        
        internal static string UsersReportUserNameLabel {
            get {
                return ResourceManager.GetString("UsersReportUserNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Validate keys return message text only. The date or period checks that lead to these
        /// messages are not done in this class.
        /// </summary>
        internal static string ValidateInvalidDate {
            get {
                return ResourceManager.GetString("ValidateInvalidDate", resourceCulture);
            }
        }
        
        internal static string ValidateInvalidPeriod {
            get {
                return ResourceManager.GetString("ValidateInvalidPeriod", resourceCulture);
            }
        }
        
        internal static string ValidateRequiredField {
            get {
                return ResourceManager.GetString("ValidateRequiredField", resourceCulture);
            }
        }
        
        /// <summary>
        /// VersionLabel is read through the same culture-aware lookup as the other strings, so its
        /// text can differ by culture like any other entry.
        /// </summary>
        internal static string VersionLabel {
            get {
                return ResourceManager.GetString("VersionLabel", resourceCulture);
            }
        }
        
        internal static string VirtualGroupMembersPageTitle {
            get {
                return ResourceManager.GetString("VirtualGroupMembersPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Warning keys from here to the end follow the same single-lookup pattern. Any list of
        /// items added to a warning must be appended by the caller, because no formatting happens
        /// here.
        /// </summary>
        internal static string WarningNonActivatedUsers {
            get {
                return ResourceManager.GetString("WarningNonActivatedUsers", resourceCulture);
            }
        }
        
        internal static string WarningNonDeactivatedUsers {
            get {
                return ResourceManager.GetString("WarningNonDeactivatedUsers", resourceCulture);
            }
        }
        
        internal static string WarningUndeletableDirectories {
            get {
                return ResourceManager.GetString("WarningUndeletableDirectories", resourceCulture);
            }
        }
        
        internal static string WarningUndeletableGroups {
            get {
                return ResourceManager.GetString("WarningUndeletableGroups", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the last getter in this part of the class. A new key added after it needs the
        /// same shape: a static getter whose literal matches a resource entry.
        /// </summary>
        internal static string WarningUndeletableUsers {
            get {
                return ResourceManager.GetString("WarningUndeletableUsers", resourceCulture);
            }
        }
    }
}
