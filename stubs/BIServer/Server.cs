// Stand-in BI server (not a real BI server): an HttpListener on 127.0.0.1 that hands each request to
// the first tool handler that takes it. Each tool's protocol is a handler of its own file.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace BIServer
{
    /// <summary>A tool's protocol: takes the requests it knows and answers them from the content.</summary>
    public interface IToolHandler
    {
        bool TryHandle(Exchange exchange);
    }

    public sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<IToolHandler> handlers = new List<IToolHandler>();

        public Server(int port, Content content)
        {
            Content = content;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Prefixes.Add("http://localhost:" + port + "/");
            // One line a tool: the handlers are asked in this order.
            handlers.Add(new Obiee(this));
            handlers.Add(new SignIn());
            handlers.Add(new PowerBI());
            handlers.Add(new BusinessObjects());
            handlers.Add(new Cognos());
            handlers.Add(new BIPublisher());
            handlers.Add(new Tableau());
            handlers.Add(new MicroStrategy());
        }

        public Content Content { get; }
        public string BaseUrl { get; }
        public Sessions Sessions { get; } = new Sessions();

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "BIServer" }.Start();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var exchange = new Exchange(context, this);
            try
            {
                bool handled = false;
                foreach (var handler in handlers)
                    if (handled = handler.TryHandle(exchange)) break;
                if (!handled) exchange.Text(404, "text/plain", "Not found: " + context.Request.HttpMethod + " " + context.Request.RawUrl);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(context.Request.RawUrl + ": " + ex);
                try { exchange.Text(500, "text/plain", ex.Message); } catch (Exception) { }
            }
            finally
            {
                try { context.Response.Close(); } catch (Exception) { }
            }
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }
    }
}
