using System;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// Text helpers for the table names of a run.
    /// </summary>
    public static class StringExtensionsLocal
    {
        /// <summary>
        /// The text without the given ending, when it ends with it ("SALES_M" without "_M" is
        /// "SALES"); any other text comes back as it is.
        /// </summary>
        public static string RemoveTrailingText(this string text, string trailing)
        {
            if (text == null || string.IsNullOrEmpty(trailing) || !text.EndsWith(trailing, StringComparison.Ordinal))
            {
                return text;
            }
            return text.Substring(0, text.Length - trailing.Length);
        }

        /// <summary>
        /// The whole number the text holds, or 0 when it holds none.
        /// </summary>
        public static int ToInt(this string text)
        {
            return TypeHelper.ToInt(text);
        }
    }
}
