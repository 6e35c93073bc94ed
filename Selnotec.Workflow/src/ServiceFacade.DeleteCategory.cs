/*
 * Deletes a category for administrators only, reading its number from the payload's input and
 * returning the input's clientMutationId, or null when absent.
 */
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        private object DeleteCategory(WorkflowUserIdentity viewer, dynamic payload)
        {
            // (variable declarations)
            dynamic input;
            String clientMutationId;
            int number;

            // The check comes before any payload access, so a non-administrator's request never
            // reaches the database.
            if (viewer.IsAdministrator == false)
            {
                throw new UnauthorizedAccessException("Category deletion not authorized.");
            }

            input = payload.args.input;

            number = GetCategoryNumber(input);
            // The nested path is checked on args, so an input without clientMutationId yields null
            // instead of failing.
            if (HasProperty(payload.args, "input.clientMutationId") == true)
            {
                clientMutationId = (string)input.clientMutationId;
            }
            else
            {
                clientMutationId = null;
            }
            new CategoriesManager(this.mainDataBaseProviderName, this.mainDataBaseConnectionString).DeleteCategory(number);
            return new
            {
                clientMutationId
            };
        }
    }
}
