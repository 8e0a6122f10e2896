namespace Selvivik.Common.Constants
{
    /// <summary>
    /// Keys of the data-compare plan: CUID is the key under which the report URL parsers return a
    /// SAP BusinessObjects document's CUID.
    /// </summary>
    public static class DataCompareConstants
    {
        public const string CUID = "SAP_ITEM_CUID";
    }
}
