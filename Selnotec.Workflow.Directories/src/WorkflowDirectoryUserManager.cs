/*
 * Moves one user's workflow responsibilities to a successor by rewriting rows directly in the
 * workflow tables. Replace runs three stages in a fixed order: participant mappings, then open
 * process and activity instances, then delegations. Each stage first deletes the replaced user's
 * rows that would duplicate rows the successor already holds, and only then renames the remaining
 * rows.
 */
using System.Collections;

using Selnotec.My.Data;

namespace Selnotec.Workflow.Directories
{
	public class WorkflowDirectoryUserManager : AbstractDirectoryApplication, IDirectoryApplication
	{
		/// <summary>
		/// Built from the same provider name and connection string given to the base class; every
		/// statement in this class runs through it.
		/// </summary>
		private readonly DataAccess myDataAccess;

		public WorkflowDirectoryUserManager(string providerName, string connectionString)
			: base(providerName, connectionString)
		{
			myDataAccess = new DataAccess(providerName, connectionString);
		}

		public void Replace(int replacedUserId, int successorId, int currentUserId)
		{
			ReplaceParticipantsMapto(replacedUserId, successorId);
			ReplaceActions(replacedUserId, successorId, currentUserId);
			ReplaceDelegations(replacedUserId, successorId);
		}

		public void ReplaceParticipantsMapto(int replacedUserId, int successorId)
		{
			// Both deletes need the successor's existing mappings as they stand now, so they must
			// run before the update below. For example, replacing user 5 with user 9: if
			// participant 3 already maps both users as coordinator 'Y', user 5's row is deleted;
			// if participant 4 maps only user 5, that row is later updated to user 9.
			Hashtable parameters = new Hashtable	{ 
				{ "@ID_USER" , replacedUserId }, 
				{ "@ID_SUCESSOR" , successorId }
			};
			string sqlQuery = 
				" DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_USER = @ID_USER AND COORDINATOR = 'Y' " +
				"AND ID_PARTICIPANT IN (SELECT DISTINCT(ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_USER = @ID_SUCESSOR AND COORDINATOR = 'Y')";
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);

			sqlQuery =
				" DELETE FROM WFPARTICIPANT_MAPTO WHERE ID_USER = @ID_USER AND COORDINATOR = 'N' " +
				"AND ID_PARTICIPANT IN (SELECT DISTINCT(ID_PARTICIPANT) FROM WFPARTICIPANT_MAPTO WHERE ID_USER = @ID_SUCESSOR AND COORDINATOR = 'N')";
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);

			// Every row still holding the replaced user, coordinator or not, now points to the
			// successor.
			sqlQuery = " UPDATE WFPARTICIPANT_MAPTO SET ID_USER = @ID_SUCESSOR WHERE ID_USER = @ID_USER";
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);
		}

		public void ReplaceActions(int replacedUserId, int successorId, int currentUserId)
		{
			// The replaced user's id is bound to @ID_REPLACED_USER, and the acting user's id to
			// @ID_USER_ASSIGNED_BY.
			Hashtable parameters = new Hashtable	{ 
				{ "@ID_REPLACED_USER" , replacedUserId }, 
				{ "@ID_USER_ASSIGNED_BY" , currentUserId }, 
				{ "@ID_SUCESSOR" , successorId }
			};

			// Only rows whose ID_STATE is 'open' change, so finished or aborted instances keep the
			// replaced user.
			string sqlQuery = " UPDATE WFACTIVITY_INST SET ID_USER_REQUESTER = @ID_SUCESSOR WHERE ID_USER_REQUESTER = @ID_REPLACED_USER AND ID_STATE='open'";
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);
			sqlQuery = " UPDATE WFPROCESS_INST SET ID_USER_REQUESTER = @ID_SUCESSOR WHERE ID_USER_REQUESTER = @ID_REPLACED_USER AND ID_STATE='open'";
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);
			sqlQuery = " UPDATE WFPROCESS_INST SET ID_USER_REQUESTER_REAL = @ID_SUCESSOR WHERE ID_USER_REQUESTER_REAL = @ID_REPLACED_USER AND ID_STATE='open'";
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);
			// Reassigning an assignee also records the acting user as the one who assigned it.
			sqlQuery = " UPDATE WFACTIVITY_INST SET ID_USER_ASSIGNEE = @ID_SUCESSOR, ID_USER_ASSIGNED_BY = @ID_USER_ASSIGNED_BY WHERE ID_USER_ASSIGNEE = @ID_REPLACED_USER AND ID_STATE='open'";
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);
			sqlQuery = " UPDATE WFACTIVITY_INST SET ID_USER_ASSIGNEE_REAL = @ID_SUCESSOR, ID_USER_ASSIGNED_BY = @ID_USER_ASSIGNED_BY WHERE ID_USER_ASSIGNEE_REAL = @ID_REPLACED_USER AND ID_STATE='open'";
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);
			// Runs after the assignee updates, so it only changes rows whose ID_USER_ASSIGNED_BY
			// still holds the replaced user after the stamping above.
			sqlQuery = " UPDATE WFACTIVITY_INST SET ID_USER_ASSIGNED_BY = @ID_SUCESSOR WHERE ID_USER_ASSIGNED_BY = @ID_REPLACED_USER AND ID_STATE='open'";
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);
		}

		public void ReplaceDelegations(int replacedUserId, int successorId)
		{
			Hashtable parameters = new Hashtable	{ 
				{ "@ID_REPLACED_USER" , replacedUserId }, 
				{ "@ID_SUCESSOR" , successorId }
			};
			// DELETE DELEGATION BETWEEN replaced USER && individual/participant's member
			string sqlQuery =
				"DELETE FROM WFDELEGATE WHERE (ID_USER = @ID_REPLACED_USER AND ID_USER_DELEGATE = @ID_SUCESSOR) OR (ID_USER = @ID_SUCESSOR AND ID_USER_DELEGATE = @ID_REPLACED_USER)";
			// Removes delegations between the two users in either direction, since renaming would
			// turn them into a user delegating to themself.
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);

			// DELETE DELEGATION WHICH WONT BE AVAILABLE IN TAHT CASE
			sqlQuery =
			  	"DELETE FROM WFDELEGATE WHERE ID_DELEGATE IN " +
				"(" +
					"    SELECT ID_DELEGATE FROM WFDELEGATE D1 " +
					"   WHERE D1.ID_USER = @ID_REPLACED_USER " +
					"   AND (" +
						"        SELECT COUNT(*) " +
						"       FROM WFDELEGATE " +
						"       WHERE ID_USER = @ID_SUCESSOR AND ID_PROCESS = D1.ID_PROCESS AND ID_PARTICIPANT = D1.ID_PARTICIPANT AND ID_USER_DELEGATE = D1.ID_USER_DELEGATE " +
						  	"         AND DATE_BEGIN = D1.DATE_BEGIN AND DATE_END = D1.DATE_END" +
					"    ) > 0 " +
				") " +
				"OR ID_DELEGATE IN " +
				"(" +
					"    SELECT ID_DELEGATE FROM WFDELEGATE D2 " +
					"   WHERE D2.ID_USER_DELEGATE = @ID_REPLACED_USER " +
					"   AND (" +
						"        SELECT COUNT(*) " +
						"       FROM WFDELEGATE " +
						"       WHERE ID_USER_DELEGATE = @ID_SUCESSOR AND ID_PROCESS = D2.ID_PROCESS AND ID_PARTICIPANT = D2.ID_PARTICIPANT AND ID_USER = D2.ID_USER " +
						  	"         AND DATE_BEGIN = D2.DATE_BEGIN AND DATE_END = D2.DATE_END" +
					"    ) > 0 " +
				")";
			// Deletes the replaced user's delegations, as delegator or delegate, where the
			// successor already has a matching row with the same process, participant, other party
			// and dates. Renaming these rows would otherwise create duplicates.
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);

			// UPDATE WFDELEGATE to set the replace user as delegate
			sqlQuery = "UPDATE WFDELEGATE SET ID_USER = @ID_SUCESSOR WHERE ID_USER = @ID_REPLACED_USER";
			// Once duplicates are gone, the remaining rows are handed over in both roles: as
			// delegator here and as delegate in the next update.
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);

			// UPDATE WFDELEGATE to set the replace user as delegation
			sqlQuery = "UPDATE WFDELEGATE SET ID_USER_DELEGATE = @ID_SUCESSOR WHERE ID_USER_DELEGATE = @ID_REPLACED_USER";
			myDataAccess.ExecuteNonQuery(sqlQuery, parameters);
		}
	}
}
