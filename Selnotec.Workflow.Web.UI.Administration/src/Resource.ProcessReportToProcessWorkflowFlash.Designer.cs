namespace Selnotec.Workflow.Web.UI.Administration {
    internal partial class Resource {
        
        internal static string ProcessReportPageWorkflowSubLinkHide {
            get {
                return ResourceManager.GetString("ProcessReportPageWorkflowSubLinkHide", resourceCulture);
            }
        }
        
        internal static string ProcessReportPageWorkflowSubLinkShow {
            get {
                return ResourceManager.GetString("ProcessReportPageWorkflowSubLinkShow", resourceCulture);
            }
        }
        
        internal static string ProcessReportPageWorkflowTitle {
            get {
                return ResourceManager.GetString("ProcessReportPageWorkflowTitle", resourceCulture);
            }
        }
        
        internal static string ProcessReportPageWorkflowUndefined {
            get {
                return ResourceManager.GetString("ProcessReportPageWorkflowUndefined", resourceCulture);
            }
        }
        
        internal static string ProcessReportPageXPDLDownload {
            get {
                return ResourceManager.GetString("ProcessReportPageXPDLDownload", resourceCulture);
            }
        }
        
        internal static string ProcessTestFooterButtonCancel {
            get {
                return ResourceManager.GetString("ProcessTestFooterButtonCancel", resourceCulture);
            }
        }
        
        internal static string ProcessTestFooterButtonClose {
            get {
                return ResourceManager.GetString("ProcessTestFooterButtonClose", resourceCulture);
            }
        }
        
        internal static string ProcessTestFooterButtonDelete {
            get {
                return ResourceManager.GetString("ProcessTestFooterButtonDelete", resourceCulture);
            }
        }
        
        internal static string ProcessTestHeaderTitle {
            get {
                return ResourceManager.GetString("ProcessTestHeaderTitle", resourceCulture);
            }
        }
        
        internal static string ProcessTestHtmlHeaderTitle {
            get {
                return ResourceManager.GetString("ProcessTestHtmlHeaderTitle", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelHeaderTitle {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelHeaderTitle", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelLauchingFieldTo {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelLauchingFieldTo", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelLauchingTitle {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelLauchingTitle", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelRequestNoTitle {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelRequestNoTitle", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelStateFieldAll {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelStateFieldAll", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelStateFieldClosed {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelStateFieldClosed", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelStateFieldClosedCancelled {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelStateFieldClosedCancelled", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelStateFieldClosedComplete {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelStateFieldClosedComplete", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelStateFieldOpen {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelStateFieldOpen", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelStatusFieldAll {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelStatusFieldAll", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelStatusFieldReal {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelStatusFieldReal", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelStatusFieldTest {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelStatusFieldTest", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelStatusTitle {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelStatusTitle", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelVersionFieldAll {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelVersionFieldAll", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelVersionFieldCurrent {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelVersionFieldCurrent", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanelVersionTitle {
            get {
                return ResourceManager.GetString("ProcessTestMainPanelVersionTitle", resourceCulture);
            }
        }
        
        internal static string ProcessTestMainPanerStateTitle {
            get {
                return ResourceManager.GetString("ProcessTestMainPanerStateTitle", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormAData {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormAData", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormAMacro {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormAMacro", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormAText {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormAText", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormBrowse {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormBrowse", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormDirection {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormDirection", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormEvalAs {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormEvalAs", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormJavaScript {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormJavaScript", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormReceiveTheValueInto {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormReceiveTheValueInto", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormScriptingEnable {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormScriptingEnable", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormSelectAData {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormSelectAData", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormSelectAMacro {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormSelectAMacro", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormSendTheValueOf {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormSendTheValueOf", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditBodyFormVBScript {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditBodyFormVBScript", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditConfirmParameterDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditConfirmParameterDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditCreateNewDataValue {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditCreateNewDataValue", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditDataMappingMismatchError {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditDataMappingMismatchError", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditDataRequired {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditDataRequired", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditExistingData {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditExistingData", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditFillOutTextValue {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditFillOutTextValue", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditFooterButtonAdd {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditFooterButtonAdd", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditFooterButtonClose {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditFooterButtonClose", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditFooterButtonDelete {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditFooterButtonDelete", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditFooterButtonSave {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditFooterButtonSave", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditFooterButtonSaveAndClose {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditFooterButtonSaveAndClose", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditIncorrectDateFormat {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditIncorrectDateFormat", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditMacroRequired {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditMacroRequired", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditMainPanelHeaderGeneralInformation {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditMainPanelHeaderGeneralInformation", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditNameNotValid {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditNameNotValid", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditNameRequired {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditNameRequired", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditNavigationNext {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditNavigationNext", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditNavigationPrevious {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditNavigationPrevious", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditNewData {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditNewData", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditQuickApproval {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditQuickApproval", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditQuickApprovalActivate {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditQuickApprovalActivate", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditQuickApprovalCommentsEnable {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditQuickApprovalCommentsEnable", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditQuickApprovalKeywords {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditQuickApprovalKeywords", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditQuickApprovalValue {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditQuickApprovalValue", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditReceiveTheValueInto {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditReceiveTheValueInto", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditReceiveValueFromParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditReceiveValueFromParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditRemoteApprovalKeywords {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditRemoteApprovalKeywords", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditSendReceiveValueFromParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditSendReceiveValueFromParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditSendValueIntoParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditSendValueIntoParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditSendValueRequired {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditSendValueRequired", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditTitleAddParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditTitleAddParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditTitleEditParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditTitleEditParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditValueMustBeFileData {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditValueMustBeFileData", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditValueMustBeNumeric {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditValueMustBeNumeric", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowActivityParamFormEditValueRequired {
            get {
                return ResourceManager.GetString("ProcessWorkflowActivityParamFormEditValueRequired", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionCancellation {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionCancellation", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionCancellationException {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionCancellationException", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionCancellationExceptionAdministrators {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionCancellationExceptionAdministrators", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionCancellationExceptionSupervisors {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionCancellationExceptionSupervisors", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionCancellationExceptionSystem {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionCancellationExceptionSystem", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionCancellationExceptionUsers {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionCancellationExceptionUsers", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionCancellationTriggeredBy {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionCancellationTriggeredBy", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionCancellationTriggeredBySupervisors {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionCancellationTriggeredBySupervisors", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionCancellationTriggeredBySystem {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionCancellationTriggeredBySystem", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionCancellationTriggeredByUsers {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionCancellationTriggeredByUsers", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionOverdue {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionOverdue", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionActionOverdueException {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionActionOverdueException", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionAnd {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionAnd", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionAssignmentError {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionAssignmentError", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionAssignmentErrorException {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionAssignmentErrorException", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionButtonCheckSyntax {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionButtonCheckSyntax", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionButtonClose {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionButtonClose", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionButtonDelete {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionButtonDelete", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionButtonSave {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionButtonSave", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionButtonSaveClose {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionButtonSaveClose", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionConfirmConditionDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionConfirmConditionDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionConfirmExceptionDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionConfirmExceptionDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionData {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionData", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionDataMeta {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionDataMeta", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionDateDiff {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionDateDiff", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionDefault {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionDefault", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionDefaultException {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionDefaultException", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionEditCondition {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionEditCondition", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionEmpty {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionEmptyFunc {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionEmptyFunc", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionExceptionNone {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionExceptionNone", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionExecutionError {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionExecutionError", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionExecutionErrorException {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionExecutionErrorException", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionFunctions {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionFunctions", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionGetTime {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionGetTime", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionIntoBrackets {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionIntoBrackets", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionIsNull {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionIsNull", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionLanguage {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionLanguage", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionMacroMeta {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionMacroMeta", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionMacros {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionMacros", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionMaxCharacters {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionMaxCharacters", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionMaximumNumberCharacterReached {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionMaximumNumberCharacterReached", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionMustSelectExceptionType {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionMustSelectExceptionType", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionNot {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionNot", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionNull {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionNull", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionOr {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionOr", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionOtherwise {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionOtherwise", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionSelectAData {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionSelectAData", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionSelectAMacro {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionSelectAMacro", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionSelectExceptionType {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionSelectExceptionType", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionSyntaxCorrect {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionSyntaxCorrect", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionSyntaxNotCorrect {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionSyntaxNotCorrect", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionTitleCondition {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionTitleCondition", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionTitleEditCondition {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionTitleEditCondition", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionTitleEditException {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionTitleEditException", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowConditionTitleException {
            get {
                return ResourceManager.GetString("ProcessWorkflowConditionTitleException", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignAlertButtonOK {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignAlertButtonOK", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignConfirmButtonCancel {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignConfirmButtonCancel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignConfirmButtonNo {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignConfirmButtonNo", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignConfirmButtonOK {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignConfirmButtonOK", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignConfirmButtonYes {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignConfirmButtonYes", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignErrorInValidName {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignErrorInValidName", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignErrorNameNotUnique {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignErrorNameNotUnique", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignTitleDialogConfirm {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignTitleDialogConfirm", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignTitleDialogConfirmDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignTitleDialogConfirmDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignTitleDialogConfirmSave {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignTitleDialogConfirmSave", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignTitleDialogError {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignTitleDialogError", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignTitleDialogMessage {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignTitleDialogMessage", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignTitleDialogWarning {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignTitleDialogWarning", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowDesignUnsavedWorkflow {
            get {
                return ResourceManager.GetString("ProcessWorkflowDesignUnsavedWorkflow", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertActionDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertActionDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertActivityParticipantSwitch {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertActivityParticipantSwitch", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertBreakPointsDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertBreakPointsDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertCantActionDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertCantActionDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertCommentDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertCommentDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertConditionDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertConditionDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertEndDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertEndDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertExceptionDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertExceptionDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertLoopDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertLoopDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertParticipantDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertParticipantDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertParticipantDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertParticipantDeletionNotAllowed", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertTextDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertTextDeletion", resourceCulture);
            }
        }
    }
}
