/*
 * Updates a category's name and description for an administrator by passing just those two input
 * fields to a categories manager built from the main database settings, then returns the
 * category's global id along with any client mutation id.
 */
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using System;
using System.Collections.Generic;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object UpdateCategory(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Non-administrators are rejected before any input is read or any database work
            // starts.
            if (!viewer.IsAdministrator) throw new UnauthorizedAccessException("Category update not authorized.");
            int category = GetCategoryNumber(payload.args.input);
            // The mutation id is optional; when it is absent, the response carries null.
            string clientMutationId = HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null;
            CategoriesManager theCategoriesManager = new CategoriesManager(mainDataBaseProviderName, mainDataBaseConnectionString);
            theCategoriesManager.UpdateCategory(category, GetFieldsFromInput(new List<string> { "name", "description" }, payload.args.input), settings.AdministrationRestrictNamesToAnsi);
            return new
            {
                clientMutationId,
                Id = ToGlobalId(WorkflowSchemaTypes.Category, category)
            };
        }
    }
}
