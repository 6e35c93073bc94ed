/*
 * Serves a per-user RSS feed of workflow counters. ShowRss reads the filter parameters from the
 * request and picks the target user: the current user, or a named user whom only that user or an
 * administrator may view. It then builds a PortalsManager over one or several databases depending
 * on the license edition and asks RssManager for the feed document. Before writing the XML to the
 * response, it sets the channel language and replaces item titles with localized labels where one
 * exists.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Xml;

using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow.Web.UI.Portal
{
    #region RssPages class

    internal class RssPages
    {
        /// <summary>
        /// Errors are reported through WriteErrorMessage and end the method early, so no XML is
        /// written in those cases.
        /// </summary>
        public static void ShowRss(PageController pageController)
        {
            string strUsernameOfUserForWhomToGetRss = pageController.GetHttpParameter("USERNAME", string.Empty);
            string strCategory = pageController.GetHttpParameter("CATEGORY", string.Empty);
            string strProcess = pageController.GetHttpParameter("PROCESS", string.Empty);
            string strProcessCategory = pageController.GetHttpParameter("PROCESS_CATEGORY", string.Empty);
            // Only "Y" in any letter case turns this on; a missing value defaults to "N", and any
            // other value leaves it off.
            bool bShowNewRequest = (pageController.GetHttpParameter("SHOW_NEW_REQUEST", "N").ToUpper() == "Y");
            string strXslTitleTransformationFileRelativeUrl = pageController.GetHttpParameter("XSL");
            // A missing or empty XSL parameter falls back to the portal's portlet XSL URL.
            if (string.IsNullOrEmpty(strXslTitleTransformationFileRelativeUrl))
            {
                strXslTitleTransformationFileRelativeUrl = pageController.PortalPortletXslUrl;
            }

            WorkflowUserIdentity oUserIdentityForWhomToGetRss;

            // Get the user that was requested, if any.
            if (string.IsNullOrEmpty(strUsernameOfUserForWhomToGetRss))
            {
                // If the user is not in the request, we get the "RSS" of the current user.
                oUserIdentityForWhomToGetRss = pageController.CurrentUserIdentity;
            }
            else
            {
                // If the user is in the request, we load it.
                oUserIdentityForWhomToGetRss = new WorkflowUserIdentity(
                  strUsernameOfUserForWhomToGetRss, pageController.DatabaseProviderName, pageController.DatabaseConnectionString, null);

                // If the user is different from the current user and the current user is not an administrator.
                if (!pageController.CurrentUserIdentity.IsAdministrator &&
                    oUserIdentityForWhomToGetRss.Username != pageController.CurrentUserIdentity.Username)
                {
                    // We send the error message (the "RSS" of another user can be seen only by an administrator).
                    pageController.WriteErrorMessage(
                      pageController.GetLabel("RssPagesShowRssUnknowUserErrorTitle"),
                      pageController.GetLabel("RssPagesShowRssAccessRightsError"));
                    // The access check runs before the existence check, so a non-administrator
                    // naming any username other than their own gets the access-rights error,
                    // whether or not that user exists.
                    return;
                }

                // If the user requested does not exist.
                if (string.IsNullOrEmpty(oUserIdentityForWhomToGetRss.Username))
                {
                    // We send the error message.
                    pageController.WriteErrorMessage(
                      pageController.GetLabel("RssPagesShowRssUnknowUserErrorTitle"),
                      pageController.GetLabel("RssPagesShowRssUnknowUserErrorError"));
                    return;
                }
            }

            PortalsManager oPortalsManager;
            // Only a non-null license of the Enterprise or Academic edition uses the plural
            // provider and connection lists with the distributed-source flag; every other case
            // reads one database.
            if (pageController.LicenseProperties != null &&
                (pageController.LicenseProperties.Edition == LicenseProperties.Editions.Enterprise ||
                 pageController.LicenseProperties.Edition == LicenseProperties.Editions.Academic))
            {
                oPortalsManager = new PortalsManager(pageController.DatabaseProviderNames, pageController.DatabaseConnectionStrings, pageController.PortalEnableDistributedDatabaseSourceRssPortlet);
            }
            else
            {
                oPortalsManager = new PortalsManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            }

            XmlDocument oResult = RssManager.GetCountersRss(
                pageController.PortalUrl,
                strCategory,
                strProcess,
                strProcessCategory,
                strXslTitleTransformationFileRelativeUrl,
                bShowNewRequest,
                oUserIdentityForWhomToGetRss,
                oPortalsManager,
                pageController.Settings);

            // A portal-wide unique language, when set, overrides the target user's own language.
            string strUserLanguage = !string.IsNullOrEmpty(pageController.PortalUniqueLanguage) ? pageController.PortalUniqueLanguage : oUserIdentityForWhomToGetRss.Language;

            // We set the language dependent field.
            XmlNode oLanguageNode = oResult.SelectSingleNode("/rss/channel/language");
            oLanguageNode.InnerText = strUserLanguage;

            // We translate the titles.
            foreach (XmlNode oTitleNode in oResult.SelectNodes("/rss/channel/item/title"))
            {
                // The label key is the fixed prefix plus the raw title text, so a title "X" looks
                // up "HelperSyndicGetRecordsetX"; a null or empty label leaves the title
                // unchanged.
                string strTitle = pageController.GetLabel("HelperSyndicGetRecordset" + oTitleNode.InnerText);
                if (!string.IsNullOrEmpty(strTitle))
                {
                    oTitleNode.InnerText = strTitle;
                }
            }
            // The document is saved straight into the response stream, so charset and content type
            // must be set before Save writes any bytes.
            pageController.Response.Charset = "UTF-8";
            pageController.Response.ContentType = "text/xml";
            oResult.Save(pageController.Response.OutputStream);
        }
    }

    #endregion // RssPages class
}
