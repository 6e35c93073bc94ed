/*
 * Applies a viewer's preference changes from a mutation payload. Language and time zone are read
 * from payload.args.input, and only the fields actually present are collected into a table. That
 * table goes to DirectoriesManager, which updates the user by username. The result echoes the
 * client mutation id alongside the viewer's global id.
 */
using Selnotec.Security;
using Selnotec.Workflow.Directories;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Data.Common;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        #region "Viewers and their attributes"

        private object UpdateViewerPreferences(WorkflowUserIdentity viewer, dynamic payload)
        {
            // An absent clientMutationId yields null, which is echoed back unchanged.
            string clientMutationId = (bool)HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : default(string);
            var attributesToUpdate = new Hashtable();
            // A language sent as null is stored as an empty string rather than skipped, while an
            // omitted one leaves the attribute untouched.
            if (HasProperty(payload.args, "input.language"))
                attributesToUpdate.Add("Language", (payload.args.input.language != null) ? (string)payload.args.input.language : string.Empty);
            // A timeZoneId sent as null becomes 0.
            if (HasProperty(payload.args, "input.timeZoneId"))
                attributesToUpdate.Add("TimeZoneId", (payload.args.input.timeZoneId != null) ? (int)payload.args.input.timeZoneId : 0);
            // The update is called even when neither field was sent, passing an empty table.
            new DirectoriesManager(mainDataBaseProviderName, mainDataBaseConnectionString).UpdateUserWithBusinessLogic(viewer.Username, attributesToUpdate, settings.ApplicationSecurityMinimumPasswordLength, settings.ApplicationSecurityPasswordManagementMode);
            return new
            {
                clientMutationId,
                viewer = ToGlobalId(WorkflowSchemaTypes.User, viewer.UserId)
            };
        }
        #endregion
    }
}
