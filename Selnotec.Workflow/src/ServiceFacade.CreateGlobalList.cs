    /*
     * Handles a mutation that creates a global list. It copies the list fields from the payload
     * input into a form table and converts the optional manager and source-list global IDs to
     * numeric IDs. It then passes them to a ListsManager built from the main database settings and
     * returns the client mutation ID with the new list's global ID.
     */
    #region "using..."
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Activation;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Metadata;
    using System.Runtime.Remoting.Proxies;
    using System.Runtime.Remoting.Services;
    using System.Runtime.Serialization.Formatters;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using Selnotec;
    using Selnotec.Security;
    using Selnotec.Workflow.Directories;
    using Selnotec.Workflow.Engine;
    using Selnotec.Workflow.Processes.Design;
    using Selnotec.Workflow.Processes.Runtime;
    using Selnotec.Workflow.Security;
    using DalviVio.My;
    #endregion
    namespace Selnotec.Workflow
    {
        public partial class ServiceFacade
        {

            #region "Global List Mutations"

            private object CreateGlobalList(WorkflowUserIdentity viewer, dynamic payload)
            {
                // Get the inputs from form field arguments
                Hashtable form = GetFieldsFromInput(new List<string> { "name", "connectionName", "connectionString", "providerName", "selectCommand" }, payload.args.input);

                // The managerId key is added only when the input carries it; an explicit null is
                // stored as a null value rather than being left out.
                if (HasProperty(payload.args, "input.managerId")) { form.Add("managerId", (payload.args.input.managerId != null ? (int?)FromGlobalIdToNumericId(WorkflowSchemaTypes.User, payload.args.input.managerId) : null)); } 
                int? fromGlobalListId;
                // When no source list is given, null is passed on to
                // ListsManager.CreateGlobalList.
                if (!HasProperty(payload.args.input, "fromGlobalListId"))
                {
                    fromGlobalListId = default(Nullable<int>);
                }
                else
                {
                    fromGlobalListId = (int?)FromGlobalIdToNumericId(WorkflowSchemaTypes.GlobalList, payload.args.input.fromGlobalListId);
                }
                // The client mutation ID is echoed back unchanged, or null when absent.
                var clientMutationId = (HasProperty(payload.args, "input.clientMutationId") ? (string)payload.args.input.clientMutationId : null);

                // Instantiate a ListsManager object and call object's CreateGlobalList Method.
                var listsManager = new ListsManager(mainDataBaseProviderName, mainDataBaseConnectionString, settings.ConnectionStrings);
                // The return value overwrites the source-list ID, so from here the variable holds
                // the ID that is returned as insertedGlobalListId.
                fromGlobalListId = listsManager.CreateGlobalList(form, viewer, fromGlobalListId);

                // Return the response with the new list's global ID.
                return new { clientMutationId, insertedGlobalListId = ToGlobalId(WorkflowSchemaTypes.GlobalList, (object)fromGlobalListId) };
            }


            #endregion

        }
    }
