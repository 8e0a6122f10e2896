/*
 * Lists report kinds 0 to 7 by position, with NewReport as the default.
 */
namespace Selvivik.Entities
{
    public enum ReportType
    {
        NewReport,
        NewReportWithQuery,
        SavedReport,
        Informational,
        Scorecard,
        Tableau,
        SOURCE_REPORT,
        TARGET_REPORT
    }
}
