namespace Selnotec.Workflow.Web.UI.Administration {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Selnotec.Workflow.Web.UI.Administration.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Proxy regeneration not allowed.
        /// </summary>
        internal static string ErrorDescriptionProxyRegenerationNotAllowed {
            get {
                return ResourceManager.GetString("ErrorDescriptionProxyRegenerationNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The value is already in use.
        /// </summary>
        internal static string ErrorDescriptionRecordExist {
            get {
                return ResourceManager.GetString("ErrorDescriptionRecordExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The record does not exist.
        /// </summary>
        internal static string ErrorDescriptionRecordNotExist {
            get {
                return ResourceManager.GetString("ErrorDescriptionRecordNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Operations using the script editor are not allowed.
        /// </summary>
        internal static string ErrorDescriptionSaveOperationScriptEditorNotAuthorized {
            get {
                return ResourceManager.GetString("ErrorDescriptionSaveOperationScriptEditorNotAuthorized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error while saving the process. Check the logs for more information..
        /// </summary>
        internal static string ErrorDescriptionSaveProcess {
            get {
                return ResourceManager.GetString("ErrorDescriptionSaveProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The value of the parameter(s) given does not respect the expected format. Check the log files for details..
        /// </summary>
        internal static string ErrorDescriptionSQLError {
            get {
                return ResourceManager.GetString("ErrorDescriptionSQLError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à An error prevents the process from being renamed.
        /// </summary>
        internal static string ErrorDescriptionUnableRenameProcess {
            get {
                return ResourceManager.GetString("ErrorDescriptionUnableRenameProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You are not an administrator..
        /// </summary>
        internal static string ErrorDescriptionUnauthorizedAccess {
            get {
                return ResourceManager.GetString("ErrorDescriptionUnauthorizedAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The stored procedure &quot;{0}&quot; is not present in the database..
        /// </summary>
        internal static string ErrorDescriptionUndefinedQuery {
            get {
                return ResourceManager.GetString("ErrorDescriptionUndefinedQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à An unexpected error occurred. Check the logs for further information..
        /// </summary>
        internal static string ErrorDescriptionUnexpectedError {
            get {
                return ResourceManager.GetString("ErrorDescriptionUnexpectedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User has to be mapped before being added to process.
        /// </summary>
        internal static string ErrorDescriptionUserIsRequiredAsAParticipant {
            get {
                return ResourceManager.GetString("ErrorDescriptionUserIsRequiredAsAParticipant", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The Username should not contain special characters &quot;&lt;&amp;&gt;%&apos;\/;?:!{},’&quot;]+$ or a&quot; quote&quot;.
        /// </summary>
        internal static string ErrorDescriptionUsernameInvalidCharacters {
            get {
                return ResourceManager.GetString("ErrorDescriptionUsernameInvalidCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The Username should not contain special characters &quot;&lt;&amp;&gt;%&apos;\/;?:&quot;]{}’+!$ or a &quot;quote&quot; before @.
        /// </summary>
        internal static string ErrorDescriptionUsernamePrefixInvalidCharacters {
            get {
                return ResourceManager.GetString("ErrorDescriptionUsernamePrefixInvalidCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à the value that you are trying to delete is still in use.
        /// </summary>
        internal static string ErrorDescriptionUsernameStillUsed {
            get {
                return ResourceManager.GetString("ErrorDescriptionUsernameStillUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cannot generate the proxy class.
        /// </summary>
        internal static string ErrorDescriptionWebServiceCannotGenerateProxy {
            get {
                return ResourceManager.GetString("ErrorDescriptionWebServiceCannotGenerateProxy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Web service innaccessible (check the network connexion or the requested URL)..
        /// </summary>
        internal static string ErrorDescriptionWebServiceInnaccessible {
            get {
                return ResourceManager.GetString("ErrorDescriptionWebServiceInnaccessible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Response timeout elapsed (check the network connexion or the Web service server)..
        /// </summary>
        internal static string ErrorDescriptionWebServiceTimeoutAccess {
            get {
                return ResourceManager.GetString("ErrorDescriptionWebServiceTimeoutAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You are not authorized to access the Web service (check the URL or the authorized IP address)..
        /// </summary>
        internal static string ErrorDescriptionWebServiceUnauthorizedAccess {
            get {
                return ResourceManager.GetString("ErrorDescriptionWebServiceUnauthorizedAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The specified WSDL cannot be reached..
        /// </summary>
        internal static string ErrorDescriptionWSDLNotFound {
            get {
                return ResourceManager.GetString("ErrorDescriptionWSDLNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User directory current implementation does not allow substitutions per directory. Please use substitutions per group instead.
        /// </summary>
        internal static string ErrorDirectoryNotValideForSubstitution {
            get {
                return ResourceManager.GetString("ErrorDirectoryNotValideForSubstitution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The system cannot find the file specified.
        /// </summary>
        internal static string ErrorFileNotFound {
            get {
                return ResourceManager.GetString("ErrorFileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Verify with the administrator if the error reoccurs..
        /// </summary>
        internal static string ErrorGeneralLoadingDataDescription {
            get {
                return ResourceManager.GetString("ErrorGeneralLoadingDataDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error while loading data.
        /// </summary>
        internal static string ErrorGeneralLoadingDataTitle {
            get {
                return ResourceManager.GetString("ErrorGeneralLoadingDataTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User directory current implementation does not allow substitutions per group. Please use substitutions per directory instead.
        /// </summary>
        internal static string ErrorGroupNotValideForSubstitution {
            get {
                return ResourceManager.GetString("ErrorGroupNotValideForSubstitution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The date &quot;{0}&quot; is incorrect. Please enter date in &quot;{1}&quot; format..
        /// </summary>
        internal static string ErrorInvalidDate {
            get {
                return ResourceManager.GetString("ErrorInvalidDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The number &quot;{0}&quot; is incorrect. Please enter a valid number..
        /// </summary>
        internal static string ErrorInvalidNumber {
            get {
                return ResourceManager.GetString("ErrorInvalidNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The required field &quot;{0}&quot; is missing from the mapping. Please fill it in..
        /// </summary>
        internal static string ErrorMappingFieldMissing {
            get {
                return ResourceManager.GetString("ErrorMappingFieldMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à the value that you are trying to delete is still in use.
        /// </summary>
        internal static string ErrorNameValueStillUsed {
            get {
                return ResourceManager.GetString("ErrorNameValueStillUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You must select at least one coordinator for the user coordinator participant type..
        /// </summary>
        internal static string ErrorNoCoordForUserCoordinator {
            get {
                return ResourceManager.GetString("ErrorNoCoordForUserCoordinator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You must select a single user or directory.
        /// </summary>
        internal static string ErrorNoSingleUserSelected {
            get {
                return ResourceManager.GetString("ErrorNoSingleUserSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You must select at least one user or directory.
        /// </summary>
        internal static string ErrorNoUserSelected {
            get {
                return ResourceManager.GetString("ErrorNoUserSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Parameter &quot;{0}&quot; name or properties are incorrect. Please check for duplicates..
        /// </summary>
        internal static string ErrorParameterDuplicated {
            get {
                return ResourceManager.GetString("ErrorParameterDuplicated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You must select at least one participant.
        /// </summary>
        internal static string ErrorParticipantValueStillUsed {
            get {
                return ResourceManager.GetString("ErrorParticipantValueStillUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You must add at least one field set to use this option..
        /// </summary>
        internal static string ErrorPDFActivityFieldsSaveFieldsNotAdded {
            get {
                return ResourceManager.GetString("ErrorPDFActivityFieldsSaveFieldsNotAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à There is already a set with that name in the current PDF file..
        /// </summary>
        internal static string ErrorPDFActivityFieldsSaveNameUnique {
            get {
                return ResourceManager.GetString("ErrorPDFActivityFieldsSaveNameUnique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Access level is required.
        /// </summary>
        internal static string ErrorProcessDefinitionAccessLevelNotSelected {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionAccessLevelNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description is required.
        /// </summary>
        internal static string ErrorProcessDefinitionDescriptionNull {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionDescriptionNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description cannot be filled with spaces only.
        /// </summary>
        internal static string ErrorProcessDefinitionDescriptionSpace {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionDescriptionSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Expieration limit must contain a numeric value..
        /// </summary>
        internal static string ErrorProcessDefinitionLeadTimeNotValid {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionLeadTimeNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You must select a time unit with your expiration limit..
        /// </summary>
        internal static string ErrorProcessDefinitionLeadTimeUnitNotSelected {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionLeadTimeUnitNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name is required.
        /// </summary>
        internal static string ErrorProcessDefinitionNameNull {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionNameNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name cannot be filled with spaces only.
        /// </summary>
        internal static string ErrorProcessDefinitionNameSpace {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionNameSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description is required.
        /// </summary>
        internal static string ErrorProcessFolderDescriptionNull {
            get {
                return ResourceManager.GetString("ErrorProcessFolderDescriptionNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description cannot be filled with spaces only.
        /// </summary>
        internal static string ErrorProcessFolderDescriptionSpace {
            get {
                return ResourceManager.GetString("ErrorProcessFolderDescriptionSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name is required.
        /// </summary>
        internal static string ErrorProcessFolderNameNull {
            get {
                return ResourceManager.GetString("ErrorProcessFolderNameNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name cannot be filled with spaces only.
        /// </summary>
        internal static string ErrorProcessFolderNameSpace {
            get {
                return ResourceManager.GetString("ErrorProcessFolderNameSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Process manager is required.
        /// </summary>
        internal static string ErrorProcessFolderProcessManagerNotSelected {
            get {
                return ResourceManager.GetString("ErrorProcessFolderProcessManagerNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The parameter name must not contain any accent or special characters..
        /// </summary>
        internal static string ErrorProcessWorkflowIncorrectParameterName {
            get {
                return ResourceManager.GetString("ErrorProcessWorkflowIncorrectParameterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Parameter name is not a valid parameter name. Parameter names must not contain any accent or special characters..
        /// </summary>
        internal static string ErrorProcessWorkflowIncorrectParameterNameDescription {
            get {
                return ResourceManager.GetString("ErrorProcessWorkflowIncorrectParameterNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The parameter must have at least one of these properties: mapped, read, or write..
        /// </summary>
        internal static string ErrorProcessWorkflowIncorrectParameterProperties {
            get {
                return ResourceManager.GetString("ErrorProcessWorkflowIncorrectParameterProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please select at least one of the following properties to the parameter: mapped, read, or write..
        /// </summary>
        internal static string ErrorProcessWorkflowIncorrectParameterPropertiesDescription {
            get {
                return ResourceManager.GetString("ErrorProcessWorkflowIncorrectParameterPropertiesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You do not have sufficient access privileges to perform the requested action.
        /// </summary>
        internal static string ErrorSecurityAccessDeniedDescription {
            get {
                return ResourceManager.GetString("ErrorSecurityAccessDeniedDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Access denied.
        /// </summary>
        internal static string ErrorSecurityAccessDeniedTitle {
            get {
                return ResourceManager.GetString("ErrorSecurityAccessDeniedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Action name length.
        /// </summary>
        internal static string ErrorTitleActionNameLengthExceeds {
            get {
                return ResourceManager.GetString("ErrorTitleActionNameLengthExceeds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error during deleting.
        /// </summary>
        internal static string ErrorTitleApplicationDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorTitleApplicationDeletionNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error during deleting.
        /// </summary>
        internal static string ErrorTitleDeletion {
            get {
                return ResourceManager.GetString("ErrorTitleDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Deletion not allowed.
        /// </summary>
        internal static string ErrorTitleDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorTitleDeletionNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error during deleting.
        /// </summary>
        internal static string ErrorTitleErrorDuringDeletion {
            get {
                return ResourceManager.GetString("ErrorTitleErrorDuringDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error during replacing users.
        /// </summary>
        internal static string ErrorTitleErrorDuringSubstitutionUser {
            get {
                return ResourceManager.GetString("ErrorTitleErrorDuringSubstitutionUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error updating the user status.
        /// </summary>
        internal static string ErrorTitleErrorDuringUserStatusUpdate {
            get {
                return ResourceManager.GetString("ErrorTitleErrorDuringUserStatusUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error during execution.
        /// </summary>
        internal static string ErrorTitleExecution {
            get {
                return ResourceManager.GetString("ErrorTitleExecution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à This Scim connector already exists..
        /// </summary>
        internal static string ErrorTitleExistingScimConnector {
            get {
                return ResourceManager.GetString("ErrorTitleExistingScimConnector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à This connector already exists..
        /// </summary>
        internal static string ErrorTitleExistingSelfProvisioningConnector {
            get {
                return ResourceManager.GetString("ErrorTitleExistingSelfProvisioningConnector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Validation error.
        /// </summary>
        internal static string ErrorTitleHelpTextValidation {
            get {
                return ResourceManager.GetString("ErrorTitleHelpTextValidation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error while importing.
        /// </summary>
        internal static string ErrorTitleImporting {
            get {
                return ResourceManager.GetString("ErrorTitleImporting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à value still used.
        /// </summary>
        internal static string ErrorTitleNameStillUsed {
            get {
                return ResourceManager.GetString("ErrorTitleNameStillUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Duplicate category name.
        /// </summary>
        internal static string ErrorTitleNotUniqueCategoryName {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueCategoryName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Delegation must be unique.
        /// </summary>
        internal static string ErrorTitleNotUniqueDelegation {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueDelegation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Substitution value must be unique for a given range.
        /// </summary>
        internal static string ErrorTitleNotUniqueInRange {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueInRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Duplicate participant name.
        /// </summary>
        internal static string ErrorTitleNotUniqueParticipantName {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueParticipantName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Duplicate process data name.
        /// </summary>
        internal static string ErrorTitleNotUniqueProcessDataName {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueProcessDataName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Duplicate process name.
        /// </summary>
        internal static string ErrorTitleNotUniqueProcessName {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueProcessName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error during creation.
        /// </summary>
        internal static string ErrorTitleNotUniqueRecord {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Process activation.
        /// </summary>
        internal static string ErrorTitleProcessActivation {
            get {
                return ResourceManager.GetString("ErrorTitleProcessActivation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Folder deletion is not allowed.
        /// </summary>
        internal static string ErrorTitleProcessFolderDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorTitleProcessFolderDeletionNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Process name length.
        /// </summary>
        internal static string ErrorTitleProcessNameLengthExceeds {
            get {
                return ResourceManager.GetString("ErrorTitleProcessNameLengthExceeds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Record already created.
        /// </summary>
        internal static string ErrorTitleRecordExist {
            get {
                return ResourceManager.GetString("ErrorTitleRecordExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Editing record.
        /// </summary>
        internal static string ErrorTitleRecordNotExist {
            get {
                return ResourceManager.GetString("ErrorTitleRecordNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Redirection error.
        /// </summary>
        internal static string ErrorTitleRedirection {
            get {
                return ResourceManager.GetString("ErrorTitleRedirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Security error.
        /// </summary>
        internal static string ErrorTitleSecurity {
            get {
                return ResourceManager.GetString("ErrorTitleSecurity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à SQL error.
        /// </summary>
        internal static string ErrorTitleSQLError {
            get {
                return ResourceManager.GetString("ErrorTitleSQLError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Query definition is missing.
        /// </summary>
        internal static string ErrorTitleUndefinedQuery {
            get {
                return ResourceManager.GetString("ErrorTitleUndefinedQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unexpected Error.
        /// </summary>
        internal static string ErrorTitleUnexpectedError {
            get {
                return ResourceManager.GetString("ErrorTitleUnexpectedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Username invalid characters.
        /// </summary>
        internal static string ErrorTitleUsernameInvalidCharacters {
            get {
                return ResourceManager.GetString("ErrorTitleUsernameInvalidCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Username prefix invalid characters.
        /// </summary>
        internal static string ErrorTitleUsernamePrefixInvalidCharacters {
            get {
                return ResourceManager.GetString("ErrorTitleUsernamePrefixInvalidCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à value already used.
        /// </summary>
        internal static string ErrorTitleValueAlreadyInUse {
            get {
                return ResourceManager.GetString("ErrorTitleValueAlreadyInUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à value still used.
        /// </summary>
        internal static string ErrorTitleValueStillUsed {
            get {
                return ResourceManager.GetString("ErrorTitleValueStillUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Digits only.
        /// </summary>
        internal static string ErrorValidateDigits {
            get {
                return ResourceManager.GetString("ErrorValidateDigits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please enter a valid Email address.
        /// </summary>
        internal static string ErrorValidateEmail {
            get {
                return ResourceManager.GetString("ErrorValidateEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please enter a valid number.
        /// </summary>
        internal static string ErrorValidateNumber {
            get {
                return ResourceManager.GetString("ErrorValidateNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Value must be positive.
        /// </summary>
        internal static string ErrorValidatePositive {
            get {
                return ResourceManager.GetString("ErrorValidatePositive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à This field is required.
        /// </summary>
        internal static string ErrorValidateRequired {
            get {
                return ResourceManager.GetString("ErrorValidateRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Invalid time format.
        /// </summary>
        internal static string ErrorValidateTime {
            get {
                return ResourceManager.GetString("ErrorValidateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description is required.
        /// </summary>
        internal static string ErrorVerifCatBlankDescription {
            get {
                return ResourceManager.GetString("ErrorVerifCatBlankDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name is required.
        /// </summary>
        internal static string ErrorVerifCatBlankName {
            get {
                return ResourceManager.GetString("ErrorVerifCatBlankName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à There is another category with the same description..
        /// </summary>
        internal static string ErrorVerifCatDescription {
            get {
                return ResourceManager.GetString("ErrorVerifCatDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à There is another category with the same name..
        /// </summary>
        internal static string ErrorVerifCatName {
            get {
                return ResourceManager.GetString("ErrorVerifCatName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description is required..
        /// </summary>
        internal static string ErrorVerifParticipantBlankDescription {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantBlankDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name is required.
        /// </summary>
        internal static string ErrorVerifParticipantBlankName {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantBlankName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à There is another participant with the same description..
        /// </summary>
        internal static string ErrorVerifParticipantDescription {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à There is another participant with the same name..
        /// </summary>
        internal static string ErrorVerifParticipantName {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Data profile(s) selected.
        /// </summary>
        internal static string ErrorVerifParticipantSelected {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Participant type is required.
        /// </summary>
        internal static string ErrorVerifParticipantType {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Back.
        /// </summary>
        internal static string ExceptionDetailsBackLink {
            get {
                return ResourceManager.GetString("ExceptionDetailsBackLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à bytes.
        /// </summary>
        internal static string FileSizeBytes {
            get {
                return ResourceManager.GetString("FileSizeBytes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à KB.
        /// </summary>
        internal static string FileSizeKB {
            get {
                return ResourceManager.GetString("FileSizeKB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à MB.
        /// </summary>
        internal static string FileSizeMB {
            get {
                return ResourceManager.GetString("FileSizeMB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modify folder properties.
        /// </summary>
        internal static string FolderEditLink {
            get {
                return ResourceManager.GetString("FolderEditLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hide/Show.
        /// </summary>
        internal static string FolderListTooltipShow {
            get {
                return ResourceManager.GetString("FolderListTooltipShow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please select a folder..
        /// </summary>
        internal static string FolderSelectDescriptionFolderNotChoosed {
            get {
                return ResourceManager.GetString("FolderSelectDescriptionFolderNotChoosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à This folder contains a process that is in progress. This folder cannot be moved..
        /// </summary>
        internal static string FolderSelectErrorDescriptionMove {
            get {
                return ResourceManager.GetString("FolderSelectErrorDescriptionMove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Move error.
        /// </summary>
        internal static string FolderSelectErrorTitleMove {
            get {
                return ResourceManager.GetString("FolderSelectErrorTitleMove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Close.
        /// </summary>
        internal static string FolderSelectFooterButtonClose {
            get {
                return ResourceManager.GetString("FolderSelectFooterButtonClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select.
        /// </summary>
        internal static string FolderSelectFooterButtonSelect {
            get {
                return ResourceManager.GetString("FolderSelectFooterButtonSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Moving folder.
        /// </summary>
        internal static string FolderSelectHeaderTitle {
            get {
                return ResourceManager.GetString("FolderSelectHeaderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Moving folder.
        /// </summary>
        internal static string FolderSelectHtmlHeaderTitle {
            get {
                return ResourceManager.GetString("FolderSelectHtmlHeaderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please select the parent folder for the folder &quot;{0}&quot; that will be moved..
        /// </summary>
        internal static string FolderSelectMainPanelFieldSelect {
            get {
                return ResourceManager.GetString("FolderSelectMainPanelFieldSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Selected folder.
        /// </summary>
        internal static string FolderSelectMainPanelTitle {
            get {
                return ResourceManager.GetString("FolderSelectMainPanelTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à New password is invalid. .
        /// </summary>
        internal static string ForgotPasswordResetPasswordErrorInvalid {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordErrorInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à New passwords do not match. .
        /// </summary>
        internal static string ForgotPasswordResetPasswordErrorMatch {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordErrorMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The password needs to be at least 6 characters. .
        /// </summary>
        internal static string ForgotPasswordResetPasswordErrorMinChars {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordErrorMinChars", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à -- Choose --.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableOptionChooseEmpty {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableOptionChooseEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bordure color.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersColor {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dashed.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleDashed {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleDashed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dotted.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleDotted {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleDotted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Double.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleDouble {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleDouble", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à groove.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleGroove {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleGroove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Inset.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleInset {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleInset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à None.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleNone {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Outset.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleOutset {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleOutset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ridge.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleRidge {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleRidge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Solid.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleSolid {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersStyleSolid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bordures.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersSubtitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Width.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersWidth {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceBordersWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Champs.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFieldSubtitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFieldSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Background color.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontBgColor {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontBgColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Color.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontColor {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Police.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontFamily {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontFamily", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mise en forme.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontFormatFormat {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontFormatFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Size.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontSize {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Police.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontSubtitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Text align.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontTextAlign {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontTextAlign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Word break.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontWordBreak {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontWordBreak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à All.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontWordBreakAll {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontWordBreakAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Normal.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontWordBreakNormal {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontWordBreakNormal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Word spacing.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceFontWordSpacing {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceFontWordSpacing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Background.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewBgColor {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewBgColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Border color.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewBorderColor {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewBorderColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewBorderStyle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewBorderStyle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Width.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewBorderWidth {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewBorderWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Horizontal align.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewHorizontalAlign {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewHorizontalAlign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Center.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewHorizontalAlignCenter {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewHorizontalAlignCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Left.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewHorizontalAlignLeft {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewHorizontalAlignLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Right.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewHorizontalAlignRight {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewHorizontalAlignRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Balise GridView.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewSubtitle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewSubtitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vertical align.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewVerticalAlign {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewVerticalAlign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bottom.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewVerticalAlignBottom {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewVerticalAlignBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Middle.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewVerticalAlignMiddle {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewVerticalAlignMiddle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Top.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewVerticalAlignTop {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceGridviewVerticalAlignTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Height.
        /// </summary>
        internal static string FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutHeight {
            get {
                return ResourceManager.GetString("FormDesignerAppearanceAdvancedEditTableTabAppearanceLayoutHeight", resourceCulture);
            }
        }
    }
}
