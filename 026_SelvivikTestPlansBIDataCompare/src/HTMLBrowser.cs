using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// A page loader over WPF's web browser: it navigates, tells when a page has loaded and reads
    /// elements of the loaded page by id.
    /// </summary>
    public class HTMLBrowser
    {
        public HTMLBrowser()
        {
            Wb1 = new WebBrowser();
            Wb1.LoadCompleted += (s, e) => Navigation?.Invoke(this, EventArgs.Empty);
        }

        public WebBrowser Wb1 { get; }

        /// <summary>Set once the page's web session has been read.</summary>
        public bool IsWebSessionCleared { get; set; }

        /// <summary>A page has loaded.</summary>
        public event EventHandler Navigation;

        public void Navigate(string url)
        {
            Wb1.Navigate(url);
        }

        /// <summary>The loaded page's element of that id, or null.</summary>
        public dynamic GetNodeFromSourceCode(string id)
        {
            dynamic document = Wb1.Document;
            return document == null ? null : document.getElementById(id);
        }

        /// <summary>The text of the loaded page's element of that id, or null.</summary>
        public string GetTextFromSourceCode(string id)
        {
            dynamic node = GetNodeFromSourceCode(id);
            return node == null ? null : (string)node.innerText;
        }
    }

    public static class WebBrowserExtensions
    {
        private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int option, IntPtr buffer, int bufferLength);

        /// <summary>Ends the browser's web session, so its session cookies are dropped before the next page.</summary>
        public static Task ClearCookiesAsync(this WebBrowser browser, int timeOut)
        {
            return Task.Run(() => InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0));
        }
    }
}
