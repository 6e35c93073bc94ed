namespace Selnotec.Workflow.Web.UI.Administration {
    internal partial class Resource {
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionNotIn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionNotIn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsDataTextColumn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsDataTextColumn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsDataValueColumn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsDataValueColumn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsDefaultValue {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsDefaultValue", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsDefaultValue1 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsDefaultValue1", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsDefaultValue2 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsDefaultValue2", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsFilter {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsFilter", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsFilterColumn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsFilterColumn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsName {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsName", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsNameEmptyOption {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsNameEmptyOption", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsSortColumn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsSortColumn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsSortOrder {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsSortOrder", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsSortOrderAscending {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsSortOrderAscending", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsSortOrderDescending {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsSortOrderDescending", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsValueField {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsValueField", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsValueField1 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsValueField1", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsValueField2 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsValueField2", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindName {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindName", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindNone {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindNone", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindParameter {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindParameter", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindParameterControlId {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindParameterControlId", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindParameterControlIdOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindParameterControlIdOptionEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindParameterDefaultValue {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindParameterDefaultValue", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindParameterName {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindParameterName", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindParameterType {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindParameterType", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindParameterTypeOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindParameterTypeOptionEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindProviderName {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindProviderName", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindProviderNameOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindProviderNameOptionEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindSelectCommand {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindSelectCommand", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindSps {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindSps", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindSpsDataList {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindSpsDataList", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindSpsDataListTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindSpsDataListTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindSpsTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindSpsTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindString {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindString", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindUrl {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindUrl", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindXml {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindXml", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindXmlTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindXmlTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindXPath {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindXPath", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabDatabindXslTransformFile {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindXslTransformFile", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehavior {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehavior", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorAddText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorAddText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorAllowedExtensions {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorAllowedExtensions", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorAllowedExtensionsTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorAllowedExtensionsTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorButtonsLabelsTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorButtonsLabelsTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorCancelText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorCancelText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorControlButtonsStyle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorControlButtonsStyle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorControlButtonsStyleButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorControlButtonsStyleButton", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorControlButtonsStyleLinkButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorControlButtonsStyleLinkButton", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorDeleteText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorDeleteText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorDisplayMode {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorDisplayMode", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorDisplayModeOptionDisplay {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorDisplayModeOptionDisplay", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorDisplayModeOptionEdit {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorDisplayModeOptionEdit", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorDisplayModeTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorDisplayModeTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorDownloadLink {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorDownloadLink", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorEmbedImagePreview {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorEmbedImagePreview", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorEmbedImagePreviewEmbedded {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorEmbedImagePreviewEmbedded", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorEmbedImagePreviewLink {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorEmbedImagePreviewLink", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorEmptyFileErrorMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorEmptyFileErrorMessage", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorEmptyFileErrorMessageTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorEmptyFileErrorMessageTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorEnableAutoPostback {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorEnableAutoPostback", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorExtensionRestrictionErrorMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorExtensionRestrictionErrorMessage", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorExtensionRestrictionErrorMessageTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorExtensionRestrictionErrorMessageTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorFileSizeLimit {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorFileSizeLimit", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorFileSizeLimitTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorFileSizeLimitTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorFileSizeLimitValidationMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorFileSizeLimitValidationMessage", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorForbiddenExtensions {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorForbiddenExtensions", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorForbiddenExtensionsTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorForbiddenExtensionsTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewHeight {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewHeight", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewPosition {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewPosition", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewPositionBottom {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewPositionBottom", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewPositionTop {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewPositionTop", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewWidth {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorImagePreviewWidth", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorOverwriteText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorOverwriteText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorRestrictionsTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorRestrictionsTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorShowFileSize {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorShowFileSize", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorShowImagePreview {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorShowImagePreview", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorSizeRestrictionErrorMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorSizeRestrictionErrorMessage", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorSizeRestrictionErrorMessageTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorSizeRestrictionErrorMessageTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorUpdateText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorUpdateText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorWorkflowFileUpload {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorWorkflowFileUpload", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorWorkflowFileUploadTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorWorkflowFileUploadTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorWorkflowFileUploadTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorWorkflowFileUploadTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabFileBehaviorWorkflowFileUploadTooltipAjaxEnabled {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabFileBehaviorWorkflowFileUploadTooltipAjaxEnabled", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewAppearance {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewAppearance", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewAppearanceCancelText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewAppearanceCancelText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewAppearanceDeleteText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewAppearanceDeleteText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewAppearanceEditText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewAppearanceEditText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewAppearanceShowDeleteButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewAppearanceShowDeleteButton", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewAppearanceShowEditButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewAppearanceShowEditButton", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewAppearanceShowFooter {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewAppearanceShowFooter", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewAppearanceShowHeader {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewAppearanceShowHeader", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewAppearanceUpdateText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewAppearanceUpdateText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumns {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumns", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsAddButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsAddButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsColumnHeaderFieldType {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsColumnHeaderFieldType", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsColumnHeaderFooterText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsColumnHeaderFooterText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsColumnHeaderHeaderText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsColumnHeaderHeaderText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsDeleteButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsDeleteButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsFieldTypeDropDownListBox {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsFieldTypeDropDownListBox", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsFieldTypeLabel {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsFieldTypeLabel", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsFieldTypeListBox {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsFieldTypeListBox", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsFieldTypeTextArea {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsFieldTypeTextArea", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsFieldTypeTextBox {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsFieldTypeTextBox", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsNewColumn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsNewColumn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabGridviewColumnsSelectAnItem {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabGridviewColumnsSelectAnItem", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabHyperlink {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabHyperlink", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabHyperlinkBehaviourText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabHyperlinkBehaviourText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabHyperlinkBehaviourTextTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabHyperlinkBehaviourTextTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabHyperlinkBehaviourUrl {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabHyperlinkBehaviourUrl", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabHyperlinkBehaviourUrlTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabHyperlinkBehaviourUrlTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabImage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabImage", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabImageAlt {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabImageAlt", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabImageAltTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabImageAltTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabImageSrc {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabImageSrc", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabImageSrcTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabImageSrcTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabInputButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabInputButton", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabInputButtonValue {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabInputButtonValue", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabInputButtonValueTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabInputButtonValueTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabInputItems {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabInputItems", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabItemsAddButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabItemsAddButtonTooltip", resourceCulture);
            }
        }
    }
}
