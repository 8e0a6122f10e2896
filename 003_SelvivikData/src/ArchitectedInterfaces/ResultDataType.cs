namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// What a task or compare keeps of a result. Default is the zero value, which an unset field holds. The
    /// members are the kinds the callers name; each spelling the callers use is a member of its own.
    /// </summary>
    public enum ResultDataType
    {
        Default,
        None,
        NONE,
        Data,
        Summary,
        SummaryData,
        summarydata,
        Full,
        fulldata,
        Detailed,
        Raw,
        ProcessedData,
        Aggregate,
        Both,
        Image,
        Crosstab,
        Sheets,
        LISTVIEW,
        ListOfColumns,
        ListOfColumnsGroupedBy,
        DatasetSorting,
        RECORD_COUNT,
        SQLViews,
        SQLViewsWithFetchTree,
        LoadTestRawData,
        DB_Table,
        Store_In_CSV,
        DB_Table_With_Web_Page,
        Error
    }
}
