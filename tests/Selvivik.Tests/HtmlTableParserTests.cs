/*
 * Checks that HtmlTableParser turns the HTML table of a recorded script into Command, Target and
 * Value columns, with one row for each body row.
 */
using Selvivik.Common.GlobalExtensions;
using Xunit;

namespace Selvivik.Tests
{
    public class HtmlTableParserTests
    {
        [Fact]
        public void ParseTable_ReadsTheStepsOfARecordedScript_SkippingItsTitle()
        {
            // The single title cell in thead is not a step. The asserts expect &amp; to be decoded
            // and newlines between cells to be ignored. They also expect inner tags and
            // surrounding spaces to be stripped from a cell's text.
            const string script = "<table><thead><tr><td rowspan=\"1\" colspan=\"3\">Login</td></tr></thead><tbody>"
                + "<tr><td>open</td><td>/analytics/saw.dll?bieehome&amp;x=1</td><td></td></tr>"
                + "<tr>\n<td>type</td>\n<td>id=sawlogonuser</td>\n<td>  <b>admin</b> </td>\n</tr>"
                + "</tbody></table>";

            var table = HtmlTableParser.ParseTable(script);

            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("open", table.Rows[0]["Command"]);
            Assert.Equal("/analytics/saw.dll?bieehome&x=1", table.Rows[0]["Target"]);
            Assert.Equal("", table.Rows[0]["Value"]);
            Assert.Equal("id=sawlogonuser", table.Rows[1]["Target"]);
            Assert.Equal("admin", table.Rows[1]["Value"]);
        }
    }
}
