/*
 * Handles portal requests that save a user's home popup, their home page views and their personal
 * settings. Each handler first checks the DalviVio CSRF token on the page controller and stops
 * before reading any input when that check fails. Otherwise it reads the request parameters,
 * builds a PortalsManager from the controller's database provider name and connection string, and
 * passes the values on with the current user's id. SaveUserSettings also screens the language and
 * time zone before saving, then turns the manager's integer result into a localized error message.
 * The handlers share no state, and each call creates its own manager.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Selnotec.My.Globalization;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Web.UI.Portal
{
    public partial class PortalPages
    {

        #region Home Page


        /// <summary>
        /// Stores the raw VALUE parameter as the current user's default home popup without parsing
        /// or checking it.
        /// </summary>
        public static void SaveHomePopup(PageController pageController)
        {
            // DalviVioCsrfGuard : Check the CSRF token
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                // The early return means no user id is read and nothing is written when the token
                // check fails.
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }

            int userId = pageController.CurrentUserIdentity.UserId;

            string homePopup = pageController.GetHttpParameter("VALUE");

            PortalsManager portalsManager = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            portalsManager.UpdateDefaultHomePopup(userId, homePopup);

        }

        public static void SaveHomePopupAsView(PageController pageController)
        {
            // DalviVioCsrfGuard : Check the CSRF token
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                // This rejection is written as an inline script that raises a browser alert, not
                // through WriteErrorMessage as SaveHomePopup does.
                pageController.Write("<script>alert(\"Security CSRF Detection: The DalviVio CSRF token is missing or invalid!\");</script>");
                return;
            }

            int userId = pageController.CurrentUserIdentity.UserId;

            string homePopup = Convert.ToString(pageController.GetHttpParameter("VALUE"));
            string title = Convert.ToString(pageController.GetHttpParameter("TITLE"));
            // Convert.ToBoolean on a string accepts "true" or "false" in any case and gives false
            // for null. Any other text throws a FormatException, and nothing in this method
            // catches it.
            bool showOnHome = Convert.ToBoolean(pageController.GetHttpParameter("SHOW_HOME"));
            bool setDefault = Convert.ToBoolean(pageController.GetHttpParameter("SET_DEFAULT"));

            PortalsManager portalsManager = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            portalsManager.SaveHomePopupAsView(userId, homePopup, title, showOnHome, setDefault);

        }

        #endregion

        #region Preferences

        public static void SaveUserSettings(PageController pageController)
        {
            // DalviVioCsrfGuard : Check the CSRF token
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.WriteErrorMessage("Security CSRF Detection", "The DalviVio CSRF token is missing or invalid!");
                return;
            }

            int userId = pageController.CurrentUserIdentity.UserId;

            // -1 is the default passed for TIMEZONE. Only positive ids are looked up below.
            int timeZoneId = pageController.GetInt32HttpParameter("TIMEZONE", -1);

            // Read once, so the same minimum goes to the manager and into the too-short message.
            int minPasswordLength = pageController.ApplicationSecurityMinimumPasswordLength;

            // Empty strings are the defaults for both passwords, so the manager receives empty
            // text rather than null when they are not sent.
            string oldPassword = pageController.GetHttpParameter("OLD_PASSWORD", "");

            string newPassword = pageController.GetHttpParameter("NEW_PASSWORD", "");

            string language = pageController.GetHttpParameter("LANGUAGE", "");

            try
            {
                // sanity checks
                // validate the language code.
                if (!string.IsNullOrEmpty(language) && !CulturesHelper.GetAvailableCultures(pageController.Server.MapPath(pageController.ResolveUrl("~/App_GlobalResources")), new[] { "en-US" }, CulturesHelper.CultureLiteralName.NativeName).Contains(language))
                {
                    language = string.Empty;
                }

                // validate the time zone id.
                if (timeZoneId > 0 && (TimeZoneInformation.GetTimeZone(timeZoneId) == null))
                {
                    timeZoneId = -1;
                }


                PortalsManager portalsManager = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
                // The password management mode and minimum length come from the controller, so the
                // manager applies the application's current rules.
                int result = portalsManager.SaveUserSettings(userId, timeZoneId, oldPassword, newPassword, language, pageController.ApplicationSecurityPasswordManagementMode, minPasswordLength);
                // Only the six listed codes write a message. Any other result, including success,
                // writes nothing.
                switch (result)
                {
                    case (int)PortalsManager.SaveUserSettingsReturnCode.ErrorUpdatingLanguage:
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorUpdatingLang"));
                        break;
                    case (int)PortalsManager.SaveUserSettingsReturnCode.ErrorUpdatingTimezone:
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorUpdatingTimezone"));
                        break;
                    case (int)PortalsManager.SaveUserSettingsReturnCode.ErrorVerifyingOldPassword:
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorVerifyingOldPassword"));
                        break;
                    case (int)PortalsManager.SaveUserSettingsReturnCode.ErrorCreatingNewPassword:
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorCreatingNewPassword"));
                        break;
                    case (int)PortalsManager.SaveUserSettingsReturnCode.OutdatedPassword:
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorOldPasswordDoesNotMatch"));
                        break;
                    case (int)PortalsManager.SaveUserSettingsReturnCode.NewPasswordIsTooShort:
                        // The minimum length is handed to the label as an argument. With a minimum
                        // of 8, for example, the message is built with 8.
                        pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("ForgotPasswordResetPasswordErrorMinChars", minPasswordLength));
                        break;
                }

            }
            catch
            {
                // Any exception from the culture lookup, time zone lookup or save becomes one
                // generic save error, and the exception itself is discarded.
                pageController.WriteErrorMessage(pageController.GetLabel("UserSettingsWindowTitle"), pageController.GetLabel("UserSettingsErrorSave"));
            }
        }

        #endregion

        #region Home Page Views

        /// <summary>
        /// Works like SaveHomePopupAsView but also reads VIEW_ID, so the manager can update an
        /// existing view instead of creating one.
        /// </summary>
        public static void UpdateHomePopupAsView(PageController pageController)
        {
            // DalviVioCsrfGuard : Check the CSRF token
            if (!pageController.IsDalviVioCsrfTokenValid())
            {
                pageController.Write("<script>alert(\"Security CSRF Detection: The DalviVio CSRF token is missing or invalid!\");</script>");
                return;
            }

            int userId = pageController.CurrentUserIdentity.UserId;

            string homePopup = Convert.ToString(pageController.GetHttpParameter("VALUE"));
            string title = Convert.ToString(pageController.GetHttpParameter("TITLE"));
            bool showOnHome = Convert.ToBoolean(pageController.GetHttpParameter("SHOW_HOME"));
            bool setDefault = Convert.ToBoolean(pageController.GetHttpParameter("SET_DEFAULT"));
            // -1 is the default passed when VIEW_ID is absent. It is handed to the manager
            // unchecked.
            int viewId = pageController.GetInt32HttpParameter("VIEW_ID", -1);

            PortalsManager portalsManager = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);

            portalsManager. UpdateHomePopupAsView(userId, homePopup, title, showOnHome, setDefault, viewId);

        }

        #endregion
    }
}
