namespace Selnotec.Workflow.Web.UI.Administration {
    internal partial class Resource {
        
        internal static string ProcessCategoryFormMainPanelTitle {
            get {
                return ResourceManager.GetString("ProcessCategoryFormMainPanelTitle", resourceCulture);
            }
        }
        
        internal static string ProcessCategoryMainPanelAdd {
            get {
                return ResourceManager.GetString("ProcessCategoryMainPanelAdd", resourceCulture);
            }
        }
        
        internal static string ProcessCategorySelectFooterButtonSave {
            get {
                return ResourceManager.GetString("ProcessCategorySelectFooterButtonSave", resourceCulture);
            }
        }
        
        internal static string ProcessCategorySelectMainPanelAdd {
            get {
                return ResourceManager.GetString("ProcessCategorySelectMainPanelAdd", resourceCulture);
            }
        }
        
        internal static string ProcessCategorySelectMainPanelTitle {
            get {
                return ResourceManager.GetString("ProcessCategorySelectMainPanelTitle", resourceCulture);
            }
        }
        
        internal static string ProcessCategorySelectPageTitle {
            get {
                return ResourceManager.GetString("ProcessCategorySelectPageTitle", resourceCulture);
            }
        }
        
        internal static string ProcessDataEditorAutoCompleteAttachmentData {
            get {
                return ResourceManager.GetString("ProcessDataEditorAutoCompleteAttachmentData", resourceCulture);
            }
        }
        
        internal static string ProcessDataEditorAutoCompleteDescriptionData {
            get {
                return ResourceManager.GetString("ProcessDataEditorAutoCompleteDescriptionData", resourceCulture);
            }
        }
        
        internal static string ProcessDataEditorAutoCompleteLaunchActionLinkData {
            get {
                return ResourceManager.GetString("ProcessDataEditorAutoCompleteLaunchActionLinkData", resourceCulture);
            }
        }
        
        internal static string ProcessDataEditorAutoCompleteMetaData {
            get {
                return ResourceManager.GetString("ProcessDataEditorAutoCompleteMetaData", resourceCulture);
            }
        }
        
        internal static string ProcessDataEditorAutoCompleteValueData {
            get {
                return ResourceManager.GetString("ProcessDataEditorAutoCompleteValueData", resourceCulture);
            }
        }
        
        internal static string ProcessDataEditorAutoCompleteViewActionLinkData {
            get {
                return ResourceManager.GetString("ProcessDataEditorAutoCompleteViewActionLinkData", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormAlertDescriptionNull {
            get {
                return ResourceManager.GetString("ProcessDataFormAlertDescriptionNull", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormAlertDescriptionSpace {
            get {
                return ResourceManager.GetString("ProcessDataFormAlertDescriptionSpace", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormAlertNameNull {
            get {
                return ResourceManager.GetString("ProcessDataFormAlertNameNull", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormAlertNameSpace {
            get {
                return ResourceManager.GetString("ProcessDataFormAlertNameSpace", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormAlertSizeInteger {
            get {
                return ResourceManager.GetString("ProcessDataFormAlertSizeInteger", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormAlertSizeNull {
            get {
                return ResourceManager.GetString("ProcessDataFormAlertSizeNull", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormButtonClose {
            get {
                return ResourceManager.GetString("ProcessDataFormButtonClose", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormButtonDelete {
            get {
                return ResourceManager.GetString("ProcessDataFormButtonDelete", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormButtonSave {
            get {
                return ResourceManager.GetString("ProcessDataFormButtonSave", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormButtonSaveClose {
            get {
                return ResourceManager.GetString("ProcessDataFormButtonSaveClose", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormConfirmFileDeletion {
            get {
                return ResourceManager.GetString("ProcessDataFormConfirmFileDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabel24HourFormat {
            get {
                return ResourceManager.GetString("ProcessDataFormLabel24HourFormat", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelBrowse {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelBrowse", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelCulture {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelCulture", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelCultureUser {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelCultureUser", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelCustom {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelCustom", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDataType {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDataType", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDefaultFile {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDefaultFile", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDefaultValue {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDefaultValue", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDescription {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDescription", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDirection {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDirection", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDirectionIn {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDirectionIn", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDirectionInOut {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDirectionInOut", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDirectionInOutText {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDirectionInOutText", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDirectionInText {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDirectionInText", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDirectionNo {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDirectionNo", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDirectionOut {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDirectionOut", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelDirectionOutText {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelDirectionOutText", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFileCreateToolTip {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFileCreateToolTip", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFileDeleteToolTip {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFileDeleteToolTip", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFileEditToolTip {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFileEditToolTip", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFileViewToolTip {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFileViewToolTip", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormat {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormat", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatCurrency {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatCurrency", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatCustom {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatCustom", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatDecimal {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatDecimal", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatFixedPoint {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatFixedPoint", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatFullDateLongTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatFullDateLongTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatFullDateShortTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatFullDateShortTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatGeneral {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatGeneral", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatGeneralDateLongTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatGeneralDateLongTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatGeneralDateShortTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatGeneralDateShortTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatHexadecimal {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatHexadecimal", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatLongDate {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatLongDate", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatLongTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatLongTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatMonthDay {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatMonthDay", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatNumber {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatNumber", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatPercent {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatPercent", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatRFC1123DateTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatRFC1123DateTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatRoundTrip {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatRoundTrip", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatRoundTripDateTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatRoundTripDateTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatScientific {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatScientific", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatShortDate {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatShortDate", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatShortTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatShortTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatSortableDateTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatSortableDateTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatUniversalFullDateTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatUniversalFullDateTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatUniversalSortableDateTime {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatUniversalSortableDateTime", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelFormatYearMonth {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelFormatYearMonth", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelName {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelName", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelNewFile {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelNewFile", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelNo {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelNo", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelNoFileFound {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelNoFileFound", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelNoValueFound {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelNoValueFound", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelPrecision {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelPrecision", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelReadOnly {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelReadOnly", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelReadOnlyText {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelReadOnlyText", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelSecurity {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelSecurity", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelSecurityAll {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelSecurityAll", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelSecurityNone {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelSecurityNone", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelTextEditToolTip {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelTextEditToolTip", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelTextViewToolTip {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelTextViewToolTip", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelTimeZone {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelTimeZone", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelTimeZoneUser {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelTimeZoneUser", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelVisibility {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelVisibility", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelVisiHome {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelVisiHome", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelVisiList {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelVisiList", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelVisiSearch {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelVisiSearch", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelVisiShow {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelVisiShow", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelVisiWidth {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelVisiWidth", resourceCulture);
            }
        }
        
        internal static string ProcessDataFormLabelYes {
            get {
                return ResourceManager.GetString("ProcessDataFormLabelYes", resourceCulture);
            }
        }
        
        internal static string ProcessDataHeaderExtraTitle {
            get {
                return ResourceManager.GetString("ProcessDataHeaderExtraTitle", resourceCulture);
            }
        }
        
        internal static string ProcessDataHeaderTitleFormAdd {
            get {
                return ResourceManager.GetString("ProcessDataHeaderTitleFormAdd", resourceCulture);
            }
        }
        
        internal static string ProcessDataHeaderTitleFormEdit {
            get {
                return ResourceManager.GetString("ProcessDataHeaderTitleFormEdit", resourceCulture);
            }
        }
        
        internal static string ProcessDataHeaderTitleInfos {
            get {
                return ResourceManager.GetString("ProcessDataHeaderTitleInfos", resourceCulture);
            }
        }
        
        internal static string ProcessDataListBodyCellHeaderDatatypeDescription {
            get {
                return ResourceManager.GetString("ProcessDataListBodyCellHeaderDatatypeDescription", resourceCulture);
            }
        }
        
        internal static string ProcessDataListBodyCellHeaderDescription {
            get {
                return ResourceManager.GetString("ProcessDataListBodyCellHeaderDescription", resourceCulture);
            }
        }
        
        internal static string ProcessDataListBodyCellHeaderDirection {
            get {
                return ResourceManager.GetString("ProcessDataListBodyCellHeaderDirection", resourceCulture);
            }
        }
        
        internal static string ProcessDataListBodyCellHeaderDispOrder {
            get {
                return ResourceManager.GetString("ProcessDataListBodyCellHeaderDispOrder", resourceCulture);
            }
        }
        
        internal static string ProcessDataListBodyCellHeaderName {
            get {
                return ResourceManager.GetString("ProcessDataListBodyCellHeaderName", resourceCulture);
            }
        }
        
        internal static string ProcessDataListBodyDirectionNull {
            get {
                return ResourceManager.GetString("ProcessDataListBodyDirectionNull", resourceCulture);
            }
        }
        
        internal static string ProcessDataListHeaderAdd {
            get {
                return ResourceManager.GetString("ProcessDataListHeaderAdd", resourceCulture);
            }
        }
        
        internal static string ProcessDataListHeaderAjaxErrorMessage {
            get {
                return ResourceManager.GetString("ProcessDataListHeaderAjaxErrorMessage", resourceCulture);
            }
        }
        
        internal static string ProcessDataListHeaderAjaxUpdateInProgress {
            get {
                return ResourceManager.GetString("ProcessDataListHeaderAjaxUpdateInProgress", resourceCulture);
            }
        }
        
        internal static string ProcessDataListHeaderDelete {
            get {
                return ResourceManager.GetString("ProcessDataListHeaderDelete", resourceCulture);
            }
        }
        
        internal static string ProcessDataListHeaderProcessDataFound_0 {
            get {
                return ResourceManager.GetString("ProcessDataListHeaderProcessDataFound_0", resourceCulture);
            }
        }
        
        internal static string ProcessDataListHeaderProcessDataFound_1 {
            get {
                return ResourceManager.GetString("ProcessDataListHeaderProcessDataFound_1", resourceCulture);
            }
        }
        
        internal static string ProcessDataListHeaderProcessDataFound_N {
            get {
                return ResourceManager.GetString("ProcessDataListHeaderProcessDataFound_N", resourceCulture);
            }
        }
        
        internal static string ProcessDataMenuRefreshDataList {
            get {
                return ResourceManager.GetString("ProcessDataMenuRefreshDataList", resourceCulture);
            }
        }
        
        internal static string ProcessDataPageTitle {
            get {
                return ResourceManager.GetString("ProcessDataPageTitle", resourceCulture);
            }
        }
        
        internal static string ProcessDataParticipantSelectFooterButtonClose {
            get {
                return ResourceManager.GetString("ProcessDataParticipantSelectFooterButtonClose", resourceCulture);
            }
        }
        
        internal static string ProcessDataParticipantSelectFooterButtonSave {
            get {
                return ResourceManager.GetString("ProcessDataParticipantSelectFooterButtonSave", resourceCulture);
            }
        }
        
        internal static string ProcessDataParticipantSelectHeaderTitle {
            get {
                return ResourceManager.GetString("ProcessDataParticipantSelectHeaderTitle", resourceCulture);
            }
        }
        
        internal static string ProcessDataParticipantSelectMainPanelBodyFormAvailable {
            get {
                return ResourceManager.GetString("ProcessDataParticipantSelectMainPanelBodyFormAvailable", resourceCulture);
            }
        }
        
        internal static string ProcessDataParticipantSelectMainPanelBodyFormSelected {
            get {
                return ResourceManager.GetString("ProcessDataParticipantSelectMainPanelBodyFormSelected", resourceCulture);
            }
        }
        
        internal static string ProcessDataParticipantSelectMainPanelTitle {
            get {
                return ResourceManager.GetString("ProcessDataParticipantSelectMainPanelTitle", resourceCulture);
            }
        }
        
        internal static string ProcessDataParticipantSelectPageTitle {
            get {
                return ResourceManager.GetString("ProcessDataParticipantSelectPageTitle", resourceCulture);
            }
        }
        
        internal static string ProcessDataPdfSaveErrorCantAddFields {
            get {
                return ResourceManager.GetString("ProcessDataPdfSaveErrorCantAddFields", resourceCulture);
            }
        }
        
        internal static string ProcessDataPdfSelectAlertParameter {
            get {
                return ResourceManager.GetString("ProcessDataPdfSelectAlertParameter", resourceCulture);
            }
        }
        
        internal static string ProcessDataPdfSelectFooterButtonCancel {
            get {
                return ResourceManager.GetString("ProcessDataPdfSelectFooterButtonCancel", resourceCulture);
            }
        }
        
        internal static string ProcessDataPdfSelectFooterButtonOk {
            get {
                return ResourceManager.GetString("ProcessDataPdfSelectFooterButtonOk", resourceCulture);
            }
        }
        
        internal static string ProcessDataPdfSelectFormFields {
            get {
                return ResourceManager.GetString("ProcessDataPdfSelectFormFields", resourceCulture);
            }
        }
        
        internal static string ProcessDataPdfSelectHeaderTitle {
            get {
                return ResourceManager.GetString("ProcessDataPdfSelectHeaderTitle", resourceCulture);
            }
        }
        
        internal static string ProcessDataPdfSelectMainPanelTitle {
            get {
                return ResourceManager.GetString("ProcessDataPdfSelectMainPanelTitle", resourceCulture);
            }
        }
        
        internal static string ProcessDataPdfSelectPageTitle {
            get {
                return ResourceManager.GetString("ProcessDataPdfSelectPageTitle", resourceCulture);
            }
        }
        
        internal static string ProcessDataSetPriorityAlert {
            get {
                return ResourceManager.GetString("ProcessDataSetPriorityAlert", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorFileNameLengthExceeds {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorFileNameLengthExceeds", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorInvalidCharactersInFileName {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorInvalidCharactersInFileName", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorLabelFileName {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorLabelFileName", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorLabelFileType {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorLabelFileType", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorLabelSyntaxHighlighting {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorLabelSyntaxHighlighting", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorLabelSyntaxJavaScript {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorLabelSyntaxJavaScript", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorLabelSyntaxNone {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorLabelSyntaxNone", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorLabelSyntaxVBScript {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorLabelSyntaxVBScript", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorTextLengthExceeds {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorTextLengthExceeds", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorTitleCreateFile {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorTitleCreateFile", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorTitleEditFile {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorTitleEditFile", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorTitleEditText {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorTitleEditText", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorTitleViewFile {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorTitleViewFile", resourceCulture);
            }
        }
        
        internal static string ProcessDataTextEditorTitleViewText {
            get {
                return ResourceManager.GetString("ProcessDataTextEditorTitleViewText", resourceCulture);
            }
        }
        
        internal static string ProcessDataUserSelectWindowTitle {
            get {
                return ResourceManager.GetString("ProcessDataUserSelectWindowTitle", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionButtonDelete {
            get {
                return ResourceManager.GetString("ProcessDefinitionButtonDelete", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionButtonDeleteRequests {
            get {
                return ResourceManager.GetString("ProcessDefinitionButtonDeleteRequests", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionButtonDuplicate {
            get {
                return ResourceManager.GetString("ProcessDefinitionButtonDuplicate", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionButtonExport {
            get {
                return ResourceManager.GetString("ProcessDefinitionButtonExport", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionButtonImport {
            get {
                return ResourceManager.GetString("ProcessDefinitionButtonImport", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionButtonMove {
            get {
                return ResourceManager.GetString("ProcessDefinitionButtonMove", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionButtonNewVersion {
            get {
                return ResourceManager.GetString("ProcessDefinitionButtonNewVersion", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionButtonSave {
            get {
                return ResourceManager.GetString("ProcessDefinitionButtonSave", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionConfirmCreateProcessNewVersionFromXPDL {
            get {
                return ResourceManager.GetString("ProcessDefinitionConfirmCreateProcessNewVersionFromXPDL", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionConfirmExportFilesAssociatedToFileTypeData {
            get {
                return ResourceManager.GetString("ProcessDefinitionConfirmExportFilesAssociatedToFileTypeData", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionConfirmProcessActivation {
            get {
                return ResourceManager.GetString("ProcessDefinitionConfirmProcessActivation", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionConfirmProcessDeletion {
            get {
                return ResourceManager.GetString("ProcessDefinitionConfirmProcessDeletion", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionConfirmProcessDeletionAssociatedRequests {
            get {
                return ResourceManager.GetString("ProcessDefinitionConfirmProcessDeletionAssociatedRequests", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionConfirmReplaceCurrentProcessByXPDL {
            get {
                return ResourceManager.GetString("ProcessDefinitionConfirmReplaceCurrentProcessByXPDL", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyAccessLevelField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyAccessLevelField", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyAccessLevelSelectApiField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyAccessLevelSelectApiField", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyAccessLevelSelectDefaultField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyAccessLevelSelectDefaultField", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyAccessLevelSelectDefaultFieldNone {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyAccessLevelSelectDefaultFieldNone", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyAccessLevelSelectPrivateField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyAccessLevelSelectPrivateField", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyAccessLevelSelectPublicField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyAccessLevelSelectPublicField", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyArchiveField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyArchiveField", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyArchiveField2 {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyArchiveField2", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyBuiltInFormField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyBuiltInFormField", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyBuiltInFormFieldText {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyBuiltInFormFieldText", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyCategoryField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyCategoryField", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyCategoryFieldAddLink {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyCategoryFieldAddLink", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyDescriptionField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyDescriptionField", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyFolderField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyFolderField", resourceCulture);
            }
        }
        
        internal static string ProcessDefinitionFormBodyHelpLinkField {
            get {
                return ResourceManager.GetString("ProcessDefinitionFormBodyHelpLinkField", resourceCulture);
            }
        }
    }
}
