namespace Selnotec.My.Collections
{
    /// <summary>
    /// Defines the sort order used to initialize a sorted keyed list.
    /// </summary>
    public enum KeyedListSortOrder
    {
        /// <summary>
        /// Sort by keys in ascending order.
        /// </summary>
        KeyAscending,
        Ascending = KeyAscending,

        /// <summary>
        /// Sort by keys in descending order.
        /// </summary>
        KeyDescending,
        Descending = KeyDescending,

        /// <summary>
        /// Sort by values in ascending order.
        /// </summary>
        ValueAscending,
        ByValue = ValueAscending,
        ByValues = ValueAscending,
        Value = ValueAscending,
        ByStoredValue = ValueAscending,
        Text_Asc = ValueAscending,

        /// <summary>
        /// Sort by values in descending order.
        /// </summary>
        ValueDescending,

        /// <summary>
        /// The default order, by keys ascending (LdapConnector.GetLdapAttributes).
        /// </summary>
        None = KeyAscending
    }
}
