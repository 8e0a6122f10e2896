using System;
using System.IO;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Wpf;

namespace Selvivik.Controls.Browser.Controllers
{
    /// <summary>
    /// Shows a PDF file (a report page's export) in the embedded Edge browser, which displays PDF itself.
    /// </summary>
    public class PdfViewBrowserControl : UserControl, IDisposable
    {
        private readonly WebView2 webView;

        public PdfViewBrowserControl(string pdfPath)
        {
            this.webView = new WebView2 { Source = new Uri(Path.GetFullPath(pdfPath)) };
            this.Content = this.webView;
        }

        public void Dispose()
        {
            this.webView.Dispose();
        }
    }
}
