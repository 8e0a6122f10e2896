using Selvivik.Common;
using System.ComponentModel;

namespace Selvivik.Entities
{
    /// <summary>
    /// ReportToReport is 0 and the default. ReportToETL is shown as "Report To ETL Validator".
    /// </summary>
    public enum DataCompareTypes
    {
        [Description("Report To Report")]
        ReportToReport,
        [Description("Report To Query")]
        ReportToQuery,
        [Description("Report To ETL Validator")]
        ReportToETL,
        RULE_BASED_TABLE

    }
}
