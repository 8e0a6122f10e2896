namespace Selvivik.Common
{
    /// <summary>
    /// The MicroStrategy interface a report is exported through (the MicroStrategyApiForExport
    /// setting).
    /// </summary>
    public enum MicroApi
    {
        API,
        REST,
        MicroStrategyRestApi,
        ReportService,
        API_VisualInsight,
        TaskApi,
        V1
    }
}
