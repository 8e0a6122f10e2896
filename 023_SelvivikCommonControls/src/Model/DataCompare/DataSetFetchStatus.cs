namespace Selvivik.CommonControls.Model.DataCompare
{
    /// <summary>
    /// How fetching a test case's source pages data ended.
    /// </summary>
    public enum DataSetFetchStatus
    {
        NotStarted,
        Success,
        NoData,
        ObjectError,
        Failure
    }
}
