namespace Selnotec.Workflow.Web.UI.Administration {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resource {

        /// <summary>
        ///   Looks up a localized string similar to Following activity(-ies) in the submap does not have an end activity: .
        /// </summary>
        internal static string ProcessReportPageErrorNoFollowing {
            get {
                // The key string must match the resource entry name exactly, including case.
                // ResourceManager.GetString returns null for an unknown key rather than throwing,
                // so a typo here shows up as a blank label, not an error. The value ends with a
                // colon and a space, so whatever follows is appended directly after it.
                return ResourceManager.GetString("ProcessReportPageErrorNoFollowing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transition(s) must begin with an activity within a block: .
        /// </summary>
        internal static string ProcessReportPageErrorNoNext {
            get {
                // Renaming this property does not rename the resource entry. Only this literal
                // decides which entry is read, so the property and the key can be changed
                // independently, and the key must stay in step with the .resx file.
                return ResourceManager.GetString("ProcessReportPageErrorNoNext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The activity within a block must end with the transition(s): .
        /// </summary>
        internal static string ProcessReportPageErrorNoRequester {
            get {
                // The lookup goes by the key string alone and ignores the text shown in the
                // summary above. The summary describes the neutral value only, and a
                // culture-specific resource file can hold different text under the same key.
                return ResourceManager.GetString("ProcessReportPageErrorNoRequester", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Submap does not have a start activity in the submap.
        /// </summary>
        internal static string ProcessReportPageErrorNoStart {
            get {
                // Each access performs a fresh lookup through ResourceManager with
                // resourceCulture. No value is cached in this property, so a change to the culture
                // used for the lookup affects the next read.
                return ResourceManager.GetString("ProcessReportPageErrorNoStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Defined.
        /// </summary>
        internal static string ProcessReportPageErrorNotDefined {
            get {
                // This entry and ProcessReportPageInformationLeadTimeNull are separate keys with
                // similar text. Translating one does not change the other.
                return ResourceManager.GetString("ProcessReportPageErrorNotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to of action:.
        /// </summary>
        internal static string ProcessReportPageErrorOfAction {
            get {
                // The value is a fragment with a trailing colon and no trailing space. Text
                // appended after it needs its own separator.
                return ResourceManager.GetString("ProcessReportPageErrorOfAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Another transition also has an otherwise condition: .
        /// </summary>
        internal static string ProcessReportPageErrorOtherwiseCondition {
            get {
                // The value ends with a colon and a space, so the name of the conflicting item can
                // be appended directly.
                return ResourceManager.GetString("ProcessReportPageErrorOtherwiseCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent process parameter is not compatible with sub process parameter mapping: .
        /// </summary>
        internal static string ProcessReportPageErrorParentProcessParamIncompatible {
            get {
                // The value ends with ": ", so the mapped parameter name can follow directly.
                return ResourceManager.GetString("ProcessReportPageErrorParentProcessParamIncompatible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent process parameter is invalid: .
        /// </summary>
        internal static string ProcessReportPageErrorParentProcessParamInvalid {
            get {
                // The value ends with ": ", so the parameter name can follow directly.
                return ResourceManager.GetString("ProcessReportPageErrorParentProcessParamInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent process parameter is required by sub process parameter mapping but not defined: .
        /// </summary>
        internal static string ProcessReportPageErrorParentProcessParamRequiredNotDefined {
            get {
                // The value ends with ": ", so the parameter name can follow directly.
                return ResourceManager.GetString("ProcessReportPageErrorParentProcessParamRequiredNotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error(s) and warning(s).
        /// </summary>
        internal static string ProcessReportPageErrorsAndWarnings {
            get {
                // This key reads an entry holding both a plural heading and "(s)" forms. No
                // count-based selection happens here.
                return ResourceManager.GetString("ProcessReportPageErrorsAndWarnings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sub process parameter direction mapping does not match with the sub process: .
        /// </summary>
        internal static string ProcessReportPageErrorSubProcessParamDirectionMismatch {
            get {
                // The value ends with ": ", so the mapping can follow directly.
                return ResourceManager.GetString("ProcessReportPageErrorSubProcessParamDirectionMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sub process parameter data type mapping does not match with the sub process (IN data type): .
        /// </summary>
        internal static string ProcessReportPageErrorSubProcessParamInDataTypeMismatch {
            get {
                // The IN and OUT variants are separate keys,
                // ProcessReportPageErrorSubProcessParamInDataTypeMismatch and
                // ProcessReportPageErrorSubProcessParamOutDataTypeMismatch. Each must be
                // translated on its own.
                return ResourceManager.GetString("ProcessReportPageErrorSubProcessParamInDataTypeMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sub process parameter mapping is invalid: .
        /// </summary>
        internal static string ProcessReportPageErrorSubProcessParamInvalid {
            get {
                // The value ends with ": ", so the mapping can follow directly.
                return ResourceManager.GetString("ProcessReportPageErrorSubProcessParamInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sub process parameter data type mapping does not match with the sub process (OUT data type): .
        /// </summary>
        internal static string ProcessReportPageErrorSubProcessParamOutDataTypeMismatch {
            get {
                // This is the OUT counterpart of
                // ProcessReportPageErrorSubProcessParamInDataTypeMismatch. Its value also ends
                // with ": ".
                return ResourceManager.GetString("ProcessReportPageErrorSubProcessParamOutDataTypeMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sub process does not have parameter mapping for this required parameter: .
        /// </summary>
        internal static string ProcessReportPageErrorSubProcessParamRequiredNotDefined {
            get {
                // The value ends with ": ", so the parameter name can follow directly.
                return ResourceManager.GetString("ProcessReportPageErrorSubProcessParamRequiredNotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The action.
        /// </summary>
        internal static string ProcessReportPageErrorTheAction {
            get {
                // The value has no trailing space or punctuation. Whatever is concatenated after
                // it must supply its own separator.
                return ResourceManager.GetString("ProcessReportPageErrorTheAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The data produced by the action .
        /// </summary>
        internal static string ProcessReportPageErrorTheData {
            get {
                // The value ends with a space, so the action name can be appended directly.
                // Trimming the resource text would join the two words.
                return ResourceManager.GetString("ProcessReportPageErrorTheData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This transition is a loop.
        /// </summary>
        internal static string ProcessReportPageErrorTheLoop {
            get {
                // This is a complete sentence with no trailing separator.
                return ResourceManager.GetString("ProcessReportPageErrorTheLoop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Required parameter .
        /// </summary>
        internal static string ProcessReportPageErrorTheRequiredParam {
            get {
                // The value ends with a space and is meant to be followed by the parameter name. A
                // translation that trims the space would join the words.
                return ResourceManager.GetString("ProcessReportPageErrorTheRequiredParam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transition includes no condition: .
        /// </summary>
        internal static string ProcessReportPageErrorTransitionWithoutCondition {
            get {
                // The value ends with ": ", so the transition can follow directly.
                return ResourceManager.GetString("ProcessReportPageErrorTransitionWithoutCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The implementation is not automatic: .
        /// </summary>
        internal static string ProcessReportPageErrorUseAutomaticApplication {
            get {
                // The value ends with ": ", so the implementation can follow directly.
                return ResourceManager.GetString("ProcessReportPageErrorUseAutomaticApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The implementation is not sub-process: .
        /// </summary>
        internal static string ProcessReportPageErrorUseSubProcess {
            get {
                // The value ends with ": ", so the implementation can follow directly.
                return ResourceManager.GetString("ProcessReportPageErrorUseSubProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This action uses sub-process, so it does not require an assignment method: .
        /// </summary>
        internal static string ProcessReportPageErrorUsingProcessAssignMethod {
            get {
                // The value ends with ": ", so the action can follow directly.
                return ResourceManager.GetString("ProcessReportPageErrorUsingProcessAssignMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This action uses automatic application, so it does not require an assignment method: .
        /// </summary>
        internal static string ProcessReportPageErrorUsingUsingAssignMethod {
            get {
                // The key is read exactly as written, doubled word included. Changing the literal
                // without changing the .resx entry makes the lookup return null.
                return ResourceManager.GetString("ProcessReportPageErrorUsingUsingAssignMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to close the report.
        /// </summary>
        internal static string ProcessReportPageHeaderClose {
            get {
                // This is tooltip text. If the key is missing, the lookup returns null and the
                // tooltip is empty.
                return ResourceManager.GetString("ProcessReportPageHeaderClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to collapse all panels.
        /// </summary>
        internal static string ProcessReportPageHeaderCollapseAll {
            get {
                // This is the counterpart of ProcessReportPageHeaderExpandAll. The two are
                // separate entries.
                return ResourceManager.GetString("ProcessReportPageHeaderCollapseAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to by.
        /// </summary>
        internal static string ProcessReportPageHeaderDescriptionBy {
            get {
                // The value is a single word used between other values, with no surrounding
                // spaces. Callers supply the spacing.
                return ResourceManager.GetString("ProcessReportPageHeaderDescriptionBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last modified.
        /// </summary>
        internal static string ProcessReportPageHeaderDescriptionModified {
            get {
                // The value is a label with no trailing separator.
                return ResourceManager.GetString("ProcessReportPageHeaderDescriptionModified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description of the process.
        /// </summary>
        internal static string ProcessReportPageHeaderDescriptionProcess {
            get {
                // This is tooltip or heading text.
                return ResourceManager.GetString("ProcessReportPageHeaderDescriptionProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to expand all panels.
        /// </summary>
        internal static string ProcessReportPageHeaderExpandAll {
            get {
                // This is the counterpart of ProcessReportPageHeaderCollapseAll.
                return ResourceManager.GetString("ProcessReportPageHeaderExpandAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to print the report.
        /// </summary>
        internal static string ProcessReportPageHeaderPrint {
            get {
                // This is tooltip text.
                return ResourceManager.GetString("ProcessReportPageHeaderPrint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to refresh the report.
        /// </summary>
        internal static string ProcessReportPageHeaderRefresh {
            get {
                // This is tooltip text.
                return ResourceManager.GetString("ProcessReportPageHeaderRefresh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to save the report as HTML file.
        /// </summary>
        internal static string ProcessReportPageHeaderSave {
            get {
                // This is tooltip text.
                return ResourceManager.GetString("ProcessReportPageHeaderSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show all information.
        /// </summary>
        internal static string ProcessReportPageHeaderShowDetailReport {
            get {
                // This is paired with ProcessReportPageHeaderShowReport as the opposite choice.
                return ResourceManager.GetString("ProcessReportPageHeaderShowDetailReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show only participants.
        /// </summary>
        internal static string ProcessReportPageHeaderShowReport {
            get {
                // This is paired with ProcessReportPageHeaderShowDetailReport as the opposite
                // choice.
                return ResourceManager.GetString("ProcessReportPageHeaderShowReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to see the process definition in standard view.
        /// </summary>
        internal static string ProcessReportPageHeaderStandardView {
            get {
                // This is tooltip text.
                return ResourceManager.GetString("ProcessReportPageHeaderStandardView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Click to see the XPDL source of the process (which conforms to WFMC specification).
        /// </summary>
        internal static string ProcessReportPageHeaderXPDLView {
            get {
                // This is tooltip text.
                return ResourceManager.GetString("ProcessReportPageHeaderXPDLView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access Level.
        /// </summary>
        internal static string ProcessReportPageInformationAccessLevel {
            get {
                // This is the label for the access level. Its values are the _API, _PRIVATE and
                // _PUBLIC entries that follow.
                return ResourceManager.GetString("ProcessReportPageInformationAccessLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application.
        /// </summary>
        internal static string ProcessReportPageInformationAccessLevel_API {
            get {
                // The key suffix is matched literally, including case and the underscore.
                return ResourceManager.GetString("ProcessReportPageInformationAccessLevel_API", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Private.
        /// </summary>
        internal static string ProcessReportPageInformationAccessLevel_PRIVATE {
            get {
                // The key suffix is matched literally, including case and the underscore.
                return ResourceManager.GetString("ProcessReportPageInformationAccessLevel_PRIVATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Public.
        /// </summary>
        internal static string ProcessReportPageInformationAccessLevel_PUBLIC {
            get {
                // The key suffix is matched literally, including case and the underscore.
                return ResourceManager.GetString("ProcessReportPageInformationAccessLevel_PUBLIC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Archive requests of this process.
        /// </summary>
        internal static string ProcessReportPageInformationArchive {
            get {
                // This is the label. The values are the ArchiveNo and ArchiveYes entries.
                return ResourceManager.GetString("ProcessReportPageInformationArchive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do not archive.
        /// </summary>
        internal static string ProcessReportPageInformationArchiveNo {
            get {
                // This is one of two values paired with ProcessReportPageInformationArchiveYes.
                return ResourceManager.GetString("ProcessReportPageInformationArchiveNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Archive.
        /// </summary>
        internal static string ProcessReportPageInformationArchiveYes {
            get {
                // This is one of two values paired with ProcessReportPageInformationArchiveNo.
                return ResourceManager.GetString("ProcessReportPageInformationArchiveYes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Begin activity within block.
        /// </summary>
        internal static string ProcessReportPageInformationBeginBlockActivity {
            get {
                // This is a label with no separator.
                return ResourceManager.GetString("ProcessReportPageInformationBeginBlockActivity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category.
        /// </summary>
        internal static string ProcessReportPageInformationCategory {
            get {
                // This is the label. ProcessReportPageInformationCategoryNull supplies the text
                // when there is no category.
                return ResourceManager.GetString("ProcessReportPageInformationCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string ProcessReportPageInformationCategoryNull {
            get {
                // This is the display text for an absent category, not a null value. Missing
                // resources still yield null from GetString.
                return ResourceManager.GetString("ProcessReportPageInformationCategoryNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Closed.
        /// </summary>
        internal static string ProcessReportPageInformationClosed {
            get {
                // This is a status value, paired with ProcessReportPageInformationRunning.
                return ResourceManager.GetString("ProcessReportPageInformationClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string ProcessReportPageInformationDescription {
            get {
                // This is a label.
                return ResourceManager.GetString("ProcessReportPageInformationDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duration workhours.
        /// </summary>
        internal static string ProcessReportPageInformationDurationWorkhour {
            get {
                // This is a label. It is separate from
                // ProcessReportPageWorkflowCellHeaderDurationWorkhour, whose text differs.
                return ResourceManager.GetString("ProcessReportPageInformationDurationWorkhour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lead time.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTime {
            get {
                // This is a label. The unit words come from the LeadTime singular and plural
                // entries that follow.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to day.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeDay {
            get {
                // This is the singular unit, paired with ProcessReportPageInformationLeadTimeDays.
                // A caller chooses between them by count, for example 1 day and 2 days.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to days.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeDays {
            get {
                // This is the plural unit, paired with ProcessReportPageInformationLeadTimeDay.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to hour.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeHour {
            get {
                // This is the singular unit, paired with
                // ProcessReportPageInformationLeadTimeHours.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeHour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to hours.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeHours {
            get {
                // This is the plural unit, paired with ProcessReportPageInformationLeadTimeHour.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Lead time estimated for this process; leadTime=.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeLable {
            get {
                // The key is spelled "Lable" and is read exactly as written. Its summary does not
                // follow the "Looks up" form of the others, and the lookup depends only on the
                // key.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeLable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to min.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeMin {
            get {
                // This is the singular abbreviation, paired with
                // ProcessReportPageInformationLeadTimeMins.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeMin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to mins.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeMins {
            get {
                // This is the plural abbreviation, paired with
                // ProcessReportPageInformationLeadTimeMin.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeMins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to month.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeMonth {
            get {
                // This is the singular unit, paired with
                // ProcessReportPageInformationLeadTimeMonths.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to months.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeMonths {
            get {
                // This is the plural unit, paired with ProcessReportPageInformationLeadTimeMonth.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeMonths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not defined.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeNull {
            get {
                // This is the display text when no lead time is set. It is separate from
                // ProcessReportPageErrorNotDefined.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to sec.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeSec {
            get {
                // This is the singular abbreviation, paired with
                // ProcessReportPageInformationLeadTimeSecs.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeSec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to secs.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeSecs {
            get {
                // This is the plural abbreviation, paired with
                // ProcessReportPageInformationLeadTimeSec.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeSecs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to year.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeYear {
            get {
                // This is the singular unit, paired with
                // ProcessReportPageInformationLeadTimeYears.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to years.
        /// </summary>
        internal static string ProcessReportPageInformationLeadTimeYears {
            get {
                // This is the plural unit, paired with ProcessReportPageInformationLeadTimeYear.
                return ResourceManager.GetString("ProcessReportPageInformationLeadTimeYears", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ProcessReportPageInformationName {
            get {
                // This is a label. Other sections use their own Name keys, so each must be
                // translated separately.
                return ResourceManager.GetString("ProcessReportPageInformationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        internal static string ProcessReportPageInformationNo {
            get {
                // This is paired with ProcessReportPageInformationYes.
                return ResourceManager.GetString("ProcessReportPageInformationNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notify complete.
        /// </summary>
        internal static string ProcessReportPageInformationNotifyComplete {
            get {
                // This is a label.
                return ResourceManager.GetString("ProcessReportPageInformationNotifyComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Running.
        /// </summary>
        internal static string ProcessReportPageInformationRunning {
            get {
                // This is a status value, paired with ProcessReportPageInformationClosed.
                return ResourceManager.GetString("ProcessReportPageInformationRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Split transition criteria: .
        /// </summary>
        internal static string ProcessReportPageInformationSplit {
            get {
                // The value ends with ": ", so the criteria can follow directly.
                return ResourceManager.GetString("ProcessReportPageInformationSplit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        internal static string ProcessReportPageInformationStatus {
            get {
                // This is a label.
                return ResourceManager.GetString("ProcessReportPageInformationStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Subflow.
        /// </summary>
        internal static string ProcessReportPageInformationSubflow {
            get {
                // This is a label.
                return ResourceManager.GetString("ProcessReportPageInformationSubflow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        internal static string ProcessReportPageInformationTitle {
            get {
                // This is a label.
                return ResourceManager.GetString("ProcessReportPageInformationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version.
        /// </summary>
        internal static string ProcessReportPageInformationVersion {
            get {
                // This is a label.
                return ResourceManager.GetString("ProcessReportPageInformationVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        internal static string ProcessReportPageInformationYes {
            get {
                // This is paired with ProcessReportPageInformationNo.
                return ResourceManager.GetString("ProcessReportPageInformationYes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to error.
        /// </summary>
        internal static string ProcessReportPageLabelError {
            get {
                // This is the singular form, paired with ProcessReportPageLabelErrors. A caller
                // chooses by count, for example 1 error and 3 errors.
                return ResourceManager.GetString("ProcessReportPageLabelError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to errors.
        /// </summary>
        internal static string ProcessReportPageLabelErrors {
            get {
                // This is the plural form, paired with ProcessReportPageLabelError.
                return ResourceManager.GetString("ProcessReportPageLabelErrors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to warning.
        /// </summary>
        internal static string ProcessReportPageLabelWarning {
            get {
                // This is the singular form, paired with ProcessReportPageLabelWarnings.
                return ResourceManager.GetString("ProcessReportPageLabelWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to warnings.
        /// </summary>
        internal static string ProcessReportPageLabelWarnings {
            get {
                // This is the plural form, paired with ProcessReportPageLabelWarning.
                return ResourceManager.GetString("ProcessReportPageLabelWarnings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access all request.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderAccessAllRequest {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderAccessAllRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Force cancel request.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderActions {
            get {
                // The text returned is whatever the entry under this key holds. The property name
                // does not determine it.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reassign to another participant.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderAssociations {
            get {
                // The text returned is whatever the entry under this key holds. It is separate
                // from ProcessReportPageParticipantSubCellHeaderReassignAction even though the
                // neutral text is the same.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderAssociations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add a comment.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderCommentsPermissionField {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderCommentsPermissionField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderDescription {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Global permissions and associations.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderGlobal {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderGlobal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderName {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Permission type.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderPermissionType {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderPermissionType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderRole {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Supervisor scope query name.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderSupervisorScopeQuery {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderSupervisorScopeQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderType {
            get {
                // This is a column header. It is separate from ProcessReportPageType.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View process graphics.
        /// </summary>
        internal static string ProcessReportPageParticipantCellHeaderViewGraphics {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageParticipantCellHeaderViewGraphics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to COORDINATORS.
        /// </summary>
        internal static string ProcessReportPageParticipantCoordinators {
            get {
                // The neutral value is upper case. Casing comes from the resource text, not from
                // code.
                return ResourceManager.GetString("ProcessReportPageParticipantCoordinators", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DIRECTORIES.
        /// </summary>
        internal static string ProcessReportPageParticipantDirectories {
            get {
                // The neutral value is upper case.
                return ResourceManager.GetString("ProcessReportPageParticipantDirectories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GROUPS.
        /// </summary>
        internal static string ProcessReportPageParticipantGroups {
            get {
                // The neutral value is upper case.
                return ResourceManager.GetString("ProcessReportPageParticipantGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel request.
        /// </summary>
        internal static string ProcessReportPageParticipantSubCellHeaderCancelRequest {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageParticipantSubCellHeaderCancelRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reassign to another participant.
        /// </summary>
        internal static string ProcessReportPageParticipantSubCellHeaderReassignAction {
            get {
                // This shares its neutral text with
                // ProcessReportPageParticipantCellHeaderAssociations, but the two are separate
                // entries.
                return ResourceManager.GetString("ProcessReportPageParticipantSubCellHeaderReassignAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View request statistics.
        /// </summary>
        internal static string ProcessReportPageParticipantSubCellHeaderViewStatistics {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageParticipantSubCellHeaderViewStatistics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PARTICIPANTS.
        /// </summary>
        internal static string ProcessReportPageParticipantTitle {
            get {
                // This is a section title.
                return ResourceManager.GetString("ProcessReportPageParticipantTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to USERS.
        /// </summary>
        internal static string ProcessReportPageParticipantUsers {
            get {
                // This is a section title.
                return ResourceManager.GetString("ProcessReportPageParticipantUsers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of actual request(s):.
        /// </summary>
        internal static string ProcessReportPageRealRequestCell {
            get {
                // The value ends with a colon and no space. A number placed after it needs its own
                // separator.
                return ResourceManager.GetString("ProcessReportPageRealRequestCell", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Record found: .
        /// </summary>
        internal static string ProcessReportPageRecordFound {
            get {
                // The value ends with ": ", so a count can follow directly.
                return ResourceManager.GetString("ProcessReportPageRecordFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of request(s) in testing:.
        /// </summary>
        internal static string ProcessReportPageRequestInTestCell {
            get {
                // The value ends with a colon and no space.
                return ResourceManager.GetString("ProcessReportPageRequestInTestCell", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Definitions Out Of Synchronization.
        /// </summary>
        internal static string ProcessReportPageSyncroWarning {
            get {
                // This is warning text.
                return ResourceManager.GetString("ProcessReportPageSyncroWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standard view of the process.
        /// </summary>
        internal static string ProcessReportPageTitle {
            get {
                // This is the page title.
                return ResourceManager.GetString("ProcessReportPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        internal static string ProcessReportPageType {
            get {
                // This is a label. It is separate from ProcessReportPageParticipantCellHeaderType.
                return ResourceManager.GetString("ProcessReportPageType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of closed request(s):.
        /// </summary>
        internal static string ProcessReportPageUsageClosedRequestHeader {
            get {
                // The value ends with a colon and no space.
                return ResourceManager.GetString("ProcessReportPageUsageClosedRequestHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of request(s) in progress:.
        /// </summary>
        internal static string ProcessReportPageUsageInprogressRequestHeader {
            get {
                // The value ends with a colon and no space.
                return ResourceManager.GetString("ProcessReportPageUsageInprogressRequestHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to REQUEST(S).
        /// </summary>
        internal static string ProcessReportPageUsageRequestTitle {
            get {
                // This is a section title.
                return ResourceManager.GetString("ProcessReportPageUsageRequestTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to USAGE.
        /// </summary>
        internal static string ProcessReportPageUsageTitle {
            get {
                // This is a section title.
                return ResourceManager.GetString("ProcessReportPageUsageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of request(s):.
        /// </summary>
        internal static string ProcessReportPageUsageTotalRequestHeader {
            get {
                // The value ends with a colon and no space.
                return ResourceManager.GetString("ProcessReportPageUsageTotalRequestHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string ProcessReportPageWarning {
            get {
                // This is a heading. It is separate from the lower-case
                // ProcessReportPageLabelWarning.
                return ResourceManager.GetString("ProcessReportPageWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action type.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderActiontype {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderActiontype", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Application.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderApplication {
            get {
                // This is a column header. It is separate from
                // ProcessReportPageInformationAccessLevel_API, which has the same neutral text.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assignment and cancellation.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderAssignCancel {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderAssignCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assignment method.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderAssignment {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderAssignment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Completion mode.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderCompletionMode {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderCompletionMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delay start time.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderDelayStartTime {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderDelayStartTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderDescription {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Direct loops history.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderDirectLoopHistory {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderDirectLoopHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duration workhour.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderDurationWorkhour {
            get {
                // This is a column header. It is separate from
                // ProcessReportPageInformationDurationWorkhour.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderDurationWorkhour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderGeneral {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderGeneral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Internal id.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderInternalId {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderInternalId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lead time.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderLeadtime {
            get {
                // This is a column header. It is separate from
                // ProcessReportPageInformationLeadTime.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderLeadtime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderName {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Participant.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderParticipant {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pause during.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderPauseDuring {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderPauseDuring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retrieve user(s) on creation.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderRetrieveUser {
            get {
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderRetrieveUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Skip first delay.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderSkipFirstDelay {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderSkipFirstDelay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Visible to user.
        /// </summary>
        internal static string ProcessReportPageWorkflowCellHeaderVisible {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowCellHeaderVisible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Condition.
        /// </summary>
        internal static string ProcessReportPageWorkflowCondition {
            get {
                // This shares its neutral text with the other Condition entries, but each key is
                // translated on its own.
                return ResourceManager.GetString("ProcessReportPageWorkflowCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Condition exception.
        /// </summary>
        internal static string ProcessReportPageWorkflowConditionException {
            get {
                // This is a heading.
                return ResourceManager.GetString("ProcessReportPageWorkflowConditionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action exception.
        /// </summary>
        internal static string ProcessReportPageWorkflowException {
            get {
                // This is a heading.
                return ResourceManager.GetString("ProcessReportPageWorkflowException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification.
        /// </summary>
        internal static string ProcessReportPageWorkflowNotificationAutomatic {
            get {
                // The text returned is the entry under this key. The property name does not
                // determine it.
                return ResourceManager.GetString("ProcessReportPageWorkflowNotificationAutomatic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Condition.
        /// </summary>
        internal static string ProcessReportPageWorkflowNotificationCondition {
            get {
                // This shares its neutral text with ProcessReportPageWorkflowCondition.
                return ResourceManager.GetString("ProcessReportPageWorkflowNotificationCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Event.
        /// </summary>
        internal static string ProcessReportPageWorkflowNotificationEvent {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowNotificationEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ProcessReportPageWorkflowNotificationName {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowNotificationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Template.
        /// </summary>
        internal static string ProcessReportPageWorkflowNotificationTemplate {
            get {
                // This is a column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowNotificationTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action initiator.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderActionInitiator {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderActionInitiator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Additional parameters.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderAdditionalParameter {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderAdditionalParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderCancel {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assign cancel method.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderCancelAssign {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderCancelAssign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Completed.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderCompleted {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Condition.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderCondition {
            get {
                // This is the singular form, paired with
                // ProcessReportPageWorkflowSubCellHeaderConditions.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conditions.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderConditions {
            get {
                // This is the plural form, paired with
                // ProcessReportPageWorkflowSubCellHeaderCondition.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DATA IN.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderDataIN {
            get {
                // This is paired with ProcessReportPageWorkflowSubCellHeaderDataOUT.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderDataIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DATA OUT.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderDataOUT {
            get {
                // This is paired with ProcessReportPageWorkflowSubCellHeaderDataIN.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderDataOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Direction.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderDirection {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error on assignment.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderErrorAssign {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderErrorAssign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error on execution.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderErrorExecute {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderErrorExecute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Evaluated as.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderEvaluatedAs {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderEvaluatedAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to JavaScript.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderJavaScript {
            get {
                // This is a language name, paired with
                // ProcessReportPageWorkflowSubCellHeaderVBScript.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderJavaScript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderLanguage {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next action(s).
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderNextAction {
            get {
                // This is paired with ProcessReportPageWorkflowSubCellHeaderPreviousAction.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderNextAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notifications.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderNotifications {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderNotifications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notification type.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderNotificationType {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderNotificationType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notify participant.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderNotifyParticipant {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderNotifyParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notify person.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderNotifyPerson {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderNotifyPerson", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overdue.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderOverdue {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous action(s).
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderPreviousAction {
            get {
                // This is paired with ProcessReportPageWorkflowSubCellHeaderNextAction.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderPreviousAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requester.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderRequester {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderRequester", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Required parameters.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderRequiredParameter {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderRequiredParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To assign.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderToAssign {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderToAssign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To do.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderTodo {
            get {
                // This is a sub-column header.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderTodo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VBScript.
        /// </summary>
        internal static string ProcessReportPageWorkflowSubCellHeaderVBScript {
            get {
                // This is a language name, paired with
                // ProcessReportPageWorkflowSubCellHeaderJavaScript.
                return ResourceManager.GetString("ProcessReportPageWorkflowSubCellHeaderVBScript", resourceCulture);
            }
        }
    }
}
