namespace Selvivik.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using Selvivik.Common;
    using Selvivik.Common.Helper;
    using Selvivik.Entities;

    public partial class TableauServiceContext
    {
        /// <summary>
        /// The views of a workbook of the given site (all pages), each with its view count and the
        /// workbook's id.
        /// </summary>
        public List<BIModel> GetWorkbookViews(BIModel model, string siteId, string workbookId)
        {
            int timeout = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
            List<BIModel> views = TableauListAll(model, "sites/" + siteId + "/workbooks/" + workbookId + "/views?includeUsageStatistics=true", timeout);
            views.ForEach(v => { v.Bi_namespace = model.Bi_namespace; if (string.IsNullOrEmpty(v.Workbook_id)) v.Workbook_id = workbookId; });
            return views;
        }

        /// <summary>The preview image (PNG bytes) of a view of a site's workbook.</summary>
        public byte[] GetTabViewPreviewImage(BIModel model, string siteId, string workbookId, string viewId)
        {
            return TableauRestBytes(model, "sites/" + siteId + "/workbooks/" + workbookId + "/views/" + viewId + "/previewImage");
        }

        /// <summary>The preview image (PNG bytes) of a site's workbook.</summary>
        public byte[] GetWorkBookImage(BIModel model, string siteId, string workbookId)
        {
            return TableauRestBytes(model, "sites/" + siteId + "/workbooks/" + workbookId + "/previewImage");
        }

        /// <summary>The body of a GET to the model's REST address plus relativeUrl, with its session.</summary>
        private byte[] TableauRestBytes(BIModel model, string relativeUrl)
        {
            HttpWebUtility.Set_ServicePointManagerParams();
            int timeOut = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeOut);
            string url = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() + relativeUrl;
            string webUserAgent = ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString();
            WebHeaderCollection headers = new WebHeaderCollection();
            headers.Add("X-Tableau-auth", model.SessionId);
            using (HttpWebResponse response = (HttpWebResponse)HttpWebUtility.RaiseHttpRequest(url, "GET", "*/*", timeOut, webUserAgent, headers, model.Additional_cookie, "application/octet-stream"))
            using (Stream body = response.GetResponseStream())
            using (MemoryStream bytes = new MemoryStream())
            {
                body.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
    }
}
