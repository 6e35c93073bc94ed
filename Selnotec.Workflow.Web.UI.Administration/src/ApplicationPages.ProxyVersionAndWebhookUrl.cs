/*
 * Finds the highest version number among an application's compiled webservice proxy DLLs,
 * returning 1 when there are none. Also builds an application's incoming webhook URL from its base
 * URL and a token.
 */
using System;
using System.IO;

using Selnotec.Web.UI;

namespace Selnotec.Workflow.Web.UI.Administration
{
    public partial class ApplicationPages
    {
        /// <summary>
        /// Return the last webservice proxy version of an application
        /// </summary>
        private static int GetLatestProxyVersion(int applicationId, PageController pageController)
        {
            int maxVersion = -1;
            string baseDllName = "WebService_" + applicationId;
            DirectoryInfo dirInfo = new DirectoryInfo(pageController.ApplicationWebServicesProxiesPath);
            // The folder is created if missing, so a fresh install gets an empty listing and
            // version 1.
            if (!dirInfo.Exists)
                dirInfo.Create();
            foreach (FileInfo aFileInfo in dirInfo.GetFiles(baseDllName + "_*.dll", SearchOption.TopDirectoryOnly))
            {
                // Splitting on '_' and '.' turns "WebService_12_3.dll" into WebService, 12, 3 and
                // dll, so index 2 holds the version, 3.
                int version = System.Convert.ToInt32(aFileInfo.Name.Split(new char[] { '_', '.' })[2]);
                if (version > maxVersion)
                    maxVersion = version;
            }
            if (maxVersion == -1)
                return 1;
            return maxVersion;
        }

        /// <summary>
        /// Combine the token and application URL to create an incoming webhook URL
        /// </summary>
        private static string GetIncomingWebhookUrl(string token, string applicationUrl)
        {
            string incomingWebhookUrl = applicationUrl;
            if (!incomingWebhookUrl.EndsWith("/"))
            {
                incomingWebhookUrl += "/";
            }
            incomingWebhookUrl += "hooks/" + token;
            return incomingWebhookUrl;
        }
    }
}
