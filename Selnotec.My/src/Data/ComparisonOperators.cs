/*
 * Maps query comparison operators to text fragments: each member carries an EnumLiteral string
 * with a {0} placeholder, and Between also has {1}. Many names are aliases assigned to a primary
 * member, so they share its number and are equal as values. The enum holds sixteen distinct
 * values, from Equals at 0 to Exists at 15. Each primary member takes an implicit value one above
 * the member before it, so inserting one in the middle shifts every later value.
 */
namespace Selnotec.My.Data
{
    /// <summary>
    /// The available comparison operators.
    /// </summary>
    public enum ComparisonOperators
    {
        /// <summary>
        /// Equals and its aliases through Combined all share value 0. Because several names share
        /// that value, Enum.ToString may return any one of them, so code should compare values, not
        /// names.
        /// </summary>
        [Enums.EnumLiteral("={0}")]
        Equals,
        [Enums.EnumLiteral("={0}")]
        Equal = Equals,
        [Enums.EnumLiteral("={0}")]
        EqualTo = Equals,
        [Enums.EnumLiteral("={0}")]
        Eq = Equals,
        [Enums.EnumLiteral("={0}")]
        EqualsTo = Equals,
        [Enums.EnumLiteral("={0}")]
        Equalto = Equals,
        [Enums.EnumLiteral("={0}")]
        EQUAL = Equals,
        [Enums.EnumLiteral("={0}")]
        isEqual = Equals,
        [Enums.EnumLiteral("={0}")]
        Equality = Equals,
        [Enums.EnumLiteral("={0}")]
        EQ = Equals,
        [Enums.EnumLiteral("={0}")]
        Combined = Equals,
        /// <summary>
        /// DoesNotEqual gets value 1 because Combined, the member just before it, equals 0; all its
        /// aliases carry the same literal.
        /// </summary>
        [Enums.EnumLiteral("<>{0}")]
        DoesNotEqual,
        [Enums.EnumLiteral("<>{0}")]
        NotEqual = DoesNotEqual,
        [Enums.EnumLiteral("<>{0}")]
        NotEquals = DoesNotEqual,
        [Enums.EnumLiteral("<>{0}")]
        Different = DoesNotEqual,
        [Enums.EnumLiteral("<>{0}")]
        Difference = DoesNotEqual,
        [Enums.EnumLiteral("<>{0}")]
        Unequal = DoesNotEqual,
        [Enums.EnumLiteral("<>{0}")]
        NotEqualto = DoesNotEqual,
        [Enums.EnumLiteral("<>{0}")]
        Exclude = DoesNotEqual,
        [Enums.EnumLiteral(">{0}")]
        GreaterThan,
        [Enums.EnumLiteral(">={0}")]
        GreaterThanOrEquals,
        [Enums.EnumLiteral(">={0}")]
        GreaterThanOrEqual = GreaterThanOrEquals,
        [Enums.EnumLiteral(">={0}")]
        GreaterOrEqual = GreaterThanOrEquals,
        [Enums.EnumLiteral(">={0}")]
        GreaterEqual = GreaterThanOrEquals,
        [Enums.EnumLiteral(">={0}")]
        Greater_Equal = GreaterThanOrEquals,
        [Enums.EnumLiteral("<{0}")]
        LowerThan,
        [Enums.EnumLiteral("<{0}")]
        Less = LowerThan,
        [Enums.EnumLiteral("<{0}")]
        LessThan = LowerThan,
        [Enums.EnumLiteral("<{0}")]
        Lower = LowerThan,
        [Enums.EnumLiteral("<{0}")]
        Lesser = LowerThan,
        [Enums.EnumLiteral("<{0}")]
        LT = LowerThan,
        [Enums.EnumLiteral("<={0}")]
        LowerThanOrEquals,
        [Enums.EnumLiteral("<={0}")]
        LessThanOrEqual = LowerThanOrEquals,
        [Enums.EnumLiteral("<={0}")]
        LessEqual = LowerThanOrEquals,
        /// <summary>
        /// Contains, BeginsWith and EndsWith have the same LIKE literal but the values 6, 7 and 8,
        /// so the literal alone cannot tell them apart; anything that must separate them has to use
        /// the enum value, not this text.
        /// </summary>
        [Enums.EnumLiteral(" LIKE {0}")]
        Contains,
        [Enums.EnumLiteral(" LIKE {0}")]
        Like = Contains,
        [Enums.EnumLiteral(" LIKE {0}")]
        LIKE = Contains,
        [Enums.EnumLiteral(" LIKE {0}")]
        Cont = Contains,
        [Enums.EnumLiteral(" LIKE {0}")]
        Contain = Contains,
        [Enums.EnumLiteral(" LIKE {0}")]
        contains = Contains,
        [Enums.EnumLiteral(" LIKE {0}")]
        CONTAINS_USING_UPPERCASE = Contains,
        [Enums.EnumLiteral(" LIKE {0}")]
        Like_Contains = Contains,
        [Enums.EnumLiteral(" LIKE {0}")]
        BeginsWith,
        [Enums.EnumLiteral(" LIKE {0}")]
        StartsWith = BeginsWith,
        [Enums.EnumLiteral(" LIKE {0}")]
        Begin = BeginsWith,
        [Enums.EnumLiteral(" LIKE {0}")]
        Like_Starts = BeginsWith,
        [Enums.EnumLiteral(" LIKE {0}")]
        EndsWith,
        [Enums.EnumLiteral(" LIKE {0}")]
        Like_Ends = EndsWith,
        /// <summary>
        /// Here the placeholder comes before the keyword, unlike the operators that begin with
        /// their symbol or keyword.
        /// </summary>
        [Enums.EnumLiteral("{0} IS NULL")]
        IsNull,
        [Enums.EnumLiteral("{0} IS NOT NULL")]
        IsNotNull,
        [Enums.EnumLiteral("{0} IS NOT NULL")]
        NotNull = IsNotNull,
        [Enums.EnumLiteral(" IN ({0})")]
        In,
        [Enums.EnumLiteral(" IN ({0})")]
        IN = In,
        [Enums.EnumLiteral(" IN ({0})")]
        belongsTo = In,
        [Enums.EnumLiteral(" IN ({0})")]
        InValueList = In,
        [Enums.EnumLiteral(" IN ({0})")]
        EqualOrInList = In,
        [Enums.EnumLiteral(" IN ({0})")]
        StringInList = In,
        [Enums.EnumLiteral(" IN ({0})")]
        EqualAny = In,
        [Enums.EnumLiteral(" IN ({0})")]
        SubQuery = In,
        [Enums.EnumLiteral(" IN ({0})")]
        GreaterThanStrict = In,
        [Enums.EnumLiteral(" IN ({0})")]
        NotLike = In,
        [Enums.EnumLiteral(" NOT IN ({0})")]
        NotIn,
        [Enums.EnumLiteral(" NOT IN ({0})")]
        NotInList = NotIn,
        [Enums.EnumLiteral(" NOT IN ({0})")]
        NOT_IN = NotIn,
        /// <summary>
        /// This is the only literal with two placeholders: with {0} as 1 and {1} as 5 it reads "
        /// BETWEEN 1 AND 5".
        /// </summary>
        [Enums.EnumLiteral(" BETWEEN {0} AND {1}")]
        Between,
        [Enums.EnumLiteral(" BETWEEN {0} AND {1}")]
        Bewteen = Between,
        /// <summary>
        /// RelatesTo, value 14, has the same literal as Equals but a different value, so the two
        /// can be told apart only by value.
        /// </summary>
        [Enums.EnumLiteral("={0}")]
        RelatesTo,
        [Enums.EnumLiteral("={0}")]
        CompareFields = RelatesTo,
        [Enums.EnumLiteral("={0}")]
        SqlJoin = RelatesTo,
        [Enums.EnumLiteral(" EXISTS ({0})")]
        Exists,
        [Enums.EnumLiteral(" EXISTS ({0})")]
        SQLEXISTS_PROCESS_DATA = Exists
    }
}
