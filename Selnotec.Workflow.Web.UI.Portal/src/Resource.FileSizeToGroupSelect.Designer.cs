namespace Selnotec.Workflow.Web.UI.Portal {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class Resource {

        /// <summary>
        ///   Looks up a localized string similar to  KB.
        /// </summary>
        internal static string FileSizeKB {
            get {
                return ResourceManager.GetString("FileSizeKB", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to  MB.
        /// </summary>
        internal static string FileSizeMB {
            get {
                return ResourceManager.GetString("FileSizeMB", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Category.
        /// </summary>
        internal static string FilterFormCaptionCategory {
            get {
                return ResourceManager.GetString("FilterFormCaptionCategory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contains ",".
        /// </summary>
        internal static string FilterFormCaptionContainsComma {
            get {
                return ResourceManager.GetString("FilterFormCaptionContainsComma", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data.
        /// </summary>
        internal static string FilterFormCaptionData {
            get {
                return ResourceManager.GetString("FilterFormCaptionData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to and.
        /// </summary>
        internal static string FilterFormCaptionDataAND {
            get {
                return ResourceManager.GetString("FilterFormCaptionDataAND", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to or.
        /// </summary>
        internal static string FilterFormCaptionDataOR {
            get {
                return ResourceManager.GetString("FilterFormCaptionDataOR", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select.
        /// </summary>
        internal static string FilterFormCaptionDataSELECT {
            get {
                return ResourceManager.GetString("FilterFormCaptionDataSELECT", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The date value is not in the correct format.  yyyy-MM-dd.
        /// </summary>
        internal static string FilterFormCaptionDateValueError {
            get {
                return ResourceManager.GetString("FilterFormCaptionDateValueError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Displayed data.
        /// </summary>
        internal static string FilterFormCaptionDisplayedData {
            get {
                return ResourceManager.GetString("FilterFormCaptionDisplayedData", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The "From" field cannot be empty.
        /// </summary>
        internal static string FilterFormCaptionErrorFieldFromEmpty {
            get {
                return ResourceManager.GetString("FilterFormCaptionErrorFieldFromEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The &quot;From&quot; field cannot be greater than the &quot;To&quot; field.
        /// </summary>
        internal static string FilterFormCaptionErrorFieldFromGreater {
            get {
                return ResourceManager.GetString("FilterFormCaptionErrorFieldFromGreater", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The "To" field cannot be empty.
        /// </summary>
        internal static string FilterFormCaptionErrorFieldToEmpty {
            get {
                return ResourceManager.GetString("FilterFormCaptionErrorFieldToEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter from.
        /// </summary>
        internal static string FilterFormCaptionFilterFrom {
            get {
                return ResourceManager.GetString("FilterFormCaptionFilterFrom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You have entered an invalid &quot;From&quot; field.
        /// </summary>
        internal static string FilterFormCaptionFilterFromError {
            get {
                return ResourceManager.GetString("FilterFormCaptionFilterFromError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Validate.
        /// </summary>
        internal static string FilterFormCaptionFilterOkButton {
            get {
                return ResourceManager.GetString("FilterFormCaptionFilterOkButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter to.
        /// </summary>
        internal static string FilterFormCaptionFilterTo {
            get {
                return ResourceManager.GetString("FilterFormCaptionFilterTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You have entered an invalid &quot;To&quot; field.
        /// </summary>
        internal static string FilterFormCaptionFilterToError {
            get {
                return ResourceManager.GetString("FilterFormCaptionFilterToError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Folder.
        /// </summary>
        internal static string FilterFormCaptionFolder {
            get {
                return ResourceManager.GetString("FilterFormCaptionFolder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Folder (Development).
        /// </summary>
        internal static string FilterFormCaptionFolderDEV {
            get {
                return ResourceManager.GetString("FilterFormCaptionFolderDEV", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to From.
        /// </summary>
        internal static string FilterFormCaptionFrom {
            get {
                return ResourceManager.GetString("FilterFormCaptionFrom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Operator.
        /// </summary>
        internal static string FilterFormCaptionMode {
            get {
                return ResourceManager.GetString("FilterFormCaptionMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The value is not valid.
        /// </summary>
        internal static string FilterFormCaptionNumericValueError {
            get {
                return ResourceManager.GetString("FilterFormCaptionNumericValueError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Operator.
        /// </summary>
        internal static string FilterFormCaptionOperator {
            get {
                return ResourceManager.GetString("FilterFormCaptionOperator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Process.
        /// </summary>
        internal static string FilterFormCaptionProcess {
            get {
                return ResourceManager.GetString("FilterFormCaptionProcess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All processes.
        /// </summary>
        internal static string FilterFormCaptionProcessAll {
            get {
                return ResourceManager.GetString("FilterFormCaptionProcessAll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request&apos;s status.
        /// </summary>
        internal static string FilterFormCaptionRequestsStatus {
            get {
                return ResourceManager.GetString("FilterFormCaptionRequestsStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose.
        /// </summary>
        internal static string FilterFormCaptionSelect {
            get {
                return ResourceManager.GetString("FilterFormCaptionSelect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to To.
        /// </summary>
        internal static string FilterFormCaptionTo {
            get {
                return ResourceManager.GetString("FilterFormCaptionTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        internal static string FilterFormCaptionValue {
            get {
                return ResourceManager.GetString("FilterFormCaptionValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Version.
        /// </summary>
        internal static string FilterFormCaptionVersion {
            get {
                return ResourceManager.GetString("FilterFormCaptionVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Version (ACTIVE).
        /// </summary>
        internal static string FilterFormCaptionVersionACTIVE {
            get {
                return ResourceManager.GetString("FilterFormCaptionVersionACTIVE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All versions.
        /// </summary>
        internal static string FilterFormCaptionVersionAll {
            get {
                return ResourceManager.GetString("FilterFormCaptionVersionAll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All versions (ACTIVE).
        /// </summary>
        internal static string FilterFormCaptionVersionAllACTIVE {
            get {
                return ResourceManager.GetString("FilterFormCaptionVersionAllACTIVE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All versions (ARCHIVE).
        /// </summary>
        internal static string FilterFormCaptionVersionAllARCHIVE {
            get {
                return ResourceManager.GetString("FilterFormCaptionVersionAllARCHIVE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All versions (TEST).
        /// </summary>
        internal static string FilterFormCaptionVersionAllTEST {
            get {
                return ResourceManager.GetString("FilterFormCaptionVersionAllTEST", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Version (ARCHIVE).
        /// </summary>
        internal static string FilterFormCaptionVersionARCHIVE {
            get {
                return ResourceManager.GetString("FilterFormCaptionVersionARCHIVE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Version (TEST).
        /// </summary>
        internal static string FilterFormCaptionVersionTEST {
            get {
                return ResourceManager.GetString("FilterFormCaptionVersionTEST", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not empty.
        /// </summary>
        internal static string FilterFormFieldCompareNotEmpty {
            get {
                return ResourceManager.GetString("FilterFormFieldCompareNotEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Closed.
        /// </summary>
        internal static string FilterFormValue_closed {
            get {
                return ResourceManager.GetString("FilterFormValue_closed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Aborted.
        /// </summary>
        internal static string FilterFormValue_closed_aborted {
            get {
                return ResourceManager.GetString("FilterFormValue_closed.aborted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Completed.
        /// </summary>
        internal static string FilterFormValue_closed_completed {
            get {
                return ResourceManager.GetString("FilterFormValue_closed.completed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In progress, not running and not started.
        /// </summary>
        internal static string FilterFormValue_open_not_running_not_started {
            get {
                return ResourceManager.GetString("FilterFormValue_open.not_running.not_started", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Running.
        /// </summary>
        internal static string FilterFormValue_open_running {
            get {
                return ResourceManager.GetString("FilterFormValue_open.running", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        internal static string FilterFormValueAdd {
            get {
                return ResourceManager.GetString("FilterFormValueAdd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All.
        /// </summary>
        internal static string FilterFormValueAll {
            get {
                return ResourceManager.GetString("FilterFormValueAll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All except &quot;Closed or Canceled&quot;.
        /// </summary>
        internal static string FilterFormValueAllExceptClosedCancelled {
            get {
                return ResourceManager.GetString("FilterFormValueAllExceptClosedCancelled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to And.
        /// </summary>
        internal static string FilterFormValueAnd {
            get {
                return ResourceManager.GetString("FilterFormValueAnd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Canceled.
        /// </summary>
        internal static string FilterFormValueCancelled {
            get {
                return ResourceManager.GetString("FilterFormValueCancelled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Closed.
        /// </summary>
        internal static string FilterFormValueClosed {
            get {
                return ResourceManager.GetString("FilterFormValueClosed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contains.
        /// </summary>
        internal static string FilterFormValueContain {
            get {
                return ResourceManager.GetString("FilterFormValueContain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Different.
        /// </summary>
        internal static string FilterFormValueDifferent {
            get {
                return ResourceManager.GetString("FilterFormValueDifferent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empty.
        /// </summary>
        internal static string FilterFormValueEmpty {
            get {
                return ResourceManager.GetString("FilterFormValueEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Equal.
        /// </summary>
        internal static string FilterFormValueEqual {
            get {
                return ResourceManager.GetString("FilterFormValueEqual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Modify.
        /// </summary>
        internal static string FilterFormValueModifiy {
            get {
                return ResourceManager.GetString("FilterFormValueModifiy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not contains.
        /// </summary>
        internal static string FilterFormValueNotContains {
            get {
                return ResourceManager.GetString("FilterFormValueNotContains", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not empty.
        /// </summary>
        internal static string FilterFormValueNotEmpty {
            get {
                return ResourceManager.GetString("FilterFormValueNotEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Or.
        /// </summary>
        internal static string FilterFormValueOr {
            get {
                return ResourceManager.GetString("FilterFormValueOr", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Actual.
        /// </summary>
        internal static string FilterFormValueReal {
            get {
                return ResourceManager.GetString("FilterFormValueReal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select.
        /// </summary>
        internal static string FilterFormValueSelect {
            get {
                return ResourceManager.GetString("FilterFormValueSelect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Test.
        /// </summary>
        internal static string FilterFormValueTest {
            get {
                return ResourceManager.GetString("FilterFormValueTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to There was a problem notifying the user.
        /// </summary>
        internal static string FollowUpPagesEmailNotSent {
            get {
                return ResourceManager.GetString("FollowUpPagesEmailNotSent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to DalviVio Notification - Account blocked for user{0}.
        /// </summary>
        internal static string ForgotPasswordAccountBlockedEmailSubject {
            get {
                return ResourceManager.GetString("ForgotPasswordAccountBlockedEmailSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your account does not exist or is not available.
        /// </summary>
        internal static string ForgotPasswordAccountDeactivated {
            get {
                return ResourceManager.GetString("ForgotPasswordAccountDeactivated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error sending the message to the user.
        /// </summary>
        internal static string ForgotPasswordEmailErrorDB {
            get {
                return ResourceManager.GetString("ForgotPasswordEmailErrorDB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error loading e-mail template.
        /// </summary>
        internal static string ForgotPasswordEmailErrorTemplate {
            get {
                return ResourceManager.GetString("ForgotPasswordEmailErrorTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred when ending the message.
        /// </summary>
        internal static string ForgotPasswordEmailErrorTitle {
            get {
                return ResourceManager.GetString("ForgotPasswordEmailErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The password reset link has been sent to the registered e-mail address.
        ///Use that link to reset password.
        /// </summary>
        internal static string ForgotPasswordEmailSent {
            get {
                return ResourceManager.GetString("ForgotPasswordEmailSent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E-mail sent.
        /// </summary>
        internal static string ForgotPasswordEmailSentTitle {
            get {
                return ResourceManager.GetString("ForgotPasswordEmailSentTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DalviVio Notification - Password reset.
        /// </summary>
        internal static string ForgotPasswordEmailSubject {
            get {
                return ResourceManager.GetString("ForgotPasswordEmailSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid directory.
        /// </summary>
        internal static string ForgotPasswordInvalidDirectory {
            get {
                return ResourceManager.GetString("ForgotPasswordInvalidDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The directory specified in the link is invalid.
        ///Please, request the password reset again.
        /// </summary>
        internal static string ForgotPasswordInvalidDirectoryMsg {
            get {
                return ResourceManager.GetString("ForgotPasswordInvalidDirectoryMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password reset.
        /// </summary>
        internal static string ForgotPasswordMainTitle {
            get {
                return ResourceManager.GetString("ForgotPasswordMainTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameters already in use.
        ///If you want to use them again, in a different request, please try again.
        /// </summary>
        internal static string ForgotPasswordMissingParams {
            get {
                return ResourceManager.GetString("ForgotPasswordMissingParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing parameters.
        /// </summary>
        internal static string ForgotPasswordMissingParamsTitle {
            get {
                return ResourceManager.GetString("ForgotPasswordMissingParamsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The maximum numbers of attempts has been reached.
        ///Please wait 1 hour and try it again.
        /// </summary>
        internal static string ForgotPasswordNumTriesError {
            get {
                return ResourceManager.GetString("ForgotPasswordNumTriesError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Operation disabled.
        /// </summary>
        internal static string ForgotPasswordNumTriesErrorTitle {
            get {
                return ResourceManager.GetString("ForgotPasswordNumTriesErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request error.
        /// </summary>
        internal static string ForgotPasswordRequestError {
            get {
                return ResourceManager.GetString("ForgotPasswordRequestError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset.
        /// </summary>
        internal static string ForgotPasswordResetButton {
            get {
                return ResourceManager.GetString("ForgotPasswordResetButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password has be changed successfully.
        /// </summary>
        internal static string ForgotPasswordResetOK {
            get {
                return ResourceManager.GetString("ForgotPasswordResetOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Success!.
        /// </summary>
        internal static string ForgotPasswordResetOKTitle {
            get {
                return ResourceManager.GetString("ForgotPasswordResetOKTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repeat password.
        /// </summary>
        internal static string ForgotPasswordResetPasswordConfirmPassword {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordConfirmPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter new password.
        /// </summary>
        internal static string ForgotPasswordResetPasswordEnterPassword {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordEnterPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter valid password.
        /// </summary>
        internal static string ForgotPasswordResetPasswordErrorInvalid {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordErrorInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password don&apos;t match.
        /// </summary>
        internal static string ForgotPasswordResetPasswordErrorMatch {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordErrorMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to At least 8 characters.
        /// </summary>
        internal static string ForgotPasswordResetPasswordErrorMinChars {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordErrorMinChars", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid token.
        ///Try to reset password again.
        /// </summary>
        internal static string ForgotPasswordResetPasswordInvalidToken {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordInvalidToken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid token.
        /// </summary>
        internal static string ForgotPasswordResetPasswordInvalidTokenTitle {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordInvalidTokenTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create and repeat new password.
        /// </summary>
        internal static string ForgotPasswordResetPasswordText {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset Password.
        /// </summary>
        internal static string ForgotPasswordResetPasswordTitle {
            get {
                return ResourceManager.GetString("ForgotPasswordResetPasswordTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Try again.
        /// </summary>
        internal static string ForgotPasswordRetryButton {
            get {
                return ResourceManager.GetString("ForgotPasswordRetryButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You have not entered an email address.
        ///Please, enter a valid email address.
        /// </summary>
        internal static string ForgotPasswordShowRequestEnterEmail {
            get {
                return ResourceManager.GetString("ForgotPasswordShowRequestEnterEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid or missing e-mail address.
        /// </summary>
        internal static string ForgotPasswordShowRequestInvalidEmail {
            get {
                return ResourceManager.GetString("ForgotPasswordShowRequestInvalidEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To reset your password, please enter your email address.
        ///We will send a link to your email and you will be able to choose a new password.
        /// </summary>
        internal static string ForgotPasswordShowRequestMainText {
            get {
                return ResourceManager.GetString("ForgotPasswordShowRequestMainText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Send instructions.
        /// </summary>
        internal static string ForgotPasswordShowRequestSendButton {
            get {
                return ResourceManager.GetString("ForgotPasswordShowRequestSendButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Forgot password?.
        /// </summary>
        internal static string ForgotPasswordTitle {
            get {
                return ResourceManager.GetString("ForgotPasswordTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You still have {0} attempts before this functionality is disabled.
        /// </summary>
        internal static string ForgotPasswordTriesLeft {
            get {
                return ResourceManager.GetString("ForgotPasswordTriesLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your last attempt before this functionality is disabled.
        /// </summary>
        internal static string ForgotPasswordTriesLeftNone {
            get {
                return ResourceManager.GetString("ForgotPasswordTriesLeftNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The information provided is incorrect.
        ///Please, double check and try again.
        /// </summary>
        internal static string ForgotPasswordWrongQuery {
            get {
                return ResourceManager.GetString("ForgotPasswordWrongQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wrong data.
        /// </summary>
        internal static string ForgotPasswordWrongQueryTitle {
            get {
                return ResourceManager.GetString("ForgotPasswordWrongQueryTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0},{1}.
        /// </summary>
        internal static string FullNameOrderPattern {
            get {
                return ResourceManager.GetString("FullNameOrderPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} {1}.
        /// </summary>
        internal static string FullNamePattern {
            get {
                return ResourceManager.GetString("FullNamePattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} {1} {2} ({3}).
        /// </summary>
        internal static string FullNameWDirPattern {
            get {
                return ResourceManager.GetString("FullNameWDirPattern", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to List.
        /// </summary>
        internal static string GENERAL_LIST {
            get {
                return ResourceManager.GetString("GENERAL_LIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Views.
        /// </summary>
        internal static string GeneralFormFilterView {
            get {
                return ResourceManager.GetString("GeneralFormFilterView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to April.
        /// </summary>
        internal static string GeneralFormHeaderApril {
            get {
                return ResourceManager.GetString("GeneralFormHeaderApril", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to August.
        /// </summary>
        internal static string GeneralFormHeaderAugust {
            get {
                return ResourceManager.GetString("GeneralFormHeaderAugust", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current month.
        /// </summary>
        internal static string GeneralFormHeaderCurrentMonth {
            get {
                return ResourceManager.GetString("GeneralFormHeaderCurrentMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to December.
        /// </summary>
        internal static string GeneralFormHeaderDecember {
            get {
                return ResourceManager.GetString("GeneralFormHeaderDecember", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to February.
        /// </summary>
        internal static string GeneralFormHeaderFebruary {
            get {
                return ResourceManager.GetString("GeneralFormHeaderFebruary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From:.
        /// </summary>
        internal static string GeneralFormHeaderFrom {
            get {
                return ResourceManager.GetString("GeneralFormHeaderFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to January.
        /// </summary>
        internal static string GeneralFormHeaderJanuary {
            get {
                return ResourceManager.GetString("GeneralFormHeaderJanuary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to July.
        /// </summary>
        internal static string GeneralFormHeaderJuly {
            get {
                return ResourceManager.GetString("GeneralFormHeaderJuly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to June.
        /// </summary>
        internal static string GeneralFormHeaderJune {
            get {
                return ResourceManager.GetString("GeneralFormHeaderJune", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last 15 days.
        /// </summary>
        internal static string GeneralFormHeaderLast15Days {
            get {
                return ResourceManager.GetString("GeneralFormHeaderLast15Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last 30 days.
        /// </summary>
        internal static string GeneralFormHeaderLast30Days {
            get {
                return ResourceManager.GetString("GeneralFormHeaderLast30Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last 60 days.
        /// </summary>
        internal static string GeneralFormHeaderLast60Days {
            get {
                return ResourceManager.GetString("GeneralFormHeaderLast60Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last 7 days.
        /// </summary>
        internal static string GeneralFormHeaderLast7Days {
            get {
                return ResourceManager.GetString("GeneralFormHeaderLast7Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last 90 days.
        /// </summary>
        internal static string GeneralFormHeaderLast90Days {
            get {
                return ResourceManager.GetString("GeneralFormHeaderLast90Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to March.
        /// </summary>
        internal static string GeneralFormHeaderMarch {
            get {
                return ResourceManager.GetString("GeneralFormHeaderMarch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to May.
        /// </summary>
        internal static string GeneralFormHeaderMay {
            get {
                return ResourceManager.GetString("GeneralFormHeaderMay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to November.
        /// </summary>
        internal static string GeneralFormHeaderNovember {
            get {
                return ResourceManager.GetString("GeneralFormHeaderNovember", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to October.
        /// </summary>
        internal static string GeneralFormHeaderOctober {
            get {
                return ResourceManager.GetString("GeneralFormHeaderOctober", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Period of time:.
        /// </summary>
        internal static string GeneralFormHeaderPeriod {
            get {
                return ResourceManager.GetString("GeneralFormHeaderPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requester:.
        /// </summary>
        internal static string GeneralFormHeaderRequesterName {
            get {
                return ResourceManager.GetString("GeneralFormHeaderRequesterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to September.
        /// </summary>
        internal static string GeneralFormHeaderSeptember {
            get {
                return ResourceManager.GetString("GeneralFormHeaderSeptember", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This week.
        /// </summary>
        internal static string GeneralFormHeaderThisWeek {
            get {
                return ResourceManager.GetString("GeneralFormHeaderThisWeek", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To:.
        /// </summary>
        internal static string GeneralFormHeaderTo {
            get {
                return ResourceManager.GetString("GeneralFormHeaderTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Today.
        /// </summary>
        internal static string GeneralFormHeaderToday {
            get {
                return ResourceManager.GetString("GeneralFormHeaderToday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yesterday.
        /// </summary>
        internal static string GeneralFormHeaderYesterday {
            get {
                return ResourceManager.GetString("GeneralFormHeaderYesterday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select.
        /// </summary>
        internal static string GeneralFormViewSelect {
            get {
                return ResourceManager.GetString("GeneralFormViewSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accepted.
        /// </summary>
        internal static string GeneralListAccepted {
            get {
                return ResourceManager.GetString("GeneralListAccepted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accepted except overdue.
        /// </summary>
        internal static string GeneralListAcceptedExceptOverdue {
            get {
                return ResourceManager.GetString("GeneralListAcceptedExceptOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Actor.
        /// </summary>
        internal static string GeneralListActor {
            get {
                return ResourceManager.GetString("GeneralListActor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Average of duration.
        /// </summary>
        internal static string GeneralListAverageOfDuration {
            get {
                return ResourceManager.GetString("GeneralListAverageOfDuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Average of duration except overdue.
        /// </summary>
        internal static string GeneralListAverageOfDurationExceptOverdue {
            get {
                return ResourceManager.GetString("GeneralListAverageOfDurationExceptOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The maximum duration of a request by participant.
        /// </summary>
        internal static string GeneralListByParticipantDuration {
            get {
                return ResourceManager.GetString("GeneralListByParticipantDuration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The volum of process by participant.
        /// </summary>
        internal static string GeneralListByParticipantVolume {
            get {
                return ResourceManager.GetString("GeneralListByParticipantVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The volum of process by requester.
        /// </summary>
        internal static string GeneralListByRequesterVolume {
            get {
                return ResourceManager.GetString("GeneralListByRequesterVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Closed.
        /// </summary>
        internal static string GeneralListClosed {
            get {
                return ResourceManager.GetString("GeneralListClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Closed and overdue.
        /// </summary>
        internal static string GeneralListClosedAndOverdue {
            get {
                return ResourceManager.GetString("GeneralListClosedAndOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///  Looks up a localized string similar to Closed requests with at least one purpose past the deadline.
        /// </summary>
        internal static string GeneralListClosedWithOverdueAction {
            get {
                return ResourceManager.GetString("GeneralListClosedWithOverdueAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to day.
        /// </summary>
        internal static string GeneralListDay {
            get {
                return ResourceManager.GetString("GeneralListDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please verify that the "From" field is greater than the "To" field.
        /// </summary>
        internal static string GeneralListErrorDateFromLower {
            get {
                return ResourceManager.GetString("GeneralListErrorDateFromLower", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter values in the two date fields.
        /// </summary>
        internal static string GeneralListErrorFillBothDateFields {
            get {
                return ResourceManager.GetString("GeneralListErrorFillBothDateFields", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select a period of time before validating.
        /// </summary>
        internal static string GeneralListErrorSelectPeriod {
            get {
                return ResourceManager.GetString("GeneralListErrorSelectPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please, select at least one version of process.
        /// </summary>
        internal static string GeneralListErrorSelectProcessVersion {
            get {
                return ResourceManager.GetString("GeneralListErrorSelectProcessVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The format, &quot;yyyy-MM-dd&quot;, of one or of both date fields is not valid for the Gregorian calendar ; please correct before validating.
        /// </summary>
        internal static string GeneralListErrorWrongDateFormat {
            get {
                return ResourceManager.GetString("GeneralListErrorWrongDateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General statistics.
        /// </summary>
        internal static string GeneralListGeneralStatistic {
            get {
                return ResourceManager.GetString("GeneralListGeneralStatistic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to hour.
        /// </summary>
        internal static string GeneralListHour {
            get {
                return ResourceManager.GetString("GeneralListHour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In progress and overdue.
        /// </summary>
        internal static string GeneralListInProgressAndOverdue {
            get {
                return ResourceManager.GetString("GeneralListInProgressAndOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open requests with at least one purpose past the deadline.
        /// </summary>
        internal static string GeneralListInProgressWithOverdueActions {
            get {
                return ResourceManager.GetString("GeneralListInProgressWithOverdueActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to minute.
        /// </summary>
        internal static string GeneralListMinute {
            get {
                return ResourceManager.GetString("GeneralListMinute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to month.
        /// </summary>
        internal static string GeneralListMonth {
            get {
                return ResourceManager.GetString("GeneralListMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of requesters.
        /// </summary>
        internal static string GeneralListNbDifferentRequesters {
            get {
                return ResourceManager.GetString("GeneralListNbDifferentRequesters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of closed requests.
        /// </summary>
        internal static string GeneralListNbOfClosedRequests {
            get {
                return ResourceManager.GetString("GeneralListNbOfClosedRequests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of closed requests with overdue.
        /// </summary>
        internal static string GeneralListNbOfClosedRequestsWithOverdue {
            get {
                return ResourceManager.GetString("GeneralListNbOfClosedRequestsWithOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of closed requests with overdue actions.
        /// </summary>
        internal static string GeneralListNbOfClosedRequestsWithOverdueActions {
            get {
                return ResourceManager.GetString("GeneralListNbOfClosedRequestsWithOverdueActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of in progress requests with overdue.
        /// </summary>
        internal static string GeneralListNbOfOverdueRequestsInProgress {
            get {
                return ResourceManager.GetString("GeneralListNbOfOverdueRequestsInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The number of requests per day.
        /// </summary>
        internal static string GeneralListNbOfRequestsPerDay {
            get {
                return ResourceManager.GetString("GeneralListNbOfRequestsPerDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of running requests.
        /// </summary>
        internal static string GeneralListNbOfRunningRequests {
            get {
                return ResourceManager.GetString("GeneralListNbOfRunningRequests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of running requests with overdue actions.
        /// </summary>
        internal static string GeneralListNbOfRunningWithOverdueActions {
            get {
                return ResourceManager.GetString("GeneralListNbOfRunningWithOverdueActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No requester.
        /// </summary>
        internal static string GeneralListNoRequesterFound {
            get {
                return ResourceManager.GetString("GeneralListNoRequesterFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of uniques participants.
        /// </summary>
        internal static string GeneralListParticipants {
            get {
                return ResourceManager.GetString("GeneralListParticipants", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Process.
        /// </summary>
        internal static string GeneralListProcess {
            get {
                return ResourceManager.GetString("GeneralListProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Completed.
        /// </summary>
        internal static string GeneralListRealization {
            get {
                return ResourceManager.GetString("GeneralListRealization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Completed except overdue.
        /// </summary>
        internal static string GeneralListRealizationExceptOverdue {
            get {
                return ResourceManager.GetString("GeneralListRealizationExceptOverdue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requester.
        /// </summary>
        internal static string GeneralListRequester {
            get {
                return ResourceManager.GetString("GeneralListRequester", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request.
        /// </summary>
        internal static string GeneralListREQUESTS {
            get {
                return ResourceManager.GetString("GeneralListREQUESTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to In progress.
        /// </summary>
        internal static string GeneralListRunning {
            get {
                return ResourceManager.GetString("GeneralListRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to second.
        /// </summary>
        internal static string GeneralListSecond {
            get {
                return ResourceManager.GetString("GeneralListSecond", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Started.
        /// </summary>
        internal static string GeneralListStarted {
            get {
                return ResourceManager.GetString("GeneralListStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To accept.
        /// </summary>
        internal static string GeneralListToAccept {
            get {
                return ResourceManager.GetString("GeneralListToAccept", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To assign.
        /// </summary>
        internal static string GeneralListToAssign {
            get {
                return ResourceManager.GetString("GeneralListToAssign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Most used processes.
        /// </summary>
        internal static string GeneralListTopProcess {
            get {
                return ResourceManager.GetString("GeneralListTopProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to year.
        /// </summary>
        internal static string GeneralListYear {
            get {
                return ResourceManager.GetString("GeneralListYear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports.
        /// </summary>
        internal static string GeneralMenuReport {
            get {
                return ResourceManager.GetString("GeneralMenuReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The view and its definition have been created successfully.
        ///You can find your new view in the &quot;Views&quot; menu, next to the &quot;Export&quot; button.
        /// </summary>
        internal static string GeneralSaveViewConfirmMessage {
            get {
                return ResourceManager.GetString("GeneralSaveViewConfirmMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to create the view.
        /// </summary>
        internal static string GeneralSaveViewErrorMessage {
            get {
                return ResourceManager.GetString("GeneralSaveViewErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save as view.
        /// </summary>
        internal static string GeneralSaveViewLink {
            get {
                return ResourceManager.GetString("GeneralSaveViewLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter the name of your new view.
        /// </summary>
        internal static string GeneralSaveViewPromptMessage {
            get {
                return ResourceManager.GetString("GeneralSaveViewPromptMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  requests (D).
        /// </summary>
        internal static string GeneralTopProcess_1_Pie {
            get {
                return ResourceManager.GetString("GeneralTopProcess_1_Pie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to  requests (F).
        /// </summary>
        internal static string GeneralTopProcess_Bar {
            get {
                return ResourceManager.GetString("GeneralTopProcess_Bar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Most used processes.
        /// </summary>
        internal static string GeneralTopProcessDataTable {
            get {
                return ResourceManager.GetString("GeneralTopProcessDataTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Process.
        /// </summary>
        internal static string GeneralTopProcessListProcess {
            get {
                return ResourceManager.GetString("GeneralTopProcessListProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request.
        /// </summary>
        internal static string GeneralTopProcessListRequests {
            get {
                return ResourceManager.GetString("GeneralTopProcessListRequests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top  (D).
        /// </summary>
        internal static string GeneralTopProcessTitle_1_Pie {
            get {
                return ResourceManager.GetString("GeneralTopProcessTitle_1_Pie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top  (F).
        /// </summary>
        internal static string GeneralTopProcessTitle_Bar {
            get {
                return ResourceManager.GetString("GeneralTopProcessTitle_Bar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        internal static string GenericLiteralNo {
            get {
                return ResourceManager.GetString("GenericLiteralNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        internal static string GenericLiteralYes {
            get {
                return ResourceManager.GetString("GenericLiteralYes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search criterias active.
        /// </summary>
        internal static string GroupFormHeaderFilterActive {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Search over.
        /// </summary>
        internal static string GroupFormHeaderFilterSearchOn {
            get {
                return ResourceManager.GetString("GroupFormHeaderFilterSearchOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        internal static string GroupSelectFooterButtonClose {
            get {
                return ResourceManager.GetString("GroupSelectFooterButtonClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save changes.
        /// </summary>
        internal static string GroupSelectFooterButtonSave {
            get {
                return ResourceManager.GetString("GroupSelectFooterButtonSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select.
        /// </summary>
        internal static string GroupSelectHeaderTitle {
            get {
                return ResourceManager.GetString("GroupSelectHeaderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Available.
        /// </summary>
        internal static string GroupSelectMainPanelBodyFormAvailable {
            get {
                return ResourceManager.GetString("GroupSelectMainPanelBodyFormAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last name.
        /// </summary>
        internal static string GroupSelectMainPanelBodyFormLastName {
            get {
                return ResourceManager.GetString("GroupSelectMainPanelBodyFormLastName", resourceCulture);
            }
        }
    }
}
