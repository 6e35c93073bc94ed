namespace Selnotec.Workflow.Web.UI.Portal {
    /// <summary>
    ///   Classe de ressource fortement typée, destinée entre autres à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    internal partial class Resource {
        
        internal static string CommentsPagesShowListAuthor {
            get {
                return ResourceManager.GetString("CommentsPagesShowListAuthor", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListCloseCommentsViewToolTip {
            get {
                return ResourceManager.GetString("CommentsPagesShowListCloseCommentsViewToolTip", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListComment {
            get {
                return ResourceManager.GetString("CommentsPagesShowListComment", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListComments {
            get {
                return ResourceManager.GetString("CommentsPagesShowListComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListDate {
            get {
                return ResourceManager.GetString("CommentsPagesShowListDate", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListDay0 {
            get {
                return ResourceManager.GetString("CommentsPagesShowListDay0", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListDay1 {
            get {
                return ResourceManager.GetString("CommentsPagesShowListDay1", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListDay2 {
            get {
                return ResourceManager.GetString("CommentsPagesShowListDay2", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListDay3 {
            get {
                return ResourceManager.GetString("CommentsPagesShowListDay3", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListDay4 {
            get {
                return ResourceManager.GetString("CommentsPagesShowListDay4", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListDay5 {
            get {
                return ResourceManager.GetString("CommentsPagesShowListDay5", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListDay6 {
            get {
                return ResourceManager.GetString("CommentsPagesShowListDay6", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListDeleteConfirmation {
            get {
                return ResourceManager.GetString("CommentsPagesShowListDeleteConfirmation", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListDeleteToolTip {
            get {
                return ResourceManager.GetString("CommentsPagesShowListDeleteToolTip", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListJSComment {
            get {
                return ResourceManager.GetString("CommentsPagesShowListJSComment", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListJSComments {
            get {
                return ResourceManager.GetString("CommentsPagesShowListJSComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListJSDeleteConfirmation {
            get {
                return ResourceManager.GetString("CommentsPagesShowListJSDeleteConfirmation", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListJSDeleteToolTip {
            get {
                return ResourceManager.GetString("CommentsPagesShowListJSDeleteToolTip", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListJSNewComment {
            get {
                return ResourceManager.GetString("CommentsPagesShowListJSNewComment", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListJSNewComments {
            get {
                return ResourceManager.GetString("CommentsPagesShowListJSNewComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListJSNo {
            get {
                return ResourceManager.GetString("CommentsPagesShowListJSNo", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListJSNoComments {
            get {
                return ResourceManager.GetString("CommentsPagesShowListJSNoComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListJSNoNewComments {
            get {
                return ResourceManager.GetString("CommentsPagesShowListJSNoNewComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListMessageTitle {
            get {
                return ResourceManager.GetString("CommentsPagesShowListMessageTitle", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListNewComment {
            get {
                return ResourceManager.GetString("CommentsPagesShowListNewComment", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListNewComments {
            get {
                return ResourceManager.GetString("CommentsPagesShowListNewComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListNo {
            get {
                return ResourceManager.GetString("CommentsPagesShowListNo", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListNoComments {
            get {
                return ResourceManager.GetString("CommentsPagesShowListNoComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListNoNewComments {
            get {
                return ResourceManager.GetString("CommentsPagesShowListNoNewComments", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListOpenCommentsViewToolTip {
            get {
                return ResourceManager.GetString("CommentsPagesShowListOpenCommentsViewToolTip", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListOr {
            get {
                return ResourceManager.GetString("CommentsPagesShowListOr", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListRefresh {
            get {
                return ResourceManager.GetString("CommentsPagesShowListRefresh", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListRequestNumber {
            get {
                return ResourceManager.GetString("CommentsPagesShowListRequestNumber", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListSend {
            get {
                return ResourceManager.GetString("CommentsPagesShowListSend", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListSeparator {
            get {
                return ResourceManager.GetString("CommentsPagesShowListSeparator", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListSortBy {
            get {
                return ResourceManager.GetString("CommentsPagesShowListSortBy", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListSubscribeRssFeed {
            get {
                return ResourceManager.GetString("CommentsPagesShowListSubscribeRssFeed", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListTitle {
            get {
                return ResourceManager.GetString("CommentsPagesShowListTitle", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowListYesterday {
            get {
                return ResourceManager.GetString("CommentsPagesShowListYesterday", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowRssDescription {
            get {
                return ResourceManager.GetString("CommentsPagesShowRssDescription", resourceCulture);
            }
        }
        
        internal static string CommentsPagesShowRssTitle {
            get {
                return ResourceManager.GetString("CommentsPagesShowRssTitle", resourceCulture);
            }
        }
        
        internal static string CSVFieldDelimiter {
            get {
                return ResourceManager.GetString("CSVFieldDelimiter", resourceCulture);
            }
        }
        
        internal static string DATA_LIST {
            get {
                return ResourceManager.GetString("DATA_LIST", resourceCulture);
            }
        }
        
        internal static string DataDisplayedDataText {
            get {
                return ResourceManager.GetString("DataDisplayedDataText", resourceCulture);
            }
        }
        
        internal static string DataFormHeaderData {
            get {
                return ResourceManager.GetString("DataFormHeaderData", resourceCulture);
            }
        }
        
        internal static string DataFormHeaderDataAND {
            get {
                return ResourceManager.GetString("DataFormHeaderDataAND", resourceCulture);
            }
        }
        
        internal static string DataFormHeaderDataOR {
            get {
                return ResourceManager.GetString("DataFormHeaderDataOR", resourceCulture);
            }
        }
        
        internal static string DataFormHeaderDataSELECT {
            get {
                return ResourceManager.GetString("DataFormHeaderDataSELECT", resourceCulture);
            }
        }
        
        internal static string DataFormHeaderFilterFrom {
            get {
                return ResourceManager.GetString("DataFormHeaderFilterFrom", resourceCulture);
            }
        }
        
        internal static string DataFormHeaderFilterTo {
            get {
                return ResourceManager.GetString("DataFormHeaderFilterTo", resourceCulture);
            }
        }
        
        internal static string DataFormHeaderModify {
            get {
                return ResourceManager.GetString("DataFormHeaderModify", resourceCulture);
            }
        }
        
        internal static string DataFormHeaderProcess {
            get {
                return ResourceManager.GetString("DataFormHeaderProcess", resourceCulture);
            }
        }
        
        internal static string DataFormHeaderProcessAll {
            get {
                return ResourceManager.GetString("DataFormHeaderProcessAll", resourceCulture);
            }
        }
        
        internal static string DataFormHeaderRequester {
            get {
                return ResourceManager.GetString("DataFormHeaderRequester", resourceCulture);
            }
        }
        
        internal static string DataListHeaderCreated {
            get {
                return ResourceManager.GetString("DataListHeaderCreated", resourceCulture);
            }
        }
        
        internal static string DataListHeaderNoRequestFound {
            get {
                return ResourceManager.GetString("DataListHeaderNoRequestFound", resourceCulture);
            }
        }
        
        internal static string DataListHeaderNumber {
            get {
                return ResourceManager.GetString("DataListHeaderNumber", resourceCulture);
            }
        }
        
        internal static string DataListHeaderRequester {
            get {
                return ResourceManager.GetString("DataListHeaderRequester", resourceCulture);
            }
        }
        
        internal static string DataListHeaderRequestFound {
            get {
                return ResourceManager.GetString("DataListHeaderRequestFound", resourceCulture);
            }
        }
        
        internal static string DataListHeaderRequestNumber {
            get {
                return ResourceManager.GetString("DataListHeaderRequestNumber", resourceCulture);
            }
        }
        
        internal static string DataListHeaderRequestsFound {
            get {
                return ResourceManager.GetString("DataListHeaderRequestsFound", resourceCulture);
            }
        }
        
        internal static string DataListPageTitle {
            get {
                return ResourceManager.GetString("DataListPageTitle", resourceCulture);
            }
        }
        
        internal static string DataListRequestsFoundExceedsLimitMessage_1 {
            get {
                return ResourceManager.GetString("DataListRequestsFoundExceedsLimitMessage_1", resourceCulture);
            }
        }
        
        internal static string DataListRequestsFoundExceedsLimitMessage_N {
            get {
                return ResourceManager.GetString("DataListRequestsFoundExceedsLimitMessage_N", resourceCulture);
            }
        }
        
        internal static string DataMenuCSVExport {
            get {
                return ResourceManager.GetString("DataMenuCSVExport", resourceCulture);
            }
        }
        
        internal static string DataMenuTextExport {
            get {
                return ResourceManager.GetString("DataMenuTextExport", resourceCulture);
            }
        }
        
        internal static string DataSelectDataPageAvailable {
            get {
                return ResourceManager.GetString("DataSelectDataPageAvailable", resourceCulture);
            }
        }
        
        internal static string DataSelectDataPageButtonClose {
            get {
                return ResourceManager.GetString("DataSelectDataPageButtonClose", resourceCulture);
            }
        }
        
        internal static string DataSelectDataPageButtonSave {
            get {
                return ResourceManager.GetString("DataSelectDataPageButtonSave", resourceCulture);
            }
        }
        
        internal static string DataSelectDataPageSelected {
            get {
                return ResourceManager.GetString("DataSelectDataPageSelected", resourceCulture);
            }
        }
        
        internal static string DataSelectDataPageTitle {
            get {
                return ResourceManager.GetString("DataSelectDataPageTitle", resourceCulture);
            }
        }
        
        internal static string DataSelectDataPageTitleProcessName {
            get {
                return ResourceManager.GetString("DataSelectDataPageTitleProcessName", resourceCulture);
            }
        }
        
        internal static string DataSelectDataTitle {
            get {
                return ResourceManager.GetString("DataSelectDataTitle", resourceCulture);
            }
        }
        
        internal static string DELEGATE_LIST {
            get {
                return ResourceManager.GetString("DELEGATE_LIST", resourceCulture);
            }
        }
        
        internal static string DelegationEmailDateNotDefined {
            get {
                return ResourceManager.GetString("DelegationEmailDateNotDefined", resourceCulture);
            }
        }
        
        internal static string DelegationEmailNotificationSubject {
            get {
                return ResourceManager.GetString("DelegationEmailNotificationSubject", resourceCulture);
            }
        }
        
        internal static string DelegationEmailNotSent {
            get {
                return ResourceManager.GetString("DelegationEmailNotSent", resourceCulture);
            }
        }
        
        internal static string DelegationSelectFormAlertNullUser {
            get {
                return ResourceManager.GetString("DelegationSelectFormAlertNullUser", resourceCulture);
            }
        }
        
        internal static string DelegationSelectFormTitle {
            get {
                return ResourceManager.GetString("DelegationSelectFormTitle", resourceCulture);
            }
        }
        
        internal static string DelegationUserSelectFooterButtonCancel {
            get {
                return ResourceManager.GetString("DelegationUserSelectFooterButtonCancel", resourceCulture);
            }
        }
        
        internal static string DelegationUserSelectFooterButtonOk {
            get {
                return ResourceManager.GetString("DelegationUserSelectFooterButtonOk", resourceCulture);
            }
        }
        
        internal static string DelegationUserSelectHeaderTitleUserSelect {
            get {
                return ResourceManager.GetString("DelegationUserSelectHeaderTitleUserSelect", resourceCulture);
            }
        }
        
        internal static string DelegationUserSelectLabelFilter {
            get {
                return ResourceManager.GetString("DelegationUserSelectLabelFilter", resourceCulture);
            }
        }
        
        internal static string DelegationUserSelectNull {
            get {
                return ResourceManager.GetString("DelegationUserSelectNull", resourceCulture);
            }
        }
        
        internal static string DelegationUserSelectSubmitButtonOk {
            get {
                return ResourceManager.GetString("DelegationUserSelectSubmitButtonOk", resourceCulture);
            }
        }
        
        internal static string DelegationUserSelectuser {
            get {
                return ResourceManager.GetString("DelegationUserSelectuser", resourceCulture);
            }
        }
        
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesApplicationError {
            get {
                return ResourceManager.GetString("EFormAspxPagesApplicationError", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesDoFormDateFormatError {
            get {
                return ResourceManager.GetString("EFormAspxPagesDoFormDateFormatError", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesDoFormNumericFormatError {
            get {
                return ResourceManager.GetString("EFormAspxPagesDoFormNumericFormatError", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesDoFormSessionFileNotFound {
            get {
                return ResourceManager.GetString("EFormAspxPagesDoFormSessionFileNotFound", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesDoFormSessionPathNotFound {
            get {
                return ResourceManager.GetString("EFormAspxPagesDoFormSessionPathNotFound", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesInvalidFormData {
            get {
                return ResourceManager.GetString("EFormAspxPagesInvalidFormData", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesNoParamsXPathButCustomFormData {
            get {
                return ResourceManager.GetString("EFormAspxPagesNoParamsXPathButCustomFormData", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesParamsXPathEmpty {
            get {
                return ResourceManager.GetString("EFormAspxPagesParamsXPathEmpty", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesParamsXPathInvalidXPath {
            get {
                return ResourceManager.GetString("EFormAspxPagesParamsXPathInvalidXPath", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesParamsXPathNotInFormData {
            get {
                return ResourceManager.GetString("EFormAspxPagesParamsXPathNotInFormData", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesParamsXPathWithoutFormData {
            get {
                return ResourceManager.GetString("EFormAspxPagesParamsXPathWithoutFormData", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesReplyToUrlInvalid {
            get {
                return ResourceManager.GetString("EFormAspxPagesReplyToUrlInvalid", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesShowFormDeleteFileError {
            get {
                return ResourceManager.GetString("EFormAspxPagesShowFormDeleteFileError", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesShowFormDeleteOldFileError {
            get {
                return ResourceManager.GetString("EFormAspxPagesShowFormDeleteOldFileError", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesShowFormFileDataNotFound {
            get {
                return ResourceManager.GetString("EFormAspxPagesShowFormFileDataNotFound", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesShowFormFileDataNotSent {
            get {
                return ResourceManager.GetString("EFormAspxPagesShowFormFileDataNotSent", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesShowFormFileTemplateNotFound {
            get {
                return ResourceManager.GetString("EFormAspxPagesShowFormFileTemplateNotFound", resourceCulture);
            }
        }
        
        internal static string EFormAspxPagesShowFormFileTemplateNotSent {
            get {
                return ResourceManager.GetString("EFormAspxPagesShowFormFileTemplateNotSent", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionActionCompleteFailed {
            get {
                return ResourceManager.GetString("ErrorDescriptionActionCompleteFailed", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionActionStartFailed {
            get {
                return ResourceManager.GetString("ErrorDescriptionActionStartFailed", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionActionStartFailedNotSupportedApplication {
            get {
                return ResourceManager.GetString("ErrorDescriptionActionStartFailedNotSupportedApplication", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionApplicationDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorDescriptionApplicationDeletionNotAllowed", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionBadQuery {
            get {
                return ResourceManager.GetString("ErrorDescriptionBadQuery", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionDelegationUnauthorizedAccess {
            get {
                return ResourceManager.GetString("ErrorDescriptionDelegationUnauthorizedAccess", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionDeleted {
            get {
                return ResourceManager.GetString("ErrorDescriptionDeleted", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorDescriptionDeletionNotAllowed", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionExecution {
            get {
                return ResourceManager.GetString("ErrorDescriptionExecution", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionNameStillUsed {
            get {
                return ResourceManager.GetString("ErrorDescriptionNameStillUsed", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionNoDelegation {
            get {
                return ResourceManager.GetString("ErrorDescriptionNoDelegation", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionNoDelegationForProcess {
            get {
                return ResourceManager.GetString("ErrorDescriptionNoDelegationForProcess", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionNotUniqueDelegation {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueDelegation", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionNotUniqueInRange {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueInRange", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionNotUniqueName {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueName", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionNotUniqueRecord {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueRecord", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionNotUniqueRecordAppName {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueRecordAppName", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionNotUniqueRecordParameterName {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueRecordParameterName", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionNotUniqueRecordProcessFolderName {
            get {
                return ResourceManager.GetString("ErrorDescriptionNotUniqueRecordProcessFolderName", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionProcessFolderDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorDescriptionProcessFolderDeletionNotAllowed", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionSQLError {
            get {
                return ResourceManager.GetString("ErrorDescriptionSQLError", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionUnauthorizedAccess {
            get {
                return ResourceManager.GetString("ErrorDescriptionUnauthorizedAccess", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionUndefinedQuery {
            get {
                return ResourceManager.GetString("ErrorDescriptionUndefinedQuery", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionUnexpectedError {
            get {
                return ResourceManager.GetString("ErrorDescriptionUnexpectedError", resourceCulture);
            }
        }
        
        internal static string ErrorDescriptionWorkflowError {
            get {
                return ResourceManager.GetString("ErrorDescriptionWorkflowError", resourceCulture);
            }
        }
        
        internal static string ErrorFavoritesDuplicatedProcess {
            get {
                return ResourceManager.GetString("ErrorFavoritesDuplicatedProcess", resourceCulture);
            }
        }
        
        internal static string ErrorFavoritesDuplicatedView {
            get {
                return ResourceManager.GetString("ErrorFavoritesDuplicatedView", resourceCulture);
            }
        }
        
        internal static string ErrorFavoritesProcessNotFound {
            get {
                return ResourceManager.GetString("ErrorFavoritesProcessNotFound", resourceCulture);
            }
        }
        
        internal static string ErrorFavoritesUserNotAuthorizedToAddProcess {
            get {
                return ResourceManager.GetString("ErrorFavoritesUserNotAuthorizedToAddProcess", resourceCulture);
            }
        }
        
        internal static string ErrorFavoritesUserNotAuthorizedToAddView {
            get {
                return ResourceManager.GetString("ErrorFavoritesUserNotAuthorizedToAddView", resourceCulture);
            }
        }
        
        internal static string ErrorFavoritesViewNotFound {
            get {
                return ResourceManager.GetString("ErrorFavoritesViewNotFound", resourceCulture);
            }
        }
        
        internal static string ErrorFileNotFound {
            get {
                return ResourceManager.GetString("ErrorFileNotFound", resourceCulture);
            }
        }
        
        internal static string ErrorInvalidDate {
            get {
                return ResourceManager.GetString("ErrorInvalidDate", resourceCulture);
            }
        }
        
        internal static string ErrorNameValueStillUsed {
            get {
                return ResourceManager.GetString("ErrorNameValueStillUsed", resourceCulture);
            }
        }
        
        internal static string ErrorNoCoordForUserCoordinator {
            get {
                return ResourceManager.GetString("ErrorNoCoordForUserCoordinator", resourceCulture);
            }
        }
        
        internal static string ErrorNoSingleUserSelected {
            get {
                return ResourceManager.GetString("ErrorNoSingleUserSelected", resourceCulture);
            }
        }
        
        internal static string ErrorNoUserSelected {
            get {
                return ResourceManager.GetString("ErrorNoUserSelected", resourceCulture);
            }
        }
        
        internal static string ErrorParticipantValueStillUsed {
            get {
                return ResourceManager.GetString("ErrorParticipantValueStillUsed", resourceCulture);
            }
        }
        
        internal static string ErrorProcessDefinitionAccessLevelNotSelected {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionAccessLevelNotSelected", resourceCulture);
            }
        }
        
        internal static string ErrorProcessDefinitionDescriptionNull {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionDescriptionNull", resourceCulture);
            }
        }
        
        internal static string ErrorProcessDefinitionDescriptionSpace {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionDescriptionSpace", resourceCulture);
            }
        }
        
        internal static string ErrorProcessDefinitionLeadTimeNotValid {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionLeadTimeNotValid", resourceCulture);
            }
        }
        
        internal static string ErrorProcessDefinitionLeadTimeUnitNotSelected {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionLeadTimeUnitNotSelected", resourceCulture);
            }
        }
        
        internal static string ErrorProcessDefinitionNameNull {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionNameNull", resourceCulture);
            }
        }
        
        internal static string ErrorProcessDefinitionNameSpace {
            get {
                return ResourceManager.GetString("ErrorProcessDefinitionNameSpace", resourceCulture);
            }
        }
        
        internal static string ErrorProcessFolderDescriptionNull {
            get {
                return ResourceManager.GetString("ErrorProcessFolderDescriptionNull", resourceCulture);
            }
        }
        
        internal static string ErrorProcessFolderDescriptionSpace {
            get {
                return ResourceManager.GetString("ErrorProcessFolderDescriptionSpace", resourceCulture);
            }
        }
        
        internal static string ErrorProcessFolderNameNull {
            get {
                return ResourceManager.GetString("ErrorProcessFolderNameNull", resourceCulture);
            }
        }
        
        internal static string ErrorProcessFolderNameSpace {
            get {
                return ResourceManager.GetString("ErrorProcessFolderNameSpace", resourceCulture);
            }
        }
        
        internal static string ErrorProcessFolderProcessManagerNotSelected {
            get {
                return ResourceManager.GetString("ErrorProcessFolderProcessManagerNotSelected", resourceCulture);
            }
        }
        
        internal static string ErrorTitleApplicationDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorTitleApplicationDeletionNotAllowed", resourceCulture);
            }
        }
        
        internal static string ErrorTitleDeletion {
            get {
                return ResourceManager.GetString("ErrorTitleDeletion", resourceCulture);
            }
        }
        
        internal static string ErrorTitleDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorTitleDeletionNotAllowed", resourceCulture);
            }
        }
        
        internal static string ErrorTitleEFormAspx {
            get {
                return ResourceManager.GetString("ErrorTitleEFormAspx", resourceCulture);
            }
        }
        
        internal static string ErrorTitleExecution {
            get {
                return ResourceManager.GetString("ErrorTitleExecution", resourceCulture);
            }
        }
        
        internal static string ErrorTitleNotUniqueCategoryName {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueCategoryName", resourceCulture);
            }
        }
        
        internal static string ErrorTitleNotUniqueInRange {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueInRange", resourceCulture);
            }
        }
        
        internal static string ErrorTitleNotUniqueParticipantName {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueParticipantName", resourceCulture);
            }
        }
        
        internal static string ErrorTitleNotUniqueProcessDataName {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueProcessDataName", resourceCulture);
            }
        }
        
        internal static string ErrorTitleNotUniqueRecord {
            get {
                return ResourceManager.GetString("ErrorTitleNotUniqueRecord", resourceCulture);
            }
        }
        
        internal static string ErrorTitleProcessFolderDeletionNotAllowed {
            get {
                return ResourceManager.GetString("ErrorTitleProcessFolderDeletionNotAllowed", resourceCulture);
            }
        }
        
        internal static string ErrorTitleRedirection {
            get {
                return ResourceManager.GetString("ErrorTitleRedirection", resourceCulture);
            }
        }
        
        internal static string ErrorTitleSecurity {
            get {
                return ResourceManager.GetString("ErrorTitleSecurity", resourceCulture);
            }
        }
        
        internal static string ErrorTitleSQLError {
            get {
                return ResourceManager.GetString("ErrorTitleSQLError", resourceCulture);
            }
        }
        
        internal static string ErrorTitleUndefinedQuery {
            get {
                return ResourceManager.GetString("ErrorTitleUndefinedQuery", resourceCulture);
            }
        }
        
        internal static string ErrorTitleUnexpectedError {
            get {
                return ResourceManager.GetString("ErrorTitleUnexpectedError", resourceCulture);
            }
        }
        
        internal static string ErrorTitleValueStillUsed {
            get {
                return ResourceManager.GetString("ErrorTitleValueStillUsed", resourceCulture);
            }
        }
        
        internal static string ErrorTitleWorkflowError {
            get {
                return ResourceManager.GetString("ErrorTitleWorkflowError", resourceCulture);
            }
        }
        
        internal static string ErrorVerifCatBlankDescription {
            get {
                return ResourceManager.GetString("ErrorVerifCatBlankDescription", resourceCulture);
            }
        }
        
        internal static string ErrorVerifCatBlankName {
            get {
                return ResourceManager.GetString("ErrorVerifCatBlankName", resourceCulture);
            }
        }
        
        internal static string ErrorVerifCatDescription {
            get {
                return ResourceManager.GetString("ErrorVerifCatDescription", resourceCulture);
            }
        }
        
        internal static string ErrorVerifCatName {
            get {
                return ResourceManager.GetString("ErrorVerifCatName", resourceCulture);
            }
        }
        
        internal static string ErrorVerifParticipantBlankDescription {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantBlankDescription", resourceCulture);
            }
        }
        
        internal static string ErrorVerifParticipantBlankName {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantBlankName", resourceCulture);
            }
        }
        
        internal static string ErrorVerifParticipantDescription {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantDescription", resourceCulture);
            }
        }
        
        internal static string ErrorVerifParticipantName {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantName", resourceCulture);
            }
        }
        
        internal static string ErrorVerifParticipantSelected {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantSelected", resourceCulture);
            }
        }
        
        internal static string ErrorVerifParticipantType {
            get {
                return ResourceManager.GetString("ErrorVerifParticipantType", resourceCulture);
            }
        }
        
        internal static string ExceptionDetailsBackLink {
            get {
                return ResourceManager.GetString("ExceptionDetailsBackLink", resourceCulture);
            }
        }
        
        internal static string FavoritesErrorOnAdding {
            get {
                return ResourceManager.GetString("FavoritesErrorOnAdding", resourceCulture);
            }
        }
        
        internal static string FavoritesErrorOnRemoving {
            get {
                return ResourceManager.GetString("FavoritesErrorOnRemoving", resourceCulture);
            }
        }
        
        internal static string FileSizeBytes {
            get {
                return ResourceManager.GetString("FileSizeBytes", resourceCulture);
            }
        }
    }
}
