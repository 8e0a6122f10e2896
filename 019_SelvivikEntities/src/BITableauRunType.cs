/*
 * Lists fourteen run kinds numbered 0 to 13 by position; Metrics is 0 and the default.
 */
namespace Selvivik.Entities
{
    public enum BITableauRunType
    {
        Metrics,
        InitialRequest,
        TabChange,
        Instance_new,
        Instance_New_Sheet,
        Instance_bootstrap,
        both,
        PDFData,
        Offline_Data,
        Excel,
        Tableau_API,
        VIZ,
        View,
        Views
    }
}
