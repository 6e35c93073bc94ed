/*
 * Updates a global list from an XML definition by reading the list ID, the optional XML content or
 * URL, and an optional client mutation ID from a dynamic payload. It passes them to a ListsManager
 * and returns the mutation ID with the global ID of the list that was updated.
 */
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System;
using System.Collections;

namespace Selnotec.Workflow
{
    /// <summary>
     /// This is the main (static) class that defines the service facade. The methods defined here (the service layer) are the only way
     /// for a client to use the workflow system.
     /// </summary>
    public partial class ServiceFacade
    {
        private object UpdateGlobalListFromXmlDefinition(WorkflowUserIdentity viewer, dynamic payload)
        {
            int listId;
            string clientMutationId;
            // The ID is required; it arrives as a global ID and is turned into a numeric ID using
            // the GlobalList schema type.
            if ((bool)HasProperty(payload.args, "input.id"))
            {
                var schemaType = WorkflowSchemaTypes.GlobalList;
                listId = FromGlobalIdToNumericId(schemaType, ((string)payload.args.input.id));
            }
            else
                throw new ArgumentException("A global list ID is required.");
            // Only the parts present in the payload get keys, so the table may hold content, URL,
            // both, or neither.
            Hashtable fieldsToUpdate = new Hashtable();
            if ((bool)HasProperty(payload.args, "input.xmlDefinition.content"))
                fieldsToUpdate.Add("xmlDefinitionContent", (string)payload.args.input.xmlDefinition.content);
            if ((bool)HasProperty(payload.args, "input.xmlDefinition.url"))
                fieldsToUpdate.Add("xmlDefinitionUrl", (string)payload.args.input.xmlDefinition.url);
            // The client mutation ID is echoed back unchanged, or null when it is absent.
            if ((bool)HasProperty(payload.args, "input.clientMutationId"))
                clientMutationId = (string)payload.args.input.clientMutationId;
            else
                clientMutationId = null;

            // The numeric ID returned by the manager is converted back to a GlobalList global ID
            // for the response.
            int returnValue = new ListsManager(mainDataBaseProviderName, mainDataBaseConnectionString, settings.ConnectionStrings).UpdateGlobalListFromXmlDefinition(fieldsToUpdate, viewer, listId);
            return new
            {
                clientMutationId,
                globalListID = ToGlobalId(WorkflowSchemaTypes.GlobalList, returnValue)
            };
        }
    }
}
