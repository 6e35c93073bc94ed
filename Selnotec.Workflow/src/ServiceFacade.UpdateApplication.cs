/*
 * Handles an administrator's application-update mutation. It checks the caller's role, reads the
 * application number and a fixed set of input fields from the dynamic payload, and hands them with
 * the configured settings to ApplicationsManager. It then returns the client mutation id and the
 * application's global id.
 */
using System;
using System.Collections.Generic;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    partial class ServiceFacade
    {
        #region Mutation Schema Methods

        private object UpdateApplication(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Non-administrators are rejected before any payload parsing or database work.
            if (!viewer.IsAdministrator)
                throw new UnauthorizedAccessException("Application update not authorized.");

            int applicationNumber = GetApplicationNumber(payload.args.input);
            // These names are the input keys passed to GetFieldsFromInput for the update.
            var fieldsToUpdate = new List<string> { "name", "description", "assemblyName", "assemblyClassName", "method", "url", "wsdl", "username", "password", "contentType", "contextFormat", "clientId", "isSchemaDefinitionEmbedded", "isDefault", "isActive" };
            // The client mutation id is optional. When it is absent, null is returned in its
            // place.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;
            new ApplicationsManager(mainDataBaseProviderName, mainDataBaseConnectionString).UpdateApplication(applicationNumber, GetFieldsFromInput(fieldsToUpdate, payload.args.input), settings.AdministrationRestrictNamesToAnsi, settings.ApplicationSecurityPasswordSymmetricEncryptionMode, settings.ApplicationSecurityPasswordSymmetricEncryptionKey, settings.ApplicationDataPath);
            return new { clientMutationId, applicationId = ToGlobalId(WorkflowSchemaTypes.Application, applicationNumber) };
        }
        #endregion
    }
}
