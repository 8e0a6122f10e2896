/*
 * Holds the report step's command handlers and connection-tree actions. The connection trees on
 * the shared TreeModelData are narrowed to the plan's connections, and connections are removed
 * from the store and then from the tree. Reports picked in a ReportsBrowser dialog, or built from
 * a loaded page's address, are copied onto the source or target side of DataCompare_Model. Saves
 * go through SaveTestCases with failures logged. Errors from connection actions reach the user
 * through ShowAlert on the UI dispatcher, and the Tableau and Power BI capture commands only write
 * a log line.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Views;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    // The report step's command targets and the connection-tree actions its view calls, as the
    // target-report view model has them.
    public partial class ReportViewModel
    {
        /// <summary>
        /// Every read returns the same TreeModelData singleton, so a ShowInTree change made here
        /// shows in every tree bound to these collections.
        /// </summary>
        public TreeModelData TreeData => TreeModelData.Instance;

        /// <summary>The test case shown shares the step's busy indicator.</summary>
        private void InitializeData()
        {
            // With no test case there is nothing to wire; otherwise the model takes the step's
            // busy indicator, so both show the same busy state.
            if (DataCompare_Model != null)
                DataCompare_Model._Is_busyModel = Is_busyModel;
        }

        public DelegateCommand<object> CaptureConnectionCommand => _CaptureConnection;

        public async void RefreshBIConnections()
        {
            // Select is lazy, so the trailing ToList is what runs the lambda; it collapses every
            // BI connection under the first root and throws if the collection is empty.
            TreeData.Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();
        }

        internal async void RefreshDBConnections()
        {
            // Same as the BI refresh, for the database connections under the first root of
            // DB_Collection.
            TreeData.DB_Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();
        }

        /// <summary>Shows only the connections the plan uses in the connection trees.</summary>
        public void Change_Connections_Tree()
        {
            // The trees are empty when no connection could be read.
            if (TreeData.Collection == null || TreeData.Collection.Count == 0 || TreeData.DB_Collection.Count == 0)
                return;
            // Everything is collapsed first, so connections shown for an earlier plan do not stay
            // visible once the plan changes.
            TreeData.Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();
            TreeData.DB_Collection[0].Children.ToList().Select(c => { c.ShowInTree = Visibility.Collapsed; return c; }).ToList();
            // Without a plan every connection stays hidden.
            if (Test_Plan == null)
                return;
            // A connection is shown when its Id equals the Id of either of the plan's two BI
            // models, so both BIModel and BIModelTwo must be set on the plan.
            foreach (BIModel model in TreeData.Collection[0].Children.Where(p => p.Id.Equals(Test_Plan.BIModel.Id) || p.Id.Equals(Test_Plan.BIModelTwo.Id)).ToList())
                model.ShowInTree = Visibility.Visible;
            // A database connection is only shown for report-to-query comparisons; for any other
            // compare type the database tree stays fully collapsed.
            if (Test_Plan.Compare_Type == DataCompareTypes.ReportToQuery)
                TreeData.DB_Collection[0].Children.Where(p => p.Id.Equals(Test_Plan.DBModel.Id)).Select(c => { c.ShowInTree = Visibility.Visible; return c; }).ToList();
        }

        public void RemoveDBConnectionFromDatabase(DBModel model)
        {
            try
            {
                // The store is updated before the tree, so if this call throws, the node stays in
                // the tree and the alert is shown.
                TreeModelData.Instance.RemoveDBConnection(model);
                // FirstOrDefault gives null when there is no root, and the resulting exception
                // lands in the catch below.
                TreeData.DB_Collection.FirstOrDefault().Children.Remove(model);
            }
            catch (Exception ex)
            {
                // The message for this code is looked up and shown, and the exception is logged.
                ShowAlert("0xBIV338", ex);
            }
        }

        public void RemoveConnectionFromDatabase(BIModel model)
        {
            try
            {
                TreeModelData.Instance.RemoveBiConnection(model);
                // Same order as the database removal: store first, then the first BI root's
                // children.
                TreeData.Collection.FirstOrDefault().Children.Remove(model);
            }
            catch (Exception ex)
            {
                ShowAlert("0xBIV338", ex);
            }
        }

        public async void Export_Connection(BIModel menu)
        {
            try
            {
                // The connection is round-tripped through Newtonsoft.Json to read its display
                // name; a failure in either step shows the alert for its code.
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(menu) ?? "";
                string displayname = Newtonsoft.Json.JsonConvert.DeserializeObject<BIModel>(json).DisplayName;
            }
            catch (Exception ex)
            {
                ShowAlert("0xBIV443", ex);
            }
        }

        private void ShowAlert(string code, Exception ex)
        {
            // The alert is dispatched because callers may run off the UI thread; the exception is
            // logged inside the same dispatched action.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                // The message text is taken from the shared error-message collection by code and
                // wrapped at 350 pixels wide.
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(code).ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            });
        }

        private async Task KillChromeDrivers()
        {
            try
            {
                // The process scan runs on a worker thread; an exception thrown there comes back
                // through the await and is logged, and processes not yet reached are then left
                // running.
                await Task.Run(() =>
                {
                    foreach (Process process in Process.GetProcesses())
                        if (process.ProcessName.ToLower().Contains("chromedriver") || process.ProcessName.ToLower().Contains("msedgedriver"))
                            process.Kill();
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void ShowBrowserAction(object obj)
        {
            // Both the argument and the browser control must be set; otherwise nothing opens.
            if (obj == null || BrowserControl == null)
                return;
            // The window is sized to three quarters of the primary screen, so a 1920 by 1080
            // screen gives 1440 by 810, centred on the screen.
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
            // Show is non-modal, so this returns at once while the window stays open.
            browserWindow.Show();
        }

        private void ExecuteSourceReport(object obj) => ExecuteSourceReportAction(obj);

        /// <summary>
        /// The source command is enabled only when there is a test case and a source connection;
        /// the target commands below check BIModel_Two the same way.
        /// </summary>
        private bool CanExecuteSourceReport(object obj) => DataCompare_Model != null && BIModel_One != null;

        private void ExecuteTargetReport(object obj) => ExecuteTargetReportAction(obj);

        private bool CanExecuteTargetReport(object obj) => DataCompare_Model != null && BIModel_Two != null;

        private void ExecuteTargetQuery(object obj) => ExecuteTargetQueryAction(obj);

        // The report read from an imported link is fetched as the source report.
        private void QueryExecutioner() => ExecuteSourceReportAction(DataCompare_Model);

        /// <summary>
        /// Once the loaded page has settled, the report link built from its address and the request
        /// parts becomes the source report, which is then fetched.
        /// </summary>
        private async void CreateWithDelay(string url, params object[] parts)
        {
            // The one-second wait gives the loaded page time to settle before its address is used.
            await Task.Delay(1000);
            // GetLeftPart keeps scheme, host and path and drops any query or fragment; the parts
            // are appended in order with no separator between them.
            DataCompare_Model.Source_Path = new Uri(url).GetLeftPart(UriPartial.Path) + string.Concat(parts);
            // The source connection is set before the fetch, since the fetch reads it from the
            // model.
            DataCompare_Model.BICONN_ID_ONE = BIModel_One;
            await Task.Run(QueryExecutioner);
        }

        private void refreshETLData(object obj) => RefreshEtlDataAction(obj);

        /// <summary>Opens the reports browser on a side's connection; the chosen report becomes that side of the test case.</summary>
        private void AddReportFromBrowser(BIModel model, DataCompareModelType side)
        {
            // A side without a connection, or no test case, opens no browser.
            if (model == null || DataCompare_Model == null)
                return;
            ReportsBrowser browser = new ReportsBrowser();
            // No report given: the browser opens the connection's portal, where a report is captured.
            browser.BindViewModel(model, null, Test_Plan != null ? Test_Plan.Id : 0);
            // ShowDialog blocks until the browser closes; only an explicit true result is taken.
            bool? result = browser.ShowDialog();
            if (result != true || browser.ViewModel == null || browser.ViewModel.Collection.Count == 0)
                return;
            // Only the first captured report is used; any others are ignored.
            DataCompareModel chosen = browser.ViewModel.Collection[0];
            if (side == DataCompareModelType.SourceReport)
            {
                DataCompare_Model.Source_Name = chosen.Source_Name;
                DataCompare_Model.Source_Path = chosen.Source_Path;
                DataCompare_Model.Source_Parameters = chosen.Source_Parameters;
            }
            else
            {
                // The browser fills Source fields whichever side it was opened for, so the target
                // side copies from those.
                DataCompare_Model.Target_Name = chosen.Source_Name;
                DataCompare_Model.Target_Path = chosen.Source_Path;
                DataCompare_Model.Target_Parameters = chosen.Source_Parameters;
            }
            // The test case is marked unsaved, and raising the change for the whole model
            // refreshes every binding on it.
            DataCompare_Model.IsDirty = true;
            OnPropertyChanged(() => DataCompare_Model);
        }

        private void addReports(object obj) => AddReportFromBrowser(BIModel_One, DataCompareModelType.SourceReport);

        private void addReportsTwo(object obj) => AddReportFromBrowser(BIModel_Two, DataCompareModelType.TargetReport);

        // A GO URL names a report on its side's connection: the browser's GO-URL import reads it.
        private void importGoUrls(object obj) => addReports(obj);

        private void importGoUrlsTwo(object obj) => addReportsTwo(obj);

        /// <summary>
        /// async void, so a failed save is logged here; the test case stays unsaved.
        /// </summary>
        private async void SaveAction(string saveType)
        {
            try
            {
                // An exception from SaveTestCases is caught here, since an async void method has
                // no caller to rethrow to.
                await SaveTestCases(saveType);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Save and update both pass an empty save type, so they save in the same way.
        /// </summary>
        private void saveComponent(object obj) => SaveAction("");

        private void updateComponent(object obj) => SaveAction("");

        private void viewComponent(object obj) => ShowBrowserAction(obj);

        private void closeWindow()
        {
            // Only an open pop-out window is closed; with none there is nothing to do.
            if (PopOut_Window != null)
                PopOut_Window.Close();
        }

        private void CancelButton(string obj) => closeWindow();

        private void OpenContent(string obj) => ShowBrowserAction(obj);

        private void Open_PDF_Columns_Page(object obj) => ShowBrowserAction(obj);

        // The Tableau and Power BI captures of the report step belong to another version (see the
        // README): these commands only log that they do not run here.
        private void CaptureNotRun(string what, object obj) => Logger4Net.Write(LogLevel.Info, what + " is not run in the data-compare report step: " + Convert.ToString(obj));

        private void ViewMarksCommand(object obj) => CaptureNotRun("Marks capture", obj);

        private void ViewFiltersCommand(object obj) => CaptureNotRun("Filters capture", obj);

        private void ViewTableauParametersCommand(object obj) => CaptureNotRun("Tableau parameters capture", obj);

        private void TableauSearch(object obj) => CaptureNotRun("Tableau search", obj);

        private void GetBookmarks(object obj) => CaptureNotRun("Bookmarks capture", obj);

        private void CaptureConnection(object obj) => CaptureNotRun("Connection capture", obj);

        private void SearchPBI_Source_Capture(string obj) => CaptureNotRun("Power BI search", obj);
    }
}
