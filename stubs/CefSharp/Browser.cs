// Stand-in for CefSharp (not served). There is no browser engine here: Cef.Initialize reports
// failure, no browser is ever created, scripts answer with a failed JavascriptResponse, cookie
// calls set nothing and find nothing. No page or data is invented.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp.DevTools;

namespace CefSharp
{
    internal static class NoEngine
    {
        public const string Message = "No browser engine is available.";

        public static Task<JavascriptResponse> Failed()
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = Message });
        }
    }

    public enum LogSeverity { Default, Verbose, Info, Warning, Error, Fatal, Disable }

    public enum CefErrorCode { None = 0, Failed = -2, Aborted = -3, UnknownUrlScheme = -302 }

    public enum CefPdfPrintMarginType { Default, None, Custom }

    public enum PaintElementType { View, Popup }

    public enum KeyEventType { RawKeyDown, KeyDown, KeyUp, Char }

    public enum CefEventFlags { None = 0 }

    public enum LogSeverityLevel { Default, Verbose, Info, Warning, Error }

    public abstract class CefSettingsBase
    {
        public bool PersistSessionCookies { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public int RemoteDebuggingPort { get; set; }
        public bool MultiThreadedMessageLoop { get; set; }
        public bool ExternalMessagePump { get; set; }
        public bool WindowlessRenderingEnabled { get; set; }
        public string LogFile { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Sets only disable-gpu-compositing in this stub; CefSharp's version also adds other
        /// switches, disable-gpu among them, for faster off-screen rendering.
        /// </summary>
        public void SetOffScreenRenderingBestPerformanceArgs()
        {
            CefCommandLineArgs["disable-gpu-compositing"] = "1";
        }

        public void DisableGpuAcceleration()
        {
            CefCommandLineArgs["disable-gpu"] = "1";
        }
    }

    public interface IBrowserProcessHandler : IDisposable
    {
    }

    public static class Cef
    {
        /// <summary>
        /// Never true here, since Initialize always clears it; in CefSharp it becomes true after a
        /// successful Initialize.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Returns false: the engine cannot be started here.</summary>
        public static bool Initialize(CefSettingsBase settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            IsInitialized = false;
            return false;
        }

        /// <summary>
        /// Only clears the flag in this stub; CefSharp's Shutdown also stops the engine and its
        /// browsers.
        /// </summary>
        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public static class CefSharpSettings
    {
        public static bool WcfEnabled { get; set; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public interface IJavascriptCallback : IDisposable
    {
        Task<JavascriptResponse> ExecuteAsync(params object[] parms);
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public bool Secure { get; set; }
        public bool HttpOnly { get; set; }
        public DateTime? Expires { get; set; }
        public DateTime Creation { get; set; }
        public Enums.CookieSameSite SameSite { get; set; }
    }

    public interface ICompletionCallback { }

    public interface ISetCookieCallback { }

    public interface ICookieManager
    {
        bool SetCookie(string url, Cookie cookie, ISetCookieCallback callback = null);
        Task<List<Cookie>> VisitUrlCookiesAsync(string url, bool includeHttpOnly);
    }

    internal sealed class NoEngineCookieManager : ICookieManager
    {
        /// <summary>
        /// SetCookie always answers false here; CefSharp answers false only when the cookie cannot
        /// be set, such as for an invalid url.
        /// </summary>
        public bool SetCookie(string url, Cookie cookie, ISetCookieCallback callback = null) { return false; }
        /// <summary>
        /// Always an empty list here, whereas CefSharp returns the cookies stored for the url.
        /// </summary>
        public Task<List<Cookie>> VisitUrlCookiesAsync(string url, bool includeHttpOnly) { return Task.FromResult(new List<Cookie>()); }
    }

    public class RequestContextSettings
    {
        public bool PersistSessionCookies { get; set; }
        public string CachePath { get; set; }
    }

    public interface IRequestContext { ICookieManager GetCookieManager(ICompletionCallback callback); }

    public class RequestContext : IRequestContext
    {
        public RequestContext() { }
        public RequestContext(RequestContextSettings settings) { Settings = settings; }
        public RequestContextSettings Settings { get; }
        /// <summary>
        /// Each call returns a new manager that stores nothing, unlike CefSharp, which returns the
        /// context's own cookie manager.
        /// </summary>
        public ICookieManager GetCookieManager(ICompletionCallback callback) { return new NoEngineCookieManager(); }
    }

    public class KeyEvent
    {
        public KeyEventType Type { get; set; }
        public int WindowsKeyCode { get; set; }
        public int NativeKeyCode { get; set; }
        public CefEventFlags Modifiers { get; set; }
        public bool FocusOnEditableField { get; set; }
        public bool IsSystemKey { get; set; }
    }

    public interface IFrame : IDisposable
    {
        bool IsMain { get; }
        string Url { get; }
        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null, bool useImmediatelyInvokedFuncExpression = false);
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
        void LoadHtml(string html, bool base64Encode);
    }

    public interface IBrowserHost : IDisposable
    {
        void Invalidate(PaintElementType type);
        void SendKeyEvent(KeyEvent keyEvent);
        void SetFocus(bool focus);
    }

    public interface IBrowser : IDisposable
    {
        IBrowserHost GetHost();
        DevToolsClient GetDevToolsClient();
        IFrame MainFrame { get; }
    }

    public class DownloadItem
    {
        public string FullPath { get; set; }
        public string SuggestedFileName { get; set; }
        public string Url { get; set; }
        public bool IsComplete { get; set; }
        public int PercentComplete { get; set; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public LogSeverity Level { get; set; }
        public string Message { get; set; }
        public string Source { get; set; }
        public int Line { get; set; }
    }

    public class StatusMessageEventArgs : EventArgs
    {
        public string Value { get; set; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public CefErrorCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public string FailedUrl { get; set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public string Url { get; set; }
        public int HttpStatusCode { get; set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public bool IsLoading { get; set; }
        public bool CanGoBack { get; set; }
        public bool CanGoForward { get; set; }
    }

    public class JavascriptMessageReceivedEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public object Message { get; set; }
    }

    public interface IWebBrowser : IDisposable
    {
        event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        event EventHandler<StatusMessageEventArgs> StatusMessage;
        event EventHandler<LoadErrorEventArgs> LoadError;
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        event EventHandler<JavascriptMessageReceivedEventArgs> JavascriptMessageReceived;
        string Address { get; }
        bool IsBrowserInitialized { get; }
        IRequestContext RequestContext { get; }
        void Load(string url);
        void LoadHtml(string html, string url);
        IBrowserHost GetBrowserHost();
        IBrowser GetBrowser();
        IFrame GetMainFrame();
        Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null);
        void ExecuteScriptAsync(string script);
    }
}

namespace CefSharp.Enums
{
    public enum CookieSameSite { Unspecified, NoRestriction, LaxMode, StrictMode }
}
