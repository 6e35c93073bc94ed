namespace Selnotec.My.Data
{
    /// <summary>
    /// The supported database management systems.
    /// </summary>
    public enum Dbms : long
    {
        /// <summary>
        /// Values are implicit from zero, so reordering changes stored or compared numbers.
        /// </summary>
        SqlServer,
        SQLServer = SqlServer,
        Oracle,
        MsAccess,
        Access = MsAccess
    }
}
