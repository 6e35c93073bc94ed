namespace Selnotec.Directories
{
    /// <summary>
    /// Handlers are created by DirectoryDeletionRulesFactory, which returns the base rules when no
    /// type name is configured and otherwise requires an AbstractDirectoryDeletionRules subclass.
    /// The Is...Allowed methods answer whether removal may go ahead at all, while the
    /// Get...DeleteAction methods choose how the entity is removed: Delete, Archive, Disable, or
    /// None to leave it unchanged. Delete has the value 0, so a default DirectoryDeletionLevels
    /// field means Delete.
    /// </summary>
    public interface IDirectoryDeletionRules
    {
        /// <summary>
        /// Method to verify if a user has validations to able to delete.
        /// </summary>
        /// <param name="userId">User Id.</param>
        /// <returns>Returns a flag to indicated if the user can be deleted.</returns>
        bool IsUserDeletionAllowed(int userId);
        /// <summary>
        /// Method to verify if a <see cref="DirectoryGroup"/> has validations to able to delete.
        /// </summary>
        /// <param name="groupId">Group Id.</param>
        /// <returns>Returns a flag to indicated if the directory group can be deleted.</returns>
        bool IsGroupDeletionAllowed(int groupId);
        /// <summary>
        /// Method to verify if a <see cref="Directory"/> has validations to able to delete.
        /// </summary>
        /// <param name="directoryId">Directory Id.</param>
        /// <returns>Returns a flag to indicated if the directory can be deleted.</returns>
        bool IsDirectoryDeletionAllowed(int directoryId);
        /// <summary>
        /// Method to verify if a <see cref="DirectoryUser"/> should be Deleted, Archived or Disabled depending
        /// on entities relationship.
        /// </summary>
        /// <param name="userId">User Id.</param>
        /// <returns>Returns the <see cref="DirectoryDeletionLevels"/> to remove or archive the user.</returns>
        DirectoryDeletionLevels GetUserDeleteAction(int userId);
        /// <summary>
        /// Method to verify if a <see cref="DirectoryGroup"/> should be Deleted, Archived or Disabled depending
        /// on entities relationship.
        /// </summary>
        /// <param name="groupId">Group Id.</param>
        /// <returns>Returns the <see cref="DirectoryDeletionLevels"/> to remove or archive the directory.</returns>
        DirectoryDeletionLevels GetGroupDeleteAction(int groupId);
        /// <summary>
        /// Method to verify if a <see cref="Directory"/> should be Deleted, Archived or Disabled depending
        /// on entities relationship.
        /// </summary>
        /// <param name="directoryId">Directory Id.</param>
        /// <returns>Returns the <see cref="DirectoryDeletionLevels"/> to remove or archive the directory.</returns>
        DirectoryDeletionLevels GetDirectoryDeleteAction(int directoryId);
    }
}
