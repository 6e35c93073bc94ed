/*
 * Describes the remote approval configuration tab as a single table of setting rows and passes
 * that table to the PageController's shared form and save routines. ShowForm draws the tab and
 * Save stores it. Both receive the same Settings array, so a row added, removed or reordered here
 * affects both at once.
 */
namespace Selnotec.Workflow.Web.UI.Configuration
{
    /// <summary>
    /// The remote approval tab: the mail server and answer settings that the engine service's
    /// remote approval (030) reads from appSettings.
    /// </summary>
    public class RemoteApprovalConfigPages
    {
        /// <summary>
        /// Each row starts with its kind. SECTION rows carry a null key and a heading label key.
        /// CHECK, SELECT, TEXT, NUMBER and PASSWORD rows give the appSettings key and then its
        /// label key. A fourth element is a second label key for CHECK rows. For SELECT rows it is
        /// a list of value=labelKey pairs separated by semicolons. The client id, secret, scope and
        /// access token rows sit in the mail server section next to the POP, IMAP and Exchange
        /// settings.
        /// </summary>
        private static readonly string[][] Settings =
        {
            new[] { "SECTION", null, "RemoteApprovalConfigMainPanelActivation" },
            new[] { "CHECK", "RemoteApprovalEnabled", "RemoteApprovalConfigMainPanelWfgAppRemoteApproval", "RemoteApprovalConfigMainPanelWfgAppRemoteApprovalEnable" },
            new[] { "SECTION", null, "RemoteApprovalConfigMainPanelMailServerSettings" },
            new[] { "SELECT", "RemoteApprovalMailServerType", "RemoteApprovalConfigMainPanelMailServerType", "POP=RemoteApprovalConfigMainPanelMailServerTypeOptionPOP;IMAP=RemoteApprovalConfigMainPanelMailServerTypeOptionIMAP;EXCHANGE2007=RemoteApprovalConfigMainPanelMailServerTypeOptionEXCHANGE2007;EXCHANGE2010=RemoteApprovalConfigMainPanelMailServerTypeOptionEXCHANGE2010;EXCHANGE_EWS_OAUTH2=RemoteApprovalConfigMainPanelMailServerTypeOptionEXCHANGE_EWS_OAUTH2" },
            new[] { "TEXT", "RemoteApprovalIncomingServerAddress", "RemoteApprovalConfigMainPanelMailServerAddress" },
            new[] { "NUMBER", "RemoteApprovalMailServerPort", "RemoteApprovalConfigMainPanelMailServerPort" },
            new[] { "SELECT", "RemoteApprovalMailServerSecurity", "RemoteApprovalConfigMainPanelMailServerSecurity", "=RemoteApprovalConfigMainPanelMailServerSecurityOptionNone;SSL=RemoteApprovalConfigMainPanelMailServerSecurityOptionSSL" },
            new[] { "TEXT", "RemoteApprovalIncomingServerUsername", "RemoteApprovalConfigMainPanelMailServerUsername" },
            new[] { "PASSWORD", "RemoteApprovalIncomingServerPassword", "RemoteApprovalConfigMainPanelMailServerPassword" },
            new[] { "TEXT", "RemoteApprovalIncomingServerDomain", "RemoteApprovalConfigMainPanelMailServerDomain" },
            new[] { "TEXT", "RemoteApprovalAuthClientId", "RemoteApprovalConfigMainPanelAuthClientId" },
            new[] { "PASSWORD", "RemoteApprovalAuthClientSecret", "RemoteApprovalConfigMainPanelAuthClientSecret" },
            new[] { "TEXT", "RemoteApprovalAuthScope", "RemoteApprovalConfigMainPanelAuthScope" },
            new[] { "TEXT", "RemoteApprovalAuthAccessTokenUri", "RemoteApprovalConfigMainPanelAuthAccessTokenUri" },
            new[] { "SECTION", null, "RemoteApprovalConfigMainPanelSettings" },
            new[] { "NUMBER", "RemoteApprovalRefreshInterval", "RemoteApprovalConfigMainPanelSettingsRefreshInterval" },
            new[] { "NUMBER", "RemoteApprovalLifeSpan", "RemoteApprovalConfigMainPanelSettingsLifeSpan" },
            new[] { "SELECT", "RemoteApprovalLogTraceLevel", "RemoteApprovalConfigMainPanelSettingsLogTraceLevel", "0=RemoteApprovalConfigMainPanelSettingsLogTraceLevelOption0;1=RemoteApprovalConfigMainPanelSettingsLogTraceLevelOption1;2=RemoteApprovalConfigMainPanelSettingsLogTraceLevelOption2;3=RemoteApprovalConfigMainPanelSettingsLogTraceLevelOption3;4=RemoteApprovalConfigMainPanelSettingsLogTraceLevelOption4" },
            new[] { "CHECK", "RemoteApprovalEnableSubjectLineValidation", "RemoteApprovalConfigMainPanelSettingsSubjectLineValidation", "RemoteApprovalConfigMainPanelSettingsSubjectLineValidationEnable" },
            new[] { "CHECK", "RemoteApprovalCaseSensitiveAnswer", "RemoteApprovalConfigMainPanelSettingsCaseSensitive", "RemoteApprovalConfigMainPanelSettingsCaseSensitiveEnable" },
            new[] { "CHECK", "RemoteApprovalQuickApprovalMode", "RemoteApprovalConfigMainPanelSettingsQuickApprovalMode", "RemoteApprovalConfigMainPanelSettingsQuickApprovalModeEnable" }
        };

        public static void ShowForm(PageController pageController)
        {
            // Uses the same menu label as Save for its heading, and names the save query
            // REMOTE_SAVE and the footer button label key alongside the tab identifier.
            pageController.ShowSettingsForm(Settings, pageController.GetLabel("GeneralHeaderMenuRemoteApproval"), "REMOTE", "REMOTE_SAVE", "GeneralConfigFooterSaveButton");
        }

        public static void Save(PageController pageController)
        {
            // Hands SaveSettings the same Settings table as the form, with REMOTE_FORM as the form
            // identifier.
            pageController.SaveSettings(Settings, pageController.GetLabel("GeneralHeaderMenuRemoteApproval"), "REMOTE_FORM");
        }
    }
}
