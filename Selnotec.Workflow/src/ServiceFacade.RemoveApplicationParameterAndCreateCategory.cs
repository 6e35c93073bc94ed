/*
 * Two administrator-only mutation handlers read their fields from the dynamic payload's
 * args.input. Each refuses a non-administrator viewer before touching the payload, then acts
 * through a manager built from the main database provider and connection string. Both echo back
 * the optional clientMutationId, and category creation also returns the new category's id as a
 * global id.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Resources;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;

using Selnotec.Security;

using Selnotec.Workflow;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;

using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Directories;

using DalviVio.My.Resources;

using System.Security.AccessControl;

namespace Selnotec.Workflow
{
  public partial class ServiceFacade
  {
    private dynamic RemoveApplicationParameter(WorkflowUserIdentity viewer, dynamic payload)
    {
      // The check comes first, so an unauthorized call throws before any input is read or any row
      // is changed.
      if (!viewer.IsAdministrator)
        throw new UnauthorizedAccessException("Parameter deletion not authorized.");

      int parameterId;
      int parameterOrder;
      GetParameterNumbers(payload.args.input, out parameterId, out parameterOrder);

      // The clientMutationId is optional; when the input lacks it, the response carries null.
      string clientMutationId =
        HasProperty(payload.args, "input.clientMutationId") ?
          (string)payload.args.input.clientMutationId : null;

      ApplicationsManager manager = new ApplicationsManager(mainDataBaseProviderName, mainDataBaseConnectionString);
      manager.RemoveParameter(parameterId, parameterOrder);

      return new
      {
        ClientMutationId = clientMutationId
      };
    }

    private dynamic CreateCategory(WorkflowUserIdentity viewer, dynamic payload)
    {
      if (!viewer.IsAdministrator)
        throw new UnauthorizedAccessException("Category creation not authorized.");

      string clientMutationId =
        HasProperty(payload.args, "input.clientMutationId") ?
          (string)payload.args.input.clientMutationId : null;

      CategoriesManager manager = new CategoriesManager(mainDataBaseProviderName, mainDataBaseConnectionString);

      // Only these two input fields are gathered and handed to the manager.
      List<string> names = new List<string>();
      names.Add("name");
      names.Add("description");

      int categoryId = manager.CreateCategory(GetFieldsFromInput(names, payload.args.input),
        settings.AdministrationRestrictNamesToAnsi);

      return new
      {
        ClientMutationId = clientMutationId,
        Category = ToGlobalId(WorkflowSchemaTypes.Category, categoryId)
      };
    }
  }

}
