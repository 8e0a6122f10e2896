namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// An object of a BI server (a sheet, workbook, site, project …) a test case or task runs on.
    /// </summary>
    public partial interface IBIObject
    {
        string Name { get; }
        string Path { get; }
        byte[] Icon { get; }
        string Tag { get; set; }
        IBIObject Clone();
    }
}
