/*
 * Exposes localized text for the administration web UI as internal static read-only string
 * properties on the partial Resource class, one property per resource key. Every getter passes its
 * own name as the key to ResourceManager.GetString, together with the shared resourceCulture
 * member. Because no property caches its result, each read does a fresh lookup and reflects
 * whatever culture resourceCulture holds at that moment. The properties share no state other than
 * those two members and need no order of calls. The keys cover navigation panels, tooltips, the
 * user form and user list, filters and user-selection dialogs.
 */
namespace Selnotec.Workflow.Web.UI.Administration {
    internal partial class Resource {
        
        /// <summary>
        /// Navigation-panel strings begin here. Each property in the file follows the same pattern:
        /// the property name and the key string are spelled identically, so renaming one without
        /// the other makes the lookup miss.
        /// </summary>
        internal static string TocGlobalInfoPanelGlobalInformation {
            get {
                // ResourceManager.GetString returns null when the key is absent, rather than
                // throwing, so a mismatched key shows up as a null string at the point of use.
                // When resourceCulture is null, the lookup uses the current thread's UI culture
                // instead.
                return ResourceManager.GetString("TocGlobalInfoPanelGlobalInformation", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup falls back from the requested culture to its parent cultures and then to the
        /// neutral resources, so a key missing from one translation still resolves if the neutral
        /// set has it.
        /// </summary>
        internal static string TocGlobalInfoPanelParticipants {
            get {
                return ResourceManager.GetString("TocGlobalInfoPanelParticipants", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys are matched case-sensitively by default (ResourceManager.IgnoreCase is false), so a
        /// key such as "TocGlobalListsLink" must match the resource entry's casing exactly.
        /// </summary>
        internal static string TocGlobalListsLink {
            get {
                return ResourceManager.GetString("TocGlobalListsLink", resourceCulture);
            }
        }
        
        /// <summary>
        /// A panel key and its sub-keys are independent entries; TocHomePanel and
        /// TocHomePanelLogout are looked up separately, and nothing here builds one from the other.
        /// </summary>
        internal static string TocHomePanel {
            get {
                return ResourceManager.GetString("TocHomePanel", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every getter here, this has no setter and no backing field, so the value can only
        /// be changed through the resource files, not at run time through this class.
        /// </summary>
        internal static string TocHomePanelLogout {
            get {
                return ResourceManager.GetString("TocHomePanelLogout", resourceCulture);
            }
        }
        
        /// <summary>
        /// The lookup runs again on every read, so code that reads this property in a loop repeats
        /// the dictionary search each time. ResourceManager caches the loaded resource sets, not
        /// the individual property results.
        /// </summary>
        internal static string TocMyLinksPanel {
            get {
                return ResourceManager.GetString("TocMyLinksPanel", resourceCulture);
            }
        }
        
        /// <summary>
        /// If no resource set can be found for the culture or any fallback, including the neutral
        /// one, GetString throws MissingManifestResourceException instead of returning null.
        /// </summary>
        internal static string TocPortalLink {
            get {
                return ResourceManager.GetString("TocPortalLink", resourceCulture);
            }
        }
        
        /// <summary>
        /// The processes panel has one sub-key, TocProcessesPanelFolders, which follows; the two
        /// are read independently.
        /// </summary>
        internal static string TocProcessesPanel {
            get {
                return ResourceManager.GetString("TocProcessesPanel", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like its siblings, this returns null rather than an empty string when the entry is
        /// missing. Callers that concatenate it will get no text, but callers that call members on
        /// it will throw.
        /// </summary>
        internal static string TocProcessesPanelFolders {
            get {
                return ResourceManager.GetString("TocProcessesPanelFolders", resourceCulture);
            }
        }
        
        /// <summary>
        /// The statistics panel is followed by four sub-keys (ByProcess, Data, General,
        /// Scoreboards). They are listed alphabetically here, which is not necessarily the order in
        /// which any menu shows them.
        /// </summary>
        internal static string TocStatisticsPanel {
            get {
                return ResourceManager.GetString("TocStatisticsPanel", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup as the panel title above, with its own key; changing the panel string has no
        /// effect on this one.
        /// </summary>
        internal static string TocStatisticsPanelByProcess {
            get {
                return ResourceManager.GetString("TocStatisticsPanelByProcess", resourceCulture);
            }
        }
        
        /// <summary>
        /// Retrieved with the same resourceCulture as every other property, so all strings read at
        /// the same moment come from the same culture.
        /// </summary>
        internal static string TocStatisticsPanelData {
            get {
                return ResourceManager.GetString("TocStatisticsPanelData", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reads the entry named TocStatisticsPanelGeneral; the word "General" is part of the key,
        /// not a culture or category selector.
        /// </summary>
        internal static string TocStatisticsPanelGeneral {
            get {
                return ResourceManager.GetString("TocStatisticsPanelGeneral", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last of the navigation-panel keys; tooltip keys follow.
        /// </summary>
        internal static string TocStatisticsPanelScoreboards {
            get {
                return ResourceManager.GetString("TocStatisticsPanelScoreboards", resourceCulture);
            }
        }
        
        /// <summary>
        /// Tooltip strings begin here. GetString throws InvalidOperationException if the entry
        /// under this key exists but holds a non-string object, so each key must map to a string
        /// resource.
        /// </summary>
        internal static string TooltipAddConditionException {
            get {
                return ResourceManager.GetString("TooltipAddConditionException", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as every other getter; the key is the literal "TooltipAddParameterLink".
        /// </summary>
        internal static string TooltipAddParameterLink {
            get {
                return ResourceManager.GetString("TooltipAddParameterLink", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key carries the full name "TooltipDeleteTransitionTo"; GetString does no partial or
        /// prefix matching, so a shorter entry name would not be found.
        /// </summary>
        internal static string TooltipDeleteTransitionTo {
            get {
                return ResourceManager.GetString("TooltipDeleteTransitionTo", resourceCulture);
            }
        }
        
        /// <summary>
        /// TooltipDownArrow and TooltipUpArrow are separate entries; neither is derived from the
        /// other.
        /// </summary>
        internal static string TooltipDownArrow {
            get {
                return ResourceManager.GetString("TooltipDownArrow", resourceCulture);
            }
        }
        
        /// <summary>
        /// This generic edit tooltip is a single entry. Any screen that reads it gets the same text
        /// for the current culture.
        /// </summary>
        internal static string TooltipEdit {
            get {
                return ResourceManager.GetString("TooltipEdit", resourceCulture);
            }
        }
        
        /// <summary>
        /// Independent of UserFormBodyEmailField and the other e-mail keys; each is its own entry
        /// in the resource set.
        /// </summary>
        internal static string TooltipEditEmailAddresses {
            get {
                return ResourceManager.GetString("TooltipEditEmailAddresses", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read on every access with the culture current at that moment, so switching
        /// resourceCulture between two reads yields the two cultures' texts.
        /// </summary>
        internal static string TooltipLaunchATestRequest {
            get {
                return ResourceManager.GetString("TooltipLaunchATestRequest", resourceCulture);
            }
        }
        
        /// <summary>
        /// Plain getter; it only forwards to GetString and has no other effect.
        /// </summary>
        internal static string TooltipNextActions {
            get {
                return ResourceManager.GetString("TooltipNextActions", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key includes "Notification", so it is a distinct entry from the other delete keys
        /// such as UserListHeaderDeleteLink.
        /// </summary>
        internal static string TooltipNotificationDeleteLink {
            get {
                return ResourceManager.GetString("TooltipNotificationDeleteLink", resourceCulture);
            }
        }
        
        /// <summary>
        /// TooltipShowGroup, TooltipShowMembers and TooltipShowUser are three separate keys, each
        /// resolved with its own lookup.
        /// </summary>
        internal static string TooltipShowGroup {
            get {
                return ResourceManager.GetString("TooltipShowGroup", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns null if the entry is missing for every culture in the fallback chain.
        /// </summary>
        internal static string TooltipShowMembers {
            get {
                return ResourceManager.GetString("TooltipShowMembers", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its neighbours, keyed by its own name.
        /// </summary>
        internal static string TooltipShowUser {
            get {
                return ResourceManager.GetString("TooltipShowUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only the tooltip text is read here; no date is formatted or supplied by this property.
        /// </summary>
        internal static string TooltipSynchronizationLogDate {
            get {
                return ResourceManager.GetString("TooltipSynchronizationLogDate", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last tooltip key; user-confirmation and error keys follow.
        /// </summary>
        internal static string TooltipUpArrow {
            get {
                return ResourceManager.GetString("TooltipUpArrow", resourceCulture);
            }
        }
        
        /// <summary>
        /// Confirmation strings for a replace action come in a pair, this prompt and
        /// UserConfirmationReplaceOk, stored as two separate entries.
        /// </summary>
        internal static string UserConfirmationReplace {
            get {
                return ResourceManager.GetString("UserConfirmationReplace", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read independently of UserConfirmationReplace; a translation can supply one and not the
        /// other, and the missing one falls back through the culture chain.
        /// </summary>
        internal static string UserConfirmationReplaceOk {
            get {
                return ResourceManager.GetString("UserConfirmationReplaceOk", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error text keyed "UserErrorCantUpdateGroup". This property only supplies the message and
        /// performs no check of its own.
        /// </summary>
        internal static string UserErrorCantUpdateGroup {
            get {
                return ResourceManager.GetString("UserErrorCantUpdateGroup", resourceCulture);
            }
        }
        
        /// <summary>
        /// User-form body strings begin here and run alphabetically through
        /// UserFormBodyZipCodeField; the order has no effect on lookup.
        /// </summary>
        internal static string UserFormBodyAddGroupField {
            get {
                return ResourceManager.GetString("UserFormBodyAddGroupField", resourceCulture);
            }
        }
        
        /// <summary>
        /// UserFormBodyAddManagerField is a separate entry from UserFormBodyManagerField and
        /// UserFormBodyManagerRemoveAssociation below.
        /// </summary>
        internal static string UserFormBodyAddManagerField {
            get {
                return ResourceManager.GetString("UserFormBodyAddManagerField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Alert texts for validation begin here. These properties only return text; they perform
        /// no validation of names, passwords or usernames themselves.
        /// </summary>
        internal static string UserFormBodyAlertNameRequired {
            get {
                return ResourceManager.GetString("UserFormBodyAlertNameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        /// Paired with UserFormBodyAlertPasswordSpaceChar and UserFormBodyAlertUsernameSpaceChar.
        /// All three are distinct keys, so each needs its own translation entry.
        /// </summary>
        internal static string UserFormBodyAlertNameSpaceChar {
            get {
                return ResourceManager.GetString("UserFormBodyAlertNameSpaceChar", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup pattern; returns null if no culture in the chain defines the key.
        /// </summary>
        internal static string UserFormBodyAlertPasswordRequired {
            get {
                return ResourceManager.GetString("UserFormBodyAlertPasswordRequired", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every getter here, this property takes no arguments, so any value inserted into the
        /// text must be handled by the caller.
        /// </summary>
        internal static string UserFormBodyAlertPasswordSpaceChar {
            get {
                return ResourceManager.GetString("UserFormBodyAlertPasswordSpaceChar", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only returns the alert text; nothing here checks usernames for uniqueness.
        /// </summary>
        internal static string UserFormBodyAlertUniqueUsername {
            get {
                return ResourceManager.GetString("UserFormBodyAlertUniqueUsername", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last of the space-character alerts; the key differs from the name alert by the word
        /// "Username".
        /// </summary>
        internal static string UserFormBodyAlertUsernameSpaceChar {
            get {
                return ResourceManager.GetString("UserFormBodyAlertUsernameSpaceChar", resourceCulture);
            }
        }
        
        /// <summary>
        /// UserFormBodyArchived is a separate key from UserFormBodyStatusArchived and
        /// UserListBodyStatusArchived, even though all three contain "Archived".
        /// </summary>
        internal static string UserFormBodyArchived {
            get {
                return ResourceManager.GetString("UserFormBodyArchived", resourceCulture);
            }
        }
        
        /// <summary>
        /// Works together with UserFormBodyNoAssociatedGroup only by naming convention; nothing
        /// here links the two lookups.
        /// </summary>
        internal static string UserFormBodyAssociatedGroupsField {
            get {
                return ResourceManager.GetString("UserFormBodyAssociatedGroupsField", resourceCulture);
            }
        }
        
        /// <summary>
        /// A body-level cancel label; the choose-user dialog has its own footer keys further down.
        /// </summary>
        internal static string UserFormBodyCancel {
            get {
                return ResourceManager.GetString("UserFormBodyCancel", resourceCulture);
            }
        }
        
        /// <summary>
        /// UserFormBodyChangePasswordField, UserFormBodyPasswordField,
        /// UserFormBodyConfirmPasswordField and UserFormBodySetNewPasswordField are four separate
        /// entries.
        /// </summary>
        internal static string UserFormBodyChangePasswordField {
            get {
                return ResourceManager.GetString("UserFormBodyChangePasswordField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Address-related field labels (city, country, state, zip code, postal address) are
        /// separate entries and are not combined here.
        /// </summary>
        internal static string UserFormBodyCityField {
            get {
                return ResourceManager.GetString("UserFormBodyCityField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern; the key is the literal "UserFormBodyCompanyField".
        /// </summary>
        internal static string UserFormBodyCompanyField {
            get {
                return ResourceManager.GetString("UserFormBodyCompanyField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The error text and the field label for password confirmation (next property) are
        /// distinct entries.
        /// </summary>
        internal static string UserFormBodyConfirmPasswordError {
            get {
                return ResourceManager.GetString("UserFormBodyConfirmPasswordError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read separately from UserFormBodyConfirmPasswordError above.
        /// </summary>
        internal static string UserFormBodyConfirmPasswordField {
            get {
                return ResourceManager.GetString("UserFormBodyConfirmPasswordField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Independent of UserListBodyCellHeaderCountry; a change to one does not affect the other.
        /// </summary>
        internal static string UserFormBodyCountryField {
            get {
                return ResourceManager.GetString("UserFormBodyCountryField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The default-language and selected-language labels (UserFormBodySelectedLanguageField)
        /// are separate keys.
        /// </summary>
        internal static string UserFormBodyDefaultLanguageField {
            get {
                return ResourceManager.GetString("UserFormBodyDefaultLanguageField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Paired by name with UserFormBodySelectedTimeZoneField; each is resolved on its own.
        /// </summary>
        internal static string UserFormBodyDefaultTimeZoneField {
            get {
                return ResourceManager.GetString("UserFormBodyDefaultTimeZoneField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup as its neighbours, keyed "UserFormBodyDepartmentField".
        /// </summary>
        internal static string UserFormBodyDepartmentField {
            get {
                return ResourceManager.GetString("UserFormBodyDepartmentField", resourceCulture);
            }
        }
        
        /// <summary>
        /// UserFormBodyDisplayNameField is a distinct entry from UserFormBodyNameField and
        /// UserFormBodyUserNameField.
        /// </summary>
        internal static string UserFormBodyDisplayNameField {
            get {
                return ResourceManager.GetString("UserFormBodyDisplayNameField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key uses the word "Distinctive" exactly as written here; the lookup only succeeds if
        /// the resource entry uses the same spelling.
        /// </summary>
        internal static string UserFormBodyDistinctiveNameField {
            get {
                return ResourceManager.GetString("UserFormBodyDistinctiveNameField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Label key for e-mail; the matching error text is the separate entry below.
        /// </summary>
        internal static string UserFormBodyEmailField {
            get {
                return ResourceManager.GetString("UserFormBodyEmailField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only supplies the error text; no e-mail format check happens in this property.
        /// </summary>
        internal static string UserFormBodyEmailFieldError {
            get {
                return ResourceManager.GetString("UserFormBodyEmailFieldError", resourceCulture);
            }
        }
        
        /// <summary>
        /// UserFormBodyEmployeeNumberField and UserFormBodyEmployeeTypeField are separate keys.
        /// </summary>
        internal static string UserFormBodyEmployeeNumberField {
            get {
                return ResourceManager.GetString("UserFormBodyEmployeeNumberField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern; returns null if no culture in the chain defines this key.
        /// </summary>
        internal static string UserFormBodyEmployeeTypeField {
            get {
                return ResourceManager.GetString("UserFormBodyEmployeeTypeField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The five extended-attribute labels, numbered 1 to 5, are five separate entries, so
        /// adding a sixth would need both a new resource entry and a new property.
        /// </summary>
        internal static string UserFormBodyExtendedAttribute1Field {
            get {
                return ResourceManager.GetString("UserFormBodyExtendedAttribute1Field", resourceCulture);
            }
        }
        
        /// <summary>
        /// Second of the numbered extended-attribute keys; the digit is part of the literal key,
        /// not an index.
        /// </summary>
        internal static string UserFormBodyExtendedAttribute2Field {
            get {
                return ResourceManager.GetString("UserFormBodyExtendedAttribute2Field", resourceCulture);
            }
        }
        
        /// <summary>
        /// Third numbered key; lookups for 1 through 5 are independent, so a translation may define
        /// some and not others.
        /// </summary>
        internal static string UserFormBodyExtendedAttribute3Field {
            get {
                return ResourceManager.GetString("UserFormBodyExtendedAttribute3Field", resourceCulture);
            }
        }
        
        /// <summary>
        /// Fourth numbered key, resolved the same way as the others.
        /// </summary>
        internal static string UserFormBodyExtendedAttribute4Field {
            get {
                return ResourceManager.GetString("UserFormBodyExtendedAttribute4Field", resourceCulture);
            }
        }
        
        /// <summary>
        /// Fifth and last numbered extended-attribute key on the form. The filter counterparts use
        /// the shorter "Extatt" spelling.
        /// </summary>
        internal static string UserFormBodyExtendedAttribute5Field {
            get {
                return ResourceManager.GetString("UserFormBodyExtendedAttribute5Field", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the surrounding contact-number keys (phone, mobile, pager).
        /// </summary>
        internal static string UserFormBodyFaxField {
            get {
                return ResourceManager.GetString("UserFormBodyFaxField", resourceCulture);
            }
        }
        
        /// <summary>
        /// UserFormBodyFirstNameField and UserFormBodyLastNameField are separate entries.
        /// </summary>
        internal static string UserFormBodyFirstNameField {
            get {
                return ResourceManager.GetString("UserFormBodyFirstNameField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keyed "UserFormBodyInitialsField"; resolved like every other property.
        /// </summary>
        internal static string UserFormBodyInitialsField {
            get {
                return ResourceManager.GetString("UserFormBodyInitialsField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Independent of UserListBodyCellHeaderJobTitle, which has its own key.
        /// </summary>
        internal static string UserFormBodyJobTitleField {
            get {
                return ResourceManager.GetString("UserFormBodyJobTitleField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup; the key is the exact property name.
        /// </summary>
        internal static string UserFormBodyLastNameField {
            get {
                return ResourceManager.GetString("UserFormBodyLastNameField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key contains "Ldap" in this casing, and the default case-sensitive match requires
        /// the resource entry to use the same casing.
        /// </summary>
        internal static string UserFormBodyLdapPathField {
            get {
                return ResourceManager.GetString("UserFormBodyLdapPathField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The manager label; adding and removing a manager have their own keys on either side of
        /// this one.
        /// </summary>
        internal static string UserFormBodyManagerField {
            get {
                return ResourceManager.GetString("UserFormBodyManagerField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text for removing a manager association. This property only supplies the text; nothing
        /// here changes any association.
        /// </summary>
        internal static string UserFormBodyManagerRemoveAssociation {
            get {
                return ResourceManager.GetString("UserFormBodyManagerRemoveAssociation", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other contact-number keys.
        /// </summary>
        internal static string UserFormBodyMobileField {
            get {
                return ResourceManager.GetString("UserFormBodyMobileField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Generic name label, distinct from the display-name and username keys.
        /// </summary>
        internal static string UserFormBodyNameField {
            get {
                return ResourceManager.GetString("UserFormBodyNameField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The empty-state text for associated groups; nothing here checks whether a group list is
        /// empty.
        /// </summary>
        internal static string UserFormBodyNoAssociatedGroup {
            get {
                return ResourceManager.GetString("UserFormBodyNoAssociatedGroup", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keyed "UserFormBodyOfficeField".
        /// </summary>
        internal static string UserFormBodyOfficeField {
            get {
                return ResourceManager.GetString("UserFormBodyOfficeField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other contact-number keys.
        /// </summary>
        internal static string UserFormBodyPagerField {
            get {
                return ResourceManager.GetString("UserFormBodyPagerField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Password label; it does not read, hold or compare any password.
        /// </summary>
        internal static string UserFormBodyPasswordField {
            get {
                return ResourceManager.GetString("UserFormBodyPasswordField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup, keyed by the property name.
        /// </summary>
        internal static string UserFormBodyPhoneField {
            get {
                return ResourceManager.GetString("UserFormBodyPhoneField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Single entry; nothing here splits the postal address into lines or parts.
        /// </summary>
        internal static string UserFormBodyPostalAddressField {
            get {
                return ResourceManager.GetString("UserFormBodyPostalAddressField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from UserListBodyCellHeaderProfile and UserFormHeaderFilterProfile.
        /// </summary>
        internal static string UserFormBodyProfileField {
            get {
                return ResourceManager.GetString("UserFormBodyProfileField", resourceCulture);
            }
        }
        
        /// <summary>
        /// A generic select label; the choose-user dialog uses its own keys.
        /// </summary>
        internal static string UserFormBodySelect {
            get {
                return ResourceManager.GetString("UserFormBodySelect", resourceCulture);
            }
        }
        
        /// <summary>
        /// Paired with UserFormBodyDefaultLanguageField; the two are separate entries.
        /// </summary>
        internal static string UserFormBodySelectedLanguageField {
            get {
                return ResourceManager.GetString("UserFormBodySelectedLanguageField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Paired with UserFormBodyDefaultTimeZoneField; resolved separately.
        /// </summary>
        internal static string UserFormBodySelectedTimeZoneField {
            get {
                return ResourceManager.GetString("UserFormBodySelectedTimeZoneField", resourceCulture);
            }
        }
        
        /// <summary>
        /// One of four password-related labels, each with its own key.
        /// </summary>
        internal static string UserFormBodySetNewPasswordField {
            get {
                return ResourceManager.GetString("UserFormBodySetNewPasswordField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The staff-members label precedes three count-suffixed variants.
        /// </summary>
        internal static string UserFormBodyStaffMembersField {
            get {
                return ResourceManager.GetString("UserFormBodyStaffMembersField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _0, _1 and _N suffixes name three separate entries. Nothing here picks one from a
        /// number, so a caller must choose the key for a count itself; for example, 0, 1 or 7 staff
        /// members would need the _0, _1 or _N entry respectively.
        /// </summary>
        internal static string UserFormBodyStaffMembersFound_0 {
            get {
                return ResourceManager.GetString("UserFormBodyStaffMembersFound_0", resourceCulture);
            }
        }
        
        /// <summary>
        /// The singular variant; it is a plain string lookup and takes no count argument.
        /// </summary>
        internal static string UserFormBodyStaffMembersFound_1 {
            get {
                return ResourceManager.GetString("UserFormBodyStaffMembersFound_1", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _N variant is a single entry used for any count other than those handled by the
        /// caller with _0 or _1; no number is inserted by this getter.
        /// </summary>
        internal static string UserFormBodyStaffMembersFound_N {
            get {
                return ResourceManager.GetString("UserFormBodyStaffMembersFound_N", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keyed "UserFormBodyStaffMemberUserField", singular "Member", distinct from the plural
        /// keys above.
        /// </summary>
        internal static string UserFormBodyStaffMemberUserField {
            get {
                return ResourceManager.GetString("UserFormBodyStaffMemberUserField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern; keyed "UserFormBodyStateAreaField".
        /// </summary>
        internal static string UserFormBodyStateAreaField {
            get {
                return ResourceManager.GetString("UserFormBodyStateAreaField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The status labels on the form (Active, Archived, Inactive) and the field label are four
        /// separate keys.
        /// </summary>
        internal static string UserFormBodyStatusActive {
            get {
                return ResourceManager.GetString("UserFormBodyStatusActive", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from UserFormBodyArchived and from the list-view status keys.
        /// </summary>
        internal static string UserFormBodyStatusArchived {
            get {
                return ResourceManager.GetString("UserFormBodyStatusArchived", resourceCulture);
            }
        }
        
        /// <summary>
        /// The field label for status, read separately from the three status values around it.
        /// </summary>
        internal static string UserFormBodyStatusField {
            get {
                return ResourceManager.GetString("UserFormBodyStatusField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Third status value key on the form.
        /// </summary>
        internal static string UserFormBodyStatusInactive {
            get {
                return ResourceManager.GetString("UserFormBodyStatusInactive", resourceCulture);
            }
        }
        
        /// <summary>
        /// UserFormBodySynchronizedField and its "Text" variant below are two separate entries.
        /// </summary>
        internal static string UserFormBodySynchronizedField {
            get {
                return ResourceManager.GetString("UserFormBodySynchronizedField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read independently of UserFormBodySynchronizedField.
        /// </summary>
        internal static string UserFormBodySynchronizedFieldText {
            get {
                return ResourceManager.GetString("UserFormBodySynchronizedFieldText", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup as its neighbours, keyed by the property name.
        /// </summary>
        internal static string UserFormBodySystemIdentifierField {
            get {
                return ResourceManager.GetString("UserFormBodySystemIdentifierField", resourceCulture);
            }
        }
        
        /// <summary>
        /// A title label on the form, separate from UserFormHeaderFilterSearchOnPersonalTitle.
        /// </summary>
        internal static string UserFormBodyTitleField {
            get {
                return ResourceManager.GetString("UserFormBodyTitleField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only the message text; this property does not decide whether a user can be deleted.
        /// </summary>
        internal static string UserFormBodyUserCannotBeDeleted {
            get {
                return ResourceManager.GetString("UserFormBodyUserCannotBeDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        /// Username label, separate from UserListBodyCellHeaderUserName and the filter key.
        /// </summary>
        internal static string UserFormBodyUserNameField {
            get {
                return ResourceManager.GetString("UserFormBodyUserNameField", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last form-body key; footer and header keys follow.
        /// </summary>
        internal static string UserFormBodyZipCodeField {
            get {
                return ResourceManager.GetString("UserFormBodyZipCodeField", resourceCulture);
            }
        }
        
        /// <summary>
        /// The footer's replace button label is separate from the replace confirmation keys.
        /// </summary>
        internal static string UserFormFooterReplaceButton {
            get {
                return ResourceManager.GetString("UserFormFooterReplaceButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// User-form header strings begin here. This key supplies a label only; no date is read or
        /// formatted.
        /// </summary>
        internal static string UserFormHeaderActivationDate {
            get {
                return ResourceManager.GetString("UserFormHeaderActivationDate", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only text for a blocked-connection state; nothing here checks the state.
        /// </summary>
        internal static string UserFormHeaderConnAttemptBlocked {
            get {
                return ResourceManager.GetString("UserFormHeaderConnAttemptBlocked", resourceCulture);
            }
        }
        
        /// <summary>
        /// Header filter options begin here; each option is its own entry.
        /// </summary>
        internal static string UserFormHeaderFilterActiveOnly {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterActiveOnly", resourceCulture);
            }
        }
        
        /// <summary>
        /// The filter's archived label is separate from all the other "Archived" keys.
        /// </summary>
        internal static string UserFormHeaderFilterArchived {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterArchived", resourceCulture);
            }
        }
        
        /// <summary>
        /// UserFormHeaderFilterDirectories and its "All" variant are separate lookups.
        /// </summary>
        internal static string UserFormHeaderFilterDirectories {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterDirectories", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate entry from the directories filter label above.
        /// </summary>
        internal static string UserFormHeaderFilterDirectoriesAll {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterDirectoriesAll", resourceCulture);
            }
        }
        
        /// <summary>
        /// License-type filter label; the license-type values have their own list-body keys.
        /// </summary>
        internal static string UserFormHeaderFilterLicenseType {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterLicenseType", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern; keyed "UserFormHeaderFilterOn".
        /// </summary>
        internal static string UserFormHeaderFilterOn {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterOn", resourceCulture);
            }
        }
        
        /// <summary>
        /// Profile filter label, independent of the form and list profile keys.
        /// </summary>
        internal static string UserFormHeaderFilterProfile {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterProfile", resourceCulture);
            }
        }
        
        /// <summary>
        /// Search-field options begin here, one key per searchable attribute. Adding a searchable
        /// attribute needs both a resource entry and a property in this list.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnAdsPath {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnAdsPath", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other search-on keys.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnCity {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnCity", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keyed "UserFormHeaderFilterSearchOnCompany".
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnCompany {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnCompany", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup, by the exact property name.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnCountry {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnCountry", resourceCulture);
            }
        }
        
        /// <summary>
        /// Independent of UserFormBodyDepartmentField.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnDepartment {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnDepartment", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnDisplayName {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnDisplayName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses the same "Distinctive" spelling as the form-body key, and must match its own
        /// resource entry exactly.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnDistinctiveName {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnDistinctiveName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnEmail {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnEmail", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern; keyed by the property name.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnEmployeeNumber {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnEmployeeNumber", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern; keyed by the property name.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnEmployeeType {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnEmployeeType", resourceCulture);
            }
        }
        
        /// <summary>
        /// The filter's extended-attribute keys use the short "Extatt" form followed by a digit 1
        /// to 5; each is its own entry, separate from the form-body ExtendedAttribute keys.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnExtatt1 {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnExtatt1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Second Extatt key, looked up like the first.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnExtatt2 {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnExtatt2", resourceCulture);
            }
        }
        
        /// <summary>
        /// Third Extatt key.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnExtatt3 {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnExtatt3", resourceCulture);
            }
        }
        
        /// <summary>
        /// Fourth Extatt key.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnExtatt4 {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnExtatt4", resourceCulture);
            }
        }
        
        /// <summary>
        /// Fifth and last Extatt key.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnExtatt5 {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnExtatt5", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other search-on keys.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnFax {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnFax", resourceCulture);
            }
        }
        
        /// <summary>
        /// Group-name search option; nothing here searches groups.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnGroupName {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnGroupName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnInitials {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnInitials", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnJobTitle {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnJobTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key uses "Lastname" with a lowercase "n", unlike the form and list keys; the
        /// case-sensitive lookup needs the entry spelled the same way.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnLastname {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnLastname", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnMobile {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnMobile", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keyed "UserFormHeaderFilterSearchOnObjectsId"; the plural "Objects" is part of the
        /// literal key.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnObjectsId {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnObjectsId", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnOffice {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnOffice", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnPager {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnPager", resourceCulture);
            }
        }
        
        /// <summary>
        /// Personal-title search option, independent of UserFormBodyTitleField.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnPersonalTitle {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnPersonalTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnPhone {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnPhone", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled "PostalAdress" exactly as written here; lookup matches only an entry
        /// with that spelling.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnPostalAdress {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnPostalAdress", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnPostalCode {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnPostalCode", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnState {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnState", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last search-on key.
        /// </summary>
        internal static string UserFormHeaderFilterSearchOnUsername {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterSearchOnUsername", resourceCulture);
            }
        }
        
        /// <summary>
        /// Status filter label, separate from the status values.
        /// </summary>
        internal static string UserFormHeaderFilterStatus {
            get {
                return ResourceManager.GetString("UserFormHeaderFilterStatus", resourceCulture);
            }
        }
        
        /// <summary>
        /// Header for new-user information, separate from UserFormHeaderUserInformation.
        /// </summary>
        internal static string UserFormHeaderNewUserInformation {
            get {
                return ResourceManager.GetString("UserFormHeaderNewUserInformation", resourceCulture);
            }
        }
        
        /// <summary>
        /// A header OK label, separate from UserSelectChooseUserButtonOk.
        /// </summary>
        internal static string UserFormHeaderOk {
            get {
                return ResourceManager.GetString("UserFormHeaderOk", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only the button label; nothing here unblocks anything.
        /// </summary>
        internal static string UserFormHeaderUnblockButton {
            get {
                return ResourceManager.GetString("UserFormHeaderUnblockButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Header for existing-user information.
        /// </summary>
        internal static string UserFormHeaderUserInformation {
            get {
                return ResourceManager.GetString("UserFormHeaderUserInformation", resourceCulture);
            }
        }
        
        /// <summary>
        /// The group-header title keys begin here; the new-user and user-form variants are separate
        /// entries.
        /// </summary>
        internal static string UserGroupHeaderTitleNewUser {
            get {
                return ResourceManager.GetString("UserGroupHeaderTitleNewUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read separately from UserGroupHeaderTitleNewUser.
        /// </summary>
        internal static string UserGroupHeaderTitleUserForm {
            get {
                return ResourceManager.GetString("UserGroupHeaderTitleUserForm", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup, keyed "UserHeaderExtraTitle".
        /// </summary>
        internal static string UserHeaderExtraTitle {
            get {
                return ResourceManager.GetString("UserHeaderExtraTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Distinct from UserGroupHeaderTitleNewUser despite the similar name.
        /// </summary>
        internal static string UserHeaderTitleNewUser {
            get {
                return ResourceManager.GetString("UserHeaderTitleNewUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its neighbours.
        /// </summary>
        internal static string UserHeaderTitleUserForm {
            get {
                return ResourceManager.GetString("UserHeaderTitleUserForm", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title for the users list, separate from the list column headers that follow.
        /// </summary>
        internal static string UserHeaderTitleUsersList {
            get {
                return ResourceManager.GetString("UserHeaderTitleUsersList", resourceCulture);
            }
        }
        
        /// <summary>
        /// User-list column headers begin here, one key per column. Adding a column label needs
        /// both a resource entry and a property.
        /// </summary>
        internal static string UserListBodyCellHeaderCity {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderCity", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other column keys.
        /// </summary>
        internal static string UserListBodyCellHeaderCompany {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderCompany", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other column keys.
        /// </summary>
        internal static string UserListBodyCellHeaderCountry {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderCountry", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other column keys.
        /// </summary>
        internal static string UserListBodyCellHeaderDepartment {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderDepartment", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header for the directory.
        /// </summary>
        internal static string UserListBodyCellHeaderDirectory {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other column keys.
        /// </summary>
        internal static string UserListBodyCellHeaderFirstName {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderFirstName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other column keys.
        /// </summary>
        internal static string UserListBodyCellHeaderJobTitle {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderJobTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Uses "LastName" with a capital "N", unlike the filter key.
        /// </summary>
        internal static string UserListBodyCellHeaderLastName {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderLastName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header only; the license-type values come from the two keys after the column
        /// headers.
        /// </summary>
        internal static string UserListBodyCellHeaderLicenseType {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderLicenseType", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other column keys.
        /// </summary>
        internal static string UserListBodyCellHeaderManager {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderManager", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other column keys.
        /// </summary>
        internal static string UserListBodyCellHeaderProfile {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderProfile", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column header; the status values come from the UserListBodyStatus keys below.
        /// </summary>
        internal static string UserListBodyCellHeaderStatus {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderStatus", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last column header key.
        /// </summary>
        internal static string UserListBodyCellHeaderUserName {
            get {
                return ResourceManager.GetString("UserListBodyCellHeaderUserName", resourceCulture);
            }
        }
        
        /// <summary>
        /// One of two license-type value keys; nothing here maps a license value to a key.
        /// </summary>
        internal static string UserListBodyLicenseTypeRequester {
            get {
                return ResourceManager.GetString("UserListBodyLicenseTypeRequester", resourceCulture);
            }
        }
        
        /// <summary>
        /// Second license-type value key.
        /// </summary>
        internal static string UserListBodyLicenseTypeUser {
            get {
                return ResourceManager.GetString("UserListBodyLicenseTypeUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// List status values begin here; UserListBodyStatusActiveOrInactive is a separate combined
        /// entry rather than two joined strings.
        /// </summary>
        internal static string UserListBodyStatusActive {
            get {
                return ResourceManager.GetString("UserListBodyStatusActive", resourceCulture);
            }
        }
        
        /// <summary>
        /// A single entry; it does not concatenate the Active and Inactive strings.
        /// </summary>
        internal static string UserListBodyStatusActiveOrInactive {
            get {
                return ResourceManager.GetString("UserListBodyStatusActiveOrInactive", resourceCulture);
            }
        }
        
        /// <summary>
        /// List-view archived value, separate from the form's archived keys.
        /// </summary>
        internal static string UserListBodyStatusArchived {
            get {
                return ResourceManager.GetString("UserListBodyStatusArchived", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last list status value.
        /// </summary>
        internal static string UserListBodyStatusInactive {
            get {
                return ResourceManager.GetString("UserListBodyStatusInactive", resourceCulture);
            }
        }
        
        /// <summary>
        /// List-header action labels; these properties only return text.
        /// </summary>
        internal static string UserListHeaderActivateLink {
            get {
                return ResourceManager.GetString("UserListHeaderActivateLink", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the activate link.
        /// </summary>
        internal static string UserListHeaderDeactivateLink {
            get {
                return ResourceManager.GetString("UserListHeaderDeactivateLink", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate from TooltipNotificationDeleteLink.
        /// </summary>
        internal static string UserListHeaderDeleteLink {
            get {
                return ResourceManager.GetString("UserListHeaderDeleteLink", resourceCulture);
            }
        }
        
        /// <summary>
        /// Empty-result text; nothing here counts records.
        /// </summary>
        internal static string UserListHeaderNoRecordFound {
            get {
                return ResourceManager.GetString("UserListHeaderNoRecordFound", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unlike the staff-member set, the user count here has only _1 and _N entries and no _0
        /// key; a caller must pick the entry by count itself.
        /// </summary>
        internal static string UserListHeaderUsersFound_1 {
            get {
                return ResourceManager.GetString("UserListHeaderUsersFound_1", resourceCulture);
            }
        }
        
        /// <summary>
        /// The plural variant; no number is inserted by this getter.
        /// </summary>
        internal static string UserListHeaderUsersFound_N {
            get {
                return ResourceManager.GetString("UserListHeaderUsersFound_N", resourceCulture);
            }
        }
        
        /// <summary>
        /// User menu labels begin here.
        /// </summary>
        internal static string UserMenuNewUser {
            get {
                return ResourceManager.GetString("UserMenuNewUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other menu keys.
        /// </summary>
        internal static string UserMenuRefreshUsersList {
            get {
                return ResourceManager.GetString("UserMenuRefreshUsersList", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the other menu keys.
        /// </summary>
        internal static string UserMenuUserReport {
            get {
                return ResourceManager.GetString("UserMenuUserReport", resourceCulture);
            }
        }
        
        /// <summary>
        /// Page-level keys; error title first.
        /// </summary>
        internal static string UserPageErrorTitle {
            get {
                return ResourceManager.GetString("UserPageErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only the message; no password length is checked here.
        /// </summary>
        internal static string UserPageResetPasswordErrorMinChars {
            get {
                return ResourceManager.GetString("UserPageResetPasswordErrorMinChars", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same lookup, keyed "UserPageTitle".
        /// </summary>
        internal static string UserPageTitle {
            get {
                return ResourceManager.GetString("UserPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text for a missing delegation date; no date is examined here.
        /// </summary>
        internal static string UserReportDelegationsDateNA {
            get {
                return ResourceManager.GetString("UserReportDelegationsDateNA", resourceCulture);
            }
        }
        
        /// <summary>
        /// Manager-chooser dialog keys; header and information title are separate entries.
        /// </summary>
        internal static string UsersChooseManagerHeaderTitle {
            get {
                return ResourceManager.GetString("UsersChooseManagerHeaderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read separately from the header title above.
        /// </summary>
        internal static string UsersChooseManagerInformationTitle {
            get {
                return ResourceManager.GetString("UsersChooseManagerInformationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Choose-user dialog keys begin here; close and save footer labels are separate entries.
        /// </summary>
        internal static string UsersChooseUserFooterCloseButton {
            get {
                return ResourceManager.GetString("UsersChooseUserFooterCloseButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as the close button key.
        /// </summary>
        internal static string UsersChooseUserFooterSaveButton {
            get {
                return ResourceManager.GetString("UsersChooseUserFooterSaveButton", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UsersChooseUserHeaderTitle {
            get {
                return ResourceManager.GetString("UsersChooseUserHeaderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UsersChooseUserInformationTitle {
            get {
                return ResourceManager.GetString("UsersChooseUserInformationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// Same pattern as its siblings.
        /// </summary>
        internal static string UsersChooseUserUser {
            get {
                return ResourceManager.GetString("UsersChooseUserUser", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only alert text; nothing here checks whether a user is selected.
        /// </summary>
        internal static string UsersChooseUserUserSelectAlert {
            get {
                return ResourceManager.GetString("UsersChooseUserUserSelectAlert", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last key in this part of the class, resolved with the same ResourceManager and
        /// resourceCulture as every other property.
        /// </summary>
        internal static string UserSelectChooseUserButtonOk {
            get {
                return ResourceManager.GetString("UserSelectChooseUserButtonOk", resourceCulture);
            }
        }
    }
}
