/*
 * Opens the physical query view by first checking the session of the model's BI connection. The
 * check goes through the service context that matches the connection's software type. If the check
 * passes, a background thread builds the benchmark for the model and shows its data on the UI
 * thread. The busy indicator is shared with the rest of the view model: it reads "Checking
 * Connection ..." during the check and "Loading ..." during the build. It is cleared either when
 * the check fails or when the worker thread finishes, whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Telerik.Windows.Controls;
using System.Data;
using Selvivik.CommonControls.Model.PhysicalQuery;
using EStatus = Selvivik.CommonControls.Model.PhysicalQuery.EStatus;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Lib;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using System.Data.OleDb;
using PhysicalQuery = Selvivik.CommonControls.Model.PhysicalQuery;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        public void OpenPhysicalQueryView(object model)
        {
            CheckBIDatasouce(model);
        }

        private async void CheckBIDatasouce(object model)
        {
            // The direct cast throws when the argument is not a PhysicalQueryModel, before the
            // busy indicator is set. The later "as" casts then refer to the same object.
            PhysicalQuery.PhysicalQueryModel _model = (PhysicalQuery.PhysicalQueryModel)model;
            Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
            // Starts as true, so a software type with no branch below skips the session check and
            // goes straight to loading.
            bool value = true;
            if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                value = await BIServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel });
            }
            else if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {
                value = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel });
            }
            else if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.COGNOS)
            {
                value = await CognosServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel });
            }
            else if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                // Unlike the other contexts, Tableau's check takes an extra argument, passed as
                // false here.
                value = await TableauServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel }, false);
            }
            else if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                value = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel });
            }
            else if ((model as PhysicalQuery.PhysicalQueryModel).BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                value = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel>() { (model as PhysicalQuery.PhysicalQueryModel).BIModel });
            }

            if (value)
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");

                // A dedicated thread does the build. Because it is a background thread, it does
                // not keep the process alive when the application exits.
                Thread benchmarkThread = new Thread(new ThreadStart(delegate ()
                {
                    try
                    {
                        ConfigurationHelper.SetCultureSettings();
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // Property changes are raised on the UI thread through the dispatcher,
                            // since this code runs on the worker thread.
                            OnPropertyChanged(() => PhyQuery_ModelCollection);
                        });

                        // Runs on this worker thread; the checks below read the result the model
                        // holds afterwards.
                        CreatePhyQueryBenchmark(_model);

                        // This text still counts as non-empty below. So a "File not found" result
                        // shows this error and then also dispatches ViewBenchmarkData.
                        if (_model.PhyQuery_benchmarkResult == "File not found")
                        {
                            AlertViewModel.ShowError("Benchmark could be viewed only after execution...");
                        }
                        // A result of only whitespace counts as empty and produces the
                        // unreadable-file error. A null result throws at Trim, and the catch block
                        // logs it.
                        if (!string.IsNullOrEmpty(_model.PhyQuery_benchmarkResult.Trim()))
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                ViewBenchmarkData(_model.PhyQuery_benchmarkData);
                            });
                        }
                        else
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                AlertViewModel.ShowError(LocalizationHelper.GetString("PhysicalQueryViewModel_ReadXMLFile_UnableToReadXMLFile"));
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                        });
                    }
                    finally
                    {
                        // Clears the "Loading ..." indicator set before the thread started,
                        // whether the build succeeded or threw.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            Is_BusyModel.SetBusyIndicator(false);
                        });
                    }
                }));

                benchmarkThread.IsBackground = true;
                benchmarkThread.Start();
            }
            else
            {
                // A failed session check only clears the indicator, and nothing is loaded.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

    }
}
