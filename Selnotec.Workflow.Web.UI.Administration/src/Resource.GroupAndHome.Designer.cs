namespace Selnotec.Workflow.Web.UI.Administration {
    internal partial class Resource {
        
        internal static string GlobalListNone {
            get {
                return ResourceManager.GetString("GlobalListNone", resourceCulture);
            }
        }
        
        internal static string GlobalListNoParticipant {
            get {
                return ResourceManager.GetString("GlobalListNoParticipant", resourceCulture);
            }
        }
        
        internal static string GlobalListNoSemicolonAreAllowed {
            get {
                return ResourceManager.GetString("GlobalListNoSemicolonAreAllowed", resourceCulture);
            }
        }
        
        internal static string GlobalListNotDefine {
            get {
                return ResourceManager.GetString("GlobalListNotDefine", resourceCulture);
            }
        }
        
        internal static string GlobalListNoTwoColumnsWithSameNameAllowed {
            get {
                return ResourceManager.GetString("GlobalListNoTwoColumnsWithSameNameAllowed", resourceCulture);
            }
        }
        
        internal static string GlobalListOnlyAdministratorCanPerformThisTask {
            get {
                return ResourceManager.GetString("GlobalListOnlyAdministratorCanPerformThisTask", resourceCulture);
            }
        }
        
        internal static string GlobalListOnlyAdministratorCanSaveAListParticipant {
            get {
                return ResourceManager.GetString("GlobalListOnlyAdministratorCanSaveAListParticipant", resourceCulture);
            }
        }
        
        internal static string GlobalListOnlyTenColumnsAllowed {
            get {
                return ResourceManager.GetString("GlobalListOnlyTenColumnsAllowed", resourceCulture);
            }
        }
        
        internal static string GlobalListOrderByIsNotAllowedInCommand {
            get {
                return ResourceManager.GetString("GlobalListOrderByIsNotAllowedInCommand", resourceCulture);
            }
        }
        
        internal static string GlobalListOrderColumn {
            get {
                return ResourceManager.GetString("GlobalListOrderColumn", resourceCulture);
            }
        }
        
        internal static string GlobalListOrderLine {
            get {
                return ResourceManager.GetString("GlobalListOrderLine", resourceCulture);
            }
        }
        
        internal static string GlobalListParticipant {
            get {
                return ResourceManager.GetString("GlobalListParticipant", resourceCulture);
            }
        }
        
        internal static string GlobalListPleaseWait {
            get {
                return ResourceManager.GetString("GlobalListPleaseWait", resourceCulture);
            }
        }
        
        internal static string GlobalListRefresh {
            get {
                return ResourceManager.GetString("GlobalListRefresh", resourceCulture);
            }
        }
        
        internal static string GlobalListReport {
            get {
                return ResourceManager.GetString("GlobalListReport", resourceCulture);
            }
        }
        
        internal static string GlobalListSave {
            get {
                return ResourceManager.GetString("GlobalListSave", resourceCulture);
            }
        }
        
        internal static string GlobalListSaveException {
            get {
                return ResourceManager.GetString("GlobalListSaveException", resourceCulture);
            }
        }
        
        internal static string GlobalListSearch {
            get {
                return ResourceManager.GetString("GlobalListSearch", resourceCulture);
            }
        }
        
        internal static string GlobalListSelectCommand {
            get {
                return ResourceManager.GetString("GlobalListSelectCommand", resourceCulture);
            }
        }
        
        internal static string GlobalListSqlDatabind {
            get {
                return ResourceManager.GetString("GlobalListSqlDatabind", resourceCulture);
            }
        }
        
        internal static string GlobalListSqlException {
            get {
                return ResourceManager.GetString("GlobalListSqlException", resourceCulture);
            }
        }
        
        internal static string GlobalListString {
            get {
                return ResourceManager.GetString("GlobalListString", resourceCulture);
            }
        }
        
        internal static string GlobalListSubtitle {
            get {
                return ResourceManager.GetString("GlobalListSubtitle", resourceCulture);
            }
        }
        
        internal static string GlobalListSuccess {
            get {
                return ResourceManager.GetString("GlobalListSuccess", resourceCulture);
            }
        }
        
        internal static string GlobalListTest {
            get {
                return ResourceManager.GetString("GlobalListTest", resourceCulture);
            }
        }
        
        internal static string GlobalListText {
            get {
                return ResourceManager.GetString("GlobalListText", resourceCulture);
            }
        }
        
        internal static string GlobalListTitle {
            get {
                return ResourceManager.GetString("GlobalListTitle", resourceCulture);
            }
        }
        
        internal static string GlobalListTo {
            get {
                return ResourceManager.GetString("GlobalListTo", resourceCulture);
            }
        }
        
        internal static string GlobalListTranslate {
            get {
                return ResourceManager.GetString("GlobalListTranslate", resourceCulture);
            }
        }
        
        internal static string GlobalListTranslateTo {
            get {
                return ResourceManager.GetString("GlobalListTranslateTo", resourceCulture);
            }
        }
        
        internal static string GlobalListTypeDate {
            get {
                return ResourceManager.GetString("GlobalListTypeDate", resourceCulture);
            }
        }
        
        internal static string GlobalListTypeNumeric {
            get {
                return ResourceManager.GetString("GlobalListTypeNumeric", resourceCulture);
            }
        }
        
        internal static string GlobalListTypeText {
            get {
                return ResourceManager.GetString("GlobalListTypeText", resourceCulture);
            }
        }
        
        internal static string GlobalListUpdateDate {
            get {
                return ResourceManager.GetString("GlobalListUpdateDate", resourceCulture);
            }
        }
        
        internal static string GlobalListUpdateName {
            get {
                return ResourceManager.GetString("GlobalListUpdateName", resourceCulture);
            }
        }
        
        internal static string GlobalListValue {
            get {
                return ResourceManager.GetString("GlobalListValue", resourceCulture);
            }
        }
        
        internal static string GlobalListWarningExistingValuesMayNotBeCompatible {
            get {
                return ResourceManager.GetString("GlobalListWarningExistingValuesMayNotBeCompatible", resourceCulture);
            }
        }
        
        internal static string GlobalListYourFile {
            get {
                return ResourceManager.GetString("GlobalListYourFile", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyAdsPathField {
            get {
                return ResourceManager.GetString("GroupFormBodyAdsPathField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyAlertGroupnameSpaceChar {
            get {
                return ResourceManager.GetString("GroupFormBodyAlertGroupnameSpaceChar", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyAlertUniqueGroupname {
            get {
                return ResourceManager.GetString("GroupFormBodyAlertUniqueGroupname", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyAssociatedUsers_0 {
            get {
                return ResourceManager.GetString("GroupFormBodyAssociatedUsers_0", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyAssociatedUsers_1 {
            get {
                return ResourceManager.GetString("GroupFormBodyAssociatedUsers_1", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyAssociatedUsers_N {
            get {
                return ResourceManager.GetString("GroupFormBodyAssociatedUsers_N", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyDescriptionField {
            get {
                return ResourceManager.GetString("GroupFormBodyDescriptionField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyDirectoryField {
            get {
                return ResourceManager.GetString("GroupFormBodyDirectoryField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyDisplayNameField {
            get {
                return ResourceManager.GetString("GroupFormBodyDisplayNameField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyDistinctiveNameField {
            get {
                return ResourceManager.GetString("GroupFormBodyDistinctiveNameField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyEmailField {
            get {
                return ResourceManager.GetString("GroupFormBodyEmailField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyEmailFieldError {
            get {
                return ResourceManager.GetString("GroupFormBodyEmailFieldError", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyGroupNumberField {
            get {
                return ResourceManager.GetString("GroupFormBodyGroupNumberField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyHelp {
            get {
                return ResourceManager.GetString("GroupFormBodyHelp", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyNameField {
            get {
                return ResourceManager.GetString("GroupFormBodyNameField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyNoAssociatedUser {
            get {
                return ResourceManager.GetString("GroupFormBodyNoAssociatedUser", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyQueryField {
            get {
                return ResourceManager.GetString("GroupFormBodyQueryField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodySynchronizedField {
            get {
                return ResourceManager.GetString("GroupFormBodySynchronizedField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodySynchronizedFieldText {
            get {
                return ResourceManager.GetString("GroupFormBodySynchronizedFieldText", resourceCulture);
            }
        }
        
        internal static string GroupFormBodySystemIdentifierField {
            get {
                return ResourceManager.GetString("GroupFormBodySystemIdentifierField", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyTest {
            get {
                return ResourceManager.GetString("GroupFormBodyTest", resourceCulture);
            }
        }
        
        internal static string GroupFormBodyUsersField {
            get {
                return ResourceManager.GetString("GroupFormBodyUsersField", resourceCulture);
            }
        }
        
        internal static string GroupFormErrorBadDataSource {
            get {
                return ResourceManager.GetString("GroupFormErrorBadDataSource", resourceCulture);
            }
        }
        
        internal static string GroupFormErrorBadDataSourceTitle {
            get {
                return ResourceManager.GetString("GroupFormErrorBadDataSourceTitle", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterAll {
            get {
                return ResourceManager.GetString("GroupFormFilterAll", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterDescription {
            get {
                return ResourceManager.GetString("GroupFormFilterDescription", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterDirectory {
            get {
                return ResourceManager.GetString("GroupFormFilterDirectory", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterDirectoryLabel {
            get {
                return ResourceManager.GetString("GroupFormFilterDirectoryLabel", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterDirectoryOptAll {
            get {
                return ResourceManager.GetString("GroupFormFilterDirectoryOptAll", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterDisplayName {
            get {
                return ResourceManager.GetString("GroupFormFilterDisplayName", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterDistinctiveName {
            get {
                return ResourceManager.GetString("GroupFormFilterDistinctiveName", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterEmail {
            get {
                return ResourceManager.GetString("GroupFormFilterEmail", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterFilterOn {
            get {
                return ResourceManager.GetString("GroupFormFilterFilterOn", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterGroupNumber {
            get {
                return ResourceManager.GetString("GroupFormFilterGroupNumber", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterName {
            get {
                return ResourceManager.GetString("GroupFormFilterName", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterNumber {
            get {
                return ResourceManager.GetString("GroupFormFilterNumber", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterQuery {
            get {
                return ResourceManager.GetString("GroupFormFilterQuery", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterSubmitButton {
            get {
                return ResourceManager.GetString("GroupFormFilterSubmitButton", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterSystemIdentifier {
            get {
                return ResourceManager.GetString("GroupFormFilterSystemIdentifier", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterTypeLabel {
            get {
                return ResourceManager.GetString("GroupFormFilterTypeLabel", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterTypeOptAll {
            get {
                return ResourceManager.GetString("GroupFormFilterTypeOptAll", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterTypeOptDirectory {
            get {
                return ResourceManager.GetString("GroupFormFilterTypeOptDirectory", resourceCulture);
            }
        }
        
        internal static string GroupFormFilterTypeOptQuery {
            get {
                return ResourceManager.GetString("GroupFormFilterTypeOptQuery", resourceCulture);
            }
        }
        
        internal static string GroupFormFlterDescription {
            get {
                return ResourceManager.GetString("GroupFormFlterDescription", resourceCulture);
            }
        }
        
        internal static string GroupFormFooterAddButton {
            get {
                return ResourceManager.GetString("GroupFormFooterAddButton", resourceCulture);
            }
        }
        
        internal static string GroupFormFooterDelButton {
            get {
                return ResourceManager.GetString("GroupFormFooterDelButton", resourceCulture);
            }
        }
        
        internal static string GroupFormFooterSaveButton {
            get {
                return ResourceManager.GetString("GroupFormFooterSaveButton", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderCreationDate {
            get {
                return ResourceManager.GetString("GroupFormHeaderCreationDate", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterActive {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterActive", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterDirectories {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterDirectories", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterOn {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterOn", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterSearchOn {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOn", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterSearchOnAdsPath {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOnAdsPath", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterSearchOnDescription {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOnDescription", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterSearchOnDispName {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOnDispName", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterSearchOnDistinctName {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOnDistinctName", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterSearchOnEmail {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOnEmail", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterSearchOnGroupCode {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOnGroupCode", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterSearchOnName {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOnName", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterSearchOnQuery {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOnQuery", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderFilterSearchOnSystemId {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOnSystemId", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderGroupInformation {
            get {
                return ResourceManager.GetString("GroupFormHeaderGroupInformation", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderGroupType {
            get {
                return ResourceManager.GetString("GroupFormHeaderGroupType", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderNewGroupInformation {
            get {
                return ResourceManager.GetString("GroupFormHeaderNewGroupInformation", resourceCulture);
            }
        }
        
        internal static string GroupFormHeaderUpdatingDate {
            get {
                return ResourceManager.GetString("GroupFormHeaderUpdatingDate", resourceCulture);
            }
        }
        
        internal static string GroupHeaderExtraTitle {
            get {
                return ResourceManager.GetString("GroupHeaderExtraTitle", resourceCulture);
            }
        }
        
        internal static string GroupHeaderTitleGroupForm {
            get {
                return ResourceManager.GetString("GroupHeaderTitleGroupForm", resourceCulture);
            }
        }
        
        internal static string GroupHeaderTitleGroupsList {
            get {
                return ResourceManager.GetString("GroupHeaderTitleGroupsList", resourceCulture);
            }
        }
        
        internal static string GroupHeaderTitleNewGroup {
            get {
                return ResourceManager.GetString("GroupHeaderTitleNewGroup", resourceCulture);
            }
        }
        
        internal static string GroupListBodyCellHeaderDescription {
            get {
                return ResourceManager.GetString("GroupListBodyCellHeaderDescription", resourceCulture);
            }
        }
        
        internal static string GroupListBodyCellHeaderDirectoryName {
            get {
                return ResourceManager.GetString("GroupListBodyCellHeaderDirectoryName", resourceCulture);
            }
        }
        
        internal static string GroupListBodyCellHeaderName {
            get {
                return ResourceManager.GetString("GroupListBodyCellHeaderName", resourceCulture);
            }
        }
        
        internal static string GroupListBodyCellHeaderType {
            get {
                return ResourceManager.GetString("GroupListBodyCellHeaderType", resourceCulture);
            }
        }
        
        internal static string GroupListBodyCellHeaderUsers {
            get {
                return ResourceManager.GetString("GroupListBodyCellHeaderUsers", resourceCulture);
            }
        }
        
        internal static string GroupListBodyNoAssociatedUser {
            get {
                return ResourceManager.GetString("GroupListBodyNoAssociatedUser", resourceCulture);
            }
        }
        
        internal static string GroupListHeaderActivateLink {
            get {
                return ResourceManager.GetString("GroupListHeaderActivateLink", resourceCulture);
            }
        }
        
        internal static string GroupListHeaderDeactivateLink {
            get {
                return ResourceManager.GetString("GroupListHeaderDeactivateLink", resourceCulture);
            }
        }
        
        internal static string GroupListHeaderDeleteLink {
            get {
                return ResourceManager.GetString("GroupListHeaderDeleteLink", resourceCulture);
            }
        }
        
        internal static string GroupListHeaderGroupsFound_0 {
            get {
                return ResourceManager.GetString("GroupListHeaderGroupsFound_0", resourceCulture);
            }
        }
        
        internal static string GroupListHeaderGroupsFound_1 {
            get {
                return ResourceManager.GetString("GroupListHeaderGroupsFound_1", resourceCulture);
            }
        }
        
        internal static string GroupListHeaderGroupsFound_N {
            get {
                return ResourceManager.GetString("GroupListHeaderGroupsFound_N", resourceCulture);
            }
        }
        
        internal static string GroupListHeaderPaging {
            get {
                return ResourceManager.GetString("GroupListHeaderPaging", resourceCulture);
            }
        }
        
        internal static string GroupMenuNewGroup {
            get {
                return ResourceManager.GetString("GroupMenuNewGroup", resourceCulture);
            }
        }
        
        internal static string GroupMenuRefreshGroupsList {
            get {
                return ResourceManager.GetString("GroupMenuRefreshGroupsList", resourceCulture);
            }
        }
        
        internal static string GroupPageTitle {
            get {
                return ResourceManager.GetString("GroupPageTitle", resourceCulture);
            }
        }
        
        internal static string GroupSelectFooterButtonClose {
            get {
                return ResourceManager.GetString("GroupSelectFooterButtonClose", resourceCulture);
            }
        }
        
        internal static string GroupSelectFooterButtonSave {
            get {
                return ResourceManager.GetString("GroupSelectFooterButtonSave", resourceCulture);
            }
        }
        
        internal static string GroupSelectHeaderTitle {
            get {
                return ResourceManager.GetString("GroupSelectHeaderTitle", resourceCulture);
            }
        }
        
        internal static string GroupSelectMainPanelBodyFormAvailable {
            get {
                return ResourceManager.GetString("GroupSelectMainPanelBodyFormAvailable", resourceCulture);
            }
        }
        
        internal static string GroupSelectMainPanelBodyFormGroupName {
            get {
                return ResourceManager.GetString("GroupSelectMainPanelBodyFormGroupName", resourceCulture);
            }
        }
        
        internal static string GroupSelectMainPanelBodyFormLastName {
            get {
                return ResourceManager.GetString("GroupSelectMainPanelBodyFormLastName", resourceCulture);
            }
        }
        
        internal static string GroupSelectMainPanelBodyFormSelected {
            get {
                return ResourceManager.GetString("GroupSelectMainPanelBodyFormSelected", resourceCulture);
            }
        }
        
        internal static string GroupSelectMainPanelDirectory {
            get {
                return ResourceManager.GetString("GroupSelectMainPanelDirectory", resourceCulture);
            }
        }
        
        internal static string GroupSelectMainPanelParticipant {
            get {
                return ResourceManager.GetString("GroupSelectMainPanelParticipant", resourceCulture);
            }
        }
        
        internal static string GroupSelectPageTitle {
            get {
                return ResourceManager.GetString("GroupSelectPageTitle", resourceCulture);
            }
        }
        
        internal static string GroupShowVirtualGroupMembersFooterCloseButton {
            get {
                return ResourceManager.GetString("GroupShowVirtualGroupMembersFooterCloseButton", resourceCulture);
            }
        }
        
        internal static string GroupShowVirtualGroupMembersHeaderTitle {
            get {
                return ResourceManager.GetString("GroupShowVirtualGroupMembersHeaderTitle", resourceCulture);
            }
        }
        
        internal static string GroupShowVirtualGroupMembersMainPanelHeaderGroup {
            get {
                return ResourceManager.GetString("GroupShowVirtualGroupMembersMainPanelHeaderGroup", resourceCulture);
            }
        }
        
        internal static string HistoryLogHeader {
            get {
                return ResourceManager.GetString("HistoryLogHeader", resourceCulture);
            }
        }
        
        internal static string HistoryLogsListBodyCellHeaderActions {
            get {
                return ResourceManager.GetString("HistoryLogsListBodyCellHeaderActions", resourceCulture);
            }
        }
        
        internal static string HistoryLogsListBodyCellHeaderActionsDescription {
            get {
                return ResourceManager.GetString("HistoryLogsListBodyCellHeaderActionsDescription", resourceCulture);
            }
        }
        
        internal static string HistoryLogsListBodyCellHeaderDate {
            get {
                return ResourceManager.GetString("HistoryLogsListBodyCellHeaderDate", resourceCulture);
            }
        }
        
        internal static string HistoryLogsListBodyCellHeaderDirectory {
            get {
                return ResourceManager.GetString("HistoryLogsListBodyCellHeaderDirectory", resourceCulture);
            }
        }
        
        internal static string HistoryLogsListBodyCellHeaderTime {
            get {
                return ResourceManager.GetString("HistoryLogsListBodyCellHeaderTime", resourceCulture);
            }
        }
        
        internal static string HomeApplicationsDescription {
            get {
                return ResourceManager.GetString("HomeApplicationsDescription", resourceCulture);
            }
        }
        
        internal static string HomeApplicationsTitle {
            get {
                return ResourceManager.GetString("HomeApplicationsTitle", resourceCulture);
            }
        }
        
        internal static string HomeCategoriesDescription {
            get {
                return ResourceManager.GetString("HomeCategoriesDescription", resourceCulture);
            }
        }
        
        internal static string HomeCategoriesTitle {
            get {
                return ResourceManager.GetString("HomeCategoriesTitle", resourceCulture);
            }
        }
        
        internal static string HomeCustomWebPartTitle {
            get {
                return ResourceManager.GetString("HomeCustomWebPartTitle", resourceCulture);
            }
        }
        
        internal static string HomeDelegationsDescription {
            get {
                return ResourceManager.GetString("HomeDelegationsDescription", resourceCulture);
            }
        }
        
        internal static string HomeDelegationsTitle {
            get {
                return ResourceManager.GetString("HomeDelegationsTitle", resourceCulture);
            }
        }
        
        internal static string HomeDirectoriesDescription {
            get {
                return ResourceManager.GetString("HomeDirectoriesDescription", resourceCulture);
            }
        }
        
        internal static string HomeDirectoriesSynchronizationDescription {
            get {
                return ResourceManager.GetString("HomeDirectoriesSynchronizationDescription", resourceCulture);
            }
        }
        
        internal static string HomeDirectoriesSynchronizationTitle {
            get {
                return ResourceManager.GetString("HomeDirectoriesSynchronizationTitle", resourceCulture);
            }
        }
        
        internal static string HomeDirectoriesTitle {
            get {
                return ResourceManager.GetString("HomeDirectoriesTitle", resourceCulture);
            }
        }
        
        internal static string HomeGlobalListsTitle {
            get {
                return ResourceManager.GetString("HomeGlobalListsTitle", resourceCulture);
            }
        }
        
        internal static string HomeGlobalListsWebPartTitle {
            get {
                return ResourceManager.GetString("HomeGlobalListsWebPartTitle", resourceCulture);
            }
        }
        
        internal static string HomeGroupsDescription {
            get {
                return ResourceManager.GetString("HomeGroupsDescription", resourceCulture);
            }
        }
        
        internal static string HomeGroupsTitle {
            get {
                return ResourceManager.GetString("HomeGroupsTitle", resourceCulture);
            }
        }
        
        internal static string HomeHeaderExtraTitleWelcome {
            get {
                return ResourceManager.GetString("HomeHeaderExtraTitleWelcome", resourceCulture);
            }
        }
        
        internal static string HomeHeaderMyLinksExtraTitle {
            get {
                return ResourceManager.GetString("HomeHeaderMyLinksExtraTitle", resourceCulture);
            }
        }
        
        internal static string HomeHeaderMyLinksTitle {
            get {
                return ResourceManager.GetString("HomeHeaderMyLinksTitle", resourceCulture);
            }
        }
        
        internal static string HomeHeaderTitleHome {
            get {
                return ResourceManager.GetString("HomeHeaderTitleHome", resourceCulture);
            }
        }
        
        internal static string HomeHeaderTitleWelcome {
            get {
                return ResourceManager.GetString("HomeHeaderTitleWelcome", resourceCulture);
            }
        }
        
        internal static string HomeHeaderUserIdentityAdministrator {
            get {
                return ResourceManager.GetString("HomeHeaderUserIdentityAdministrator", resourceCulture);
            }
        }
        
        internal static string HomeHeaderUserIdentityFolderManager {
            get {
                return ResourceManager.GetString("HomeHeaderUserIdentityFolderManager", resourceCulture);
            }
        }
        
        internal static string HomeHeaderUserIdentityProcessSupervisor {
            get {
                return ResourceManager.GetString("HomeHeaderUserIdentityProcessSupervisor", resourceCulture);
            }
        }
        
        internal static string HomeMainPanelContentAccessEndUserModule {
            get {
                return ResourceManager.GetString("HomeMainPanelContentAccessEndUserModule", resourceCulture);
            }
        }
        
        internal static string HomeMainPanelContentEditConfiguration {
            get {
                return ResourceManager.GetString("HomeMainPanelContentEditConfiguration", resourceCulture);
            }
        }
        
        internal static string HomeMainPanelContentEditConfigurationDescription {
            get {
                return ResourceManager.GetString("HomeMainPanelContentEditConfigurationDescription", resourceCulture);
            }
        }
        
        internal static string HomeMainPanelContentLanguage {
            get {
                return ResourceManager.GetString("HomeMainPanelContentLanguage", resourceCulture);
            }
        }
        
        internal static string HomeMainPanelContentWebsite {
            get {
                return ResourceManager.GetString("HomeMainPanelContentWebsite", resourceCulture);
            }
        }
        
        internal static string HomeMainPanelContentDalviVioClubDescription {
            get {
                return ResourceManager.GetString("HomeMainPanelContentDalviVioClubDescription", resourceCulture);
            }
        }
        
        internal static string HomeMainPanelContentDalviVioClubTitle {
            get {
                return ResourceManager.GetString("HomeMainPanelContentDalviVioClubTitle", resourceCulture);
            }
        }
        
        internal static string HomePageTitle {
            get {
                return ResourceManager.GetString("HomePageTitle", resourceCulture);
            }
        }
        
        internal static string HomeParticipantsDescription {
            get {
                return ResourceManager.GetString("HomeParticipantsDescription", resourceCulture);
            }
        }
        
        internal static string HomeParticipantsTitle {
            get {
                return ResourceManager.GetString("HomeParticipantsTitle", resourceCulture);
            }
        }
        
        internal static string HomeProcessesQuickListNew {
            get {
                return ResourceManager.GetString("HomeProcessesQuickListNew", resourceCulture);
            }
        }
        
        internal static string HomeProcessesQuickListRefresh {
            get {
                return ResourceManager.GetString("HomeProcessesQuickListRefresh", resourceCulture);
            }
        }
        
        internal static string HomeProcessesQuickListWebPartTitle {
            get {
                return ResourceManager.GetString("HomeProcessesQuickListWebPartTitle", resourceCulture);
            }
        }
        
        internal static string HomeProcessesWebPartTitle {
            get {
                return ResourceManager.GetString("HomeProcessesWebPartTitle", resourceCulture);
            }
        }
        
        internal static string HomeProcessFoldersDescription {
            get {
                return ResourceManager.GetString("HomeProcessFoldersDescription", resourceCulture);
            }
        }
        
        internal static string HomeProcessFoldersTitle {
            get {
                return ResourceManager.GetString("HomeProcessFoldersTitle", resourceCulture);
            }
        }
        
        internal static string HomeProcessManagersWebPartTitle {
            get {
                return ResourceManager.GetString("HomeProcessManagersWebPartTitle", resourceCulture);
            }
        }
        
        internal static string HomeReportsDescription {
            get {
                return ResourceManager.GetString("HomeReportsDescription", resourceCulture);
            }
        }
        
        internal static string HomeReportsTitle {
            get {
                return ResourceManager.GetString("HomeReportsTitle", resourceCulture);
            }
        }
        
        internal static string HomeResourcesWebPartTitle {
            get {
                return ResourceManager.GetString("HomeResourcesWebPartTitle", resourceCulture);
            }
        }
        
        internal static string HomeSettingsWebPartTitle {
            get {
                return ResourceManager.GetString("HomeSettingsWebPartTitle", resourceCulture);
            }
        }
        
        internal static string HomeSynchronizationDescription {
            get {
                return ResourceManager.GetString("HomeSynchronizationDescription", resourceCulture);
            }
        }
        
        internal static string HomeSynchronizationTitle {
            get {
                return ResourceManager.GetString("HomeSynchronizationTitle", resourceCulture);
            }
        }
        
        internal static string HomeUserManagementWebPartTitle {
            get {
                return ResourceManager.GetString("HomeUserManagementWebPartTitle", resourceCulture);
            }
        }
        
        internal static string HomeUsersDescription {
            get {
                return ResourceManager.GetString("HomeUsersDescription", resourceCulture);
            }
        }
        
        internal static string HomeUsersTitle {
            get {
                return ResourceManager.GetString("HomeUsersTitle", resourceCulture);
            }
        }
        
        internal static string InformationCheckNumberOfVirtualGroupMembers_0 {
            get {
                return ResourceManager.GetString("InformationCheckNumberOfVirtualGroupMembers_0", resourceCulture);
            }
        }
        
        internal static string InformationCheckNumberOfVirtualGroupMembers_1 {
            get {
                return ResourceManager.GetString("InformationCheckNumberOfVirtualGroupMembers_1", resourceCulture);
            }
        }
    }
}
