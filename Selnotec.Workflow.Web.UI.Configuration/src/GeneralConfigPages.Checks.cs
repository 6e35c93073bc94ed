/*
 * Answers the general configuration page's checks by reading posted values through the
 * PageController, probing a folder, web address, database or mail server, and writing one reply
 * string made of "true~" or "false~" followed by a localized label. The website check tries one
 * input per call in a fixed priority, and falls back from a ping to an HTTP request through
 * UrlExists. The database checks open and close a connection built from a provider factory, either
 * reporting to the page or returning a boolean. The SMTP check sends a test mail by server or
 * pickup folder and logs to the notifications log according to the engine's log level. Skin
 * listing and password re-encryption between symmetric modes are helpers that touch no request
 * state.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using Selnotec.My.Collections;
using Selnotec.My.Mail;
using Selnotec.My.Security;
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Processes.Design;

#endregion

namespace Selnotec.Workflow.Web.UI.Configuration
{
    /// <summary>
    /// Class grouping methods of use in the General Configuration.
    /// </summary>
    public partial class GeneralConfigPages
    {
        /// <summary>
        /// Each value is a distinct power of two from 1 to 4096, so each occupies its own bit and a
        /// combination such as Home | Views = 5 can still be split back into its members.
        /// </summary>
        private enum DistributedDatabaseSourceModeList
        {
            /// <summary>
            /// Home page.
            /// </summary>
            Home = 1,

            /// <summary>
            /// Request definitions list.
            /// </summary>
            NewRequest = 2,

            /// <summary>
            /// Views list.
            /// </summary>
            Views = 4,

            /// <summary>
            /// List of registered requests.
            /// </summary>
            Requests = 8,

            /// <summary>
            /// Action list.
            /// </summary>
            Actions = 16,

            /// <summary>
            /// Assignment list.
            /// </summary>
            Assignments = 32,

            /// <summary>
            /// Team view.
            /// </summary>
            Team = 64,

            /// <summary>
            /// Delegated actions list.
            /// </summary>
            Delegations = 128,

            /// <summary>
            /// Search request list.
            /// </summary>
            Search = 256,

            /// <summary>
            /// Automatically followed request list.
            /// </summary>
            FollowUp = 512,

            /// <summary>
            /// Statistics page.
            /// </summary>
            Statistics = 1024,

            /// <summary>
            /// Rss Portlet page.
            /// </summary>
            RssPortlet = 2048,

            /// <summary>
            /// WebServiceApi
            /// </summary>
            WebServiceApi = 4096
        }

        /// <summary>
        /// Checks the validity of the server path.
        /// </summary>
        /// <param name="pageController">
        /// The page controller.
        /// </param>
        public static void CheckWebSiteUrl(PageController pageController)
        {
            // Stays null unless the URL carries a "//" scheme separator; Ping.Send then throws on
            // the null host and the catch below writes the invalid-URL reply.
            string urlDNS = null;
            Ping ping = new Ping();
            // Only one input is checked per call, in this order: script path, static path, data
            // folder, then the application URL; each earlier branch returns as soon as it has
            // written its reply.
            string url = pageController.GetHttpParameter("APPLICATION_URL");
            string scriptPath = pageController.GetHttpParameter("SCRIPT_FILES_PATH");
            string staticPath = pageController.GetHttpParameter("STATIC_FILES_PATH");
            string folderPath = pageController.GetHttpParameter("APPLICATION_DATA_PATH");

            if (!string.IsNullOrEmpty(scriptPath))
            {
                // MapPath turns the virtual path into a physical directory, and only that
                // directory's existence decides the reply.
                var webSiteUrlWithScriptPath = new DirectoryInfo(pageController.Server.MapPath(scriptPath));
                pageController.Write(webSiteUrlWithScriptPath.Exists
                                         ? "true~" + pageController.GetLabel("JavaScriptAlertPathValid")
                                         : "false~" + pageController.GetLabel("JavaScriptAlertPathNotValid"));
                return;
            }

            if (!string.IsNullOrEmpty(staticPath))
            {
                var webSiteUrlWithStaticPath = new DirectoryInfo(pageController.Server.MapPath(staticPath));
                pageController.Write(webSiteUrlWithStaticPath.Exists
                                         ? "true~" + pageController.GetLabel("JavaScriptAlertPathValid")
                                         : "false~" + pageController.GetLabel("JavaScriptAlertPathNotValid"));
                return;
            }
            
            if (!string.IsNullOrEmpty(folderPath))
            {
                // Paths starting with "/" or "~" are virtual and go through MapPath; anything
                // else, such as "D:\Data", is taken as a filesystem path as it stands.
                if (folderPath.StartsWith("/"))
                {
                    // The user is using a relative path (which is relative to the domain)
                    var directoryInfo = new DirectoryInfo(pageController.Server.MapPath(folderPath));

                    pageController.Write(directoryInfo.Exists
                                             ? "true~" + pageController.GetLabel("JavaScriptAlertPathValid")
                                             : "false~" + pageController.GetLabel("JavaScriptAlertPathNotValid"));
                }
                else if (folderPath.StartsWith("~"))
                {

                    // The user is using the special relative path (which is relative to the root of the current web site)
                    var directoryInfo = new DirectoryInfo(pageController.Server.MapPath(folderPath));

                    pageController.Write(directoryInfo.Exists
                                             ? "true~" + pageController.GetLabel("JavaScriptAlertPathValid")
                                             : "false~" + pageController.GetLabel("JavaScriptAlertPathNotValid"));
                }
                else
                {
                    // The user is using an absolute path
                    var directoryInfo = new DirectoryInfo(folderPath);

                    pageController.Write(directoryInfo.Exists
                                             ? "true~" + pageController.GetLabel("JavaScriptAlertPathValid")
                                             : "false~" + pageController.GetLabel("JavaScriptAlertPathNotValid"));
                }

                // Returning here keeps the URL check from also writing a second reply for the same
                // request.
                return;
            }

            if (url.Contains("//")
                && !string.IsNullOrEmpty(url))
            {
                // The user is using an absolute URL
                var regex = new Regex("(\\w+)\\:\\/\\/([^\\/]*)");
                urlDNS = regex.Match(url).Groups[2].Value;
                if (urlDNS.Contains(":"))
                {
                    urlDNS = urlDNS.Split(':')[0];
                }
            }

            var urlValidMessage = "true~" + pageController.GetLabel("JavaScriptAlertUrlValid");
            var urlInvalidMessage = "false~" + pageController.GetLabel("JavaScriptAlertUrlNotValid");

            try
            {

                // A successful ping alone is enough; any other status makes the method fall back
                // to an HTTP request against the full URL.
                var reply = ping.Send(urlDNS);
                if (reply.Status == IPStatus.Success)
                {
                    pageController.Write(urlValidMessage);
                }
                else
                {
                    pageController.Write(UrlExists(url) ? urlValidMessage : urlInvalidMessage);
                }
            }
            catch
            {

                // Any failure of the ping itself, such as a null or unresolvable host, is reported
                // as an invalid URL without trying the HTTP fallback.
                pageController.Write(urlInvalidMessage);
            }
        }

        /// <summary>
        /// Reports whether the web server answers the URL: true for a 200 reply or for any HTTP
        /// error reply, false for a malformed URL or a failure that yields no HTTP status.
        /// </summary>
        private static bool UrlExists(string url)
        {
            try
            {
                var request = WebRequest.Create(url) as HttpWebRequest;

                // Redirects are not followed, so the first reply from this URL is judged and not
                // the reply from wherever it points.
                request.AllowAutoRedirect = false;

                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (UriFormatException)
            {
                return false;
            }

            catch (WebException ex)
            {
                // ProtocolError means the server did answer, only with an error status such as
                // 404, so the host counts as reachable; statuses such as NameResolutionFailure or
                // Timeout return false.
                return ex.Status == WebExceptionStatus.ProtocolError;
            }
        }


        /// <summary>
        /// Checks if we can connect to the database.
        /// </summary>
        /// <param name="pageController">
        /// The page controller.
        /// </param>
        public static void CheckDbConnection(PageController pageController)
        {
            // The provider name is an invariant name registered with DbProviderFactories; an
            // unregistered name makes GetFactory throw, which lands in the catch like any
            // connection failure.
            var dbConnectionString = pageController.GetHttpParameter("CONNECTION_STRING");
            var dbProviderName = pageController.GetHttpParameter("PROVIDER_NAME");

            try
            {
                using (var conn = DbProviderFactories.GetFactory(dbProviderName).CreateConnection())
                {
                    conn.ConnectionString = dbConnectionString;
                    // Opening and at once closing is the whole test; the using block still
                    // disposes the connection when Open throws.
                    conn.Open();
                    conn.Close();
                }

                pageController.Write("true~" + pageController.GetLabel("JavaScriptAlertConnectionSuccess"));
            }
            catch (Exception e)
            {
                // The driver's own exception text follows the label after a blank line so the
                // administrator sees why the connection failed.
                pageController.Write("false~" + pageController.GetLabel("JavaScriptAlertConnectionFailure") + "\n\n" + e.Message);
            }
        }

        /// <summary>
        /// Test if we can connect to a SQL Server database represented by the <c>connectionString</c>.
        /// </summary>
        /// <param name="connectionString">Database connection String.</param>
        /// <param name="providerName">Provider Name</param>
        /// <returns>true if the connection succeeded, false otherwise.</returns>
        public static bool IsDbConnectionAvailable(string connectionString, string providerName)
        {
            // Same probe as CheckDbConnection but for callers without a page: every exception,
            // including an unknown provider or a bad connection string, becomes false.
            try
            {
                using (var conn = DbProviderFactories.GetFactory(providerName).CreateConnection())
                {
                    conn.ConnectionString = connectionString;
                    conn.Open();
                    conn.Close();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if the smtp server is valid.
        /// </summary>
        /// <param name="pageController">
        /// The page controller.
        /// </param>
        public static void CheckSmtpServer(PageController pageController)
        {
            string smtpPassword = null;
            string smtpDeliveryMethod = pageController.GetHttpParameter("SMTP_DELIVERY_METHOD");
            string smtpServer = pageController.GetHttpParameter("SMTP_SERVER");
            // The timeout is posted in seconds and converted to milliseconds, so "30" becomes
            // 30000; Convert.ToInt32 of a null parameter gives 0.
            int smtpServerTimeout = Convert.ToInt32(pageController.GetHttpParameter("SMTP_SERVER_TIMEOUT")) * 1000;
            string smtpPickupFolder = pageController.GetHttpParameter("SMTP_PICKUP_FOLDER");

            string emailRecipient = pageController.GetHttpParameter("RECIPIENT_MAIL");
            string sender = pageController.GetHttpParameter("SENDER_MAIL");
            int smtpPort = Convert.ToInt32(pageController.GetHttpParameter("SMTP_PORT"));
            string smtpUserName = pageController.GetHttpParameter("SMTP_USERNAME", string.Empty, true);
            // A password posted with SMTP_PASSWORD_UPD set to "Y" wins; otherwise the
            // ApplicationSmtpPassword app setting is used when present, and failing both the
            // password stays null.
            if (pageController.GetHttpParameter("SMTP_PASSWORD_UPD") == "Y")
            {
                smtpPassword = pageController.GetHttpParameter("SMTP_PASSWORD", string.Empty);
            }
            else if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["ApplicationSmtpPassword"]))
            {
                smtpPassword = ConfigurationManager.AppSettings["ApplicationSmtpPassword"];
            }
            bool smtpEnableSsl = pageController.GetHttpParameter("SMTP_ENABLE_SSL") == "Y";
            var testMessage = new KeyedList();
            // A missing recipient becomes an empty string so the entry added to the list below is
            // not keyed by null.
            emailRecipient = string.IsNullOrEmpty(emailRecipient) ? string.Empty : emailRecipient;
            testMessage.Add(emailRecipient, string.Empty); //set the recipient to the personnal email of the user
            string testSubject = pageController.GetLabel("SmtpServerTestSubject");
            string testBody = pageController.GetLabel("SmtpServerTestBody");
            // Filled with the server name or pickup folder before sending, so the success log and
            // the failure message can name where the mail went.
            string sendVia = string.Empty;
            try
            {
                var mailMessage = new MailMessage { IsBodyHtml = true };
                if (!string.IsNullOrEmpty(testBody))
                {
                    mailMessage.Body = testBody;
                }
                if (!string.IsNullOrEmpty(testSubject))
                {
                    mailMessage.Subject = testSubject;
                }
                // Only the exact value "SmtpServer" sends through a server with timeout, SSL, port
                // and credentials; any other delivery method writes to the pickup folder.
                if (smtpDeliveryMethod == "SmtpServer")
                {
                    sendVia = smtpServer ?? string.Empty;
                    MailsHelper.SendMailEx(sender, string.Empty, testMessage, null, smtpServer, null, mailMessage, null, null, smtpServerTimeout, smtpEnableSsl, smtpPort, smtpUserName, smtpPassword);
                }
                else
                {
                    sendVia = smtpPickupFolder ?? string.Empty;
                    MailsHelper.SendMailEx(sender, string.Empty, testMessage, null, null, mailMessage, null, null, smtpPickupFolder);
                }

                // Successful test sends are logged only at level 2 or higher, whereas failures
                // below are logged from level 1.
                if (pageController.EngineNotificationLogLevel >= 2)
                {
                    if (testMessage.Count > 0)
                    {
                        WriteLog(pageController.ApplicationDataPath + "\\LogFiles\\Notifications", "Sent via: '" + sendVia + "';" + testSubject + ";Recipient: " + emailRecipient + ";Test;");
                    }
                }
                pageController.Write("true~" + pageController.GetLabel("JavaScriptAlertSmtpSuccess", emailRecipient));
            }
            catch (Exception ex)
            {
                if (pageController.EngineNotificationLogLevel >= 1)
                {
                    string explanation;
                    // The server or folder name is appended only when the exception text does not
                    // already contain it; when sendVia is empty, Contains always matches, so
                    // nothing is appended.
                    if (ex.Message.Contains(sendVia))
                    {
                        explanation = ex.Message + (ex.InnerException != null ? " : " + ex.InnerException.Message : string.Empty);
                    }
                    else
                    {
                        explanation = ex.Message + (ex.InnerException != null ? " : " + ex.InnerException.Message : string.Empty) + ": '" + sendVia + "'";
                    }
                    // A failure to write the log is swallowed so the failure reply below is still
                    // sent to the page.
                    try
                    {
                        WriteLog(pageController.ApplicationDataPath + "\\LogFiles\\Notifications", explanation + ";" + testSubject + ";Recipient: " + emailRecipient + ";Test;");
                    }
                    catch
                    {
                    }
                }
                // The failure label is given the server or folder name, while the success label
                // above is given the recipient address.
                pageController.Write("false~" + pageController.GetLabel("JavaScriptAlertSmtpFailure", sendVia));
            }
        }

        /// <summary>
        /// Retrieves all the skins available.
        /// </summary>
        /// <param name="pageController">
        /// The page controller.
        /// </param>
        /// <returns>
        /// Returns a list of all the skins available.
        /// </returns>
        private static Hashtable GetSkins(PageController pageController)
        {
            // Each subdirectory of ~/App_Themes becomes one skin, with its folder name as both key
            // and value; a missing App_Themes folder lets Directory.GetDirectories throw to the
            // caller.
            Hashtable skinList = new Hashtable();
            DirectoryInfo appThemePath = new DirectoryInfo(pageController.MapPath("~/App_Themes"));
            foreach (string skinDirectory in Directory.GetDirectories(appThemePath.ToString()))
            {
                string skin = Path.GetFileName(skinDirectory);
                skinList.Add(skin, skin);
            }
            return skinList;
        }

        /// <summary>
        /// Converts a string password from an encryption mode to another.
        /// </summary>
        private static string ConvertPasswordSymmetricEncryptionMode(string password, string fromEncryptionMode, string toEncryptionMode, string fromEncryptionKey, string toEncryptionKey, Encoding encoding)
        {
            // Decryption is picked by the source mode: "V5" uses the DES helpers, and any other
            // value is read as AES with the source key.
            string decryptedValue;
            if (fromEncryptionMode == "V5")
            {
                // With no key, the encoding picks between MD5Decrypt for ASCII and the keyless
                // Decrypt otherwise; for example "V5" with an empty key and UTF-8 goes through
                // Decrypt(password).
                if (string.IsNullOrEmpty(fromEncryptionKey))
                {
                    // DES Direct
                    decryptedValue = Equals(encoding, Encoding.ASCII) ? CryptographyHelper.MD5Decrypt(password) : CryptographyHelper.Decrypt(password);
                }
                else
                {
                    // DES Key
                    decryptedValue = CryptographyHelper.Decrypt(password, fromEncryptionKey, encoding);
                }
            }
            else
            {
                // AES Key 
                decryptedValue = CryptographyHelper.DecryptAes(password, fromEncryptionKey);
            }

            // A null result from the helper is treated as a failed decryption and stops the
            // conversion instead of encrypting null.
            if (decryptedValue == null)
            {
                throw new Exception("The password conversion failed.");
            }

            // An empty plain value is returned as an empty string without encrypting it in the
            // target mode.
            if (decryptedValue == string.Empty)
            {
                return decryptedValue;
            }

            // encrypt back
            if (toEncryptionMode == "AES")
            {
                // AES Key 
                password = CryptographyHelper.EncryptAes(decryptedValue, toEncryptionKey);
            }
            else
            {
                // Any target mode other than "AES" is written with the same DES rules used for
                // reading "V5", so the keyless and encoding choices mirror the decryption side.
                if (string.IsNullOrEmpty(toEncryptionKey))
                {
                    // DES Direct
                    password = Equals(encoding, Encoding.ASCII) ? CryptographyHelper.MD5Encrypt(decryptedValue) : CryptographyHelper.Encrypt(decryptedValue);
                }
                else
                {
                    // DES Key
                    password = CryptographyHelper.Encrypt(decryptedValue, toEncryptionKey, encoding);
                }
            }

            // The password parameter is reused to carry the re-encrypted value back to the caller.
            return password;
        }
    }
}
