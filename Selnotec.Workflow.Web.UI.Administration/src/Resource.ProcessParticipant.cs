/*
 * Exposes localized display strings for process, participant, import, list, menu and report
 * screens as read-only static properties of the shared Resource class. Each getter passes a fixed
 * key and the class-wide resourceCulture to ResourceManager.GetString and returns the result
 * directly, so the text comes from the resource files, not from this code. The properties share no
 * state beyond those two class members and need no call order; a change to resourceCulture applies
 * from the next property read. Adding a string means adding a resource entry plus a property whose
 * literal key matches that entry exactly.
 */
namespace Selnotec.Workflow.Web.UI.Administration {
    internal partial class Resource {
        
        /// <summary>
        /// Nothing is cached in this property; every read performs a new lookup. A culture switch
        /// is therefore picked up on the next access, and a value captured by a caller earlier
        /// keeps its old language. The internal modifier limits these accessors to the declaring
        /// assembly, so screens elsewhere cannot read them.
        /// </summary>
        internal static string ProcessHeaderExtraTitle {
            get {
                // GetString on a standard ResourceManager matches the key case-sensitively unless
                // IgnoreCase is set. It tries the requested culture, then its parents, then the
                // neutral resources: with resourceCulture set to fr-CA and the key only in the
                // neutral file, the neutral text comes back. A key missing from every resource set
                // yields null rather than throwing. If the neutral resources cannot be found at
                // all, a MissingManifestResourceException is thrown instead. A null
                // resourceCulture makes the lookup use the current UI culture of the thread.
                return ResourceManager.GetString("ProcessHeaderExtraTitle", resourceCulture);
            }
        }

        /// <summary>
        /// In every property in this class the key literal is spelled the same as the property
        /// name. A rename with a refactoring tool changes only the property, so the string literal
        /// must be edited by hand or the getter will return null at run time. A typo in the key
        /// still compiles, so only running the screen shows the mistake.
        /// </summary>
        internal static string ProcessHeaderTitleNewProcess {
            get {
                return ResourceManager.GetString("ProcessHeaderTitleNewProcess", resourceCulture);
            }
        }

        internal static string ProcessHeaderTitleProcessForm {
            get {
                return ResourceManager.GetString("ProcessHeaderTitleProcessForm", resourceCulture);
            }
        }

        internal static string ProcessHeaderTitleProcessList {
            get {
                return ResourceManager.GetString("ProcessHeaderTitleProcessList", resourceCulture);
            }
        }

        /// <summary>
        /// The three footer help texts are looked up independently. Each key needs its own entry
        /// for each supported language, otherwise that entry falls back to the neutral text while
        /// its neighbours may be localized.
        /// </summary>
        internal static string ProcessHelpTextFooterButtonClose {
            get {
                return ResourceManager.GetString("ProcessHelpTextFooterButtonClose", resourceCulture);
            }
        }

        internal static string ProcessHelpTextFooterButtonSave {
            get {
                return ResourceManager.GetString("ProcessHelpTextFooterButtonSave", resourceCulture);
            }
        }

        internal static string ProcessHelpTextFooterButtonSaveAndClose {
            get {
                return ResourceManager.GetString("ProcessHelpTextFooterButtonSaveAndClose", resourceCulture);
            }
        }

        /// <summary>
        /// The lookup mechanics match the other properties; only the key string differs, so editing
        /// the displayed wording happens in the resource files and needs no code change here.
        /// </summary>
        internal static string ProcessHelpTextMainPanelHeader {
            get {
                return ResourceManager.GetString("ProcessHelpTextMainPanelHeader", resourceCulture);
            }
        }

        /// <summary>
        /// Whatever the stored text contains, including any placeholders, is returned unchanged;
        /// this getter performs no formatting or substitution, so any argument filling is left to
        /// the code that reads the value.
        /// </summary>
        internal static string ProcessHelpTextSelectAlertMaximumChars {
            get {
                return ResourceManager.GetString("ProcessHelpTextSelectAlertMaximumChars", resourceCulture);
            }
        }

        /// <summary>
        /// This alert text, like the maximum-characters one above it, is returned exactly as
        /// stored; an empty resource value comes back as an empty string, which is different from
        /// the null returned for a missing key.
        /// </summary>
        internal static string ProcessHelpTextSelectAlertRequired {
            get {
                return ResourceManager.GetString("ProcessHelpTextSelectAlertRequired", resourceCulture);
            }
        }

        /// <summary>
        /// The value is fetched on each access, so a page that reads it once while rendering shows
        /// the language that was current at that moment.
        /// </summary>
        internal static string ProcessHelpTextSelectPageTitle {
            get {
                return ResourceManager.GetString("ProcessHelpTextSelectPageTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The three import alert keys are separate resource names. Removing one from the resource
        /// files does not break compilation; it only makes the matching property return null.
        /// </summary>
        internal static string ProcessImportAlertNullName {
            get {
                return ResourceManager.GetString("ProcessImportAlertNullName", resourceCulture);
            }
        }

        internal static string ProcessImportAlertValidName {
            get {
                return ResourceManager.GetString("ProcessImportAlertValidName", resourceCulture);
            }
        }

        internal static string ProcessImportAlertValidPath {
            get {
                return ResourceManager.GetString("ProcessImportAlertValidPath", resourceCulture);
            }
        }

        /// <summary>
        /// Import footer button captions follow the same rule as the other properties: the literal
        /// key decides the lookup and the property name has no effect on it.
        /// </summary>
        internal static string ProcessImportFooterButtonClose {
            get {
                return ResourceManager.GetString("ProcessImportFooterButtonClose", resourceCulture);
            }
        }

        internal static string ProcessImportFooterButtonImport {
            get {
                return ResourceManager.GetString("ProcessImportFooterButtonImport", resourceCulture);
            }
        }

        /// <summary>
        /// Two similarly named titles, one with Html in its key, are distinct resource entries;
        /// they can hold different wording and are never substituted for each other by this code.
        /// </summary>
        internal static string ProcessImportHeaderTitle {
            get {
                return ResourceManager.GetString("ProcessImportHeaderTitle", resourceCulture);
            }
        }

        internal static string ProcessImportHtmlHeaderTitle {
            get {
                return ResourceManager.GetString("ProcessImportHtmlHeaderTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The import main panel strings, from this one through the title below, each read their
        /// own key, so changing one resource value affects only the screen element that reads that
        /// property.
        /// </summary>
        internal static string ProcessImportMainPanelAddSelf {
            get {
                return ResourceManager.GetString("ProcessImportMainPanelAddSelf", resourceCulture);
            }
        }

        internal static string ProcessImportMainPanelFieldDirectory {
            get {
                return ResourceManager.GetString("ProcessImportMainPanelFieldDirectory", resourceCulture);
            }
        }

        /// <summary>
        /// Reads a separate entry from the directory field above; the two values are not linked, so
        /// translators must supply both for each language.
        /// </summary>
        internal static string ProcessImportMainPanelFieldFile {
            get {
                return ResourceManager.GetString("ProcessImportMainPanelFieldFile", resourceCulture);
            }
        }

        internal static string ProcessImportMainPanelFieldGlobal {
            get {
                return ResourceManager.GetString("ProcessImportMainPanelFieldGlobal", resourceCulture);
            }
        }

        internal static string ProcessImportMainPanelFieldParticipant {
            get {
                return ResourceManager.GetString("ProcessImportMainPanelFieldParticipant", resourceCulture);
            }
        }

        internal static string ProcessImportMainPanelFieldVersion {
            get {
                return ResourceManager.GetString("ProcessImportMainPanelFieldVersion", resourceCulture);
            }
        }

        /// <summary>
        /// The panel title is read on demand, like every property here; nothing in this class
        /// combines it with the field captions listed above it.
        /// </summary>
        internal static string ProcessImportMainPanelTitle {
            get {
                return ResourceManager.GetString("ProcessImportMainPanelTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Column header captions for the process list. Each getter returns a single localized
        /// string; column order and layout are decided wherever these values are used, not here.
        /// </summary>
        internal static string ProcessListBodyCellHeaderDescription {
            get {
                return ResourceManager.GetString("ProcessListBodyCellHeaderDescription", resourceCulture);
            }
        }

        internal static string ProcessListBodyCellHeaderName {
            get {
                return ResourceManager.GetString("ProcessListBodyCellHeaderName", resourceCulture);
            }
        }

        internal static string ProcessListBodyCellHeaderStatus {
            get {
                return ResourceManager.GetString("ProcessListBodyCellHeaderStatus", resourceCulture);
            }
        }

        /// <summary>
        /// The delete and OK header captions are fetched independently of the list column captions
        /// above, so a missing translation in one group does not affect the other.
        /// </summary>
        internal static string ProcessListHeaderDelete {
            get {
                return ResourceManager.GetString("ProcessListHeaderDelete", resourceCulture);
            }
        }

        internal static string ProcessListHeaderOk {
            get {
                return ResourceManager.GetString("ProcessListHeaderOk", resourceCulture);
            }
        }

        /// <summary>
        /// The suffixes _0, _1 and _N are part of the literal keys, so the three properties are
        /// three unrelated lookups. No code here picks one of them from a number; any choice
        /// between them is made by whoever reads them. Each of the three must exist in the resource
        /// files, or that one variant alone returns null.
        /// </summary>
        internal static string ProcessListHeaderProcessesFound_0 {
            get {
                return ResourceManager.GetString("ProcessListHeaderProcessesFound_0", resourceCulture);
            }
        }

        internal static string ProcessListHeaderProcessesFound_1 {
            get {
                return ResourceManager.GetString("ProcessListHeaderProcessesFound_1", resourceCulture);
            }
        }

        internal static string ProcessListHeaderProcessesFound_N {
            get {
                return ResourceManager.GetString("ProcessListHeaderProcessesFound_N", resourceCulture);
            }
        }

        /// <summary>
        /// The action caption and its confirmation text use separate keys. A language that
        /// translates only one of them shows the neutral text for the other through the
        /// parent-culture fallback.
        /// </summary>
        internal static string ProcessListTestProcess {
            get {
                return ResourceManager.GetString("ProcessListTestProcess", resourceCulture);
            }
        }

        internal static string ProcessListTestProcessConfirm {
            get {
                return ResourceManager.GetString("ProcessListTestProcessConfirm", resourceCulture);
            }
        }

        /// <summary>
        /// Menu captions for the process screens, from this property through ProcessMenuTest, are
        /// all direct lookups. Adding a menu entry requires a new resource key plus a matching
        /// property with the same literal spelling.
        /// </summary>
        internal static string ProcessMenuActivity {
            get {
                return ResourceManager.GetString("ProcessMenuActivity", resourceCulture);
            }
        }

        internal static string ProcessMenuData {
            get {
                return ResourceManager.GetString("ProcessMenuData", resourceCulture);
            }
        }

        /// <summary>
        /// The full-screen and exit-full-screen captions are two separate entries; nothing here
        /// switches between them, so whichever code toggles the mode has to read the right one.
        /// </summary>
        internal static string ProcessMenuExitFullScreen {
            get {
                return ResourceManager.GetString("ProcessMenuExitFullScreen", resourceCulture);
            }
        }

        internal static string ProcessMenuForm {
            get {
                return ResourceManager.GetString("ProcessMenuForm", resourceCulture);
            }
        }

        internal static string ProcessMenuFullScreen {
            get {
                return ResourceManager.GetString("ProcessMenuFullScreen", resourceCulture);
            }
        }

        internal static string ProcessMenuInformation {
            get {
                return ResourceManager.GetString("ProcessMenuInformation", resourceCulture);
            }
        }

        internal static string ProcessMenuNewProcess {
            get {
                return ResourceManager.GetString("ProcessMenuNewProcess", resourceCulture);
            }
        }

        internal static string ProcessMenuParticipant {
            get {
                return ResourceManager.GetString("ProcessMenuParticipant", resourceCulture);
            }
        }

        internal static string ProcessMenuProcessFolderInformation {
            get {
                return ResourceManager.GetString("ProcessMenuProcessFolderInformation", resourceCulture);
            }
        }

        /// <summary>
        /// The refresh caption is fetched on every read, so menus rebuilt after a culture change
        /// pick up the new language without restarting the application.
        /// </summary>
        internal static string ProcessMenuRefreshProcessesList {
            get {
                return ResourceManager.GetString("ProcessMenuRefreshProcessesList", resourceCulture);
            }
        }

        internal static string ProcessMenuReport {
            get {
                return ResourceManager.GetString("ProcessMenuReport", resourceCulture);
            }
        }

        internal static string ProcessMenuTest {
            get {
                return ResourceManager.GetString("ProcessMenuTest", resourceCulture);
            }
        }

        /// <summary>
        /// Page-level title for the process screens. It is unrelated in code to the header titles
        /// near the start of this class, although both are plain string lookups.
        /// </summary>
        internal static string ProcessPageTitle {
            get {
                return ResourceManager.GetString("ProcessPageTitle", resourceCulture);
            }
        }

        /// <summary>
        /// From here the participant screen strings begin. Their keys share the ProcessParticipant
        /// prefix, and that prefix is only part of the key string; it plays no role in the lookup
        /// beyond exact matching.
        /// </summary>
        internal static string ProcessParticipantEditPageTitle {
            get {
                return ResourceManager.GetString("ProcessParticipantEditPageTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The _0 suffix is part of the key for these three associated-item captions. Whether the
        /// stored text carries a placeholder is decided by the resource files; this getter returns
        /// it unchanged either way.
        /// </summary>
        internal static string ProcessParticipantFormBodyAssociatedDirectories_0 {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyAssociatedDirectories_0", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyAssociatedGroups_0 {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyAssociatedGroups_0", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyAssociatedUsers_0 {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyAssociatedUsers_0", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyCancelRequest {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyCancelRequest", resourceCulture);
            }
        }

        /// <summary>
        /// The comments-permission field label and its three option captions are four separate
        /// lookups. The key ending in Null is just a name: its property returns the stored text,
        /// not a null value, unless that key is absent from the resources.
        /// </summary>
        internal static string ProcessParticipantFormBodyCommentsPermissionField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyCommentsPermissionField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyCommentsPermissionNull {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyCommentsPermissionNull", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyCommentsPermissionRead {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyCommentsPermissionRead", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyCommentsPermissionReadWrite {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyCommentsPermissionReadWrite", resourceCulture);
            }
        }

        /// <summary>
        /// The coordinator, description, directory, graphics and group field labels that follow
        /// each hold one caption. Since nothing here checks the values, an empty translation
        /// displays as a blank label rather than causing an error.
        /// </summary>
        internal static string ProcessParticipantFormBodyCoordinatorField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyCoordinatorField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyDescriptionField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyDescriptionField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyDirectoryField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyDirectoryField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyGraphicsField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyGraphicsField", resourceCulture);
            }
        }

        /// <summary>
        /// The graphics field has a label and a separate text entry; both are plain strings fetched
        /// by their own keys, and neither property depends on the other having been read first.
        /// </summary>
        internal static string ProcessParticipantFormBodyGraphicsFieldText {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyGraphicsFieldText", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyGroupField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyGroupField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyNameField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyNameField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyPermissionField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyPermissionField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyReassignAction {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyReassignAction", resourceCulture);
            }
        }

        /// <summary>
        /// The requests-permission field has three related entries: label, text and tooltip. They
        /// are read independently, so a screen can use any subset without triggering the other
        /// lookups.
        /// </summary>
        internal static string ProcessParticipantFormBodyRequestsPermissionField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyRequestsPermissionField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyRequestsPermissionFieldText {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyRequestsPermissionFieldText", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyRequestsPermissionFieldTooltip {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyRequestsPermissionFieldTooltip", resourceCulture);
            }
        }

        /// <summary>
        /// The role, scope and scope option captions below are each one lookup. The Global and
        /// Process option keys carry no meaning for this class beyond identifying which stored
        /// string to return.
        /// </summary>
        internal static string ProcessParticipantFormBodyRoleField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyRoleField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyScopeField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyScopeField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyScopeGlobal {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyScopeGlobal", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyScopeProcess {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyScopeProcess", resourceCulture);
            }
        }

        /// <summary>
        /// The seven supervisor scope query entries that start here cover a field caption, suffix,
        /// help, test and their tooltips. Each is an independent key, so a translator must supply
        /// all seven for a language to appear consistent; any missing one falls back alone.
        /// </summary>
        internal static string ProcessParticipantFormBodySupervisorScopeQueryField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodySupervisorScopeQueryField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodySupervisorScopeQueryFieldSuffix {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodySupervisorScopeQueryFieldSuffix", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodySupervisorScopeQueryFieldToolTip {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodySupervisorScopeQueryFieldToolTip", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodySupervisorScopeQueryHelp {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodySupervisorScopeQueryHelp", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodySupervisorScopeQueryHelpToolTip {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodySupervisorScopeQueryHelpToolTip", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodySupervisorScopeQueryTest {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodySupervisorScopeQueryTest", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodySupervisorScopeQueryTestToolTip {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodySupervisorScopeQueryTestToolTip", resourceCulture);
            }
        }

        /// <summary>
        /// The participant form tooltips are fetched like any other caption; the text shown on
        /// hover comes entirely from the resource files and is returned without change.
        /// </summary>
        internal static string ProcessParticipantFormBodyTooltipAction {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyTooltipAction", resourceCulture);
            }
        }

        /// <summary>
        /// The Null, Read and ReadWrite tooltip keys parallel the comment-permission option
        /// captions above, but they are distinct entries and can be edited without affecting those
        /// captions.
        /// </summary>
        internal static string ProcessParticipantFormBodyTooltipCommentPermissionNull {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyTooltipCommentPermissionNull", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyTooltipCommentPermissionRead {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyTooltipCommentPermissionRead", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyTooltipCommentPermissionReadWrite {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyTooltipCommentPermissionReadWrite", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyTooltipRequest {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyTooltipRequest", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyTooltipStatistic {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyTooltipStatistic", resourceCulture);
            }
        }

        /// <summary>
        /// Type, user and statistics captions are simple reads; nothing here validates that they
        /// are non-empty, so a blank resource value passes straight through to the page.
        /// </summary>
        internal static string ProcessParticipantFormBodyTypeField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyTypeField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyUserField {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyUserField", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormBodyViewStatistics {
            get {
                return ResourceManager.GetString("ProcessParticipantFormBodyViewStatistics", resourceCulture);
            }
        }

        /// <summary>
        /// The four form button captions are separate from the select-dialog buttons further down,
        /// even where the wording may be the same, because each property reads its own key.
        /// </summary>
        internal static string ProcessParticipantFormButtonClose {
            get {
                return ResourceManager.GetString("ProcessParticipantFormButtonClose", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormButtonDelete {
            get {
                return ResourceManager.GetString("ProcessParticipantFormButtonDelete", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormButtonSave {
            get {
                return ResourceManager.GetString("ProcessParticipantFormButtonSave", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormButtonSaveClose {
            get {
                return ResourceManager.GetString("ProcessParticipantFormButtonSaveClose", resourceCulture);
            }
        }

        /// <summary>
        /// The two header information entries, one for existing and one for new participants, are
        /// distinct keys; this code does not pick between them.
        /// </summary>
        internal static string ProcessParticipantFormHeaderInformation {
            get {
                return ResourceManager.GetString("ProcessParticipantFormHeaderInformation", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormHeaderNewInformation {
            get {
                return ResourceManager.GetString("ProcessParticipantFormHeaderNewInformation", resourceCulture);
            }
        }

        /// <summary>
        /// The Global and Process variants of the new-participant caption are separate lookups;
        /// which one appears depends only on the property a caller reads.
        /// </summary>
        internal static string ProcessParticipantFormNewParticipantGlobal {
            get {
                return ResourceManager.GetString("ProcessParticipantFormNewParticipantGlobal", resourceCulture);
            }
        }

        internal static string ProcessParticipantFormNewParticipantProcess {
            get {
                return ResourceManager.GetString("ProcessParticipantFormNewParticipantProcess", resourceCulture);
            }
        }

        /// <summary>
        /// The participant header titles from here to the select title are independent entries
        /// under a common prefix, each returning its localized string on every access.
        /// </summary>
        internal static string ProcessParticipantHeaderExtraTitle {
            get {
                return ResourceManager.GetString("ProcessParticipantHeaderExtraTitle", resourceCulture);
            }
        }

        internal static string ProcessParticipantHeaderTitleGeneralInformation {
            get {
                return ResourceManager.GetString("ProcessParticipantHeaderTitleGeneralInformation", resourceCulture);
            }
        }

        internal static string ProcessParticipantHeaderTitleNewProcessParticipant {
            get {
                return ResourceManager.GetString("ProcessParticipantHeaderTitleNewProcessParticipant", resourceCulture);
            }
        }

        internal static string ProcessParticipantHeaderTitleProcessParticipantForm {
            get {
                return ResourceManager.GetString("ProcessParticipantHeaderTitleProcessParticipantForm", resourceCulture);
            }
        }

        internal static string ProcessParticipantHeaderTitleSelect {
            get {
                return ResourceManager.GetString("ProcessParticipantHeaderTitleSelect", resourceCulture);
            }
        }

        /// <summary>
        /// Column header captions for the participant list, including the display-order column. The
        /// column sequence is set wherever these values are used; reordering these properties has
        /// no effect on the list.
        /// </summary>
        internal static string ProcessParticipantListBodyCellHeaderDescription {
            get {
                return ResourceManager.GetString("ProcessParticipantListBodyCellHeaderDescription", resourceCulture);
            }
        }

        internal static string ProcessParticipantListBodyCellHeaderDispOrder {
            get {
                return ResourceManager.GetString("ProcessParticipantListBodyCellHeaderDispOrder", resourceCulture);
            }
        }

        internal static string ProcessParticipantListBodyCellHeaderName {
            get {
                return ResourceManager.GetString("ProcessParticipantListBodyCellHeaderName", resourceCulture);
            }
        }

        internal static string ProcessParticipantListBodyCellHeaderRole {
            get {
                return ResourceManager.GetString("ProcessParticipantListBodyCellHeaderRole", resourceCulture);
            }
        }

        internal static string ProcessParticipantListBodyCellHeaderUsers {
            get {
                return ResourceManager.GetString("ProcessParticipantListBodyCellHeaderUsers", resourceCulture);
            }
        }

        /// <summary>
        /// The tooltip key contains the abbreviation ModifAssoc exactly as written; a resource
        /// entry with a different spelling or casing would not be found and this property would
        /// return null.
        /// </summary>
        internal static string ProcessParticipantListBodyToolTipModifAssoc {
            get {
                return ResourceManager.GetString("ProcessParticipantListBodyToolTipModifAssoc", resourceCulture);
            }
        }

        internal static string ProcessParticipantListHeaderAdd {
            get {
                return ResourceManager.GetString("ProcessParticipantListHeaderAdd", resourceCulture);
            }
        }

        internal static string ProcessParticipantListHeaderDelete {
            get {
                return ResourceManager.GetString("ProcessParticipantListHeaderDelete", resourceCulture);
            }
        }

        /// <summary>
        /// As with the process list trio, the _0, _1 and _N participant-found entries are three
        /// fixed keys. Each is looked up only when its own property is read, and no counting or
        /// plural selection happens in this class.
        /// </summary>
        internal static string ProcessParticipantListHeaderProcessParticipantsFound_0 {
            get {
                return ResourceManager.GetString("ProcessParticipantListHeaderProcessParticipantsFound_0", resourceCulture);
            }
        }

        internal static string ProcessParticipantListHeaderProcessParticipantsFound_1 {
            get {
                return ResourceManager.GetString("ProcessParticipantListHeaderProcessParticipantsFound_1", resourceCulture);
            }
        }

        internal static string ProcessParticipantListHeaderProcessParticipantsFound_N {
            get {
                return ResourceManager.GetString("ProcessParticipantListHeaderProcessParticipantsFound_N", resourceCulture);
            }
        }

        /// <summary>
        /// The refresh caption for the participant list is a separate key from the process list
        /// refresh caption in the menu group above.
        /// </summary>
        internal static string ProcessParticipantMenuRefreshParticipantsList {
            get {
                return ResourceManager.GetString("ProcessParticipantMenuRefreshParticipantsList", resourceCulture);
            }
        }

        /// <summary>
        /// The page title and its New variant are read independently; this class does not decide
        /// when a page counts as new.
        /// </summary>
        internal static string ProcessParticipantPageTitle {
            get {
                return ResourceManager.GetString("ProcessParticipantPageTitle", resourceCulture);
            }
        }

        internal static string ProcessParticipantPageTitleNew {
            get {
                return ResourceManager.GetString("ProcessParticipantPageTitleNew", resourceCulture);
            }
        }

        /// <summary>
        /// The select dialog's close and save captions are separate resource entries from the form
        /// buttons above, so translations can differ between the two dialogs.
        /// </summary>
        internal static string ProcessParticipantSelectButtonClose {
            get {
                return ResourceManager.GetString("ProcessParticipantSelectButtonClose", resourceCulture);
            }
        }

        internal static string ProcessParticipantSelectButtonSave {
            get {
                return ResourceManager.GetString("ProcessParticipantSelectButtonSave", resourceCulture);
            }
        }

        internal static string ProcessParticipantSelectFormGlobalField {
            get {
                return ResourceManager.GetString("ProcessParticipantSelectFormGlobalField", resourceCulture);
            }
        }

        internal static string ProcessParticipantSelectFormNewParticipant {
            get {
                return ResourceManager.GetString("ProcessParticipantSelectFormNewParticipant", resourceCulture);
            }
        }

        /// <summary>
        /// The set-priority alert is returned as stored; any wording or formatting for the alert
        /// box is kept in the resource file.
        /// </summary>
        internal static string ProcessParticipantSetPriorityAlert {
            get {
                return ResourceManager.GetString("ProcessParticipantSetPriorityAlert", resourceCulture);
            }
        }

        internal static string ProcessParticipantTitleAddParticipant {
            get {
                return ResourceManager.GetString("ProcessParticipantTitleAddParticipant", resourceCulture);
            }
        }

        /// <summary>
        /// Column header captions for the quick process list, from folder name through test, each
        /// read their own key. Adding a column means adding both a resource entry and a property
        /// with an identical literal key.
        /// </summary>
        internal static string ProcessQuickListBodyCellHeaderFolderName {
            get {
                return ResourceManager.GetString("ProcessQuickListBodyCellHeaderFolderName", resourceCulture);
            }
        }

        internal static string ProcessQuickListBodyCellHeaderLastModDate {
            get {
                return ResourceManager.GetString("ProcessQuickListBodyCellHeaderLastModDate", resourceCulture);
            }
        }

        internal static string ProcessQuickListBodyCellHeaderLastModUser {
            get {
                return ResourceManager.GetString("ProcessQuickListBodyCellHeaderLastModUser", resourceCulture);
            }
        }

        internal static string ProcessQuickListBodyCellHeaderName {
            get {
                return ResourceManager.GetString("ProcessQuickListBodyCellHeaderName", resourceCulture);
            }
        }

        internal static string ProcessQuickListBodyCellHeaderStatus {
            get {
                return ResourceManager.GetString("ProcessQuickListBodyCellHeaderStatus", resourceCulture);
            }
        }

        internal static string ProcessQuickListBodyCellHeaderTest {
            get {
                return ResourceManager.GetString("ProcessQuickListBodyCellHeaderTest", resourceCulture);
            }
        }

        /// <summary>
        /// The folder-list tooltip and the test confirmation and caption that follow are each
        /// single lookups, read fresh on every access so they follow the current culture.
        /// </summary>
        internal static string ProcessQuickListBodyToolTipFolderList {
            get {
                return ResourceManager.GetString("ProcessQuickListBodyToolTipFolderList", resourceCulture);
            }
        }

        internal static string ProcessQuickListConfirmTest {
            get {
                return ResourceManager.GetString("ProcessQuickListConfirmTest", resourceCulture);
            }
        }

        internal static string ProcessQuickListTest {
            get {
                return ResourceManager.GetString("ProcessQuickListTest", resourceCulture);
            }
        }

        /// <summary>
        /// The report form notify labels from this one through the subflow requester label are
        /// independent keys, and each getter returns one stored string.
        /// </summary>
        internal static string ProcessReportFormNotifyLabelActionAssignee {
            get {
                return ResourceManager.GetString("ProcessReportFormNotifyLabelActionAssignee", resourceCulture);
            }
        }

        internal static string ProcessReportFormNotifyLabelActionInitiator {
            get {
                return ResourceManager.GetString("ProcessReportFormNotifyLabelActionInitiator", resourceCulture);
            }
        }

        /// <summary>
        /// The email-address label is only display text; this getter neither reads nor validates
        /// any address, it only returns the stored caption.
        /// </summary>
        internal static string ProcessReportFormNotifyLabelDataEmailAddress {
            get {
                return ResourceManager.GetString("ProcessReportFormNotifyLabelDataEmailAddress", resourceCulture);
            }
        }

        internal static string ProcessReportFormNotifyLabelDefault {
            get {
                return ResourceManager.GetString("ProcessReportFormNotifyLabelDefault", resourceCulture);
            }
        }

        internal static string ProcessReportFormNotifyLabelParticipant {
            get {
                return ResourceManager.GetString("ProcessReportFormNotifyLabelParticipant", resourceCulture);
            }
        }

        internal static string ProcessReportFormNotifyLabelPersonHandled {
            get {
                return ResourceManager.GetString("ProcessReportFormNotifyLabelPersonHandled", resourceCulture);
            }
        }

        internal static string ProcessReportFormNotifyLabelRequester {
            get {
                return ResourceManager.GetString("ProcessReportFormNotifyLabelRequester", resourceCulture);
            }
        }

        internal static string ProcessReportFormNotifyLabelSubflowRequester {
            get {
                return ResourceManager.GetString("ProcessReportFormNotifyLabelSubflowRequester", resourceCulture);
            }
        }

        /// <summary>
        /// Column header captions for the report data table, from action through security, are each
        /// fetched separately. A missing translation for one column falls back to the neutral text
        /// for that column only.
        /// </summary>
        internal static string ProcessReportPageDataCellHeaderAction {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderAction", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataCellHeaderCondition {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderCondition", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataCellHeaderDatatype {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderDatatype", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataCellHeaderDefault {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderDefault", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataCellHeaderDescription {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderDescription", resourceCulture);
            }
        }

        /// <summary>
        /// The five display-related headers that follow (home, list, readonly, search, visible) are
        /// separate entries. Their keys differ only in the last word, so a typo in that word is the
        /// most likely cause of a null result.
        /// </summary>
        internal static string ProcessReportPageDataCellHeaderDisplayHome {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderDisplayHome", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataCellHeaderDisplayList {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderDisplayList", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataCellHeaderDisplayReadonly {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderDisplayReadonly", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataCellHeaderDisplaySearch {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderDisplaySearch", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataCellHeaderDisplayVisible {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderDisplayVisible", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataCellHeaderName {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderName", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataCellHeaderSecurity {
            get {
                return ResourceManager.GetString("ProcessReportPageDataCellHeaderSecurity", resourceCulture);
            }
        }

        /// <summary>
        /// The condition end and start captions are two separate keys; this class does not pair
        /// them or check that both exist for a given culture.
        /// </summary>
        internal static string ProcessReportPageDataConditionEnd {
            get {
                return ResourceManager.GetString("ProcessReportPageDataConditionEnd", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataConditionStart {
            get {
                return ResourceManager.GetString("ProcessReportPageDataConditionStart", resourceCulture);
            }
        }

        /// <summary>
        /// The not-defined text is an ordinary resource string. Reading it never yields null unless
        /// the key itself is missing from every resource set.
        /// </summary>
        internal static string ProcessReportPageDataNotDefined {
            get {
                return ResourceManager.GetString("ProcessReportPageDataNotDefined", resourceCulture);
            }
        }

        /// <summary>
        /// The all-participant and no-access security captions are independent lookups, returned
        /// exactly as stored, with no logic here connecting them to actual access rights.
        /// </summary>
        internal static string ProcessReportPageDataSecurityAllParticipant {
            get {
                return ResourceManager.GetString("ProcessReportPageDataSecurityAllParticipant", resourceCulture);
            }
        }

        internal static string ProcessReportPageDataSecurityNoAccess {
            get {
                return ResourceManager.GetString("ProcessReportPageDataSecurityNoAccess", resourceCulture);
            }
        }

        /// <summary>
        /// The report data title and description are two keys; reading one does not load or cache
        /// the other, because every property here performs its own lookup.
        /// </summary>
        internal static string ProcessReportPageDataTitle {
            get {
                return ResourceManager.GetString("ProcessReportPageDataTitle", resourceCulture);
            }
        }

        internal static string ProcessReportPageDescription {
            get {
                return ResourceManager.GetString("ProcessReportPageDescription", resourceCulture);
            }
        }

        /// <summary>
        /// The report error messages from this entry through the last property are each fetched by
        /// a fixed key. Any placeholders in the stored text are passed back unfilled, so code that
        /// formats them must supply the arguments the resource expects.
        /// </summary>
        internal static string ProcessReportPageError {
            get {
                return ResourceManager.GetString("ProcessReportPageError", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorActionInitiator {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorActionInitiator", resourceCulture);
            }
        }

        /// <summary>
        /// The short And entry is a separate resource string like the others; this class does no
        /// joining or concatenation of error texts.
        /// </summary>
        internal static string ProcessReportPageErrorAnd {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorAnd", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorAssignMethod {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorAssignMethod", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorCannotAutomatic {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorCannotAutomatic", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorCannotByInitiator {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorCannotByInitiator", resourceCulture);
            }
        }

        /// <summary>
        /// Each error message below is fetched from its own key, so editing the wording of one
        /// error changes only that message and needs no code change.
        /// </summary>
        internal static string ProcessReportPageErrorFollowedByTimeOut {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorFollowedByTimeOut", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorHaveConditionException {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorHaveConditionException", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorManyOtherwise {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorManyOtherwise", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorManyRequester {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorManyRequester", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorMissingCondition {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorMissingCondition", resourceCulture);
            }
        }

        /// <summary>
        /// The never-used, no-data, no-default and no-end messages are independent entries; a
        /// language missing one of them shows the neutral text for that message only.
        /// </summary>
        internal static string ProcessReportPageErrorNeverUsed {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorNeverUsed", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorNoData {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorNoData", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorNoDefault {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorNoDefault", resourceCulture);
            }
        }

        internal static string ProcessReportPageErrorNoEnd {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorNoEnd", resourceCulture);
            }
        }
        
        /// <summary>
        /// The last entry follows the same pattern: a literal key passed with resourceCulture,
        /// returning the stored string or null when the key does not exist in any resource set.
        /// </summary>
        internal static string ProcessReportPageErrorNoExceptionAfter {
            get {
                return ResourceManager.GetString("ProcessReportPageErrorNoExceptionAfter", resourceCulture);
            }
        }
    }
}
