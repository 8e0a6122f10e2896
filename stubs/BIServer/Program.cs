// Stand-in BI server (not a real BI server): starts the HTTP listener on a loopback port and answers
// the program's BI clients from the content folder given at the start, until Enter (at a terminal) or Ctrl+C.
//   BIServer.exe --port 9704 --content <folder>
using System;
using System.Threading;

namespace BIServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 9704;
            string content = "SampleContent";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--content") content = args[i + 1];
            }
            using (var server = new Server(port, Content.Load(content)))
            {
                server.Start();
                Console.WriteLine("Stand-in BI server on " + server.BaseUrl + " from " + content);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                // Enter at a terminal stops it, read a character at a time; a redirected input is not read.
                if (!Console.IsInputRedirected)
                    new Thread(() => { int c; while ((c = Console.In.Read()) >= 0) if (c == '\n' || c == '\r') { stop.Set(); return; } }) { IsBackground = true }.Start();
                stop.WaitOne();
            }
            return 0;
        }
    }
}
