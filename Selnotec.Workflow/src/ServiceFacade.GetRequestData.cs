using Selnotec.Workflow.Security;
using Selnotec.Workflow.Processes.Runtime;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Gets the data of a request, or of one of its related data sets, for the user designated by the payload.
        /// </summary>
        /// <param name="viewer">The identity of the user.</param>
        /// <param name="payload">The object that transports all of the data of the user request.</param>
        private object GetRequestData(WorkflowUserIdentity viewer, dynamic payload)
        {
            bool isSameAsViewer;
            // The data owner can differ from the viewer; isSameAsViewer records whether it is
            // the viewer, but only the identity itself is used here.
            WorkflowUserIdentity dataOwner = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
            int requestNumber, relDataNumber;
            GetRequestDataNumbersFromPayload(payload, out requestNumber, out relDataNumber);
            var filters = new RequestDataFilters() { RequestNumber = requestNumber, RelDataNumber = relDataNumber };
            // Reads go through the read-only database connection, never the primary one.
            var dataManager = new Selnotec.Workflow.Processes.Runtime.RequestsDataManager(readOnlyDataBaseProviderName, readOnlyDataBaseConnectionString);
            // Both viewer and owner are passed so the manager can apply the viewer's access to the
            // owner's data.
            return GetRequestDataResponse(dataManager.GetRequestData(viewer, dataOwner, filters), dataOwner, payload);
        }
    }
}
