using System;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
#if DOTNET45
#endif
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.Common.Configuration;
using Selvivik.CommonControls.Model;
using Microsoft.Practices.Prism.Commands;
using System.Data.SqlClient;
using Selvivik.Data;
using Telerik.Windows.Data;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.TestPlans.Data;
using System.Data;
using Selvivik.Common.Data;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {

        private async System.Threading.Tasks.Task _getFolderItems(List<PBITestCaseBase> reportModels, bool issearch)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                var busyModel = TestPlan;
                var args = new CommonEventArgs();
                args.Data = TestPlan;
                args.IsBusy = true;
                EventsHandler.RaiseOnBusyCursorChanged(busyModel, args);
                PublishLog(LogLevel.Info, "checking connection...");
                GetDistinctBIUsers(reportModels);
                var IsConnected = true;
                bm_timer.Start();
                List<PBITestCaseBase> finalList = new List<PBITestCaseBase>();
                foreach (var model in reportModels)
                {
                    switch (model.ModelType)
                    {
                        case BIModelType.SEARCH_FILTER:
                            if (issearch)
                            {
                                var children = model.Children;
                                var values = children.FindItem(x => x.Children).Where(x => x.Is_Search_Benchmark == true && x.Visible == Visibility.Visible).ToList();
                                if (values.Count() > 0)
                                {
                                    foreach (var item in values)
                                    {
                                        finalList.Add(item);
                                        item.Is_Search_Benchmark = false;
                                    }
                                }
                                else
                                    finalList.Add(model);
                            }
                            else
                                foreach (var item in model.Children)
                                {
                                    finalList.Add(item);
                                }
                            break;
                        case BIModelType.Report:
                        case BIModelType.Dashboard:
                            finalList.Add(model);
                            break;
                        case BIModelType.Page:
                            finalList.Add(model);
                            model.Parent.IsSaved = false;                          
                            break;
                    }
                }
                if (!IsConnected)
                {
                    PublishLog(LogLevel.Info, string.Format("Connection to selected Bi Connection failed."));
                }
                else
                {
                    BusyModel.SetBusyIndicator(true, "Loading ...");
                    var busyModel1 = TestPlan;
                    var args1 = new CommonEventArgs();
                    args1.Data = TestPlan;
                    args1.IsBusy = true;
                    EventsHandler.RaiseOnBusyCursorChanged(busyModel1, args1);
                    int Count = 0;
                    finalList.ForEach((report) =>
                    {
                        report.IsEnabled = Visibility.Visible == report.Visible ? true : false;
                        if (!report.IsEnabled)
                            Count++;
                    });
                    await System.Threading.Tasks.Task.Run(() => ReInitialize_BrowserCollection());

                    var folder_items = finalList;
                    rp_count = folder_items.Where(x => x.Visible == Visibility.Visible).Count();

                    Report_Benchmark_Message = string.Empty;

                    ReInitialize_BrowserCollection();

                    await System.Threading.Tasks.Task.Run(LoadCollection);
                    count = 0;
                    count = finalList.ToList().Where(x => x.IsSelected == false).Count();
                    Report_Benchmark_Message = "Completed " + (folder_items.Count() - count).ToString() + " of " + folder_items.Count().ToString();

                    OnPropertyChanged(() => Report_Benchmark_Message);

                    await System.Threading.Tasks.Task.Run(GetAll_Rows);

                    OnPropertyChanged(() => Report_Benchmark_Message);
                    OnPropertyChanged(() => WorkspaceCollection);

                    bm_timer.Stop();
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new System.Windows.Controls.TextBlock()
                    {
                        MaxWidth = 350,
                        TextWrapping = System.Windows.TextWrapping.Wrap,
                        Text = e.Message.ToString()
                    },
                    Header = "ERROR",
                    Owner = Application.Current.MainWindow
                });
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
            }
        }
        private async void _benchmarkTestCase(object model)
        {
            try
            {
                (model as PBITestCaseBase).IsSaved = false;
                bool modelChanged = false;
                Logger4Net.Write(LogLevel.Info, "Create benchmark initialized for Report: " + (model as PBITestCaseBase).Name);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    (model as PBITestCaseBase).final_status = ArchitectedInterfaces.RunStatus.Running;
                    (model as PBITestCaseBase).Access = ArchitectedInterfaces.RunStatus.Running;
                });

                BusyModel.SetBusyIndicator(true, "Benchmarking...");
                (model as PBITestCaseBase).Settings = Settings;
                Logger4Net.Write(LogLevel.Info, "Running benchmark for Report: " + (model as PBITestCaseBase).Name);
                PublishLog(LogLevel.Info, string.Format("Running benchmark for Report: {0} - Id: {1}", (model as PBITestCaseBase).Name, (model as PBITestCaseBase).TestCaseId));
                BusyModel.SetBusyIndicator(true, "Benchmarking...");
                BusyModel = (model as PBITestCaseBase).BusyModel;

                if (model is PBIPage)
                {
                    ((model as PBITestCaseBase).Parent as PBIReport).Benchmark_New(((model as PBITestCaseBase) as PBIPage).PageId);
                    (model as PBITestCaseBase).final_status = (model as PBITestCaseBase).Parent.final_status;
                }
                else
                {
                    if (!string.IsNullOrEmpty((model as PBITestCaseBase as PBIReport).Test_CaseId))
                    {
                        var result = await (model as PBITestCaseBase as PBIReport).Check_Report_Exists(false);
                        modelChanged = result;
                        if (modelChanged)
                        {
                            (model as PBITestCaseBase as PBIReport).IsSaved = false;
                            DBHelper.UpdateReports(TestPlan, BIModel, (model as PBITestCaseBase as PBIReport));
                        }
                    }
                    (model as PBITestCaseBase as PBIReport).Benchmark_New();
                }

                BusyModel = null;
                if ((model as PBITestCaseBase).final_status != ArchitectedInterfaces.RunStatus.Error)
                {
                    BrowserPoolCallbackMessage(new CustomDelegateArgs()
                    {
                        Name = "browser",
                        Data = (model as PBITestCaseBase).BrowserControl,
                        Message = (model as PBITestCaseBase).UniqueId,
                        Action = "Remove",
                        Type = CustomEventArgType.REPORT,
                        Id = (model as PBITestCaseBase).TestCaseId,
                        PlanId = (model as PBITestCaseBase).TestPlan.Id
                    });
                }
                BusyModel.SetBusyIndicator(true, "Benchmarking...");
                (model as PBITestCaseBase).IsSaved = false;
                PublishLog(LogLevel.Debug, string.Format("Completed benchmark for Report: {0} - Id: {1}", (model as PBITestCaseBase).Name, (model as PBITestCaseBase).TestCaseId));
                Logger4Net.Write(LogLevel.Info, "Completed benchmark for Report: " + (model as PBITestCaseBase).Name);
                try
                {
                    Pdf_Tab_Visibility = Visibility.Collapsed;
                    if (PBI_selected.Get_Page_PDF)
                        Pdf_Tab_Visibility = Visibility.Visible;
                    if (PBI_selected.Get_Report_PDF)
                        Pdf_Tab_Visibility = Visibility.Visible;
                    if (PBI_selected.ModelType.Equals(BIModelType.Report) || PBI_selected.ModelType.Equals(BIModelType.Page))
                    {
                        if (!PBI_selected.final_status.Equals(ArchitectedInterfaces.RunStatus.Failed))
                        {
                            if (PBI_selected.BenchmarkData != null && PBI_selected.BenchmarkData.Length > 0)
                            {
                                Pdf_Tab_Visibility = Visibility.Visible;
                            }
                            else
                                Pdf_Tab_Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        if (!PBI_selected.ModelType.Equals(BIModelType.Report) && PBI_selected.ModelType.Equals(BIModelType.Dashboard) && !PBI_selected.ModelType.Equals(BIModelType.Page))
                            Pdf_Tab_Visibility = Visibility.Collapsed;
                    }
                }
                catch
                {
                }

            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {

            }
        }
    }
}
