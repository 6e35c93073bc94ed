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

        /// <summary>
        /// Sort by keys in descending order.
        /// </summary>
        KeyDescending,

        /// <summary>
        /// Sort by values in ascending order.
        /// </summary>
        ValueAscending,

        /// <summary>
        /// Sort by values in descending order.
        /// </summary>
        ValueDescending
    }
}
