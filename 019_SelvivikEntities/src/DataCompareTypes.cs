/*
 * Names the kinds of comparison between reports, queries, datasets and databases, numbered 0 to 32
 * in declaration order.
 */
using Selvivik.Common;
using System.ComponentModel;

namespace Selvivik.Entities
{
    public enum DataCompareTypes
    {
        /// <summary>
        /// ReportToReport is 0 and so the default; its label spaces out the name, while ReportToETL
        /// (2) is labeled "Report To ETL Validator".
        /// </summary>
        [Description("Report To Report")]
        ReportToReport,
        [Description("Report To Query")]
        ReportToQuery,
        [Description("Report To ETL Validator")]
        ReportToETL,
        /// <summary>
        /// RULE_BASED_TABLE, value 3, is the only member without a Description, so a label lookup
        /// on it finds no attribute.
        /// </summary>
        RULE_BASED_TABLE,
        [Description("Data")]
        Data,
        [Description("BI")]
        BI,
        [Description("DB")]
        DB,
        [Description("RDF")]
        RDF,
        [Description("BI Report")]
        BI_Report,
        [Description("Db Big Data Self Join")]
        Db_BigDataSelfJoin,
        [Description("BI Model")]
        BIModel,
        [Description("Table View")]
        TableView,
        [Description("ETL COMPARE")]
        ETL_COMPARE,
        [Description("Query")]
        Query,
        [Description("DATASET")]
        DATASET,
        [Description("BI To Report")]
        BIToReport,
        [Description("QUERY PAIRS")]
        QUERY_PAIRS,
        [Description("REPORT AND DATASET PAIRS")]
        REPORT_AND_DATASET_PAIRS,
        [Description("REPORT BI QUERYBUILDER")]
        REPORT_BI_QUERYBUILDER,
        [Description("REPORT JDBC QUERYBUILDER")]
        REPORT_JDBC_QUERYBUILDER,
        [Description("REPORT ODBC QUERYBUILDER")]
        REPORT_ODBC_QUERYBUILDER,
        /// <summary>
        /// Members are numbered by position only: Report is 21 and the last, Visual_Comparison, is
        /// 32, so inserting above any of them shifts every later value.
        /// </summary>
        [Description("Report")]
        Report,
        [Description("File Query")]
        FileQuery,
        [Description("ETL Validator")]
        ETLValidator,
        [Description("Data Compare")]
        DataCompare,
        [Description("Same DB Compare")]
        SameDBCompare,
        [Description("Enterprise ETL")]
        Enterprise_ETL,
        [Description("File To File")]
        File_To_File,
        [Description("Tableau")]
        Tableau,
        [Description("Power BI")]
        PowerBI,
        [Description("Db To Db")]
        Db_To_Db,
        [Description("Hybrid Comparison")]
        Hybrid_Comparison,
        [Description("Visual Comparison")]
        Visual_Comparison

    }
}
