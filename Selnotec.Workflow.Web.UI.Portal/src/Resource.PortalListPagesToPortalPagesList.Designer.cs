namespace Selnotec.Workflow.Web.UI.Portal {
    internal partial class Resource {
                
        internal static string PortalListPagesFormFilterButtonSearch {
            get {
                return ResourceManager.GetString("PortalListPagesFormFilterButtonSearch", resourceCulture);
            }
        }
        
        internal static string PortalListPagesFormFilterEndDateTo {
            get {
                return ResourceManager.GetString("PortalListPagesFormFilterEndDateTo", resourceCulture);
            }
        }
        
        internal static string PortalListPagesFormFilterPeriodClosed {
            get {
                return ResourceManager.GetString("PortalListPagesFormFilterPeriodClosed", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionListColHeaderRequester {
            get {
                return ResourceManager.GetString("PortalPagesActionListColHeaderRequester", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignColHeaderAction {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignColHeaderAction", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignColHeaderCreationDate {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignColHeaderCreationDate", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignColHeaderLaunched {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignColHeaderLaunched", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignColHeaderProcess {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignColHeaderProcess", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignColHeaderRequestNo {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignColHeaderRequestNo", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignColHeaderTimeLimit {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignColHeaderTimeLimit", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignTitleAssignToAPerson {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignTitleAssignToAPerson", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignTitleDescription {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignTitleDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignTooltipActionFollowForm {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignTooltipActionFollowForm", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignTooltipLaunchAction {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignTooltipLaunchAction", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToAssignTooltipProcessFollowForm {
            get {
                return ResourceManager.GetString("PortalPagesActionToAssignTooltipProcessFollowForm", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoColHeaderAction {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoColHeaderAction", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoColHeaderCreationDate {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoColHeaderCreationDate", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoColHeaderLaunched {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoColHeaderLaunched", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoColHeaderProcess {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoColHeaderProcess", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoColHeaderRequestNo {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoColHeaderRequestNo", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoColHeaderTimeLimit {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoColHeaderTimeLimit", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoTitleDescription {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoTitleDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoTitleMyActionToDo {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoTitleMyActionToDo", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoToolTipActionFollowForm {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoToolTipActionFollowForm", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoToolTipLaunchAction {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoToolTipLaunchAction", resourceCulture);
            }
        }
        
        internal static string PortalPagesActionToDoToolTipProcessFollowForm {
            get {
                return ResourceManager.GetString("PortalPagesActionToDoToolTipProcessFollowForm", resourceCulture);
            }
        }
        
        internal static string PortalPagesCurrentRequestColHeaderCreationDate {
            get {
                return ResourceManager.GetString("PortalPagesCurrentRequestColHeaderCreationDate", resourceCulture);
            }
        }
        
        internal static string PortalPagesCurrentRequestColHeaderLaunched {
            get {
                return ResourceManager.GetString("PortalPagesCurrentRequestColHeaderLaunched", resourceCulture);
            }
        }
        
        internal static string PortalPagesCurrentRequestColHeaderProcess {
            get {
                return ResourceManager.GetString("PortalPagesCurrentRequestColHeaderProcess", resourceCulture);
            }
        }
        
        internal static string PortalPagesCurrentRequestColHeaderRequestNo {
            get {
                return ResourceManager.GetString("PortalPagesCurrentRequestColHeaderRequestNo", resourceCulture);
            }
        }
        
        internal static string PortalPagesCurrentRequestColHeaderTimeLimit {
            get {
                return ResourceManager.GetString("PortalPagesCurrentRequestColHeaderTimeLimit", resourceCulture);
            }
        }
        
        internal static string PortalPagesCurrentRequestTitleDescription {
            get {
                return ResourceManager.GetString("PortalPagesCurrentRequestTitleDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesCurrentRequestTitleMyCurrentRequests {
            get {
                return ResourceManager.GetString("PortalPagesCurrentRequestTitleMyCurrentRequests", resourceCulture);
            }
        }
        
        internal static string PortalPagesCurrentRequestTooltipProcessFollowForm {
            get {
                return ResourceManager.GetString("PortalPagesCurrentRequestTooltipProcessFollowForm", resourceCulture);
            }
        }
        
        internal static string PortalPagesCustomViewsColHeaderViews {
            get {
                return ResourceManager.GetString("PortalPagesCustomViewsColHeaderViews", resourceCulture);
            }
        }
        
        internal static string PortalPagesCustomViewsTitle {
            get {
                return ResourceManager.GetString("PortalPagesCustomViewsTitle", resourceCulture);
            }
        }
        
        internal static string PortalPagesCustomViewsTitleDescription {
            get {
                return ResourceManager.GetString("PortalPagesCustomViewsTitleDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesDisplayDateLimitDay {
            get {
                return ResourceManager.GetString("PortalPagesDisplayDateLimitDay", resourceCulture);
            }
        }
        
        internal static string PortalPagesDisplayDateLimitDayPastDue {
            get {
                return ResourceManager.GetString("PortalPagesDisplayDateLimitDayPastDue", resourceCulture);
            }
        }
        
        internal static string PortalPagesDisplayDateLimitRemaining {
            get {
                return ResourceManager.GetString("PortalPagesDisplayDateLimitRemaining", resourceCulture);
            }
        }
        
        internal static string PortalPagesFollowUpActionTitleCurrentAction {
            get {
                return ResourceManager.GetString("PortalPagesFollowUpActionTitleCurrentAction", resourceCulture);
            }
        }
        
        internal static string PortalPagesFollowUpActionTitleDescriptionAdministrator {
            get {
                return ResourceManager.GetString("PortalPagesFollowUpActionTitleDescriptionAdministrator", resourceCulture);
            }
        }
        
        internal static string PortalPagesFollowUpActionTitleDescriptionManager {
            get {
                return ResourceManager.GetString("PortalPagesFollowUpActionTitleDescriptionManager", resourceCulture);
            }
        }
        
        internal static string PortalPagesFollowUpRequestTitleCurrentRequest {
            get {
                return ResourceManager.GetString("PortalPagesFollowUpRequestTitleCurrentRequest", resourceCulture);
            }
        }
        
        internal static string PortalPagesFollowUpRequestTitleDescriptionAdministrator {
            get {
                return ResourceManager.GetString("PortalPagesFollowUpRequestTitleDescriptionAdministrator", resourceCulture);
            }
        }
        
        internal static string PortalPagesFollowUpRequestTitleDescriptionManager {
            get {
                return ResourceManager.GetString("PortalPagesFollowUpRequestTitleDescriptionManager", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterActions {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterActions", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterAll {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterAll", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterAssigneeUsername {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterAssigneeUsername", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterButtonSearch {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterButtonSearch", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterCategory {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterCategory", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterData {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterData", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataAnd {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataAnd", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataDateFrom {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataDateFrom", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataDateTo {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataDateTo", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataOperator {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataOperator", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataOperatorContains {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataOperatorContains", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataOperatorDifferent {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataOperatorDifferent", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataOperatorEqual {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataOperatorEqual", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataOperatorNotContains {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataOperatorNotContains", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataOperatorNotNull {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataOperatorNotNull", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataOperatorNull {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataOperatorNull", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataOr {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataOr", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataSelect {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataSelect", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDataValue {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDataValue", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDate {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDate", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDateLimit {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDateLimit", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDateOfBegin {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDateOfBegin", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDateOfEnd {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDateOfEnd", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDateOfStart {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDateOfStart", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterDays {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterDays", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterEndDateTo {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterEndDateTo", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterLaunchSearch {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterLaunchSearch", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterMode {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterMode", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterName {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterName", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterNotAssigned {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterNotAssigned", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterOfMoreThan {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterOfMoreThan", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterParticipant {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterParticipant", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterParticipantName {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterParticipantName", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPastDue {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPastDue", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriod {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriod", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodClosed {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodClosed", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodLaunched {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodLaunched", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListApril {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListApril", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListAugust {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListAugust", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListDecember {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListDecember", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListFebruary {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListFebruary", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListJanuary {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListJanuary", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListJuly {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListJuly", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListJune {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListJune", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListLast15Days {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListLast15Days", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListLast30Days {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListLast30Days", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListLast60Days {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListLast60Days", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListLast7Days {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListLast7Days", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListLast90Days {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListLast90Days", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListMarch {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListMarch", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListMay {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListMay", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListNovember {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListNovember", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListOctober {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListOctober", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListSeptember {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListSeptember", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListThisMonth {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListThisMonth", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListThisWeek {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListThisWeek", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListToday {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListToday", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterPeriodListYesterday {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterPeriodListYesterday", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterProcess {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterProcess", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterProcessFilter {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterProcessFilter", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterProcessFilterAction {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterProcessFilterAction", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterProcessFilterAll {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterProcessFilterAll", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterProcessFilterVersion {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterProcessFilterVersion", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterProcessFilterVersionValueAll {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterProcessFilterVersionValueAll", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterProcessStateAll {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterProcessStateAll", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterProcessStateMode {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterProcessStateMode", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterProcessStateReal {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterProcessStateReal", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterProcessStateTest {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterProcessStateTest", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterRequester {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterRequester", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterRequesterParticipant {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterRequesterParticipant", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterRequesterUsername {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterRequesterUsername", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterRequestNumber {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterRequestNumber", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterRequestNumberTitle {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterRequestNumberTitle", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterRequests {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterRequests", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterSelect {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterSelect", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterStartDateFromThe {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterStartDateFromThe", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterStatus {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterStatus", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterStatusAll {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterStatusAll", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterStatusAllExceptClosedCancelled {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterStatusAllExceptClosedCancelled", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterStatusClosed {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterStatusClosed", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterStatusClosedCancelled {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterStatusClosedCancelled", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterStatusClosedCompleted {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterStatusClosedCompleted", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterStatusOpen {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterStatusOpen", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterSupervisorModeDescription {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterSupervisorModeDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterSupervisorModeTitle {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterSupervisorModeTitle", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterToAccept {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterToAccept", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterValidationFieldCompareNotEmpty {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterValidationFieldCompareNotEmpty", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterValidationFieldFromError {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterValidationFieldFromError", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterValidationFieldFromLowerFieldTo {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterValidationFieldFromLowerFieldTo", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterValidationFieldFromNotEmpty {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterValidationFieldFromNotEmpty", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterValidationFieldRequestNumberNumeric {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterValidationFieldRequestNumberNumeric", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterValidationFieldToError {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterValidationFieldToError", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterValidationFieldToNotEmpty {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterValidationFieldToNotEmpty", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterValidationIncorrectDataFormat {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterValidationIncorrectDataFormat", resourceCulture);
            }
        }
        
        internal static string PortalPagesFormFilterValidationValueMustNumeric {
            get {
                return ResourceManager.GetString("PortalPagesFormFilterValidationValueMustNumeric", resourceCulture);
            }
        }
        
        internal static string PortalPagesGetClientRequestDataSetDownload {
            get {
                return ResourceManager.GetString("PortalPagesGetClientRequestDataSetDownload", resourceCulture);
            }
        }
        
        internal static string PortalPagesLastVisitClosedRequestColHeaderCreationDate {
            get {
                return ResourceManager.GetString("PortalPagesLastVisitClosedRequestColHeaderCreationDate", resourceCulture);
            }
        }
        
        internal static string PortalPagesLastVisitClosedRequestColHeaderDescription {
            get {
                return ResourceManager.GetString("PortalPagesLastVisitClosedRequestColHeaderDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesLastVisitClosedRequestColHeaderLaunched {
            get {
                return ResourceManager.GetString("PortalPagesLastVisitClosedRequestColHeaderLaunched", resourceCulture);
            }
        }
        
        internal static string PortalPagesLastVisitClosedRequestColHeaderProcess {
            get {
                return ResourceManager.GetString("PortalPagesLastVisitClosedRequestColHeaderProcess", resourceCulture);
            }
        }
        
        internal static string PortalPagesLastVisitClosedRequestColHeaderRequestNo {
            get {
                return ResourceManager.GetString("PortalPagesLastVisitClosedRequestColHeaderRequestNo", resourceCulture);
            }
        }
        
        internal static string PortalPagesLastVisitClosedRequestColHeaderTimeLimit {
            get {
                return ResourceManager.GetString("PortalPagesLastVisitClosedRequestColHeaderTimeLimit", resourceCulture);
            }
        }
        
        internal static string PortalPagesLastVisitClosedRequestTitleClosedSinceLastVisit {
            get {
                return ResourceManager.GetString("PortalPagesLastVisitClosedRequestTitleClosedSinceLastVisit", resourceCulture);
            }
        }
        
        internal static string PortalPagesLastVisitClosedRequestTitleDescription {
            get {
                return ResourceManager.GetString("PortalPagesLastVisitClosedRequestTitleDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesLastVisitClosedRequestTooltipProcessFollowForm {
            get {
                return ResourceManager.GetString("PortalPagesLastVisitClosedRequestTooltipProcessFollowForm", resourceCulture);
            }
        }
        
        internal static string PortalPagesListActionsFound_0 {
            get {
                return ResourceManager.GetString("PortalPagesListActionsFound_0", resourceCulture);
            }
        }
        
        internal static string PortalPagesListActionsFound_1 {
            get {
                return ResourceManager.GetString("PortalPagesListActionsFound_1", resourceCulture);
            }
        }
        
        internal static string PortalPagesListActionsFound_N {
            get {
                return ResourceManager.GetString("PortalPagesListActionsFound_N", resourceCulture);
            }
        }
        
        internal static string PortalPagesListActionsFoundExceedsLimitMessage_1 {
            get {
                return ResourceManager.GetString("PortalPagesListActionsFoundExceedsLimitMessage_1", resourceCulture);
            }
        }
        
        internal static string PortalPagesListActionsFoundExceedsLimitMessage_N {
            get {
                return ResourceManager.GetString("PortalPagesListActionsFoundExceedsLimitMessage_N", resourceCulture);
            }
        }
        
        internal static string PortalPagesListActionsFoundSimple_1 {
            get {
                return ResourceManager.GetString("PortalPagesListActionsFoundSimple_1", resourceCulture);
            }
        }
        
        internal static string PortalPagesListActionsFoundSimple_N {
            get {
                return ResourceManager.GetString("PortalPagesListActionsFoundSimple_N", resourceCulture);
            }
        }
        
        internal static string PortalPagesListColHeaderAction {
            get {
                return ResourceManager.GetString("PortalPagesListColHeaderAction", resourceCulture);
            }
        }
        
        internal static string PortalPagesListColHeaderClose_f {
            get {
                return ResourceManager.GetString("PortalPagesListColHeaderClose_f", resourceCulture);
            }
        }
        
        internal static string PortalPagesListColHeaderCreationDate {
            get {
                return ResourceManager.GetString("PortalPagesListColHeaderCreationDate", resourceCulture);
            }
        }
        
        internal static string PortalPagesListColHeaderDescription {
            get {
                return ResourceManager.GetString("PortalPagesListColHeaderDescription", resourceCulture);
            }
        }
        
        internal static string PortalPagesListColHeaderLaunched {
            get {
                return ResourceManager.GetString("PortalPagesListColHeaderLaunched", resourceCulture);
            }
        }
        
        internal static string PortalPagesListColHeaderParticipant {
            get {
                return ResourceManager.GetString("PortalPagesListColHeaderParticipant", resourceCulture);
            }
        }
        
        internal static string PortalPagesListColHeaderProcess {
            get {
                return ResourceManager.GetString("PortalPagesListColHeaderProcess", resourceCulture);
            }
        }
        
        internal static string PortalPagesListColHeaderRequester {
            get {
                return ResourceManager.GetString("PortalPagesListColHeaderRequester", resourceCulture);
            }
        }
        
        internal static string PortalPagesListColHeaderRequestNo {
            get {
                return ResourceManager.GetString("PortalPagesListColHeaderRequestNo", resourceCulture);
            }
        }
        
        internal static string PortalPagesListColHeaderTimeLimit {
            get {
                return ResourceManager.GetString("PortalPagesListColHeaderTimeLimit", resourceCulture);
            }
        }
    }
}
