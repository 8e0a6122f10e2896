/*
 * Enum of three kinds: Folder 0, Dashboard 1, Report 2.
 */
namespace Selvivik.Data
{
    public enum CognosDocumentType
    {
        Folder,
        Dashboard,
        Report
    }
}
