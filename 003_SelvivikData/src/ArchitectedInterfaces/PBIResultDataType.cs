namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// What is taken from a Power BI visual or page. Default is the zero value.
    /// </summary>
    public enum PBIResultDataType
    {
        Default,
        Data,
        Values,
        Rows,
        Dataset,
        Single_CellValue,
        LISTVIEW,
        Snapshot,
        Capture,
        Source,
        Hide
    }
}
