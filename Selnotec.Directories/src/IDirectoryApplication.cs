namespace Selnotec.Directories
{
    /// <summary>
    /// Abstraction to implement a contract defining to generate custom
    /// Directory Applications.
    /// </summary>
    public interface IDirectoryApplication
    {
        /// <summary>
        /// This method is executed right before the user is replaced.
        /// Basically, allows to manipulate any application behaviour
        /// related to the directory user.
        /// </summary>
        /// <param name="idUserToReplace">Integer value of the User to be replaced.</param>
        /// <param name="idUserReplaced">Integer value of the User affected by the replacement.</param>
        /// <param name="idCurrentUser">Integer value of the current user.</param>
        void Replace(int idUserToReplace, int idUserReplaced, int idCurrentUser);
    }
}
