/*
 * Maps a Selenium IDE style JSON project to plain classes: a root holds tests, and each test holds
 * an ordered list of commands. Newtonsoft skips command ids because they are marked JsonIgnore.
 * JsonTableParser turns a command list into a three-column DataTable with one row per command, in
 * list order, copying command, target and value unchanged.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;

namespace Selvivik.Entities.SeleniumCustomIDE
{
    public class Command
    {
        [JsonIgnore]
        public string id { get; set; }
        public string command { get; set; }
        public string target { get; set; }
        public string value { get; set; }
    }

    public class Test
    {
        public string id { get; set; }
        public string name { get; set; }
        public List<Command> commands { get; set; }
    }

    public class RootObject
    {
        public string id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public List<Test> tests { get; set; }
        public List<object> suites { get; set; }
        public List<string> urls { get; set; }
    }

    public class JsonTableParser
    {
        public static DataTable ParseJSONTable(List<Command> commands)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("Command"));
            dt.Columns.Add(new DataColumn("Target"));
            dt.Columns.Add(new DataColumn("Value"));

            // An empty list gives a table that has the three columns and no rows.
            foreach (Command command in commands)
            {
                DataRow dataRow = dt.NewRow();
                dataRow["Command"] = command.command;
                dataRow["Target"] = command.target;
                dataRow["Value"] = command.value;
                dt.Rows.Add(dataRow);
            }
            return dt;
        }
    }
}
