using Selvivik.CommonControls.Model.Report;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>   
        /// Handle the checking of connections given the Model.
        /// </summary>  
        public async void ExecuteStatus(object model)
        {
            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            ReportModel _model = (ReportModel)model;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                if (_model.BenchmarkResult.Trim().Equals("View"))
                {
                    
                    // Power BI paginated reports in DATA format keep their benchmark as an image,
                    // so it is written to a .png file and opened with the shell's default viewer
                    // instead of the in-app view.
                    if (_model.BIModel.BI_Type.softwareType == BISoftware.POWER_BI && _model.ModelType == BIModelType.PAGINATED && _model.SelectedFormat.ToUpper() == "DATA")
                    {
                        string fileName = CreateBenchmarkFile(_model.BenchmarkData, ".png");
                        // An empty file name means no file was written, so nothing is opened.
                        if (!String.IsNullOrEmpty(fileName)) 
                        { 
                            System.Diagnostics.Process.Start(fileName);  
                        }
                        _model.IsExpanded = true;
                        // create file and open
                    }
                    else
                    {
                        ViewBenchmarkData(_model);
                    }
                }
                else
                {
                    this.Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                    // Defaults to true so a report without a BIModel skips the connection check
                    // and still runs.
                    var ret = true;
                    if(_model.BIModel != null)
                    {
                        ret = await this.CheckConnections(new List<BIModel>() { _model.BIModel });
                    }
                    if(ret)
                    {
                        if (_model.BIModel != null)
                        {
                            // Power BI needs user cookies for the session before the benchmark;
                            // Tableau needs no step here.
                            if (_model.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                                await Cookie_Container.CreateUsersCookie(new List<BIModel>() { _model.BIModel }, this.Settings.TimeOut);
                            else if (_model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                            { }
                        }
                        
                        this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        // CreateBenchmark is async void, so this task ends at its first await, not
                        // when the benchmark completes; the busy indicator may clear while the run
                        // continues.
                        await Task.Run(() =>
                        {
                            this.CreateBenchmark(_model);
                            ApplicationDispatcher.Instance.Dispatch(() => this.OnPropertyChanged(() => _model));
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Marshalled to the dispatcher because the catch may run after resuming off the UI
                // thread.
                ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.WriteException(ex));
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() => this.Is_BusyModel.SetBusyIndicator(false));
            }
        }
    }
}
