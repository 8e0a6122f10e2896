/*
 * Captures a target report for a data comparison. It builds a collection of report models from the
 * chosen BI model's parent and regroups models that list several target dependents under those
 * parent reports. It then lets the user pick pages when more than one is found. For each chosen
 * model it may gather worksheet filter data on the dispatcher, then runs
 * CaptureTableau_Marks_Filters and reads the response. It copies that model's Source_ fields into
 * the Target_ fields of the shared DataCompare_Model before running OnDefinitionCapture on a
 * worker thread. The busy indicator and busy-cursor event are set on entry and cleared in finally,
 * so errors are logged and the UI is released.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// bimodel supplies the worksheets, the Parent the collection is built from, the session
        /// and the Model_ID used to find the matching entry in UserCollection_Two. category matters
        /// only for models that are not BIModelType.Tableau when filter gathering is off; there,
        /// "Source" or "target" (any case) makes the capture use the last '/' segment of
        /// Source_Path.
        /// </summary>
        private async Task CaptureTarget(BIModel bimodel, string category)
        {
            ConfigurationHelper.SetCultureSettings();

            // Both the busy indicator and the busy-cursor event for Test_Plan are raised here; the
            // finally block clears both, so every exit, including the early return for an empty
            // collection, ends with them off.
            Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
            TestPlan testPlan = Test_Plan;
            CommonEventArgs commonEventArgs = new CommonEventArgs();
            commonEventArgs.Data = Test_Plan;
            commonEventArgs.IsBusy = true;
            EventsHandler.RaiseOnBusyCursorChanged(testPlan, commonEventArgs);
            try
            {
                // Any browser control left from an earlier target capture is disposed and the
                // reference cleared before a new capture begins.
                if (DataCompare_Model.Target_BrowserControl != null)
                {
                    DataCompare_Model.Target_BrowserControl.Dispose();
                    DataCompare_Model.Target_BrowserControl = null;
                }
                // grp starts as an empty model and is replaced by each model that captures with a
                // non-empty collection, so with several pages the last such model is what
                // DataCompare_Model reflects.
                DataCompareModel grp = new DataCompareModel();
                if (bimodel.ModelType == BIModelType.Tableau)
                {
                    // Worksheets are fetched on the calling thread before the collection is built,
                    // and only for BIModelType.Tableau models.
                    TableauServiceContext.Instance.RetrieveWorkSheets(bimodel);
                }
                // Building and regrouping the collection runs on a thread-pool thread so the UI
                // thread is not blocked; the awaited result is the collection to capture.
                DataCompareModelCollection dataCompareModelCollection = await Task.Run((Func<Task<DataCompareModelCollection>>)async delegate
                {
                    DataCompareModel targetModel = new DataCompareModel();
                    DataCompareModelCollection targetModelCollection = DataCompareModelCollection.CreateDataCompareModelCollectionFromModel(bimodel.Parent, "Target", ref targetModel);
                    // Regrouping happens only when some model has more than one entry in
                    // Target_Dependents; otherwise the collection is returned unchanged.
                    if (targetModelCollection.Any((DataCompareModel tc) => tc.Target_Dependents.Count > 1))
                    {
                        // obj collects the regrouped list: clones of parent reports with their
                        // dependents attached, plus the models that have at most one dependent.
                        Collection<DataCompareModel> obj = new Collection<DataCompareModel>();
                        // A model with at most one dependent is added as it is, unless it is
                        // already in the regrouped list.
                        foreach (DataCompareModel tc3 in targetModelCollection)
                        {
                            if (tc3.Target_Dependents.Count > 1)
                            {
                                if (tc3.Target_Dependents.Count > 1)
                                {
                                    // Each dependent key is matched case-insensitively, via
                                    // ToUpper, against Target_REPORT_CUID. For example, if model C
                                    // lists dependents A and B and both exist, obj gets clones of
                                    // A and B, C is added to the Sub_ModelCollection of each, and
                                    // Parent_Model ends up pointing at B's clone.
                                    foreach (KeyValuePair<string, string> td in tc3.Target_Dependents)
                                    {
                                        if (targetModelCollection.FirstOrDefault((DataCompareModel tc2) => tc2.Target_REPORT_CUID.ToUpper().Equals(td.Key.ToUpper())) != null)
                                        {
                                            DataCompareModel tcTarget2 = targetModelCollection.First((DataCompareModel tc2) => tc2.Target_REPORT_CUID.ToUpper().Equals(td.Key.ToUpper()));
                                            // A parent is cloned only once per CUID, so several
                                            // multi-dependent models that share a dependent all
                                            // land under the same clone.
                                            if (!obj.Any((DataCompareModel tc2) => tc2.Target_REPORT_CUID.ToUpper().Equals(tcTarget2.Target_REPORT_CUID.ToUpper())))
                                            {
                                                obj.Add(tcTarget2.Clone() as DataCompareModel);
                                            }
                                            DataCompareModel tcParentTarget = obj.First((DataCompareModel tc2) => tc2.Target_REPORT_CUID.ToUpper().Equals(tcTarget2.Target_REPORT_CUID.ToUpper()));
                                            tcParentTarget.Sub_ModelCollection.Add(tc3);
                                            tc3.Parent_Model = tcParentTarget;
                                        }
                                    }
                                }
                            }
                            else if (!obj.Any((DataCompareModel tc2) => tc2.Target_REPORT_CUID.ToUpper().Equals(tc3.Target_REPORT_CUID.ToUpper())))
                            {
                                obj.Add(tc3);
                            }
                        }
                        // obj is empty only when every model had several dependents and none of
                        // their keys matched; the original collection is then kept.
                        if (obj.Count > 0)
                        {
                            targetModelCollection.Clear();
                            targetModelCollection = new DataCompareModelCollection(obj);
                        }
                    }
                    return targetModelCollection;
                });

                Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
                TestPlan testPlan2 = Test_Plan;
                CommonEventArgs commonEventArgs2 = new CommonEventArgs();
                commonEventArgs2.Data = Test_Plan;
                commonEventArgs2.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(testPlan2, commonEventArgs2);
                // An empty collection ends the method early; the busy state is cleared here and
                // again by finally.
                if (dataCompareModelCollection.Count == 0)
                {
                    Is_BusyModel.SetBusyIndicator(isBusy: false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
                    {
                        Data = Test_Plan,
                        IsBusy = false
                    });
                    return;
                }
                // With more than one page the user chooses which to keep; a null or empty
                // choice captures nothing.
                if (dataCompareModelCollection.Count > 1)
                {
                    dataCompareModelCollection = PromptReportsSelection(dataCompareModelCollection);
                }
                // Each selected model is captured in turn and writes into the shared
                // DataCompare_Model, so later models overwrite what earlier ones set.
                foreach (DataCompareModel tc in dataCompareModelCollection ?? Enumerable.Empty<DataCompareModel>())
                {
                    // Every model takes its format from DataCompare_Model and uses its own
                    // Model_type for both source and target model types.
                    tc.DefaultFormat = DataCompare_Model.DefaultFormat;
                    tc.Source_ModelType = tc.Model_type;
                    tc.Target_ModelType = tc.Model_type;
                    // flag and flag2 are passed to CaptureTableau_Marks_Filters. Both are turned
                    // off only when the format is PDF in any case and Model_type is
                    // BIModelType.Tableau; the format is then normalised, so "pdf" becomes "PDF".
                    bool flag = true;
                    bool flag2 = true;
                    if (tc.DefaultFormat.Equals("PDF", StringComparison.InvariantCultureIgnoreCase) && tc.Model_type == BIModelType.Tableau)
                    {
                        flag = false;
                        flag2 = false;
                        tc.DefaultFormat = "PDF";
                    }
                    // target stays empty unless the category branch below sets it; for example, a
                    // Source_Path of "/Reports/Sales/Q1" gives "Q1".
                    string target = string.Empty;
                    if (tc.Model_type != BIModelType.Tableau)
                    {
                        // TryParse leaves result false when the setting's text is not a boolean,
                        // so filter gathering is then skipped.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["GetAllFiltersForWorksheetOnCapture"].ToString(), out var result);
                        if (result)
                        {
                            ObservableCollection<VizObject> worksheetsList = new ObservableCollection<VizObject>();
                            try
                            {
                                // Filter data is gathered through the application dispatcher into
                                // worksheetsList and Target_Progress is set to 45. Any exception
                                // from dispatching is swallowed, so the capture goes on with
                                // whatever the list holds.
                                ApplicationDispatcher.Instance.Dispatch(delegate
                                {
                                    GetTargetFilterData(tc, worksheetsList);

                                    Target_Progress = 45.0;
                                });
                            }
                            catch
                            {
                            }
                            // The gathered list is then handed to SeleniumDriverPool.Modify_names.
                            SeleniumDriverPool.Modify_names(worksheetsList);
                        }
                        else if (category.Equals("Source", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Both category branches take the same last path segment; any other
                            // category leaves target empty.
                            target = tc.Source_Path.Split('/').Last().ToString();
                        }
                        else if (category.Equals("target", StringComparison.InvariantCultureIgnoreCase))
                        {
                            target = tc.Source_Path.Split('/').Last().ToString();
                        }
                    }
                    else if (tc.Model_type == BIModelType.Tableau)
                    {
                        // BIModelType.Tableau models use the GetTargetFilterData overload that
                        // also takes bimodel, and they never set target.
                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["GetAllFiltersForWorksheetOnCapture"].ToString(), out var result2);
                        if (result2)
                        {
                            ObservableCollection<VizObject> worksheetsList2 = new ObservableCollection<VizObject>();
                            try
                            {
                                ApplicationDispatcher.Instance.Dispatch(delegate
                                {
                                    GetTargetFilterData(tc, bimodel, worksheetsList2);
                                    Target_Progress = 45.0;
                                });
                            }
                            catch
                            {
                            }
                            SeleniumDriverPool.Modify_names(worksheetsList2);
                        }
                    }
                    // The capture runs against connection BICONN_ID_ONE with the "source" label;
                    // Item1 tells whether it succeeded and Item2 carries the response dictionary
                    // read next.
                    Tuple<bool, Dictionary<string, object>> res = await CaptureTableau_Marks_Filters("source", tc, tc.BICONN_ID_ONE, flag2, true, flag, target, "");
                    if (res.Item1)
                    {
                        DataCompare_Model.Target_Name = tc.Source_Name;
                        // The response is read with the browser selected on BICONN_ID_TWO; the
                        // block below then copies the model's Source_ values onto the Target_
                        // fields of DataCompare_Model.
                        Read_Capture_Response("source", tc, tc.BICONN_ID_TWO.SelectedBrowser, res.Item2, true, true, true, true);
                        if (tc.DefaultFormat.Equals("PDF", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Is_BusyModel.SetBusyIndicator(isBusy: true, "Downloading data ...");
                            // For PDF output a worker thread polls Source_PdfStatus every 500 ms
                            // until it is no longer "prg", so evaluation waits for the download
                            // without blocking the UI thread.
                            await Task.Run((Action)delegate
                            {
                                while (DataCompare_Model.Source_PdfStatus == "prg")
                                {
                                    Thread.Sleep(500);
                                }
                            });
                            Is_BusyModel.SetBusyIndicator(isBusy: true, "Evaluating data ...");
                        }
                        if (dataCompareModelCollection != null && dataCompareModelCollection.Count > 0)
                        {
                            // Both log lines report the size of the whole selection, not a count
                            // of models captured so far.
                            Logger4Net.Write(LogLevel.Debug, $"Found : {dataCompareModelCollection.Count} pages.");
                            grp = tc;
                            DataCompare_Model.Model_type = grp.Model_type;
                            DataCompare_Model.TC_Type = Test_Plan.Compare_Type;
                            DataCompare_Model.Target_Data = tc.Source_Data;
                            DataCompare_Model.TargetMarksData = tc.SourceMarksData;
                            DataCompare_Model.TargetFiltersData = tc.SourceFiltersData;
                            DataCompare_Model.TargetParametersCollection = tc.SourceParametersCollection;
                            DataCompare_Model.Target_Path = grp.Source_Path;
                            DataCompare_Model.Target_SAP_REPORT_CUID = grp.Source_SAP_REPORT_CUID;
                            DataCompare_Model.Target_Name = grp.Source_Name;
                            DataCompare_Model.TargetBookmarkData = grp.SourceBookmarkData;
                            DataCompare_Model.Data_ResultSet = Settings.Data_ResultSet;
                            // BICONN_ID_TWO is looked up by Model_ID and given bimodel's session.
                            // If no entry matches, FirstOrDefault yields null and the next line
                            // throws into the outer catch.
                            DataCompare_Model.BICONN_ID_TWO = UserCollection_Two.Where((BIModel o) => o.Model_ID.Equals(bimodel.Model_ID)).FirstOrDefault();
                            DataCompare_Model.BICONN_ID_TWO.SessionId = bimodel.SessionId;
                            DataCompare_Model.BICONN_ID_TWO.wSession = bimodel.wSession;
                            DataCompare_Model.Target_Path = grp.Source_Path;
                            DataCompare_Model.Target_tableau_content_url = grp.Source_tableau_content_url;
                            DataCompare_Model.Target_Workbook_id = grp.Source_Workbook_id;
                            DataCompare_Model.Target_Project_Id = grp.Source_Project_Id;
                            DataCompare_Model.Target_View_id = grp.Source_View_id;
                            DataCompare_Model.Target_SiteId = grp.Source_SiteId;
                            DataCompare_Model.Target_Tab_User_id = grp.Source_Tab_User_id;
                            DataCompare_Model.Target_Parameters = grp.Source_Parameters;
                            DataCompare_Model.Target_ModelType = grp.Model_type;
                            DataCompare_Model.Target_worksheet_id = grp.Source_worksheet_id;
                            // For BISoftware.COGNOS connections, marks data is not carried to the
                            // target side.
                            if (DataCompare_Model.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.COGNOS)
                            {
                                DataCompare_Model.TargetMarksData = null;
                            }
                            // Raising the change for DataCompare_Model lets bound views pick up
                            // the copied target values before the definition capture runs.
                            OnPropertyChanged(() => DataCompare_Model);
                            Is_BusyModel.SetBusyIndicator(isBusy: true, "Running ...");
                            TestPlan testPlan3 = Test_Plan;
                            CommonEventArgs commonEventArgs3 = new CommonEventArgs();
                            commonEventArgs3.Data = Test_Plan;
                            commonEventArgs3.IsBusy = true;
                            EventsHandler.RaiseOnBusyCursorChanged(testPlan3, commonEventArgs3);
                            Is_BusyModel.SetBusyIndicator(isBusy: true, "Running ...");
                            TestPlan testPlan4 = Test_Plan;
                            CommonEventArgs commonEventArgs4 = new CommonEventArgs();
                            commonEventArgs4.Data = Test_Plan;
                            commonEventArgs4.IsBusy = true;
                            EventsHandler.RaiseOnBusyCursorChanged(testPlan4, commonEventArgs4);
                            // OnDefinitionCapture runs on a thread-pool thread with
                            // qBrowserControl false, and the loop waits for it before moving to
                            // the next model.
                            await Task.Run(delegate
                            {
                                OnDefinitionCapture(qBrowserControl: false);
                            });
                            Logger4Net.Write(LogLevel.Debug, $"Added : {dataCompareModelCollection.Count} pages.");
                        }
                        else
                        {
                            // When the collection is empty at this point, an alert owned by the
                            // main window shows the message for code 0xBIV027, and the same text
                            // is logged as an error.
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = new TextBlock
                                {
                                    MaxWidth = 350.0,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                                },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
                        }
                    }
                    if (_window != null)
                    {
                        // When _window is set, OnCaptureWindowPreviewClosed is attached to its
                        // PreviewClosed event once for each model in the loop.
                        _window.PreviewClosed += OnCaptureWindowPreviewClosed;
                    }
                    bool closeBrowserAfterCapture = false;
                    // When CloseBrowserAfterCapture parses as true, the model's own target browser
                    // is closed, disposed and cleared; otherwise it stays open after capture.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CloseBrowserAfterCapture"].ToString(), out closeBrowserAfterCapture);
                    if (closeBrowserAfterCapture)
                    {
                        if (tc.Target_BrowserControl != null)
                        {
                            tc.Target_BrowserControl.Close();
                            tc.Target_BrowserControl.Dispose();
                            tc.Target_BrowserControl = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step are only logged; the finally block then resets the busy
                // indicator and the busy-cursor event.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(isBusy: false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
                {
                    Data = Test_Plan,
                    IsBusy = false
                });
            }
        }
    }
}
