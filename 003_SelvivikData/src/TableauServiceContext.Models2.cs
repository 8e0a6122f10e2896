namespace Selvivik.Data
{
    using System.Collections.Generic;
    using Selvivik.Common;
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
            views.ForEach(v => { if (string.IsNullOrEmpty(v.Workbook_id)) v.Workbook_id = workbookId; });
            return views;
        }
    }
}
