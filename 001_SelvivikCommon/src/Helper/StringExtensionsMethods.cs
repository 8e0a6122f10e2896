/*
 * String helpers for regex replacement with or without case, case-insensitive search, and a loose
 * numeric check.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Selvivik.Common.Logging;

namespace Selvivik.Common.Helper
{
  public static class StringExtensionsMethods
    {
        public static string ReplaceInsensitive(this string str, string from, string to)
        {
            // from is a regular expression and to is a replacement pattern, so from "a.c" also
            // replaces "abc". Literal text with special characters must be escaped first.
            str = Regex.Replace(str, from, to, RegexOptions.IgnoreCase);
            return str;
        }

        public static string Replacesensitive(this string str, string from, string to)
        {
            str = Regex.Replace(str, from, to, RegexOptions.None);
            return str;
        }

        public static bool CaseInsensitiveContains(this string text, string value,
    StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            return text.IndexOf(value, stringComparison) >= 0;
        }

        /// <summary>
        /// Tries three tests in turn: every character numeric by Unicode, then int, then float in
        /// the current culture. The first test accepts digit strings too long for int, and the
        /// later ones let "-5" and "1.5" pass. Null or blank input returns false.
        /// </summary>
        public static bool IsNumber(this string dataString)
        {
            bool flag = false;
            try
            {
                dataString = dataString.Trim();
                if (dataString.Length == 0)
                {
                    return false;
                }
                if (!flag && dataString.All(char.IsNumber))
                {
                    flag = true;
                }
                if (!flag)
                {
                    int n;
                    flag = (int.TryParse(dataString, out n));
                }

                if (!flag)
                {
                    float fNum;
                    flag = float.TryParse(dataString, out fNum);
                }

            }
            catch (Exception ex)
            {
                flag = false;
            }
            return flag;
        }
    }

}
