/*
 * Decides whether users, groups and directories may be deleted, and at what level. Users are never
 * deletable and groups always are. A directory qualifies only if its BUILTIN field reads "N" and
 * it has no members, both read through the DirectoriesManager supplied at construction. Every
 * delete-action query returns Delete.
 */
using Selnotec.My.Data;

namespace Selnotec.Workflow.Directories
{
	public class BaseDirectoryDeletionRules : AbstractDirectoryDeletionRules, IDirectoryDeletionRules
	{
		private readonly DirectoriesManager myDirectoriesManager;

		public BaseDirectoryDeletionRules(DirectoriesManager myDirectoriesManager)
		{
			this.myDirectoriesManager = myDirectoriesManager;
		}

		public bool IsUserDeletionAllowed(int userId)
		{
			return false;
		}

		public bool IsGroupDeletionAllowed(int groupId)
		{
			return true;
		}

		public bool IsDirectoryDeletionAllowed(int directoryId)
		{
			// Any BUILTIN value other than "N" blocks deletion.
			if (DataAccess.GetStringFieldValue(myDirectoriesManager.GetDirectory(directoryId).Tables["DIRECTORIES"].Rows[0], "BUILTIN", "N") != "N")
			{
				return false;
			}
			// Reached only when BUILTIN is "N"; any member count other than zero blocks deletion.
			if (myDirectoriesManager.CountDirectoryMembers(directoryId) != 0)
			{
				return false;
			}
			return true;
		}

		public DirectoryDeletionLevels GetUserDeleteAction(int userId)
		{
			return DirectoryDeletionLevels.Delete;
		}

		public DirectoryDeletionLevels GetGroupDeleteAction(int groupId)
		{
			return DirectoryDeletionLevels.Delete;
		}

		public DirectoryDeletionLevels GetDirectoryDeleteAction(int directoryId)
		{
			return DirectoryDeletionLevels.Delete;
		}
	}
}
