using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

namespace Selnotec.Workflow
{
    /// <summary>
    /// Represents the facade to the services of the DalviVio Web Service.
    /// </summary>
    public partial class ServiceFacade
    {
        /// <summary>
        /// Retrieves the request details from the data sources visible 
        /// by the role of the current user.
        /// </summary>
        /// <param name="viewer">the current user</param>
        /// <param name="payload">information extracted from the WFGetRequest operation SOAP envelope</param> 
        /// <returns>the data corresponding the queried request for the current user</returns>
        private object GetRequest(WorkflowUserIdentity viewer, dynamic payload)
        {
            bool isSameAsViewer;
            // The identity used for the query may differ from the viewer; isSameAsViewer is filled
            // by the call but not read afterwards.
            WorkflowUserIdentity user = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer); //authenticate
            
            RequestFilters filters = new RequestFilters
            {
                RequestNumber = GetRequestNumberFromField(payload.args)
            };
            
            // Reads go to the read-only database, never the primary store.
            RequestsManager rMan = new RequestsManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            // The lookup receives both the viewer and the resolved user, so role visibility can
            // depend on either.
            return GetRequestResponse(rMan.GetRequest(viewer, user, filters), user, payload);
        }

    }
}
