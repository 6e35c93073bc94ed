/*
 * Creates a global list from an XML definition: optional definition content, definition URL and
 * client mutation id are read from the dynamic payload. The definition fields go in a Hashtable to
 * ListsManager with the viewer, and the new list id is returned as a global id.
 */
using System.Collections;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Security;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Exposes methods to work with Selnotec Workflow.  
    /// </summary>
    public partial class ServiceFacade
    {
        object CreateGlobalListFromXmlDefinition(WorkflowUserIdentity viewer, dynamic payload)
        {
            Hashtable parameters = new Hashtable();
            // A key is added only when its path exists, so either, both or neither may be passed.
            if (HasProperty(payload.args, "input.xmlDefinition.content"))
                parameters.Add("xmlDefinitionContent", (string)payload.args.input.xmlDefinition.content);
            if (HasProperty(payload.args, "input.xmlDefinition.url"))
                parameters.Add("xmlDefinitionUrl", (string)payload.args.input.xmlDefinition.url);
            // Echoed back unchanged; null when absent.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId")
                ? (string)payload.args.input.clientMutationId
                : null;
            int globalListId =
                new ListsManager(mainDataBaseProviderName, mainDataBaseConnectionString, settings.ConnectionStrings)
                .CreateGlobalListFromXmlDefinition(parameters, viewer);
            return new { clientMutationId, globalListId = ToGlobalId(WorkflowSchemaTypes.GlobalList, globalListId) };
        }
    }
}
