/*
 * Builds column names from arbitrary text: one method turns punctuation and Unicode separators
 * into single underscores, and the other two strip edge underscores, add a "C_" or "CR_" prefix
 * and cap the length at 23 characters. TrimRColumnName first drops a leading "C_" so it isn't kept
 * inside "CR_".
 */
using Selvivik.Common;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel.Composition;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual : PBITestCaseBase
    {
        public string TrimRColumnName(string ColumnName)
        {
            // Example: "_C_Sales_" trims to "C_Sales", loses its "C_" below and becomes
            // "CR_Sales".
            ColumnName = ColumnName.Trim('_');
            if (ColumnName.Trim().StartsWith("C_"))
            {
                ColumnName = ColumnName.Substring(2, ColumnName.Length - 2);
            }
            ColumnName = "CR_" + ColumnName;
            if (ColumnName.Length > 23)
            {
                // Trimming after the cut removes underscores left at the end, so the result can be
                // shorter than 23 characters.
                ColumnName = ColumnName.Substring(0, 23).Trim(new char[] { '_' });
            }
            return ColumnName;
        }

        public string RemoveSpecialCharectersInColumnName(string ColumnName)
        {
            // Double quotes are deleted rather than turned into underscores, so the list's quote
            // entry never matches.
            ColumnName = ColumnName.Replace("\"", "");
            string[] SpecialCharectors = new string[] { "!", "~", "@", "`", "#", "$", "%", "^", "&", "*", "(", ")", ":", ";", "|", "'", "<", ">", ".", "/", "?", "-", "+", "=", " ", "\"", "{", "}", "[", "]", "," };
            foreach (string specialCharector in SpecialCharectors)
            {
                ColumnName = ColumnName.Replace(specialCharector, "_");
            }
            // Catches Unicode separators, such as non-breaking spaces, that the list misses.
            ColumnName = System.Text.RegularExpressions.Regex.Replace(ColumnName, @"\p{Z}", "_");
            // Replace multiple underscores with a single underscore

            ColumnName = System.Text.RegularExpressions.Regex.Replace(ColumnName, @"_+", "_");
            return ColumnName;
        }
        public string TrimColumnName(string ColumnName)
        {
            ColumnName = ColumnName.Trim('_');
            ColumnName = "C_" + ColumnName;
            if (ColumnName.Length > 23)
            {
                ColumnName = ColumnName.Substring(0, 23).Trim(new char[] { '_' });
            }
            return ColumnName;
        }


    }


}
