/*
 * Stores a push notification token for the calling user, read from the dynamic payload's
 * args.input, and echoes it back. The token must be present before anything is written, and the
 * optional clientMutationId is read but not stored.
 */
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Security;
using System;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Transactions;
using System.Web;
using System.Xml.Serialization;
using DalviVio.My;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {

        private object RegisterViewerPushNotificationToken(WorkflowUserIdentity viewer, object payload)
        {
            // Members on a dynamic value are resolved at runtime, so the HasProperty checks guard
            // each access before it happens.
            dynamic request = payload;

            // The payload must at least include the push notification token.
            if (!HasProperty(request.args, "input.pushNotificationToken"))
                throw new ArgumentException("The push notification token is required.");

            // Get client mutation identifier if any
            string clientMutationId = HasProperty(request.args.input, "clientMutationId")
                ? (string)request.args.input.clientMutationId
                : null;

            var userDirManager = new Selnotec.Workflow.Directories.DirectoriesManager(this.mainDataBaseProviderName, this.mainDataBaseConnectionString);
            // The token is tied to the authenticated viewer's UserId, never to a user named in the
            // payload.
            userDirManager.RegisterPushNotificationToken(viewer.UserId, (string)request.args.input.pushNotificationToken);
            // clientMutationId is null when absent, letting callers match a response to their
            // request.
            var output = new { clientMutationId, pushNotificationToken = (string)request.args.input.pushNotificationToken };
            return output;

        }

    }


}
