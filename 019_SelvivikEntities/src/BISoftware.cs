using System.ComponentModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// OBIEE is 0 and the default. The descriptions give the display names with spaces.
    /// </summary>
    public enum BISoftware
    {
        [Description("OBIEE")]
        OBIEE,
        [Description("BusinessObjects")]
        BUSINESS_OBJECTS,
        [Description("Cognos")]
        COGNOS,
        [Description("Tableau")]
        TABLEAU,
        [Description("BI Publisher")]
        BI_PUBLISHER,
        [Description("MicroStrategy")]
        MICROSTRATEGY,
        [Description("Power BI")]
        POWER_BI,
        [Description("OAS")]
        OAS,
        [Description("CRNET")]
        CRNET,
        [Description("OAC")]
        OAC,
        [Description("CompareInfo")]
        CompareInfo,
        [Description("FIREFLY")]
        FIREFLY,
        ALTERYX,
        CLASSIC,
        LumiraD,
        QLIK,
        HPCC,
        INSIGHTS,
        Microsoft,
        None,
        QlikView,
        SSRS_SOAP_5_5,
        msreports
    }
}
