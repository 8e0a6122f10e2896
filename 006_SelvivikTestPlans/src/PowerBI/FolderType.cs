namespace Selvivik.CommonControls.PowerBI
{
    /// <summary>
    /// Working folders of the Power BI test plan; the member name is the folder name.
    /// </summary>
    public enum FolderType
    {
        Rundata
    }
}
