// Forgot-password page (forgotpassword.aspx): checks the e-mail address and the new password before the
// form is posted. Messages come from localStrings, written by the page.
$(function () {
	$("#FORM_RESET").on("submit", function () {
		var email = $("#request_reset_email");
		if (email.length) {
			if ($.trim(email.val()) === "") { alert(localStrings["ReportingThisFieldIsRequired"]); return false; }
			if (!/^[^@\s]+@[^@\s]+$/.test($.trim(email.val()))) { alert(localStrings["ForgotPasswordShowRequestInvalidEmail"]); return false; }
		}
		var password = $("#reset_password");
		if (password.length) {
			if (password.val().length < ApplicationSecurityMinimumPasswordLength) { alert(localStrings["ForgotPasswordResetPasswordErrorMinChars"]); return false; }
			if (password.val() !== $("#reset_password_confirm").val()) { alert(localStrings["ForgotPasswordResetPasswordErrorMatch"]); return false; }
		}
		return true;
	});
});
