using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Selvivik.Tests
{
    /// <summary>The stand-in BI server of stubs/, started on a free loopback port with its sample content.</summary>
    public sealed class BIServerFixture : IDisposable
    {
        private readonly string copy;

        public BIServerFixture() : this(null) { }

        /// <summary>A server on a copy of the sample content with the files given (path in the content folder → text) written over it.</summary>
        public static BIServerFixture On(IDictionary<string, string> files) => new BIServerFixture(files);

        private BIServerFixture(IDictionary<string, string> files)
        {
            string content = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleContent");
            if (files != null)
            {
                copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                foreach (string file in Directory.GetFiles(content, "*", SearchOption.AllDirectories))
                    Write(copy + file.Substring(content.Length), File.ReadAllText(file));
                foreach (var file in files)
                    Write(Path.Combine(copy, file.Key), file.Value);
                content = copy;
            }
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new BIServer.Server(port, BIServer.Content.Load(content));
            Server.Start();
        }

        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public BIServer.Server Server { get; }

        /// <summary>"http://127.0.0.1:port/"</summary>
        public string Url => Server.BaseUrl;

        public void Dispose()
        {
            Server.Dispose();
            if (copy != null) Directory.Delete(copy, true);
        }
    }
}
