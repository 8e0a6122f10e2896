/*
 * Holds column metadata and database type names used when building load statements. ColDesc is a
 * mutable record that Csv.GetColumnsInTwoFormatsForCsv reads. Its ColumnName, Datatype, Format,
 * StartAt and Column_Length shape the generated column list and value expressions. DataTypes holds
 * constant type strings and two lists of type names.
 */
using System;
using System.Collections.Generic;

namespace Selvivik.Data
{
    public class ColDesc
    {
        public string ColumnName;
        public string TableColumnName;
        public string Datatype;
        public String Format = "";
        public String RegExpMatching = "";
        public String RegExpNotMatching = "";
        public int Length;
        public String ColumnSelected = "";
        public bool ContainsRules;
        /// <summary>
        /// StartAt and Column_Length go unchanged into SUBSTR(?1,StartAt,Column_Length) for
        /// fixed-width input, so StartAt follows SUBSTR's 1-based positions.
        /// </summary>
        public int StartAt;
        public int Column_Length;
    }

    public static class DataTypes
    {
        public const string VarChardataType = "varchar2";
        public const string NumberdataType = "number";
        public const string DatedataType = "date";
        public static List<string> OracleDataTypes = new List<string>() {"char","nchar","nvarchar2","varchar2","long",
                                                            "raw","long raw","number","numeric","float",
                                                            "dec","decimal","integer","int","smallint",
                                                            "real","double precision","date","timestamp","interval year",
                                                            "interval day","bfile","blob","clob","nclob","rowid","urowid"};

        public static List<string> OraDataTypes = new List<string>() { "varchar2", "number", "date" };
    }
}
