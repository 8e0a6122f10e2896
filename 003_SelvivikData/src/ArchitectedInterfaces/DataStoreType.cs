namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// The kind of item kept in the data store.
    /// </summary>
    public enum DataStoreType
    {
        Data,
        Image,
        File,
        Database,
        Parameters,
        meta,
        BI,
        BiObject,
        TestCase
    }
}
