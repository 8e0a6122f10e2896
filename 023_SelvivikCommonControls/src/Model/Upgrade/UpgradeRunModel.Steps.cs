using Selvivik.Common;
using Selvivik.Data;
using Selvivik.Entities;
using System.Data;
using System.Linq;

namespace Selvivik.CommonControls.Model.Upgrade
{
    public partial class UpgradeRunModel
    {
        /// <summary>
        /// The browser steps for a Tableau view of the given connection: the view's embed
        /// parameters (its worksheet, the row limit, data set type, refresh and default filters)
        /// built as the view runs build them, then the steps for those parameters.
        /// </summary>
        internal DataTable GetSeleniumStepsForRun(BIModel model)
        {
            int rowsCount = Settings.CompareRowsCount;
            if (rowsCount <= 0)
            {
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowsCount);
            }
            TableauInitializationParameters initParams = new TableauInitializationParameters(new TableauDataService().ConstructDashboardUrl(model));
            initParams.WorksheetName = SeleniumDriverPool.Modify_names(this.Model.ReportPath.Split('/').Last());
            initParams.MaxRows = rowsCount;
            initParams.DataSetType = this.Model.Data_ResultSet.ToString();
            initParams.RefreshData = this.Model.RefreshReportData;
            initParams.DownloadDefaultFilters = Settings.CompareFilters;
            return GetSeleniumStepsForRun(initParams);
        }
    }
}
