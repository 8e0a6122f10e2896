/*
 * Names the report, database and platform sources the program can work with, numbered 0 to 49 in
 * declaration order, most with a Description label.
 */
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum BISoftware
    {
        /// <summary>
        /// The first member is 0, so an unset BISoftware is this one, not None, which sits at 19.
        /// </summary>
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
        /// <summary>
        /// These eleven members, values 12 to 22, have no Description, so a label lookup on them
        /// finds no attribute.
        /// </summary>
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
        msreports,
        /// <summary>
        /// Labeling resumes here at 23 and runs to the end; labels may differ from names, as
        /// Windows_Client (26) reads "Windows Client".
        /// </summary>
        [Description("SQL Server")]
        SQLServer,
        [Description("PMD")]
        PMD,
        [Description("BI Platform")]
        BIPlatform,
        [Description("Windows Client")]
        Windows_Client,
        [Description("PostgreSQL")]
        PostgreSQL,
        [Description("MYSQL")]
        MYSQL,
        [Description("Dremio")]
        Dremio,
        [Description("Oracle")]
        Oracle,
        [Description("AWS Red Shift")]
        AWSRedShift,
        [Description("Azure Synapse")]
        AzureSynapse,
        [Description("Sap BW")]
        SapBW,
        [Description("DOMO")]
        DOMO,
        [Description("SAC")]
        SAC,
        [Description("SFA")]
        SFA,
        [Description("FOLDER")]
        FOLDER,
        [Description("Server")]
        Server,
        [Description("MSPRS Reports")]
        MSPRS_Reports,
        [Description("Web Page BI")]
        WebPageBI,
        [Description("MSMS Reports")]
        MSMS_Reports,
        [Description("Bi Server")]
        BiServer,
        [Description("CSV")]
        CSV,
        [Description("SSAS")]
        SSAS,
        [Description("SAP Fiori Design")]
        SAP_FioriDesign,
        [Description("Custom")]
        Custom,
        [Description("Infomatica")]
        Infomatica,
        [Description("Alyx Classic")]
        AlyxClassic,
        /// <summary>
        /// Last member, 49; members appended after it leave every existing value unchanged.
        /// </summary>
        [Description("SAPHANA")]
        SAPHANA
    }
}
