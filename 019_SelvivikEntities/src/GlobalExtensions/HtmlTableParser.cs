using System.Data;
using System.Net;
using System.Text.RegularExpressions;

namespace Selvivik.Common.GlobalExtensions
{
    /// <summary>
    /// Reads a recorded browser script kept as an HTML table: every body row of three cells is one
    /// step with Command, Target and Value.
    /// </summary>
    public static class HtmlTableParser
    {
        private static readonly Regex Row = new Regex(@"<tr[^>]*>(.*?)</tr>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Cell = new Regex(@"<t[dh][^>]*>(.*?)</t[dh]>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Tag = new Regex(@"<[^>]+>", RegexOptions.Singleline);
        private static readonly Regex Head = new Regex(@"<thead[^>]*>.*?</thead>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// The steps in their order; the table head and rows of other than three cells are skipped.
        /// Cell text has its markup removed and its entities decoded (&lt;br /&gt; becomes a line break).
        /// </summary>
        public static DataTable ParseTable(string html)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Command", typeof(string));
            table.Columns.Add("Target", typeof(string));
            table.Columns.Add("Value", typeof(string));
            if (string.IsNullOrEmpty(html))
                return table;
            foreach (Match row in Row.Matches(Head.Replace(html, string.Empty)))
            {
                MatchCollection cells = Cell.Matches(row.Groups[1].Value);
                if (cells.Count != 3)
                    continue;
                table.Rows.Add(Text(cells[0]), Text(cells[1]), Text(cells[2]));
            }
            return table;
        }

        private static string Text(Match cell)
        {
            string value = Regex.Replace(cell.Groups[1].Value, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Tag.Replace(value, string.Empty)).Trim();
        }
    }
}
