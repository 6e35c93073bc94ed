/*
 * Handles a create-application request: it rejects non-administrators, copies a fixed set of
 * fields from the input, passes them with the settings to ApplicationsManager, and returns the new
 * record's global id.
 */
using System;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow
{
	public partial class ServiceFacade
	{
		// Application Management

		private object CreateApplication(WorkflowUserIdentity viewer, dynamic payload)
		{
			// Non-administrators are rejected here, before any payload field is read.
			if (!viewer.IsAdministrator)
			{
				throw new UnauthorizedAccessException("Application creation not authorized.");
			}

			// Only these keys are copied from the input by GetFieldsFromInput.
			var inputFields = new System.Collections.Generic.List<string>() { "name", "description", "type", "assemblyName", "assemblyClassName", "method", "url", "wsdl", "username", "password", "contentType", "contextFormat", "clientId", "isSchemaDefinitionEmbedded", "isDefault", "isActive", "token" };

			// clientMutationId is optional; when it is absent the response carries null.
			var clientMutationId = (HasProperty(payload.args, "input.clientMutationId")) ? (string)payload.args.input.clientMutationId : null;
			int id = new Selnotec.Workflow.Processes.Design.ApplicationsManager(mainDataBaseProviderName, mainDataBaseConnectionString).CreateApplication(
				GetFieldsFromInput(inputFields, payload.args.input),
				settings.AdministrationRestrictNamesToAnsi,
				settings.ApplicationSecurityPasswordSymmetricEncryptionMode,
				settings.ApplicationSecurityPasswordSymmetricEncryptionKey,
				settings.ApplicationDataPath
			);
			// The database id is converted to a global id of type Application, and
			// clientMutationId is returned unchanged.
			return new { clientMutationId, application = ToGlobalId(WorkflowSchemaTypes.Application, id) };
		}
	}
}
