// Stand-in for CefSharp.Wpf (not served): ChromiumWebBrowser is a plain WPF control with the
// browser's members. There is no engine behind it: it never becomes initialised, shows a notice
// instead of a page, scripts answer with a failed JavascriptResponse, printing reports failure, and
// the calls that need a live browser throw as they do before the browser exists.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CefSharp.Wpf
{
    public interface IWpfWebBrowser : IWebBrowser
    {
    }

    public class CefSettings : CefSettingsBase
    {
    }

    public class ChromiumWebBrowser : Control, IWpfWebBrowser
    {
        private const string NoEngine = "No browser engine is available.";

        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(
            "Address", typeof(string), typeof(ChromiumWebBrowser),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty WebBrowserProperty = DependencyProperty.Register(
            "WebBrowser", typeof(IWpfWebBrowser), typeof(ChromiumWebBrowser), new PropertyMetadata(null));

        public static readonly DependencyProperty IsBrowserInitializedProperty = DependencyProperty.Register(
            "IsBrowserInitialized", typeof(bool), typeof(ChromiumWebBrowser),
            new PropertyMetadata(false, (o, e) => ((ChromiumWebBrowser)o).IsBrowserInitializedChanged?.Invoke(o, e)));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(ChromiumWebBrowser),
            new PropertyMetadata(null, (o, e) => ((ChromiumWebBrowser)o).TitleChanged?.Invoke(o, e)));

        static ChromiumWebBrowser()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(TextBlock.TextProperty, NoEngine);
            text.SetValue(TextBlock.ForegroundProperty, Brushes.Gray);
            text.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            TemplateProperty.OverrideMetadata(typeof(ChromiumWebBrowser),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(ChromiumWebBrowser)) { VisualTree = text }));
        }

        public ChromiumWebBrowser()
        {
            WebBrowser = this;
        }

        public ChromiumWebBrowser(string initialAddress) : this()
        {
            Address = initialAddress;
        }

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;
        public event DependencyPropertyChangedEventHandler TitleChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<JavascriptMessageReceivedEventArgs> JavascriptMessageReceived;

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public IWpfWebBrowser WebBrowser
        {
            get { return (IWpfWebBrowser)GetValue(WebBrowserProperty); }
            set { SetValue(WebBrowserProperty, value); }
        }

        /// <summary>
        /// Stays false in this stub, so IsBrowserInitializedChanged never fires; in CefSharp it
        /// turns true once the underlying browser has been created.
        /// </summary>
        public bool IsBrowserInitialized
        {
            get { return (bool)GetValue(IsBrowserInitializedProperty); }
        }

        /// <summary>
        /// Nothing here ever sets it, so it stays null and TitleChanged never fires; CefSharp
        /// updates it from the loaded page's title.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
        }

        public bool IsDisposed { get; private set; }

        public IRequestContext RequestContext { get; set; }
        public IRequestHandler RequestHandler { get; set; }
        public IDisplayHandler DisplayHandler { get; set; }
        public IAccessibilityHandler AccessibilityHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IRenderProcessMessageHandler RenderProcessMessageHandler { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = JavascriptObjects.NewRepository();

        /// <summary>
        /// Only stores the address in this stub; in CefSharp, Load loads the url in the browser.
        /// </summary>
        public void Load(string url)
        {
            Address = url;
        }

        /// <summary>Nothing is rendered: there is no engine.</summary>
        public void LoadHtml(string html, string url)
        {
        }

        public IBrowser GetBrowser()
        {
            throw new InvalidOperationException(NoEngine);
        }

        public IBrowserHost GetBrowserHost()
        {
            throw new InvalidOperationException(NoEngine);
        }

        public IFrame GetMainFrame()
        {
            throw new InvalidOperationException(NoEngine);
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = NoEngine });
        }

        public void ExecuteScriptAsync(string script)
        {
        }

        /// <summary>Reports failure: no page can be printed.</summary>
        public Task<bool> PrintToPdfAsync(string path, PdfPrintSettings settings = null)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Does nothing in this stub; CefSharp changes the browser's zoom level.
        /// </summary>
        public void SetZoomLevel(double zoomLevel)
        {
        }

        /// <summary>
        /// Opens no window here, unlike CefSharp, which shows the DevTools for the browser.
        /// </summary>
        public void ShowDevTools(object windowInfo = null, int inspectElementAtX = 0, int inspectElementAtY = 0)
        {
        }

        public void CloseDevTools()
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
