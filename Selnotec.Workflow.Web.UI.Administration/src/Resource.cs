/*
 * Exposes a large set of read-only static string properties, each of which fetches one named text
 * entry through ResourceManager for the culture held in resourceCulture. A caller reads a property
 * such as Resource.DelegationPageTitle, and the getter asks ResourceManager for the entry whose
 * key is that same name, then returns the result unchanged. Nothing is cached here: every read
 * repeats the lookup, so what comes back follows the current resourceCulture. The properties share
 * only ResourceManager and resourceCulture, and can be read in any order. Being internal, they are
 * reachable only from within this assembly.
 */
namespace Selnotec.Workflow.Web.UI.Administration {
    internal partial class Resource {
        /// <summary>
        /// This property and the next two look up keys that pair an uppercase group part with a
        /// value part (ACTOR, REQUESTER, SUPERVISOR). The getter only fetches display text;
        /// matching a stored value to the right property is left to the caller.
        /// </summary>
        internal static string DB_WFPARTICIPANT_ROLE_ACTOR {
            get {
                // GetString runs on every read with the current resourceCulture, so a change to
                // resourceCulture between two reads changes the text returned. The key passed is
                // the literal as written, not derived from the property name, so renaming the
                // property leaves the lookup unchanged.
                return ResourceManager.GetString("DB_WFPARTICIPANT_ROLE_ACTOR", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key literal must match the resource entry name exactly; if the two drift apart, this
        /// getter still compiles and runs, and what it returns depends on how ResourceManager
        /// treats an absent key.
        /// </summary>
        internal static string DB_WFPARTICIPANT_ROLE_REQUESTER {
            get {
                return ResourceManager.GetString("DB_WFPARTICIPANT_ROLE_REQUESTER", resourceCulture);
            }
        }
        
        /// <summary>
        /// Third of the role keys; it is looked up on its own and shares no state with the other
        /// two beyond ResourceManager and resourceCulture.
        /// </summary>
        internal static string DB_WFPARTICIPANT_ROLE_SUPERVISOR {
            get {
                return ResourceManager.GetString("DB_WFPARTICIPANT_ROLE_SUPERVISOR", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts a group of three participant-type keys (COORDINATOR, HUMAN, ROLE) sharing one
        /// long prefix; only the final part differs, so a change to the prefix has to be repeated
        /// in all three literals and in the resource entries.
        /// </summary>
        internal static string DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_COORDINATOR {
            get {
                return ResourceManager.GetString("DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_COORDINATOR", resourceCulture);
            }
        }
        
        /// <summary>
        /// Fetches the HUMAN participant-type entry; the text is returned exactly as
        /// ResourceManager supplies it for resourceCulture.
        /// </summary>
        internal static string DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_HUMAN {
            get {
                return ResourceManager.GetString("DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_HUMAN", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last of the participant-type keys; note that ROLE here is a separate key from the three
        /// ROLE_ keys above, which use a different prefix.
        /// </summary>
        internal static string DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_ROLE {
            get {
                return ResourceManager.GetString("DB_WFPARTICIPANT_TYPE_ID_PARTICIPANT_TYPE_ROLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Begins four process-status keys (ACTIVE, ARCHIVE, DEV, TEST); each getter is
        /// independent, so adding a new status means adding both a property and a matching resource
        /// entry.
        /// </summary>
        internal static string DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_ACTIVE {
            get {
                return ResourceManager.GetString("DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_ACTIVE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Archive status text; like its neighbours it does no formatting or trimming of the value
        /// it receives.
        /// </summary>
        internal static string DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_ARCHIVE {
            get {
                return ResourceManager.GetString("DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_ARCHIVE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up the DEV status entry under resourceCulture.
        /// </summary>
        internal static string DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_DEV {
            get {
                return ResourceManager.GetString("DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_DEV", resourceCulture);
            }
        }
        
        /// <summary>
        /// Looks up the TEST status entry, the last of the four process-status keys.
        /// </summary>
        internal static string DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_TEST {
            get {
                return ResourceManager.GetString("DB_WFPROCESS_STATUS_ID_PROCESS_STATUS_TEST", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key ends in lowercase (closed), unlike the uppercase DB_ keys above; the literal is
        /// passed as written, so the resource entry name must keep that same casing.
        /// </summary>
        internal static string DB_WFSTATE_ID_STATE_closed {
            get {
                return ResourceManager.GetString("DB_WFSTATE_ID_STATE_closed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lowercase-suffix rule as the closed state: the key is used verbatim.
        /// </summary>
        internal static string DB_WFSTATE_ID_STATE_open {
            get {
                return ResourceManager.GetString("DB_WFSTATE_ID_STATE_open", resourceCulture);
            }
        }
        
        /// <summary>
        /// First of the delegation e-mail keys; these return only text, and any sending or template
        /// handling happens in the code that reads them.
        /// </summary>
        internal static string DelegationEmailCannotFindTemplateFiles {
            get {
                return ResourceManager.GetString("DelegationEmailCannotFindTemplateFiles", resourceCulture);
            }
        }
        
        /// <summary>
        /// Fetches the delegation e-mail entry named for an undefined date; whether the text
        /// carries placeholders is not decided here, since the value is returned unchanged.
        /// </summary>
        internal static string DelegationEmailDateNotDefined {
            get {
                return ResourceManager.GetString("DelegationEmailDateNotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns the entry whose key names the delegation notification subject; any values to
        /// insert are added by the caller after this read.
        /// </summary>
        internal static string DelegationEmailNotificationSubject {
            get {
                return ResourceManager.GetString("DelegationEmailNotificationSubject", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delegation e-mail not-sent text; a separate key from the NoEmail variant that follows,
        /// so each needs its own entry.
        /// </summary>
        internal static string DelegationEmailNotSent {
            get {
                return ResourceManager.GetString("DelegationEmailNotSent", resourceCulture);
            }
        }
        
        /// <summary>
        /// The NotSentNoEmail key is distinct from NotSent above; editing one resource entry does
        /// not change the other.
        /// </summary>
        internal static string DelegationEmailNotSentNoEmail {
            get {
                return ResourceManager.GetString("DelegationEmailNotSentNoEmail", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts the delegation form alert keys; the getters perform no validation themselves,
        /// they only supply the alert text.
        /// </summary>
        internal static string DelegationFormAlertConsistentDate {
            get {
                return ResourceManager.GetString("DelegationFormAlertConsistentDate", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled exactly as in the property name (with the letter l before Delegated);
        /// the resource entry must use that same spelling for the lookup to find it.
        /// </summary>
        internal static string DelegationFormAlertlDelegatedUserSame {
            get {
                return ResourceManager.GetString("DelegationFormAlertlDelegatedUserSame", resourceCulture);
            }
        }
        
        /// <summary>
        /// Alert text for a missing delegated user, fetched fresh on each read.
        /// </summary>
        internal static string DelegationFormAlertNullDelegatedUser {
            get {
                return ResourceManager.GetString("DelegationFormAlertNullDelegatedUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Alert text keyed for a missing date, returned as ResourceManager gives it.
        /// </summary>
        internal static string DelegationFormAlertNullOneDate {
            get {
                return ResourceManager.GetString("DelegationFormAlertNullOneDate", resourceCulture);
            }
        }
        
        /// <summary>
        /// Alert text keyed for a missing participant.
        /// </summary>
        internal static string DelegationFormAlertNullParticipant {
            get {
                return ResourceManager.GetString("DelegationFormAlertNullParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        /// Alert text keyed for a missing user; distinct from DelegationUserSelectFormAlertNullUser
        /// further down, which is a separate key.
        /// </summary>
        internal static string DelegationFormAlertNullUser {
            get {
                return ResourceManager.GetString("DelegationFormAlertNullUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Begins the delegation form body field labels; each label is its own key, so field order
        /// on screen is not expressed here.
        /// </summary>
        internal static string DelegationFormBodyAddParametersField {
            get {
                return ResourceManager.GetString("DelegationFormBodyAddParametersField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label entry for the delegated-user field.
        /// </summary>
        internal static string DelegationFormBodyDelegatedUserField {
            get {
                return ResourceManager.GetString("DelegationFormBodyDelegatedUserField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label entry keyed From; compare DelegationFormHeaderFilterFrom and
        /// DelegationListBodyCellHeaderFrom, which are separate keys that can hold different text.
        /// </summary>
        internal static string DelegationFormBodyFromField {
            get {
                return ResourceManager.GetString("DelegationFormBodyFromField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label entry for the participant field.
        /// </summary>
        internal static string DelegationFormBodyParticipantField {
            get {
                return ResourceManager.GetString("DelegationFormBodyParticipantField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label entry for the process field.
        /// </summary>
        internal static string DelegationFormBodyProcessField {
            get {
                return ResourceManager.GetString("DelegationFormBodyProcessField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label entry keyed To, paired with the From label above.
        /// </summary>
        internal static string DelegationFormBodyToField {
            get {
                return ResourceManager.GetString("DelegationFormBodyToField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label entry for the user field, last of the body field keys.
        /// </summary>
        internal static string DelegationFormBodyUserField {
            get {
                return ResourceManager.GetString("DelegationFormBodyUserField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Confirmation text for delegation notification, looked up under resourceCulture on each
        /// access.
        /// </summary>
        internal static string DelegationFormConfirmNotification {
            get {
                return ResourceManager.GetString("DelegationFormConfirmNotification", resourceCulture);
            }
        }
        
        /// <summary>
        /// Start of three footer button labels (Add, Del, Save); each is a separate lookup.
        /// </summary>
        internal static string DelegationFormFooterAddButton {
            get {
                return ResourceManager.GetString("DelegationFormFooterAddButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete button label for the delegation form footer.
        /// </summary>
        internal static string DelegationFormFooterDelButton {
            get {
                return ResourceManager.GetString("DelegationFormFooterDelButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save button label for the delegation form footer.
        /// </summary>
        internal static string DelegationFormFooterSaveButton {
            get {
                return ResourceManager.GetString("DelegationFormFooterSaveButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Header text for an existing delegation's information; the NewDelegationInformation key
        /// further down is a separate entry.
        /// </summary>
        internal static string DelegationFormHeaderDelegationInformation {
            get {
                return ResourceManager.GetString("DelegationFormHeaderDelegationInformation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts the delegation filter header keys; the getters hold no filter state, they only
        /// return labels.
        /// </summary>
        internal static string DelegationFormHeaderFilterActiveDelegations {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterActiveDelegations", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter option keyed All.
        /// </summary>
        internal static string DelegationFormHeaderFilterAll {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterAll", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter header keyed DelegatedUser.
        /// </summary>
        internal static string DelegationFormHeaderFilterDelegatedUser {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterDelegatedUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter header keyed From.
        /// </summary>
        internal static string DelegationFormHeaderFilterFrom {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterFrom", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter OK button label; a different key from DelegationUserSelectFooterButtonOk.
        /// </summary>
        internal static string DelegationFormHeaderFilterOkButton {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterOkButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter header keyed Participant.
        /// </summary>
        internal static string DelegationFormHeaderFilterParticipant {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter header keyed Process.
        /// </summary>
        internal static string DelegationFormHeaderFilterProcess {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterProcess", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter header keyed SearchOn.
        /// </summary>
        internal static string DelegationFormHeaderFilterSearchOn {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterSearchOn", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter header keyed Select.
        /// </summary>
        internal static string DelegationFormHeaderFilterSelect {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterSelect", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter header keyed To.
        /// </summary>
        internal static string DelegationFormHeaderFilterTo {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterTo", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter header keyed User, last of the delegation filter keys.
        /// </summary>
        internal static string DelegationFormHeaderFilterUser {
            get {
                return ResourceManager.GetString("DelegationFormHeaderFilterUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Header text for new-delegation information, kept apart from the existing-delegation
        /// header key.
        /// </summary>
        internal static string DelegationFormHeaderNewDelegationInformation {
            get {
                return ResourceManager.GetString("DelegationFormHeaderNewDelegationInformation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delegation title keys follow: one extra-title entry and three title entries (form, list,
        /// new).
        /// </summary>
        internal static string DelegationHeaderExtraTitle {
            get {
                return ResourceManager.GetString("DelegationHeaderExtraTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title for the delegation form view.
        /// </summary>
        internal static string DelegationHeaderTitleDelegationForm {
            get {
                return ResourceManager.GetString("DelegationHeaderTitleDelegationForm", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title for the delegations list view.
        /// </summary>
        internal static string DelegationHeaderTitleDelegationsList {
            get {
                return ResourceManager.GetString("DelegationHeaderTitleDelegationsList", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title for the new-delegation view.
        /// </summary>
        internal static string DelegationHeaderTitleNewDelegation {
            get {
                return ResourceManager.GetString("DelegationHeaderTitleNewDelegation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts six list column header keys for delegations, one per column; adding a column
        /// needs both a new property and a new entry.
        /// </summary>
        internal static string DelegationListBodyCellHeaderDelegatedUser {
            get {
                return ResourceManager.GetString("DelegationListBodyCellHeaderDelegatedUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header keyed From.
        /// </summary>
        internal static string DelegationListBodyCellHeaderFrom {
            get {
                return ResourceManager.GetString("DelegationListBodyCellHeaderFrom", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header keyed Participant.
        /// </summary>
        internal static string DelegationListBodyCellHeaderParticipant {
            get {
                return ResourceManager.GetString("DelegationListBodyCellHeaderParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header keyed Process.
        /// </summary>
        internal static string DelegationListBodyCellHeaderProcess {
            get {
                return ResourceManager.GetString("DelegationListBodyCellHeaderProcess", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header keyed To.
        /// </summary>
        internal static string DelegationListBodyCellHeaderTo {
            get {
                return ResourceManager.GetString("DelegationListBodyCellHeaderTo", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header keyed User, last of the six.
        /// </summary>
        internal static string DelegationListBodyCellHeaderUser {
            get {
                return ResourceManager.GetString("DelegationListBodyCellHeaderUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Three keys ending _0, _1 and _N are looked up independently; nothing here chooses
        /// between them, so picking the one that fits a count is done by the caller.
        /// </summary>
        internal static string DelegationListHeaderDelegationsFound_0 {
            get {
                return ResourceManager.GetString("DelegationListHeaderDelegationsFound_0", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _1 variant of the delegations-found text.
        /// </summary>
        internal static string DelegationListHeaderDelegationsFound_1 {
            get {
                return ResourceManager.GetString("DelegationListHeaderDelegationsFound_1", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _N variant; if it contains a placeholder for the number, filling it in happens
        /// outside this getter.
        /// </summary>
        internal static string DelegationListHeaderDelegationsFound_N {
            get {
                return ResourceManager.GetString("DelegationListHeaderDelegationsFound_N", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete label in the delegation list header.
        /// </summary>
        internal static string DelegationListHeaderDelete {
            get {
                return ResourceManager.GetString("DelegationListHeaderDelete", resourceCulture);
            }
        }
        
        /// <summary>
        /// Menu text for creating a new delegation.
        /// </summary>
        internal static string DelegationMenuNewDelegation {
            get {
                return ResourceManager.GetString("DelegationMenuNewDelegation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Menu text for refreshing the delegations list.
        /// </summary>
        internal static string DelegationMenuRefreshDelegationsList {
            get {
                return ResourceManager.GetString("DelegationMenuRefreshDelegationsList", resourceCulture);
            }
        }
        
        /// <summary>
        /// Page title entry for the delegation pages.
        /// </summary>
        internal static string DelegationPageTitle {
            get {
                return ResourceManager.GetString("DelegationPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Begins the delegation user-select dialog keys; DelegatedHeaderExtraTitle is a separate
        /// entry from the plain HeaderExtraTitle a few keys down.
        /// </summary>
        internal static string DelegationUserSelectDelegatedHeaderExtraTitle {
            get {
                return ResourceManager.GetString("DelegationUserSelectDelegatedHeaderExtraTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cancel button label for the user-select dialog.
        /// </summary>
        internal static string DelegationUserSelectFooterButtonCancel {
            get {
                return ResourceManager.GetString("DelegationUserSelectFooterButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        /// OK button label for the user-select dialog.
        /// </summary>
        internal static string DelegationUserSelectFooterButtonOk {
            get {
                return ResourceManager.GetString("DelegationUserSelectFooterButtonOk", resourceCulture);
            }
        }
        
        /// <summary>
        /// Alert text for no selected user in the user-select dialog.
        /// </summary>
        internal static string DelegationUserSelectFormAlertNullUser {
            get {
                return ResourceManager.GetString("DelegationUserSelectFormAlertNullUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Extra title for the user-select dialog header.
        /// </summary>
        internal static string DelegationUserSelectHeaderExtraTitle {
            get {
                return ResourceManager.GetString("DelegationUserSelectHeaderExtraTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Main header title for the user-select dialog.
        /// </summary>
        internal static string DelegationUserSelectHeaderTitleUserSelect {
            get {
                return ResourceManager.GetString("DelegationUserSelectHeaderTitleUserSelect", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label keyed Filter in the user-select dialog.
        /// </summary>
        internal static string DelegationUserSelectLabelFilter {
            get {
                return ResourceManager.GetString("DelegationUserSelectLabelFilter", resourceCulture);
            }
        }
        
        /// <summary>
        /// Window title for the user-select dialog, last of that group.
        /// </summary>
        internal static string DelegationUserSelectWindowTitle {
            get {
                return ResourceManager.GetString("DelegationUserSelectWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns whatever string the DeleteIcon entry holds, through the same GetString call as
        /// the text labels; the getter does not interpret it.
        /// </summary>
        internal static string DeleteIcon {
            get {
                return ResourceManager.GetString("DeleteIcon", resourceCulture);
            }
        }
        
        /// <summary>
        /// First of the directory keys; DirectoryErrorTitle is fetched like any other entry and has
        /// no link to how errors are raised.
        /// </summary>
        internal static string DirectoryErrorTitle {
            get {
                return ResourceManager.GetString("DirectoryErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts the directory form alert keys used for description and name checks; the checks
        /// themselves are not performed here.
        /// </summary>
        internal static string DirectoryFormBodyAlertDescription {
            get {
                return ResourceManager.GetString("DirectoryFormBodyAlertDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Alert text keyed for a space character in the description.
        /// </summary>
        internal static string DirectoryFormBodyAlertDescriptionSpaceChar {
            get {
                return ResourceManager.GetString("DirectoryFormBodyAlertDescriptionSpaceChar", resourceCulture);
            }
        }
        
        /// <summary>
        /// Alert text keyed for a space character in the name.
        /// </summary>
        internal static string DirectoryFormBodyAlertNameSpaceChar {
            get {
                return ResourceManager.GetString("DirectoryFormBodyAlertNameSpaceChar", resourceCulture);
            }
        }
        
        /// <summary>
        /// Alert text keyed for a non-unique name; ErrorDescriptionDirectoryNameAlreadyInUse
        /// further down is a different key.
        /// </summary>
        internal static string DirectoryFormBodyAlertUniqueName {
            get {
                return ResourceManager.GetString("DirectoryFormBodyAlertUniqueName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label and explanation come in pairs here (Field and FieldText); each half is its own
        /// key, so changing one entry leaves its partner as it was.
        /// </summary>
        internal static string DirectoryFormBodyAuthField {
            get {
                return ResourceManager.GetString("DirectoryFormBodyAuthField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Explanatory text paired with the Auth field label.
        /// </summary>
        internal static string DirectoryFormBodyAuthFieldText {
            get {
                return ResourceManager.GetString("DirectoryFormBodyAuthFieldText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text for a directory that cannot be deleted.
        /// </summary>
        internal static string DirectoryFormBodyCantDelete {
            get {
                return ResourceManager.GetString("DirectoryFormBodyCantDelete", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label for the default-directory field; its explanation is the next key.
        /// </summary>
        internal static string DirectoryFormBodyDefaultDirField {
            get {
                return ResourceManager.GetString("DirectoryFormBodyDefaultDirField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Explanation paired with the default-directory label.
        /// </summary>
        internal static string DirectoryFormBodyDefaultDirFieldText {
            get {
                return ResourceManager.GetString("DirectoryFormBodyDefaultDirFieldText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label for the directory description field.
        /// </summary>
        internal static string DirectoryFormBodyDescriptionField {
            get {
                return ResourceManager.GetString("DirectoryFormBodyDescriptionField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label for the display-order field.
        /// </summary>
        internal static string DirectoryFormBodyDispOrderField {
            get {
                return ResourceManager.GetString("DirectoryFormBodyDispOrderField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label for the directory name field.
        /// </summary>
        internal static string DirectoryFormBodyNameField {
            get {
                return ResourceManager.GetString("DirectoryFormBodyNameField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label for the renew button in the directory form body.
        /// </summary>
        internal static string DirectoryFormBodyRenewButton {
            get {
                return ResourceManager.GetString("DirectoryFormBodyRenewButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label for the users password management field; the FieldText key after it holds its
        /// explanation.
        /// </summary>
        internal static string DirectoryFormBodyUsersPasswordManagementField {
            get {
                return ResourceManager.GetString("DirectoryFormBodyUsersPasswordManagementField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Explanation paired with the password management label.
        /// </summary>
        internal static string DirectoryFormBodyUsersPasswordManagementFieldText {
            get {
                return ResourceManager.GetString("DirectoryFormBodyUsersPasswordManagementFieldText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Directory filter label keyed Description.
        /// </summary>
        internal static string DirectoryFormFilterDescription {
            get {
                return ResourceManager.GetString("DirectoryFormFilterDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Directory filter label keyed Name.
        /// </summary>
        internal static string DirectoryFormFilterName {
            get {
                return ResourceManager.GetString("DirectoryFormFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Submit button label for the directory filter.
        /// </summary>
        internal static string DirectoryFormFilterSubmitButton {
            get {
                return ResourceManager.GetString("DirectoryFormFilterSubmitButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts the directory form footer keys: Add, Del, not-updatable notice, Save, and two
        /// synchronisation buttons.
        /// </summary>
        internal static string DirectoryFormFooterAddButton {
            get {
                return ResourceManager.GetString("DirectoryFormFooterAddButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete button label for the directory form footer.
        /// </summary>
        internal static string DirectoryFormFooterDelButton {
            get {
                return ResourceManager.GetString("DirectoryFormFooterDelButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Footer notice text for a directory that cannot be updated.
        /// </summary>
        internal static string DirectoryFormFooterDirectoryNotUpdatable {
            get {
                return ResourceManager.GetString("DirectoryFormFooterDirectoryNotUpdatable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save button label for the directory form footer.
        /// </summary>
        internal static string DirectoryFormFooterSaveButton {
            get {
                return ResourceManager.GetString("DirectoryFormFooterSaveButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label for the synchronise button.
        /// </summary>
        internal static string DirectoryFormFooterSynchButton {
            get {
                return ResourceManager.GetString("DirectoryFormFooterSynchButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label for the synchronisation test button, separate from the plain synchronise label.
        /// </summary>
        internal static string DirectoryFormFooterSynchTestButton {
            get {
                return ResourceManager.GetString("DirectoryFormFooterSynchTestButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Header text for directory information; DrectoryFormHeaderDirectoryInformation below is a
        /// separate key with its own entry.
        /// </summary>
        internal static string DirectoryFormHeaderDirectoryInformation {
            get {
                return ResourceManager.GetString("DirectoryFormHeaderDirectoryInformation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts directory filter header keys (FilterOn, FilterOnDirectory, and three SearchOn
        /// variants).
        /// </summary>
        internal static string DirectoryFormHeaderFilterOn {
            get {
                return ResourceManager.GetString("DirectoryFormHeaderFilterOn", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter header keyed FilterOnDirectory.
        /// </summary>
        internal static string DirectoryFormHeaderFilterOnDirectory {
            get {
                return ResourceManager.GetString("DirectoryFormHeaderFilterOnDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter header keyed SearchOn.
        /// </summary>
        internal static string DirectoryFormHeaderFilterSearchOn {
            get {
                return ResourceManager.GetString("DirectoryFormHeaderFilterSearchOn", resourceCulture);
            }
        }
        
        /// <summary>
        /// SearchOn variant keyed Description.
        /// </summary>
        internal static string DirectoryFormHeaderFilterSearchOnDescription {
            get {
                return ResourceManager.GetString("DirectoryFormHeaderFilterSearchOnDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// SearchOn variant keyed Name.
        /// </summary>
        internal static string DirectoryFormHeaderFilterSearchOnName {
            get {
                return ResourceManager.GetString("DirectoryFormHeaderFilterSearchOnName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Header text for new-directory information.
        /// </summary>
        internal static string DirectoryFormHeaderNewDirectoryInformation {
            get {
                return ResourceManager.GetString("DirectoryFormHeaderNewDirectoryInformation", resourceCulture);
            }
        }
        
        /// <summary>
        /// These three keys carry Js in their names, but the getters return the same plain strings
        /// as the others; any escaping needed to place the text in script is the caller's job.
        /// </summary>
        internal static string DirectoryFormJsLaunchSynchro {
            get {
                return ResourceManager.GetString("DirectoryFormJsLaunchSynchro", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text keyed for modified data.
        /// </summary>
        internal static string DirectoryFormJsModifiedData {
            get {
                return ResourceManager.GetString("DirectoryFormJsModifiedData", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text keyed for testing synchronisation, distinct from the launch key above.
        /// </summary>
        internal static string DirectoryFormJsTestSynchro {
            get {
                return ResourceManager.GetString("DirectoryFormJsTestSynchro", resourceCulture);
            }
        }
        
        /// <summary>
        /// Directory title keys: one extra title and three titles (list, form, new).
        /// </summary>
        internal static string DirectoryHeaderExtraTitle {
            get {
                return ResourceManager.GetString("DirectoryHeaderExtraTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title for the directories list.
        /// </summary>
        internal static string DirectoryHeaderTitleDirectoriesList {
            get {
                return ResourceManager.GetString("DirectoryHeaderTitleDirectoriesList", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title for the directory form.
        /// </summary>
        internal static string DirectoryHeaderTitleDirectoryForm {
            get {
                return ResourceManager.GetString("DirectoryHeaderTitleDirectoryForm", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title for a new directory.
        /// </summary>
        internal static string DirectoryHeaderTitleNewDirectory {
            get {
                return ResourceManager.GetString("DirectoryHeaderTitleNewDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts directory list column headers (Description, Groups, Name, Order, Users).
        /// </summary>
        internal static string DirectoryListBodyCellHeaderDescription {
            get {
                return ResourceManager.GetString("DirectoryListBodyCellHeaderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header keyed Groups.
        /// </summary>
        internal static string DirectoryListBodyCellHeaderGroups {
            get {
                return ResourceManager.GetString("DirectoryListBodyCellHeaderGroups", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header keyed Name.
        /// </summary>
        internal static string DirectoryListBodyCellHeaderName {
            get {
                return ResourceManager.GetString("DirectoryListBodyCellHeaderName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header keyed Order.
        /// </summary>
        internal static string DirectoryListBodyCellHeaderOrder {
            get {
                return ResourceManager.GetString("DirectoryListBodyCellHeaderOrder", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header keyed Users.
        /// </summary>
        internal static string DirectoryListBodyCellHeaderUsers {
            get {
                return ResourceManager.GetString("DirectoryListBodyCellHeaderUsers", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text shown for no associated group, looked up per read.
        /// </summary>
        internal static string DirectoryListBodyNoAssociatedGroup {
            get {
                return ResourceManager.GetString("DirectoryListBodyNoAssociatedGroup", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text shown for no associated user.
        /// </summary>
        internal static string DirectoryListBodyNoAssociatedUser {
            get {
                return ResourceManager.GetString("DirectoryListBodyNoAssociatedUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete link text in the directory list header.
        /// </summary>
        internal static string DirectoryListHeaderDeleteLink {
            get {
                return ResourceManager.GetString("DirectoryListHeaderDeleteLink", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same _0, _1, _N pattern as the delegation list: three independent lookups, with the
        /// choice left to the caller.
        /// </summary>
        internal static string DirectoryListHeaderDirectoriesFound_0 {
            get {
                return ResourceManager.GetString("DirectoryListHeaderDirectoriesFound_0", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _1 variant for directories found.
        /// </summary>
        internal static string DirectoryListHeaderDirectoriesFound_1 {
            get {
                return ResourceManager.GetString("DirectoryListHeaderDirectoriesFound_1", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _N variant for directories found.
        /// </summary>
        internal static string DirectoryListHeaderDirectoriesFound_N {
            get {
                return ResourceManager.GetString("DirectoryListHeaderDirectoriesFound_N", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text keyed for no record found; a different key from the _0 variant above.
        /// </summary>
        internal static string DirectoryListHeaderNoRecordFound {
            get {
                return ResourceManager.GetString("DirectoryListHeaderNoRecordFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// Paging text for the directory list header; any numbers it needs are inserted by the
        /// caller.
        /// </summary>
        internal static string DirectoryListHeaderPaging {
            get {
                return ResourceManager.GetString("DirectoryListHeaderPaging", resourceCulture);
            }
        }
        
        /// <summary>
        /// Directory menu keys: edit mapping, new directory, refresh list.
        /// </summary>
        internal static string DirectoryMenuEditMapping {
            get {
                return ResourceManager.GetString("DirectoryMenuEditMapping", resourceCulture);
            }
        }
        
        /// <summary>
        /// Menu text for a new directory.
        /// </summary>
        internal static string DirectoryMenuNewDirectory {
            get {
                return ResourceManager.GetString("DirectoryMenuNewDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        /// Menu text for refreshing the directories list.
        /// </summary>
        internal static string DirectoryMenuRefreshDirectoriesList {
            get {
                return ResourceManager.GetString("DirectoryMenuRefreshDirectoriesList", resourceCulture);
            }
        }
        
        /// <summary>
        /// Page title entry for the directory pages.
        /// </summary>
        internal static string DirectoryPageTitle {
            get {
                return ResourceManager.GetString("DirectoryPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts the directory select keys: two footer buttons, three body form labels, a
        /// participant panel label and a page title.
        /// </summary>
        internal static string DirectorySelectFooterButtonClose {
            get {
                return ResourceManager.GetString("DirectorySelectFooterButtonClose", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save button label for directory select.
        /// </summary>
        internal static string DirectorySelectFooterButtonSave {
            get {
                return ResourceManager.GetString("DirectorySelectFooterButtonSave", resourceCulture);
            }
        }
        
        /// <summary>
        /// Body form label keyed Available.
        /// </summary>
        internal static string DirectorySelectMainPanelBodyFormAvailable {
            get {
                return ResourceManager.GetString("DirectorySelectMainPanelBodyFormAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Body form label keyed LastName.
        /// </summary>
        internal static string DirectorySelectMainPanelBodyFormLastName {
            get {
                return ResourceManager.GetString("DirectorySelectMainPanelBodyFormLastName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Body form label keyed Selected.
        /// </summary>
        internal static string DirectorySelectMainPanelBodyFormSelected {
            get {
                return ResourceManager.GetString("DirectorySelectMainPanelBodyFormSelected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Panel label keyed Participant.
        /// </summary>
        internal static string DirectorySelectMainPanelParticipant {
            get {
                return ResourceManager.GetString("DirectorySelectMainPanelParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        /// Page title for directory select.
        /// </summary>
        internal static string DirectorySelectPageTitle {
            get {
                return ResourceManager.GetString("DirectorySelectPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key begins Drectory and is used exactly as written; it is independent of the
        /// Directory-prefixed header key, so both entries must exist if both properties are read.
        /// </summary>
        internal static string DrectoryFormHeaderDirectoryInformation {
            get {
                return ResourceManager.GetString("DrectoryFormHeaderDirectoryInformation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Six duration unit keys (Day, Hour, Minute, Month, Second, Year). For example, reading
        /// DurationUnitHour calls GetString with "DurationUnitHour" and resourceCulture and returns
        /// that entry.
        /// </summary>
        internal static string DurationUnitDay {
            get {
                return ResourceManager.GetString("DurationUnitDay", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unit label keyed Hour.
        /// </summary>
        internal static string DurationUnitHour {
            get {
                return ResourceManager.GetString("DurationUnitHour", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unit label keyed Minute.
        /// </summary>
        internal static string DurationUnitMinute {
            get {
                return ResourceManager.GetString("DurationUnitMinute", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unit label keyed Month.
        /// </summary>
        internal static string DurationUnitMonth {
            get {
                return ResourceManager.GetString("DurationUnitMonth", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unit label keyed Second.
        /// </summary>
        internal static string DurationUnitSecond {
            get {
                return ResourceManager.GetString("DurationUnitSecond", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unit label keyed Year, last of the six.
        /// </summary>
        internal static string DurationUnitYear {
            get {
                return ResourceManager.GetString("DurationUnitYear", resourceCulture);
            }
        }
        
        /// <summary>
        /// Start of the ErrorDescription keys; they supply message text only, and raising or
        /// logging the error is done by whoever reads them.
        /// </summary>
        internal static string ErrorDescriptionActionNameLengthExceeds {
            get {
                return ResourceManager.GetString("ErrorDescriptionActionNameLengthExceeds", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a refused application deletion.
        /// </summary>
        internal static string ErrorDescriptionApplicationDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorDescriptionApplicationDeletionNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed BadQuery.
        /// </summary>
        internal static string ErrorDescriptionBadQuery {
            get {
                return ResourceManager.GetString("ErrorDescriptionBadQuery", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a folder that cannot be created.
        /// </summary>
        internal static string ErrorDescriptionCannotCreateFolder {
            get {
                return ResourceManager.GetString("ErrorDescriptionCannotCreateFolder", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for an activity that cannot be deleted while assigned as a method.
        /// </summary>
        internal static string ErrorDescriptionCannotDeleteActivityAssignAsMethod {
            get {
                return ResourceManager.GetString("ErrorDescriptionCannotDeleteActivityAssignAsMethod", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a refused data deletion; ErrorDescriptionDeletionNotAllowed below
        /// is a more general, separate key.
        /// </summary>
        internal static string ErrorDescriptionDataDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorDescriptionDataDeletionNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed DefaultValue.
        /// </summary>
        internal static string ErrorDescriptionDefaultValue {
            get {
                return ResourceManager.GetString("ErrorDescriptionDefaultValue", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed Deleted.
        /// </summary>
        internal static string ErrorDescriptionDeleted {
            get {
                return ResourceManager.GetString("ErrorDescriptionDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        /// General refused-deletion error text.
        /// </summary>
        internal static string ErrorDescriptionDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorDescriptionDeletionNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a directory name already in use.
        /// </summary>
        internal static string ErrorDescriptionDirectoryNameAlreadyInUse {
            get {
                return ResourceManager.GetString("ErrorDescriptionDirectoryNameAlreadyInUse", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a failure during deletion.
        /// </summary>
        internal static string ErrorDescriptionErrorDuringDeletion {
            get {
                return ResourceManager.GetString("ErrorDescriptionErrorDuringDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a failure during a user status update.
        /// </summary>
        internal static string ErrorDescriptionErrorDuringUserStatusUpdate {
            get {
                return ResourceManager.GetString("ErrorDescriptionErrorDuringUserStatusUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed Execution.
        /// </summary>
        internal static string ErrorDescriptionExecution {
            get {
                return ResourceManager.GetString("ErrorDescriptionExecution", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for an existing Scim connector.
        /// </summary>
        internal static string ErrorDescriptionExistingScimConnector {
            get {
                return ResourceManager.GetString("ErrorDescriptionExistingScimConnector", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for an existing self-provisioning connector.
        /// </summary>
        internal static string ErrorDescriptionExistingSelfProvisioningConnector {
            get {
                return ResourceManager.GetString("ErrorDescriptionExistingSelfProvisioningConnector", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a group name already in use.
        /// </summary>
        internal static string ErrorDescriptionGroupNameAlreadyInUse {
            get {
                return ResourceManager.GetString("ErrorDescriptionGroupNameAlreadyInUse", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed Importing.
        /// </summary>
        internal static string ErrorDescriptionImporting {
            get {
                return ResourceManager.GetString("ErrorDescriptionImporting", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for an invalid WSDL; the Uri variant after it is a separate key.
        /// </summary>
        internal static string ErrorDescriptionInvalidWSDL {
            get {
                return ResourceManager.GetString("ErrorDescriptionInvalidWSDL", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for an invalid WSDL URI.
        /// </summary>
        internal static string ErrorDescriptionInvalidWSDLUri {
            get {
                return ResourceManager.GetString("ErrorDescriptionInvalidWSDLUri", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed MappingRecovery.
        /// </summary>
        internal static string ErrorDescriptionMappingRecovery {
            get {
                return ResourceManager.GetString("ErrorDescriptionMappingRecovery", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a name that is still used.
        /// </summary>
        internal static string ErrorDescriptionNameStillUsed {
            get {
                return ResourceManager.GetString("ErrorDescriptionNameStillUsed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Starts several NotUnique error keys (InRange, Name, Record and three Record variants);
        /// each is a distinct entry, so a caller has to pick the one matching the check it made.
        /// </summary>
        internal static string ErrorDescriptionNotUniqueInRange {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueInRange", resourceCulture);
            }
        }

        /// <summary>
        /// NotUnique variant keyed Name.
        /// </summary>
        internal static string ErrorDescriptionNotUniqueName {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueName", resourceCulture);
            }
        }
        
        /// <summary>
        /// NotUnique variant keyed Record, base of the three Record variants that follow.
        /// </summary>
        internal static string ErrorDescriptionNotUniqueRecord {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueRecord", resourceCulture);
            }
        }
        
        /// <summary>
        /// Record variant keyed AppName.
        /// </summary>
        internal static string ErrorDescriptionNotUniqueRecordAppName {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueRecordAppName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Record variant keyed ParameterName.
        /// </summary>
        internal static string ErrorDescriptionNotUniqueRecordParameterName {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueRecordParameterName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Record variant keyed ProcessFolderName.
        /// </summary>
        internal static string ErrorDescriptionNotUniqueRecordProcessFolderName {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueRecordProcessFolderName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for no web method selected.
        /// </summary>
        internal static string ErrorDescriptionNoWebMethodSelected {
            get {
                return ResourceManager.GetString("ErrorDescriptionNoWebMethodSelected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed ProcessActivation.
        /// </summary>
        internal static string ErrorDescriptionProcessActivation {
            get {
                return ResourceManager.GetString("ErrorDescriptionProcessActivation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a refused process folder deletion.
        /// </summary>
        internal static string ErrorDescriptionProcessFolderDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorDescriptionProcessFolderDeletionNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a process name that is too long;
        /// ErrorDescriptionActionNameLengthExceeds is the matching key for action names.
        /// </summary>
        internal static string ErrorDescriptionProcessNameLengthExceeds {
            get {
                return ResourceManager.GetString("ErrorDescriptionProcessNameLengthExceeds", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for a proxy DLL deletion; the MultiDeletion key after it is separate.
        /// </summary>
        internal static string ErrorDescriptionProxyDLLDeletion {
            get {
                return ResourceManager.GetString("ErrorDescriptionProxyDLLDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed for deleting several proxy DLLs, fetched like every other property here
        /// through ResourceManager with resourceCulture.
        /// </summary>
        internal static string ErrorDescriptionProxyDLLMultiDeletion {
            get {
                return ResourceManager.GetString("ErrorDescriptionProxyDLLMultiDeletion", resourceCulture);
            }
        }
    }
}
