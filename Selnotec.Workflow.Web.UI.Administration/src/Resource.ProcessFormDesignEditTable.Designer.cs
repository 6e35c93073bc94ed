namespace Selnotec.Workflow.Web.UI.Administration {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resource {
        
        internal static string ProcessFormDesignJavascriptEditTableTabItemsColumnHeaderChecked {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabItemsColumnHeaderChecked", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabItemsColumnHeaderSelected {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabItemsColumnHeaderSelected", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabItemsColumnHeaderText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabItemsColumnHeaderText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabItemsColumnHeaderValue {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabItemsColumnHeaderValue", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabItemsDeleteButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabItemsDeleteButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabItemsNewItem {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabItemsNewItem", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabSelectItems {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabSelectItems", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidation {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidation", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationBehaviorFieldTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationBehaviorFieldTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationBehaviorMaxLength {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationBehaviorMaxLength", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationBehaviorMaxLengthTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationBehaviorMaxLengthTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationBehaviorMaxLengthValidationMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationBehaviorMaxLengthValidationMessage" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationBehaviorSectionTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationBehaviorSectionTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareControlToCompare {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareControlToCompare", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareControlToCompareOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareControlToCompareOptionEmpty" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareControlToCompareTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareControlToCompareTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareErrorMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareErrorMessage", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareErrorMessageTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareErrorMessageTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperandCategoryFields {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperandCategoryFields", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperandCategoryPageProperties {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperandCategoryPageProperties" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperator {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperator", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionEqual {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionEqual", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionGreaterThan {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionGreaterThan", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionGreaterThanEqual {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionGreaterThanEqua" +
                        "l", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionLessThan {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionLessThan", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionLessThanEqual {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionLessThanEqual" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionNotEqual {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorOptionNotEqual", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOperatorTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareOr {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareOr", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareValueToCompare {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareValueToCompare", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCompareValueToCompareTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCompareValueToCompareTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldHiddenConditionTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldHiddenConditionTooltip" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldHiddenEnabled {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldHiddenEnabled", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldHiddenEnabledTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldHiddenEnabledTooltip" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldReadonlyConditionTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldReadonlyConditionTooltip" +
                        "", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldReadonlyEnabled {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldReadonlyEnabled", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldReadonlyEnabledTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldReadonlyEnabledToolti" +
                        "p", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldRequiredConditionTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldRequiredConditionToolt" +
                        "ip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldRequiredEnabled {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldRequiredEnabled", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldRequiredEnabledTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsFieldRequiredEnabledToolti" +
                        "p", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsOperatorOptionAnd {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsOperatorOptionAnd", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsOperatorOptionNot {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsOperatorOptionNot", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsOperatorOptionOr {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsOperatorOptionOr", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionHiddenConditionTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionHiddenConditionTool" +
                        "tip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionHiddenEnabled {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionHiddenEnabled", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionHiddenEnabledTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionHiddenEnabledToolti" +
                        "p", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionReadonlyConditionTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionReadonlyConditionToo" +
                        "ltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionReadonlyEnabled {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionReadonlyEnabled", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionReadonlyEnabledTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionReadonlyEnabledTool" +
                        "tip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionRequiredConditionTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionRequiredConditionTo" +
                        "oltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionRequiredEnabled {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionRequiredEnabled", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionRequiredEnabledTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationConditionsSectionRequiredEnabledTool" +
                        "tip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCustomErrorMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCustomErrorMessage", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCustomErrorMessageTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCustomErrorMessageTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCustomOnServerValidate {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCustomOnServerValidate", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCustomOnServerValidateTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCustomOnServerValidateTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCustomTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCustomTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCustomValidateEmptyText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCustomValidateEmptyText", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationCustomValidateEmptyTextTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationCustomValidateEmptyTextTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRangeErrorMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRangeErrorMessage", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRangeErrorMessageTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRangeErrorMessageTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRangeMaxValue {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRangeMaxValue", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRangeMaxValueTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRangeMaxValueTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRangeMinValue {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRangeMinValue", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRangeMinValueTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRangeMinValueTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRangeTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRangeTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpErrorMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpErrorMessage", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpErrorMessageTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpErrorMessageTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionAE {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionAE", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionCaPostalCode {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionCaPostalCode", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionCaSIN {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionCaSIN", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionDateDDMMYYYY {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionDateDDMMYYYY", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionDateMMDDYYYY {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionDateMMDDYYYY", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionDateYYYYMMDD {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionDateYYYYMMDD", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionDecimal {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionDecimal", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionDollar {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionDollar", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionEmailAddress {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionEmailAddress", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionFrINSEECode {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionFrINSEECode", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionFrPhoneNumber {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionFrPhoneNumber", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionFrPostalCode {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionFrPostalCode", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionInternetURL {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionInternetURL", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionMC {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionMC", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionPercentage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionPercentage", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionTime", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionUsCaPhoneNumber {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionUsCaPhoneNumber", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionUsSSN {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionUsSSN", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionUsZipCode {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionUsZipCode", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionVisa {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpOptionVisa", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpTitle", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpValidationExpression {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpValidationExpression", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableTabValidationRegExpValidationExpressionTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabValidationRegExpValidationExpressionTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEditTableUpdateButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableUpdateButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptEnterATextHere {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptEnterATextHere", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptExpandButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptExpandButtonTooltip", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationAlertUnsavedData {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationAlertUnsavedData", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationButtonCancel {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationButtonCancel", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationButtonOk {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationButtonOk", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationEnableAjax {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationEnableAjax", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavaScriptFormConfigurationEnableServerSideCodeEditing {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavaScriptFormConfigurationEnableServerSideCodeEditing", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormButtons {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormButtons", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormButtonsSaveAsDraft {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormButtonsSaveAsDraft", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormButtonsSaveAsDraftEnable {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormButtonsSaveAsDraftEnable", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormButtonsSubmit {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormButtonsSubmit", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooter {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooter", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterHeight {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterHeight", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageAlignment {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageAlignment", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageAlignmentOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageAlignmentOptionEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageAlignmentOptionLeft {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageAlignmentOptionLeft", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageAlignmentOptionNone {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageAlignmentOptionNone", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageAlignmentOptionRight {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageAlignmentOptionRight", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageHeight {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageHeight", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageRepeatOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageRepeatOptionEmpty", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageRepeatOptionNoRepeat {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageRepeatOptionNoRepeat", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageRepeatOptionRepeat {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageRepeatOptionRepeat", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageRepeatOptionRepeatX {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageRepeatOptionRepeatX", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageRepeatOptionRepeatY {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageRepeatOptionRepeatY", resourceCulture);
            }
        }
        
        internal static string ProcessFormDesignJavascriptFormConfigurationFormFooterImageUrl {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptFormConfigurationFormFooterImageUrl", resourceCulture);
            }
        }
    }
}
