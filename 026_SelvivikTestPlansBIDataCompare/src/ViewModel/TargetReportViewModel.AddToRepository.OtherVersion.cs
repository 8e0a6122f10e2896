/*
 * Power BI and Tableau work of the target report step. Add_to_Repository builds a report, page and
 * visual tree around a dragged model and checks the connection session. It then saves the report
 * and its bookmarks on a worker thread and, when bookmark capture passed, hands the bookmark data
 * on as the test case's target report. Add_Model and Capture_Model read a command parameter list
 * whose second item is the BIModel and choose bookmark loading or capture by its software type.
 * Each method turns on the busy indicator and the plan's busy cursor, and its finally block turns
 * both off again on every exit, early returns and exceptions included.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    ///<summary>
    ///Class to handle the target report functionality
    /// </summary>
    public partial class TargetReportViewModel
    {
        /// <summary>
        /// Builds the power bi report of the dragged model, captures its bookmarks and adds it as the target report
        /// </summary>
        /// <param name="bimodel">Bimodel to open the power bi report and bookmarks</param>
        internal async Task Add_to_Repository(BIModel bimodel)
        {
            try
            {
                BIModel model = bimodel;
                // For a model of type Report, the PBIReport is built on that model's grandparent;
                // the page and visual below still use the dragged model and its parent.
                if (bimodel.ModelType.Equals(BIModelType.Report))
                {
                    model = bimodel.Parent.Parent;
                }
                // The report, page and visual get the same plan, dragged model, snapshot result
                // type, dataset id and target users and roles. The visual is nested in the page
                // and the page in the report.
                PBIReport report = new PBIReport(model)
                {
                    TestPlan = Test_Plan,
                    DraggedBIModel = bimodel,
                    Data_ResultSet = PBIResultDataType.Snapshot,
                    DatasetId = bimodel.DataSetId,
                    UsersRoleList = Target_UserandRoles,
                };
                PBIPage page = new PBIPage(bimodel.Parent)
                {
                    TestPlan = Test_Plan,
                    DraggedBIModel = bimodel,
                    Data_ResultSet = PBIResultDataType.Snapshot,
                    DatasetId = bimodel.DataSetId,
                    UsersRoleList = Target_UserandRoles,
                };
                PBIVisual visual = new PBIVisual(bimodel)
                {
                    TestPlan = Test_Plan,
                    DraggedBIModel = bimodel,
                    Data_ResultSet = PBIResultDataType.Snapshot,
                    DatasetId = bimodel.DataSetId,
                    UsersRoleList = Target_UserandRoles,
                };
                page.Children.Add(visual);
                report.Children.Add(page);
                // report.BIModel is set to one of the plan's two connections only when the dragged
                // model's Id matches it; otherwise it is left as the constructor set it. The
                // session check below reads its software type.
                if (bimodel.Id.Equals(BIModel_One.Id))
                {
                    report.BIModel = BIModel_One;
                }
                else if (bimodel.Id.Equals(BIModel_Two.Id))
                {
                    report.BIModel = BIModel_Two;
                }
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // The session is checked against the report's own model.
                await CheckConnectionSession(report.BIModel.BI_Type.softwareType, new List<BIModel>() { report.BIModel }.ToList());
                Is_BusyModel.SetBusyIndicator(true, "Capturing Bookmark...");
                Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                // Message is cleared first, so any text found after the save comes from this save.
                // Such text ends the add after an alert.
                report.Message = string.Empty;
                await Task.Run(report.Save_Power_Bi_Report);
                if (!string.IsNullOrEmpty(report.Message))
                {
                    RadWindow.Alert(new DialogParameters { Header = "Alert", Content = report.Message, Owner = Application.Current.MainWindow });
                    return;
                }
                else if(bimodel.SelectedBrowser == Common.Browser.Edge)
                {
                    // With Edge selected, _window is closed and the browser-changed handler is
                    // detached only after a save that left no message.
                    _window.Close();
                    report.OnBrowserChanged -= report_Capture_OnBrowserChanged;
                }
                // Only a Passed bookmark status goes on to OnBIModelDragged with the captured
                // bookmark data. Any other status shows the bookmark message, and only when it is
                // not blank.
                if (!report.Bookmark_status.Equals(RunStatus.Passed))
                {
                    if (!string.IsNullOrEmpty(report.bookmarkMessage.Trim()))
                    {
                        RadWindow.Alert(new DialogParameters { Header = "Alert", Content = report.bookmarkMessage, Owner = Application.Current.MainWindow });
                    }
                }
                else
                {
                    Is_BusyModel.SetBusyIndicator(true, "Running ...");
                    Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                    OnBIModelDragged(bimodel, DataCompareModelType.TargetReport, report.BookmarkData);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a caller awaiting this task sees it
                // complete normally.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// This is used to load the bookmarks of the dropped power bi model
        /// </summary>
        /// <param name="param">Parameters</param>
        private async void Add_Model(object param)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                // The list must hold at least two items with the first two non-null. Item 1 is
                // cast to BIModel, and any exception, a failed cast included, is dropped by the
                // empty catch.
                if (param != null && param is List<object> && (param as List<object>).Count > 1 && (param as List<object>)[0] != null && (param as List<object>)[1] != null)
                {
                    var bimodel = (BIModel)(param as List<Object>)[1];
                    if (bimodel.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        await Bookmarks_Powerbi(bimodel);
                    }
                }
            }
            catch { }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        /// <summary>
        /// Get the captured snapshot of the power bi report in the captured list and shows
        /// </summary>
        /// <param name="param">Passing parameters</param>
        private async void Capture_Model(object param)
        {
            // The busy state is set before the try, and the finally still clears it.
            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
            try
            {
                // The warning is logged only when param is null or not a List<object>. A list that
                // is too short or has null items passes with no log.
                if (param != null && param is List<object>)
                {
                    if ((param as List<object>).Count > 1 && (param as List<object>)[0] != null && (param as List<object>)[1] != null)
                    {
                        var bimodel = (BIModel)(param as List<Object>)[1];
                        if (bimodel.BI_Type.softwareType == BISoftware.POWER_BI)
                        {
                            await Capture_PowerBi(bimodel);
                        }
                        else if (bimodel.BI_Type.softwareType == BISoftware.TABLEAU)
                        {
                            // Tableau capture also takes item 0 as a string. Software types other
                            // than Power BI and Tableau do nothing.
                            await Capture_Tableau(bimodel, (param as List<object>)[0].ToString());

                        }
                    }
                }
                else
                {
                    Logger4Net.Write(LogLevel.Warn, "Input Parameters are null or not an array.");
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }
    }
}
