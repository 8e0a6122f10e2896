using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Selvivik.Tests
{
    /// <summary>The stand-in BI server of stubs/, started on a free loopback port with its sample content.</summary>
    public sealed class BIServerFixture : IDisposable
    {
        public BIServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new BIServer.Server(port, BIServer.Content.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleContent")));
            Server.Start();
        }

        public BIServer.Server Server { get; }

        /// <summary>"http://127.0.0.1:port/"</summary>
        public string Url => Server.BaseUrl;

        public void Dispose() => Server.Dispose();
    }
}
