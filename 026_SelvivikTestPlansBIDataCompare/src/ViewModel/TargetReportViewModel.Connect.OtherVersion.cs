/*
 * Handles the Connect command of a partial view model: it checks the BI connection session for
 * BIModel_One, lets the user pick reports in a ReportsBrowser dialog, and turns the picks into
 * DataCompareModel entries. For Tableau connections each picked report is expanded on a background
 * task and the user picks one row in an ItemSelectorGridView; for other software types each picked
 * report is copied into a new DataCompareModel. The first resulting entry is copied into
 * DataCompare_Model and the dashboard is then opened in a browser. The busy indicator and busy
 * cursor are set at each stage and cleared in the finally block on every exit path, including the
 * early return and exceptions.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIDataCompare.Views;
using Microsoft.PowerBI.Api.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Being async void, it catches its own exceptions. param must be null or a
        /// DataCompareModel for the browsing steps to run; any other value stops after the
        /// connection check and child preparation.
        /// </summary>
        private async void Connect(object param)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");

                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                // The check gets the software type and a single-element list holding BIModel_One;
                // when it returns false nothing else runs before the finally block.
                if (await CheckConnectionSession(BIModel_One.BI_Type.softwareType, new List<BIModel>() { BIModel_One }))
                {
                    // ToList materializes the children matched by SelectChildModels before each
                    // one is passed to PrepareChildModel.
                    BIModel_One.Children.FindItem(SelectChildModels).ToList().ForEach(PrepareChildModel);
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                    if (param == null || param is DataCompareModel)
                    {
                        var compareModel = param as DataCompareModel;
                        var reportBrowser = new ReportsBrowser();
                        // A DataCompareModel argument binds the browser to that model's own
                        // connection; a null argument falls back to BIModel_One.
                        reportBrowser.BindViewModel(param != null ? compareModel.BICONN_ID_ONE : BIModel_One, param, Test_Plan.Id);
                        var result = reportBrowser.ShowDialog();
                        // Continues only when the dialog was accepted and its view model exists.
                        if (result.Value && reportBrowser.ViewModel != null)
                        {
                            Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                            if (reportBrowser.ViewModel.Collection != null)
                            {
                                EventHandler<WindowClosedEventArgs> callBack = null;
                                // Filled either by the Tableau selection callback or by the copy
                                // loop below; only its first entry is used afterwards.
                                var modelCollection = new DataCompareModelCollection();
                                if (BIModel_One.BI_Type.softwareType == BISoftware.TABLEAU)
                                {
                                    DataCompareModelCollection extractedModelCollection = new DataCompareModelCollection();
                                    foreach (var reportModel in reportBrowser.ViewModel.Collection)
                                    {
                                        // Each extraction runs on the thread pool but is awaited
                                        // before the next starts, so results are added in the same
                                        // order as the browser's collection.
                                        var extracedCollection = await Task.Run(() => ExtractDashboardReportsTarget(reportModel));
                                        extractedModelCollection.Add(extracedCollection);
                                    }
                                    // Column headers shown by the selector grid.
                                    List<string> headers = new List<string>();
                                    headers.Add("Id");
                                    headers.Add("Page");
                                    headers.Add("Dashboard");
                                    headers.Add("Parameters");
                                    List<DataRecord> records = CreateSelectionRecords(extractedModelCollection, DataCompareModelType.SourceReport);
                                    // An empty record list shows a message and returns, and the
                                    // finally block then clears the busy state; a null list still
                                    // goes on to the dialog.
                                    if (records != null && records.Count == 0)
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(delegate
                                        {
                                            PopUpWindow.Show("Status", "Columns are not available for this table", true, ImageType.INFORMATION, MessageType.OK);
                                        });
                                        return;
                                    }
                                    ItemSelectorGridView dialog = new ItemSelectorGridView(headers, records, true);
                                    
                                    dialog.Owner = Application.Current.MainWindow;
                                    // Runs when the selector closes: if it was accepted, the
                                    // SourceModel of the first record marked Selected is added to
                                    // modelCollection. Errors are only logged.
                                    callBack = (s, e) =>
                                    {
                                        try
                                        {
                                            ItemSelectorGridView view = s as ItemSelectorGridView;
                                            if (view.DialogResult.HasValue && view.DialogResult.Value)
                                            {
                                                object obj = view.ViewModel.DataRecordCollection.Where(r => r.Selected).Select(m => (object)m.SourceModel).FirstOrDefault();
                                                if (obj != null)
                                                {
                                                    modelCollection.Add(obj as DataCompareModel);
                                                }
                                            }
                                        }
                                        catch (Exception exception)
                                        {
                                            Logger4Net.WriteException(exception);
                                        }
                                    };
                                    dialog.Closed += callBack;
                                    // ShowDialog returns only after the window has closed, so the
                                    // Closed callback has already filled modelCollection when the
                                    // count is checked below.
                                    dialog.ShowDialog();
                                }
                                else
                                {
                                    foreach (DataCompareModel reportModel in reportBrowser.ViewModel.Collection)
                                    {
                                        // The connection is cloned so the new entry does not share
                                        // the browser's BIModel instance.
                                        BIModel model = (BIModel)reportModel.BICONN_ID_ONE.Clone();
                                        DataCompareModel dataCompareModel = new DataCompareModel
                                        {
                                            Source_Path = reportModel.Source_Path,
                                            Source_Name = reportModel.Source_Name,
                                            BICONN_ID_ONE = model,
                                            Source_Dashboard = reportModel.Source_Dashboard,
                                            Source_tableau_content_url = reportModel.Source_Path
                                        };
                                        // Appends "&" and the report's parameters to the new
                                        // model's starting value; with an empty start and
                                        // parameters "a=1", the result is "&a=1".
                                        dataCompareModel.Source_Parameters += "&" + reportModel.Source_Parameters;
                                        dataCompareModel.Model_type = BIModelType.Reports;
                                        string[] split = dataCompareModel.Source_tableau_content_url.Split(new string[2] { "//", "/" }, StringSplitOptions.RemoveEmptyEntries);
                                        if (split.Length > 0)
                                        {
                                            dataCompareModel.Source_View_id = split[split.Length - 1];
                                        }

                                        // Replaces the clone with the entry in the new model's
                                        // UserCollection_One that has the same ActualUserName, or
                                        // null if none matches.
                                        dataCompareModel.BICONN_ID_ONE = dataCompareModel.UserCollection_One.Where((u => u.ActualUserName == model.ActualUserName)).FirstOrDefault();
                                        modelCollection.Add(dataCompareModel);
                                        
                                    }
                                }
                                // If several entries were produced, only the first is applied.
                                if (modelCollection.Count > 0)
                                {
                                    var report=modelCollection.FirstOrDefault();
                                    // The clone supplies the session id and wSession, which are
                                    // copied onto the matching user entry from this view model's
                                    // UserCollection_One.
                                    var model= (BIModel)report.BICONN_ID_ONE.Clone();
                                    DataCompare_Model.Model_type = report.Model_type;
                                    DataCompare_Model.Source_Path = report.Source_Path;
                                    DataCompare_Model.Source_SAP_REPORT_CUID = report.Source_SAP_REPORT_CUID;
                                    DataCompare_Model.Source_Name = report.Source_Name;
                                    DataCompare_Model.BICONN_ID_ONE = UserCollection_One.Where((u => u.ActualUserName == model.ActualUserName)).FirstOrDefault();
                                    DataCompare_Model.BICONN_ID_ONE.SessionId = model.SessionId;
                                    DataCompare_Model.BICONN_ID_ONE.wSession = model.wSession;
                                    DataCompare_Model.Source_Path = report.Source_Path;
                                    DataCompare_Model.Source_tableau_content_url = report.Source_tableau_content_url;
                                    DataCompare_Model.Source_Workbook_id = report.Source_Workbook_id;
                                    DataCompare_Model.Source_Project_Id = report.Source_Project_Id;
                                    DataCompare_Model.Source_View_id = report.Source_View_id;
                                    DataCompare_Model.Source_SiteId = report.Source_SiteId;
                                    DataCompare_Model.Source_Tab_User_id = report.Source_Tab_User_id;
                                    DataCompare_Model.Source_Parameters = report.Source_Parameters;
                                    DataCompare_Model.Source_ModelType = report.Model_type;
                                    // Raising the change notification lets bindings to
                                    // DataCompare_Model pick up the copied fields.
                                    OnPropertyChanged(() => DataCompare_Model);
                                    // Opening the dashboard is awaited on a background task, so
                                    // the busy indicator stays on until it finishes.
                                    await Task.Run(() => ExecuteOpenDashboardInBrowser());
                                }
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException oce)
            {
                // A cancellation is logged as a warning naming the test plan, followed by the
                // exception itself.
                Logger4Net.Write(LogLevel.Warn, $"{Test_Plan.Name} Test Plan Execution Aborted");
                Logger4Net.WriteException(oce);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                // Runs after success, the early return, or any caught exception, so the indicator
                // and cursor are always reset.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }

        }
    }
}
