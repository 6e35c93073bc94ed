/*
 * Defines the user module configuration tab as one table of setting rows, covering display,
 * requests, comments, notifications and reports, and passes it to the PageController's shared form
 * and save routines. ShowForm and Save both take the same Settings array, so the form and the
 * saved keys stay in step. CheckWebSiteUrl answers a separate check for the banner URL: it
 * resolves the posted value against the current request, requests it, and reports success only for
 * an HTTP 200 answer.
 */
using System;
using System.Net;

namespace Selnotec.Workflow.Web.UI.Configuration
{
    /// <summary>
    /// The user module tab: the portal's display, request, comment, notification and report
    /// settings that PortalPageController and the engine read from appSettings.
    /// </summary>
    public class UserConfigPages
    {
        /// <summary>
        /// Rows are kind, appSettings key, label key and an optional fourth element. Two SELECT
        /// rows, for the portal language and the notification default language, use CULTURES in
        /// place of an option list. The banner URL row is the only TEXT row with a fourth element,
        /// CHECK_BANNER_URL. Label keys are not unique: the inactive request lifespan number and
        /// its d/h/m unit share one, and the four custom column and chart rows share
        /// UserConfigMainPanelCustomsColumns, differing only in their fourth element.
        /// </summary>
        private static readonly string[][] Settings =
        {
            new[] { "SECTION", null, "UserConfigMainPanelDisplay" },
            new[] { "SELECT", "PortalUniqueLanguage", "UserConfigMainPanelApplicationLanguage", "CULTURES" },
            new[] { "NUMBER", "PortalListPageSize", "UserConfigMainPanelNumberOfRecordsDisplayed" },
            new[] { "NUMBER", "PortalListPageCount", "UserConfigMainPanelNumberOfPagesDisplayed" },
            new[] { "NUMBER", "PortalMaxListSize", "UserConfigMainPanelMaximumNumberOfRecordsDisplayed" },
            new[] { "NUMBER", "PortalHomePageListSize", "UserConfigMainPanelListPortalSize" },
            new[] { "NUMBER", "PortalMaxMapToUsers", "UserConfigMainPanelNumberOfUsersBeforeFilteringByName" },
            new[] { "NUMBER", "PortalDefaultProcessDataColumnSize", "UserConfigMainPanelProcessDataColumnSize" },
            new[] { "TEXT", "PortalCustomHeaderURL", "UserConfigMainPanelCustomizedBannerUrl", "CHECK_BANNER_URL" },
            new[] { "TEXT", "PortalFrameSetHeight", "UserConfigMainPanelCustomizedBannerHeight" },
            new[] { "NUMBER", "PortalDashboardAutoRefreshInterval", "UserConfigMainPanelDashboardAutoRefresh" },
            new[] { "CHECK", "PortalDisplayCodeNames", "UserConfigMainPanelPortalDisplayCodeNames", "UserConfigMainPanelPortalDisplayCodeNamesText" },
            new[] { "CHECK", "ApplicationShowAssociatedDataWithEmptyValue", "UserConfigMainPanelDisplayEmptyValueData", "UserConfigMainPanelDisplayEmptyValueDataText" },
            new[] { "CHECK", "PortalEnableSearchResultAutoRedirect", "UserConfigMainPanelSearchRedirection", "UserConfigMainPanelSearchRedirectionText" },
            new[] { "CHECK", "PortalTextDetection", "UserConfigMainPanelPortalTextDetection", "UserConfigMainPanelPortalTextDetectionText" },
            new[] { "CHECK", "PortalEnableCallingCard", "UserConfigMainPanelCallingCardLabel", "UserConfigMainPanelCallingCardValue" },
            new[] { "SECTION", null, "UserConfigMainPanelRequest" },
            new[] { "CHECK", "PortalFilterProcessGroupByCategory", "UserConfigMainPanelFilterProcessGroupByCategory", "UserConfigMainPanelFilterProcessGroupByCategoryText" },
            new[] { "CHECK", "PortalNewRequestGroupByCategory", "UserConfigMainPanelDisplayRequest", "UserConfigMainPanelDisplayRequestCategory" },
            new[] { "CHECK", "PortalProcessStartConfirmation", "UserConfigMainPanelConfirmRequestLaunch", "UserConfigMainPanelConfirmRequestLaunchText" },
            new[] { "CHECK", "PortalActivityOnCompleteRedirectToView", "UserConfigMainPanelOnceActionCompleted", "UserConfigMainPanelOnceActionCompletedViewRedirect" },
            new[] { "CHECK", "PortalDisplayAssignedTeamAction", "UserConfigMainPanelDisplayAssignedTeamAction", "UserConfigMainPanelDisplayAssignedTeamActionText" },
            new[] { "CHECK", "PortalActivityCompleteInBackground", "UserConfigMainPanelActionCompletionMode", "UserConfigMainPanelActionCompletionModeText" },
            new[] { "CHECK", "PortalEnableDelegation", "UserConfigMainPanelActivateDelegation", "UserConfigMainPanelActivateDelegationText" },
            new[] { "CHECK", "EngineAllowManagerToDeleteRealProcessInstances", "UserConfigMainPanelManagerDeleteProcess", "UserConfigMainPanelManagerDeleteProcessText" },
            new[] { "CHECK", "EngineEnableSelfServiceDataAssignException", "UserConfigMainPanelSecuritySelfServiceException", "UserConfigMainPanelSecuritySelfServiceExceptionText" },
            new[] { "NUMBER", "EngineDataProtectionLockTimeout", "UserConfigMainPanelApplicationLockTimeout" },
            new[] { "NUMBER", "EngineServiceInactiveRequestLifespan", "UserConfigMainPanelInactiveRequestLifespan" },
            new[] { "SELECT", "EngineServiceInactiveRequestLifespanUnit", "UserConfigMainPanelInactiveRequestLifespan", "d=UserConfigMainPanelInactiveRequestLifespanUnitDay;h=UserConfigMainPanelInactiveRequestLifespanUnitHour;m=UserConfigMainPanelInactiveRequestLifespanUnitMinute" },
            new[] { "SECTION", null, "UserConfigMainPanelComments" },
            new[] { "CHECK", "PortalEnableComments", "UserConfigMainPanelCommentsEnable", "UserConfigMainPanelCommentsEnableText" },
            new[] { "NUMBER", "PortalCommentsListSize", "UserConfigMainPanelCommentsNumberOfCommentsDisplayed" },
            new[] { "NUMBER", "PortalCommentsRefreshFrequency", "UserConfigMainPanelCommentsRefreshFrequency" },
            new[] { "NUMBER", "PortalCommentsPopUpWidth", "UserConfigMainPanelCommentsPopUpWidth" },
            new[] { "NUMBER", "PortalCommentsPopUpHeight", "UserConfigMainPanelCommentsPopUpHeight" },
            new[] { "SELECT", "PortalCommentsSortBy", "UserConfigMainPanelCommentsSortBy", "DATE_POST=UserConfigMainPanelCommentsSortByDatePost;AUTHOR=UserConfigMainPanelCommentsSortByAuthor" },
            new[] { "SELECT", "PortalCommentsSortOrder", "UserConfigMainPanelCommentsSortOrder", "ASC=UserConfigMainPanelCommentsSortOrderAsc;DESC=UserConfigMainPanelCommentsSortOrderDesc" },
            new[] { "CHECK", "PortalCommentsExpandView", "UserConfigMainPanelCommentsDisplayMode", "UserConfigMainPanelCommentsDisplayModeExpand" },
            new[] { "CHECK", "PortalQuickViewEnabled", "UserConfigMainPanelActivateQuickView", "UserConfigMainPanelActivateQuickViewText" },
            new[] { "TEXT", "PortalQuickViewDataName", "UserConfigMainPanelQuickViewDataName" },
            new[] { "SELECT", "PortalQuickViewDisplayOnMouseEvent", "UserConfigMainPanelQuickViewDisplayOnMouseEvent", "CLICK=UserConfigMainPanelQuickViewDisplayOnMouseEventClick;MOUSEENTER=UserConfigMainPanelQuickViewDisplayOnMouseEventHover" },
            new[] { "SECTION", null, "UserConfigMainPanelUsersNotifications" },
            new[] { "CHECK", "EngineNotificationEnabled", "UserConfigMainPanelActivateEmailNotifications", "UserConfigMainPanelActivateEmailNotificationsText" },
            new[] { "CHECK", "EngineNotificationAllowSelfNotify", "UserConfigMainPanelActivateEmailNotificationsWhenUserSameRecipient", "UserConfigMainPanelActivateEmailNotificationsWhenUserSameRecipientText" },
            new[] { "CHECK", "EngineNotificationNotifyDelegator", "UserConfigMainPanelDelegation", "UserConfigMainPanelEnableEmailNotificationDelegator" },
            new[] { "TEXT", "EngineNotificationDefaultSender", "UserConfigMainPanelDefaultEmailSender" },
            new[] { "TEXT", "EngineNotificationDefaultSenderName", "UserConfigMainPanelDefaultSenderName" },
            new[] { "TEXT", "EngineNotificationDefaultReplyTo", "UserConfigMainPanelDefaultReplyTo" },
            new[] { "SELECT", "EngineNotificationDefaultLanguage", "UserConfigMainPanelNotificationDefaultLanguage", "CULTURES" },
            new[] { "SELECT", "EngineNotificationLogLevel", "UserConfigMainPanelNotificationLogLevel", "0=UserConfigMainPanelNotificationLogLevelVal0;1=UserConfigMainPanelNotificationLogLevelVal1;2=UserConfigMainPanelNotificationLogLevelVal2" },
            new[] { "CHECK", "EngineNotificationTextDetection", "UserConfigMainPanelNotificationTextDetection", "UserConfigMainPanelNotificationTextDetectionText" },
            new[] { "SECTION", null, "UserModuleConfigMainPanelStatistics" },
            new[] { "NUMBER", "ReportsTopParticipantsNumber", "UserConfigMainPanelDisplayedActorInReport" },
            new[] { "NUMBER", "ReportsTopRequestersNumber", "UserConfigMainPanelDisplayedRequesterInReport" },
            new[] { "NUMBER", "ReportsTopUsersNumber", "UserConfigMainPanelDisplayedUserInReport" },
            new[] { "NUMBER", "ReportsTopProcessesNumber", "UserConfigMainPanelDisplayedProcessInReport" },
            new[] { "TEXT", "ReportsExportFormat", "UserConfigMainPanelExportFormat" },
            new[] { "CHECK", "ReportsTextDetection", "UserConfigMainPanelStatTextDetection", "UserConfigMainPanelStatTextDetectionText" },
            new[] { "CHECK", "PortalReportAdvancedViewDefault", "UserConfigMainPanelAdvancedViewDefault", "UserConfigMainPanelAdvancedViewDefault" },
            new[] { "CHECK", "PortalReportEnableQuickMassApproval", "UserConfigMainPanelEnableQMA", "UserConfigMainPanelEnableQMA" },
            new[] { "CHECK", "PortalReportEnableCustomColumns", "UserConfigMainPanelCustomsColumns", "UserConfigMainPanelCustomsColumnsText" },
            new[] { "CHECK", "PortalReportAllowUserToCreateCustomColumns", "UserConfigMainPanelCustomsColumns", "UserConfigMainPanelCustomsColumnsForUsersText" },
            new[] { "CHECK", "PortalReportEnableCustomCharts", "UserConfigMainPanelCustomsColumns", "UserConfigMainPanelCustomsChartText" },
            new[] { "CHECK", "PortalReportAllowUserToCreateCustomCharts", "UserConfigMainPanelCustomsColumns", "UserConfigMainPanelCustomsChartForUsersText" }
        };

        public static void ShowForm(PageController pageController)
        {
            // Uses UserConfigHeaderTitle as the heading, the same label Save passes, and names
            // USER_SAVE as the query the form posts to.
            pageController.ShowSettingsForm(Settings, pageController.GetLabel("UserConfigHeaderTitle"), "USERMODULE", "USER_SAVE", "UserConfigFooterSaveButton");
        }

        public static void Save(PageController pageController)
        {
            // Receives the same Settings table as ShowForm, with USER_FORM as the form identifier.
            pageController.SaveSettings(Settings, pageController.GetLabel("UserConfigHeaderTitle"), "USER_FORM");
        }

        /// <summary>
        /// Checks the customized banner URL (PortalCustomHeaderURL, relative to the page when not absolute):
        /// writes "true~" or "false~" and the message, as the other checks of the configuration do.
        /// </summary>
        public static void CheckWebSiteUrl(PageController pageController)
        {
            // The posted banner value may be absolute or relative; an empty string is used when it
            // is absent.
            string url = pageController.GetHttpParameter("PortalCustomHeaderURL", string.Empty, true);
            try
            {
                // new Uri(base, url) resolves the value against the address of this request:
                // images/top.htm lands beside the current page, /top.htm at the site root, and an
                // absolute URL replaces the base entirely. An empty value resolves to the current
                // page itself.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(pageController.Request.Url, url));
                // HttpWebRequest follows redirects by default, so the status tested is that of the
                // final answer. Statuses of 400 and above make GetResponse throw a WebException,
                // and the using block disposes the response and its connection.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Only 200 counts as valid; any other status that does not throw, such as 204,
                    // gets the not-valid message.
                    pageController.Write(response.StatusCode == HttpStatusCode.OK
                        ? "true~" + pageController.GetLabel("JavaScriptAlertUrlValid")
                        : "false~" + pageController.GetLabel("JavaScriptAlertUrlNotValid"));
                }
            }
            catch (Exception)
            {
                // Any failure produces the same false~ answer: a malformed value, a host that does
                // not resolve, a timeout or an error status. The caller cannot tell these cases
                // apart.
                pageController.Write("false~" + pageController.GetLabel("JavaScriptAlertUrlNotValid"));
            }
        }
    }
}
