namespace Selnotec.My.Data
{
    /// <summary>
    /// One condition of a query filter: a named value compared to a column with an operator.
    /// </summary>
    public class FilterCriteria
    {
        #region Constructors
        public FilterCriteria(string name) : this(name, null, name, ComparisonOperators.Equals)
        {
        }

        public FilterCriteria(string name, object value) : this(name, value, name, ComparisonOperators.Equals)
        {
        }

        public FilterCriteria(string name, object value, ComparisonOperators comparisonOperator) : this(name, value, name, comparisonOperator)
        {
        }

        public FilterCriteria(string name, object value, string sqlField) : this(name, value, sqlField, ComparisonOperators.Equals)
        {
        }

        public FilterCriteria(string name, object value, string sqlField, ComparisonOperators comparisonOperator)
        {
            this.Name = name;
            this.Value = value;
            this.SqlField = sqlField;
            this.ComparisonOperator = comparisonOperator;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The criterion name; the built SQL parameter is @FILTER_ followed by it.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The compared value: a single value, an array or list for IN, two values for BETWEEN,
        /// the other column for RelatesTo, a sub-query for EXISTS.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// The column or SQL expression the value is compared with; the name by default.
        /// </summary>
        public string SqlField { get; set; }

        public ComparisonOperators ComparisonOperator { get; set; }

        /// <summary>
        /// False for the operators that take no value (IS NULL, IS NOT NULL); a criterion that
        /// needs a value and has none is left out of the filter.
        /// </summary>
        public bool IsValueRequired
        {
            get { return this.ComparisonOperator != ComparisonOperators.IsNull && this.ComparisonOperator != ComparisonOperators.IsNotNull; }
        }

        /// <summary>
        /// False where the value is SQL text put in as it is: a column (RelatesTo), a sub-query
        /// (Exists), a pre-joined IN list, or no value at all.
        /// </summary>
        public bool IsValueParametered
        {
            get
            {
                switch (this.ComparisonOperator)
                {
                    case ComparisonOperators.RelatesTo:
                    case ComparisonOperators.Exists:
                    case ComparisonOperators.IsNull:
                    case ComparisonOperators.IsNotNull:
                        return false;
                    case ComparisonOperators.In:
                    case ComparisonOperators.NotIn:
                        return !(this.Value is string);
                    default:
                        return true;
                }
            }
        }
        #endregion
    }
}
