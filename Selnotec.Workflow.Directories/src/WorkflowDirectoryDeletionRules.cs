using System;
using System.Collections;
using System.Data;

namespace Selnotec.Workflow.Directories
{
	/// <summary>
	/// Decides per user, group or directory whether it may be deleted, must be archived because it
	/// has workflow history, or must be kept because a process participant still depends on it.
	/// </summary>
	public class WorkflowDirectoryDeletionRules : AbstractDirectoryDeletionRules, IDirectoryDeletionRules
	{
		private readonly DirectoriesManager myDirectoriesManager;

		public WorkflowDirectoryDeletionRules(DirectoriesManager myDirectoriesManager)
		{
			this.myDirectoriesManager = myDirectoriesManager;
		}

		/// <summary>
		/// A directory whose members are the whole membership of some participant cannot go;
		/// built-in directories and any directory that still has members are refused as well.
		/// </summary>
		public bool IsDirectoryDeletionAllowed(int directoryId)
		{
			bool rslt = true;

			int nbUsersInDirectory = myDirectoriesManager.CountDirectoryMembers(directoryId);

			if (nbUsersInDirectory > 0)
			{
				rslt = !IsDirectoryLastAssociationToParticipant(directoryId, nbUsersInDirectory);
			}

			// Assumes the directory exists; Rows[0] throws when GetDirectory returns no row for
			// this id.
			DataRow directory = myDirectoriesManager.GetDirectory(directoryId).Tables["DIRECTORIES"].Rows[0];
			rslt = rslt && (My.Data.DataAccess.GetStringFieldValue(directory, "BUILTIN", "N") == "N");
			// Members are counted again here, so a directory that still has any member is refused
			// even when no participant relies on it.
			rslt = rslt && (myDirectoriesManager.CountDirectoryMembers(directoryId) == 0);

			return rslt;
		}

		/// <summary>
		/// A group is refused only when some participant has no user or directory mapping and its
		/// group mappings add up to exactly this group's user count.
		/// </summary>
		public bool IsGroupDeletionAllowed(int groupId)
		{
			int nbUsersInGroup = myDirectoriesManager.CountGroupUsers(groupId);

			return (!IsGroupContainsLastUser(groupId, nbUsersInGroup));
		}

		/// <summary>
		/// A user who is not mapped to any participant, directly, through a group or through the
		/// directory, may always be deleted.
		/// </summary>
		public bool IsUserDeletionAllowed(int userId)
		{
			bool rslt = true;

			if (IsUserParticipant(userId))
			{
				rslt = (!IsUserRequired(userId));
			}
			return rslt;
		}

		/// <summary>
		/// Only Delete or None comes back here; directories are never archived.
		/// </summary>
		public DirectoryDeletionLevels GetDirectoryDeleteAction(int directoryId)
		{
			DirectoryDeletionLevels rslt = DirectoryDeletionLevels.None;

			if (IsDirectoryDeletionAllowed(directoryId))
			{
				rslt = DirectoryDeletionLevels.Delete;
			}
			return rslt;

		}

		public DirectoryDeletionLevels GetGroupDeleteAction(int groupId)
		{
			if (!IsGroupDeletionAllowed(groupId))
			{
				return DirectoryDeletionLevels.None;
			}
			else
			{
				return DirectoryDeletionLevels.Delete;
			}
		}

		/// <summary>
		/// Being still needed wins over history: a required participant member gets None. Otherwise
		/// past activity turns Delete into Archive so that workflow records keep their user.
		/// </summary>
		public DirectoryDeletionLevels GetUserDeleteAction(int userId)
		{
			DirectoryDeletionLevels rslt;

			if (IsUserParticipant(userId))
			{
				if (IsUserRequired(userId))
				{
					rslt = DirectoryDeletionLevels.None;
				}
				else
				{
					if (IsUserHasDoneSomething(userId))
					{
						rslt = DirectoryDeletionLevels.Archive;
					}
					else
					{
						rslt = DirectoryDeletionLevels.Delete;
					}

				}
			}
			else
			{
				rslt = IsUserHasDoneSomething(userId) ? DirectoryDeletionLevels.Archive : DirectoryDeletionLevels.Delete;
			}

			return rslt;
		}

		/// <summary>
		/// Verifies that the user is associated to any participant 
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsUserParticipant(int userId)
		{
			bool rslt;

			// Check if the user is assigned to any participant
			rslt = IsUserAssociatedToParticipant(userId);

			if (rslt)
				return true;

			// Check if the user belongs to any group assigned to participant
			rslt = IsUserAssociatedToGroup(userId);

			// are the participants assigned to groups in which the user belongs to ?
			if (!rslt)
			{
				// Not assign into any of them... check if the user's directory is assigned to any participant
				rslt = IsUserAssociatedToDirectory(userId);
			}
			return rslt;
		}

		/// <summary>
		/// In most cases, the rules verifications require the operation to be stopped
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsUserRequired(int userId)
		{
			// Verify that the user is the last left in any participant
			bool rslt = IsLastUserUsedInParticipant(userId);

			if (rslt)
				return true;

			// Verify if the user is the last coordinator left in a participant
			rslt = IsLastCoordinatorUsedInParticipant(userId);

			if (rslt)
				return true;

			// Verify that the user is the last one left in any group used in any participant
			rslt = IsLastUserOfGroupUsedInParticipant(userId);

			// If the user is not the last member of any group assigned to a participant, we need to check
			// if the user's directory has other users other than the current one
			if (!rslt)
			{
				// Verify that the user is the last used in its directory that is used in a participant
				rslt = IsLastUserOfDirectoryUsedInParticipant(userId);
			}
			return rslt;
		}

		/// <summary>
		/// Verify in multiple places to check if the user has done something of used in a transaction
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsUserHasDoneSomething(int userId)
		{
			Hashtable parameters = new Hashtable { { "@userId", userId } };

			// Verify if the user has associated one delegation
			if (IsUserDelegated(userId)) return true;

			string sqlQuery =
				"SELECT ID_PROCESS_INST " +
				"FROM WFPROCESS_INST " +
				"WHERE ID_USER_REQUESTER=@userId " +
					"OR ID_USER_REQUESTER_REAL=@userId " +
					"OR ID_USER_ABORTED=@userId";
			// ExecuteScalar reads only the first column of the first row, so a hit counts only
			// when that ID is above zero.
			if (My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) > 0) return true;

			sqlQuery =
				"SELECT ID_PROCESS_INST, ID_RELDATA " +
				"FROM WFPROCESS_INST_RELDATA " +
				"WHERE ID_USER_LOCK_BY=@userId";
			if (My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) > 0) return true;

			sqlQuery =
				"SELECT ID_PROCESS_INST, ID_ACTIVITY_INST " +
				"FROM WFACTIVITY_INST " +
				"WHERE ID_USER_REQUESTER=@userId " +
					"OR ID_USER_ASSIGNEE_REAL=@userId " +
					"OR ID_USER_ASSIGNEE=@userId " +
					"OR ID_USER_ASSIGNED_BY=@userId " +
					"OR ID_USER_ABORTED=@userId";
			if (My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) > 0) return true;

			sqlQuery =
				"SELECT ID_PROCESS_INST, ID_ACTIVITY_INST " +
				"FROM WFACTIVITY_INST_MAPTO " +
				"WHERE ID_USER=@userId";
			if (My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) > 0) return true;

			sqlQuery =
				"SELECT ID_PROCESS " +
				"FROM WFPROCESS " +
				"WHERE ID_USER_CREATION=@userId " +
					"OR ID_USER_UPDATE=@userId " +
					"OR ID_USER_UPDATE=@userId";
			if (My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) > 0) return true;

			sqlQuery =
				"SELECT ID_USER " +
				"FROM USERS_VIEWS " +
				"WHERE ID_USER=@userId" +
				" AND SHARED=N'Y'";
			if (My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) > 0) return true;

			return false;
		}

		/// <summary>
		/// Verifies that the given group contains the last user of the directory
		/// associated to the given participant.
		/// </summary>
		/// <param name="groupId"></param>
		/// <param name="nbUsersInGroup"></param>
		/// <returns></returns>
		private bool IsGroupContainsLastUser(int groupId, int nbUsersInGroup)
		{
			bool result = false;

			// Collect all processes associated to the given group
			IEnumerable processAssociatedToGroup = GetProcessAssociatedToGroup(groupId).Tables[0].Rows;
			foreach (DataRow processRow in processAssociatedToGroup)
			{
				// Get the process id
				int processId = Convert.ToInt32(processRow[0]);

				// Collect all participants associated to the given process
				IEnumerable participants = GetProcessParticipants(processId).Tables[0].Rows;
				foreach (DataRow participantRow in participants)
				{
					// Get the participant id
					int participantId = Convert.ToInt32(participantRow[0]);

					// Check to see if the participant is not associated to a user or a person accront an user directory 
					// and is involed in the designated group and that the group contains no other users.
					if (GetNumberOfUsersDirectoryInParticipant(participantId) == 0 && GetNumberOfUsersPersonsInParticipant(participantId) == 0
									&& GetNumberOfUsersGroupInParticipant(participantId) == nbUsersInGroup)
					{
						result = true;
						break;
					}
				}
				if (result) break;
			}

			return result;
		}

		/// <summary>
		/// Verifies that the directory is the last directory involved in all participants that are involved in any process
		/// </summary>
		/// <param name="directoryId"></param>
		/// <param name="nbUsersInDirectory"></param>
		/// <returns></returns>
		private bool IsDirectoryLastAssociationToParticipant(int directoryId, int nbUsersInDirectory)
		{
			bool result = false;

			// Collect all processes associated to the given directory
			IEnumerable processAssociatedToDirectory = GetProcessAssociatedToDirectory(directoryId).Tables[0].Rows;
			foreach (DataRow processRow in processAssociatedToDirectory)
			{
				// Get process id
				int processId = Convert.ToInt32(processRow[0]);

				// Collect all participants associated to the given process
				IEnumerable participants = GetProcessParticipants(processId).Tables[0].Rows;
				foreach (DataRow participantRow in participants)
				{
					// Get participant id
					int participantId = Convert.ToInt32(participantRow[0]);

					// Check to see if the participant is involed in the designated directory and that the directory
					// contains no other users, neither person nor group.
					if (GetNumberOfUsersDirectoryInParticipant(participantId) == nbUsersInDirectory
									&& GetNumberOfUsersPersonsInParticipant(participantId) == 0
									&& GetNumberOfUsersGroupInParticipant(participantId) == 0)
					{
						result = true;
						break;
					}
				}
				if (result) break;
			}

			return result;
		}

		/// <summary>
		/// Verifies that the designated user is the last one used in the participant's mapping
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsLastUserUsedInParticipant(int userId)
		{
			Hashtable parameters = new Hashtable();
			// The inner query returns one row per participant the user is mapped to, with that
			// participant's mapping count; ExecuteScalar reads only the first of those rows, so
			// the result is true only when that first participant has exactly one mapping (the
			// user).
			string sqlQuery =
				"SELECT PARTICIPANT_COUNT " +
				"FROM ( " +
					"   SELECT COUNT(P.ID_PARTICIPANT) PARTICIPANT_COUNT " +
					"   FROM WFPARTICIPANT_MAPTO PM, WFPARTICIPANT P " +
					"   WHERE PM.ID_PARTICIPANT = P.ID_PARTICIPANT " +
					"   AND PM.ID_PARTICIPANT IN " +
					"   ( " +
						"       SELECT ID_PARTICIPANT " +
						"       FROM WFPARTICIPANT_MAPTO " +
						"       WHERE ID_USER = @userId " +
					"   ) " +
					"   GROUP BY PM.ID_PARTICIPANT " +
				") T WHERE PARTICIPANT_COUNT = 1";

			parameters.Add("@userId", userId);

			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) != 0;
		}

		/// <summary>
		/// Verifies that the designated user is if the last coordinator defined for one participant
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsLastCoordinatorUsedInParticipant(int userId)
		{
			Hashtable parameters = new Hashtable();
			// Each row is a participant where the user is a coordinator, kept only when that
			// participant has exactly one coordinator; any such row makes the first value
			// non-zero.
			string sqlQuery =
				"SELECT COUNT(ID_PARTICIPANT) " +
				"FROM WFPARTICIPANT_MAPTO " +
				"WHERE COORDINATOR = 'Y' " +
				"AND ID_PARTICIPANT IN ( " +
				"\tSELECT ID_PARTICIPANT " +
				"\tFROM WFPARTICIPANT_MAPTO " +
				"\tWHERE COORDINATOR = 'Y' " +
				"\tAND ID_USER = @userId " +
				") GROUP BY ID_PARTICIPANT HAVING COUNT(ID_USER) = 1";

			parameters.Add("@userId", userId);

			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) != 0;
		}

		/// <summary>
		/// Verifies that the designated user is the last one used in the participant's group
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsLastUserOfGroupUsedInParticipant(int userId)
		{
			Hashtable parameters = new Hashtable();
			string sqlQuery =
				"SELECT COUNT(DISTINCT USERS_GROUPS.ID_USER) " +
				"FROM USERS_GROUPS, WFPARTICIPANT_MAPTO " +
				"WHERE USERS_GROUPS.ID_GROUP = WFPARTICIPANT_MAPTO.ID_GROUP " +
				"AND USERS_GROUPS.ID_GROUP IN ( " +
				"\tSELECT ID_GROUP " +
				"\tFROM USERS_GROUPS " +
				"\tWHERE ID_USER = @userId " +
				"\tGROUP BY ID_GROUP " +
				") GROUP BY USERS_GROUPS.ID_GROUP HAVING COUNT(DISTINCT USERS_GROUPS.ID_USER) = 1";

			parameters.Add("@userId", userId);

			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) != 0;
		}

		/// <summary>
		/// Verifies that the designated user is the last one used in the participant's directory
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsLastUserOfDirectoryUsedInParticipant(int userId)
		{
			Hashtable parameters = new Hashtable();

			// True only when the directory has exactly one active user and at least one
			// participant mapping. Several mappings of one directory still count that user once.
			string sqlQuery =
				"SELECT COUNT(DISTINCT USERS.ID_USER) " +
				"FROM USERS, WFPARTICIPANT_MAPTO " +
				"WHERE USERS.ID_DIRECTORY=(" +
				"SELECT ID_DIRECTORY " +
				"FROM USERS " +
				"WHERE USERS.ID_USER=@userId)" +
				" AND USERS.ARCHIVE='N' " +
				"AND WFPARTICIPANT_MAPTO.ID_DIRECTORY=USERS.ID_DIRECTORY";

			parameters.Add("@userId", userId);

			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) == 1;
		}

		/// <summary>
		/// Verifies that the user is associated with any participant
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsUserAssociatedToParticipant(int userId)
		{
			Hashtable parameters = new Hashtable();
			string sqlQuery = "SELECT WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
				"FROM WFPARTICIPANT_MAPTO WHERE MAPTO = 'USERS' AND ID_USER = @userId";

			parameters.Add("@userId", userId);

			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) != 0;
		}

		/// <summary>
		/// Verifies that the user belongs to any group assigned to participant
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsUserAssociatedToGroup(int userId)
		{
			Hashtable parameters = new Hashtable();
			string sqlQuery = "SELECT WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
				"FROM WFPARTICIPANT_MAPTO WHERE MAPTO = 'GROUPS' " +
				"AND ID_GROUP IN (SELECT ID_GROUP FROM USERS_GROUPS WHERE ID_USER = @userId)";

			parameters.Add("@userId", userId);

			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) != 0;
		}

		/// <summary>
		/// Verifies that the user's directory is associated to any participant
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsUserAssociatedToDirectory(int userId)
		{
			Hashtable parameters = new Hashtable();
			string sqlQuery = "SELECT WFPARTICIPANT_MAPTO.ID_PARTICIPANT " +
				"FROM WFPARTICIPANT_MAPTO WHERE MAPTO = 'DIRECTORY' " +
				"AND ID_DIRECTORY = (SELECT ID_DIRECTORY FROM USERS WHERE ID_USER = @userId)";

			parameters.Add("@userId", userId);

			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) != 0;
		}

		/// <summary>
		/// Verifies if the user has one current delegation
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		private bool IsUserDelegated(int userId)
		{
			// A delegation counts when it is open-ended, is active now (with or without an end
			// date), or starts in the future. The dates are formatted into the SQL text as UTC,
			// and only the user id is a parameter.
			string sqlQuery =
				"SELECT ID_USER_DELEGATE " +
				"FROM WFDELEGATE " +
				"WHERE (( " +
					"\tDATE_BEGIN IS NULL AND DATE_END IS NULL ) " +
				"OR ( " +
					"\tDATE_BEGIN <= " + myDirectoriesManager.InnerDataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) +
					" AND   (DATE_END IS NULL OR DATE_END >= " + myDirectoriesManager.InnerDataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) + ")" +
				" ) " +
				"OR ( " +
					"\tDATE_BEGIN >= " + myDirectoriesManager.InnerDataAccess.DbmsNativeSql.FormatDateTime(DateTime.UtcNow) +
				" )) " +
				"AND ID_USER_DELEGATE = @userId";

			Hashtable parameters = new Hashtable { { "@userId", userId } };

			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters)) != 0;
		}

		/// <summary>
		/// Gets the number of users associated to the participant with the indicated identifier
		/// </summary>
		/// <param name="participantId"></param>
		/// <returns></returns>
		private int GetNumberOfUsersPersonsInParticipant(int participantId)
		{
			Hashtable parameters = new Hashtable();
			string sqlQuery =
				"SELECT COUNT(ID_USER) " +
				"FROM WFPARTICIPANT_MAPTO " +
				"WHERE ID_PARTICIPANT = @participantId " +
					"AND MAPTO = 'USERS'";

			parameters.Add("@participantId", participantId);

			// COUNT never returns null, so zero means the participant has no direct user mapping.
			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters));
		}

		/// <summary>
		/// Gets the number of users that are involved within a certain directory for the given participant
		/// </summary>
		/// <param name="participantId"></param>
		/// <returns></returns>
		private int GetNumberOfUsersDirectoryInParticipant(int participantId)
		{
			Hashtable parameters = new Hashtable();
			// Counts every user row of each mapped directory, so a directory of 4 users mapped
			// once gives 4.
			string sqlQuery =
				"SELECT COUNT(U.ID_USER) " +
				"FROM WFPARTICIPANT_MAPTO PM, USERS U " +
				"WHERE PM.ID_DIRECTORY = U.ID_DIRECTORY " +
					"AND PM.ID_PARTICIPANT = @participantId " +
					"AND PM.MAPTO = 'DIRECTORY'";

			parameters.Add("@participantId", participantId);

			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters));
		}

		/// <summary>
		/// Gets the number of users belonging to a certain group which is associated to the participant with the 
		/// indicated identifier
		/// </summary>
		/// <param name="participantId"></param>
		/// <returns></returns>
		private int GetNumberOfUsersGroupInParticipant(int participantId)
		{
			Hashtable parameters = new Hashtable();

			string sqlQuery =
				"SELECT COUNT(UG.ID_USER) " +
				"FROM WFPARTICIPANT_MAPTO PM, USERS_GROUPS UG " +
				"WHERE PM.ID_GROUP = UG.ID_GROUP " +
					"AND PM.ID_PARTICIPANT = @participantId " +
					"AND PM.MAPTO = 'GROUPS'";

			parameters.Add("@participantId", participantId);

			return My.Data.DataAccess.GetInt32FieldValue(myDirectoriesManager.InnerDataAccess.ExecuteScalar(sqlQuery, parameters));
		}

		/// <summary>
		/// Gets all processes associated to the given group
		/// </summary>
		/// <param name="groupId"></param>
		/// <returns></returns>
		private DataSet GetProcessAssociatedToGroup(int groupId)
		{
			Hashtable parameters = new Hashtable();

			string sqlQuery =
				"SELECT PP.ID_PROCESS " +
				"FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM " +
				"WHERE PP.ID_PARTICIPANT = PM.ID_PARTICIPANT " +
					"AND PM.ID_GROUP = @groupId";

			parameters.Add("@groupId", groupId);

			return myDirectoriesManager.InnerDataAccess.ExecuteQuery(sqlQuery, parameters, "ASSOCIATED_PROCESS");
		}

		/// <summary>
		/// Gets all processes associated to the given directory
		/// </summary>
		/// <param name="directoryId"></param>
		/// <returns></returns>
		private DataSet GetProcessAssociatedToDirectory(int directoryId)
		{
			Hashtable parameters = new Hashtable();

			string sqlQuery =
				"SELECT PP.ID_PROCESS " +
				"FROM WFPROCESS_PARTICIPANT PP, WFPARTICIPANT_MAPTO PM " +
				"WHERE PP.ID_PARTICIPANT = PM.ID_PARTICIPANT " +
					"AND PM.ID_DIRECTORY = @directoryId";

			parameters.Add("@directoryId", directoryId);

			return myDirectoriesManager.InnerDataAccess.ExecuteQuery(sqlQuery, parameters, "ASSOCIATED_PROCESS");
		}

		/// <summary>
		/// Retrieves all process'es participants ID
		/// </summary>
		/// <param name="processId"></param>
		/// <returns></returns>
		private DataSet GetProcessParticipants(int processId)
		{
			Hashtable parameters = new Hashtable();

			string sqlQuery =
				"SELECT ID_PARTICIPANT " +
				"FROM WFPROCESS_PARTICIPANT " +
				"WHERE ID_PROCESS = @processId";

			parameters.Add("@processId", processId);

			return myDirectoriesManager.InnerDataAccess.ExecuteQuery(sqlQuery, parameters, "PROCESS_PARTICIPANTS");
		}
	}
}
