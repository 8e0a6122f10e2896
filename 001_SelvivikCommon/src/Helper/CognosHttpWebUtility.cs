/*
 * Splits query-string-style text into KeyVal pairs and joins KeyVal pairs back into an encoded
 * query string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using Selvivik.Common;

namespace Selvivik.Common.Helper
{
    public class CognosHttpWebUtility
    {
        /// <summary>
        /// Keys are matched ignoring case: any containing B_ACTION are dropped, any containing
        /// UI.OBJECT are stored as ui.object, and the rest are URL-encoded. Values are looked up by
        /// the raw key. For example "a=1&amp;b_action=x&amp;UI.Object=/c" with isUrl false yields
        /// a=1 and ui.object=/c.
        /// </summary>
        public static KeyValCollection ParseUrl(string url, bool isUrl = true)
        {
            KeyValCollection keyVal = new KeyValCollection();
            if (!string.IsNullOrEmpty(url))
            {
                System.Collections.Specialized.NameValueCollection nv = HttpUtility.ParseQueryString(url);
                if (isUrl)
                {
                    // With isUrl, the value of the first parsed pair is also stored under Url,
                    // ahead of the others.
                    keyVal.Add(new KeyVal() { Key = "Url", Value = nv[0] });
                }
                foreach (var n in nv)
                {
                    if (n != null)
                    {
                        if (!string.IsNullOrEmpty(n.ToString()) && !n.ToString().ToUpper().Contains("B_ACTION"))
                        {
                            if (n.ToString().ToUpper().Contains("UI.OBJECT"))
                            {
                                keyVal.Add(new KeyVal() { Key = "ui.object", Value = nv[n.ToString()] });
                            }
                            else
                            {
                                keyVal.Add(new KeyVal() { Key = HttpUtility.UrlEncode(n.ToString()), Value = nv[n.ToString()] });
                            }

                        }
                    }
                }
            }
            return keyVal;
        }
        /// <summary>
        /// Entries with a null or empty key are skipped. Only values are escaped, so keys must
        /// already be encoded, and a null value with a non-empty key throws from
        /// Uri.EscapeDataString.
        /// </summary>
        public static string ConstructQueryString(List<KeyVal> parameters)
        {
            var items = new List<string>();
            foreach (var item in parameters)
            {
                if (!string.IsNullOrEmpty(item.Key))
                {
                    items.Add(string.Concat(item.Key, "=", Uri.EscapeDataString(item.Value)));
                }
            }
            return string.Join("&", items.ToArray());
        }
    }
}
