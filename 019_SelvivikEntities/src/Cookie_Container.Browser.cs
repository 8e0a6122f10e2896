using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Controls;
using Selvivik.Common.Behaviors;

namespace Selvivik.Entities
{
    public partial class Cookie_Container
    {
        private const int INTERNET_COOKIE_HTTPONLY = 0x00002000;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        /// <summary>
        /// Signs the user in through the program's own web browser (single sign-on the browser
        /// does for the Windows user); the session's cookies end in the user's Additional_cookie.
        /// </summary>
        public static void CreateBrowserBasedCookie(BIModel user)
        {
            ApplicationDispatcher.Instance.Dispatch(() => user.NavigateWebBrowser(user));
        }

        /// <summary>
        /// The cookies the web browser holds for the user's home address, those the page's
        /// script may not read included; null when the browser has none. A cookie whose value a
        /// cookie container refuses is left out.
        /// </summary>
        public static CookieContainer GetWebBrowserCookieContainer(WebBrowser webBrowser, BIModel model)
        {
            Uri uri = new Uri(GetRootUrl(model, true));
            int size = 0;
            InternetGetCookieEx(uri.ToString(), null, null, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero);
            if (size <= 0)
                return null;
            StringBuilder data = new StringBuilder(size);
            if (!InternetGetCookieEx(uri.ToString(), null, data, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
                return null;
            CookieContainer container = new CookieContainer();
            foreach (string pair in data.ToString().Split(';'))
            {
                int equals = pair.IndexOf('=');
                if (equals <= 0)
                    continue;
                try
                {
                    container.Add(new Cookie(pair.Substring(0, equals).Trim(), pair.Substring(equals + 1).Trim(), "/", uri.Host));
                }
                catch (CookieException)
                {
                    // a value a cookie may not carry (a comma or semicolon) is left out
                }
            }
            return container;
        }
    }
}
