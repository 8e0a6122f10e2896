namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// Where a job keeps what it fetched.
    /// </summary>
    public enum DataStoreType
    {
        Data,
        Database,
        File,
        Image,
        BI,
        BiObject,
        Parameters,
        TestCase,
        meta
    }
}
