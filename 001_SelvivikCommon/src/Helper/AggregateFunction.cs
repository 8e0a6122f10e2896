namespace Selvivik.Common.Helper
{
    /// <summary>
    /// The aggregate functions of DataTable.Compute; the member's name is written into the expression.
    /// </summary>
    public enum AggregateFunction
    {
        Sum,
        Avg,
        Min,
        Max,
        Count
    }
}
