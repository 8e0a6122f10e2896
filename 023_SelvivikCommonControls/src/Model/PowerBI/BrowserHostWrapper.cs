using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Selvivik.Common.Logging;
using Selvivik.Controls.Browser;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// Works on the Power BI report shown in a pooled browser, found by the browser's pool key.
    /// </summary>
    public class BrowserHostWrapper
    {
        private static readonly BrowserHostWrapper instance = new BrowserHostWrapper();

        public static BrowserHostWrapper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Captures the present state of the report as a bookmark through the Power BI JavaScript
        /// API. Returns null when the browser or the report gives none.
        /// </summary>
        public async Task<ReportBookmark> CreateBookmarkAsync(string browserId)
        {
            try
            {
                using (BrowserProcess browser = new BrowserProcess(string.Empty, string.Empty, null, browserId, false, null))
                {
                    await browser.ExecuteJavaScript("window.capturedBookmark = null; powerbi.embeds[0].bookmarksManager.capture().then(function (bookmark) { window.capturedBookmark = JSON.stringify(bookmark); });");
                    object captured = await browser.ExecuteJavaScript("return window.capturedBookmark;");
                    if (captured == null)
                    {
                        return null;
                    }
                    JObject bookmark = JObject.Parse(captured.ToString());
                    return new ReportBookmark { Id = (string)bookmark["name"], Data = (string)bookmark["state"] };
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return null;
            }
        }
    }

    public class ReportBookmark
    {
        public string Id { get; set; }

        public string Data { get; set; }
    }
}
