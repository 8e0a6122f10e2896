using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    /// <summary>
    /// View model of the Power BI report plan's start step: the plan its step carries (its name
    /// and settings; its connection is the host's), the wizard page shown, adding a Power BI
    /// connection and saving the plan.
    /// </summary>
    public class StartViewModel : SchedulerViewModelBase, IViewModel
    {
        public TestPlan TestPlan
        {
            get { return Test_Plan; }
        }

        private readonly PBISettings _settings = new PBISettings();
        /// <summary>
        /// The plan's settings (TestPlan.Settings) as the Settings page edits them, among them the
        /// stress plan's number of users; the save writes them back to the plan.
        /// </summary>
        public PBISettings Settings
        {
            get { return _settings; }
        }

        private int _radWizard_SelectedPageIndex;
        public int RadWizard_SelectedPageIndex
        {
            get { return _radWizard_SelectedPageIndex; }
            set
            {
                _radWizard_SelectedPageIndex = value;
                OnPropertyChanged(() => RadWizard_SelectedPageIndex);
            }
        }

        private bool _isCheckbox_Selections_Changed;
        public bool IsCheckbox_Selections_Changed
        {
            get { return _isCheckbox_Selections_Changed; }
            set
            {
                _isCheckbox_Selections_Changed = value;
                OnPropertyChanged(() => IsCheckbox_Selections_Changed);
            }
        }

        private Telerik.Windows.Controls.DelegateCommand _addConnectionCommand;
        public Telerik.Windows.Controls.DelegateCommand AddConnectionCommand
        {
            get
            {
                if (_addConnectionCommand == null)
                {
                    _addConnectionCommand = new Telerik.Windows.Controls.DelegateCommand(AddConnectionAction);
                }
                return _addConnectionCommand;
            }
        }

        /// <summary>
        /// Stamps the first root of the connection tree as Power BI and raises the add-connection
        /// event; with no root, an alert says so.
        /// </summary>
        private void AddConnectionAction(object obj)
        {
            var con = TreeModelData.Instance.Collection.FirstOrDefault();
            if (con != null)
            {
                con.BI_Type.softwareType = BISoftware.POWER_BI;
                con.IsEnabled = true;
                EventsHandler.RaiseOnAdd(con, new CommonEventArgs() { Data = true, Tag = "AddBIConnection" });
            }
            else
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
            }
        }

        /// <summary>
        /// Stores the plan through the save event (the main screen inserts it when new, updates it
        /// otherwise, and keeps it in the test-plan tree); a plan without a name is not saved, and
        /// a failed store is logged and leaves the step unsaved.
        /// </summary>
        public async Task<bool> SaveTestplan()
        {
            if (TestPlan == null || string.IsNullOrWhiteSpace(TestPlan.Name))
                return false;
            TestPlan plan = TestPlan;
            plan.Settings = Settings.ToString();
            try
            {
                await Task.Run(() => EventsHandler.RaiseOnSave(plan, new CommonEventArgs()));
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
                return false;
            }
            if (CurrentStep != null)
                CurrentStep.IsSaved = true;
            IsCheckbox_Selections_Changed = false;
            return true;
        }

        public void OnViewModelLoaded()
        {
            LoadTestPlan();
        }

        public void RefreshModelLoaded()
        {
            LoadTestPlan();
        }

        public void DisposeViewModel()
        {
        }

        private void LoadTestPlan()
        {
            if (CurrentStep != null && CurrentStep.Parameters != null)
            {
                Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                if (TestPlan != null)
                    Settings.LoadSettings(TestPlan.Settings);
                OnPropertyChanged(() => TestPlan);
            }
        }
    }
}
