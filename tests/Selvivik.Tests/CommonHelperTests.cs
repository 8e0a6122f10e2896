/*
 * Exercises shared helpers with small in-memory inputs: duplicate-key detection by grouping a
 * DataTable, an object pool, an HTTP request helper against a local listener, comparers,
 * DataTable-to-object conversion and string checks, the message collections, and XML
 * round-tripping of a result. Most tests build everything they use. The HTTP test first loads
 * settings through SettingsFileTests.LoadSettings and then takes a free loopback port.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml;
using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.GenericClasses;
using Selvivik.Common.Helper;
using Xunit;

namespace Selvivik.Tests
{
    public class CommonHelperTests
    {
        /// <summary>
        /// Builds a two-column table with Region as a string and Id as an int. Each row array must
        /// give its values in that order, and DBNull.Value may stand in for Id.
        /// </summary>
        private static DataTable Table(params object[][] rows)
        {
            var table = new DataTable();
            table.Columns.Add("Region", typeof(string));
            table.Columns.Add("Id", typeof(int));
            foreach (object[] row in rows)
                table.Rows.Add(row);
            return table;
        }

        private static bool HasDuplicates(DataTable table, params string[] keys)
        {
            // Counts the first key column within each group. The assertions below read the result
            // as true when at least two rows share every key value.
            var count = new List<DataTableAggregateFunction> { new DataTableAggregateFunction { enmFunction = AggregateFunction.Count, ColumnName = keys[0], OutPutColumnName = "Count" } };
            return new DataTableGroupByHelper().GetGroupedBy(table, keys, count);
        }

        [Fact]
        public void GroupBy_FindsDuplicateKeys_AlsoWithQuotesInValues()
        {
            // Distinct Region/Id pairs give false. Two ("O'Brien", 1) rows give true, so an
            // apostrophe in a value does not stop the match. Grouping on Region alone makes
            // North/1 and North/2 duplicates.
            Assert.False(HasDuplicates(Table(new object[] { "North", 1 }, new object[] { "South", 2 }), "Region", "Id"));
            Assert.True(HasDuplicates(Table(new object[] { "O'Brien", 1 }, new object[] { "O'Brien", 1 }, new object[] { "South", 2 }), "Region", "Id"));
            Assert.True(HasDuplicates(Table(new object[] { "North", 1 }, new object[] { "North", 2 }), "Region"));
        }

        [Fact]
        public void GroupBy_FindsDuplicates_WhenAnIntKeyIsNull()
        {
            // The South row's Id is DBNull, and the North/1 pair must still be found as a
            // duplicate.
            Assert.True(HasDuplicates(Table(new object[] { "North", 1 }, new object[] { "North", 1 }, new object[] { "South", DBNull.Value }), "Region", "Id"));
        }

        [Fact]
        public void ObjectPool_ReleasedResourceFreesItsPlace()
        {
            // The pool gets 1 as its first argument, a factory and an action that does nothing.
            // The test expects a second GetObject, made after the first object is released, to
            // return an object.
            var pool = new ObjectPool<object>(1, () => new object(), o => { });
            pool.ReleaseResource(pool.GetObject());
            Assert.NotNull(pool.GetObject());
        }

        [Fact]
        public void RaiseHttpRequest_SendsAcceptAndUserAgentWithTheGivenHeaders()
        {
            SettingsFileTests.LoadSettings();
            // Binding to port 0 makes the operating system choose a free port. The probe is
            // stopped at once so that HttpListener can register that port in its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                var headers = new WebHeaderCollection { { "X-Tableau-auth", "token" } };
                // The context task begins before the request is sent, and it completes when the
                // request reaches the listener.
                var received = listener.GetContextAsync();
                // The request runs on another thread because this thread must answer it through
                // the listener. The returned HttpWebResponse is closed so that its connection is
                // freed.
                var call = Task.Run(() => ((HttpWebResponse)HttpWebUtility.RaiseHttpRequest(url, "GET", "*/*", 10, "Probe", headers, null, string.Empty)).Close());
                // WaitAny returns when the request arrives or when the call ends first, for
                // example by throwing. If the request never arrived, the assert uses the call's
                // exception as its failure message.
                Task.WaitAny(received, call);
                Assert.True(received.IsCompleted, call.Exception?.ToString());
                var context = received.Result;
                var sent = context.Request.Headers;
                // Closing the listener's response lets RaiseHttpRequest return. call.Wait then
                // raises any exception that the call threw.
                context.Response.Close();
                call.Wait();
                // The custom header passes through unchanged. Accept and User-Agent come from the
                // third and fifth arguments of RaiseHttpRequest.
                Assert.Equal("token", sent["X-Tableau-auth"]);
                Assert.Equal("*/*", sent["Accept"]);
                Assert.Equal("Probe", sent["User-Agent"]);
            }
        }

        private class Item
        {
            public string Name { get; set; }
            public int Size { get; set; }
        }

        [Fact]
        public void Comparers_MatchByPropertyAndByColumnNameAndType()
        {
            // Two items are named "a" and two have a null Name. Distinct by Name gives 2, so two
            // nulls count as equal.
            var items = new[] { new Item { Name = "a", Size = 1 }, new Item { Name = "a", Size = 2 }, new Item { Name = null }, new Item { Name = null } };
            Assert.Equal(2, items.Distinct(new PropertyComparer<Item>("Name")).Count());
            // A property name that Item lacks is rejected when the comparer is built.
            Assert.Throws<ArgumentException>(() => new PropertyComparer<Item>("Missing"));

            var comparer = DataColumnEqualityComparer.Instance;
            // Columns match only when the name, compared case-sensitively, and the DataType both
            // agree. "A" against "a", and int against string, each count as different.
            Assert.True(comparer.Equals(new DataColumn("A", typeof(int)), new DataColumn("A", typeof(int))));
            Assert.False(comparer.Equals(new DataColumn("A", typeof(int)), new DataColumn("a", typeof(int))));
            Assert.False(comparer.Equals(new DataColumn("A", typeof(int)), new DataColumn("A", typeof(string))));
        }

        private class Row
        {
            public string ID { get; set; }
            public string Region { get; set; }
            public int Id2 { get; set; }
        }

        [Fact]
        public void Conversions_TableToObjectsAndTextChecks()
        {
            // After the added column, the table holds both Id (7) and ID (42). The expected "42"
            // shows that Row.ID is filled from the column with the exact same case, converted from
            // int to string. Id2 has no column and stays at its default of 0.
            var table = Table(new object[] { "North", 7 });
            table.Columns.Add("ID", typeof(int));
            table.Rows[0]["ID"] = 42;
            Row row = table.ToCollection<Row>().Single();
            Assert.Equal("42", row.ID);
            Assert.Equal("North", row.Region);
            Assert.Equal(0, row.Id2);

            // IsNumber allows spaces around the digits but rejects trailing letters and null.
            Assert.True(" 12 ".IsNumber());
            Assert.False("12a".IsNumber());
            Assert.False(((string)null).IsNumber());
            Assert.True("Report Name".CaseInsensitiveContains("report"));
            // Both "A" and "a" are replaced, so "A-a" becomes "x-x".
            Assert.Equal("x-x", "A-a".ReplaceInsensitive("a", "x"));
        }

        [Fact]
        public void Messages_ComeFromTheDataFile_AndUnknownCodesStayVisible()
        {
            // The collection is expected to hold more than 200 codes. An unknown code comes back
            // as the code itself. The dictionary supplies named values that must appear in the
            // text. GetMessageWithCode puts the code and ": " before the message. An unknown help
            // link gives an empty string.
            var messages = GlobalSharedData.Instance.ErrorMessageCodeCollection;
            Assert.True(messages.Count > 200);
            Assert.Equal("0xNOPE", messages.GetMessage("0xNOPE"));
            Assert.Contains("365", messages.GetMessage("0xBIV", new Dictionary<string, string> { { "number", "365" } }));
            Assert.StartsWith("0xBIV001: ", messages.GetMessageWithCode("0xBIV001", "en-US"));
            Assert.Equal(string.Empty, GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink("none", "none"));
        }
    
        [Fact]
        public void DataResult_RoundTripsThroughXml()
        {
            // WriteXml writes into a Result element that the test opens and closes around it.
            // ReadXml is given a reader that MoveToContent has placed on that element.
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("Result");
                new DataResult(new InvalidOperationException("disk full")).WriteXml(writer);
                writer.WriteEndElement();
            }
            var reader = XmlReader.Create(new StringReader(text.ToString()));
            reader.MoveToContent();
            var back = new DataResult();
            back.ReadXml(reader);

            // A result built from an exception reads back with Success false, Number 0 and the
            // exception's message. Its Exception carries the exception's type name followed by the
            // message.
            Assert.False(back.Success);
            Assert.Equal(0, back.Number);
            Assert.Equal("disk full", back.Message);
            Assert.Contains("InvalidOperationException: disk full", back.Exception.Message);
        }
    }
}
