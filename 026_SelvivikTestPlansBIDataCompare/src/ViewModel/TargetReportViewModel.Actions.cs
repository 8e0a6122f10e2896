using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Views;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    // The target report step's command targets, as the source report step (ReportViewModel.Actions)
    // has them.
    public partial class TargetReportViewModel
    {
        private bool _canDrag = true;

        /// <summary>Opens the reports browser on a side's connection; the chosen report becomes that side of the test case.</summary>
        private void AddReportFromBrowser(BIModel model, DataCompareModelType side)
        {
            if (model == null || DataCompare_Model == null)
                return;
            ReportsBrowser browser = new ReportsBrowser();
            // No report given: the browser opens the connection's portal, where a report is captured.
            browser.BindViewModel(model, null, Test_Plan != null ? Test_Plan.Id : 0);
            bool? result = browser.ShowDialog();
            if (result != true || browser.ViewModel == null || browser.ViewModel.Collection.Count == 0)
                return;
            DataCompareModel chosen = browser.ViewModel.Collection[0];
            if (side == DataCompareModelType.SourceReport)
            {
                DataCompare_Model.Source_Name = chosen.Source_Name;
                DataCompare_Model.Source_Path = chosen.Source_Path;
                DataCompare_Model.Source_Parameters = chosen.Source_Parameters;
            }
            else
            {
                DataCompare_Model.Target_Name = chosen.Source_Name;
                DataCompare_Model.Target_Path = chosen.Source_Path;
                DataCompare_Model.Target_Parameters = chosen.Source_Parameters;
            }
            DataCompare_Model.IsDirty = true;
            OnPropertyChanged(() => DataCompare_Model);
        }

        private void BrowseAndAddReportsSource(object obj) => AddReportFromBrowser(BIModel_One, DataCompareModelType.SourceReport);

        private void BrowseAndAddReportsTarget(object obj) => AddReportFromBrowser(BIModel_Two, DataCompareModelType.TargetReport);

        // A GO URL names a report on its side's connection: the browser's GO-URL import reads it.
        private void ImportGoUrlsSource(object obj) => BrowseAndAddReportsSource(obj);

        private void ImportGoUrlsTarget(object obj) => BrowseAndAddReportsTarget(obj);

        /// <summary>Stores the test case: the step raises its save, as its save-to-database does.</summary>
        private void SaveAction(object saveType)
        {
            Logger4Net.Write(LogLevel.Info, "Saving the data-compare test case" + (string.IsNullOrEmpty(saveType as string) ? string.Empty : " (" + saveType + ")"));
            SaveCollectionToDb();
        }

        /// <summary>The fetch of the target report run for a single test case (the command and the bookmark refresh).</summary>
        private void ExecuteTargetReportAction(object obj)
        {
            var model = obj as DataCompareModel ?? DataCompare_Model;
            if (model == null)
                return;
            ExecuteTargetReportAction(new List<DataCompareModel> { model });
        }

        /// <summary>Shows the step's embedded browser in a window of its own (as the source step does).</summary>
        private void ShowBrowserAction(object obj)
        {
            if (obj == null || BrowserControl == null)
                return;
            RadWindow browserWindow = new RadWindow
            {
                Content = BrowserControl,
                Height = SystemParameters.PrimaryScreenHeight * 0.75,
                Width = SystemParameters.PrimaryScreenWidth * 0.75,
                ResizeMode = ResizeMode.CanResizeWithGrip,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Header = "Report - Browser",
                Owner = Application.Current.MainWindow
            };
            browserWindow.Show();
        }

        /// <summary>Closes the test case: the plan is told, as the other steps' close does.</summary>
        private void CloseAction()
        {
            EventsHandler.RaiseOnDCTestCaseClose(Test_Plan, new CommonEventArgs { Data = DataCompare_Model });
        }

        // The Tableau filter/parameter and Power BI bookmark/connection captures of the report step
        // belong to another version (see the README): these commands only log that they do not run here.
        private void CaptureNotRun(string what, object obj) => Logger4Net.Write(LogLevel.Info, what + " is not run in the data-compare target report step: " + System.Convert.ToString(obj));

        private void ViewFiltersAction(object category) => CaptureNotRun("Filters capture", category);

        private void ViewParametersAction(object category) => CaptureNotRun("Tableau parameters capture", category);

        private void GetBookmarksAction(object obj) => CaptureNotRun("Bookmarks capture", obj);

        private void CaptureConnectionAction(object obj) => CaptureNotRun("Connection capture", obj);
    }

    /// <summary>Brings the Tableau filters captured on the two sides of a test case together.</summary>
    internal class TableauHelper
    {
        public static TableauHelper Instance { get; } = new TableauHelper();

        /// <summary>
        /// The filters of one filter group as captured on the source and the target side, keyed
        /// "Source" and "Target"; the test case's capture keeps them side by side.
        /// </summary>
        public Dictionary<string, object> UpdateFiltersToCaptureModel(DataCompareModel captureModel, object sourceFilters, object targetFilters)
        {
            return new Dictionary<string, object> { { "Source", sourceFilters }, { "Target", targetFilters } };
        }
    }
}
