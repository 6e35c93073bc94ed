/*
 * Removes expired delegation records and deletes process instances whose activities have sat idle
 * past a configured lifespan. Each operation first queries the candidate rows and then deletes
 * them. Delegations are removed by marking rows deleted and pushing them through a delete adapter
 * inside a transaction. Ghost instances are deleted one process at a time through
 * WorkflowsManager, using the same DataAccess held in hs.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.Data.Common;
using System.Data.SqlClient;
using Selnotec.My.Data;
using System.Web;

using System.Data.OleDb;

namespace Selnotec.Workflow.Engine {
	public class CleanUpManager {
        internal DataAccess hs;
		public CleanUpManager(string providerName, string connectionString) {
			hs = new DataAccess(providerName, connectionString);
		}
		public CleanUpManager(DataAccess parentDataAccess) {
			hs = parentDataAccess;
		}
		/// <summary>
		/// The lifespan is in days: with 30, delegations that ended more than 30 days before the
		/// current UTC time are removed. The query and the delete share one transaction when none
		/// is already open.
		/// </summary>
		public void DeleteInactiveDelegation(Int32 inactiveDelegationLifespan) {
			
			string sSql = null;
			
			bool startTransaction = false;
			
			DbDataAdapter deleteAdapter = null;

			DataSet deletedData = null;

			startTransaction = hs.IsActiveTransaction == false;
			
			if (startTransaction) {
				
				hs.BeginTransaction();
			}
			
			try {
				
				sSql = "DELETE WFDelegation WHERE WD_UID = @UID";
				
				deleteAdapter = hs.CreateDeleteAdapter(sSql);

				deletedData = GetInactiveDelegationToDelete(inactiveDelegationLifespan);
				
				// Marks each fetched row as deleted so ExecuteUpdates sends the deletions through
				// the adapter, keyed by WD_UID.
				foreach (DataRow deletedDataRow in deletedData.Tables["DelegationTable"].Rows) {
					deletedDataRow.Delete();
				}

				hs.ExecuteUpdates(deleteAdapter, deletedData, "DelegationTable");
				
				if (startTransaction) {
					hs.CommitTransaction();
				}
				
			} catch {
				
				if (startTransaction) {
					hs.RollbackTransaction();
				}
				
				throw;
			} finally {
				deletedData?.Dispose();
				deleteAdapter?.Dispose();
			}
		}
		
		public DataSet GetInactiveDelegationToDelete(Int32 inactiveDelegationLifespan) {
			
			string sSql = null;
			Hashtable parameters = null;

			parameters = new Hashtable();
			
			sSql = @"
				SELECT 
					WD_UID, 
					DELEGATEBY_ID, 
					DELEGATETO_ID, 
					PRC_UID, 
					WD_TYPE, 
					WD_DATE_FROM, 
					WD_DATE_TO, 
					WD_COMMENT
				FROM WFDelegation 
				WHERE WD_DATE_TO < @Now
				";

			// The cutoff is now minus the lifespan in days, so a lifespan of 0 selects every
			// delegation whose end date is already past.
			parameters.Add("@Now", DateTime.Now.ToUniversalTime().AddDays(inactiveDelegationLifespan * -1));
			
			return hs.ExecuteQuery(sSql, parameters, "DelegationTable");
		}

		/// <summary>
		/// Returns one row per process instance that has a matching idle activity and is not the
		/// parent of any subprocess instance.
		/// </summary>
		public DataSet GetGhostActivities(int inactiveRequestLifespan) {
			string sSql;

			sSql =
				@"
				SELECT DISTINCT
					WFInstanceActivity.INST_ACTIVITY_PROCESS_INST_ID

					FROM 
					WFInstanceActivity
					INNER JOIN WFInstance on WFInstanceActivity.INST_ACTIVITY_PROCESS_INST_ID = WFInstance.INST_ACTIVITY_PROCESS_INST_ID
					LEFT JOIN WFInstance SubProcessInstance ON WFInstanceActivity.INST_ACTIVITY_PROCESS_INST_ID = SubProcessInstance.ParentProcessInstanceID
					INNER JOIN WFProcess ON WFInstance.PRC_UID = WFProcess.PRC_UID
					INNER JOIN WFActivity ON WFInstanceActivity.INST_ACTIVITY_MODEL_ACTIVITY_UID = WFActivity.ACT_UID
					INNER JOIN WFProcessVersion ON WFProcessVersion.PRC_UID = WFProcess.PRC_UID

					WHERE 
					WFInstanceActivity.INST_ACTIVITY_STATE = 8
					AND ((WFActivity.ACT_TYPE = 0
						AND INST_ACTIVITY_NATURE != 1 -- Exclusive activities returned to Pool
						)
						OR WFActivity.ACT_TYPE = 23)
					AND WFInstanceActivity.INST_ACTIVITY_LAST_UPDATE_DATE IS NOT NULL
					AND WFActivity.ACT_WS_DO NOT IN ('','EndRequestWidgetWebservice')
					";

			// On SQL Server, the stored last-update time is shifted by the hour difference between
			// server local time and UTC, and then the lifespan in minutes is added. On any other
			// provider, the date is converted to UTC and lifespan/1440 days are added. Either way,
			// a row matches once last update plus lifespan is at or before the current UTC time.
			if (hs.ProviderDbms == Dbms.SqlServer) {
				sSql +=
					@"
					AND DATEADD(MINUTE, @LifespanMinutes, DATEADD(HOUR, DATEDIFF(HOUR,GetDate(),GetUTCDate()),WFInstanceActivity.INST_ACTIVITY_LAST_UPDATE_DATE)) <= @UtcNow
					";
			} else {
				sSql +=
					@"
					AND CAST(SYS_EXTRACT_UTC(CAST(WFInstanceActivity.INST_ACTIVITY_LAST_UPDATE_DATE AS TIMESTAMP)) AS DATE) + (@LifespanMinutes / 1440) <= @UtcNow
					";
			}

			// The left join finds subprocesses that name this instance as parent; requiring null
			// keeps only instances with none.
			sSql +=
				@"
					AND SubProcessInstance.INST_ACTIVITY_PROCESS_INST_ID IS NULL
					";
			Hashtable parameters = new Hashtable();

			parameters.Add("@UtcNow", DateTime.Now.ToUniversalTime());
			// The lifespan arrives in days and is sent as minutes: 2 days become 2 × 24 × 60 =
			// 2880.
			parameters.Add("@LifespanMinutes", inactiveRequestLifespan * 24 * 60);

			return hs.ExecuteQuery(sSql, parameters, "WFActivitys");
		}

		public void DeleteGhostActivities(WorkflowsProperties myWorkflowProperties) {
			DataSet GhostActivities;
			WorkflowsManager wm;

            /* Delete Ghost activities only if option InactiveRequestLifespan != 0*/
			if (myWorkflowProperties.EngineServiceInactiveRequestLifespan != 0) {
				wm = new WorkflowsManager(hs, myWorkflowProperties);

				GhostActivities = GetGhostActivities(myWorkflowProperties.EngineServiceInactiveRequestLifespan);
				// Each distinct process instance id is deleted in turn; a null id is passed as -1.
				foreach (DataRow activity in GhostActivities.Tables["WFActivitys"].Rows)
					wm.DeleteProcessInstance(Selnotec.My.Data.DataAccess.GetInt32FieldValue(activity["INST_ACTIVITY_PROCESS_INST_ID"], -1));
				GhostActivities.Dispose();
			}
		}
	}
}
