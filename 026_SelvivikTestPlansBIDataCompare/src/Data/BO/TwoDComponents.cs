using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Threading.Tasks;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare.Data.BO
{
    /// <summary>
    /// The data of a report page. A page with its own database connection and query is read by
    /// running the query on that connection; a page of a BI two-dimensional component is read from
    /// its server, which this program has no client for: that read fails as an unreachable server does.
    /// </summary>
    public static class TwoDComponents
    {
        public static Task<DataTable> GetPageData(string url, string projectId, string workbookId, string pageId, int maxRows, string tooLargeMessage, bool refresh, string authenticationType)
        {
            return GetPageData(url, projectId, workbookId, pageId, maxRows, tooLargeMessage, refresh, authenticationType, null, null, null, null, null);
        }

        public static Task<DataTable> GetPageData(string url, string projectId, string workbookId, string pageId, int maxRows, string tooLargeMessage, bool refresh, string authenticationType,
            Dictionary<string, string> connectionKwargs, object identities, DBModel dbModel, string additionalParams, string query)
        {
            return Task.Run(() =>
            {
                if (dbModel == null || string.IsNullOrWhiteSpace(query))
                {
                    throw new WebException("The page data server " + url + " could not be reached.", WebExceptionStatus.ConnectFailure);
                }
                DataSet ds = DBHelper.ExecuteTargetQuery(dbModel, query, "PAGE_DATA");
                DataTable data = ds != null && ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
                if (maxRows > 0 && data.Rows.Count > maxRows)
                {
                    throw new System.Exception(tooLargeMessage);
                }
                return data;
            });
        }
    }
}

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>The kinds of report a test case's side is.</summary>
    public enum BIObjectType
    {
        SOURCE_REPORT,
        TARGET_REPORT
    }

    /// <summary>
    /// The signed-in user and the category selected for row-level security on report pages.
    /// This program selects no category, so the reads run without an effective identity.
    /// </summary>
    public static class TwoDComponents
    {
        public static string LoginName
        {
            get { return System.Environment.UserName; }
        }

        public static SecurityCategory SelectedCategory { get; set; }
    }

    /// <summary>A row-level security category: its custom id is handed to the report as custom data.</summary>
    public class SecurityCategory
    {
        public object CustomID { get; set; }
    }
}
