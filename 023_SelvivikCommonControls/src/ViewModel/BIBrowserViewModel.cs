using System;
using System.Net;
using Selvivik.Common.Logging;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Entities;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// The BI browser window's model: opens the BI connection's address in the embedded browser with
    /// the session cookies, and hands the cookies the browser then holds back to the connection.
    /// </summary>
    public class BIBrowserViewModel
    {
        /// <summary>Raised with a bool sender (the dialog result) to close the window.</summary>
        public event EventHandler RequestClose;

        public EdgeBrowserControl ContentControl { get; } = new EdgeBrowserControl();

        public BIModel BIModel { get; set; }

        public void Navigate()
        {
            this.ContentControl.Init_EdgeBrowser(this.BIModel.Url, this.BIModel.Url, Guid.NewGuid().ToString(), this.BIModel.GetCookiesList(), 0, true);
        }

        /// <summary>
        /// Keeps the browser's cookies for the connection's address as the connection's session cookies.
        /// </summary>
        public void CaptureCookies()
        {
            try
            {
                CookieContainer container = new CookieContainer();
                foreach (Cookie cookie in this.ContentControl.GetCookies(this.BIModel.Url))
                {
                    container.Add(cookie);
                }
                if (container.Count > 0)
                {
                    this.BIModel.Cookie = container;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
