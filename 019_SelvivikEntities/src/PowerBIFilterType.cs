/*
 * Lists filter and check kinds numbered 0 to 12 by position; ADVANCED is the 0 default, and
 * UNKNOWN is 2.
 */
namespace Selvivik.Entities
{
    public enum PowerBIFilterType
    {
        ADVANCED,
        BASIC,
        UNKNOWN,
        INCLUDEEXCLUDE,
        RELATIVEDATE,
        TOPN,
        TUPLE,
        RELATIVETIME,
        CompareCSV,
        ExportToPDF,
        ExportToPPT,
        ValidatePageTitles,
        ValidateVisualTitles
    }
}
