/*
 * Enum of twelve values. None is 0, so it is the default for an unset field.
 */
namespace Selvivik.Data
{
    public enum ResponseData
    {
        None,
        summary,
        fulldata,
        marks,
        sheetslist,
        sheetswithdata,
        apiResponse,
        foreachRowAdHoc,
        Headers,
        Steps,
        ColumnIndex,
        Get
    }
}
