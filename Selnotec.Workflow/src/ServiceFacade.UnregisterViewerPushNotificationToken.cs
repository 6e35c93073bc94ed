using Selnotec.Workflow.Directories;
using System;
using System.Security;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Unregister Push Notification Token
        /// </summary>
        /// <param name="viewer"></param>
        /// <param name="payload"></param>
        /// <returns></returns>
        /// <note>Samples: Unregister Push Notification Token {"input":{"pushNotificationToken":"Some Token"}}</note>
        private object UnregisterViewerPushNotificationToken(WorkflowUserIdentity viewer, dynamic payload)
        {
            if (!HasProperty(payload.args, "input.pushNotificationToken"))
                throw new ArgumentException("A push notification token is required.");

            string mutationId = HasProperty(payload.args.input, "clientMutationId") ? (string)payload.args.input.clientMutationId : null;

            // use DirectoriesManager to access main DB
            var dirMger = new DirectoriesManager(this.mainDataBaseProviderName, this.mainDataBaseConnectionString);
            // remove push notification token of device
            dirMger.UnregisterPushNotificationToken((string)payload.args.input.pushNotificationToken);
            return new { clientMutationId = mutationId };
        }
    }
}
