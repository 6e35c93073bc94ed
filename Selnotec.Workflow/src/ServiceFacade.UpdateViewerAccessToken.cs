using System;
using System.Data;
using Selnotec.Security;
using Selnotec.Workflow.Security;
using Selnotec.My;
using Selnotec.Workflow.Directories;
using SysIO = System.IO;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Defines the interface of a DalviVio service facade object. Service facades are deprecated. For
    /// programmatic access, new code should be using the API defined by <see cref="WorkflowEngineApi"/>
    /// instead.
    /// </summary>
    /// <remarks>
    /// Applications that need to communicate with the DalviVio Web APIs should
    /// <list type="number">
    /// <item>
    /// Use the <see cref="WorkflowConnection"/> class (defined in Selnotec.WorkflowConnection.dll) to manage 
    /// connections to the Web APIs,
    /// </item>
    /// <item>
    /// Use the <see cref="WorkflowEngineApi"/> class for general access to the Web APIs after a connection to 
    /// a DalviVio instance has been established using a <see cref="WorkflowConnection"/> instance.    
    /// </item>
    /// </list>
    /// </remarks>
    public partial class ServiceFacade
    {
        /// <summary>
        /// Requires input.accessToken in the arguments, even when its value is null.
        /// </summary>
        private object UpdateViewerAccessToken(WorkflowUserIdentity viewer, dynamic payload)
        {
            //Se if the args contains the accessToken parameter.            
            if (!HasProperty(payload.args, "input.accessToken"))
            {
                throw new ArgumentException("An access token is required.");
            }

            // The key is checked before any directory work so a missing key fails the request
            // without touching the user record.
            if (string.IsNullOrEmpty(this.settings.ApplicationSecurityPasswordSymmetricEncryptionKey))
            {
                throw new ArgumentException("The password symmetric encryption key is not defined.");
            }

            DirectoriesManager directoriesManager = new DirectoriesManager(this.mainDataBaseProviderName, this.mainDataBaseConnectionString);

            string userName = (viewer as UserIdentity).Username;

            // A null token is stored as an empty string rather than encrypted, so the field can be
            // cleared; any other value is AES-encrypted with the configured key before it is
            // saved.
            System.Collections.Hashtable parameters = new System.Collections.Hashtable() { { "AccessToken", payload.args.input.accessToken == null ? "" : Selnotec.My.Security.CryptographyHelper.EncryptAes((string)payload.args.input.accessToken, this.settings.ApplicationSecurityPasswordSymmetricEncryptionKey) } };
            // The update is keyed by user name, while the read below uses the numeric user id;
            // both come from the same viewer identity.
            directoriesManager.UpdateUserWithBusinessLogic(userName, parameters, this.settings.ApplicationSecurityMinimumPasswordLength, this.settings.ApplicationSecurityPasswordManagementMode);

            // The token is read back from the stored record after the update, so the reply holds
            // the value as saved (encrypted, or empty) rather than the request's plain text.
            DataSet userDataSet = directoriesManager.GetUser((viewer as UserIdentity).UserId, new string[] { "ACCESS_TOKEN" }, false);

            var output = new
            {
                id = ToGlobalId(WorkflowSchemaTypes.User, (viewer as UserIdentity).UserId),
                accessToken = userDataSet.Tables[0].DefaultView[0]["ACCESS_TOKEN"]
            };
            return output;
        }
    }
}
