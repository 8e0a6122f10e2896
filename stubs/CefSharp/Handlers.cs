// Stand-in for CefSharp (not served): the handler objects the program attaches to a browser, the
// JavaScript object repository and the DevTools client. With no engine, no handler is ever called
// back, nothing is bound and no DevTools command can run.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IRequestHandler { }
    public interface IDisplayHandler { }
    public interface IAccessibilityHandler { }
    public interface IDownloadHandler { }
    public interface IRenderProcessMessageHandler { }

    public class RequestHandler : IRequestHandler { }

    public class DisplayStateHandler : IDisplayHandler { }

    public class AccessibilityHandler : IAccessibilityHandler { }

    public class DownloadHandler : IDownloadHandler
    {
        public event EventHandler<DownloadItem> OnBeforeDownloadFired;
        public event EventHandler<DownloadItem> OnDownloadUpdatedFired;
    }

    public class RenderProcessMessageHandler : IRenderProcessMessageHandler
    {
        /// <summary>Whether a JavaScript context was created in a frame: never, with no engine.</summary>
        public bool ContextCreated { get; private set; }
    }

    public class JavascriptBindingEventArgs : EventArgs
    {
        public string ObjectName { get; set; }
        public bool IsCached { get; set; }
    }

    public interface IJavascriptObjectRepository
    {
        event EventHandler<JavascriptBindingEventArgs> ObjectBoundInJavascript;
    }

    internal sealed class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        public event EventHandler<JavascriptBindingEventArgs> ObjectBoundInJavascript;
    }

    public static class JavascriptObjects
    {
        public static IJavascriptObjectRepository NewRepository() { return new JavascriptObjectRepository(); }
    }

    public class PdfPrintSettings
    {
        public CefPdfPrintMarginType MarginType { get; set; }
        public double MarginTop { get; set; }
        public double MarginBottom { get; set; }
        public double MarginLeft { get; set; }
        public double MarginRight { get; set; }
        public bool HeaderFooterEnabled { get; set; }
        public bool BackgroundsEnabled { get; set; }
        public bool Landscape { get; set; }
    }
}

namespace CefSharp.DevTools
{
    public class DevToolsClient : IDisposable
    {
        public Page.PageClient Page { get; } = new Page.PageClient();
        public void Dispose() { }
    }
}

namespace CefSharp.DevTools.Page
{
    public class Viewport
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Scale { get; set; }
    }

    public class CaptureScreenshotResponse
    {
        public byte[] Data { get; set; }
    }

    public class PageClient
    {
        /// <summary>Fails: with no engine there is no page to capture.</summary>
        public Task<CaptureScreenshotResponse> CaptureScreenshotAsync(string format = null, int? quality = null, Viewport clip = null, bool? fromSurface = null, bool? captureBeyondViewport = null, bool? optimizeForSpeed = null)
        {
            var tcs = new TaskCompletionSource<CaptureScreenshotResponse>();
            tcs.SetException(new InvalidOperationException(CefSharp.NoEngine.Message));
            return tcs.Task;
        }
    }
}
