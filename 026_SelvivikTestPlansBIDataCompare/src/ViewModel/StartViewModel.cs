using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// The start screen of a data-compare plan: the plan and its settings taken from the step it
    /// is shown in, the two wizard pages, adding a BI or database connection, and saving the plan.
    /// </summary>
    public class StartViewModel : SelvivikViewModelBase, IViewModel
    {
        private ProgressBarItem _currentStep;
        private TestPlan _test_Plan;
        private DataCompareSettings _settings;
        private int _radwizard_selectedpageindex;
        private Telerik.Windows.Controls.DelegateCommand _addConnectionCommand;
        private Telerik.Windows.Controls.DelegateCommand _addDBConnectionCommand;

        /// <summary>
        /// The step the screen is shown in; the plan and its settings are read from its parameters.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                if (value != null && value.Parameters != null)
                {
                    Test_Plan = value.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                    DataCompareSettings settings = value.Parameters.GetParameterValue(ConstantNames.Settings) as DataCompareSettings;
                    if (settings == null)
                    {
                        settings = new DataCompareSettings();
                        if (Test_Plan != null && !string.IsNullOrEmpty(Test_Plan.Settings))
                        {
                            settings.LoadSettings(Test_Plan.Settings);
                        }
                    }
                    Settings = settings;
                }
                OnPropertyChanged(() => CurrentStep);
            }
        }

        public TestPlan Test_Plan
        {
            get { return _test_Plan; }
            set
            {
                _test_Plan = value;
                OnPropertyChanged(() => Test_Plan);
            }
        }

        public DataCompareSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new DataCompareSettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        /// <summary>
        /// The wizard page shown: 0 the connections, 1 the settings.
        /// </summary>
        public int Radwizard_selectedpageindex
        {
            get { return _radwizard_selectedpageindex; }
            set
            {
                _radwizard_selectedpageindex = value;
                OnPropertyChanged(() => Radwizard_selectedpageindex);
            }
        }

        /// <summary>
        /// Adds a BI connection of the type the menu names.
        /// </summary>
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
        /// Adds a database connection of the kind the menu names.
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand AddDBConnectionCommand
        {
            get
            {
                if (_addDBConnectionCommand == null)
                {
                    _addDBConnectionCommand = new Telerik.Windows.Controls.DelegateCommand(AddDBConnectionAction);
                }
                return _addDBConnectionCommand;
            }
        }

        /// <summary>
        /// Stamps the first root of the connection tree with the named software and raises the
        /// add-connection event; with no root, an alert says so.
        /// </summary>
        private void AddConnectionAction(object obj)
        {
            var con = TreeModelData.Instance.Collection.FirstOrDefault();
            if (con != null)
            {
                switch (obj.ToString().ToUpper())
                {
                    case "OBIEE":
                        con.BI_Type.softwareType = BISoftware.OBIEE;
                        break;
                    case "TABLEAU":
                        con.BI_Type.softwareType = BISoftware.TABLEAU;
                        break;
                    case "BUSINESSOBJECTS":
                        con.BI_Type.softwareType = BISoftware.BUSINESS_OBJECTS;
                        break;
                    case "COGNOS":
                        con.BI_Type.softwareType = BISoftware.COGNOS;
                        break;
                    case "MICROSTRATEGY":
                        con.BI_Type.softwareType = BISoftware.MICROSTRATEGY;
                        break;
                    case "POWER BI":
                        con.BI_Type.softwareType = BISoftware.POWER_BI;
                        break;
                }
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
        /// Raises the add-connection event for a database connection of the named kind on the
        /// selected repository; a kind that does not parse keeps the type's default.
        /// </summary>
        private void AddDBConnectionAction(object obj)
        {
            DBModel model = new DBModel() { Name = "DB Connections", Repository = TreeModelData.Instance.SelectedRepository };
            SupportedDBType_Connection dBType_Connection;
            if (obj != null && Enum.TryParse(obj.ToString().Trim(), true, out dBType_Connection))
            {
                model.DBType_Connection = dBType_Connection;
            }
            EventsHandler.RaiseOnDBAdd(model, new CommonEventArgs { Data = true, Tag = "AddDBConnection" });
        }

        /// <summary>
        /// Stores the plan with its settings (insert when it has no Id, update otherwise) and marks
        /// the step saved. False when there is no plan or the store fails.
        /// </summary>
        public async Task<bool> SaveAction()
        {
            if (Test_Plan == null)
            {
                return false;
            }
            try
            {
                Test_Plan.Settings = Settings.ToString();
                await Task.Run(() =>
                {
                    if (Test_Plan.Id == 0)
                    {
                        TestPlanManager.SaveToDataBase(Test_Plan);
                    }
                    else
                    {
                        TestPlanManager.UpdateToDatabase(Test_Plan);
                    }
                });
                if (CurrentStep != null)
                {
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                    CurrentStep.IsSaved = true;
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return false;
            }
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }

        public void DisposeViewModel()
        {
        }
    }
}
