/*
 * Reads workflow activity instances whose timing columns have come due and writes timing changes
 * back to them, all through one DataAccess held in hr. Each Get method compares a date column with
 * the current UTC time, passed as @Now, and returns a DataSet whose table name matters. The update
 * methods push changes from a table called "news", which is the name
 * GetActivityOverdueAutomaticNotification and GetActivityOverdueUnassignment give their results.
 * Each update method opens a transaction only when none is active, so a caller that already holds
 * one keeps control of commit and rollback.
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
	public class ActivityOverdueManager {
		/// <summary>
		/// Every query and update goes through this object, so its open transaction, if any, covers
		/// all calls made on this instance.
		/// </summary>
		internal DataAccess hr;
		
		public ActivityOverdueManager(string providerName, string connectionString) {
			
			hr = new DataAccess(providerName, connectionString);
		}
		
		/// <summary>
		/// Reuses a caller's DataAccess so this manager's reads and writes join any transaction
		/// that caller has open.
		/// </summary>
		public ActivityOverdueManager(DataAccess parentDataAccess) {
			
			hr = parentDataAccess;
		}
		
		/// <summary>
		/// Picks rows in state 21 whose end-delay notice time has passed but was not yet handled,
		/// meaning INST_ACTIVITY_DATE_PREV is null or older than the notice. It also picks rows
		/// whose manual reminder time has passed. Once DATE_PREV is written at or after the notice
		/// date, the row drops out of the first branch until the notice date moves.
		/// </summary>
		public DataSet GetActivityOverdueException() {
			string sSql = null;
			Hashtable parameters = null;
			
			parameters = new Hashtable();
			sSql = @"
				SELECT
					INST_ACTIVITY_INST_ID,
					INST_ACTIVITY_PROCESS_INST_ID,
					INST_ACTIVITY_PROCEDURE_INST_ID,
					INST_ACTIVITY_REDIRECT_INST_ID,
					INST_ACTIVITY_STATE,
					INST_ACTIVITY_MODEL_ACTIVITY_UID,
					INST_ACTIVITY_ASSIGNED_USER_ID,
					INST_ACTIVITY_DATE_START_DELAY,
					INST_ACTIVITY_DATE_END_DELAY,
					INST_ACTIVITY_DATE_REMINDER_MANUAL
				FROM
				WFInstanceActivity inner join WFActivity on INST_ACTIVITY_MODEL_ACTIVITY_UID = ACT_UID
				WHERE
					INST_ACTIVITY_STATE = 21
					AND inAutomatisable = 1
					AND ACT_TYPE = 0
					AND ((INST_ACTIVITY_DATE_END_DELAY_NOTICE <= @Now AND (INST_ACTIVITY_DATE_PREV IS NULL OR INST_ACTIVITY_DATE_PREV < INST_ACTIVITY_DATE_END_DELAY_NOTICE))
					OR (INST_ACTIVITY_DATE_REMINDER_MANUAL IS NOT NULL AND INST_ACTIVITY_DATE_REMINDER_MANUAL <= @Now))
				";
				
			// UTC time, so the stored dates compared here must also be UTC; a local-time value
			// would shift every cutoff by the server's offset.
			parameters.Add("@Now", DateTime.Now.ToUniversalTime());
			
			return hr.ExecuteQuery(sSql, parameters, "ActivityOverdue");
		}
		
		/// <summary>
		/// Returns rows whose next reminder time has come, together with the model's repeat,
		/// recipient and end-delay policy columns. The table is named "news" so the same DataSet
		/// can be passed to UpdateActivityOverdueManualNotification after its reminder columns are
		/// changed.
		/// </summary>
		public DataSet GetActivityOverdueAutomaticNotification() {
			string sSql = null;
			Hashtable parameters = null;
			
			parameters = new Hashtable();
			sSql = @"
				SELECT
					INST_ACTIVITY_INST_ID,
					INST_ACTIVITY_PROCESS_INST_ID,
					INST_ACTIVITY_PROCEDURE_INST_ID,
					INST_ACTIVITY_REDIRECT_INST_ID,
					INST_ACTIVITY_STATE,
					INST_ACTIVITY_MODEL_ACTIVITY_UID,
					INST_ACTIVITY_ASSIGNED_USER_ID,
					INST_ACTIVITY_DATE_START_DELAY,
					INST_ACTIVITY_DATE_END_DELAY,
					INST_ACTIVITY_DATE_REMINDER_MANUAL,
					ACT_MODEL_MANUAL_NOTIFICATION_REPEAT,
					ACT_MODEL_MANUAL_NOTIFICATION_SENDTO,
					ACT_DATE_END_DELAY_POLICY
				FROM
				WFInstanceActivity inner join WFActivity on INST_ACTIVITY_MODEL_ACTIVITY_UID = ACT_UID
				WHERE
					INST_ACTIVITY_STATE = 21
					AND inAutomatisable = 1
					AND ACT_TYPE = 0
					AND (INST_ACTIVITY_DATE_NEXT_REMINDER IS NOT NULL AND INST_ACTIVITY_DATE_NEXT_REMINDER <= @Now)
				";

			parameters.Add("@Now", DateTime.Now.ToUniversalTime());

			return hr.ExecuteQuery(sSql, parameters, "news");
		}
		
		/// <summary>
		/// Same row shape as GetActivityOverdueException, but for state 22 and only on the
		/// end-delay notice; a null notice date never matches.
		/// </summary>
		public DataSet GetActivityOverdueAdditionalNotification() {
			string sSql = null;
			Hashtable parameters = null;

			parameters = new Hashtable();
			sSql = @"
				SELECT
					INST_ACTIVITY_INST_ID,
					INST_ACTIVITY_PROCESS_INST_ID,
					INST_ACTIVITY_PROCEDURE_INST_ID,
					INST_ACTIVITY_REDIRECT_INST_ID,
					INST_ACTIVITY_STATE,
					INST_ACTIVITY_MODEL_ACTIVITY_UID,
					INST_ACTIVITY_ASSIGNED_USER_ID,
					INST_ACTIVITY_DATE_START_DELAY,
					INST_ACTIVITY_DATE_END_DELAY,
					INST_ACTIVITY_DATE_REMINDER_MANUAL
				FROM
				WFInstanceActivity inner join WFActivity on INST_ACTIVITY_MODEL_ACTIVITY_UID = ACT_UID
				WHERE
					INST_ACTIVITY_STATE = 22
					AND inAutomatisable = 1
					AND ACT_TYPE = 0
					AND (INST_ACTIVITY_DATE_END_DELAY_NOTICE IS NOT NULL AND INST_ACTIVITY_DATE_END_DELAY_NOTICE <= @Now);
				";

			parameters.Add("@Now", DateTime.Now.ToUniversalTime());

			return hr.ExecuteQuery(sSql, parameters, "ActivityOverdue");
		}
		
		/// <summary>
		/// Mirrors the automatic-notification query on the start-delay notice instead, and returns
		/// the start-delay policy column.
		/// </summary>
		public DataSet GetActivityPriorOverdueAdditionalNotification() {
			string sSql = null;
			Hashtable parameters = null;

			parameters = new Hashtable();
			sSql = @"
				SELECT
					INST_ACTIVITY_INST_ID,
					INST_ACTIVITY_PROCESS_INST_ID,
					INST_ACTIVITY_PROCEDURE_INST_ID,
					INST_ACTIVITY_REDIRECT_INST_ID,
					INST_ACTIVITY_STATE,
					INST_ACTIVITY_MODEL_ACTIVITY_UID,
					INST_ACTIVITY_ASSIGNED_USER_ID,
					INST_ACTIVITY_DATE_START_DELAY,
					INST_ACTIVITY_DATE_END_DELAY,
					INST_ACTIVITY_DATE_REMINDER_MANUAL,
					ACT_MODEL_MANUAL_NOTIFICATION_SENDTO,
					ACT_MODEL_MANUAL_NOTIFICATION_REPEAT,
					ACT_DATE_START_DELAY_POLICY
				FROM
				WFInstanceActivity inner join WFActivity on INST_ACTIVITY_MODEL_ACTIVITY_UID = ACT_UID
				WHERE
					INST_ACTIVITY_STATE = 21
					AND inAutomatisable = 1
					AND ACT_TYPE = 0
					AND (INST_ACTIVITY_DATE_START_DELAY_NOTICE IS NOT NULL AND INST_ACTIVITY_DATE_START_DELAY_NOTICE <= @Now);
				";

			parameters.Add("@Now", DateTime.Now.ToUniversalTime());

			return hr.ExecuteQuery(sSql, parameters, "ActivityPriorOverdue");
		}
		
		/// <summary>
		/// Rows are chosen by inReassignable rather than inAutomatisable once their reassignment
		/// delay has passed. The table is "news" so the result fits
		/// UpdateActivityOverdueForUnassignment(DataSet).
		/// </summary>
		public DataSet GetActivityOverdueUnassignment() {
			string sSql = null;
			Hashtable parameters = null;

			parameters = new Hashtable();
			sSql = @"
				SELECT
					INST_ACTIVITY_INST_ID,
					INST_ACTIVITY_PROCESS_INST_ID,
					INST_ACTIVITY_PROCEDURE_INST_ID,
					INST_ACTIVITY_REDIRECT_INST_ID,
					INST_ACTIVITY_STATE,
					INST_ACTIVITY_MODEL_ACTIVITY_UID,
					INST_ACTIVITY_ASSIGNED_USER_ID,
					INST_ACTIVITY_DATE_START_DELAY,
					INST_ACTIVITY_DATE_END_DELAY,
					INST_ACTIVITY_DATE_REASSIGNMENT_DELAY,
					INST_ACTIVITY_POTENTIAL_USER_ID
				FROM
				WFInstanceActivity inner join WFActivity on INST_ACTIVITY_MODEL_ACTIVITY_UID = ACT_UID
				WHERE
					INST_ACTIVITY_STATE = 21
					AND inReassignable = 1
					AND ACT_TYPE = 0
					AND (INST_ACTIVITY_DATE_REASSIGNMENT_DELAY IS NOT NULL AND INST_ACTIVITY_DATE_REASSIGNMENT_DELAY <= @Now);
				";

			parameters.Add("@Now", DateTime.Now.ToUniversalTime());

			return hr.ExecuteQuery(sSql, parameters, "news");
		}
		
		/// <summary>
		/// Joins the process instance to return its id, and keeps state 32 rows whose pending date
		/// minus now is zero or less, that is, rows due at or before now. A null pending date makes
		/// the difference null, so such rows are excluded.
		/// </summary>
		public DataSet GetActivityOverdueSynchronization() {
			string sSql = null;
			Hashtable parameters = null;

			parameters = new Hashtable();
			sSql = @"
				SELECT
					wfInst.PROCESS_INSTANCE_ID,
					INST_ACTIVITY_INST_ID,
					INST_ACTIVITY_PROCESS_INST_ID,
					INST_ACTIVITY_PROCEDURE_INST_ID,
					INST_ACTIVITY_REDIRECT_INST_ID,
					INST_ACTIVITY_STATE,
					INST_ACTIVITY_MODEL_ACTIVITY_UID,
					INST_ACTIVITY_ASSIGNED_USER_ID,
					INST_ACTIVITY_DATE_START_DELAY,
					INST_ACTIVITY_DATE_END_DELAY
				FROM WFInstanceActivity wfAct inner join WFInstance wfInst on wfAct.INST_ACTIVITY_PROCESS_INST_ID=wfInst.PROCESS_INSTANCE_ID
					inner join WFActivity on INST_ACTIVITY_MODEL_ACTIVITY_UID = ACT_UID
				WHERE
					INST_ACTIVITY_STATE = 32
					AND ACT_TYPE = 0
					AND INST_ACTIVITY_DATE_PENDING - @Now <= 0;
				";

			parameters.Add("@Now", DateTime.Now.ToUniversalTime());

			return hr.ExecuteQuery(sSql, parameters, "ActivityOverdue");
		}
		
		/// <summary>
		/// Writes back changes made to the "news" table of updatedData. The adapter is built from a
		/// select on the process and activity ids, so each changed row must still hold both.
		/// </summary>
		public void UpdateActivityOverdueManualNotification(DataSet updatedData) {
			
			string sSql = null;
			
			bool startTransaction = false;
			
			DbDataAdapter updateActivityOverdueAdapter = null;

			// A transaction is started only when none is open. Commit and rollback below are then
			// done only by the method that started it, leaving an outer caller's transaction
			// untouched.
			startTransaction = hr.IsActiveTransaction == false;
			
			if (startTransaction) {
				
				hr.BeginTransaction();
			}
			
			try {
				
				sSql = 
					@"
					SELECT 
						INST_ACTIVITY_INST_ID,
						INST_ACTIVITY_PROCESS_INST_ID,
						INST_ACTIVITY_DATE_PREV,
						INST_ACTIVITY_DATE_START_DELAY_NOTICE,
						INST_ACTIVITY_DATE_END_DELAY_NOTICE,
						INST_ACTIVITY_COUNTER,
						INST_ACTIVITY_DATE_REMINDER_MANUAL,
						INST_ACTIVITY_DATE_NEXT_REMINDER,
						INST_ACTIVITY_DATE_REASSIGNMENT_DELAY
					FROM 
						WFInstanceActivity 
					WHERE 
						INST_ACTIVITY_PROCESS_INST_ID = @PIID
						AND INST_ACTIVITY_INST_ID= @AIID
					";

				updateActivityOverdueAdapter = hr.CreateAdapter(sSql, true);

				hr.ExecuteUpdates(updateActivityOverdueAdapter, updatedData, "news");

				if (startTransaction) {
					hr.CommitTransaction();
				}
				
			} catch {
				
				if (startTransaction) {
					hr.RollbackTransaction();
				}
				
				// Rethrows after rollback so callers see the original failure.
				throw;
			} finally {
				// Disposed on every path; the null check covers a failure before CreateAdapter
				// returned.
				updateActivityOverdueAdapter?.Dispose();
			}
		}
		
		/// <summary>
		/// Same write-back as UpdateActivityOverdueManualNotification, for DataSets such as the one
		/// GetActivityOverdueUnassignment returns.
		/// </summary>
		public void UpdateActivityOverdueForUnassignment(DataSet updatedData) {
			string sSql = null;
			
			bool startTransaction = false;
			
			DbDataAdapter adapter = null;

			startTransaction = hr.IsActiveTransaction == false;
			
			if (startTransaction) {
				
				hr.BeginTransaction();
			}
			
			try {
				
				sSql = 
					@"
					SELECT 
						INST_ACTIVITY_INST_ID,
						INST_ACTIVITY_PROCESS_INST_ID,
						INST_ACTIVITY_DATE_PREV,
						INST_ACTIVITY_DATE_START_DELAY_NOTICE,
						INST_ACTIVITY_DATE_END_DELAY_NOTICE,
						INST_ACTIVITY_COUNTER,
						INST_ACTIVITY_DATE_REMINDER_MANUAL,
						INST_ACTIVITY_DATE_NEXT_REMINDER,
						INST_ACTIVITY_DATE_REASSIGNMENT_DELAY
					FROM 
						WFInstanceActivity 
					WHERE 
						INST_ACTIVITY_PROCESS_INST_ID = @PIID
						AND INST_ACTIVITY_INST_ID= @AIID
					";

				adapter = hr.CreateAdapter(sSql, true);

				hr.ExecuteUpdates(adapter, updatedData, "news");

				if (startTransaction) {
					hr.CommitTransaction();
				}
				
			} catch {
				
				if (startTransaction) {
					hr.RollbackTransaction();
				}
				
				throw;
			} finally {
				adapter?.Dispose();
			}
		}
		
		/// <summary>
		/// Sets a single activity's reassignment delay by reading its row, changing that one column
		/// and writing it back through the adapter. All of this runs inside one transaction when
		/// none is already open.
		/// </summary>
		public void UpdateActivityOverdueForUnassignment(Int32 processInstId, Int32 activityInstId, DateTime dateReassignDelay) {
			
			string sSql = null;

			bool startTransaction = false;
			
			DbDataAdapter adapter = null;

			DataSet updatedData = null;
			
			Hashtable sqlParameters = null;		

			sqlParameters = new Hashtable();

			startTransaction = hr.IsActiveTransaction == false;
			
			if (startTransaction) {
				
				hr.BeginTransaction();
			}
			
			try {
				
				sSql = 
					@"
					SELECT 
						INST_ACTIVITY_INST_ID,
						INST_ACTIVITY_PROCESS_INST_ID,
						INST_ACTIVITY_DATE_PREV,
						INST_ACTIVITY_DATE_START_DELAY_NOTICE,
						INST_ACTIVITY_DATE_END_DELAY_NOTICE,
						INST_ACTIVITY_COUNTER,
						INST_ACTIVITY_DATE_REMINDER_MANUAL,
						INST_ACTIVITY_DATE_NEXT_REMINDER,
						INST_ACTIVITY_DATE_REASSIGNMENT_DELAY
					FROM 
						WFInstanceActivity 
					WHERE 
						INST_ACTIVITY_PROCESS_INST_ID = @PIID
						AND INST_ACTIVITY_INST_ID= @AIID
					";
				
				sqlParameters.Add("@PIID", processInstId);
				sqlParameters.Add("@AIID", activityInstId);
				
				updatedData = hr.ExecuteQuery(sSql, sqlParameters, "news");
				// With no matching row, Rows[0] throws, and the catch below rolls back a
				// transaction this method opened. Only the first row is changed.
				updatedData.Tables["news"].Rows[0]["INST_ACTIVITY_DATE_REASSIGNMENT_DELAY"] = dateReassignDelay;

				adapter = hr.CreateAdapter(sSql, true);

				hr.ExecuteUpdates(adapter, updatedData, "news");

				if (startTransaction) {
					hr.CommitTransaction();
				}
				
			} catch {
				
				if (startTransaction) {
					hr.RollbackTransaction();
				}
				
				throw;
			} finally {
				adapter?.Dispose();
			}
		}
	}
}
