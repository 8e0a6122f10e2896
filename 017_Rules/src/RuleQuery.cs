using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Rules
{
    /// <summary>
    /// The query a rule is built from: one table, the columns selected from it and a condition.
    /// Its state is kept as XML so a builder can be reopened where it was left.
    /// </summary>
    public class RuleQuery
    {
        public RuleQuery()
        {
            Result = new RuleQueryResult();
        }

        public string TableName { get; set; }

        public List<string> Columns { get; } = new List<string>();

        public string Condition { get; set; }

        public RuleQueryResult Result { get; }

        /// <summary>SELECT of the columns (all when none) from the table, with the condition when there is one.</summary>
        public string BuildSQL()
        {
            string sql = "SELECT " + (Columns.Count > 0 ? string.Join(", ", Columns) : "*") + " FROM " + TableName;
            if (!string.IsNullOrWhiteSpace(Condition))
            {
                sql += " WHERE " + Condition.Trim();
            }
            Result.SQL = sql;
            return sql;
        }

        public string SaveToString()
        {
            return new XElement("RuleQuery",
                new XAttribute("Table", TableName ?? string.Empty),
                Columns.Select(c => new XElement("Column", c)),
                new XElement("Condition", Condition ?? string.Empty),
                new XElement("SQL", Result.SQL ?? string.Empty)).ToString();
        }

        public void LoadFromString(string xml)
        {
            XElement root = XElement.Parse(xml);
            TableName = (string)root.Attribute("Table");
            Columns.Clear();
            Columns.AddRange(root.Elements("Column").Select(c => c.Value));
            Condition = (string)root.Element("Condition");
            Result.SQL = (string)root.Element("SQL");
        }
    }

    public class RuleQueryResult
    {
        public string SQL { get; set; }
    }
}
