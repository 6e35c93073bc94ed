namespace Selnotec.Workflow.Web.UI.Portal {
    internal partial class Resource {

        internal static string RequestFollowUpPagesCancelRequestDemandNotExistsErrorTitle {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesCancelRequestDemandNotExistsErrorTitle", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesCancelRequestNotExistsMessage {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesCancelRequestNotExistsMessage", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesCancelRequestNotParticipantMemberErrorMessage {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesCancelRequestNotParticipantMemberErrorMessage", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesCancelRequestNotParticipantMemberErrorTitle {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesCancelRequestNotParticipantMemberErrorTitle", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesCancelRequestRequestAlreadyDoneErrorTitle {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesCancelRequestRequestAlreadyDoneErrorTitle", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestAdministratorAccess {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestAdministratorAccess", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestCancelledBy {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestCancelledBy", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestClosed_f {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestClosed_f", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestConfirmNotifyParticipant {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestConfirmNotifyParticipant", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestConfirmRequestCancellation {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestConfirmRequestCancellation", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestConfirmRequestDeletion {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestConfirmRequestDeletion", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestDemandNotExistsErrorTitle {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestDemandNotExistsErrorTitle", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestDescription {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestDescription", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestFollowUpForm {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestFollowUpForm", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestGraphicalFollowUp {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestGraphicalFollowUp", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestManagerAccess {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestManagerAccess", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestNo {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestNo", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestOnBehalfOf {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestOnBehalfOf", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestOnThe {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestOnThe", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestRequestedBy {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestRequestedBy", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestRequestNotExistsErrorMessagePart1 {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestRequestNotExistsErrorMessagePart1", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestRequestNotExistsErrorMessagePart2 {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestRequestNotExistsErrorMessagePart2", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestRequestNotParticipantErrorMessage {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestRequestNotParticipantErrorMessage", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestRequestNotParticipantErrorTitle {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestRequestNotParticipantErrorTitle", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestRequestParent {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestRequestParent", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestStarted {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestStarted", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestStatus {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestStatus", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestSystem {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestSystem", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestTestMode {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestTestMode", resourceCulture);
            }
        }
        
        internal static string RequestFollowUpPagesFollowUpRequestTimeLimit {
            get {
                return ResourceManager.GetString("RequestFollowUpPagesFollowUpRequestTimeLimit", resourceCulture);
            }
        }
        
        internal static string RequestListPagesFormFilterPeriodClosed {
            get {
                return ResourceManager.GetString("RequestListPagesFormFilterPeriodClosed", resourceCulture);
            }
        }
        
        internal static string RequestListPagesFormFilterPeriodLaunched {
            get {
                return ResourceManager.GetString("RequestListPagesFormFilterPeriodLaunched", resourceCulture);
            }
        }
        
        internal static string RequestsByProcessViewTypeLabel {
            get {
                return ResourceManager.GetString("RequestsByProcessViewTypeLabel", resourceCulture);
            }
        }
        
        internal static string RequestsByRequesterViewTypeLabel {
            get {
                return ResourceManager.GetString("RequestsByRequesterViewTypeLabel", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowHeaderHeaderTitle {
            get {
                return ResourceManager.GetString("RequestsListPagesShowHeaderHeaderTitle", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListActionInformation {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListActionInformation", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListClosedHeaderTitle {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListClosedHeaderTitle", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListColHeaderClose_f {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListColHeaderClose_f", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListColHeaderCreationDate {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListColHeaderCreationDate", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListColHeaderDescription {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListColHeaderDescription", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListColHeaderLaunched {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListColHeaderLaunched", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListColHeaderProcess {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListColHeaderProcess", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListColHeaderRequestNo {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListColHeaderRequestNo", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListColHeaderTimeLimit {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListColHeaderTimeLimit", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListOpenHeaderTitle {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListOpenHeaderTitle", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListRequestsFound_0 {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListRequestsFound_0", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListRequestsFound_1 {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListRequestsFound_1", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListRequestsFound_N {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListRequestsFound_N", resourceCulture);
            }
        }
        
        internal static string RequestsListPagesShowListRowToolTip {
            get {
                return ResourceManager.GetString("RequestsListPagesShowListRowToolTip", resourceCulture);
            }
        }
        
        internal static string RssPagesShowRssAccessRightsError {
            get {
                return ResourceManager.GetString("RssPagesShowRssAccessRightsError", resourceCulture);
            }
        }
        
        internal static string RssPagesShowRssUnknowUserErrorError {
            get {
                return ResourceManager.GetString("RssPagesShowRssUnknowUserErrorError", resourceCulture);
            }
        }
        
        internal static string RssPagesShowRssUnknowUserErrorTitle {
            get {
                return ResourceManager.GetString("RssPagesShowRssUnknowUserErrorTitle", resourceCulture);
            }
        }
        
        internal static string SCOREBOARD_LIST {
            get {
                return ResourceManager.GetString("SCOREBOARD_LIST", resourceCulture);
            }
        }
        
        internal static string SessionRefreshSuccessMessage {
            get {
                return ResourceManager.GetString("SessionRefreshSuccessMessage", resourceCulture);
            }
        }
        
        internal static string SessionRefreshSuccessTitle {
            get {
                return ResourceManager.GetString("SessionRefreshSuccessTitle", resourceCulture);
            }
        }
        
        internal static string setApplicationPriorityAlert {
            get {
                return ResourceManager.GetString("setApplicationPriorityAlert", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardAddress {
            get {
                return ResourceManager.GetString("ShowCallingCardAddress", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardCity {
            get {
                return ResourceManager.GetString("ShowCallingCardCity", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardClose {
            get {
                return ResourceManager.GetString("ShowCallingCardClose", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardCompany {
            get {
                return ResourceManager.GetString("ShowCallingCardCompany", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardCountry {
            get {
                return ResourceManager.GetString("ShowCallingCardCountry", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardDpt {
            get {
                return ResourceManager.GetString("ShowCallingCardDpt", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardEmail {
            get {
                return ResourceManager.GetString("ShowCallingCardEmail", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardErrorNoAccess {
            get {
                return ResourceManager.GetString("ShowCallingCardErrorNoAccess", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardErrorNotFound {
            get {
                return ResourceManager.GetString("ShowCallingCardErrorNotFound", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardErrorTitle {
            get {
                return ResourceManager.GetString("ShowCallingCardErrorTitle", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardFax {
            get {
                return ResourceManager.GetString("ShowCallingCardFax", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardFunction {
            get {
                return ResourceManager.GetString("ShowCallingCardFunction", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardMobile {
            get {
                return ResourceManager.GetString("ShowCallingCardMobile", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardOffice {
            get {
                return ResourceManager.GetString("ShowCallingCardOffice", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardPhone {
            get {
                return ResourceManager.GetString("ShowCallingCardPhone", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardTitle {
            get {
                return ResourceManager.GetString("ShowCallingCardTitle", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardUserInfo {
            get {
                return ResourceManager.GetString("ShowCallingCardUserInfo", resourceCulture);
            }
        }
        
        internal static string ShowCallingCardZip {
            get {
                return ResourceManager.GetString("ShowCallingCardZip", resourceCulture);
            }
        }
        
        internal static string ShowContextStartErrorMessageRequestIdRequired {
            get {
                return ResourceManager.GetString("ShowContextStartErrorMessageRequestIdRequired", resourceCulture);
            }
        }
        
        internal static string ShowContextStartErrorTitleRequestLaunch {
            get {
                return ResourceManager.GetString("ShowContextStartErrorTitleRequestLaunch", resourceCulture);
            }
        }
        
        internal static string StatisticsColumnWindowCancel {
            get {
                return ResourceManager.GetString("StatisticsColumnWindowCancel", resourceCulture);
            }
        }
        
        internal static string StatisticsColumnWindowSave {
            get {
                return ResourceManager.GetString("StatisticsColumnWindowSave", resourceCulture);
            }
        }
        
        internal static string StatisticsHeaderExtraTitle {
            get {
                return ResourceManager.GetString("StatisticsHeaderExtraTitle", resourceCulture);
            }
        }
        
        internal static string StatisticsHeaderTitle {
            get {
                return ResourceManager.GetString("StatisticsHeaderTitle", resourceCulture);
            }
        }
        
        internal static string StatisticsHeaderTitleByProcess {
            get {
                return ResourceManager.GetString("StatisticsHeaderTitleByProcess", resourceCulture);
            }
        }
        
        internal static string StatisticsHeaderTitleGeneral {
            get {
                return ResourceManager.GetString("StatisticsHeaderTitleGeneral", resourceCulture);
            }
        }
        
        internal static string StatisticsLaunchReport {
            get {
                return ResourceManager.GetString("StatisticsLaunchReport", resourceCulture);
            }
        }
        
        internal static string StatisticsRefineSearch {
            get {
                return ResourceManager.GetString("StatisticsRefineSearch", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveCreateNewView {
            get {
                return ResourceManager.GetString("StatisticsSaveCreateNewView", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveDone {
            get {
                return ResourceManager.GetString("StatisticsSaveDone", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveError {
            get {
                return ResourceManager.GetString("StatisticsSaveError", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveLoading {
            get {
                return ResourceManager.GetString("StatisticsSaveLoading", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveReplaceExistingView {
            get {
                return ResourceManager.GetString("StatisticsSaveReplaceExistingView", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveSaveActualView {
            get {
                return ResourceManager.GetString("StatisticsSaveSaveActualView", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveSelectAView {
            get {
                return ResourceManager.GetString("StatisticsSaveSelectAView", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveShareThisView {
            get {
                return ResourceManager.GetString("StatisticsSaveShareThisView", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveShowFormPortalText {
            get {
                return ResourceManager.GetString("StatisticsSaveShowFormPortalText", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveView {
            get {
                return ResourceManager.GetString("StatisticsSaveView", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveViewLink {
            get {
                return ResourceManager.GetString("StatisticsSaveViewLink", resourceCulture);
            }
        }
        
        internal static string StatisticsSaveViewName {
            get {
                return ResourceManager.GetString("StatisticsSaveViewName", resourceCulture);
            }
        }
        
        internal static string StatisticsTitleTabActivity {
            get {
                return ResourceManager.GetString("StatisticsTitleTabActivity", resourceCulture);
            }
        }
        
        internal static string StatisticsTitleTabData {
            get {
                return ResourceManager.GetString("StatisticsTitleTabData", resourceCulture);
            }
        }
        
        internal static string StatisticsVersionLabel {
            get {
                return ResourceManager.GetString("StatisticsVersionLabel", resourceCulture);
            }
        }
        
        internal static string TeamListPagesDisplayTheTitleDisplayOptionDone {
            get {
                return ResourceManager.GetString("TeamListPagesDisplayTheTitleDisplayOptionDone", resourceCulture);
            }
        }
        
        internal static string TeamListPagesFormFilterPeriodClosed {
            get {
                return ResourceManager.GetString("TeamListPagesFormFilterPeriodClosed", resourceCulture);
            }
        }
        
        internal static string TeamListPagesFormFilterPeriodLaunched {
            get {
                return ResourceManager.GetString("TeamListPagesFormFilterPeriodLaunched", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowHeaderHeaderTitle {
            get {
                return ResourceManager.GetString("TeamListPagesShowHeaderHeaderTitle", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListActionInformation {
            get {
                return ResourceManager.GetString("TeamListPagesShowListActionInformation", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListClosedHeaderTitle {
            get {
                return ResourceManager.GetString("TeamListPagesShowListClosedHeaderTitle", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListColHeaderAction {
            get {
                return ResourceManager.GetString("TeamListPagesShowListColHeaderAction", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListColHeaderClose_f {
            get {
                return ResourceManager.GetString("TeamListPagesShowListColHeaderClose_f", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListColHeaderCreationDate {
            get {
                return ResourceManager.GetString("TeamListPagesShowListColHeaderCreationDate", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListColHeaderLaunched {
            get {
                return ResourceManager.GetString("TeamListPagesShowListColHeaderLaunched", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListColHeaderProcess {
            get {
                return ResourceManager.GetString("TeamListPagesShowListColHeaderProcess", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListColHeaderRequestNo {
            get {
                return ResourceManager.GetString("TeamListPagesShowListColHeaderRequestNo", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListColHeaderTimeLimit {
            get {
                return ResourceManager.GetString("TeamListPagesShowListColHeaderTimeLimit", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListOpenHeaderTitle {
            get {
                return ResourceManager.GetString("TeamListPagesShowListOpenHeaderTitle", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListRequestsFound_0 {
            get {
                return ResourceManager.GetString("TeamListPagesShowListRequestsFound_0", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListRequestsFound_1 {
            get {
                return ResourceManager.GetString("TeamListPagesShowListRequestsFound_1", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListRequestsFound_N {
            get {
                return ResourceManager.GetString("TeamListPagesShowListRequestsFound_N", resourceCulture);
            }
        }
        
        internal static string TeamListPagesShowListRowToolTip {
            get {
                return ResourceManager.GetString("TeamListPagesShowListRowToolTip", resourceCulture);
            }
        }
        
        internal static string TestMode {
            get {
                return ResourceManager.GetString("TestMode", resourceCulture);
            }
        }
        
        internal static string TocCustomMenuCustomMenuFileLoadError {
            get {
                return ResourceManager.GetString("TocCustomMenuCustomMenuFileLoadError", resourceCulture);
            }
        }
        
        internal static string TocCustomMenuIncorrectXMLFormat {
            get {
                return ResourceManager.GetString("TocCustomMenuIncorrectXMLFormat", resourceCulture);
            }
        }
        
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
        
        internal static string UserSelectHeaderTitle {
            get {
                return ResourceManager.GetString("UserSelectHeaderTitle", resourceCulture);
            }
        }
        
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
        
        internal static string UserSelectMainPanelBodyFormLastName {
            get {
                return ResourceManager.GetString("UserSelectMainPanelBodyFormLastName", resourceCulture);
            }
        }
        
        internal static string UserSelectMainPanelBodyFormSelected {
            get {
                return ResourceManager.GetString("UserSelectMainPanelBodyFormSelected", resourceCulture);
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
        
        internal static string UserSettingsChangePasswordTitle {
            get {
                return ResourceManager.GetString("UserSettingsChangePasswordTitle", resourceCulture);
            }
        }
        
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
        
        internal static string ViewGraphicPagesErrorMessagePart1TheRequestNumber {
            get {
                return ResourceManager.GetString("ViewGraphicPagesErrorMessagePart1TheRequestNumber", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesErrorMessagePart2WasNotFound {
            get {
                return ResourceManager.GetString("ViewGraphicPagesErrorMessagePart2WasNotFound", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesErrorMessageYouAreNotAParticipantOfTheActionsRequest {
            get {
                return ResourceManager.GetString("ViewGraphicPagesErrorMessageYouAreNotAParticipantOfTheActionsRequest", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesErrorMessageYouAreNotAParticipantOfTheRequestNumber {
            get {
                return ResourceManager.GetString("ViewGraphicPagesErrorMessageYouAreNotAParticipantOfTheRequestNumber", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesErrorMessageYouDoNotHaveAccessToTheGraphicalView {
            get {
                return ResourceManager.GetString("ViewGraphicPagesErrorMessageYouDoNotHaveAccessToTheGraphicalView", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesErrorTitleIncorrectRequest {
            get {
                return ResourceManager.GetString("ViewGraphicPagesErrorTitleIncorrectRequest", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesErrorTitleSecurity {
            get {
                return ResourceManager.GetString("ViewGraphicPagesErrorTitleSecurity", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesHeaderAdministratorAccess {
            get {
                return ResourceManager.GetString("ViewGraphicPagesHeaderAdministratorAccess", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesHeaderManagerAccess {
            get {
                return ResourceManager.GetString("ViewGraphicPagesHeaderManagerAccess", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesHeaderNumber {
            get {
                return ResourceManager.GetString("ViewGraphicPagesHeaderNumber", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesHeaderSeparator {
            get {
                return ResourceManager.GetString("ViewGraphicPagesHeaderSeparator", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesHeaderStatus {
            get {
                return ResourceManager.GetString("ViewGraphicPagesHeaderStatus", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesHeaderTestMode {
            get {
                return ResourceManager.GetString("ViewGraphicPagesHeaderTestMode", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesPluginControlClose {
            get {
                return ResourceManager.GetString("ViewGraphicPagesPluginControlClose", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesPluginControlZoomIn {
            get {
                return ResourceManager.GetString("ViewGraphicPagesPluginControlZoomIn", resourceCulture);
            }
        }
        
        internal static string ViewGraphicPagesPluginControlZoomOut {
            get {
                return ResourceManager.GetString("ViewGraphicPagesPluginControlZoomOut", resourceCulture);
            }
        }
        
        internal static string ViewsFormPagesShowFormAddFieldsRequiredError {
            get {
                return ResourceManager.GetString("ViewsFormPagesShowFormAddFieldsRequiredError", resourceCulture);
            }
        }
        
        internal static string ViewsFormPagesShowFormAddFieldsRequiredSpaceCharError {
            get {
                return ResourceManager.GetString("ViewsFormPagesShowFormAddFieldsRequiredSpaceCharError", resourceCulture);
            }
        }
        
        internal static string ViewsFormPagesShowFormAddModePageTitle {
            get {
                return ResourceManager.GetString("ViewsFormPagesShowFormAddModePageTitle", resourceCulture);
            }
        }
        
        internal static string ViewsFormPagesShowFormAvailable {
            get {
                return ResourceManager.GetString("ViewsFormPagesShowFormAvailable", resourceCulture);
            }
        }
        
        internal static string ViewsFormPagesShowFormContextError {
            get {
                return ResourceManager.GetString("ViewsFormPagesShowFormContextError", resourceCulture);
            }
        }
        
        internal static string ViewsFormPagesShowFormExistingViews {
            get {
                return ResourceManager.GetString("ViewsFormPagesShowFormExistingViews", resourceCulture);
            }
        }
        
        internal static string ViewsFormPagesShowFormExistingViewsBlankOption {
            get {
                return ResourceManager.GetString("ViewsFormPagesShowFormExistingViewsBlankOption", resourceCulture);
            }
        }
    }
}
