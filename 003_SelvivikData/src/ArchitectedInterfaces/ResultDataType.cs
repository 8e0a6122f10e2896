namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// What a test case fetches from a report or page and how its result is kept.
    /// </summary>
    public enum ResultDataType
    {
        None,
        Default,
        Data,
        Summary,
        Detailed,
        Full,
        Raw,
        ProcessedData,
        Aggregate,
        Image,
        Both,
        Error,
        Sheets,
        Crosstab,
        LISTVIEW,
        RECORD_COUNT,
        DatasetSorting,
        ListOfColumns,
        ListOfColumnsGroupedBy,
        SQLViews,
        SQLViewsWithFetchTree,
        LoadTestRawData,
        Store_In_CSV,
        DB_Table,
        DB_Table_With_Web_Page,
        SummaryData,
        FullData
    }
}
