/*
 * Runs a self-service password recovery page that picks one of five steps from the QUERY request
 * parameter and writes the whole HTML response by hand. The FORGOT step looks up a typed user name
 * and reports whether the account is blocked; the first time a user is seen exactly at the attempt
 * limit, it mails a blocked-account notice and moves the counter one past the limit. REQUEST_RESET
 * and SEND_REQUEST_RESET ask for an email address, store a new GUID token and a UTC timestamp on
 * the matching USERS row, and mail a link that carries the token back to this page. RESET and
 * CONFIRM_RESET accept that token only within one hour of the stored time, then save a hashed
 * password, clear the token and reset the attempt counter. Each step sets the UI culture from the
 * user's stored language, a saved preference, or a LANG value that the pages pass along in hidden
 * form fields.
 */
#pragma warning disable
using System;
using System.Data;
using System.Collections;
using System.Web.UI;
using Selnotec.Security;
using Selnotec.My.Mail;
using Selnotec.My.Collections;
using System.IO;
using System.Net.Mail;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Configuration;
using Selnotec.My.Security;
using Selnotec.Workflow.Engine;
using Selnotec.My.Globalization;
using Selnotec.Web.UI;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Web.UI.Portal
{
    /// <summary>
    /// Page controller whose Load handler is wired in InitializeComponent; every step method writes
    /// into this controller's response and uses its inherited settings for security, SMTP and
    /// notifications.
    /// </summary>
    public class ForgotPasswordController : AbstractPageController
    {
        /// <summary>
        /// Created once per controller from the inherited provider name and connection string;
        /// every lookup and update below goes through it.
        /// </summary>
        readonly DataAccess myDataAccess;
        /// <summary>
        /// When this and the frame-set height are both configured, a header banner iframe is
        /// rendered above the page content.
        /// </summary>
        readonly string portalCustomHeaderUrl = ConfigurationManager.AppSettings["PortalCustomHeaderUrl"];
        /// <summary>
        /// Expected as a comma-separated list; only the first entry is used, as the iframe height.
        /// </summary>
        readonly string portalFrameSetHeight = ConfigurationManager.AppSettings["PortalFrameSetHeight"];

        public ForgotPasswordController()
            : base(typeof(Resource), typeof(PageController).Assembly, false)
        {
            // Needs the base constructor to have run first, because it reads the database settings
            // the base class exposes.
            myDataAccess = new DataAccess(base.DatabaseProviderName, base.DatabaseConnectionString);
        }

        /// <summary>
        /// Writes the head, an optional banner and one container div, then hands the body to the
        /// step named by QUERY. The step writes its own content or an error message inside that
        /// div, and the closing tags follow.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            // A request with no QUERY parameter shows the email request form, so the plain page
            // URL starts the reset flow.
            string query = GetHttpParameter("QUERY", "REQUEST_RESET");

            BuildHtmlHeader("DalviVio - " + GetLabel("ForgotPasswordTitle"), false, false, false, "HTML 5", true, true, true, "forgotpassword");

            Write("<link rel=\"stylesheet\" href=\"" + this.CssFolderPath + "forgotpassword.css?v=" + this.Version + "\" type=\"text/css\"/>");
            Write("</head>");
            Write("<body>");
            if (!String.IsNullOrEmpty(portalCustomHeaderUrl) && !String.IsNullOrEmpty(portalFrameSetHeight))
            {
                // A value such as "140, *" yields "140", which goes into the iframe height
                // attribute as written.
                var height = portalFrameSetHeight.Split(',')[0]; // 140, *
                Write("<iframe class=\"banner_iframe\" src=\"" + portalCustomHeaderUrl + "\" frameBorder=\"0\" height=\"" + height + "\" width=\"100%\" marginheight=\"1\" marginwidth=\"0\"></iframe>");
            }
            Write("<div id=\"main_container\">");
            switch (query)
            {
                case "FORGOT":
                    ShowForgot(this);
                    break;

                case "REQUEST_RESET":
                    ShowRequestReset(this);
                    break;

                case "SEND_REQUEST_RESET":
                    SendRequestReset(this);
                    break;

                case "RESET":
                    ShowReset(this);
                    break;

                case "CONFIRM_RESET":
                    ConfirmReset(this);
                    break;

                default:
                    // An unknown QUERY value still produces a complete HTML document, because only
                    // the switch body is replaced by the error message.
                    WriteErrorMessage(GetLabel("ForgotPasswordWrongQueryTitle"), GetLabel("ForgotPasswordWrongQuery"));
                    break;
            }
            Write("</div>");
            Write("</body>");
            Write("</html>");

            // Ends the response straight after the hand-written closing tags, so no further page
            // output is added after them.
            Response.End();
        }

        /// <summary>
        /// Looks up a user by the USERNAME parameter and shows either the normal or the deactivated
        /// notice, each with a button that leads to the email request form. connAttempts stays -1
        /// when no row is found, and the code uses that value to mean no such user.
        /// </summary>
        private void ShowForgot(ForgotPasswordController fpController)
        {
            int connAttempts = -1;
            string email = "";
            string userLang = "";
            string fullName = "";
            // originalUsername starts as the typed value and is replaced by the stored spelling
            // when a row is found, so the notification email shows the account name as stored.
            string username = GetHttpParameter("USERNAME", "");
            string originalUsername = username;
            if (username == "")
            {
                WriteErrorMessage(fpController.GetLabel("ForgotPasswordMissingParamsTitle"), fpController.GetLabel("ForgotPasswordMissingParams"));
                return;
            }

            Hashtable ht = new Hashtable();
            // The value is upper-cased and compared with UPPER(USERNAME), so the lookup ignores
            // case: "jdoe" and "JDoe" find the same row.
            ht.Add("@USERNAME", username.ToUpper());

            try
            {
                string sql = "SELECT USERNAME, ID_USER, EMAIL, CONN_ATTEMPTS, LANGUAGE, FIRSTNAME, LASTNAME FROM USERS WHERE UPPER(USERNAME) = @USERNAME";
                DataSet ds = myDataAccess.ExecuteQuery(sql, ht, "USERS");

                if (ds.Tables["USERS"].Rows.Count > 0)
                {
                    // A NULL CONN_ATTEMPTS column reads as -1, which the branch below handles the
                    // same way as a user that does not exist.
                    connAttempts = DataAccess.GetInt32FieldValue(ds.Tables["USERS"].Rows[0], "CONN_ATTEMPTS", -1);
                    email = DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "EMAIL", "");
                    var userId = DataAccess.GetInt32FieldValue(ds.Tables["USERS"].Rows[0], "ID_USER", -1);
                    userLang = DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "LANGUAGE", "");
                    fullName = DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "FIRSTNAME", "") + " " + DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "LASTNAME", "");
                    // A LANGUAGE_PREF entry in USERS_PREFS, when present, replaces the language
                    // stored on the user row.
                    userLang = VerifyLangUserPrefs(userLang, userId);
                    originalUsername = DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "USERNAME", "");
                }

                // Switched before any message is written, so both the error path and the normal
                // path appear in the user's language.
                VerifyLanguageSwitch(fpController, userLang);

                // non-existing user
                if (connAttempts < 0)
                {
                    WriteErrorMessage(fpController.GetLabel("ForgotPasswordNumTriesErrorTitle"), fpController.GetLabel("ForgotPasswordNumTriesError"));
                    return;
                }

                // blocked account
                if (connAttempts == ApplicationSecurityMaxLoginAttempts && email != "")
                {
                    // Runs only while the counter equals the limit exactly and an email address is
                    // known. Raising the counter to limit + 1 means a later visit does not match
                    // here, so the notice is sent once. With a limit of 3, a stored 3 sends the
                    // mail and becomes 4.
                    SendBlockedAccountEmail(fpController, email, originalUsername, fullName, userLang);
                    connAttempts++;
                    // Saves the incremented counter. The row is matched on both email and user
                    // name.
                    sql = "UPDATE USERS SET CONN_ATTEMPTS = @CONN_ATTEMPTS WHERE EMAIL = @EMAIL AND USERNAME = @USERNAME";
                    ht = new Hashtable();
                    ht.Add("@EMAIL", email);
                    ht.Add("@USERNAME", username);
                    ht.Add("@CONN_ATTEMPTS", connAttempts);
                    myDataAccess.ExecuteNonQuery(sql, ht);
                }


                fpController.Write("<div id=\"title_container\">");
                // Any counter at or above the limit shows the deactivated notice, whether it was
                // just raised here or already higher.
                if (connAttempts >= ApplicationSecurityMaxLoginAttempts)
                    fpController.Write(fpController.GetLabel("ForgotPasswordAccountDeactivated"));
                else
                    fpController.Write(fpController.GetLabel("ForgotPasswordMainTitle"));
                fpController.Write("</div>");
                fpController.Write("<div id=\"text_container\">");

                if (connAttempts >= ApplicationSecurityMaxLoginAttempts)
                    fpController.Write(fpController.GetLabel("ForgotPasswordTriesLeftNone"));
                else
                    fpController.Write(fpController.GetLabel("ForgotPasswordTriesLeft"));

                fpController.Write("</div>");
                fpController.Write("<div id=\"buttons_container\">");
                // The button posts back to this page with QUERY=REQUEST_RESET, so the user
                // continues to the email request form.
                fpController.Write("<form style=\"margin:0px;\" id=\"FORM_RESET\" action=\"forgotpassword.aspx\" method=\"POST\">");
                fpController.Write("<input type=\"hidden\" name=\"QUERY\" value=\"REQUEST_RESET\">");
                if (!string.IsNullOrEmpty(userLang))
                {
                    // The resolved language is attribute-encoded and passed along, so the next
                    // step can switch to it before any user is known.
                    fpController.Write("<input type=\"hidden\" name=\"LANG\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(userLang) + "\">");
                }
                fpController.Write("<input type=\"submit\" id=\"forgot_resetpwd_button\" value=\"" + fpController.GetLabel("ForgotPasswordResetButton") + "\">");
                fpController.Write("</form>");
                fpController.Write("</div>");
            }
            catch
            {
                // Any database or mail failure inside the block produces a generic request error
                // in place of the page content.
                WriteErrorMessage(fpController.GetLabel("ForgotPasswordEmailErrorTitle"), fpController.GetLabel("ForgotPasswordRequestError"));
            }
        }

        /// <summary>
        /// Shows the email entry form with no database access. Only the LANG parameter is used, to
        /// choose the culture and to carry it forward in a hidden field.
        /// </summary>
        private void ShowRequestReset(ForgotPasswordController fpController)
        {
            string language = GetHttpParameter("LANG", "");
            VerifyLanguageSwitch(fpController, language);

            fpController.Write("<div id=\"title_container\">");
            fpController.Write(fpController.GetLabel("ForgotPasswordResetPasswordTitle"));
            fpController.Write("</div>");
            fpController.Write("<div id=\"text_container\">");
            fpController.Write(fpController.GetLabel("ForgotPasswordShowRequestMainText"));
            fpController.Write("</div>");
            fpController.Write("<div id=\"buttons_container\">");
            fpController.Write("<form style=\"margin:0px;\" id=\"FORM_RESET\" action=\"forgotpassword.aspx\" method=\"POST\">");
            fpController.Write("<input type=\"hidden\" name=\"QUERY\" value=\"SEND_REQUEST_RESET\">");
            if (!string.IsNullOrEmpty(language))
            {
                fpController.Write("<input type=\"hidden\" name=\"LANG\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(language) + "\">");
            }
            fpController.Write("<span id=\"request_reset_email_label\">" + fpController.GetLabel("ForgotPasswordShowRequestEnterEmail") + "</span>");
            // The field is named RESET_EMAIL, which is the parameter SendRequestReset reads when
            // the form is posted.
            fpController.Write("<input id=\"request_reset_email\" type=\"text\" name=\"RESET_EMAIL\" value=\"\">");
            fpController.Write("<input type=\"submit\" id=\"request_reset_email_button\" value=\"" + fpController.GetLabel("ForgotPasswordShowRequestSendButton") + "\"/>");
            fpController.Write("</form>");
            fpController.Write("</div>");

            // Emits the translated messages that the page's client-side validation uses, including
            // the invalid-email text.
            LoadLocalStrings(fpController);
        }

        /// <summary>
        /// Finds the user by the posted email address, checks that the user's directory allows this
        /// reset, stores a new token with a timestamp, and mails a reset link built from
        /// ForgotPasswordUrl. Each failure path writes an error message and returns without
        /// printing the success text.
        /// </summary>
        private void SendRequestReset(ForgotPasswordController fpController)
        {
            string email = GetHttpParameter("RESET_EMAIL", "");
            if (email == "")
            {
                WriteErrorMessage(fpController.GetLabel("ForgotPasswordEmailErrorTitle"), fpController.GetLabel("ForgotPasswordEmailErrorDB"));
                return;
            }

            Hashtable ht = new Hashtable();
            ht.Add("@EMAIL", email);

            string language = GetHttpParameter("LANG", "");
            VerifyLanguageSwitch(fpController, language);

            try
            {
                // When several users share the address, only the first row returned is used.
                string sql = "SELECT ID_USER, USERNAME, LANGUAGE, FIRSTNAME, LASTNAME, ID_DIRECTORY FROM USERS WHERE EMAIL = @EMAIL";
                DataSet ds = myDataAccess.ExecuteQuery(sql, ht, "USERS");

                if (ds.Tables["USERS"].Rows.Count > 0)
                {
                    var userId = DataAccess.GetInt32FieldValue(ds.Tables["USERS"].Rows[0], "ID_USER", -1);
                    var username = DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "USERNAME", "");
                    var userLang = DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "LANGUAGE", "");
                    var fullName = DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "FIRSTNAME", "") + " " + DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "LASTNAME", "");
                    var directoryId = DataAccess.GetInt32FieldValue(ds.Tables["USERS"].Rows[0], "ID_DIRECTORY", -1);
                    userLang = VerifyLangUserPrefs(userLang, userId);

                    // Stops at this point unless the user's directory row has AUTH = 'Y'. A
                    // missing directory or a failed query also counts as invalid.
                    if (!IsDirectoryValid(directoryId))
                    {
                        this.WriteErrorMessage(fpController.GetLabel("ForgotPasswordInvalidDirectory"), fpController.GetLabel("ForgotPasswordInvalidDirectoryMsg"));
                        return;
                    }

                    VerifyLanguageSwitch(fpController, userLang);

                    // A fresh GUID string per request. Writing it to the user row replaces any
                    // earlier token, so only the link from the latest request still matches.
                    string resetToken = Guid.NewGuid().ToString();
                    // Stored in UTC because the RESET and CONFIRM_RESET steps compare the expiry
                    // time with DateTime.UtcNow.
                    DateTime now = DateTime.UtcNow;
                    ht = new Hashtable();
                    ht.Add("@RESETPWD_TOKEN", resetToken);
                    ht.Add("@RESETPWD_TIME", now);
                    ht.Add("@ID_USER", userId);
                    sql = "UPDATE USERS SET RESETPWD_TOKEN = @RESETPWD_TOKEN, RESETPWD_TIME = @RESETPWD_TIME WHERE ID_USER = @ID_USER";
                    myDataAccess.ExecuteNonQuery(sql, ht);

                    // The token travels as a query-string value, and ShowReset later reads it back
                    // through the TOKEN parameter.
                    string resetLink = fpController.ForgotPasswordUrl + "?QUERY=RESET&TOKEN=" + resetToken;

                    // The keys are the names that BuildEmailFromTemplate matches against the given
                    // tag patterns in the template text.
                    Hashtable parameters = new Hashtable();
                    parameters.Add("ACCOUNT", username);
                    parameters.Add("FULLNAME", fullName);
                    parameters.Add("RESET_LINK", resetLink);

                    string templatePath = GetEmailTemplatePath("RESET_PASSWORD_TEMPLATE", userLang);
                    // An empty path is how GetEmailTemplatePath reports that neither a
                    // language-specific template nor an English one exists. The token is already
                    // stored at this point.
                    if (templatePath == "")
                    {
                        WriteErrorMessage(fpController.GetLabel("ForgotPasswordEmailErrorTitle"), "Missing template!");
                        return;
                    }

                    MailMessage msg = Selnotec.My.Mail.MailsHelper.BuildEmailFromTemplate(templatePath,
                        Encoding.UTF8,
                        parameters,
                        "<WF_{0}>",
                        "</WF_{0}>",
                        fpController.GetLabel("ForgotPasswordEmailSubject"));
                    // The recipient list maps the address to the display name and holds only the
                    // address that was looked up.
                    KeyedList to = new KeyedList();
                    to.Add(email, fullName);

                    // Records the SMTP host or pickup folder so that log lines can say where
                    // delivery was attempted, including on failure.
                    string usedServer = "";
                    try
                    {
                        // Any setting other than "SmtpServer" falls back to writing the message
                        // into the pickup directory.
                        if (ApplicationSmtpDeliveryMethod == "SmtpServer")
                        {
                            usedServer = ApplicationSmtpServer ?? "";
                            Selnotec.My.Mail.MailsHelper.SendMailEx(
                                           EngineNotificationDefaultSender,
                                           fullName,
                                           to,
                                           null,
                                           ApplicationSmtpServer,
                                           null,
                                           msg,
                                           null,
                                           null,
                                           ApplicationSmtpServerTimeout,
                                           ApplicationSmtpEnableSsl,
                                           ApplicationSmtpPort,
                                           ApplicationSmtpUsername,
                                           ApplicationSmtpPassword);
                        }
                        else
                        {
                            usedServer = ApplicationSmtpPickupDirectory ?? "";
                            Selnotec.My.Mail.MailsHelper.SendMailEx(
                                           EngineNotificationDefaultSender,
                                           fullName,
                                           to,
                                           null,
                                           null,
                                           msg,
                                           null,
                                           null,
                                           ApplicationSmtpPickupDirectory);
                        }

                        // Log level 2 or higher records successful sends. The Notifications log
                        // folder is placed under the application data path.
                        if (EngineNotificationLogLevel >= 2 && to.Count > 0)
                            Helper.WriteLog(ApplicationDataPath + "\\LogFiles\\Notifications", "Sent via: '" + usedServer + "';" + msg.Subject + ";Recipient: " + email + ";ResetPasswordRequest;");
                    }
                    catch (Exception ex)
                    {
                        if (EngineNotificationLogLevel >= 1)
                        {
                            // The server name is appended only when the exception text does not
                            // already contain it, so it is not repeated in the log line.
                            var message = ex.Message.Contains(usedServer)
                                ? ex.Message + (ex.InnerException != null ? " : " + ex.InnerException.Message : string.Empty)
                                : ex.Message + (ex.InnerException != null ? " : " + ex.InnerException.Message : string.Empty) + ": '" + usedServer + "'";

                            try
                            {
                                // A failure to write the log is swallowed, so the user still sees
                                // the request error below and not an unhandled exception.
                                Helper.WriteLog(ApplicationDataPath + "\\LogFiles\\Notifications", message + ";" + msg.Subject + ";Recipient: " + email + ";ResetPasswordRequest;");
                            }
                            catch { }
                        }
                        WriteErrorMessage(fpController.GetLabel("ForgotPasswordEmailErrorTitle"), fpController.GetLabel("ForgotPasswordRequestError"));
                        return;
                    }

                    // The success text appears only after the send call returns without throwing.
                    fpController.Write("<div id=\"title_container\">" + fpController.GetLabel("ForgotPasswordEmailSentTitle") + "</div>");
                    fpController.Write("<div id=\"text_container\">" + fpController.GetLabel("ForgotPasswordEmailSent") + "</div>");
                }
                else
                {
                    // An address with no matching user gets the same database error message as an
                    // empty address.
                    WriteErrorMessage(fpController.GetLabel("ForgotPasswordEmailErrorTitle"), fpController.GetLabel("ForgotPasswordEmailErrorDB"));
                }
            }
            catch (Exception ex)
            {
                WriteErrorMessage(fpController.GetLabel("ForgotPasswordEmailErrorTitle"), fpController.GetLabel("ForgotPasswordRequestError"));
            }
        }

        /// <summary>
        /// Checks the TOKEN from the emailed link and, while it is still valid, shows the
        /// new-password form. The token and user id go into hidden fields for the confirm step.
        /// </summary>
        private void ShowReset(ForgotPasswordController fpController)
        {
            string language = "";
            // Stays 0 when no row matches, and the check below treats any id that is not positive
            // as invalid.
            int userId = 0;
            string token = fpController.GetHttpParameter("TOKEN", "");
            if (token != "")
            {
                DateTime now = DateTime.UtcNow;
                DateTime timeExpire = DateTime.MinValue;
                Hashtable ht = new Hashtable();
                ht.Add("@TOKEN", token);
                // The expiry is worked out in the database as one hour after RESETPWD_TIME, so the
                // window is fixed in the query and not in configuration.
                string sql = "SELECT ID_USER, LANGUAGE, DATEADD(hour, 1, RESETPWD_TIME) as TIME_EXPIRE FROM USERS WHERE RESETPWD_TOKEN = @TOKEN";
                DataSet ds = myDataAccess.ExecuteQuery(sql, ht, "USERS");

                if (ds.Tables["USERS"].Rows.Count > 0)
                {
                    userId = DataAccess.GetInt32FieldValue(ds.Tables["USERS"].Rows[0], "ID_USER", -1);
                    // A NULL or missing expiry reads as DateTime.MinValue, which makes the later
                    // now < timeExpire test fail.
                    timeExpire = DataAccess.GetDateTimeFieldValue(ds.Tables["USERS"].Rows[0], "TIME_EXPIRE", DateTime.MinValue);
                    language = DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "LANGUAGE", "");
                    language = VerifyLangUserPrefs(language, userId);
                }

                VerifyLanguageSwitch(fpController, language);

                // Example: a token stored at 10:00 UTC expires at 11:00, so a request at 10:45
                // shows the form and one at 11:05 gets the invalid-token message.
                if (userId > 0 && now < timeExpire)
                {
                    fpController.Write("<script>");
                    // Exposes the configured minimum length to the page script so the form can
                    // check it before posting; ConfirmReset checks it again on the server.
                    fpController.Write("var ApplicationSecurityMinimumPasswordLength = "
                        + fpController.ApplicationSecurityMinimumPasswordLength.ToString() + ";");
                    fpController.Write("</script>");
                    fpController.Write("<div id=\"title_container\">");
                    fpController.Write(fpController.GetLabel("ForgotPasswordResetPasswordTitle"));
                    fpController.Write("</div>");
                    fpController.Write("<div>");
                    fpController.Write("<form style=\"margin:0px;\" id=\"FORM_RESET\" action=\"forgotpassword.aspx\" method=\"POST\">");
                    fpController.Write("<input type=\"hidden\" name=\"QUERY\" value=\"CONFIRM_RESET\">");
                    // The token and user id return with the POST, and ConfirmReset requires both
                    // of them to match the same USERS row.
                    fpController.Write("<input type=\"hidden\" name=\"TOKEN\" value=\"" + token + "\">");
                    fpController.Write("<input type=\"hidden\" name=\"USER_ID\" value=\"" + userId.ToString() + "\">");
                    fpController.Write("<table id=\"reset_password_table\" cellspacing=\"0\" cellpadding=\"0\">");
                    fpController.Write("<tr>");
                    fpController.Write("<td class=\"label\">");
                    fpController.Write("<span>" + fpController.GetLabel("ForgotPasswordResetPasswordEnterPassword") + "</span>");
                    fpController.Write("</td>");
                    fpController.Write("<td class=\"input\">");
                    fpController.Write("<input id=\"reset_password\" name=\"PASSWORD\" type=\"password\" value=\"\">");
                    fpController.Write("</td>");
                    fpController.Write("</tr>");
                    fpController.Write("<tr>");
                    fpController.Write("<td class=\"label\">");
                    fpController.Write("<span>" + fpController.GetLabel("ForgotPasswordResetPasswordConfirmPassword") + "</span>");
                    fpController.Write("</td>");
                    fpController.Write("<td class=\"input\">");
                    // This input has no name attribute, so its value is never posted; only the
                    // page script can compare it with the password field.
                    fpController.Write("<input id=\"reset_password_confirm\" type=\"password\" value=\"\">");
                    fpController.Write("</td>");
                    fpController.Write("</tr>");
                    fpController.Write("</table>");
                    fpController.Write("<input type=\"submit\" value=\"" + fpController.GetLabel("ForgotPasswordResetButton") + "\">");
                    fpController.Write("</form>");
                    fpController.Write("</div>");

                    // Emits the match and minimum-length messages that the form's script uses.
                    LoadLocalStrings(fpController);
                    return;
                }
                // Token present but not found or expired: the error offers a link back to
                // forgotpassword.aspx so a new request can be started.
                WriteErrorMessage(fpController.GetLabel("ForgotPasswordResetPasswordInvalidTokenTitle"), fpController.GetLabel("ForgotPasswordResetPasswordInvalidToken"), null, true, "forgotpassword.aspx", fpController.GetLabel("ForgotPasswordResetPasswordTitle"));
                return;
            }
            // Reached when the TOKEN parameter is empty, and shows the same message and link as an
            // unknown or expired token.
            WriteErrorMessage(fpController.GetLabel("ForgotPasswordResetPasswordInvalidTokenTitle"), fpController.GetLabel("ForgotPasswordResetPasswordInvalidToken"), null, true, "forgotpassword.aspx", fpController.GetLabel("ForgotPasswordResetPasswordTitle"));
        }

        /// <summary>
        /// Checks the posted user id, token and password length, checks the token again against the
        /// database and its one-hour window, and then saves the new password hash. The same update
        /// clears the token and sets the login-attempt counter back to zero.
        /// </summary>
        private void ConfirmReset(ForgotPasswordController fpController)
        {
            string language = "";
            string password = fpController.GetHttpParameter("PASSWORD", "");
            // A missing or non-numeric USER_ID is read as 0, which the next check rejects as a
            // missing parameter.
            int userId = fpController.GetInt32HttpParameter("USER_ID", 0);
            string token = fpController.GetHttpParameter("TOKEN", "");

            if (userId == 0 || token == "")
            {
                WriteErrorMessage(fpController.GetLabel("ForgotPasswordMissingParamsTitle"), fpController.GetLabel("ForgotPasswordMissingParams"));
                return;
            }

            // Server-side check of the minimum length. The message is formatted with the limit,
            // for example "8" when the setting is 8.
            if (password.Length < fpController.ApplicationSecurityMinimumPasswordLength)
            {
                WriteErrorMessage(fpController.GetLabel("ForgotPasswordMissingParamsTitle"), fpController.GetLabel("ForgotPasswordResetPasswordErrorMinChars", fpController.ApplicationSecurityMinimumPasswordLength));
                return;
            }

            DateTime timeExpire = DateTime.MinValue;
            DateTime now = DateTime.UtcNow;
            Hashtable ht = new Hashtable();
            ht.Add("@USER_ID", userId);
            ht.Add("@TOKEN", token);
            try
            {
                // Matching on both token and user id means a valid token cannot be used with
                // another user's id.
                string sql = "SELECT ID_USER, LANGUAGE, DATEADD(hour, 1, RESETPWD_TIME) as TIME_EXPIRE FROM USERS WHERE RESETPWD_TOKEN = @TOKEN AND ID_USER = @USER_ID";
                DataSet ds = myDataAccess.ExecuteQuery(sql, ht, "USERS");

                if (ds.Tables["USERS"].Rows.Count > 0)
                {
                    timeExpire = DataAccess.GetDateTimeFieldValue(ds.Tables["USERS"].Rows[0], "TIME_EXPIRE", DateTime.MinValue);
                    language = DataAccess.GetStringFieldValue(ds.Tables["USERS"].Rows[0], "LANGUAGE", "");
                    language = VerifyLangUserPrefs(language, userId);
                }
                else
                {
                    WriteErrorMessage(fpController.GetLabel("ForgotPasswordResetPasswordInvalidTokenTitle"), fpController.GetLabel("ForgotPasswordResetPasswordInvalidToken"));
                }

                VerifyLanguageSwitch(fpController, language);

                // timeExpire stays DateTime.MinValue when no row was found, so this test also
                // fails in that case and no update runs.
                if (now < timeExpire)
                {
                    string newPassword;
                    string salt;
                    // For these two modes a new 32-byte salt is put in front of the password
                    // before SHA-256 hashing, with the FIPS helper for the second mode. Every
                    // other mode stores an unsalted MD5 value and an empty salt.
                    if (ApplicationSecurityPasswordManagementMode == "OWH" || ApplicationSecurityPasswordManagementMode == "OWH_FIPS")
                    {
                        salt = CryptographyHelper.CreateSalt32Bytes();
                        newPassword = ApplicationSecurityPasswordManagementMode == "OWH" ? CryptographyHelper.EncryptSHA256(salt + password) : CryptographyHelper.EncryptSHA256FIPS(salt + password);
                    }
                    else
                    {
                        salt = "";
                        newPassword = CryptographyHelper.MD5Encrypt(password);
                    }
                    ht = new Hashtable();
                    ht.Add("@PASSWORD", newPassword);
                    // An empty salt is written as a database NULL.
                    if (salt == "")
                        ht.Add("@SALT", DBNull.Value);
                    else
                        ht.Add("@SALT", salt);
                    ht.Add("@DATE_UPDATED", now);
                    // Clearing both token columns means the same link cannot be used again.
                    // Setting CONN_ATTEMPTS to 0 also lifts a block that was set by reaching the
                    // attempt limit.
                    ht.Add("@RESETPWD_TOKEN", DBNull.Value);
                    ht.Add("@RESETPWD_TIME", DBNull.Value);
                    ht.Add("@CONN_ATTEMPTS", 0);
                    ht.Add("@ID_USER", userId);
                    sql = "UPDATE USERS SET PASSWORD = @PASSWORD, SALT = @SALT, DATE_UPDATE = @DATE_UPDATED, RESETPWD_TOKEN = @RESETPWD_TOKEN, RESETPWD_TIME = @RESETPWD_TIME, CONN_ATTEMPTS = @CONN_ATTEMPTS WHERE ID_USER = @ID_USER";
                    myDataAccess.ExecuteNonQuery(sql, ht);

                    fpController.Write("<div id=\"title_container\">" + fpController.GetLabel("ForgotPasswordResetOKTitle") + "</div>");
                    fpController.Write("<div id=\"text_container\">" + fpController.GetLabel("ForgotPasswordResetOK") + "</div>");

                    fpController.Write("<div id=\"buttons_container\">");
                    // This form posts to default.aspx, so the button takes the user back to the
                    // portal entry page to sign in.
                    fpController.Write("<form style=\"margin:0px;\" id=\"FORM_RETRY\" action=\"default.aspx\" method=\"POST\">");
                    fpController.Write("<input type=\"submit\" value=\"" + fpController.GetLabel("ForgotPasswordRetryButton") + "\">");
                    fpController.Write("</form>");
                    fpController.Write("</div>");
                }
                else
                {
                    WriteErrorMessage(fpController.GetLabel("ForgotPasswordResetPasswordInvalidTokenTitle"), fpController.GetLabel("ForgotPasswordResetPasswordInvalidToken"));
                }
            }
            catch (Exception ex)
            {
                WriteErrorMessage(fpController.GetLabel("ForgotPasswordEmailErrorTitle"), fpController.GetLabel("ForgotPasswordRequestError"));
            }
        }

        /// <summary>
        /// Builds the blocked-account notice from a template and sends it. A failed send is only
        /// logged, so ShowForgot still goes on to raise the counter and show the deactivated page.
        /// The outer catch shows the exception message for failures while building the message.
        /// </summary>
        private void SendBlockedAccountEmail(ForgotPasswordController fpController, string email, string username, string fullname, string language)
        {
            try
            {
                Hashtable parameters = new Hashtable();
                parameters.Add("ACCOUNT", username);
                parameters.Add("FULLNAME", fullname);
                // Carries the plain recovery page address without a token, because this mail only
                // points the user to the reset flow.
                parameters.Add("LINK", fpController.ForgotPasswordUrl);

                string templatePath = GetEmailTemplatePath("BLOCKED_ACCOUNT_TEMPLATE", language);
                if (templatePath == "")
                {
                    // Writes the error into the page but returns normally, so the caller still
                    // updates the counter.
                    WriteErrorMessage(fpController.GetLabel("ForgotPasswordEmailErrorTitle"), "Missing template");
                    return;
                }

                MailMessage msg = Selnotec.My.Mail.MailsHelper.BuildEmailFromTemplate(templatePath,
                    Encoding.UTF8,
                    parameters,
                    "<WF_{0}>",
                    "</WF_{0}>",
                    fpController.GetLabel("ForgotPasswordAccountBlockedEmailSubject"));
                KeyedList to = new KeyedList();
                to.Add(email, fullname);

                string usedServer = "";
                try
                {
                    if (ApplicationSmtpDeliveryMethod == "SmtpServer")
                    {
                        usedServer = ApplicationSmtpServer ?? "";
                        Selnotec.My.Mail.MailsHelper.SendMailEx(
                                       EngineNotificationDefaultSender,
                                       fullname,
                                       to,
                                       null,
                                       ApplicationSmtpServer,
                                       null,
                                       msg,
                                       null,
                                       null,
                                       ApplicationSmtpServerTimeout,
                                       ApplicationSmtpEnableSsl,
                                       ApplicationSmtpPort,
                                       ApplicationSmtpUsername,
                                       ApplicationSmtpPassword);
                    }
                    else
                    {
                        usedServer = ApplicationSmtpPickupDirectory ?? "";
                        Selnotec.My.Mail.MailsHelper.SendMailEx(
                                       EngineNotificationDefaultSender,
                                       fullname,
                                       to,
                                       null,
                                       null,
                                       msg,
                                       null,
                                       null,
                                       ApplicationSmtpPickupDirectory);
                    }

                    // The log lines are tagged "Blocked" so they can be told apart from
                    // reset-request lines in the same Notifications log.
                    if (EngineNotificationLogLevel >= 2 && to.Count > 0)
                        Helper.WriteLog(ApplicationDataPath + "\\LogFiles\\Notifications", "Sent via: '" + usedServer + "';" + msg.Subject + ";Recipient: " + email + ";Blocked;");
                }
                catch (Exception ex)
                {
                    if (EngineNotificationLogLevel >= 1)
                    {
                        var message = ex.Message.Contains(usedServer) 
                            ? ex.Message + (ex.InnerException != null ? " : " + ex.InnerException.Message : string.Empty) 
                            : ex.Message + (ex.InnerException != null ? " : " + ex.InnerException.Message : string.Empty) + ": '" + usedServer + "'";

                        try
                        {
                            Helper.WriteLog(ApplicationDataPath + "\\LogFiles\\Notifications", message + ";" + msg.Subject + ";Recipient: " + email + ";Blocked;");
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the raw exception message, with the inner exception's full text when one
                // exists.
                fpController.WriteErrorMessage(ex.Message, ex.InnerException?.ToString());
            }
        }

        /// <summary>
        /// Writes a script block that defines localStrings, a JavaScript array indexed by label
        /// name, with the texts for the active UI culture. It must run after VerifyLanguageSwitch
        /// so that the strings are in the right language.
        /// </summary>
        private void LoadLocalStrings(ForgotPasswordController fpController)
        {
            Write("<script>");
            Write("var localStrings = [];");
            Write("localStrings['ForgotPasswordShowRequestInvalidEmail'] = \"" + GetLabel("ForgotPasswordShowRequestInvalidEmail") + "\";");
            Write("localStrings['ForgotPasswordResetPasswordErrorMatch'] = \"" + GetLabel("ForgotPasswordResetPasswordErrorMatch") + "\";");
            // The minimum-length message is formatted with the configured limit on the server,
            // before it goes into the script.
            Write("localStrings['ForgotPasswordResetPasswordErrorMinChars'] = \"" + GetLabel("ForgotPasswordResetPasswordErrorMinChars", fpController.ApplicationSecurityMinimumPasswordLength) + "\";");
            Write("localStrings['ReportingThisFieldIsRequired'] = \"" + GetLabel("ReportingThisFieldIsRequired") + "\";");
            Write("</script>");
        }

        /// <summary>
        /// Returns the user's LANGUAGE_PREF value when it exists and is not empty; otherwise it
        /// returns the language passed in, so a stored preference always takes precedence over the
        /// column on the user row.
        /// </summary>
        private string VerifyLangUserPrefs(string language, int userId)
        {
            Hashtable ht = new Hashtable();
            ht.Add("@ID_USER", userId);
            string sql = "SELECT VALUE FROM USERS_PREFS WHERE ID_USER = @ID_USER AND NAME = 'LANGUAGE_PREF'";
            DataSet ds = myDataAccess.ExecuteQuery(sql, ht, "USERS_PREFS");

            if (ds.Tables["USERS_PREFS"].Rows.Count == 0)
            {
                return language;
            }

            string prefLang = DataAccess.GetStringFieldValue(ds.Tables["USERS_PREFS"].Rows[0], "VALUE", "");
            if (!String.IsNullOrEmpty(prefLang))
                language = prefLang;

            return language;
        }

        /// <summary>
        /// An empty language leaves the current UI culture unchanged. Any other value is checked
        /// against the cultures found in App_GlobalResources, and an unknown one falls back to
        /// en-US.
        /// </summary>
        private void VerifyLanguageSwitch(ForgotPasswordController fpController, string language)
        {
            if (string.IsNullOrEmpty(language))
                return;

            KeyedList availableCultures = CulturesHelper.GetAvailableCultures(fpController.Server.MapPath(fpController.ResolveUrl("~/App_GlobalResources")), new string[] { "en-US" }, CulturesHelper.CultureLiteralName.Neutral);

            // Needs an exact key match, so a value such as "fr-FR" is used only if that literal
            // key is among the available cultures. The result of the switch decides whether global
            // resources are used.
            if (((List<object>)availableCultures.Keys).Contains(language))
                UseGlobalResources = SwitchUiCulture(language);
            else
                UseGlobalResources = SwitchUiCulture("en-US");
        }

        /// <summary>
        /// Chooses a template language folder from the language prefix: "fr" and "en" map to FR and
        /// EN, and any other prefix is used as given when its folder exists. When it does not
        /// exist, the default notification language's folder is tried, and then EN. Returns the
        /// template's .txt path, the EN copy when the localized file is missing, or "" when neither
        /// file exists.
        /// </summary>
        private string GetEmailTemplatePath(string templateName, string language)
        {
            string lang;
            switch (language.Split('-')[0])
            {
                case "fr":
                    lang = "FR";
                    break;

                case "en":
                    lang = "EN";
                    break;

                default:
                    // For "de-CH" the prefix "de" is used when a "de" folder exists under the
                    // template path.
                    if (Directory.Exists(EngineNotificationTemplatePath + "\\" + language.Split('-')[0]))
                    {
                        lang = language.Split('-')[0];
                    }
                    else
                    {
                        if (Directory.Exists(EngineNotificationTemplatePath + "\\" + EngineNotificationDefaultLanguage.Split('-')[0]))
                        {
                            lang = EngineNotificationDefaultLanguage.Split('-')[0];
                        }
                        else
                        {
                            lang = "EN";
                        }
                    }
                    break;
            }

            // Example: a template path of C:\T, language "fr-FR" and the name
            // RESET_PASSWORD_TEMPLATE give C:\T\FR\RESET_PASSWORD_TEMPLATE.txt.
            string templatePath = EngineNotificationTemplatePath + "\\" + lang + "\\" + templateName + ".txt";

            if (File.Exists(templatePath))
            {
                return templatePath;
            }
            else
            {
                if (File.Exists(EngineNotificationTemplatePath + "\\EN\\" + templateName + ".txt"))
                {
                    return EngineNotificationTemplatePath + "\\EN\\" + templateName + ".txt";
                }
                else
                {
                    return "";
                }
            }
        }

        #region Workflow Wizard Code
        /// <summary>
        /// The Load handler is attached before the base OnInit runs, so Page_Load is in place for
        /// this request.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /// <summary>
        /// Returns true only when the directory row has AUTH = 'Y'; a NULL AUTH is read as "N".
        /// When no row exists, Rows[0] throws, and the catch turns that, like any query failure,
        /// into false.
        /// </summary>
        private bool IsDirectoryValid(int directoryId)
        {
            var ht = new Hashtable { { "@DIRECTORY_ID", directoryId } };
            const string query = "SELECT AUTH FROM DIRECTORY WHERE ID_DIRECTORY = @DIRECTORY_ID";

            try
            {
                var ds = myDataAccess.ExecuteQuery(query, ht, "DIRECTORY");
                var dir = ds.Tables["DIRECTORY"];
                var authDir = DataAccess.GetStringFieldValue(dir.Rows[0], "AUTH", "N");
                return authDir == "Y";
            }
            catch
            {
                return false;
            }
        }
    }
}
