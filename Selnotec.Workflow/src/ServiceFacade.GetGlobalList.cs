/*
 * Fetches one global list for a viewer by id or name over the read-only connection, then builds
 * the response with the viewer's administrator flag.
 */
using Selnotec.Security;
using Selnotec.Web.UI;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System;
using System.Collections.Generic;
using System.Security.Permissions;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region GetGlobalList

        private object GetGlobalList(WorkflowUserIdentity viewer, dynamic payload)
        {
            // Stays null when only a name is given, so the lookup receives a null id.
            int? entityId = null;

            string name = HasProperty(payload.args, "name")
                ? (string)payload.args.name
                : null;

            // With an id present the name is not required; without one, a null or empty name
            // throws before any database work.
            if (HasProperty(payload.args, "id"))
            {
                entityId = FromGlobalIdToNumericId(WorkflowSchemaTypes.GlobalList, (string)payload.args.id);
            }
            else if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A global list ID or name is required.");
            }

            var manager = new ListsManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString);
            var dataRow = manager.GetGlobalList(entityId, name, viewer, GetGlobalListTableColumns());
            return GetGlobalListResponse(dataRow, payload, ((UserIdentity)viewer).IsAdministrator);
        }

        #endregion GetGlobalList
    }
}
