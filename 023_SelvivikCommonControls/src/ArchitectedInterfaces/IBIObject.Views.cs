namespace Selvivik.ArchitectedInterfaces
{
    public partial interface IBIObject
    {
        /// <summary>The object's own name as the BI server knows it (for a Tableau sheet, the part of its path after "/sheets/").</summary>
        string GetActualName();
    }
}
