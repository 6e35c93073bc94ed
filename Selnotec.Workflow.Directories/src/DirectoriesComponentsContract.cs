namespace Selnotec.Workflow.Directories
{
	public interface IDirectoryApplication
	{
		/// <summary>
		/// The parameters are the user being replaced, the successor and the user performing the
		/// change, in that order.
		/// </summary>
		void Replace(int idUserToReplace, int idUserReplaced, int idCurrentUser);
	}

	/// <summary>
	/// Actions which can be performed on Directories core components
	/// </summary>
	public enum DirectoryDeletionLevels
	{
		Delete,
		Archive,
		Disable,
		None
	}

	public interface IDirectoryDeletionRules
	{
		/// <summary>
		/// Test to see if the specified user can be deleted.
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		bool IsUserDeletionAllowed(int userId);


		/// <summary>
		/// Test to see if the specified group can be deleted.
		/// </summary>
		/// <param name="groupId"></param>
		/// <returns></returns>
		bool IsGroupDeletionAllowed(int groupId);


		/// <summary>
		/// Test to see if the specified ldapDirectory can be deleted.
		/// </summary>
		/// <param name="directoryId"></param>
		/// <returns></returns>
		bool IsDirectoryDeletionAllowed(int directoryId);


		DirectoryDeletionLevels GetUserDeleteAction(int userId);
		DirectoryDeletionLevels GetGroupDeleteAction(int groupId);
		DirectoryDeletionLevels GetDirectoryDeleteAction(int directoryId);

	}
}
