namespace Selnotec.Workflow.Web.UI.Administration {
    using System;
    
    
    internal partial class Resource {
        
        /// <summary>
        ///   Looks up a localized string similar to The LDAP request does not contain any member..
        /// </summary>
        internal static string InformationCheckNumberOfVirtualGroupMembers_N {
            get {
                return ResourceManager.GetString("InformationCheckNumberOfVirtualGroupMembers_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The LDAP request is invalid or could not be fulfilled. Please verify the syntax of your LDAP request or contact your directory administrator..
        /// </summary>
        internal static string JavaScriptAlertBadDataSourceQuery {
            get {
                return ResourceManager.GetString("JavaScriptAlertBadDataSourceQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The description is mandatory..
        /// </summary>
        internal static string JavaScriptAlertDescriptionRequired {
            get {
                return ResourceManager.GetString("JavaScriptAlertDescriptionRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name is mandatory..
        /// </summary>
        internal static string JavaScriptAlertDirnameRequired {
            get {
                return ResourceManager.GetString("JavaScriptAlertDirnameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your LDAP query exceeds the maximum number of &apos;{0}&apos; characters (Current &apos;{1}&apos;)..
        /// </summary>
        internal static string JavaScriptAlertLdapQueryMaxLength {
            get {
                return ResourceManager.GetString("JavaScriptAlertLdapQueryMaxLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This field requires at least &apos;{0}&apos; character(s)..
        /// </summary>
        internal static string JavaScriptAlertMinLength {
            get {
                return ResourceManager.GetString("JavaScriptAlertMinLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This field is required..
        /// </summary>
        internal static string JavaScriptAlertRequiredField {
            get {
                return ResourceManager.GetString("JavaScriptAlertRequiredField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you wish to delete the selected item(s)?.
        /// </summary>
        internal static string JavaScriptPromptConfirmDeletion {
            get {
                return ResourceManager.GetString("JavaScriptPromptConfirmDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you wish to delete the selected directory?.
        /// </summary>
        internal static string JavaScriptPromptConfirmDirectoryDeletion {
            get {
                return ResourceManager.GetString("JavaScriptPromptConfirmDirectoryDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you wish to delete the selected group?.
        /// </summary>
        internal static string JavaScriptPromptConfirmGroupDeletion {
            get {
                return ResourceManager.GetString("JavaScriptPromptConfirmGroupDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your selection of groups contains inactive members. Do you wish to activate all members contained within those groups?.
        /// </summary>
        internal static string JavaScriptPromptConfirmGroupMembersActivation {
            get {
                return ResourceManager.GetString("JavaScriptPromptConfirmGroupMembersActivation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your selection of groups contains active members. Do you wish to deactivate all members contained within those groups?.
        /// </summary>
        internal static string JavaScriptPromptConfirmGroupMembersDeactivation {
            get {
                return ResourceManager.GetString("JavaScriptPromptConfirmGroupMembersDeactivation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you would like to change the order in which the selected item(s) appear?.
        /// </summary>
        internal static string JavaScriptPromptConfirmSortOrder {
            get {
                return ResourceManager.GetString("JavaScriptPromptConfirmSortOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your selection of users contains inactive accounts. Do you wish to activate all selected users?.
        /// </summary>
        internal static string JavaScriptPromptConfirmUsersActivation {
            get {
                return ResourceManager.GetString("JavaScriptPromptConfirmUsersActivation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your selection of users contains active accounts. Do you wish to deactivate all selected users?.
        /// </summary>
        internal static string JavaScriptPromptConfirmUsersDeactivation {
            get {
                return ResourceManager.GetString("JavaScriptPromptConfirmUsersDeactivation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Data to display.
        /// </summary>
        internal static string jqxGridemptydatastring {
            get {
                return ResourceManager.GetString("jqxGridemptydatastring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to And.
        /// </summary>
        internal static string jqxGridfilterandconditionstring {
            get {
                return ResourceManager.GetString("jqxGridfilterandconditionstring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear Filter.
        /// </summary>
        internal static string jqxGridfilterclearstring {
            get {
                return ResourceManager.GetString("jqxGridfilterclearstring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Or.
        /// </summary>
        internal static string jqxGridfilterorconditionstring {
            get {
                return ResourceManager.GetString("jqxGridfilterorconditionstring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show Rows Where:.
        /// </summary>
        internal static string jqxGridfiltershowrowstring {
            get {
                return ResourceManager.GetString("jqxGridfiltershowrowstring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter.
        /// </summary>
        internal static string jqxGridfilterstring {
            get {
                return ResourceManager.GetString("jqxGridfilterstring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contains.
        /// </summary>
        internal static string jqxGridOperatorContains {
            get {
                return ResourceManager.GetString("jqxGridOperatorContains", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Contains(Match case).
        /// </summary>
        internal static string jqxGridOperatorContainsMatchCase {
            get {
                return ResourceManager.GetString("jqxGridOperatorContainsMatchCase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Does Not Contain.
        /// </summary>
        internal static string jqxGridOperatorDoesNotContain {
            get {
                return ResourceManager.GetString("jqxGridOperatorDoesNotContain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Does Not Contain(Match case).
        /// </summary>
        internal static string jqxGridOperatorDoesNotContainMatchCase {
            get {
                return ResourceManager.GetString("jqxGridOperatorDoesNotContainMatchCase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Empty.
        /// </summary>
        internal static string jqxGridOperatorEmpty {
            get {
                return ResourceManager.GetString("jqxGridOperatorEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ends With.
        /// </summary>
        internal static string jqxGridOperatorEndsWith {
            get {
                return ResourceManager.GetString("jqxGridOperatorEndsWith", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ends With(Match case).
        /// </summary>
        internal static string jqxGridOperatorEndsWithMatchCase {
            get {
                return ResourceManager.GetString("jqxGridOperatorEndsWithMatchCase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Equal.
        /// </summary>
        internal static string jqxGridOperatorEqual {
            get {
                return ResourceManager.GetString("jqxGridOperatorEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Equal(Match case).
        /// </summary>
        internal static string jqxGridOperatorEqualMatchCase {
            get {
                return ResourceManager.GetString("jqxGridOperatorEqualMatchCase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Empty.
        /// </summary>
        internal static string jqxGridOperatorNotEmpty {
            get {
                return ResourceManager.GetString("jqxGridOperatorNotEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not Null.
        /// </summary>
        internal static string jqxGridOperatorNotNull {
            get {
                return ResourceManager.GetString("jqxGridOperatorNotNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Null.
        /// </summary>
        internal static string jqxGridOperatorNull {
            get {
                return ResourceManager.GetString("jqxGridOperatorNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Starts With.
        /// </summary>
        internal static string jqxGridOperatorStartsWith {
            get {
                return ResourceManager.GetString("jqxGridOperatorStartsWith", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Starts With(Match case).
        /// </summary>
        internal static string jqxGridOperatorStartsWithMatchCase {
            get {
                return ResourceManager.GetString("jqxGridOperatorStartsWithMatchCase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort Ascending.
        /// </summary>
        internal static string jqxGridsortascendingstring {
            get {
                return ResourceManager.GetString("jqxGridsortascendingstring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sort Descending.
        /// </summary>
        internal static string jqxGridsortdescendingstring {
            get {
                return ResourceManager.GetString("jqxGridsortdescendingstring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Sort.
        /// </summary>
        internal static string jqxGridsortremovestring {
            get {
                return ResourceManager.GetString("jqxGridsortremovestring", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have exceeded the number of end users authorized. Please contact your administrator for more information..
        /// </summary>
        internal static string LicenseAdv002 {
            get {
                return ResourceManager.GetString("LicenseAdv002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have exceeded the number of Designers authorized. Please contact your administrator for more information..
        /// </summary>
        internal static string LicenseArc001 {
            get {
                return ResourceManager.GetString("LicenseArc001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License Information Check.
        /// </summary>
        internal static string LicenseErrorDescription {
            get {
                return ResourceManager.GetString("LicenseErrorDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your license information check returned with the following detail: {0}.
        /// </summary>
        internal static string LicenseErrorDescriptionDetail {
            get {
                return ResourceManager.GetString("LicenseErrorDescriptionDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License Check.
        /// </summary>
        internal static string LicenseErrorTitle {
            get {
                return ResourceManager.GetString("LicenseErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This license permits the execution of the solution, but does not permit technical support..
        /// </summary>
        internal static string LicenseFreeNoSupport {
            get {
                return ResourceManager.GetString("LicenseFreeNoSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access forbidden, license exceeded..
        /// </summary>
        internal static string LicenseOperationInvalid {
            get {
                return ResourceManager.GetString("LicenseOperationInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have exceeded the number of Administrators authorized. Please contact your administrator for more information..
        /// </summary>
        internal static string LicenseStd001 {
            get {
                return ResourceManager.GetString("LicenseStd001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have exceeded the number of concurrent workflow processes authorized. Please contact your administrator for more information..
        /// </summary>
        internal static string LicenseStd007 {
            get {
                return ResourceManager.GetString("LicenseStd007", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have exceeded the number of workflow IP locations authorized. Please contact your administrator for more information..
        /// </summary>
        internal static string LicenseUsr001 {
            get {
                return ResourceManager.GetString("LicenseUsr001", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have exceeded the number of workflow administration IP locations authorized. Please contact your administrator for more information..
        /// </summary>
        internal static string LicenseUsr002 {
            get {
                return ResourceManager.GetString("LicenseUsr002", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have exceeded the number of workflow custom control upload IP locations authorized. Please contact your administrator for more information..
        /// </summary>
        internal static string LicenseUsr003 {
            get {
                return ResourceManager.GetString("LicenseUsr003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have exceeded the number of workflow custom reports upload IP locations authorized. Please contact your administrator for more information..
        /// </summary>
        internal static string LicenseUsr004 {
            get {
                return ResourceManager.GetString("LicenseUsr004", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have exceeded the number of workflow custom connectors upload IP locations authorized. Please contact your administrator for more information..
        /// </summary>
        internal static string LicenseUsr005 {
            get {
                return ResourceManager.GetString("LicenseUsr005", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Folders.
        /// </summary>
        internal static string LocatorFolders {
            get {
                return ResourceManager.GetString("LocatorFolders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Action.
        /// </summary>
        internal static string MacroAction {
            get {
                return ResourceManager.GetString("MacroAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initiator of the current action.
        /// </summary>
        internal static string MacroActionInitiator {
            get {
                return ResourceManager.GetString("MacroActionInitiator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The application base path.
        /// </summary>
        internal static string MacroApplicationBaseUrl {
            get {
                return ResourceManager.GetString("MacroApplicationBaseUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path to the most recently loaded configuration file.
        /// </summary>
        internal static string MacroApplicationConfigPath {
            get {
                return ResourceManager.GetString("MacroApplicationConfigPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path to the Data folder.
        /// </summary>
        internal static string MacroApplicationDataPath {
            get {
                return ResourceManager.GetString("MacroApplicationDataPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The URL to the portal script.
        /// </summary>
        internal static string MacroApplicationPortalScriptUrl {
            get {
                return ResourceManager.GetString("MacroApplicationPortalScriptUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current URL for browsing.
        /// </summary>
        internal static string MacroApplicationUrl {
            get {
                return ResourceManager.GetString("MacroApplicationUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Callable from or outside of WorkFlowTaskManager. Returns the value for a valid key through System.Web.Configuration.
        /// </summary>
        internal static string MacroAppSettings {
            get {
                return ResourceManager.GetString("MacroAppSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the participant to whom the process instance is currently assigned.
        /// </summary>
        internal static string MacroAssignedUser {
            get {
                return ResourceManager.GetString("MacroAssignedUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to City.
        /// </summary>
        internal static string MacroCity {
            get {
                return ResourceManager.GetString("MacroCity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Company.
        /// </summary>
        internal static string MacroCompany {
            get {
                return ResourceManager.GetString("MacroCompany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the number of open requests currently contained within a workflow process..
        /// </summary>
        internal static string MacroCount {
            get {
                return ResourceManager.GetString("MacroCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Country or region.
        /// </summary>
        internal static string MacroCountry {
            get {
                return ResourceManager.GetString("MacroCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Creation date.
        /// </summary>
        internal static string MacroCreationDate {
            get {
                return ResourceManager.GetString("MacroCreationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the action on which the macro is executed.
        /// </summary>
        internal static string MacroCurrentAction {
            get {
                return ResourceManager.GetString("MacroCurrentAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The unique identifier of the action on which the macro is executed.
        /// </summary>
        internal static string MacroCurrentActionId {
            get {
                return ResourceManager.GetString("MacroCurrentActionId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the user currently logged on as.
        /// </summary>
        internal static string MacroCurrentUser {
            get {
                return ResourceManager.GetString("MacroCurrentUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current date.
        /// </summary>
        internal static string MacroDate {
            get {
                return ResourceManager.GetString("MacroDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current date and time.
        /// </summary>
        internal static string MacroDateTime {
            get {
                return ResourceManager.GetString("MacroDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current date&apos;s day number.
        /// </summary>
        internal static string MacroDay {
            get {
                return ResourceManager.GetString("MacroDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the action&apos;s deadline as a System.DateTime value.
        ///
        ///The macro has a constructor value that is the the number of days between the current date and the deadline date. It has a reference, which is the base date from which the deadline is calculate..
        /// </summary>
        internal static string MacroDeadline {
            get {
                return ResourceManager.GetString("MacroDeadline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the default E-mail &apos;Reply To&apos; value.
        ///
        ///This macro accepts one constructor value to determine which default E-mail &apos;Reply To&apos; value to return. You can use the &apos;DefaultReplyToMode&apos; enumeration as follows:
        ///replyto.GetInstanceById(1) (or replyto.GetInstanceById(DefaultMailAttributeMode.SystemDefined)
        ///This syntax returns the E-mail &apos;Reply To&apos; value as defined by the underlying directory.
        ///replyto.GetInstanceById(2)... (or replyto.GetInstanceById(DefaultMailAttributeMode.UserDefined)
        ///This syntax returns the E-mail &apos;Reply To&apos;value as defined by the &apos;Default E-mail &apos;Reply To&apos;&apos; entry in  [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string MacroDefaultReplyTo {
            get {
                return ResourceManager.GetString("MacroDefaultReplyTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the default E-mail &apos;Sender&apos; value.
        ///
        ///This macro accepts one constructor value to determine which default E-mail &apos;Sender&apos; value to return. You can use the &apos;DefaultSenderMode&apos; enumeration as follows:
        ///sender.GetInstanceById(0) (or sender.GetInstanceById(DefaultSenderMode.SystemDefined)
        ///This syntax returns the &apos;Sender&apos; value as defined by the underlying directory.
        ///sender.GetInstanceById(1) (or sender.GetInstanceById(DefaultSenderMode.UserDefined)
        ///This syntax returns the &apos;Sender&apos; value as defined by the &apos;Default E-mail &apos;Sender&apos;&apos; entry in the workflow application CONFIG file..
        /// </summary>
        internal static string MacroDefaultSender {
            get {
                return ResourceManager.GetString("MacroDefaultSender", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Department.
        /// </summary>
        internal static string MacroDepartment {
            get {
                return ResourceManager.GetString("MacroDepartment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string MacroDescription {
            get {
                return ResourceManager.GetString("MacroDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail address.
        /// </summary>
        internal static string MacroEmail {
            get {
                return ResourceManager.GetString("MacroEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Employee identification number.
        /// </summary>
        internal static string MacroEmployeeNumber {
            get {
                return ResourceManager.GetString("MacroEmployeeNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Employee type.
        /// </summary>
        internal static string MacroEmployeeType {
            get {
                return ResourceManager.GetString("MacroEmployeeType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extended attribute 1.
        /// </summary>
        internal static string MacroExtendedAttribute1 {
            get {
                return ResourceManager.GetString("MacroExtendedAttribute1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extended attribute 2.
        /// </summary>
        internal static string MacroExtendedAttribute2 {
            get {
                return ResourceManager.GetString("MacroExtendedAttribute2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extended attribute 3.
        /// </summary>
        internal static string MacroExtendedAttribute3 {
            get {
                return ResourceManager.GetString("MacroExtendedAttribute3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extended attribute 4.
        /// </summary>
        internal static string MacroExtendedAttribute4 {
            get {
                return ResourceManager.GetString("MacroExtendedAttribute4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Extended attribute 5.
        /// </summary>
        internal static string MacroExtendedAttribute5 {
            get {
                return ResourceManager.GetString("MacroExtendedAttribute5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fax.
        /// </summary>
        internal static string MacroFax {
            get {
                return ResourceManager.GetString("MacroFax", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First name.
        /// </summary>
        internal static string MacroFirstname {
            get {
                return ResourceManager.GetString("MacroFirstname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns a encrypted URL pointing to a portal, which launches the web form assigned to the action..
        /// </summary>
        internal static string MacroFormUrl {
            get {
                return ResourceManager.GetString("MacroFormUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Function or title.
        /// </summary>
        internal static string MacroFunction {
            get {
                return ResourceManager.GetString("MacroFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The unique identifier for a GUID macro instance..
        /// </summary>
        internal static string MacroGuid {
            get {
                return ResourceManager.GetString("MacroGuid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns a participant&apos;s unique identifier. The identifier is the participant&apos;s unique directory location..
        /// </summary>
        internal static string MacroIdentifier {
            get {
                return ResourceManager.GetString("MacroIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initials.
        /// </summary>
        internal static string MacroInitials {
            get {
                return ResourceManager.GetString("MacroInitials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Process initiator.
        /// </summary>
        internal static string MacroInitiator {
            get {
                return ResourceManager.GetString("MacroInitiator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        internal static string MacroLanguage {
            get {
                return ResourceManager.GetString("MacroLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last name.
        /// </summary>
        internal static string MacroLastname {
            get {
                return ResourceManager.GetString("MacroLastname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Immediate manager.
        /// </summary>
        internal static string MacroManager {
            get {
                return ResourceManager.GetString("MacroManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Immediate manager&apos;s first name.
        /// </summary>
        internal static string MacroManagerFirstname {
            get {
                return ResourceManager.GetString("MacroManagerFirstname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Immediate manager&apos;s last name.
        /// </summary>
        internal static string MacroManagerLastname {
            get {
                return ResourceManager.GetString("MacroManagerLastname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mobile phone.
        /// </summary>
        internal static string MacroMobile {
            get {
                return ResourceManager.GetString("MacroMobile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current date&apos;s month number.
        /// </summary>
        internal static string MacroMonth {
            get {
                return ResourceManager.GetString("MacroMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A unique identifier based on an offset in months from the current month..
        /// </summary>
        internal static string MacroMonthRelativeIdentifier {
            get {
                return ResourceManager.GetString("MacroMonthRelativeIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full name.
        /// </summary>
        internal static string MacroName {
            get {
                return ResourceManager.GetString("MacroName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns an empty string..
        /// </summary>
        internal static string MacroNull {
            get {
                return ResourceManager.GetString("MacroNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Office location.
        /// </summary>
        internal static string MacroOffice {
            get {
                return ResourceManager.GetString("MacroOffice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The amount of days remaining before an action becomes overdue, with decimal precision..
        /// </summary>
        internal static string MacroOverdueDays {
            get {
                return ResourceManager.GetString("MacroOverdueDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The amount of hours remaining before an action becomes overdue, with decimal precision..
        /// </summary>
        internal static string MacroOverdueHours {
            get {
                return ResourceManager.GetString("MacroOverdueHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The amount of minutes remaining before an action becomes overdue, with decimal precision..
        /// </summary>
        internal static string MacroOverdueMinutes {
            get {
                return ResourceManager.GetString("MacroOverdueMinutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The amount of seconds remaining before an action becomes overdue, with decimal precision..
        /// </summary>
        internal static string MacroOverdueSeconds {
            get {
                return ResourceManager.GetString("MacroOverdueSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pager.
        /// </summary>
        internal static string MacroPager {
            get {
                return ResourceManager.GetString("MacroPager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns the unique identifier location of a participant&apos;s immediate manager..
        /// </summary>
        internal static string MacroParent {
            get {
                return ResourceManager.GetString("MacroParent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name of a participant to subscribe to an E-mail notification event..
        /// </summary>
        internal static string MacroParticipantName {
            get {
                return ResourceManager.GetString("MacroParticipantName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default phone.
        /// </summary>
        internal static string MacroPhone {
            get {
                return ResourceManager.GetString("MacroPhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Postal address.
        /// </summary>
        internal static string MacroPostalAddress {
            get {
                return ResourceManager.GetString("MacroPostalAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The amount of days remaining before an action passes its pre- overdue date, with decimal precision..
        /// </summary>
        internal static string MacroPreOverdueDays {
            get {
                return ResourceManager.GetString("MacroPreOverdueDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The amount of hours remaining before an action passes its pre-overdue date, with decimal precision..
        /// </summary>
        internal static string MacroPreOverdueHours {
            get {
                return ResourceManager.GetString("MacroPreOverdueHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The amount of minutes remaining before an action passes its pre-overdue date, with decimal precision..
        /// </summary>
        internal static string MacroPreOverdueMinutes {
            get {
                return ResourceManager.GetString("MacroPreOverdueMinutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The amount of seconds remaining before an action passes its pre-overdue date, with decimal precision..
        /// </summary>
        internal static string MacroPreOverdueSeconds {
            get {
                return ResourceManager.GetString("MacroPreOverdueSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Process instance.
        /// </summary>
        internal static string MacroProcess {
            get {
                return ResourceManager.GetString("MacroProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The name of the process design from which the current process instance was created..
        /// </summary>
        internal static string MacroProcessName {
            get {
                return ResourceManager.GetString("MacroProcessName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The version of the process design from which the current process instance was created..
        /// </summary>
        internal static string MacroProcessVersion {
            get {
                return ResourceManager.GetString("MacroProcessVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Returns a unique identifier for a date with an offset in days from a given date. This macro accepts two parameters (dateString, dayOffset)..
        /// </summary>
        internal static string MacroRelativeIdentifier {
            get {
                return ResourceManager.GetString("MacroRelativeIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The process instance (request) object.
        ///
        ///This macro has a constructor value that corresponds to the request ID number in the workflow database..
        /// </summary>
        internal static string MacroRequest {
            get {
                return ResourceManager.GetString("MacroRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One or more participants associated with the notification process. The macro returns the value as defined by each participant in the workflow resource folder..
        /// </summary>
        internal static string MacroRequester {
            get {
                return ResourceManager.GetString("MacroRequester", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current process instance ID number from the workflow database..
        /// </summary>
        internal static string MacroRequestId {
            get {
                return ResourceManager.GetString("MacroRequestId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to State area.
        /// </summary>
        internal static string MacroStateArea {
            get {
                return ResourceManager.GetString("MacroStateArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        internal static string MacroStatus {
            get {
                return ResourceManager.GetString("MacroStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current system date..
        /// </summary>
        internal static string MacroSystem {
            get {
                return ResourceManager.GetString("MacroSystem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to When the value is 0 (zero), defines a process (request). When, the value is 1 (one), defines an activity (action). When the value is 2 (two), defines the current requester..
        /// </summary>
        internal static string MacroSystemIdentifier {
            get {
                return ResourceManager.GetString("MacroSystemIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current time according to the local 24-hour clock..
        /// </summary>
        internal static string MacroTime {
            get {
                return ResourceManager.GetString("MacroTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        internal static string MacroTitle {
            get {
                return ResourceManager.GetString("MacroTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User name.
        /// </summary>
        internal static string MacroUsername {
            get {
                return ResourceManager.GetString("MacroUsername", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Determines the number of retries that have been attempted..
        /// </summary>
        internal static string MacroVersion {
            get {
                return ResourceManager.GetString("MacroVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current date&apos;s year number.
        /// </summary>
        internal static string MacroYear {
            get {
                return ResourceManager.GetString("MacroYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A unique identifier based on an offset in years from the current year..
        /// </summary>
        internal static string MacroYearRelativeIdentifier {
            get {
                return ResourceManager.GetString("MacroYearRelativeIdentifier", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zip/Postal code.
        /// </summary>
        internal static string MacroZipCode {
            get {
                return ResourceManager.GetString("MacroZipCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        internal static string MappingFooterButtonClose {
            get {
                return ResourceManager.GetString("MappingFooterButtonClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        internal static string MappingFooterButtonSave {
            get {
                return ResourceManager.GetString("MappingFooterButtonSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save and Close.
        /// </summary>
        internal static string MappingFooterButtonSaveAndClose {
            get {
                return ResourceManager.GetString("MappingFooterButtonSaveAndClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select an item..
        /// </summary>
        internal static string MappingFormSelectItem {
            get {
                return ResourceManager.GetString("MappingFormSelectItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group parameters.
        /// </summary>
        internal static string MappingHeaderGroupTitle {
            get {
                return ResourceManager.GetString("MappingHeaderGroupTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User and group parameters.
        /// </summary>
        internal static string MappingHeaderTitle {
            get {
                return ResourceManager.GetString("MappingHeaderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User parameters.
        /// </summary>
        internal static string MappingHeaderUserTitle {
            get {
                return ResourceManager.GetString("MappingHeaderUserTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit group parameters....
        /// </summary>
        internal static string MappingMenuEditGroup {
            get {
                return ResourceManager.GetString("MappingMenuEditGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit user parameters....
        /// </summary>
        internal static string MappingMenuEditUser {
            get {
                return ResourceManager.GetString("MappingMenuEditUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group and user parameters.
        /// </summary>
        internal static string MappingPageTitle {
            get {
                return ResourceManager.GetString("MappingPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select &apos;Home&apos; from the &apos;{0}&apos; menu item to log in..
        /// </summary>
        internal static string NavigationPagesShowContextSessionClosedLogIn {
            get {
                return ResourceManager.GetString("NavigationPagesShowContextSessionClosedLogIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OR.
        /// </summary>
        internal static string NavigationPagesShowContextSessionClosedSubTitle {
            get {
                return ResourceManager.GetString("NavigationPagesShowContextSessionClosedSubTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your session has expired..
        /// </summary>
        internal static string NavigationPagesShowContextSessionClosedTitle {
            get {
                return ResourceManager.GetString("NavigationPagesShowContextSessionClosedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task assignment.
        /// </summary>
        internal static string NotificationTypeassign {
            get {
                return ResourceManager.GetString("NotificationTypeassign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A process (request) has been cancelled.
        /// </summary>
        internal static string NotificationTypecancel {
            get {
                return ResourceManager.GetString("NotificationTypecancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A task has been cancelled.".
        /// </summary>
        internal static string NotificationTypecancel_assign {
            get {
                return ResourceManager.GetString("NotificationTypecancel_assign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A process (request) has been closed.
        /// </summary>
        internal static string NotificationTypeclosed {
            get {
                return ResourceManager.GetString("NotificationTypeclosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error message.
        /// </summary>
        internal static string NotificationTypeerror {
            get {
                return ResourceManager.GetString("NotificationTypeerror", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error has occurred while assigning a task to a participant.
        /// </summary>
        internal static string NotificationTypeerror_assign {
            get {
                return ResourceManager.GetString("NotificationTypeerror_assign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to unknown.
        /// </summary>
        internal static string NotificationTypeoverdue {
            get {
                return ResourceManager.GetString("NotificationTypeoverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Task assignment reminder.
        /// </summary>
        internal static string NotificationTypeprior_overdue {
            get {
                return ResourceManager.GetString("NotificationTypeprior_overdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} of {1}.
        /// </summary>
        internal static string PagesListHeaderPaging {
            get {
                return ResourceManager.GetString("PagesListHeaderPaging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Workflow Administration.
        /// </summary>
        internal static string PageTitle {
            get {
                return ResourceManager.GetString("PageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are no associated coordinators with this participant..
        /// </summary>
        internal static string ParticipantFormBodyAssociatedCoordinators_0 {
            get {
                return ResourceManager.GetString("ParticipantFormBodyAssociatedCoordinators_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are no associated directory parameters with this participant..
        /// </summary>
        internal static string ParticipantFormBodyAssociatedDirectory_0 {
            get {
                return ResourceManager.GetString("ParticipantFormBodyAssociatedDirectory_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are no associated groups with this participant..
        /// </summary>
        internal static string ParticipantFormBodyAssociatedGroups_0 {
            get {
                return ResourceManager.GetString("ParticipantFormBodyAssociatedGroups_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are no associated users with this participant..
        /// </summary>
        internal static string ParticipantFormBodyAssociatedUsers_0 {
            get {
                return ResourceManager.GetString("ParticipantFormBodyAssociatedUsers_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There is one associated user with this participant..
        /// </summary>
        internal static string ParticipantFormBodyAssociatedUsers_1 {
            get {
                return ResourceManager.GetString("ParticipantFormBodyAssociatedUsers_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are {0} associated users with this participant..
        /// </summary>
        internal static string ParticipantFormBodyAssociatedUsers_N {
            get {
                return ResourceManager.GetString("ParticipantFormBodyAssociatedUsers_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Coordinator.
        /// </summary>
        internal static string ParticipantFormBodyCoordinatorField {
            get {
                return ResourceManager.GetString("ParticipantFormBodyCoordinatorField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default participant type.
        /// </summary>
        internal static string ParticipantFormBodyDefaultTypeField {
            get {
                return ResourceManager.GetString("ParticipantFormBodyDefaultTypeField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string ParticipantFormBodyDescriptionField {
            get {
                return ResourceManager.GetString("ParticipantFormBodyDescriptionField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Directory.
        /// </summary>
        internal static string ParticipantFormBodyDirectoryField {
            get {
                return ResourceManager.GetString("ParticipantFormBodyDirectoryField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group.
        /// </summary>
        internal static string ParticipantFormBodyGroupField {
            get {
                return ResourceManager.GetString("ParticipantFormBodyGroupField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ParticipantFormBodyNameField {
            get {
                return ResourceManager.GetString("ParticipantFormBodyNameField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Participant type.
        /// </summary>
        internal static string ParticipantFormBodyParticipantTypeField {
            get {
                return ResourceManager.GetString("ParticipantFormBodyParticipantTypeField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User.
        /// </summary>
        internal static string ParticipantFormBodyUserField {
            get {
                return ResourceManager.GetString("ParticipantFormBodyUserField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        internal static string ParticipantFormFooterAddButton {
            get {
                return ResourceManager.GetString("ParticipantFormFooterAddButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string ParticipantFormFooterCancelButton {
            get {
                return ResourceManager.GetString("ParticipantFormFooterCancelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        internal static string ParticipantFormFooterDelButton {
            get {
                return ResourceManager.GetString("ParticipantFormFooterDelButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        internal static string ParticipantFormFooterSaveButton {
            get {
                return ResourceManager.GetString("ParticipantFormFooterSaveButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string ParticipantFormHeaderFilterDescription {
            get {
                return ResourceManager.GetString("ParticipantFormHeaderFilterDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ParticipantFormHeaderFilterName {
            get {
                return ResourceManager.GetString("ParticipantFormHeaderFilterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ok.
        /// </summary>
        internal static string ParticipantFormHeaderFilterOkButton {
            get {
                return ResourceManager.GetString("ParticipantFormHeaderFilterOkButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search on:.
        /// </summary>
        internal static string ParticipantFormHeaderFilterSearchOn {
            get {
                return ResourceManager.GetString("ParticipantFormHeaderFilterSearchOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Participant Information.
        /// </summary>
        internal static string ParticipantFormHeaderNewParticipantInformation {
            get {
                return ResourceManager.GetString("ParticipantFormHeaderNewParticipantInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Participant Information.
        /// </summary>
        internal static string ParticipantFormHeaderParticipantInformation {
            get {
                return ResourceManager.GetString("ParticipantFormHeaderParticipantInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Administration.
        /// </summary>
        internal static string ParticipantHeaderExtraTitle {
            get {
                return ResourceManager.GetString("ParticipantHeaderExtraTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Participant.
        /// </summary>
        internal static string ParticipantHeaderTitleNewParticipant {
            get {
                return ResourceManager.GetString("ParticipantHeaderTitleNewParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Participant Information.
        /// </summary>
        internal static string ParticipantHeaderTitleParticipantForm {
            get {
                return ResourceManager.GetString("ParticipantHeaderTitleParticipantForm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Participants.
        /// </summary>
        internal static string ParticipantHeaderTitleParticipantList {
            get {
                return ResourceManager.GetString("ParticipantHeaderTitleParticipantList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string ParticipantListBodyCellHeaderDescription {
            get {
                return ResourceManager.GetString("ParticipantListBodyCellHeaderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ParticipantListBodyCellHeaderName {
            get {
                return ResourceManager.GetString("ParticipantListBodyCellHeaderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Users.
        /// </summary>
        internal static string ParticipantListBodyCellHeaderUsers {
            get {
                return ResourceManager.GetString("ParticipantListBodyCellHeaderUsers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Utilization.
        /// </summary>
        internal static string ParticipantListBodyCellHeaderUtilization {
            get {
                return ResourceManager.GetString("ParticipantListBodyCellHeaderUtilization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        internal static string ParticipantListHeaderDelete {
            get {
                return ResourceManager.GetString("ParticipantListHeaderDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Participants found..
        /// </summary>
        internal static string ParticipantListHeaderParticipantsFound_0 {
            get {
                return ResourceManager.GetString("ParticipantListHeaderParticipantsFound_0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One Participant found..
        /// </summary>
        internal static string ParticipantListHeaderParticipantsFound_1 {
            get {
                return ResourceManager.GetString("ParticipantListHeaderParticipantsFound_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} Participants found..
        /// </summary>
        internal static string ParticipantListHeaderParticipantsFound_N {
            get {
                return ResourceManager.GetString("ParticipantListHeaderParticipantsFound_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New participant.
        /// </summary>
        internal static string ParticipantMenuNewParticipant {
            get {
                return ResourceManager.GetString("ParticipantMenuNewParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh participants list.
        /// </summary>
        internal static string ParticipantMenuRefreshParticipantsList {
            get {
                return ResourceManager.GetString("ParticipantMenuRefreshParticipantsList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Participants.
        /// </summary>
        internal static string ParticipantPageTitle {
            get {
                return ResourceManager.GetString("ParticipantPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Available.
        /// </summary>
        internal static string ProcessCategoriesSelectMainPanelBodyFormAvailable {
            get {
                return ResourceManager.GetString("ProcessCategoriesSelectMainPanelBodyFormAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected.
        /// </summary>
        internal static string ProcessCategoriesSelectMainPanelBodyFormSelected {
            get {
                return ResourceManager.GetString("ProcessCategoriesSelectMainPanelBodyFormSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description.
        /// </summary>
        internal static string ProcessCategoryFormFieldDescription {
            get {
                return ResourceManager.GetString("ProcessCategoryFormFieldDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ProcessCategoryFormFieldName {
            get {
                return ResourceManager.GetString("ProcessCategoryFormFieldName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        internal static string ProcessCategoryFormFooterButtonClose {
            get {
                return ResourceManager.GetString("ProcessCategoryFormFooterButtonClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        internal static string ProcessCategoryFormFooterButtonSave {
            get {
                return ResourceManager.GetString("ProcessCategoryFormFooterButtonSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save and Close.
        /// </summary>
        internal static string ProcessCategoryFormFooterButtonSaveAndClose {
            get {
                return ResourceManager.GetString("ProcessCategoryFormFooterButtonSaveAndClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Process Category Information.
        /// </summary>
        internal static string ProcessCategoryFormHeaderTitle {
            get {
                return ResourceManager.GetString("ProcessCategoryFormHeaderTitle", resourceCulture);
            }
        }
    }
}
