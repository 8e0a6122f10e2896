namespace Selvivik.Entities
{
    /// <summary>
    /// A Power BI basic filter: the target's values, in or not in a list.
    /// </summary>
    public class BasicFilter : PowerBIFilter
    {
        public BasicFilterOperators Operator { get; set; }
    }

    /// <summary>
    /// A Power BI advanced filter: conditions joined by And or Or. conditionString is the
    /// conditions' JSON objects, comma separated, without the outer brackets.
    /// </summary>
    public class AdvancedFilter : PowerBIFilter
    {
        public AdvancedFilterLogicalOperators LogicalOperator { get; set; }

        public string conditionString { get; set; }
    }

    /// <summary>
    /// A Power BI top-N filter: the first or last ItemCount items ordered by a measure.
    /// </summary>
    public class TopNFilter : PowerBIFilter
    {
        private TopNOrderBy _orderby;

        public TopNFilterOperators Operator { get; set; }

        public int ItemCount { get; set; }

        public TopNOrderBy Orderby
        {
            get { return _orderby ?? (_orderby = new TopNOrderBy()); }
            set { _orderby = value; }
        }
    }

    /// <summary>
    /// The measure, and its table, a top-N filter orders by.
    /// </summary>
    public class TopNOrderBy
    {
        public string Table { get; set; }

        public string Measure { get; set; }
    }

    /// <summary>
    /// A Power BI relative date filter: the last, this or next TimeUnitsCount units, today
    /// included or not.
    /// </summary>
    public class RelativeDateFilter : PowerBIFilter
    {
        public RelativeDateOperators Operator { get; set; }

        public RelativeDateFilterTimeUnit TimeUnitType { get; set; }

        public int TimeUnitsCount { get; set; }

        public bool IncludeToday { get; set; }
    }

    /// <summary>
    /// A Power BI relative time filter: the last, this or next TimeUnitsCount minutes or hours.
    /// </summary>
    public class RelativeTimeFilter : PowerBIFilter
    {
        public RelativeDateOperators Operator { get; set; }

        public RelativeDateFilterTimeUnit TimeUnitType { get; set; }

        public int TimeUnitsCount { get; set; }
    }
}
