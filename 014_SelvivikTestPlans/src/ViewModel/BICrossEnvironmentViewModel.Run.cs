using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Runs the selected test cases.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand RunCommand
        {
            get
            {
                if (_runCommand == null)
                {
                    _runCommand = new Selvivik.Common.Command.DelegateCommand(RunAllrules);
                }
                return _runCommand;
            }
        }

        /// <summary>
        /// Stops the run after the test case in progress.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand StopCommand
        {
            get
            {
                if (_stopCommand == null)
                {
                    _stopCommand = new Selvivik.Common.Command.DelegateCommand(() => Task_Canceller.Cancel());
                }
                return _stopCommand;
            }
        }

        /// <summary>
        /// Runs the selected test cases: each is read again through the second connection and
        /// compared with its benchmark from the first. The run and each test case's result are
        /// recorded in the repository of the first connection; a test case whose server cannot be
        /// reached is recorded with the failed parts marked Error.
        /// </summary>
        public async Task RunAction()
        {
            if (PreRunCollection == null || !PreRunCollection.Any(IsRunModelSelected))
            {
                ShowNoModelSelectedAlert();
                return;
            }
            if (BIConnectionTwoR == null)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV003").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            // A plan saved on the run screen has its views and rules read when a later step is
            // chosen; run before that, it reads them here.
            if (Catalog_Views.Count == 0)
            {
                await Task.Run(() => LoadRulesScreen(false));
            }
            IsRunEnable = false;
            IsStopEnable = true;
            Task_Canceller = new CancellationTokenSource();
            Is_BusyModel.SetBusyIndicator(true, "Running ...");

            EnvRunModelCollection runs = new EnvRunModelCollection();
            foreach (EnvRunModel model in PreRunCollection.Where(IsRunModelSelected))
            {
                MarkAsRunning(model);
                runs.Add(model);
            }
            RunCollection = runs;
            Catalog_Views_Runs = new VisualRule_RunCollection();
            TestPlan.Settings = Settings.ToString();
            int runId = await Task.Run(() => RunRules());

            int saveSeconds;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["RunDataSaveTimer"], out saveSeconds);
            timer = new System.Timers.Timer();
            if (saveSeconds > 0)
            {
                timer.Interval = saveSeconds * 1000;
                timer.Elapsed += async (s, e) => await OnSaveAsync(runId);
                timer.Start();
            }

            try
            {
                foreach (EnvRunModel model in runs)
                {
                    if (VerifyCancellationToken())
                    {
                        model.final_Run_Status = EStatus.Stopped;
                        continue;
                    }
                    Is_BusyModel.SetBusyIndicator(true, "Running " + model.Path + " ...");
                    await Task.Run(() => RunTestCase(model, runId));
                }
                await DoFinalSaveAsync(runId);
            }
            finally
            {
                ResetRunButtons();
                NotifyRunCollectionChanged();
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// The benchmark stored from the first connection is the one side; the other is read through
        /// the second connection. The final status follows from the parts' statuses. Once the test
        /// case's run is stored (with its id and catalog), the plan's catalog views compare their rows
        /// of the benchmark and of the run and its chosen rules run on them; a failed rule fails the
        /// test case, and the views' results and rule runs are stored with the run.
        /// </summary>
        private void RunTestCase(EnvRunModel model, int runId)
        {
            model.testplan_RunId = runId;
            model.tc_run_id = 0;
            model.Settings = Settings;
            model.Message = string.Empty;
            try
            {
                model.GetCatalogData(model.bIModel, "Pre", model.CatalogXML_data, model.Permissions_data, model.Audit_Data);
                model.GetCatalogData(BIConnectionTwoR, "Post", model.CatalogXML_data, model.Permissions_data, model.Audit_Data);
                model.Compare();
                model.final_Run_Status = EStatus.None;
            }
            catch (Exception ex)
            {
                model.Message = ex.Message;
                model.final_Run_Status = EStatus.Error;
                Logger4Net.WriteException(ex);
            }
            DBHelper.UpdateTestCaseRun_powerbi(model, BIConnectionOne, TestPlan, Settings);
            if (model.tc_run_id > 0 && Catalog_Views.Count > 0)
            {
                model.View_List = new Catalog_View_Collection(Catalog_Views.Select(v => (Catalog_View)v.Clone()));
                model.Catalog_Selected_View = model.View_List.FirstOrDefault();
                try
                {
                    foreach (Catalog_View view in model.View_List)
                    {
                        RunCatalogView_ListNormal(model, view);
                    }
                    Report_Views_Execution(runId, model).GetAwaiter().GetResult();
                }
                catch (OperationCanceledException)
                {
                    model.final_Run_Status = EStatus.Stopped;
                }
                DBHelper.UpdateTestCaseRun_powerbi(model, BIConnectionOne, TestPlan, Settings);
            }
        }
    }
}
