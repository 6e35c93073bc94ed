namespace Selnotec.Workflow.Applications.DocuSign
{
    using System;
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using Selnotec.My.Convertion;
    using LogsHelper = Selnotec.My.Logs.LogsHelper;
    using global::DocuSign.eSign.Api;
    using global::DocuSign.eSign.Client;
    using static global::DocuSign.eSign.Client.Auth.OAuth;
    using static global::DocuSign.eSign.Client.Auth.OAuth.UserInfo;
    using global::DocuSign.eSign.Model;
    using DalviVio.My.Data;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Selnotec.Workflow.Applications.DocuSign.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing or duplicate parameter &apos;{0}&apos; or &apos;{1}&apos;.
        /// </summary>
        internal static string DocuSignDuplicatedParameter
        {
            get
            {
                return ResourceManager.GetString("DocuSignDuplicatedParameter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing parameter &apos;{0}&apos;.
        /// </summary>
        internal static string DocuSignMissingParameter
        {
            get
            {
                return ResourceManager.GetString("DocuSignMissingParameter", resourceCulture);
            }
        }
    }
    public partial class DocuSign
    {
        private const string ClientIdParam = "DOCUSIGN_CLIENT_ID";
        private const string ClientIdAppSettingsName = @"DocuSignClientId";
        private const string UserGuidParam = "DOCUSIGN_USER_GUID";
        private const string UserGuidAppSettingsName = @"DocuSignUserGuid";
        private const string AuthServerParam = "DOCUSIGN_AUTH_SERVER";
        private const string AuthServerAppSettingsName = @"DocuSignAuthServer";
        private const string RsaKeyParam = "DOCUSIGN_RSA_KEY";
        private const string HostServerParam = "DOCUSIGN_HOST_SERVER";
        private const string HostServerAppSettingsName = @"DocuSignHostServer";

        private static System.Configuration.Configuration config;

        private static Account Account { get; set; }

        private static ApiClient ApiClient { get; set; }

        private static string AccountId
        {
            get
            {
                return Account.AccountId;
            }
        }

        private string ClientId => ContextHelper.GetParameterValue(contextDalviVio, ClientIdParam, config.AppSettings.Settings[ClientIdAppSettingsName]?.Value);

        private string UserGuid => ContextHelper.GetParameterValue(contextDalviVio, UserGuidParam, config.AppSettings.Settings[UserGuidAppSettingsName]?.Value);

        private string AuthServer => ContextHelper.GetParameterValue(contextDalviVio, AuthServerParam, config.AppSettings.Settings[AuthServerAppSettingsName]?.Value);

        private string HostServer => ContextHelper.GetParameterValue(contextDalviVio, HostServerParam, config.AppSettings.Settings[HostServerAppSettingsName]?.Value);

        private string RsaKey => ContextHelper.GetParameterValue<string>(contextDalviVio, RsaKeyParam, null) ?? File.ReadAllText(rsaDefaultPath);

        private void UpdateToken()
        {
            rsaDefaultPath = System.IO.Path.Combine(applicationDataPath, "Files", "DocuSign", "rsaKey.pem");

            try
            {
                ApiClient = new ApiClient($"{HostServer}/restapi");
                var authenticationResult = ApiClient.RequestJWTUserToken(ClientId, UserGuid, AuthServer, Encoding.ASCII.GetBytes(RsaKey), 1);

                if (Account != null)
                    return;

                ApiClient.SetOAuthBasePath(AuthServer);
                Account = ApiClient.GetUserInfo(authenticationResult.access_token).Accounts.FirstOrDefault(a => a.IsDefault == "true");
            }
            catch
            {
                this.WriteLog("Error during auth token update", LogsHelper.LogLevel.Error);
                throw;
            }
        }

        private void WriteLog(string message, LogsHelper.LogLevel messageLogLevel)
        {
            LogsHelper.LogFile.WriteLogEntry(LogFilePath, Regex.Replace($"{messageLogLevel};{message}", "\n|\r", ""), CurrentLogLevel, messageLogLevel);
        }
    }
}
