namespace Selnotec.My.Data
{
    /// <summary>
    /// The available comparison operators.
    /// </summary>
    public enum ComparisonOperators
    {
        /// <summary>
        /// Each literal is a SQL fragment, with {0} standing for the value or operand put in.
        /// </summary>
        [Enums.EnumLiteral("={0}")]
        Equals,
        [Enums.EnumLiteral("<>{0}")]
        DoesNotEqual,
        [Enums.EnumLiteral(">{0}")]
        GreaterThan,
        [Enums.EnumLiteral(">={0}")]
        GreaterThanOrEquals,
        [Enums.EnumLiteral("<{0}")]
        LowerThan,
        [Enums.EnumLiteral("<={0}")]
        LowerThanOrEquals,
        /// <summary>
        /// Contains, BeginsWith and EndsWith share one literal; the wildcard placement must be
        /// added to the value itself.
        /// </summary>
        [Enums.EnumLiteral(" LIKE {0}")]
        Contains,
        [Enums.EnumLiteral(" LIKE {0}")]
        BeginsWith,
        [Enums.EnumLiteral(" LIKE {0}")]
        EndsWith,
        /// <summary>
        /// Here {0} is the operand before the keyword, not a value after an operator.
        /// </summary>
        [Enums.EnumLiteral("{0} IS NULL")]
        IsNull,
        [Enums.EnumLiteral("{0} IS NOT NULL")]
        IsNotNull,
        [Enums.EnumLiteral(" IN ({0})")]
        In,
        [Enums.EnumLiteral(" NOT IN ({0})")]
        NotIn,
        /// <summary>
        /// The only operator that takes two arguments.
        /// </summary>
        [Enums.EnumLiteral(" BETWEEN {0} AND {1}")]
        Between,
        [Enums.EnumLiteral("={0}")]
        RelatesTo,
        [Enums.EnumLiteral(" EXISTS ({0})")]
        Exists
    }
}
