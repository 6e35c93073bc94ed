namespace Selnotec.Workflow.Web.UI.Administration {
    internal partial class Resource {
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutMargins {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutMargins", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutOverflow {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutOverflow", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutOverflowAuto {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutOverflowAuto", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutOverflowHidden {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutOverflowHidden", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutOverflowScroll {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutOverflowScroll", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutOverflowVisible {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutOverflowVisible", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutPadding {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutPadding", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutSubtitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutSubtitle", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutWidth {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutWidth", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceResetButton {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceResetButton", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionBgColor {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionBgColor", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionContentSubtitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionContentSubtitle", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionHeaderSubtitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionHeaderSubtitle", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionBottom {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionBottom", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionCenter {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionCenter", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionLeft {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionLeft", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionRight {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionRight", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionTop {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionTop", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionX {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionX", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionY {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImagePositionY", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageRepeat {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageRepeat", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageRepeatBoth {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageRepeatBoth", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageRepeatNone {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageRepeatNone", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageRepeatX {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageRepeatX", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageRepeatY {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageRepeatY", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageUrl {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionImageUrl", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionSubtitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceSectionSubtitle", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceTitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceTitle", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToColumnObjectLabel {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToColumnObjectLabel", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToColumnTypeLabel {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToColumnTypeLabel", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToLabelCaption {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToLabelCaption", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToLabelFormFooterCaption {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToLabelFormFooterCaption", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToLabelFormHeaderCaption {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToLabelFormHeaderCaption", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToLabelGridviewFooterCaption {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToLabelGridviewFooterCaption", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToLabelGridviewHeaderCaption {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToLabelGridviewHeaderCaption", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToLabelGridviewInput {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToLabelGridviewInput", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToLabelInput {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToLabelInput", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToLabelSaveAsDraftButton {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToLabelSaveAsDraftButton", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToLabelSection {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToLabelSection", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToLabelSubmitButton {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToLabelSubmitButton", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToObjectIdFormFooterCaption {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToObjectIdFormFooterCaption", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToObjectIdFormHeaderCaption {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToObjectIdFormHeaderCaption", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToObjectIdSaveAsDraftButton {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToObjectIdSaveAsDraftButton", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToObjectIdSubmitButton {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToObjectIdSubmitButton", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTabApplyToTitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabApplyToTitle", resourceCulture);
            }
        }
        
        internal static string FormDesignerAppearanceAdvancedEditTableTitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTitle", resourceCulture);
            }
        }
        
        internal static string FormHeaderFilterSearchOnInvalidFieldError {
            get {
                return ResourceManager.GetString("FormHeaderFilterSearchOnInvalidFieldError", resourceCulture);
            }
        }
        
        internal static string FormHeaderFilterSearchOnInvalidFieldErrorTitle {
            get {
                return ResourceManager.GetString("FormHeaderFilterSearchOnInvalidFieldErrorTitle", resourceCulture);
            }
        }
        
        internal static string FullNameOrderPattern {
            get {
                return ResourceManager.GetString("FullNameOrderPattern", resourceCulture);
            }
        }
        
        internal static string FullNamePattern {
            get {
                return ResourceManager.GetString("FullNamePattern", resourceCulture);
            }
        }
        
        internal static string FullNameWDirPattern {
            get {
                return ResourceManager.GetString("FullNameWDirPattern", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderApril {
            get {
                return ResourceManager.GetString("GeneralFormHeaderApril", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderAugust {
            get {
                return ResourceManager.GetString("GeneralFormHeaderAugust", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderCurrentMonth {
            get {
                return ResourceManager.GetString("GeneralFormHeaderCurrentMonth", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderDecember {
            get {
                return ResourceManager.GetString("GeneralFormHeaderDecember", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderFebruary {
            get {
                return ResourceManager.GetString("GeneralFormHeaderFebruary", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderFrom {
            get {
                return ResourceManager.GetString("GeneralFormHeaderFrom", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderJanuary {
            get {
                return ResourceManager.GetString("GeneralFormHeaderJanuary", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderJuly {
            get {
                return ResourceManager.GetString("GeneralFormHeaderJuly", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderJune {
            get {
                return ResourceManager.GetString("GeneralFormHeaderJune", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderLast15Days {
            get {
                return ResourceManager.GetString("GeneralFormHeaderLast15Days", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderLast30Days {
            get {
                return ResourceManager.GetString("GeneralFormHeaderLast30Days", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderLast60Days {
            get {
                return ResourceManager.GetString("GeneralFormHeaderLast60Days", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderLast7Days {
            get {
                return ResourceManager.GetString("GeneralFormHeaderLast7Days", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderLast90Days {
            get {
                return ResourceManager.GetString("GeneralFormHeaderLast90Days", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderMarch {
            get {
                return ResourceManager.GetString("GeneralFormHeaderMarch", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderMay {
            get {
                return ResourceManager.GetString("GeneralFormHeaderMay", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderNovember {
            get {
                return ResourceManager.GetString("GeneralFormHeaderNovember", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderOctober {
            get {
                return ResourceManager.GetString("GeneralFormHeaderOctober", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderPeriod {
            get {
                return ResourceManager.GetString("GeneralFormHeaderPeriod", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderRequester {
            get {
                return ResourceManager.GetString("GeneralFormHeaderRequester", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderSeptember {
            get {
                return ResourceManager.GetString("GeneralFormHeaderSeptember", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderTo {
            get {
                return ResourceManager.GetString("GeneralFormHeaderTo", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderToday {
            get {
                return ResourceManager.GetString("GeneralFormHeaderToday", resourceCulture);
            }
        }
        
        internal static string GeneralFormHeaderYesterday {
            get {
                return ResourceManager.GetString("GeneralFormHeaderYesterday", resourceCulture);
            }
        }
        
        internal static string GeneralListAccepted {
            get {
                return ResourceManager.GetString("GeneralListAccepted", resourceCulture);
            }
        }
        
        internal static string GeneralListAcceptedExceptOverdue {
            get {
                return ResourceManager.GetString("GeneralListAcceptedExceptOverdue", resourceCulture);
            }
        }
        
        internal static string GeneralListActor {
            get {
                return ResourceManager.GetString("GeneralListActor", resourceCulture);
            }
        }
        
        internal static string GeneralListAverageOfDuration {
            get {
                return ResourceManager.GetString("GeneralListAverageOfDuration", resourceCulture);
            }
        }
        
        internal static string GeneralListByParticipantDuration {
            get {
                return ResourceManager.GetString("GeneralListByParticipantDuration", resourceCulture);
            }
        }
        
        internal static string GeneralListByParticipantVolume {
            get {
                return ResourceManager.GetString("GeneralListByParticipantVolume", resourceCulture);
            }
        }
        
        internal static string GeneralListByRequesterVolume {
            get {
                return ResourceManager.GetString("GeneralListByRequesterVolume", resourceCulture);
            }
        }
        
        internal static string GeneralListClosed {
            get {
                return ResourceManager.GetString("GeneralListClosed", resourceCulture);
            }
        }
        
        internal static string GeneralListClosedAndOverdue {
            get {
                return ResourceManager.GetString("GeneralListClosedAndOverdue", resourceCulture);
            }
        }
        
        internal static string GeneralListClosedWithOverdueAction {
            get {
                return ResourceManager.GetString("GeneralListClosedWithOverdueAction", resourceCulture);
            }
        }
        
        internal static string GeneralListGeneralStatistic {
            get {
                return ResourceManager.GetString("GeneralListGeneralStatistic", resourceCulture);
            }
        }
        
        internal static string GeneralListInProgressAndOverdue {
            get {
                return ResourceManager.GetString("GeneralListInProgressAndOverdue", resourceCulture);
            }
        }
        
        internal static string GeneralListInProgressWithOverdueActions {
            get {
                return ResourceManager.GetString("GeneralListInProgressWithOverdueActions", resourceCulture);
            }
        }
        
        internal static string GeneralListNbDifferentRequesters {
            get {
                return ResourceManager.GetString("GeneralListNbDifferentRequesters", resourceCulture);
            }
        }
        
        internal static string GeneralListNbOfClosedRequests {
            get {
                return ResourceManager.GetString("GeneralListNbOfClosedRequests", resourceCulture);
            }
        }
        
        internal static string GeneralListNbOfClosedRequestsWithOverdueActions {
            get {
                return ResourceManager.GetString("GeneralListNbOfClosedRequestsWithOverdueActions", resourceCulture);
            }
        }
        
        internal static string GeneralListNbOfRequestsPerDay {
            get {
                return ResourceManager.GetString("GeneralListNbOfRequestsPerDay", resourceCulture);
            }
        }
        
        internal static string GeneralListNbOfRunningRequests {
            get {
                return ResourceManager.GetString("GeneralListNbOfRunningRequests", resourceCulture);
            }
        }
        
        internal static string GeneralListNbOfRunningWithOverdueActions {
            get {
                return ResourceManager.GetString("GeneralListNbOfRunningWithOverdueActions", resourceCulture);
            }
        }
        
        internal static string GeneralListNoRequesterFound {
            get {
                return ResourceManager.GetString("GeneralListNoRequesterFound", resourceCulture);
            }
        }
        
        internal static string GeneralListParticipants {
            get {
                return ResourceManager.GetString("GeneralListParticipants", resourceCulture);
            }
        }
        
        internal static string GeneralListRealization {
            get {
                return ResourceManager.GetString("GeneralListRealization", resourceCulture);
            }
        }
        
        internal static string GeneralListRealizationExceptOverdue {
            get {
                return ResourceManager.GetString("GeneralListRealizationExceptOverdue", resourceCulture);
            }
        }
        
        internal static string GeneralListRequester {
            get {
                return ResourceManager.GetString("GeneralListRequester", resourceCulture);
            }
        }
        
        internal static string GeneralListRunning {
            get {
                return ResourceManager.GetString("GeneralListRunning", resourceCulture);
            }
        }
        
        internal static string GeneralListStarted {
            get {
                return ResourceManager.GetString("GeneralListStarted", resourceCulture);
            }
        }
        
        internal static string GeneralListToAccept {
            get {
                return ResourceManager.GetString("GeneralListToAccept", resourceCulture);
            }
        }
        
        internal static string GeneralListToAssign {
            get {
                return ResourceManager.GetString("GeneralListToAssign", resourceCulture);
            }
        }
        
        internal static string GeneralMenuReport {
            get {
                return ResourceManager.GetString("GeneralMenuReport", resourceCulture);
            }
        }
        
        internal static string GeneralProductInformation {
            get {
                return ResourceManager.GetString("GeneralProductInformation", resourceCulture);
            }
        }
        
        internal static string GlobalListAddLine {
            get {
                return ResourceManager.GetString("GlobalListAddLine", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertCannotSaveNoColumns {
            get {
                return ResourceManager.GetString("GlobalListAlertCannotSaveNoColumns", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertColumnsWithSameName {
            get {
                return ResourceManager.GetString("GlobalListAlertColumnsWithSameName", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertDatabind {
            get {
                return ResourceManager.GetString("GlobalListAlertDatabind", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertDeleteColumns {
            get {
                return ResourceManager.GetString("GlobalListAlertDeleteColumns", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertDeleteItem {
            get {
                return ResourceManager.GetString("GlobalListAlertDeleteItem", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertDeleteItems {
            get {
                return ResourceManager.GetString("GlobalListAlertDeleteItems", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertDeleteList {
            get {
                return ResourceManager.GetString("GlobalListAlertDeleteList", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertMaxColumns {
            get {
                return ResourceManager.GetString("GlobalListAlertMaxColumns", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertOperationMayAffectData {
            get {
                return ResourceManager.GetString("GlobalListAlertOperationMayAffectData", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertOperationWillDeleteItems {
            get {
                return ResourceManager.GetString("GlobalListAlertOperationWillDeleteItems", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertReplaceList {
            get {
                return ResourceManager.GetString("GlobalListAlertReplaceList", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertSaveOnItemsTab {
            get {
                return ResourceManager.GetString("GlobalListAlertSaveOnItemsTab", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertTestConnection {
            get {
                return ResourceManager.GetString("GlobalListAlertTestConnection", resourceCulture);
            }
        }
        
        internal static string GlobalListAlertYourAboutToCancel {
            get {
                return ResourceManager.GetString("GlobalListAlertYourAboutToCancel", resourceCulture);
            }
        }
        
        internal static string GlobalListBrowse {
            get {
                return ResourceManager.GetString("GlobalListBrowse", resourceCulture);
            }
        }
        
        internal static string GlobalListBy {
            get {
                return ResourceManager.GetString("GlobalListBy", resourceCulture);
            }
        }
        
        internal static string GlobalListCancel {
            get {
                return ResourceManager.GetString("GlobalListCancel", resourceCulture);
            }
        }
        
        internal static string GlobalListChooseFile {
            get {
                return ResourceManager.GetString("GlobalListChooseFile", resourceCulture);
            }
        }
        
        internal static string GlobalListClickToEdit {
            get {
                return ResourceManager.GetString("GlobalListClickToEdit", resourceCulture);
            }
        }
        
        internal static string GlobalListColumnName {
            get {
                return ResourceManager.GetString("GlobalListColumnName", resourceCulture);
            }
        }
        
        internal static string GlobalListColumns {
            get {
                return ResourceManager.GetString("GlobalListColumns", resourceCulture);
            }
        }
        
        internal static string GlobalListCommandDoesntContainsSelect {
            get {
                return ResourceManager.GetString("GlobalListCommandDoesntContainsSelect", resourceCulture);
            }
        }
        
        internal static string GlobalListCompleteListXML {
            get {
                return ResourceManager.GetString("GlobalListCompleteListXML", resourceCulture);
            }
        }
        
        internal static string GlobalListConnection {
            get {
                return ResourceManager.GetString("GlobalListConnection", resourceCulture);
            }
        }
        
        internal static string GlobalListContent {
            get {
                return ResourceManager.GetString("GlobalListContent", resourceCulture);
            }
        }
        
        internal static string GlobalListCopy {
            get {
                return ResourceManager.GetString("GlobalListCopy", resourceCulture);
            }
        }
        
        internal static string GlobalListCopyPasteTextHere {
            get {
                return ResourceManager.GetString("GlobalListCopyPasteTextHere", resourceCulture);
            }
        }
        
        internal static string GlobalListCouldNotLoadProviderNameOrConnectionString {
            get {
                return ResourceManager.GetString("GlobalListCouldNotLoadProviderNameOrConnectionString", resourceCulture);
            }
        }
        
        internal static string GlobalListDatabind {
            get {
                return ResourceManager.GetString("GlobalListDatabind", resourceCulture);
            }
        }
        
        internal static string GlobalListDatabindSuccess {
            get {
                return ResourceManager.GetString("GlobalListDatabindSuccess", resourceCulture);
            }
        }
        
        internal static string GlobalListDefault {
            get {
                return ResourceManager.GetString("GlobalListDefault", resourceCulture);
            }
        }
        
        internal static string GlobalListDefaultNewListName {
            get {
                return ResourceManager.GetString("GlobalListDefaultNewListName", resourceCulture);
            }
        }
        
        internal static string GlobalListDefineItems {
            get {
                return ResourceManager.GetString("GlobalListDefineItems", resourceCulture);
            }
        }
        
        internal static string GlobalListDelete {
            get {
                return ResourceManager.GetString("GlobalListDelete", resourceCulture);
            }
        }
        
        internal static string GlobalListDeleteLine {
            get {
                return ResourceManager.GetString("GlobalListDeleteLine", resourceCulture);
            }
        }
        
        internal static string GlobalListDownloadList {
            get {
                return ResourceManager.GetString("GlobalListDownloadList", resourceCulture);
            }
        }
        
        internal static string GlobalListDuplicate {
            get {
                return ResourceManager.GetString("GlobalListDuplicate", resourceCulture);
            }
        }
        
        internal static string GlobalListEdit {
            get {
                return ResourceManager.GetString("GlobalListEdit", resourceCulture);
            }
        }
        
        internal static string GlobalListEmptyListNameException {
            get {
                return ResourceManager.GetString("GlobalListEmptyListNameException", resourceCulture);
            }
        }
        
        internal static string GlobalListEnterTextHere {
            get {
                return ResourceManager.GetString("GlobalListEnterTextHere", resourceCulture);
            }
        }
        
        internal static string GlobalListErrorWhileImporting {
            get {
                return ResourceManager.GetString("GlobalListErrorWhileImporting", resourceCulture);
            }
        }
        
        internal static string GlobalListErrorWhileParsingThisInput {
            get {
                return ResourceManager.GetString("GlobalListErrorWhileParsingThisInput", resourceCulture);
            }
        }
        
        internal static string GlobalListExport {
            get {
                return ResourceManager.GetString("GlobalListExport", resourceCulture);
            }
        }
        
        internal static string GlobalListFailure {
            get {
                return ResourceManager.GetString("GlobalListFailure", resourceCulture);
            }
        }
        
        internal static string GlobalListFetchListException {
            get {
                return ResourceManager.GetString("GlobalListFetchListException", resourceCulture);
            }
        }
        
        internal static string GlobalListFrom {
            get {
                return ResourceManager.GetString("GlobalListFrom", resourceCulture);
            }
        }
        
        internal static string GlobalListIE10InIE7Warning {
            get {
                return ResourceManager.GetString("GlobalListIE10InIE7Warning", resourceCulture);
            }
        }
        
        internal static string GlobalListImport {
            get {
                return ResourceManager.GetString("GlobalListImport", resourceCulture);
            }
        }
        
        internal static string GlobalListImportItemsInList {
            get {
                return ResourceManager.GetString("GlobalListImportItemsInList", resourceCulture);
            }
        }
        
        internal static string GlobalListImportNewList {
            get {
                return ResourceManager.GetString("GlobalListImportNewList", resourceCulture);
            }
        }
        
        internal static string GlobalListInvalidDateError {
            get {
                return ResourceManager.GetString("GlobalListInvalidDateError", resourceCulture);
            }
        }
        
        internal static string GlobalListInvalidNumberError {
            get {
                return ResourceManager.GetString("GlobalListInvalidNumberError", resourceCulture);
            }
        }
        
        internal static string GlobalListItem {
            get {
                return ResourceManager.GetString("GlobalListItem", resourceCulture);
            }
        }
        
        internal static string GlobalListItems {
            get {
                return ResourceManager.GetString("GlobalListItems", resourceCulture);
            }
        }
        
        internal static string GlobalListItemsInListCSV {
            get {
                return ResourceManager.GetString("GlobalListItemsInListCSV", resourceCulture);
            }
        }
        
        internal static string GlobalListLastUpdate {
            get {
                return ResourceManager.GetString("GlobalListLastUpdate", resourceCulture);
            }
        }
        
        internal static string GlobalListListContainsAForbiddenCharacter {
            get {
                return ResourceManager.GetString("GlobalListListContainsAForbiddenCharacter", resourceCulture);
            }
        }
        
        internal static string GlobalListListFound {
            get {
                return ResourceManager.GetString("GlobalListListFound", resourceCulture);
            }
        }
        
        internal static string GlobalListListGenericException {
            get {
                return ResourceManager.GetString("GlobalListListGenericException", resourceCulture);
            }
        }
        
        internal static string GlobalListListNameNeedToBeUnique {
            get {
                return ResourceManager.GetString("GlobalListListNameNeedToBeUnique", resourceCulture);
            }
        }
        
        internal static string GlobalListListsFound {
            get {
                return ResourceManager.GetString("GlobalListListsFound", resourceCulture);
            }
        }
        
        internal static string GlobalListListTooLargeException {
            get {
                return ResourceManager.GetString("GlobalListListTooLargeException", resourceCulture);
            }
        }
        
        internal static string GlobalListName {
            get {
                return ResourceManager.GetString("GlobalListName", resourceCulture);
            }
        }
        
        internal static string GlobalListNewList {
            get {
                return ResourceManager.GetString("GlobalListNewList", resourceCulture);
            }
        }
        
        internal static string GlobalListNoFileToImportSelected {
            get {
                return ResourceManager.GetString("GlobalListNoFileToImportSelected", resourceCulture);
            }
        }
        
        internal static string GlobalListNoListFound {
            get {
                return ResourceManager.GetString("GlobalListNoListFound", resourceCulture);
            }
        }
    }
}
