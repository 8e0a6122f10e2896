using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using Selvivik.Controls.EdgeBrowser.ViewModels;

namespace Selvivik.Controls.EdgeBrowser.Views
{
    /// <summary>
    /// An embedded Edge (WebView2) browser for the report and dashboard pickers: it opens a page with
    /// the BI session's cookies (EdgeBrowserControlViewModel) and runs the pickers' scripts in it.
    /// </summary>
    public class EdgeBrowserControl : UserControl, IDisposable
    {
        private readonly WebView2 webView = new WebView2();

        public EdgeBrowserControl()
        {
            this.Content = this.webView;
        }

        public void Init_EdgeBrowser(string url, string cookieUrl, string instanceId, List<Cookie> cookies, int testPlanId, bool applyCookiesInHeaders)
        {
            EdgeBrowserControlViewModel viewModel = new EdgeBrowserControlViewModel(cookieUrl, instanceId, cookies, Visibility.Collapsed, testPlanId, applyCookiesInHeaders);
            viewModel.BrowserCookies = cookies;
            viewModel.WebBrowser = this.webView;
            this.DataContext = viewModel;
            _ = viewModel.InitializeAsync(url);
        }

        public void Navigate(string url)
        {
            if (this.webView.CoreWebView2 != null)
            {
                this.webView.CoreWebView2.Navigate(url);
            }
            else
            {
                this.webView.Source = new Uri(url);
            }
        }

        /// <summary>
        /// The address the browser shows.
        /// </summary>
        public Uri GetSource()
        {
            return this.webView.Source;
        }

        /// <summary>
        /// Runs a script in the page and returns its value (null for none); the window keeps
        /// handling its messages while the script runs.
        /// </summary>
        public object ExecuteJavaScript(string script)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                return this.Dispatcher.Invoke(() => this.ExecuteJavaScript(script));
            }
            if (this.webView.CoreWebView2 == null)
            {
                throw new InvalidOperationException("The browser is not initialized.");
            }
            Task<string> task = this.webView.CoreWebView2.ExecuteScriptAsync(script);
            DispatcherFrame frame = new DispatcherFrame();
            task.ContinueWith(t => frame.Continue = false, TaskScheduler.Default);
            Dispatcher.PushFrame(frame);
            return JsonConvert.DeserializeObject(task.Result);
        }

        /// <summary>
        /// True once the browser has started loading its page.
        /// </summary>
        public bool CanUseBrowser
        {
            get
            {
                EdgeBrowserControlViewModel viewModel = this.DataContext as EdgeBrowserControlViewModel;
                return viewModel != null && viewModel.CanUseBrowser;
            }
        }

        /// <summary>
        /// Runs a script in the page (on the control's thread) and gives its value, null for none.
        /// </summary>
        public async Task<object> RunScriptAsync(string script)
        {
            string json = await this.webView.CoreWebView2.ExecuteScriptAsync(script);
            return JsonConvert.DeserializeObject(json);
        }

        /// <summary>
        /// The page as the browser shows it, as a PNG image.
        /// </summary>
        public async Task<byte[]> CaptureAsync()
        {
            using (System.IO.MemoryStream image = new System.IO.MemoryStream())
            {
                await this.webView.CoreWebView2.CapturePreviewAsync(Microsoft.Web.WebView2.Core.CoreWebView2CapturePreviewImageFormat.Png, image);
                return image.ToArray();
            }
        }

        /// <summary>
        /// The cookies the browser holds for an address (none before it has started).
        /// </summary>
        public List<Cookie> GetCookies(string uri)
        {
            if (this.webView.CoreWebView2 == null)
            {
                return new List<Cookie>();
            }
            var task = this.webView.CoreWebView2.CookieManager.GetCookiesAsync(uri);
            DispatcherFrame frame = new DispatcherFrame();
            task.ContinueWith(t => frame.Continue = false, TaskScheduler.Default);
            Dispatcher.PushFrame(frame);
            return task.Result.Select(c => c.ToSystemNetCookie()).ToList();
        }

        public void Dispose()
        {
            EdgeBrowserControlViewModel viewModel = this.DataContext as EdgeBrowserControlViewModel;
            if (viewModel != null)
            {
                viewModel.DisposeViewModel();
            }
            this.webView.Dispose();
        }
    }
}
