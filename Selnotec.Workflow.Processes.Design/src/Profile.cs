namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// USERS_PROFILE.ID_PROFILE values.
    /// </summary>
    public enum Profile
    {
        Administrator = 1
    }
}
