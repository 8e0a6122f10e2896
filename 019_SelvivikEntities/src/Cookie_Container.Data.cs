using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>
        /// The report's bytes for a caller that waits for them (see Download11GFileBytes_async).
        /// </summary>
        public static byte[] Download11GFileBytes(string url, CookieContainer cookie, int timeout, BIModel bimodel, BIModelType bimodel_type = BIModelType.Report)
        {
            return Task.Run(() => Download11GFileBytes_async(url, cookie, timeout, bimodel, bimodel_type)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Ends the web browser's session, so the session cookies of an earlier sign-in are gone
        /// before the cookies of the user about to be shown are set.
        /// </summary>
        public static void ClearWebBrowserCookies()
        {
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
        }
    }
}
