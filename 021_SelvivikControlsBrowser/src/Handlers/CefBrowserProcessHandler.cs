using System;
using System.Windows.Threading;
using CefSharp;

namespace Selvivik.Controls.Browser.Handlers
{
    /// <summary>
    /// The browser engine's process-wide handler, given to Cef.Initialize at the start: it keeps
    /// the UI dispatcher, the address the engine starts on, and the work to run on the UI thread
    /// once the engine's context is ready.
    /// </summary>
    public class CefBrowserProcessHandler : IBrowserProcessHandler
    {
        private Dispatcher _dispatcher;
        private Action _onContextInitialized;

        public CefBrowserProcessHandler(Dispatcher dispatcher, string startUrl, Action onContextInitialized)
        {
            _dispatcher = dispatcher;
            StartUrl = startUrl;
            _onContextInitialized = onContextInitialized;
        }

        public string StartUrl { get; private set; }

        /// <summary>
        /// Runs the given work on the UI thread; does nothing once disposed or when none was given.
        /// </summary>
        public void OnContextInitialized()
        {
            Action action = _onContextInitialized;
            if (action == null || _dispatcher == null)
                return;
            _dispatcher.BeginInvoke(action);
        }

        public void Dispose()
        {
            _onContextInitialized = null;
            _dispatcher = null;
        }
    }
}
