/*
 * Holds data-type names, two settable shared lists and a column-name cleaner. The string constants
 * repeat the values held in OraDataTypes and FlatFileDataTypes.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Selvivik.Common
{
    public static class DataTypes
    {
        public const string AnyCharacter = "Any Character";
        public const string AlphaNumericType = "Alpha Numeric";
        public const string dateType = "Date";
        public const string timetype = "Time";
        public const string numberType = "Number";
        public const string textType = "Text";
        public const string VarChardataType = "varchar2";
        public const string NumberdataType = "number";
        public const string DatedataType = "date";

        /// <summary>
        /// Null until some caller assigns it. The static setter replaces the list for every user of
        /// the class.
        /// </summary>
        static List<string> _OracleDataTypes = null;
        public static List<string> OracleDataTypes
        {
            get
            {
                return _OracleDataTypes;
            }
            set
            {
                _OracleDataTypes = value;
            }
        }


        static List<string> _InValidColumns = null;
        public static List<string> InValidColumns
        {
            get
            {
                return _InValidColumns;
            }
            set
            {
                _InValidColumns = value;
            }
        }

        /// <summary>
        /// Turns each listed punctuation or space character into '_' and then collapses runs of
        /// '_'. "Total Sales ($)" becomes "Total_Sales____" and then "Total_Sales_". A null name
        /// throws at the first Replace.
        /// </summary>
        public static string RemoveSpecialCharectersInColumnName(string ColumnName)
        {
            // Double quotes are deleted rather than turned into '_', so "\"A B\"" becomes "A_B".
            ColumnName = ColumnName.Replace("\"", "");
            string[] repchar = new[] { "!", "~", "@", "`", "#", "$", "%", "^", "&", "*", "(", ")", ":", ";", "|", "'", "<", ">", ".", "/", "?", "-", "+", "=", " ", "\"", "{", "}", "[", "]", "," };
            for (int i = 0; i < repchar.Length; i++)
            {
                ColumnName = ColumnName.Replace(repchar[i], "_");
            }

            // \p{Z} also catches separators the list lacks, such as a non-breaking space.
            ColumnName = Regex.Replace(ColumnName, @"\p{Z}", "_");
            ColumnName = Regex.Replace(ColumnName, @"_+", "_");
            return ColumnName;
        }

        public static List<string> OraDataTypes = new List<string>() { "varchar2", "number", "date" };
        public static List<string> FlatFileDataTypes = new List<string>() { "Alpha Numeric", "Any Character", "Date", "Time", "Number", "Text" };
    }
}
