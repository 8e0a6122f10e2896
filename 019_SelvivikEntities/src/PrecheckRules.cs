namespace Selvivik.Entities
{
    /// <summary>
    /// The kinds of pre-check rule, by the element name a rule is kept under in the rules file;
    /// the InWhere kinds are conditions of the rows a rule applies to.
    /// </summary>
    public static class PrecheckRules
    {
        public const string ValueComparision = "ValueComparision";
        public const string LengthComparision = "LengthComparision";
        public const string CompareTo = "CompareTo";
        public const string PlSqlExpression = "PlSqlExpression";
        public const string Unique = "Unique";
        public const string ValueComparisionInWhere = "ValueComparisionInWhere";
        public const string LengthComparisionInWhere = "LengthComparisionInWhere";
        public const string CompareToInWhere = "CompareToInWhere";
        public const string PlSqlExpressionInWhere = "PlSqlExpressionInWhere";
    }
}
