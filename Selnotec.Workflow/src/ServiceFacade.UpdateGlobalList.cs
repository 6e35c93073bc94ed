/*
 * Handles a global-list update mutation. It turns the input's global ID into a numeric ID, gathers
 * the supplied fields, and hands them with the viewer to ListsManager. It returns the echoed
 * clientMutationId with the list's global ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object UpdateGlobalList(WorkflowUserIdentity viewer, dynamic payload)
        {
            int id;
            // Without an input ID the call throws before any database work.
            if (HasProperty(payload.args, "input.id"))
                id = FromGlobalIdToNumericId(WorkflowSchemaTypes.GlobalList, (string)payload.args.input.id);
            else
                throw new ArgumentException("A global list ID is required.");
            // These names go to GetFieldsFromInput to build the hashtable of changes; managerId is
            // handled separately below.
            List<string> fields = new List<string> { "name", "connectionName", "connectionString", "providerName", "selectCommand" };
            Hashtable fieldsToMerge = GetFieldsFromInput(fields, payload.args.input);
            // A managerId that is present but null is still added as null, so it differs from an
            // absent one, which adds nothing.
            if (HasProperty(payload.args, "input.managerId"))
                fieldsToMerge.Add("managerId", payload.args.input.managerId != null ? (int?)FromGlobalIdToNumericId(WorkflowSchemaTypes.User, payload.args.input.managerId) : null);
            // The id returned here, not the input one, is the one that goes into the response.
            id = new ListsManager(mainDataBaseProviderName, mainDataBaseConnectionString, settings.ConnectionStrings).UpdateGlobalList(fieldsToMerge, viewer, id);
            return new
            {
                clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null,
                globalList = ToGlobalId(WorkflowSchemaTypes.GlobalList, id)
            };
        }
    }
}
