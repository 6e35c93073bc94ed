namespace Selnotec.Workflow.Web.UI.Administration {
    internal partial class Resource {
        
        internal static string ProcessWorkflowFormNotifyLabelEvent {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelEvent", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelNotAvailable {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelNotAvailable", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelOverdue {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelOverdue", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelParticipant {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelParticipant", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelPersonHandled {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelPersonHandled", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelRecipient {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelRecipient", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelRecipients {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelRecipients", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelRequester {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelRequester", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelSubflowRequester {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelSubflowRequester", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelTemplate {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelTemplate", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelToDo {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelToDo", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelUndefined {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelUndefined", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyTooltipAddNotification {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyTooltipAddNotification", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormParamDirection {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormParamDirection", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormParamParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormParamParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormParamValue {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormParamValue", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormRequiredParameters {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormRequiredParameters", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormSelect {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormSelect", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormSelectData {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormSelectData", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormSystemActionDelaiCheckConfirmMessage {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormSystemActionDelaiCheckConfirmMessage", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormSystemActionDelaiCheckConfirmTitle {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormSystemActionDelaiCheckConfirmTitle", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormToDefine {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormToDefine", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormToolTipDelete {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormToolTipDelete", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormTransitionDeleteItemConfirm {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormTransitionDeleteItemConfirm", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormTransitionNotDefined {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormTransitionNotDefined", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormTransitionsActionToAdd {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormTransitionsActionToAdd", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormTransitionsButtonAdd {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormTransitionsButtonAdd", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormTransitionsConditionException {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormTransitionsConditionException", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormTransitionsEnd {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormTransitionsEnd", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormTransitionsNextAction {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormTransitionsNextAction", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowHeaderExtraTitle {
            get {
                return ResourceManager.GetString("ProcessWorkflowHeaderExtraTitle", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowHeaderGraphical {
            get {
                return ResourceManager.GetString("ProcessWorkflowHeaderGraphical", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowHeaderList {
            get {
                return ResourceManager.GetString("ProcessWorkflowHeaderList", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5PositionningModeDefaultLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5PositionningModeDefaultLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5PositionningModeManhattanLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5PositionningModeManhattanLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5PositionningModeMetroLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5PositionningModeMetroLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5PositionningModeNormalLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5PositionningModeNormalLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5PositionningModeOrthogonalLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5PositionningModeOrthogonalLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5PositionningModeRoundedLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5PositionningModeRoundedLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5PositionningModeSmoothLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5PositionningModeSmoothLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolsLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolsLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipAssignTypeLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipAssignTypeLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipDescriptionLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipDescriptionLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipDragAndDropAction {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipDragAndDropAction", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipDragAndDropComment {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipDragAndDropComment", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipDragAndDropEnd {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipDragAndDropEnd", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipDragAndDropSynchronization {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipDragAndDropSynchronization", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipDragAndDropText {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipDragAndDropText", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipNameLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipNameLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipParticipantLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipParticipantLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipParticipantSystem {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipParticipantSystem", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipSubProcessNameLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipSubProcessNameLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkFlowHtml5ToolTipZoomLabel {
            get {
                return ResourceManager.GetString("ProcessWorkFlowHtml5ToolTipZoomLabel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListBodyCellHeaderDescription {
            get {
                return ResourceManager.GetString("ProcessWorkflowListBodyCellHeaderDescription", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListBodyCellHeaderDispOrder {
            get {
                return ResourceManager.GetString("ProcessWorkflowListBodyCellHeaderDispOrder", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListBodyCellHeaderName {
            get {
                return ResourceManager.GetString("ProcessWorkflowListBodyCellHeaderName", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListBodyCellHeaderNextActions {
            get {
                return ResourceManager.GetString("ProcessWorkflowListBodyCellHeaderNextActions", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListBodyCellHeaderPrevActions {
            get {
                return ResourceManager.GetString("ProcessWorkflowListBodyCellHeaderPrevActions", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListHeaderAdd {
            get {
                return ResourceManager.GetString("ProcessWorkflowListHeaderAdd", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListHeaderAddParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowListHeaderAddParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListHeaderDelete {
            get {
                return ResourceManager.GetString("ProcessWorkflowListHeaderDelete", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListHeaderProcessWorkflowFound_0 {
            get {
                return ResourceManager.GetString("ProcessWorkflowListHeaderProcessWorkflowFound_0", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListHeaderProcessWorkflowFound_1 {
            get {
                return ResourceManager.GetString("ProcessWorkflowListHeaderProcessWorkflowFound_1", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListHeaderProcessWorkflowFound_N {
            get {
                return ResourceManager.GetString("ProcessWorkflowListHeaderProcessWorkflowFound_N", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListTransitionNotDefined {
            get {
                return ResourceManager.GetString("ProcessWorkflowListTransitionNotDefined", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowListTransitionStart {
            get {
                return ResourceManager.GetString("ProcessWorkflowListTransitionStart", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowMenuRefreshWorkflowList {
            get {
                return ResourceManager.GetString("ProcessWorkflowMenuRefreshWorkflowList", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowNameDoesntFollowXmlRules {
            get {
                return ResourceManager.GetString("ProcessWorkflowNameDoesntFollowXmlRules", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPageTitle {
            get {
                return ResourceManager.GetString("ProcessWorkflowPageTitle", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormAddData {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormAddData", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormAddParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormAddParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormFooterButtonCancel {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormFooterButtonCancel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormFooterButtonOk {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormFooterButtonOk", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormHeaderTitleSelectAField {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormHeaderTitleSelectAField", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormHeaderTitleSelectAParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormHeaderTitleSelectAParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormMainPanelHeaderAvailableFields {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormMainPanelHeaderAvailableFields", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormMainPanelHeaderAvailableParameters {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormMainPanelHeaderAvailableParameters", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormSelectAParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormSelectAParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormSelectFormFields {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormSelectFormFields", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowPDFFormSelectOthersParameters {
            get {
                return ResourceManager.GetString("ProcessWorkflowPDFFormSelectOthersParameters", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowSetPriorityAlert {
            get {
                return ResourceManager.GetString("ProcessWorkflowSetPriorityAlert", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowSubProcessNotFound {
            get {
                return ResourceManager.GetString("ProcessWorkflowSubProcessNotFound", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowTitleBackgroundColor {
            get {
                return ResourceManager.GetString("ProcessWorkflowTitleBackgroundColor", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowTitlePanelColor {
            get {
                return ResourceManager.GetString("ProcessWorkflowTitlePanelColor", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowTitleSwimLaneColor {
            get {
                return ResourceManager.GetString("ProcessWorkflowTitleSwimLaneColor", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowToolTipViewAssignmentMode {
            get {
                return ResourceManager.GetString("ProcessWorkflowToolTipViewAssignmentMode", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorGlobalParticipantsRights {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorGlobalParticipantsRights", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorInsertingDataErrorDetails {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorInsertingDataErrorDetails", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorInsertingDataParametersOfTheSubprocess {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorInsertingDataParametersOfTheSubprocess", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorInsertingDataSubprocess {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorInsertingDataSubprocess", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorIsNotMatchingParametersForTheAction {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorIsNotMatchingParametersForTheAction", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorParticipantWasNotFoundForAdditionalNotification {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorParticipantWasNotFoundForAdditionalNotification", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorParticipantWasNotFoundForDataSecurity {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorParticipantWasNotFoundForDataSecurity", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorTheApplication {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorTheApplication", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorUsedByTheProcessWasNotFound {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorUsedByTheProcessWasNotFound", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorVersionNumberTaken {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorVersionNumberTaken", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorWasNotFoundOrIsUnavailable {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorWasNotFoundOrIsUnavailable", resourceCulture);
            }
        }
        
        internal static string ProcessXPDLManagerErrorXmlNotValidXPDL {
            get {
                return ResourceManager.GetString("ProcessXPDLManagerErrorXmlNotValidXPDL", resourceCulture);
            }
        }
        
        internal static string QueryHelpFooterButtonClose {
            get {
                return ResourceManager.GetString("QueryHelpFooterButtonClose", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyCity {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyCity", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyCompany {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyCompany", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyCountry {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyCountry", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyDepartment {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyDepartment", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyEmail {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyEmail", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyEmployeeNumber {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyEmployeeNumber", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyEmployeeType {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyEmployeeType", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyFax {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyFax", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyFirstName {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyFirstName", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyGetGroupNameMembers {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyGetGroupNameMembers", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyJobTitle {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyJobTitle", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyLastName {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyLastName", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyMobile {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyMobile", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyName {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyName", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyOffice {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyOffice", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyPager {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyPager", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyPersonalTitle {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyPersonalTitle", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyPostalAddress {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyPostalAddress", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyState {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyState", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyTelephone {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyTelephone", resourceCulture);
            }
        }
        
        internal static string QueryHelpFormBodyZipCode {
            get {
                return ResourceManager.GetString("QueryHelpFormBodyZipCode", resourceCulture);
            }
        }
        
        internal static string QueryHelpHeaderTitle {
            get {
                return ResourceManager.GetString("QueryHelpHeaderTitle", resourceCulture);
            }
        }
        
        internal static string QueryHelpMacrosPanelHeaderAvailableFields {
            get {
                return ResourceManager.GetString("QueryHelpMacrosPanelHeaderAvailableFields", resourceCulture);
            }
        }
        
        internal static string QueryHelpMacrosPanelHeaderAvailableMacros {
            get {
                return ResourceManager.GetString("QueryHelpMacrosPanelHeaderAvailableMacros", resourceCulture);
            }
        }
        
        internal static string QueryHelpMacrosPanelHeaderDefinition {
            get {
                return ResourceManager.GetString("QueryHelpMacrosPanelHeaderDefinition", resourceCulture);
            }
        }
        
        internal static string QueryHelpPageTitle {
            get {
                return ResourceManager.GetString("QueryHelpPageTitle", resourceCulture);
            }
        }
        
        internal static string ReportsMenuPrint {
            get {
                return ResourceManager.GetString("ReportsMenuPrint", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderContain {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderContain", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderData {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderData", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderDataAND {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderDataAND", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderDataOR {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderDataOR", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderDataSELECT {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderDataSELECT", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderDateValueError {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderDateValueError", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderDifferent {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderDifferent", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderEmpty {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderEmpty", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderEqual {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderEqual", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderErrorFieldFromEmpty {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderErrorFieldFromEmpty", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderErrorFieldFromGreater {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderErrorFieldFromGreater", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderErrorFieldToEmpty {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderErrorFieldToEmpty", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderFilterOkButton {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderFilterOkButton", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderFolder {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderFolder", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderFolderAll {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderFolderAll", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderFolderDEV {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderFolderDEV", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderFrom {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderFrom", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderInTest {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderInTest", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderNotEmpty {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderNotEmpty", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderNumericValueError {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderNumericValueError", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderOperator {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderOperator", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderProcess {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderProcess", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderProcessAll {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderProcessAll", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderTo {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderTo", resourceCulture);
            }
        }
        
        internal static string ScoreboardsFormHeaderValue {
            get {
                return ResourceManager.GetString("ScoreboardsFormHeaderValue", resourceCulture);
            }
        }
        
        internal static string ScoreboardsHeaderTitleScoreboards {
            get {
                return ResourceManager.GetString("ScoreboardsHeaderTitleScoreboards", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListActionToAssign {
            get {
                return ResourceManager.GetString("ScoreboardsListActionToAssign", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListActionToDo {
            get {
                return ResourceManager.GetString("ScoreboardsListActionToDo", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListActor {
            get {
                return ResourceManager.GetString("ScoreboardsListActor", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListByParticipant {
            get {
                return ResourceManager.GetString("ScoreboardsListByParticipant", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListByProcess {
            get {
                return ResourceManager.GetString("ScoreboardsListByProcess", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListByRequester {
            get {
                return ResourceManager.GetString("ScoreboardsListByRequester", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListHeaderAction {
            get {
                return ResourceManager.GetString("ScoreboardsListHeaderAction", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListHeaderGeneral {
            get {
                return ResourceManager.GetString("ScoreboardsListHeaderGeneral", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListHeaderGeneralTitle {
            get {
                return ResourceManager.GetString("ScoreboardsListHeaderGeneralTitle", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListHeaderRequest {
            get {
                return ResourceManager.GetString("ScoreboardsListHeaderRequest", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListInProgressWithOverdue {
            get {
                return ResourceManager.GetString("ScoreboardsListInProgressWithOverdue", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListInProgressWithOverdueAction {
            get {
                return ResourceManager.GetString("ScoreboardsListInProgressWithOverdueAction", resourceCulture);
            }
        }
        
        internal static string ScoreboardsListOverdueAction {
            get {
                return ResourceManager.GetString("ScoreboardsListOverdueAction", resourceCulture);
            }
        }
    }
}
