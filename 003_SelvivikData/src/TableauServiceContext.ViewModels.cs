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
        /// The views of a workbook, one model each, in the model's site namespace.
        /// </summary>
        public List<BIModel> GetWorkbookViews(BIModel model, string siteId, string workbookId)
        {
            List<BIModel> views = TableauListAll(model, "sites/" + siteId + "/workbooks/" + workbookId + "/views", 0);
            views.ForEach(v => v.Bi_namespace = model.Bi_namespace);
            return views;
        }

        /// <summary>
        /// The preview image (PNG) the server keeps for a view of a workbook.
        /// </summary>
        public byte[] GetTabViewPreviewImage(BIModel model, string siteId, string workbookId, string viewId)
        {
            string url = model.SAP_Rest_Url.Split(new string[] { "auth" }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()
                + "sites/" + siteId + "/workbooks/" + workbookId + "/views/" + viewId + "/previewImage";
            int timeout;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out timeout);
            WebHeaderCollection headerCollection = new WebHeaderCollection();
            headerCollection.Add("X-Tableau-auth", model.SessionId);
            using (var response = (HttpWebResponse)HttpWebUtility.RaiseHttpRequest(url, "GET", "image/png", timeout, ConfigSharedData.Instance.ConfigSettings["WebRequestUserAgent"].ToString(), headerCollection, model.Additional_cookie, string.Empty))
            using (MemoryStream image = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(image);
                return image.ToArray();
            }
        }
    }
}
