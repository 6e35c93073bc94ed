using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Workflow.Processes.Design;
using Selnotec.Workflow.Security;
using System;
using System.Data;
using System.Linq;

namespace Selnotec.Workflow
{
	partial class ServiceFacade
	{
		private object GetProcessData(WorkflowUserIdentity viewer, dynamic payload)
		{
			int processId;
			int relationDataId;

			GetProcessDataNumbersFromPayload(payload, out processId, out relationDataId); // from global ID to local numbers

			#region Security

			bool isSameAsViewer;
			WorkflowUserIdentity initiator = GetCurrentOperationUserIdentity(viewer, payload, out isSameAsViewer);
			// Super-user status is taken from the initiator, which may be the delegating user
			// rather than the viewer.
			bool isOperatingUserASuper = initiator.IsProcessSuperUser(processId);

			if (!isOperatingUserASuper) // super users can access all data items
				if (!initiator.IsMemberOfProcess(processId) || !initiator.HasProcessDataAccess(processId, relationDataId))
					throw new UnauthorizedAccessException("Unauthorized access to the process data.");

			// When acting for another user the viewer must also belong to the process, so passing
			// the initiator checks alone is not enough.
			if (!isSameAsViewer && !viewer.IsProcessSuperUser(processId) && !viewer.IsMemberOfProcess(processId))
				throw new UnauthorizedAccessException("Unauthorized access to the process data.");

			#endregion

			FilterCriteriaCollection criteria = new FilterCriteriaCollection();
			criteria.Add(new FilterCriteria("ID_PROCESS", processId));
			criteria.Add(new FilterCriteria("ID_RELDATA", relationDataId, "WFPROCESS_RELDATA.ID_RELDATA"));

			// Hidden items are filtered out unless the initiator is a super user and, when acting
			// for another user, the viewer is one too.
			if (!isOperatingUserASuper || (!isSameAsViewer && !viewer.IsProcessSuperUser(processId)))
				criteria.Add(new FilterCriteria("VISIBLE", "Y"));

			DataSet data = new ProcessDataManager(this.readOnlyDataBaseProviderName, this.readOnlyDataBaseConnectionString).GetProcessData(0, 0, GetProcessDatasetTableColumns(), (KeyedList)null, criteria, "EN");

			// Only the first matching row is returned; the response check still applies per-object
			// permissions for the initiator.
			if (data.Tables[0].Rows.Count > 0)
				return GetProcessDataResponse(data.Tables[0].DefaultView[0].Row, initiator, payload); // check individual permission to show/update object
			else
				throw new InvalidOperationException("The process data does not exist.");
		}
	}
}
