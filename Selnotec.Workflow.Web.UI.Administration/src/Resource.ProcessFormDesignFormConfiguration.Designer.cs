namespace Selnotec.Workflow.Web.UI.Administration {
    using System.Resources;

    internal partial class Resource {
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageWidth {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageWidth", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterrImageRepeat {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterrImageRepeat", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterWidth {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterWidth", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeader {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeader", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderHeight {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderHeight", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageAlignment {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageAlignment", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageAlignmentOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageAlignmentOptionEmpty" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageAlignmentOptionLeft {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageAlignmentOptionLeft", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageAlignmentOptionNone {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageAlignmentOptionNone" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageAlignmentOptionRight {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageAlignmentOptionRight" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageHeight {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageHeight", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeat {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeat", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeatOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeatOptionEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeatOptionNoRepeat {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeatOptionNoRepeat" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeatOptionRepeat {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeatOptionRepeat", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeatOptionRepeatX {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeatOptionRepeatX" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeatOptionRepeatY {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageRepeatOptionRepeatY" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageUrl {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageUrl", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderImageWidth {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderImageWidth", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormHeaderWidth {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormHeaderWidth", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormLabels {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormLabels", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormLabelsAlignment {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormLabelsAlignment", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormLabelsAlignmentOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormLabelsAlignmentOptionEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormLabelsAlignmentOptionLeft {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormLabelsAlignmentOptionLeft", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormLabelsAlignmentOptionRight {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormLabelsAlignmentOptionRight", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormLabelsAlignmentOptionTop {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormLabelsAlignmentOptionTop", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormLabelsWidth {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormLabelsWidth", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormLabelsWidthApplyAll {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormLabelsWidthApplyAll", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormSections {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormSections", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormSectionsWidth {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormSectionsWidth", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormSectionsWidthAutoAdjust {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormSectionsWidthAutoAdjust", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormSectionsWidthRecommended {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormSectionsWidthRecommended", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormSecurity {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormSecurity", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormSecurityXmlSignatureEnable {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormSecurityXmlSignatureEnable", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavaScriptFormConfigurationFormWebForms {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavaScriptFormConfigurationFormWebForms", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormWebReferencesIncludeJQuery {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormWebReferencesIncludeJQuery", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormWebReferencesIncludeJQueryV1102 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormWebReferencesIncludeJQueryV1102" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormWebReferencesIncludeJQueryV172 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormWebReferencesIncludeJQueryV172" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormWebReferencesIncludeJQueryV351 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormWebReferencesIncludeJQueryV351" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationOther {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationOther", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationOtherConfirmQuickDelete {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationOtherConfirmQuickDelete", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabGeneral {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabGeneral", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrAddText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrAddText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrButtonText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrButtonText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrCancelText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrCancelText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrChkBoxText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrChkBoxText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrCompareErrMsg {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrCompareErrMsg", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrCustomErrMsg {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrCustomErrMsg", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrDeleteText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrDeleteText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrEditText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrEditText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrEmptyErrMsg {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrEmptyErrMsg", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrExtensionErrMsg {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrExtensionErrMsg", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrFooterText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrFooterText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrHeaderText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrHeaderText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrOptionText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrOptionText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrOverwriteText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrOverwriteText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrRangeErrMsg {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrRangeErrMsg", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrRdoBtnText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrRdoBtnText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrRegexErrMsg {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrRegexErrMsg", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrSizeErrMsg {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrSizeErrMsg", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrUpdateText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationAttrUpdateText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationClearTranslationConfirmation {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationClearTranslationConfir" +
                        "mation", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationClearTranslationTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationClearTranslationTitle" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationLanguageOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationLanguageOptionEmpty" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationObject {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationObject", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationObjectFormFooter {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationObjectFormFooter", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationObjectFormHeader {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationObjectFormHeader", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslations {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslations", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationSaveAsDraftBtn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationSaveAsDraftBtn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationSaveAsDraftBtnCaption {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationSaveAsDraftBtnCaption" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationsLegend {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationsLegend", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationSubmitBtn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationSubmitBtn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationSubmitBtnCaption {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationSubmitBtnCaption", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabTranslationType {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabTranslationType", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTabWebReferences {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTabWebReferences", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsButtonClose {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsButtonClose", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsMessageConfirmToolDeletion1 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsMessageConfirmToolDeletion1", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsMessageConfirmToolDeletion2 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsMessageConfirmToolDeletion2", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsMessageConfirmToolRename1 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsMessageConfirmToolRename1", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsMessageConfirmToolRename2 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsMessageConfirmToolRename2", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsMessageInvalidCharactersInName {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsMessageInvalidCharactersInName", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsMessageNameNotUnique1 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsMessageNameNotUnique1", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsMessageNameNotUnique2 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsMessageNameNotUnique2", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsMessageNameRequired {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsMessageNameRequired", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsMessageToolContentIsEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsMessageToolContentIsEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsTabFieldsTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsTabFieldsTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsTableButtonCancel {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsTableButtonCancel", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsTableButtonDelete {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsTableButtonDelete", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsTableButtonEdit {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsTableButtonEdit", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsTableButtonUpdate {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsTableButtonUpdate", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsTableColumnName {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsTableColumnName", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsTabSectionsTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsTabSectionsTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptManageToolsTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptManageToolsTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptMessageDeactivateCurrentPropertyEditing {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptMessageDeactivateCurrentPropertyEditing", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptMessageFieldIdNotUnique {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptMessageFieldIdNotUnique", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptMessageFormBodyMissing {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptMessageFormBodyMissing", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptMessageFormSectionMissing {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptMessageFormSectionMissing", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyBehaviourGridviewColumnNumber {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyBehaviourGridviewColumnNumber", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyBehaviourGridviewColumnTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyBehaviourGridviewColumnTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyBehaviourHiddenButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyBehaviourHiddenButton", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyBehaviourHiddenButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyBehaviourHiddenButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyBehaviourReadOnlyButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyBehaviourReadOnlyButton", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyBehaviourReadOnlyButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyBehaviourReadOnlyButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyBehaviourRequiredButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyBehaviourRequiredButton", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyBehaviourRequiredButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyBehaviourRequiredButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingButtonDataIn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingButtonDataIn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingButtonDataOut {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingButtonDataOut", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingButtonMacroIn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingButtonMacroIn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingButtonTextIn {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingButtonTextIn", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingRetrieveValueButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingRetrieveValueButton", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingRetrieveValueButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingRetrieveValueButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingSendValueButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingSendValueButton", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingSendValueButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingSendValueButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputLabel {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputLabel", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputLabelEvalAs {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputLabelEvalA" +
                        "s", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputLabelScriptingEnable {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputLabelScrip" +
                        "tingEnable", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputOptionEmpt" +
                        "y", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputOptionJavaScript {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputOptionJava" +
                        "Script", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputOptionVBScript {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueDataInputOptionVBSc" +
                        "ript", resourceCulture);
            }
        }
    }
}
