namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// What a Power BI test case fetches from a visual.
    /// </summary>
    public enum PBIResultDataType
    {
        Default,
        Data,
        Dataset,
        Rows,
        Values,
        Single_CellValue,
        Snapshot,
        Capture,
        Source,
        LISTVIEW,
        Hide
    }
}
