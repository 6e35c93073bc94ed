namespace Selnotec.Workflow.Web.UI.Portal {
    internal partial class Resource {
        
        internal static string PortalPagesListHeaderModifySearch {
            get {
                return ResourceManager.GetString("PortalPagesListHeaderModifySearch", resourceCulture);
            }
        }
        
        internal static string PortalPagesListHeaderRefineSearch {
            get {
                return ResourceManager.GetString("PortalPagesListHeaderRefineSearch", resourceCulture);
            }
        }
        
        internal static string PortalPagesListHeaderSearchResults {
            get {
                return ResourceManager.GetString("PortalPagesListHeaderSearchResults", resourceCulture);
            }
        }
        
        internal static string PortalPagesListHeaderSearchSupervisorMode {
            get {
                return ResourceManager.GetString("PortalPagesListHeaderSearchSupervisorMode", resourceCulture);
            }
        }
        
        internal static string PortalPagesListHeaderSearchUserMode {
            get {
                return ResourceManager.GetString("PortalPagesListHeaderSearchUserMode", resourceCulture);
            }
        }
        
        internal static string PortalPagesListRequestsFound_0 {
            get {
                return ResourceManager.GetString("PortalPagesListRequestsFound_0", resourceCulture);
            }
        }
        
        internal static string PortalPagesListRequestsFound_1 {
            get {
                return ResourceManager.GetString("PortalPagesListRequestsFound_1", resourceCulture);
            }
        }
        
        internal static string PortalPagesListRequestsFound_N {
            get {
                return ResourceManager.GetString("PortalPagesListRequestsFound_N", resourceCulture);
            }
        }
        
        internal static string PortalPagesListRequestsFoundExceedsLimitMessage_1 {
            get {
                return ResourceManager.GetString("PortalPagesListRequestsFoundExceedsLimitMessage_1", resourceCulture);
            }
        }
        
        internal static string PortalPagesListRequestsFoundExceedsLimitMessage_N {
            get {
                return ResourceManager.GetString("PortalPagesListRequestsFoundExceedsLimitMessage_N", resourceCulture);
            }
        }
        
        internal static string PortalPagesListRequestsFoundSimple_1 {
            get {
                return ResourceManager.GetString("PortalPagesListRequestsFoundSimple_1", resourceCulture);
            }
        }
        
        internal static string PortalPagesListRequestsFoundSimple_N {
            get {
                return ResourceManager.GetString("PortalPagesListRequestsFoundSimple_N", resourceCulture);
            }
        }
        
        internal static string PortalPagesListShowCallingCard {
            get {
                return ResourceManager.GetString("PortalPagesListShowCallingCard", resourceCulture);
            }
        }
        
        internal static string PortalPagesNewRequestColHeaderDescription {
            get {
                return ResourceManager.GetString("PortalPagesNewRequestColHeaderDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesNewRequestColHeaderProcess {
            get {
                return ResourceManager.GetString("PortalPagesNewRequestColHeaderProcess", resourceCulture);
            }
        }
        
        internal static string PortalPagesNewRequestColHeaderProcesses {
            get {
                return ResourceManager.GetString("PortalPagesNewRequestColHeaderProcesses", resourceCulture);
            }
        }
        
        internal static string PortalPagesNewRequestColHeaderViews {
            get {
                return ResourceManager.GetString("PortalPagesNewRequestColHeaderViews", resourceCulture);
            }
        }
        
        internal static string PortalPagesSearchTitleDescription {
            get {
                return ResourceManager.GetString("PortalPagesSearchTitleDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesSearchTitleSearch {
            get {
                return ResourceManager.GetString("PortalPagesSearchTitleSearch", resourceCulture);
            }
        }
        
        internal static string PortalPagesShowContextLogOutSubTitle {
            get {
                return ResourceManager.GetString("PortalPagesShowContextLogOutSubTitle", resourceCulture);
            }
        }
        
        internal static string PortalPagesShowContextLogOutTitle {
            get {
                return ResourceManager.GetString("PortalPagesShowContextLogOutTitle", resourceCulture);
            }
        }
        
        internal static string PortalPagesShowContextSessionClosedLogIn {
            get {
                return ResourceManager.GetString("PortalPagesShowContextSessionClosedLogIn", resourceCulture);
            }
        }
        
        internal static string PortalPagesShowContextSessionClosedSubTitle {
            get {
                return ResourceManager.GetString("PortalPagesShowContextSessionClosedSubTitle", resourceCulture);
            }
        }
        
        internal static string PortalPagesShowContextSessionClosedTitle {
            get {
                return ResourceManager.GetString("PortalPagesShowContextSessionClosedTitle", resourceCulture);
            }
        }

        internal static string PortalPagesTeamActionToDoColHeaderAction {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoColHeaderAction", resourceCulture);
            }
        }
        
        internal static string PortalPagesTeamActionToDoColHeaderCreationDate {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoColHeaderCreationDate", resourceCulture);
            }
        }
        
        internal static string PortalPagesTeamActionToDoColHeaderLaunched {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoColHeaderLaunched", resourceCulture);
            }
        }
        
        internal static string PortalPagesTeamActionToDoColHeaderProcess {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoColHeaderProcess", resourceCulture);
            }
        }
        
        internal static string PortalPagesTeamActionToDoColHeaderRequestNo {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoColHeaderRequestNo", resourceCulture);
            }
        }

        internal static string PortalPagesTeamActionToDoColHeaderTimeLimit {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoColHeaderTimeLimit", resourceCulture);
            }
        }
        
        internal static string PortalPagesTeamActionToDoTitleDescription {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoTitleDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesTeamActionToDoTitleTeamToDoList {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoTitleTeamToDoList", resourceCulture);
            }
        }
        
        internal static string PortalPagesTeamActionToDoTooltipActionFollowForm {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoTooltipActionFollowForm", resourceCulture);
            }
        }

        internal static string PortalPagesTeamActionToDoTooltipLaunchAction {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoTooltipLaunchAction", resourceCulture);
            }
        }
        
        internal static string PortalPagesTeamActionToDoTooltipProcessFollowForm {
            get {
                return ResourceManager.GetString("PortalPagesTeamActionToDoTooltipProcessFollowForm", resourceCulture);
            }
        }
        
        internal static string PortalPagesTitleFollowUpOfThe {
            get {
                return ResourceManager.GetString("PortalPagesTitleFollowUpOfThe", resourceCulture);
            }
        }
        
        internal static string PortalPagesTitleIncluding {
            get {
                return ResourceManager.GetString("PortalPagesTitleIncluding", resourceCulture);
            }
        }
        
        internal static string PortalPagesTitlePastDue {
            get {
                return ResourceManager.GetString("PortalPagesTitlePastDue", resourceCulture);
            }
        }
        
        internal static string PortalProcessListHeaderDescription {
            get {
                return ResourceManager.GetString("PortalProcessListHeaderDescription", resourceCulture);
            }
        }
        
        internal static string PortalProcessListHeaderName {
            get {
                return ResourceManager.GetString("PortalProcessListHeaderName", resourceCulture);
            }
        }
        
        internal static string PortalProcessListHeaderTitleButtonSearch {
            get {
                return ResourceManager.GetString("PortalProcessListHeaderTitleButtonSearch", resourceCulture);
            }
        }
        
        internal static string PortalProcessListHeaderTitleCategoryFilter {
            get {
                return ResourceManager.GetString("PortalProcessListHeaderTitleCategoryFilter", resourceCulture);
            }
        }
        
        internal static string PortalProcessListHeaderTitleCategoryFilterAll {
            get {
                return ResourceManager.GetString("PortalProcessListHeaderTitleCategoryFilterAll", resourceCulture);
            }
        }
        
        internal static string PortalProcessListHeaderTitleRequestAdd {
            get {
                return ResourceManager.GetString("PortalProcessListHeaderTitleRequestAdd", resourceCulture);
            }
        }
        
        internal static string PortalProcessListHeaderTitleRequestEdit {
            get {
                return ResourceManager.GetString("PortalProcessListHeaderTitleRequestEdit", resourceCulture);
            }
        }
        
        internal static string PortalProcessListHeaderTitleRequestList {
            get {
                return ResourceManager.GetString("PortalProcessListHeaderTitleRequestList", resourceCulture);
            }
        }
        
        internal static string PortalProcessListNoRequestFound {
            get {
                return ResourceManager.GetString("PortalProcessListNoRequestFound", resourceCulture);
            }
        }
        
        internal static string PortalProcessListRequestFound_0 {
            get {
                return ResourceManager.GetString("PortalProcessListRequestFound_0", resourceCulture);
            }
        }
        
        internal static string PortalProcessListRequestFound_1 {
            get {
                return ResourceManager.GetString("PortalProcessListRequestFound_1", resourceCulture);
            }
        }
        
        internal static string PortalProcessListRequestFound_N {
            get {
                return ResourceManager.GetString("PortalProcessListRequestFound_N", resourceCulture);
            }
        }
        
        internal static string PortalRequestClosedListHeaderTitle {
            get {
                return ResourceManager.GetString("PortalRequestClosedListHeaderTitle", resourceCulture);
            }
        }
        
        internal static string PortalRequestDoneListHeaderTitle {
            get {
                return ResourceManager.GetString("PortalRequestDoneListHeaderTitle", resourceCulture);
            }
        }
        
        internal static string PortalRequestOpenListHeaderTitle {
            get {
                return ResourceManager.GetString("PortalRequestOpenListHeaderTitle", resourceCulture);
            }
        }
        
        internal static string PortalRequestToDoListHeaderTitle {
            get {
                return ResourceManager.GetString("PortalRequestToDoListHeaderTitle", resourceCulture);
            }
        }
        
        internal static string PROCESS_INSTANCE_REQUESTED_LIST {
            get {
                return ResourceManager.GetString("PROCESS_INSTANCE_REQUESTED_LIST", resourceCulture);
            }
        }
        
        internal static string ProcessDialogAlertButtonOK {
            get {
                return ResourceManager.GetString("ProcessDialogAlertButtonOK", resourceCulture);
            }
        }
        
        internal static string ProcessDialogConfirmButtonCancel {
            get {
                return ResourceManager.GetString("ProcessDialogConfirmButtonCancel", resourceCulture);
            }
        }
        
        internal static string ProcessDialogConfirmButtonNo {
            get {
                return ResourceManager.GetString("ProcessDialogConfirmButtonNo", resourceCulture);
            }
        }
        
        internal static string ProcessDialogConfirmButtonOK {
            get {
                return ResourceManager.GetString("ProcessDialogConfirmButtonOK", resourceCulture);
            }
        }
        
        internal static string ProcessDialogConfirmButtonYes {
            get {
                return ResourceManager.GetString("ProcessDialogConfirmButtonYes", resourceCulture);
            }
        }
        
        internal static string ProcessDialogTitleConfirm {
            get {
                return ResourceManager.GetString("ProcessDialogTitleConfirm", resourceCulture);
            }
        }
        
        internal static string ProcessDialogTitleConfirmDeletion {
            get {
                return ResourceManager.GetString("ProcessDialogTitleConfirmDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessDialogTitleConfirmSave {
            get {
                return ResourceManager.GetString("ProcessDialogTitleConfirmSave", resourceCulture);
            }
        }
        
        internal static string ProcessDialogTitleError {
            get {
                return ResourceManager.GetString("ProcessDialogTitleError", resourceCulture);
            }
        }

        internal static string ProcessDialogTitleMessage {
            get {
                return ResourceManager.GetString("ProcessDialogTitleMessage", resourceCulture);
            }
        }
        
        internal static string ProcessDialogTitleWarning {
            get {
                return ResourceManager.GetString("ProcessDialogTitleWarning", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceCancelErrorMessageTheRequestCannotBeFound {
            get {
                return ResourceManager.GetString("ProcessInstanceCancelErrorMessageTheRequestCannotBeFound", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceCancelErrorMessageTheRequestCantBeCancelledBecauseSomeAutomaticActionsAreRunning {
            get {
                return ResourceManager.GetString("ProcessInstanceCancelErrorMessageTheRequestCantBeCancelledBecauseSomeAutomaticActionsAreRunning", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceCancelErrorMessageTheRequestHasAlreadyBeenDone {
            get {
                return ResourceManager.GetString("ProcessInstanceCancelErrorMessageTheRequestHasAlreadyBeenDone", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceCancelErrorMessageYouAreNotAParticipantOfTheRequest {
            get {
                return ResourceManager.GetString("ProcessInstanceCancelErrorMessageYouAreNotAParticipantOfTheRequest", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceCancelErrorTitleError {
            get {
                return ResourceManager.GetString("ProcessInstanceCancelErrorTitleError", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceCancelErrorTitleIncorrectRequest {
            get {
                return ResourceManager.GetString("ProcessInstanceCancelErrorTitleIncorrectRequest", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceCancelErrorTitleSecurity {
            get {
                return ResourceManager.GetString("ProcessInstanceCancelErrorTitleSecurity", resourceCulture);
            }
        }

        internal static string ProcessInstanceCancellationNotAuthorized {
            get {
                return ResourceManager.GetString("ProcessInstanceCancellationNotAuthorized", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceDataCheckIfRequestExistErrorTheRequestNumberWasNotFound {
            get {
                return ResourceManager.GetString("ProcessInstanceDataCheckIfRequestExistErrorTheRequestNumberWasNotFound", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceDataCheckIfRequestExistErrorTitleIncorrectRequest {
            get {
                return ResourceManager.GetString("ProcessInstanceDataCheckIfRequestExistErrorTitleIncorrectRequest", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceDataCheckIfUserParticipantOfRequestErrorTitleSecurity {
            get {
                return ResourceManager.GetString("ProcessInstanceDataCheckIfUserParticipantOfRequestErrorTitleSecurity", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceDataCheckIfUserParticipantOfRequestErrorYouAreNotAParticipantOfTheRequestNumber {
            get {
                return ResourceManager.GetString("ProcessInstanceDataCheckIfUserParticipantOfRequestErrorYouAreNotAParticipantOfTheRequestNumber", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceDeletionNotAuthorized {
            get {
                return ResourceManager.GetString("ProcessInstanceDeletionNotAuthorized", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsHistoryActionInformation {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsHistoryActionInformation", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsHistoryActionsHistory {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsHistoryActionsHistory", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsHistoryBrowseTheClosedActions {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsHistoryBrowseTheClosedActions", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsHistoryBy {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsHistoryBy", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsHistoryCancelledBy {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsHistoryCancelledBy", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsHistoryDescription {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsHistoryDescription", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsHistoryDone {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsHistoryDone", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsHistoryName {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsHistoryName", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsHistoryOnThe {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsHistoryOnThe", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsHistorySystem {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsHistorySystem", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToAssignActionInformation {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToAssignActionInformation", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToAssignDescription {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToAssignDescription", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToAssignListOfActionsToAssignToAPerson {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToAssignListOfActionsToAssignToAPerson", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToAssignName {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToAssignName", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToAssignParticipant {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToAssignParticipant", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToAssignParticipantParticipant {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToAssignParticipantParticipant", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToAssignSelectTheActionYouHaveToAssignToAPerson {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToAssignSelectTheActionYouHaveToAssignToAPerson", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToAssignTimeLimit {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToAssignTimeLimit", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToDoActionInformation {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToDoActionInformation", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToDoDescription {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToDoDescription", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToDoLaunchAction {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToDoLaunchAction", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToDoMyActionsToDo {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToDoMyActionsToDo", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToDoName {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToDoName", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToDoSelectTheActionToLaunch {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToDoSelectTheActionToLaunch", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormActionsToDoTimeLimit {
            get {
                return ResourceManager.GetString("ProcessInstanceFormActionsToDoTimeLimit", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormButtonControlCancelRequest {
            get {
                return ResourceManager.GetString("ProcessInstanceFormButtonControlCancelRequest", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormButtonControlDeleteRequest {
            get {
                return ResourceManager.GetString("ProcessInstanceFormButtonControlDeleteRequest", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormCurrentSubRequestActionInformation {
            get {
                return ResourceManager.GetString("ProcessInstanceFormCurrentSubRequestActionInformation", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormCurrentSubRequestBrowseTheRunningSubrequests {
            get {
                return ResourceManager.GetString("ProcessInstanceFormCurrentSubRequestBrowseTheRunningSubrequests", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormCurrentSubRequestDescription {
            get {
                return ResourceManager.GetString("ProcessInstanceFormCurrentSubRequestDescription", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormCurrentSubRequestName {
            get {
                return ResourceManager.GetString("ProcessInstanceFormCurrentSubRequestName", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormCurrentSubRequestOngoingSubrequest {
            get {
                return ResourceManager.GetString("ProcessInstanceFormCurrentSubRequestOngoingSubrequest", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormCurrentSubRequestTimeLimit {
            get {
                return ResourceManager.GetString("ProcessInstanceFormCurrentSubRequestTimeLimit", resourceCulture);
            }
        }

        internal static string ProcessInstanceFormErrorMessagePart1TheRequestNumber {
            get {
                return ResourceManager.GetString("ProcessInstanceFormErrorMessagePart1TheRequestNumber", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormErrorMessagePart2WasNotFound {
            get {
                return ResourceManager.GetString("ProcessInstanceFormErrorMessagePart2WasNotFound", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormErrorMessageYouAreNotAParticipantOfTheRequest {
            get {
                return ResourceManager.GetString("ProcessInstanceFormErrorMessageYouAreNotAParticipantOfTheRequest", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormErrorTitleIncorrectRequest {
            get {
                return ResourceManager.GetString("ProcessInstanceFormErrorTitleIncorrectRequest", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormErrorTitleSecurity {
            get {
                return ResourceManager.GetString("ProcessInstanceFormErrorTitleSecurity", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormFollowUpCardAdministratorAcces {
            get {
                return ResourceManager.GetString("ProcessInstanceFormFollowUpCardAdministratorAcces", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormFollowUpCardGraphicalFollowup {
            get {
                return ResourceManager.GetString("ProcessInstanceFormFollowUpCardGraphicalFollowup", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormFollowUpCardManagerAccess {
            get {
                return ResourceManager.GetString("ProcessInstanceFormFollowUpCardManagerAccess", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormFollowUpCardProfile {
            get {
                return ResourceManager.GetString("ProcessInstanceFormFollowUpCardProfile", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormFollowUpCardStatus {
            get {
                return ResourceManager.GetString("ProcessInstanceFormFollowUpCardStatus", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormFollowUpCardTestMode {
            get {
                return ResourceManager.GetString("ProcessInstanceFormFollowUpCardTestMode", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormFollowUpCardTimeLimit {
            get {
                return ResourceManager.GetString("ProcessInstanceFormFollowUpCardTimeLimit", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormFollowUpCardUserAccess {
            get {
                return ResourceManager.GetString("ProcessInstanceFormFollowUpCardUserAccess", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormHeaderTitleRequestFollowupForm {
            get {
                return ResourceManager.GetString("ProcessInstanceFormHeaderTitleRequestFollowupForm", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormJavaScriptPromptDoYouConfirmTheRequestCancellation {
            get {
                return ResourceManager.GetString("ProcessInstanceFormJavaScriptPromptDoYouConfirmTheRequestCancellation", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormJavaScriptPromptDoYouConfirmTheRequestDeletion {
            get {
                return ResourceManager.GetString("ProcessInstanceFormJavaScriptPromptDoYouConfirmTheRequestDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormJavaScriptPromptDoYouWantToNotifyTheParticipantsOfTheOngoingActions {
            get {
                return ResourceManager.GetString("ProcessInstanceFormJavaScriptPromptDoYouWantToNotifyTheParticipantsOfTheOngoingActions", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormNextRun {
            get {
                return ResourceManager.GetString("ProcessInstanceFormNextRun", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoActionInformation {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoActionInformation", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoActionsToBeCompletedBySomeoneElse {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoActionsToBeCompletedBySomeoneElse", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoActionToDo {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoActionToDo", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoAssignedTo {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoAssignedTo", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoAssignTo {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoAssignTo", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoBrowseTheActionsDoneOrToBeDoneBySomeoneElse {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoBrowseTheActionsDoneOrToBeDoneBySomeoneElse", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoBrowseTheActionsToDoOrToAssign {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoBrowseTheActionsToDoOrToAssign", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoDescription {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoDescription", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoName {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoName", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoNoAssignedToTeamMember {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoNoAssignedToTeamMember", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoNotAssigned {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoNotAssigned", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoSystem {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoSystem", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormOtherActionsToDoTimeLimit {
            get {
                return ResourceManager.GetString("ProcessInstanceFormOtherActionsToDoTimeLimit", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormParrentFollowUpCardNumber {
            get {
                return ResourceManager.GetString("ProcessInstanceFormParrentFollowUpCardNumber", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormParrentFollowUpCardParentRequest {
            get {
                return ResourceManager.GetString("ProcessInstanceFormParrentFollowUpCardParentRequest", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormProcessInformationAssociatedData {
            get {
                return ResourceManager.GetString("ProcessInstanceFormProcessInformationAssociatedData", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormProcessInformationCancelledBy {
            get {
                return ResourceManager.GetString("ProcessInstanceFormProcessInformationCancelledBy", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormProcessInformationClosed {
            get {
                return ResourceManager.GetString("ProcessInstanceFormProcessInformationClosed", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormProcessInformationDescription {
            get {
                return ResourceManager.GetString("ProcessInstanceFormProcessInformationDescription", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormProcessInformationDownloadACopy {
            get {
                return ResourceManager.GetString("ProcessInstanceFormProcessInformationDownloadACopy", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormProcessInformationOnBehalfOf {
            get {
                return ResourceManager.GetString("ProcessInstanceFormProcessInformationOnBehalfOf", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormProcessInformationOnThe {
            get {
                return ResourceManager.GetString("ProcessInstanceFormProcessInformationOnThe", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormProcessInformationRequestedBy {
            get {
                return ResourceManager.GetString("ProcessInstanceFormProcessInformationRequestedBy", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormProcessInformationStarted {
            get {
                return ResourceManager.GetString("ProcessInstanceFormProcessInformationStarted", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormProcessInformationSystem {
            get {
                return ResourceManager.GetString("ProcessInstanceFormProcessInformationSystem", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormSwitchFollowUpAdministratorAccess {
            get {
                return ResourceManager.GetString("ProcessInstanceFormSwitchFollowUpAdministratorAccess", resourceCulture);
            }
        }
        
        internal static string ProcessInstanceFormSwitchFollowUpManagerAccess {
            get {
                return ResourceManager.GetString("ProcessInstanceFormSwitchFollowUpManagerAccess", resourceCulture);
            }
        }
    }
}
