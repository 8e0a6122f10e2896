using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Security;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BISecurity.Data;
using Telerik.Windows.Controls;
using EStatus = Selvivik.CommonControls.Model.Security.EStatus;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    public partial class SelectAccountsViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Saves the benchmarked accounts while a benchmark runs (BenchmarkDataSaveTimer seconds).
        /// </summary>
        private System.Timers.Timer bm_timer;

        /// <summary>
        /// The BI connection user the plan's accounts are checked and benchmarked with.
        /// </summary>
        public BIModel BIModel
        {
            get { return _bIModel; }
            set
            {
                _bIModel = value;
                OnPropertyChanged(() => BIModel);
            }
        }

        private SecuritySettings _settings;
        public SecuritySettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new SecuritySettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        private SecurityModelCollection _accounts_Model_Collection;
        /// <summary>
        /// The plan's accounts (its test cases).
        /// </summary>
        public SecurityModelCollection Accounts_Model_Collection
        {
            get
            {
                if (_accounts_Model_Collection == null)
                {
                    _accounts_Model_Collection = new SecurityModelCollection();
                }
                return _accounts_Model_Collection;
            }
            set
            {
                _accounts_Model_Collection = value;
                OnPropertyChanged(() => Accounts_Model_Collection);
                OnPropertyChanged(() => Accounts_Visibility);
            }
        }

        /// <summary>
        /// The account grid shows only when the plan has accounts.
        /// </summary>
        public Visibility Accounts_Visibility
        {
            get { return Accounts_Model_Collection.Count > 0 ? Visibility.Visible : Visibility.Collapsed; }
        }

        private OBIEEAccountsCollection _accounts_Collection;
        /// <summary>
        /// The server accounts offered for adding (left list of AddAccounts).
        /// </summary>
        public OBIEEAccountsCollection Accounts_Collection
        {
            get
            {
                if (_accounts_Collection == null)
                {
                    _accounts_Collection = new OBIEEAccountsCollection();
                }
                return _accounts_Collection;
            }
            set
            {
                _accounts_Collection = value;
                OnPropertyChanged(() => Accounts_Collection);
            }
        }

        private OBIEEAccountsCollection _sel_Accounts_Collection;
        /// <summary>
        /// The accounts picked to be added to the plan (right list of AddAccounts).
        /// </summary>
        public OBIEEAccountsCollection Sel_Accounts_Collection
        {
            get
            {
                if (_sel_Accounts_Collection == null)
                {
                    _sel_Accounts_Collection = new OBIEEAccountsCollection();
                }
                return _sel_Accounts_Collection;
            }
            set
            {
                _sel_Accounts_Collection = value;
                OnPropertyChanged(() => Sel_Accounts_Collection);
            }
        }

        private OBIEEAccounts _selected_Acc_Type;
        /// <summary>
        /// The account type chosen in AddAccounts; Select All acts on accounts of this type.
        /// </summary>
        public OBIEEAccounts Selected_Acc_Type
        {
            get { return _selected_Acc_Type; }
            set
            {
                _selected_Acc_Type = value;
                OnPropertyChanged(() => Selected_Acc_Type);
            }
        }

        private CancellationTokenSource _task_Canceller;
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_task_Canceller == null)
                {
                    _task_Canceller = new CancellationTokenSource();
                }
                return _task_Canceller;
            }
            set
            {
                _task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        private bool _isStopEnable;
        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }

        /// <summary>
        /// The container step shares this view model with the accounts step, which has set it up:
        /// there only the server's accounts are read.
        /// </summary>
        public void OnViewModelLoaded()
        {
            if (IsContainerStep)
            {
                RefreshModelLoaded();
                return;
            }
            InitilizeViewModel();
        }

        /// <summary>
        /// On the container step the server's accounts are read for adding; back on the accounts
        /// step the plan's saved accounts are read again.
        /// </summary>
        public async void RefreshModelLoaded()
        {
            try
            {
                if (IsContainerStep)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading accounts ...");
                    await Task.Run(() => LoadServerAccounts());
                }
                else if (Test_Plan != null && Test_Plan.Id > 0)
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
                    await Task.Run(() => LoadSavedTestCases());
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Accounts_Collection, Accounts_Model_Collection);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private bool IsContainerStep
        {
            get { return CurrentStep != null && string.Equals(CurrentStep.Text, "Container", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// The account types the container offers (those of a security model).
        /// </summary>
        public OBIEEAccountsCollection Account_Types
        {
            get { return _account_Types ?? (_account_Types = new SecurityModel().AccountTypeCollection); }
        }
        private OBIEEAccountsCollection _account_Types;

        private Selvivik.Common.Command.DelegateCommand<string> _navigationCommand;
        /// <summary>
        /// Back to the start step, or Next to the run with the selected accounts.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<string> NavigationCommand
        {
            get { return _navigationCommand ?? (_navigationCommand = new Selvivik.Common.Command.DelegateCommand<string>(ExecuteActionOnStep)); }
        }

        private Selvivik.Common.Command.DelegateCommand<object> _saveCommand;
        public Selvivik.Common.Command.DelegateCommand<object> SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new Selvivik.Common.Command.DelegateCommand<object>(o => ForExecute())); }
        }

        private Selvivik.Common.Command.DelegateCommand<object> _addAccountsCommand;
        /// <summary>
        /// Opens the container step to add accounts from the server.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> AddAccountsCommand
        {
            get { return _addAccountsCommand ?? (_addAccountsCommand = new Selvivik.Common.Command.DelegateCommand<object>(BrowseAndAddAccounts)); }
        }

        private Selvivik.Common.Command.DelegateCommand<object> _removeAccountsCommand;
        public Selvivik.Common.Command.DelegateCommand<object> RemoveAccountsCommand
        {
            get { return _removeAccountsCommand ?? (_removeAccountsCommand = new Selvivik.Common.Command.DelegateCommand<object>(o => DoSave())); }
        }

        private Selvivik.Common.Command.DelegateCommand<object> _benchmarkCommand;
        public Selvivik.Common.Command.DelegateCommand<object> BenchmarkCommand
        {
            get { return _benchmarkCommand ?? (_benchmarkCommand = new Selvivik.Common.Command.DelegateCommand<object>(o => GenerateSaveExecute())); }
        }

        private Selvivik.Common.Command.DelegateCommand<object> _addSelectedCommand;
        /// <summary>
        /// Container: moves the checked server accounts to the accounts to be added.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> AddSelectedCommand
        {
            get { return _addSelectedCommand ?? (_addSelectedCommand = new Selvivik.Common.Command.DelegateCommand<object>(o => AddSelectedAccounts())); }
        }

        private Selvivik.Common.Command.DelegateCommand<object> _addToPlanCommand;
        /// <summary>
        /// Container: adds the checked accounts to the plan, saves them and returns.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> AddToPlanCommand
        {
            get { return _addToPlanCommand ?? (_addToPlanCommand = new Selvivik.Common.Command.DelegateCommand<object>(o => LoadActiveUsers())); }
        }

        private Selvivik.Common.Command.DelegateCommand<object> _closeCommand;
        public Selvivik.Common.Command.DelegateCommand<object> CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new Selvivik.Common.Command.DelegateCommand<object>(CloseView)); }
        }

        public void DisposeViewModel()
        {
            UnsubscribeEvents();
            bm_timer?.Stop();
            Dispose();
        }

        private void UnsubscribeEvents()
        {
            EventsHandler.OnDescriptionSave -= EventsHandler_OnDescriptionSave;
            EventsHandler.OnMenuSelectionChanged -= EventsHandler_OnMenuSelectionChanged;
            EventsHandler.OnRemoveTestCase -= EventsHandler_OnRemoveTestCase;
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
        }

        private bool VerifyCancellationToken()
        {
            return Task_Canceller != null && Task_Canceller.IsCancellationRequested;
        }

        private static bool IsSelectedAccount(OBIEEAccounts account)
        {
            return account.Is_selected;
        }

        private static string GetAccountName(OBIEEAccounts account)
        {
            return account.Account_Name;
        }

        private void ShowNoAccountsSelectedMessage()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1071").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        private void RaiseOnMenuSelectionChanged(CommonEventArgs args)
        {
            if (args.Plan == null)
            {
                args.Plan = Test_Plan;
            }
            EventsHandler.RaiseOnMenuSelectionChanged(this, args);
        }

        /// <summary>
        /// Moves the wizard back to its start step.
        /// </summary>
        private void CloseView(object parameter)
        {
            CurrentStep.NavigateToName = "Start";
            EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
        }

        private bool IsThisPlan(CommonEventArgs e)
        {
            TestPlan plan = (e.Plan ?? e.Data) as TestPlan;
            return plan != null && Test_Plan != null && plan.Id == Test_Plan.Id;
        }

        private void EventsHandler_OnDescriptionSave(object sender, CommonEventArgs e)
        {
            OnUpdateBenchmark(e);
        }

        private void EventsHandler_OnRemoveTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlan(e))
            {
                DoSave();
            }
        }

        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            if (IsThisPlan(e) && e.Close && ((TestPlan)(e.Plan ?? e.Data)).Name == Test_Plan.Name)
            {
                Task_Canceller.Cancel();
                bm_timer?.Stop();
                UnsubscribeEvents();
            }
        }

        /// <summary>
        /// Saves the accounts benchmarked so far while the benchmark goes on.
        /// </summary>
        private void OnBMTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            List<SecurityModel> dirty = Accounts_Model_Collection.ToList().Where(m => m.IsSelected && m.IsDirty).ToList();
            if (dirty.Count > 0)
            {
                SaveTestCases(dirty);
            }
        }

        /// <summary>
        /// The BI users of the models, one per connection id.
        /// </summary>
        private static List<BIModel> GetDistinctBIUsers(List<SecurityModel> models)
        {
            return models.Where(m => m.BIModel != null).GroupBy(m => m.BIModel.Id).Select(g => g.First().BIModel).ToList();
        }

        private async Task BenchmarkSelectedModels(List<SecurityModel> models, bool isCreate)
        {
            if (models == null || models.Count == 0)
            {
                return;
            }
            models.ForEach(m => { m.Access = EStatus.SELECTED; m.BenchmarkResult = "Waiting ..."; });
            await BenchmarkAccountsThreaded(models, isCreate);
            Task_Canceller.Token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Inserts new accounts (Tc_Id 0) and updates saved ones, SaveRecordsInParallel at a time.
        /// </summary>
        private void SaveTestCases(List<SecurityModel> models)
        {
            if (GlobalSharedData.Instance.IsServer && !GlobalSharedData.Instance.IsBenchmark)
                return;
            int maxDegree = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out maxDegree);
            ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = maxDegree == 0 ? 1 : maxDegree };
            bool failed = false;
            Parallel.ForEach(models, options, model =>
            {
                try
                {
                    if (model.Tc_Id == 0)
                    {
                        DBHelper.SaveAccounts(Test_Plan, model.BIModel ?? BIModel, model);
                        model.IsSaved = true;
                    }
                    else if (model.Tc_Id > 0)
                    {
                        DBHelper.UpdateAccounts(Test_Plan, model.BIModel ?? BIModel, model);
                    }
                    model.IsDirty = false;
                }
                catch (Exception ex)
                {
                    failed = true;
                    Logger4Net.WriteException(ex);
                }
            });
            if (!failed)
                Test_Plan.Has_UnsavedData = false;
            OnPropertyChanged(() => Accounts_Model_Collection);
        }

        /// <summary>
        /// Fills Accounts_Model_Collection with the plan's saved accounts.
        /// </summary>
        private void LoadSavedTestCases()
        {
            SecurityModelCollection saved = DBHelper.LoadAccounts(Test_Plan, BIModel);
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                Accounts_Model_Collection.Clear();
                Accounts_Model_Collection.Add(saved);
            });
            saved.ToList().ForEach(m => m.Settings = Settings);
            OnPropertyChanged(() => Accounts_Model_Collection);
            OnPropertyChanged(() => Accounts_Visibility);
        }

        /// <summary>
        /// Loads the stored benchmark data of the plan's accounts.
        /// </summary>
        private void GetItemsfromAccounts()
        {
            DBHelper.LoadAccountsData(Test_Plan, BIModel, Accounts_Model_Collection);
            OnPropertyChanged(() => Accounts_Model_Collection);
        }

        /// <summary>
        /// Looks the account up on the server among the accounts of the given type and marks it
        /// Found (taking the server's id) or NotFound.
        /// </summary>
        private void Search_User(SecurityModel model, OBIEEAccountType accountType, OBIEEAccountsCollection found)
        {
            try
            {
                OBIEEAccountsCollection accounts = ServerAccounts(accountType, model.Account_Name);
                if (accounts != null)
                {
                    found.Add(accounts);
                }
                OBIEEAccounts match = found.Where(r => r.Account_Type == accountType && r.Account_Name == model.Account_Name).FirstOrDefault();
                if (match != null)
                {
                    model.Account_ID = match.Account_id;
                    model.Account_CUID = match.Account_Cuid;
                    model.Access = EStatus.Found;
                }
                else
                {
                    model.Access = EStatus.NotFound;
                }
                model.IsDirty = true;
            }
            catch (Exception ex)
            {
                model.Access = EStatus.Error;
                model.Message = ex.Message;
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The server's accounts of a type whose names match the search (all for an empty one),
        /// read through the connection's service (a Tableau user is signed in first when its
        /// session is gone); null for a software that has none or a Tableau sign-in that fails.
        /// </summary>
        private OBIEEAccountsCollection ServerAccounts(OBIEEAccountType accountType, string search)
        {
            if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                return BIServiceContext.Instance.LoadAccountsData(BIModel, Settings.TimeOut, accountType, search);
            if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                return SAPBOServiceContext.Instance.LoadAccountsData(BIModel, Settings.TimeOut, accountType, search);
            if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                return CognosServiceContext.Instance.LoadAccountsData(BIModel, Settings.TimeOut, accountType, search);
            if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                return TableauServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel }, false).Result
                    ? TableauServiceContext.Instance.LoadAccountsData(BIModel, Settings.TimeOut, accountType, search) : null;
            return null;
        }

        /// <summary>
        /// Reads every account type's accounts from the server into Accounts_Collection, the list
        /// the container offers; a server that cannot be reached gives an empty list.
        /// </summary>
        private void LoadServerAccounts()
        {
            OBIEEAccountsCollection accounts = new OBIEEAccountsCollection();
            foreach (OBIEEAccounts accountType in Account_Types)
            {
                OBIEEAccountsCollection found = ServerAccounts(accountType.Account_Type, string.Empty);
                if (found != null)
                {
                    accounts.Add(found);
                }
            }
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                Selected_Acc_Type = Selected_Acc_Type ?? Account_Types.FirstOrDefault();
                Accounts_Collection = accounts;
            });
        }

        /// <summary>
        /// Saves the checked accounts, each taking the id of its server account where one is given.
        /// </summary>
        private void save_data(OBIEEAccountsCollection accounts)
        {
            List<SecurityModel> models = Accounts_Model_Collection.ToList().Where(m => m.IsSelected && m.IsDirty).ToList();
            foreach (SecurityModel model in models)
            {
                OBIEEAccounts match = accounts.Where(r => model.Account_type != null && r.Account_Type == model.Account_type.Account_Type && r.Account_Name == model.Account_Name).FirstOrDefault();
                if (match != null)
                {
                    model.Account_ID = match.Account_id;
                }
            }
            SaveTestCases(models);
        }
    }
}
