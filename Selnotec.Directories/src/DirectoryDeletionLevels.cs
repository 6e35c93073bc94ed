namespace Selnotec.Directories
{
    /// <summary>
    /// Enumerator which indicates the deletion level for a Directory Entity.
    /// </summary>
    public enum DirectoryDeletionLevels
    {
        /// <summary>
        /// Indicates if need to Delete the Directory Entity.
        /// </summary>
        Delete = 0,
        /// <summary>
        /// Indicates if the Directory Entity should be Archived.
        /// </summary>
        Archive,
        /// <summary>
        /// Indicates if the Directory Entity should be Disabled.
        /// </summary>
        Disable,
        /// <summary>
        /// Indicates that the Directory Entity should not be modified or deleted.
        /// </summary>
        None
    }
}
