namespace Selnotec.Workflow.Web.UI.Portal {
    internal partial class Resource {
        
        internal static string ActivityParticipantsRequestsVolume_5_Pie {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolume_5_Pie", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolume_6_Pie {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolume_6_Pie", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolume_7_Pie {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolume_7_Pie", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolume_Bar {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolume_Bar", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolumeTitle_1_Pie {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolumeTitle_1_Pie", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolumeTitle_2_Pie {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolumeTitle_2_Pie", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolumeTitle_3_Pie {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolumeTitle_3_Pie", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolumeTitle_4_Pie {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolumeTitle_4_Pie", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolumeTitle_5_Pie {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolumeTitle_5_Pie", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolumeTitle_6_Pie {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolumeTitle_6_Pie", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolumeTitle_7_Pie {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolumeTitle_7_Pie", resourceCulture);
            }
        }
        
        internal static string ActivityParticipantsRequestsVolumeTitle_Bar {
            get {
                return ResourceManager.GetString("ActivityParticipantsRequestsVolumeTitle_Bar", resourceCulture);
            }
        }
        
        internal static string ActivityRealTimeSelectOption {
            get {
                return ResourceManager.GetString("ActivityRealTimeSelectOption", resourceCulture);
            }
        }
        
        internal static string ActivityReportTitle {
            get {
                return ResourceManager.GetString("ActivityReportTitle", resourceCulture);
            }
        }
        
        internal static string AddFavoriteToolTip {
            get {
                return ResourceManager.GetString("AddFavoriteToolTip", resourceCulture);
            }
        }
        
        internal static string ADVANCED_SEARCH_LIST {
            get {
                return ResourceManager.GetString("ADVANCED_SEARCH_LIST", resourceCulture);
            }
        }
        
        internal static string AdvancedSearchPagesShowAdvancedSearchFormSearch {
            get {
                return ResourceManager.GetString("AdvancedSearchPagesShowAdvancedSearchFormSearch", resourceCulture);
            }
        }
        
        internal static string AdvancedSearchPagesShowAdvancedSearchFormStatusOpenNotRunningNotStarted {
            get {
                return ResourceManager.GetString("AdvancedSearchPagesShowAdvancedSearchFormStatusOpenNotRunningNotStarted", resourceCulture);
            }
        }
        
        internal static string AdvancedSearchPagesShowAdvancedSearchFormStatusOpenRunning {
            get {
                return ResourceManager.GetString("AdvancedSearchPagesShowAdvancedSearchFormStatusOpenRunning", resourceCulture);
            }
        }
        
        internal static string AdvSearchPagesManageModeSupervisor {
            get {
                return ResourceManager.GetString("AdvSearchPagesManageModeSupervisor", resourceCulture);
            }
        }
        
        internal static string AdvSearchPagesManageModeUser {
            get {
                return ResourceManager.GetString("AdvSearchPagesManageModeUser", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteCheckIfActionExistErrorTheActionCannotBeFound {
            get {
                return ResourceManager.GetString("ApplicationCompleteCheckIfActionExistErrorTheActionCannotBeFound", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteCheckIfActionExistErrorTitleIncorrectRequest {
            get {
                return ResourceManager.GetString("ApplicationCompleteCheckIfActionExistErrorTitleIncorrectRequest", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteCheckIfActionIsClosedErrorTheActionHasAlreadyBeenDone {
            get {
                return ResourceManager.GetString("ApplicationCompleteCheckIfActionIsClosedErrorTheActionHasAlreadyBeenDone", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteCheckIfActionIsClosedErrorTitleIncorrectRequest {
            get {
                return ResourceManager.GetString("ApplicationCompleteCheckIfActionIsClosedErrorTitleIncorrectRequest", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorPleaseTryAgain {
            get {
                return ResourceManager.GetString("ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorPleaseTryAgain", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorTheActionHasBeenCancelledBecauseTheTimeoutDelayHasExpired {
            get {
                return ResourceManager.GetString("ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorTheActionHasBeenCancelledBecauseTheTimeoutDelayHasExpired", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorTitleErrorDuringTheActionsEnding {
            get {
                return ResourceManager.GetString("ApplicationCompleteCheckIfDataLockTimeoutIsOverErrorTitleErrorDuringTheActionsEnding", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteCheckIfUserIsParticipantOfActionErrorTitleSecurity {
            get {
                return ResourceManager.GetString("ApplicationCompleteCheckIfUserIsParticipantOfActionErrorTitleSecurity", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteCheckIfUserIsParticipantOfActionErrorYouAreNotAParticipantOfTheActionsRequest {
            get {
                return ResourceManager.GetString("ApplicationCompleteCheckIfUserIsParticipantOfActionErrorYouAreNotAParticipantOfTheAc" +
                        "tionsRequest", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteRetrieveJsonResultErrorTitleContextInvalidJson {
            get {
                return ResourceManager.GetString("ApplicationCompleteRetrieveJsonResultErrorTitleContextInvalidJson", resourceCulture);
            }
        }
        
        internal static string ApplicationCompleteRetrieveXmlResultErrorTitleContextInvalidXml {
            get {
                return ResourceManager.GetString("ApplicationCompleteRetrieveXmlResultErrorTitleContextInvalidXml", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckApplicationUrlErrorTitleError {
            get {
                return ResourceManager.GetString("ApplicationStartCheckApplicationUrlErrorTitleError", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckApplicationUrlErrorYourApplicationUrlIsNotCorrect {
            get {
                return ResourceManager.GetString("ApplicationStartCheckApplicationUrlErrorYourApplicationUrlIsNotCorrect", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfActionExistErrorTheActionCannotBeFound {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfActionExistErrorTheActionCannotBeFound", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfActionExistErrorTitleIncorrectRequest {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfActionExistErrorTitleIncorrectRequest", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfActionIsClosedErrorTheActionHasAlreadyBeenDone {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfActionIsClosedErrorTheActionHasAlreadyBeenDone", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfActionIsClosedErrorTitleIncorrectRequest {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfActionIsClosedErrorTitleIncorrectRequest", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfSomeLockDataWhereFoundApplicationsLaunchingCancelledSomeRequiredDataHasBeenLockedPleaseTryLater {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfSomeLockDataWhereFoundApplicationsLaunchingCancelledSomeRequi" +
                        "redDataHasBeenLockedPleaseTryLater", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfSomeLockDataWhereFoundHasBeenLockedBy {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfSomeLockDataWhereFoundHasBeenLockedBy", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfSomeLockDataWhereFoundOnThe {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfSomeLockDataWhereFoundOnThe", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfSomeLockDataWhereFoundTheData {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfSomeLockDataWhereFoundTheData", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfUserIsAllowedStartActionDescription {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfUserIsAllowedStartActionDescription", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfUserIsAllowedStartActionTitle {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfUserIsAllowedStartActionTitle", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfUserIsAssigneeOfActionErrorYouAreNotTheAssigneeOfTheActionsRequest {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfUserIsAssigneeOfActionErrorYouAreNotTheAssigneeOfTheActionsRe" +
                        "quest", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfUserIsParticipantOfActionErrorTitleSecurity {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfUserIsParticipantOfActionErrorTitleSecurity", resourceCulture);
            }
        }
        
        internal static string ApplicationStartCheckIfUserIsParticipantOfActionErrorYouAreNotAParticipantOfTheActionsRequest {
            get {
                return ResourceManager.GetString("ApplicationStartCheckIfUserIsParticipantOfActionErrorYouAreNotAParticipantOfTheActionsRequest", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesDisplayTheTitleDisplayOptionDone {
            get {
                return ResourceManager.GetString("AssignmentListPagesDisplayTheTitleDisplayOptionDone", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesFormFilterPeriodClosed {
            get {
                return ResourceManager.GetString("AssignmentListPagesFormFilterPeriodClosed", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesFormFilterPeriodLaunched {
            get {
                return ResourceManager.GetString("AssignmentListPagesFormFilterPeriodLaunched", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowHeaderHeaderTitle {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowHeaderHeaderTitle", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListColHeaderAssignment {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListColHeaderAssignment", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListColHeaderCreated {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListColHeaderCreated", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListColHeaderDateAssign {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListColHeaderDateAssign", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListColHeaderDateOpen {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListColHeaderDateOpen", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListColHeaderIdProcessInst {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListColHeaderIdProcessInst", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListColHeaderIdUserAssign {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListColHeaderIdUserAssign", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListColHeaderProcess {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListColHeaderProcess", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListColHeaderRequestNo {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListColHeaderRequestNo", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListColHeaderTimeLimit {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListColHeaderTimeLimit", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListRequestsFound_0 {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListRequestsFound_0", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListRequestsFound_1 {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListRequestsFound_1", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListRequestsFound_N {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListRequestsFound_N", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListRowToolTip {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListRowToolTip", resourceCulture);
            }
        }
        
        internal static string AssignmentListPagesShowListShowCallingCard {
            get {
                return ResourceManager.GetString("AssignmentListPagesShowListShowCallingCard", resourceCulture);
            }
        }
        
        internal static string AssignTypePULL {
            get {
                return ResourceManager.GetString("AssignTypePULL", resourceCulture);
            }
        }
        
        internal static string AssignTypePUSH_AUTO_HUMAN {
            get {
                return ResourceManager.GetString("AssignTypePUSH_AUTO_HUMAN", resourceCulture);
            }
        }
        
        internal static string AssignTypePUSH_AUTO_INITIATOR {
            get {
                return ResourceManager.GetString("AssignTypePUSH_AUTO_INITIATOR", resourceCulture);
            }
        }
        
        internal static string AssignTypePUSH_AUTO_INITIATOR_MANAGER {
            get {
                return ResourceManager.GetString("AssignTypePUSH_AUTO_INITIATOR_MANAGER", resourceCulture);
            }
        }
        
        internal static string AssignTypePUSH_AUTO_REQUESTER {
            get {
                return ResourceManager.GetString("AssignTypePUSH_AUTO_REQUESTER", resourceCulture);
            }
        }
        
        internal static string AssignTypePUSH_AUTO_REQUESTER_MANAGER {
            get {
                return ResourceManager.GetString("AssignTypePUSH_AUTO_REQUESTER_MANAGER", resourceCulture);
            }
        }
        
        internal static string AssignTypePUSH_AUTO_SYSTEM {
            get {
                return ResourceManager.GetString("AssignTypePUSH_AUTO_SYSTEM", resourceCulture);
            }
        }
        
        internal static string AssignTypePUSH_MANUAL_BYACTION_ASSIGNEE {
            get {
                return ResourceManager.GetString("AssignTypePUSH_MANUAL_BYACTION_ASSIGNEE", resourceCulture);
            }
        }
        
        internal static string AssignTypePUSH_MANUAL_BYCOORD {
            get {
                return ResourceManager.GetString("AssignTypePUSH_MANUAL_BYCOORD", resourceCulture);
            }
        }
        
        internal static string AssignTypePUSH_MANUAL_BYINITIATOR {
            get {
                return ResourceManager.GetString("AssignTypePUSH_MANUAL_BYINITIATOR", resourceCulture);
            }
        }
        
        internal static string AssignTypeSAME_AS {
            get {
                return ResourceManager.GetString("AssignTypeSAME_AS", resourceCulture);
            }
        }
        
        internal static string AssignTypeSAME_AS_MANAGER {
            get {
                return ResourceManager.GetString("AssignTypeSAME_AS_MANAGER", resourceCulture);
            }
        }
        
        internal static string BackurlCancelMessage {
            get {
                return ResourceManager.GetString("BackurlCancelMessage", resourceCulture);
            }
        }
        
        internal static string BackurlCancelTitle {
            get {
                return ResourceManager.GetString("BackurlCancelTitle", resourceCulture);
            }
        }
        
        internal static string BackurlSubmitMessage {
            get {
                return ResourceManager.GetString("BackurlSubmitMessage", resourceCulture);
            }
        }
        
        internal static string BackurlSubmitTitle {
            get {
                return ResourceManager.GetString("BackurlSubmitTitle", resourceCulture);
            }
        }
        
        internal static string BYPROCESS_LIST {
            get {
                return ResourceManager.GetString("BYPROCESS_LIST", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionDuration_1_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionDuration_1_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionDuration_2_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionDuration_2_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionDuration_3_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionDuration_3_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionDuration_4_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionDuration_4_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionDuration_Bar {
            get {
                return ResourceManager.GetString("ByProcessActionByActionDuration_Bar", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionDurationTitle_1_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionDurationTitle_1_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionDurationTitle_2_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionDurationTitle_2_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionDurationTitle_3_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionDurationTitle_3_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionDurationTitle_4_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionDurationTitle_4_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionDurationTitle_Bar {
            get {
                return ResourceManager.GetString("ByProcessActionByActionDurationTitle_Bar", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolume_1_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolume_1_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolume_2_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolume_2_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolume_3_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolume_3_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolume_4_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolume_4_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolume_5_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolume_5_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolume_6_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolume_6_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolume_Bar {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolume_Bar", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolumeTitle_1_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolumeTitle_1_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolumeTitle_2_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolumeTitle_2_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolumeTitle_3_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolumeTitle_3_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolumeTitle_4_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolumeTitle_4_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolumeTitle_5_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolumeTitle_5_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolumeTitle_6_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolumeTitle_6_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionByActionVolumeTitle_Bar {
            get {
                return ResourceManager.GetString("ByProcessActionByActionVolumeTitle_Bar", resourceCulture);
            }
        }
        
        internal static string ByProcessActionTopParticipant_1_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionTopParticipant_1_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionTopParticipant_Bar {
            get {
                return ResourceManager.GetString("ByProcessActionTopParticipant_Bar", resourceCulture);
            }
        }
        
        internal static string ByProcessActionTopParticipantTitle_1_Pie {
            get {
                return ResourceManager.GetString("ByProcessActionTopParticipantTitle_1_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessActionTopParticipantTitle_Bar {
            get {
                return ResourceManager.GetString("ByProcessActionTopParticipantTitle_Bar", resourceCulture);
            }
        }
        
        internal static string ByProcessHeaderGeneralTitle {
            get {
                return ResourceManager.GetString("ByProcessHeaderGeneralTitle", resourceCulture);
            }
        }
        
        internal static string ByProcessListAction {
            get {
                return ResourceManager.GetString("ByProcessListAction", resourceCulture);
            }
        }
        
        internal static string ByProcessListActions {
            get {
                return ResourceManager.GetString("ByProcessListActions", resourceCulture);
            }
        }
        
        internal static string ByProcessListActionToAssign {
            get {
                return ResourceManager.GetString("ByProcessListActionToAssign", resourceCulture);
            }
        }
        
        internal static string ByProcessListActionToDo {
            get {
                return ResourceManager.GetString("ByProcessListActionToDo", resourceCulture);
            }
        }
        
        internal static string ByProcessListActor {
            get {
                return ResourceManager.GetString("ByProcessListActor", resourceCulture);
            }
        }
        
        internal static string ByProcessListByActionDuration {
            get {
                return ResourceManager.GetString("ByProcessListByActionDuration", resourceCulture);
            }
        }
        
        internal static string ByProcessListByActionVolume {
            get {
                return ResourceManager.GetString("ByProcessListByActionVolume", resourceCulture);
            }
        }
        
        internal static string ByProcessListClosedAction {
            get {
                return ResourceManager.GetString("ByProcessListClosedAction", resourceCulture);
            }
        }
        
        internal static string ByProcessListClosedActionWithOverdue {
            get {
                return ResourceManager.GetString("ByProcessListClosedActionWithOverdue", resourceCulture);
            }
        }
        
        internal static string ByProcessListDifferentParticipant {
            get {
                return ResourceManager.GetString("ByProcessListDifferentParticipant", resourceCulture);
            }
        }
        
        internal static string ByProcessListErrorSelectProcess {
            get {
                return ResourceManager.GetString("ByProcessListErrorSelectProcess", resourceCulture);
            }
        }
        
        internal static string ByProcessListHeaderAction {
            get {
                return ResourceManager.GetString("ByProcessListHeaderAction", resourceCulture);
            }
        }
        
        internal static string ByProcessListHeaderGeneral {
            get {
                return ResourceManager.GetString("ByProcessListHeaderGeneral", resourceCulture);
            }
        }
        
        internal static string ByProcessListHeaderRequest {
            get {
                return ResourceManager.GetString("ByProcessListHeaderRequest", resourceCulture);
            }
        }
        
        internal static string ByProcessListOverdueAction {
            get {
                return ResourceManager.GetString("ByProcessListOverdueAction", resourceCulture);
            }
        }
        
        internal static string ByProcessListPageTitle {
            get {
                return ResourceManager.GetString("ByProcessListPageTitle", resourceCulture);
            }
        }
        
        internal static string ByProcessListRequester {
            get {
                return ResourceManager.GetString("ByProcessListRequester", resourceCulture);
            }
        }
        
        internal static string ByProcessListRunningAction {
            get {
                return ResourceManager.GetString("ByProcessListRunningAction", resourceCulture);
            }
        }
        
        internal static string ByProcessListTopParticipant {
            get {
                return ResourceManager.GetString("ByProcessListTopParticipant", resourceCulture);
            }
        }
        
        internal static string ByProcessListTopRequester {
            get {
                return ResourceManager.GetString("ByProcessListTopRequester", resourceCulture);
            }
        }
        
        internal static string ByProcessRequestTopRequester_1_Pie {
            get {
                return ResourceManager.GetString("ByProcessRequestTopRequester_1_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessRequestTopRequester_Bar {
            get {
                return ResourceManager.GetString("ByProcessRequestTopRequester_Bar", resourceCulture);
            }
        }
        
        internal static string ByProcessRequestTopRequesterTitle_1_Pie {
            get {
                return ResourceManager.GetString("ByProcessRequestTopRequesterTitle_1_Pie", resourceCulture);
            }
        }
        
        internal static string ByProcessRequestTopRequesterTitle_Bar {
            get {
                return ResourceManager.GetString("ByProcessRequestTopRequesterTitle_Bar", resourceCulture);
            }
        }
        
        internal static string CannotDisplayReportForThisProcess {
            get {
                return ResourceManager.GetString("CannotDisplayReportForThisProcess", resourceCulture);
            }
        }
        
        internal static string ChartLoadingMessage {
            get {
                return ResourceManager.GetString("ChartLoadingMessage", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageClosedRequestCommentsDeletionNotAllowed {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageClosedRequestCommentsDeletionNotAllowed", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageClosedRequestCommentsPostingNotAllowed {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageClosedRequestCommentsPostingNotAllowed", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageServerErrorWhileDeletingCommentPart1 {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageServerErrorWhileDeletingCommentPart1", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageServerErrorWhileDeletingCommentPart2 {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageServerErrorWhileDeletingCommentPart2", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageServerErrorWhilePostingNewComment {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageServerErrorWhilePostingNewComment", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageServerErrorWhileRetrievingComments {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageServerErrorWhileRetrievingComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageTheCommentDoesNotExists {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageTheCommentDoesNotExists", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageTheRequestDoesNotExists {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageTheRequestDoesNotExists", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageYouAreNotAuthorizeToDeleteComments {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageYouAreNotAuthorizeToDeleteComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageYouAreNotAuthorizeToDeleteThisComment {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageYouAreNotAuthorizeToDeleteThisComment", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageYouAreNotAuthorizeToPostNewComments {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageYouAreNotAuthorizeToPostNewComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageYouAreNotAuthorizeToViewComments {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageYouAreNotAuthorizeToViewComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesErrorMessageYouAreNotAuthorizeToViewCommentsRss {
            get {
                return ResourceManager.GetString("CommentsPagesErrorMessageYouAreNotAuthorizeToViewCommentsRss", resourceCulture);
            }
        }
        
        internal static string CommentsPagesRefreshListAt {
            get {
                return ResourceManager.GetString("CommentsPagesRefreshListAt", resourceCulture);
            }
        }
        
        internal static string CommentsPagesRefreshListDeleteConfirmation {
            get {
                return ResourceManager.GetString("CommentsPagesRefreshListDeleteConfirmation", resourceCulture);
            }
        }
        
        internal static string CommentsPagesRefreshListDeleteToolTip {
            get {
                return ResourceManager.GetString("CommentsPagesRefreshListDeleteToolTip", resourceCulture);
            }
        }
        
        internal static string CommentsPagesSaveAt {
            get {
                return ResourceManager.GetString("CommentsPagesSaveAt", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListAt {
            get {
                return ResourceManager.GetString("CommentsPagesShowListAt", resourceCulture);
            }
        }
    }
}
