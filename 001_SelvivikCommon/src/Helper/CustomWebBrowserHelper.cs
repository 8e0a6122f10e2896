/*
 * Reaches past the WPF WebBrowser control to its underlying WebBrowser2 COM object so zoom and
 * navigation can be driven through ExecWB and Navigate directly. Convert is the shared entry
 * point: Zoom and Navigate both call it first and skip their command when it returns null. Every
 * exception in those two is caught and logged, so callers never see one.
 */
using System;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using Selvivik.Common.Logging;


namespace Selvivik.Common.Helper
{
    //GET A WEBBROWSER BEYOND THE LIMIT OF THE WPF FRONT END
    public static class CustomWebBrowserHelper
    {
        public static Uri URI_ABOUT_BLANK = new Uri("about:blank");
        private static readonly Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

        /// <summary>
        /// Makes sure a document exists, then asks that document's service provider for the browser
        /// service identified by SID_SWebBrowserApp with the WebBrowser2 interface id. Returns null
        /// when there is no provider.
        /// </summary>
        public static WebBrowser2 Convert(WebBrowser browser) //this method will return the underlying "WebBrowser2" COM object queried with SID_SWebBrowserApp
        {
            if (browser.Document == null)
                browser.Navigate(URI_ABOUT_BLANK);

            IServiceProvider serviceProvider = (IServiceProvider)browser.Document;
            Guid serviceGuid = SID_SWebBrowserApp;
            Guid iid = typeof(WebBrowser2).GUID;

            if (serviceProvider != null)
                return (WebBrowser2)serviceProvider.QueryService(ref serviceGuid, ref iid);

            return null;
        }

        public static void Zoom(WebBrowser browser, double factor)
        {
            // The command takes a whole percentage and the cast truncates, so 1.5 gives 150 and
            // 1.255 gives 125.
            object param = (int)(factor * 100);

            try
            {
                WebBrowser2 webBrowser = Convert(browser);

                if (webBrowser != null)
                    webBrowser.ExecWB(OLECMDID.OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref param, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        public static void Navigate(WebBrowser browser, String url)
        {
            Object oFlags = 4;
            Object oTargetFrameName = 0, oPostData = 0, oHeaders = 0;

            try
            {
                WebBrowser2 webBrowser = Convert(browser);
                if (webBrowser != null)
                    webBrowser.Navigate( //final call to navigate - go to the specific url with the correct parameters assigned
                        url,
                        ref oFlags,
                        ref oTargetFrameName,
                        ref oPostData,
                        ref oHeaders);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }

}
