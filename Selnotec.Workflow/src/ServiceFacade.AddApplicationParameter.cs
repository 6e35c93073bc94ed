/*
 * Adds a parameter to an application for an administrator by reading the application ID and six
 * named fields from the payload's args.input, then returns the stored parameter's global ID.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region Mutations

        private object AddApplicationParameter(WorkflowUserIdentity viewer, object payload)
        {
            // Authorization comes first, so a non-administrator is rejected before the payload is
            // read.
            if (!viewer.IsAdministrator)
            {
                throw new UnauthorizedAccessException("Parameter addition not authorized.");
            }

            // A missing applicationId falls back to -1, which the check below rejects.
            int applicationId = HasProperty(((dynamic)payload).args, "input.applicationId") ? FromGlobalIdToNumericId(WorkflowSchemaTypes.Application, (string)((dynamic)payload).args.input.applicationId) : -1;
            if (applicationId == -1)
            {
                throw new ArgumentException("An application ID is required.");
            }

            List<string> requiredFields = new List<string> { "name", "description", "dataType", "direction", "isDefault", "isRequired" };
            // This is optional: it stays null when absent and is echoed back unchanged.
            string clientMutationId = HasProperty(((dynamic)payload).args, "input.clientMutationId") ? ((string)((dynamic)payload).args.input.clientMutationId) : null;

            ApplicationsManager manager = new ApplicationsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            // The fields named above are passed with the administration ANSI-names setting, and
            // the returned ID is cast to int.
            int parameterId = (int)manager.AddParameter(applicationId, GetFieldsFromInput(requiredFields, ((dynamic)payload).args.input), settings.AdministrationRestrictNamesToAnsi);
            // The global ID combines the application ID with the new parameter ID.
            return new { clientMutationId = clientMutationId, parameter = RelativeIdToGlobalId(WorkflowSchemaTypes.ApplicationParameter, applicationId, parameterId) };
        }
        #endregion
    }
}
