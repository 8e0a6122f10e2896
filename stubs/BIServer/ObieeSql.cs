// Stand-in BI server (not a real OBIEE server): OBIEE's subject areas and logical SQL over the catalog.
// A subject area is a catalog folder holding reports (dashboards and "_portal" folders aside); its tables are
// those reports and their columns the CSV header; a column whose every value is a number and that no prompt
// filters on is a measure. A logical SQL (after any "SET VARIABLE …;" prefix)
//   SELECT "Table"."Column" [s_n], … | "Subject area"."Table"."Column" … | a number
//   FROM "Subject area" [WHERE "T"."C" = 'v' | IN ('v', …) [AND …]] [ORDER BY n|"T"."C" [DESC], …]
//   [FETCH FIRST n ROWS ONLY]
// returns the named columns of the tables' rows (tables sharing columns are joined on them), as OBIEE's rowset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace BIServer
{
    public static class ObieeSql
    {
        public sealed class SubjectArea
        {
            public string Name { get; set; }
            public CatalogItem Folder { get; set; }
            public List<CatalogItem> Tables { get; set; }
        }

        public static IEnumerable<SubjectArea> SubjectAreas(Content content) =>
            content.Catalog.Descendants()
                .Where(f => f.IsFolder && !Obiee.IsDashboard(f) && !string.Equals(f.Name, Obiee.PortalFolder, StringComparison.OrdinalIgnoreCase) && f.Children.Any(r => r.IsReport))
                .Select(f => new SubjectArea { Name = f.Name, Folder = f, Tables = f.Children.Where(r => r.IsReport).ToList() });

        public static bool IsMeasure(CatalogItem table, string column)
        {
            var data = table.Data;
            int index = data.ColumnIndex(column);
            decimal number;
            return data.Rows.Count > 0 && !table.Prompts.Any(p => string.Equals(p.Column, column, StringComparison.OrdinalIgnoreCase))
                && data.Rows.All(r => decimal.TryParse(r[index], NumberStyles.Number, CultureInfo.InvariantCulture, out number));
        }

        /// <summary>The report's SQL file, or a logical SQL of its columns from its folder's subject area.</summary>
        public static string ReportSql(CatalogItem report) =>
            report.Sql ?? "SELECT " + string.Join(", ", report.Data.Columns.Select((c, i) => Quote(report.Name) + "." + Quote(c) + " s_" + (i + 1)))
                + " FROM " + Quote(report.Parent.Name);

        private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        private sealed class Column
        {
            public string Table, Name, Constant;
        }

        private static readonly Regex Identifier = new Regex("^\\s*\"((?:[^\"]|\"\")*)\"((?:\\s*\\.\\s*\"(?:[^\"]|\"\")*\")*)");

        /// <summary>The parts of a quoted, dotted name ("a"."b"), or null when the text is none.</summary>
        private static List<string> Parts(string text, out string rest)
        {
            rest = text;
            var match = Identifier.Match(text);
            if (!match.Success)
                return null;
            rest = text.Substring(match.Length);
            return Regex.Matches(match.Value, "\"((?:[^\"]|\"\")*)\"").Cast<Match>().Select(m => m.Groups[1].Value.Replace("\"\"", "\"")).ToList();
        }

        private static IEnumerable<string> SplitTopLevel(string text, char separator)
        {
            var part = new StringBuilder();
            bool quoted = false, literal = false;
            int depth = 0;
            foreach (char c in text)
            {
                if (c == '"' && !literal) quoted = !quoted;
                else if (c == '\'' && !quoted) literal = !literal;
                else if (!quoted && !literal && c == '(') depth++;
                else if (!quoted && !literal && c == ')') depth--;
                if (c == separator && !quoted && !literal && depth == 0)
                {
                    yield return part.ToString();
                    part.Clear();
                }
                else part.Append(c);
            }
            yield return part.ToString();
        }

        private static ArgumentException Error(string message) => new ArgumentException("[nQSError: 27002] " + message);

        /// <summary>Runs a logical SQL; the rowset (schema, rows or both as the output format asks) as XML text.</summary>
        public static string Execute(Content content, string sql, string outputFormat, int maxRows)
        {
            // A leading SET VARIABLE clause is cut away and its variables have no effect here,
            // whereas OBIEE applies them to the request.
            sql = Regex.Replace(sql ?? "", "^\\s*SET\\s+VARIABLE\\s[^;]*;", "", RegexOptions.IgnoreCase);
            // Only the SELECT shape described above is understood. The aggregate and other
            // functions, CASE, GROUP BY and similar parts of OBIEE's logical SQL end in a syntax
            // error here.
            var statement = Regex.Match(sql, "^\\s*SELECT\\s+(?:DISTINCT\\s+)?(?<list>.+?)\\s+FROM\\s+(?<from>.+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!statement.Success)
                throw Error("Syntax error: a SELECT … FROM \"subject area\" statement is expected.");
            string rest;
            var from = Parts(statement.Groups["from"].Value, out rest);
            var area = from == null ? null : SubjectAreas(content).FirstOrDefault(a => string.Equals(a.Name, from[0], StringComparison.OrdinalIgnoreCase));
            if (area == null)
                throw new ArgumentException("[nQSError: 27005] Unresolved subject area: " + statement.Groups["from"].Value.Trim());

            var columns = SplitTopLevel(statement.Groups["list"].Value, ',').Select(item => ReadColumn(area, item)).ToList();
            // Tables are joined only on columns that share a name, not through the joins that the
            // repository's business model defines in OBIEE.
            var rows = Join(columns.Where(c => c.Table != null).Select(c => c.Table).Distinct(StringComparer.OrdinalIgnoreCase)
                .Select(t => area.Tables.First(r => string.Equals(r.Name, t, StringComparison.OrdinalIgnoreCase))));

            var clauses = Regex.Match(rest, "^\\s*(?:WHERE\\s+(?<where>.+?))?\\s*(?:ORDER\\s+BY\\s+(?<order>.+?))?\\s*(?:FETCH\\s+FIRST\\s+(?<fetch>\\d+)\\s+ROWS?\\s+ONLY)?\\s*;?\\s*$",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!clauses.Success)
                throw Error("Syntax error near: " + rest.Trim());
            if (clauses.Groups["where"].Success)
                foreach (string condition in Regex.Split(clauses.Groups["where"].Value, "\\s+AND\\s+", RegexOptions.IgnoreCase))
                    rows = Where(area, rows, condition);
            if (clauses.Groups["order"].Success)
                rows = Order(area, columns, rows, clauses.Groups["order"].Value);
            if (clauses.Groups["fetch"].Success)
                rows = rows.Take(int.Parse(clauses.Groups["fetch"].Value)).ToList();
            if (maxRows > 0)
                rows = rows.Take(maxRows).ToList();
            return Rowset(columns, rows, outputFormat ?? "");
        }

        private static Column ReadColumn(SubjectArea area, string item)
        {
            item = Regex.Replace(item.Trim(), "\\s+(?:AS\\s+)?[A-Za-z_][A-Za-z0-9_]*$", "", RegexOptions.IgnoreCase);
            decimal number;
            if (decimal.TryParse(item, NumberStyles.Number, CultureInfo.InvariantCulture, out number) || Regex.IsMatch(item, "^'[^']*'$"))
                return new Column { Constant = item.Trim('\'') };
            string rest;
            var parts = Parts(item, out rest);
            if (parts == null || parts.Count < 2 || rest.Trim().Length > 0)
                throw Error("Syntax error: unsupported column expression " + item);
            return Resolve(area, parts[parts.Count - 2], parts[parts.Count - 1]);
        }

        /// <summary>A column by table and name; a table name no table has (the subject area's, say) finds the first table holding the column.</summary>
        private static Column Resolve(SubjectArea area, string table, string name)
        {
            var found = area.Tables.FirstOrDefault(t => string.Equals(t.Name, table, StringComparison.OrdinalIgnoreCase) && t.Data.ColumnIndex(name) >= 0)
                ?? (area.Tables.Any(t => string.Equals(t.Name, table, StringComparison.OrdinalIgnoreCase)) ? null : area.Tables.FirstOrDefault(t => t.Data.ColumnIndex(name) >= 0));
            if (found == null)
                throw new ArgumentException("[nQSError: 27005] Unresolved column: \"" + table + "\".\"" + name + "\".");
            return new Column { Table = found.Name, Name = found.Data.Columns[found.Data.ColumnIndex(name)] };
        }

        /// <summary>The rows of the tables (column name → value), joined on the columns they share.</summary>
        private static List<Dictionary<string, string>> Join(IEnumerable<CatalogItem> tables)
        {
            List<Dictionary<string, string>> rows = null;
            foreach (var table in tables)
            {
                var data = table.Data;
                var next = data.Rows.Select(r => data.Columns.Select((c, i) => new { c, v = r[i] })
                    .ToDictionary(x => x.c, x => x.v, StringComparer.OrdinalIgnoreCase)).ToList();
                if (rows == null)
                {
                    rows = next;
                    continue;
                }
                var shared = data.Columns.Where(c => rows.Count > 0 && rows[0].ContainsKey(c)).ToList();
                rows = rows.SelectMany(left => next.Where(right => shared.All(c => string.Equals(left[c], right[c], StringComparison.OrdinalIgnoreCase)))
                    .Select(right =>
                    {
                        var row = new Dictionary<string, string>(left, StringComparer.OrdinalIgnoreCase);
                        foreach (var pair in right) row[pair.Key] = pair.Value;
                        return row;
                    })).ToList();
            }
            return rows ?? new List<Dictionary<string, string>> { new Dictionary<string, string>() };
        }

        private static List<Dictionary<string, string>> Where(SubjectArea area, List<Dictionary<string, string>> rows, string condition)
        {
            string rest;
            var parts = Parts(condition, out rest);
            var values = Regex.Match(rest, "^\\s*(?:=\\s*(?<v>'(?:[^']|'')*'|[-\\d.]+)|IN\\s*\\((?<list>[^)]*)\\))\\s*$", RegexOptions.IgnoreCase);
            if (parts == null || parts.Count < 2 || !values.Success)
                throw Error("Syntax error: unsupported condition " + condition.Trim());
            var column = Resolve(area, parts[parts.Count - 2], parts[parts.Count - 1]);
            var allowed = (values.Groups["v"].Success ? new[] { values.Groups["v"].Value } : SplitTopLevel(values.Groups["list"].Value, ','))
                .Select(v => v.Trim()).Select(v => v.StartsWith("'") ? v.Substring(1, v.Length - 2).Replace("''", "'") : v).ToList();
            return rows.Where(r => r.ContainsKey(column.Name) && allowed.Any(v => string.Equals(v, r[column.Name], StringComparison.OrdinalIgnoreCase))).ToList();
        }

        private static List<Dictionary<string, string>> Order(SubjectArea area, List<Column> columns, List<Dictionary<string, string>> rows, string order)
        {
            IOrderedEnumerable<Dictionary<string, string>> sorted = null;
            foreach (string key in SplitTopLevel(order, ','))
            {
                bool descending = Regex.IsMatch(key, "\\s+DESC\\s*$", RegexOptions.IgnoreCase);
                string text = Regex.Replace(key, "\\s+(?:ASC|DESC)\\s*$", "", RegexOptions.IgnoreCase).Trim();
                int position;
                var column = int.TryParse(text, out position) && position >= 1 && position <= columns.Count ? columns[position - 1] : ReadColumn(area, text);
                Func<Dictionary<string, string>, string> value = r => column.Constant ?? (r.ContainsKey(column.Name) ? r[column.Name] : "");
                sorted = sorted == null ? (descending ? rows.OrderByDescending(value, Comparer) : rows.OrderBy(value, Comparer))
                    : (descending ? sorted.ThenByDescending(value, Comparer) : sorted.ThenBy(value, Comparer));
            }
            return sorted == null ? rows : sorted.ToList();
        }

        /// <summary>Numbers by value, other text by ordinal.</summary>
        private static readonly IComparer<string> Comparer = Comparer<string>.Create((a, b) =>
        {
            decimal x, y;
            return decimal.TryParse(a, NumberStyles.Number, CultureInfo.InvariantCulture, out x) && decimal.TryParse(b, NumberStyles.Number, CultureInfo.InvariantCulture, out y)
                ? x.CompareTo(y) : string.CompareOrdinal(a, b);
        });

        private static string Rowset(List<Column> columns, List<Dictionary<string, string>> rows, string outputFormat)
        {
            XNamespace rowset = "urn:schemas-microsoft-com:xml-analysis:rowset", xsd = "http://www.w3.org/2001/XMLSchema", sql = "urn:saw-sql";
            var root = new XElement(rowset + "rowset");
            // Every column is typed xsd:string in this schema, while OBIEE reports each column's
            // own data type.
            if (!string.Equals(outputFormat, "SAWRowsetData", StringComparison.OrdinalIgnoreCase))
                root.Add(new XElement(xsd + "schema", new XAttribute(XNamespace.Xmlns + "xsd", xsd), new XAttribute(XNamespace.Xmlns + "saw-sql", sql),
                    new XAttribute("targetNamespace", rowset.NamespaceName),
                    new XElement(xsd + "complexType", new XAttribute("name", "Row"), new XElement(xsd + "sequence",
                        columns.Select((c, i) => new XElement(xsd + "element", new XAttribute("name", "Column" + i), new XAttribute("type", "xsd:string"),
                            new XAttribute("minOccurs", 0), new XAttribute("maxOccurs", 1),
                            new XAttribute(sql + "columnHeading", c.Name ?? c.Constant), new XAttribute(sql + "tableHeading", c.Table ?? ""),
                            new XAttribute(sql + "displayFormula", c.Table == null ? c.Constant : Quote(c.Table) + "." + Quote(c.Name))))))));
            if (!string.Equals(outputFormat, "SAWRowsetSchema", StringComparison.OrdinalIgnoreCase))
                foreach (var row in rows)
                    root.Add(new XElement(rowset + "Row", columns.Select((c, i) =>
                        new XElement(rowset + ("Column" + i), c.Constant ?? (row.ContainsKey(c.Name) ? row[c.Name] : "")))));
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
