namespace Selnotec.Workflow.Web.UI.Administration {
    internal partial class Resource {
        
        internal static string ProcessWorkflowFlashAlertTransitionDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertTransitionDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertTransitionDeletionFromStart {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertTransitionDeletionFromStart", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashAlertWrongFlashVersion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashAlertWrongFlashVersion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipActivity {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipActivity", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipBreakPoint {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipBreakPoint", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipColourPicker {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipColourPicker", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipComment {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipComment", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipCommentDefaultText {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipCommentDefaultText", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipConditon {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipConditon", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipData {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipData", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipDefaultCanvas {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipDefaultCanvas", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipEnd {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipEnd", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipErasor {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipErasor", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipExceptionCancel {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipExceptionCancel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipExceptionDefault {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipExceptionDefault", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipExceptionError {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipExceptionError", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipExceptionErrorAssignment {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipExceptionErrorAssignment", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipExceptionTimeout {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipExceptionTimeout", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipHorizontalPanel {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipHorizontalPanel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipHorizontalSwimLane {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipHorizontalSwimLane", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipLoopTransition {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipLoopTransition", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipMaximizeCanvas {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipMaximizeCanvas", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipMiniMapClose {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipMiniMapClose", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipMiniMapOpen {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipMiniMapOpen", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipModeAutomatic {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipModeAutomatic", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipModeManual {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipModeManual", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipParticipant {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipParticipant", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipPosition {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipPosition", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipPrint {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipPrint", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipSelection {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipSelection", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipSwimLane {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipSwimLane", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipSynchronization {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipSynchronization", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipText {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipText", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipTextDefaultText {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipTextDefaultText", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipTransition {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipTransition", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipVerticalPanel {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipVerticalPanel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipVerticalSwimLane {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipVerticalSwimLane", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipZoomLess {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipZoomLess", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFlashToolTipZoomMore {
            get {
                return ResourceManager.GetString("ProcessWorkflowFlashToolTipZoomMore", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddAlertApplication {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddAlertApplication", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddChooseActionType {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddChooseActionType", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddHeaderExtraTitle {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddHeaderExtraTitle", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddInfoAPPLICATION {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddInfoAPPLICATION", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddInfoMANUAL {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddInfoMANUAL", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddInfoROUTE {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddInfoROUTE", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddInfoSUBFLOWEmbedded {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddInfoSUBFLOWEmbedded", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddInfoSUBFLOWIndependant {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddInfoSUBFLOWIndependant", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAdditionalParameters {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAdditionalParameters", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddLabelAPPLICATION {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddLabelAPPLICATION", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddLabelMANUAL {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddLabelMANUAL", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddLabelROUTE {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddLabelROUTE", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddLabelSUBFLOWEmbedded {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddLabelSUBFLOWEmbedded", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddLabelSUBFLOWIndependant {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddLabelSUBFLOWIndependant", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAddTitle {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAddTitle", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertAction {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertAction", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertAffectation {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertAffectation", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertCancelTime {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertCancelTime", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertDescription {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertDescription", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertDescriptionSpace {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertDescriptionSpace", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertLeadTime {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertLeadTime", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertLeadTimeUnit {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertLeadTimeUnit", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertLeadTimeUnitDelay {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertLeadTimeUnitDelay", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertName {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertName", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertNameReserved {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertNameReserved", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertNameSpace {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertNameSpace", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertNumericalValue {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertNumericalValue", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertParticipant {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertParticipant", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertProcess {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertProcess", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertSubflowRequester {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertSubflowRequester", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertSubProcessVersion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertSubProcessVersion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormAlertUserRetrieve {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormAlertUserRetrieve", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormConfirmActionDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormConfirmActionDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormConfirmApplicationChange {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormConfirmApplicationChange", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormConfirmDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormConfirmDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormConfirmRestriction {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormConfirmRestriction", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormConfirmSave {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormConfirmSave", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormConfirmTransitionDeletion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormConfirmTransitionDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormDescriptionAddAction {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormDescriptionAddAction", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormDescriptionAddActionType {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormDescriptionAddActionType", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormDescriptionGeneralInformation {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormDescriptionGeneralInformation", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormDescriptionParameters {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormDescriptionParameters", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormDescriptionParametersSubflow {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormDescriptionParametersSubflow", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditHeaderExtraTitle {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditHeaderExtraTitle", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditInfoCompletionMode {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditInfoCompletionMode", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditInfoDirectLoopHistory {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditInfoDirectLoopHistory", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditInfoSplit {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditInfoSplit", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditInfoVisible {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditInfoVisible", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelActionType {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelActionType", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelApplication {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelApplication", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelAssignment {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelAssignment", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelBeginBlockActivity {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelBeginBlockActivity", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelCancelAssignment {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelCancelAssignment", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelCancelAssignmentLine2 {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelCancelAssignmentLine2", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelCompletionMode {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelCompletionMode", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelDelayStartTime {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelDelayStartTime", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelDescription {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelDescription", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelDirectLoopHistory {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelDirectLoopHistory", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelHelpLink {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelHelpLink", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelHelpText {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelHelpText", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelHelpTextAdd {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelHelpTextAdd", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelIconSize {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelIconSize", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelIconSizeAppyAll {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelIconSizeAppyAll", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelIconSizeCustom {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelIconSizeCustom", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelIconSizeLarge {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelIconSizeLarge", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelIconSizeSmall {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelIconSizeSmall", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelInternalId {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelInternalId", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelLeadTime {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelLeadTime", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelLeadTimeInfo {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelLeadTimeInfo", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelName {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelName", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelParticipant {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelParticipant", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelPause {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelPause", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelProcess {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelProcess", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelRetrieveUsers {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelRetrieveUsers", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelSkipFirstDelay {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelSkipFirstDelay", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelSplit {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelSplit", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelSubflowRequester {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelSubflowRequester", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelSubProcessVersion {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelSubProcessVersion", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelSubProcessVersionModeAuto {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelSubProcessVersionModeAuto", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelSubProcessVersionModeAutoTooltip {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelSubProcessVersionModeAutoTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelSubProcessVersionModeNumber {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelSubProcessVersionModeNumber", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelSupport {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelSupport", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelSupportEmailFieldError {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelSupportEmailFieldError", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditLabelVisible {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditLabelVisible", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormEditParameter {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormEditParameter", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormFooterButtonCancel {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormFooterButtonCancel", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormFooterButtonClose {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormFooterButtonClose", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormFooterButtonDelete {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormFooterButtonDelete", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormFooterButtonDuplicate {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormFooterButtonDuplicate", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormFooterButtonOk {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormFooterButtonOk", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormFooterButtonSave {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormFooterButtonSave", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormFooterButtonSaveClose {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormFooterButtonSaveClose", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormHelpTitle {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormHelpTitle", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormInvalidParameters {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormInvalidParameters", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormLabelAdd {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormLabelAdd", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormLabelAutomatic {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormLabelAutomatic", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormLabelManual {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormLabelManual", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormLabelModify {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormLabelModify", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormMenuGeneralInformation {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormMenuGeneralInformation", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormMenuNextActions {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormMenuNextActions", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormMenuNotifications {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormMenuNotifications", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormMenuParameters {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormMenuParameters", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyCellHeaderCondition {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyCellHeaderCondition", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyCellHeaderEvent {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyCellHeaderEvent", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyCellHeaderRecipient {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyCellHeaderRecipient", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyCellHeaderTemplate {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyCellHeaderTemplate", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyInvalidDataEmailAddress {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyInvalidDataEmailAddress", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelActionAssignee {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelActionAssignee", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelActionInitiator {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelActionInitiator", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelAdditional {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelAdditional", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelAssign {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelAssign", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelAssignCancelled {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelAssignCancelled", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelAutomatic {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelAutomatic", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelDataContent {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelDataContent", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelDataEmailAddress {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelDataEmailAddress", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelDefault {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelDefault", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelEmailAddress {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelEmailAddress", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelEmailAddressCarriageReturn {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelEmailAddressCarriageReturn", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelEmailAddressError {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelEmailAddressError", resourceCulture);
            }
        }
        
        internal static string ProcessWorkflowFormNotifyLabelEmailAddressInputInstructions {
            get {
                return ResourceManager.GetString("ProcessWorkflowFormNotifyLabelEmailAddressInputInstructions", resourceCulture);
            }
        }
    }
}
