using System.Windows.Threading;
using CefSharp;

namespace Selvivik.Controls.Browser.Handlers
{
    /// <summary>
    /// The browser engine's process handler given to Cef.Initialize at start: it keeps the UI
    /// dispatcher the engine's work is posted to, the page the browsers start with and a state
    /// object of the caller (none at start).
    /// </summary>
    public class CefBrowserProcessHandler : IBrowserProcessHandler
    {
        public CefBrowserProcessHandler(Dispatcher dispatcher, string startPage, object state)
        {
            Dispatcher = dispatcher;
            StartPage = startPage;
            State = state;
        }

        public Dispatcher Dispatcher { get; private set; }

        public string StartPage { get; private set; }

        public object State { get; private set; }

        public void Dispose()
        {
            Dispatcher = null;
        }
    }
}
