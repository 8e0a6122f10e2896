/*
 * Backs the first wizard step of a functional plan. LoadTestPlan takes the plan from the step's
 * parameters and rebuilds Settings from the plan's JSON. SelectedConnection matches the plan's
 * BIModel against the Tableau connections under the tree's first root, and a new choice is pushed
 * into the step's parameters. AddMultipleViewsAction reads the connection's tree on a worker
 * thread through ReadViews and fills TableauViewsCollection. SaveTestplan turns the first ticked
 * view's parent into Settings.Workbook, writes Settings back into TestPlan.Settings, stores the
 * plan through TreeModelData and publishes the step again.
 */
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    /// <summary>
    /// The start step of a functional plan: the plan's name and Tableau connection, the
    /// connection's views read from the server to choose the plan's workbook, adding a connection,
    /// the wizard page shown, and saving the plan.
    /// </summary>
    public class StartViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// The model types ReadViews goes down into. A child of any other type, other than a view,
        /// is skipped together with everything under it.
        /// </summary>
        private static readonly BIModelType[] ContainerTypes = { BIModelType.TableauSite, BIModelType.Tableau_UserSite, BIModelType.TableauUser, BIModelType.TableauProject, BIModelType.Tableau_Folder, BIModelType.TableauWorkbook };

        private int _radWizard_SelectedPageIndex;
        private BIModelCollection _tableauViewsCollection;
        /// <summary>
        /// Made on first read by Settings, so saving never sees null. LoadTestPlan replaces it
        /// whole when the plan carries stored settings.
        /// </summary>
        private FunctionalTestPlanSettings _settings;
        private bool _isEnabledForConn;
        private bool _showProgressbar;
        private Telerik.Windows.Controls.DelegateCommand _addConnectionCommand;
        private Telerik.Windows.Controls.DelegateCommand _addMultipleViewsCommand;

        public TestPlan TestPlan
        {
            get { return Test_Plan; }
        }

        public FunctionalTestPlanSettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new FunctionalTestPlanSettings();
                }
                return _settings;
            }
            set { _settings = value; }
        }

        public int RadWizard_SelectedPageIndex
        {
            get { return _radWizard_SelectedPageIndex; }
            set
            {
                _radWizard_SelectedPageIndex = value;
                OnPropertyChanged(() => RadWizard_SelectedPageIndex);
            }
        }

        /// <summary>
        /// The Tableau connections of the connection tree.
        /// </summary>
        public BIModelCollection ConnectionsCollection
        {
            get
            {
                // Only the first root's children are searched. A new collection is built on every
                // read, and an empty tree gives an empty one.
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    return new BIModelCollection(TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => c.BI_Type.softwareType == BISoftware.TABLEAU).ToList());
                }
                return new BIModelCollection();
            }
        }

        /// <summary>
        /// The plan's connection; choosing one hands it to the plan's other steps.
        /// </summary>
        public BIModel SelectedConnection
        {
            get
            {
                if (TestPlan == null || TestPlan.BIModel == null)
                {
                    return null;
                }
                // A match by Id returns the tree's own instance of the connection. With no match,
                // the plan's own BIModel is returned, so a plan keeps its connection even when the
                // tree lacks it.
                return ConnectionsCollection.Where(c => c.Id == TestPlan.BIModel.Id).FirstOrDefault() ?? TestPlan.BIModel;
            }
            set
            {
                if (TestPlan == null)
                {
                    // With no plan loaded, the value is dropped and no change is raised.
                    return;
                }
                TestPlan.BIModel = value;
                // A null value clears the plan's connection but leaves the step parameter and its
                // saved flag as they were.
                if (CurrentStep != null && value != null)
                {
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedBIConnection, value);
                    CurrentStep.IsSaved = false;
                }
                OnPropertyChanged(() => SelectedConnection);
            }
        }

        /// <summary>
        /// The views of the chosen connection; the ticked ones name the plan's workbook.
        /// </summary>
        public BIModelCollection TableauViewsCollection
        {
            get
            {
                if (_tableauViewsCollection == null)
                {
                    _tableauViewsCollection = new BIModelCollection();
                }
                return _tableauViewsCollection;
            }
            set
            {
                _tableauViewsCollection = value;
                OnPropertyChanged(() => TableauViewsCollection);
            }
        }

        /// <summary>
        /// True while the views are read (the menu that reads them is then disabled).
        /// </summary>
        public bool IsEnabledForConn
        {
            get { return _isEnabledForConn; }
            set
            {
                _isEnabledForConn = value;
                OnPropertyChanged(() => IsEnabledForConn);
            }
        }

        public bool ShowProgressbar
        {
            get { return _showProgressbar; }
            set
            {
                _showProgressbar = value;
                OnPropertyChanged(() => ShowProgressbar);
            }
        }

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

        public Telerik.Windows.Controls.DelegateCommand AddMultipleViewsCommand
        {
            get
            {
                if (_addMultipleViewsCommand == null)
                {
                    _addMultipleViewsCommand = new Telerik.Windows.Controls.DelegateCommand(AddMultipleViewsAction);
                }
                return _addMultipleViewsCommand;
            }
        }

        /// <summary>
        /// Stamps the first root of the connection tree as Tableau and raises the add-connection
        /// event; with no root, an alert says so.
        /// </summary>
        private void AddConnectionAction(object obj)
        {
            var con = TreeModelData.Instance.Collection.FirstOrDefault();
            if (con != null)
            {
                con.BI_Type.softwareType = BISoftware.TABLEAU;
                con.IsEnabled = true;
                EventsHandler.RaiseOnAdd(con, new CommonEventArgs() { Data = true, Tag = "AddBIConnection" });
            }
            else
            {
                ShowAlert("0xBIV039");
            }
        }

        /// <summary>
        /// Reads the views of the chosen connection from the server (its sites, projects, folders
        /// and workbooks) and shows the page to tick them.
        /// </summary>
        private async void AddMultipleViewsAction(object obj)
        {
            BIModel connection = SelectedConnection;
            if (connection == null)
            {
                ShowAlert("0xBIV003");
                return;
            }
            IsEnabledForConn = true;
            ShowProgressbar = true;
            // Starts empty, so a failed read falls through to the empty-result alert instead of
            // keeping an older list.
            List<BIModel> views = new List<BIModel>();
            try
            {
                // The connection was copied to a local before the await, so the worker reads the
                // one chosen at the click even if the choice changes meanwhile.
                views = await Task.Run(() => ReadViews(connection));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Both flags are reset whether the read succeeded or threw.
                IsEnabledForConn = false;
                ShowProgressbar = false;
            }
            // Assigned after the await, back on the caller's context. The whole collection is
            // replaced, so earlier ticks are lost.
            TableauViewsCollection = new BIModelCollection(views);
            if (views.Count == 0)
            {
                ShowAlert("0xBIV027");
                return;
            }
            // The wizard page changes only when at least one view was found.
            RadWizard_SelectedPageIndex = 2;
        }

        private static List<BIModel> ReadViews(BIModel model)
        {
            List<BIModel> views = new List<BIModel>();
            // Each level costs one server call. For example, site → project → workbook → view
            // makes three nested calls, and the view is collected with the workbook as its parent.
            foreach (BIModel child in TableauServiceContext.Instance.GetBIModelChildren(model, string.Empty))
            {
                // Parent is filled only when the service left it null. SaveTestplan later reads
                // the workbook from a view's Parent.
                if (child.Parent == null)
                {
                    child.Parent = model;
                }
                // Views are leaves: their own children are never read.
                if (child.ModelType == BIModelType.TableauView)
                {
                    views.Add(child);
                }
                // The site's "Most Viewed" folder lists views of the workbooks again, under no workbook.
                else if (ContainerTypes.Contains(child.ModelType) && !string.Equals(child.Name, "Most Viewed", StringComparison.OrdinalIgnoreCase))
                {
                    views.AddRange(ReadViews(child));
                }
            }
            return views;
        }

        /// <summary>
        /// Stores the plan (inserted when new, updated otherwise) with its connection and, when a
        /// view is ticked, its workbook. False, with nothing stored, when the plan has no name or
        /// connection or the store fails.
        /// </summary>
        public async Task<bool> SaveTestplan()
        {
            // The name is checked first, then the connection. Either failure returns before the
            // busy indicator is set.
            if (TestPlan == null || string.IsNullOrWhiteSpace(TestPlan.Name))
            {
                ShowAlert("0xBIV197");
                return false;
            }
            // This is null only when the plan has no BIModel, because the getter falls back to the
            // plan's own.
            if (SelectedConnection == null)
            {
                ShowAlert("0xBIV003");
                return false;
            }
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                // Only the first ticked view in list order counts. With none ticked, or no parent,
                // Settings.Workbook keeps its earlier value.
                BIModel view = TableauViewsCollection.FirstOrDefault(v => v.IsSelected);
                if (view != null && view.Parent != null)
                {
                    // The stored Path is what the Create Tests step hands to FindItem to find the
                    // workbook again.
                    Settings.Workbook = new TableauObject { Name = view.Parent.Name, WorkBookId = view.Parent.Workbook_id, Path = view.Parent.Paths };
                }
                // The plan is given the instance SelectedConnection returns, which is the tree's
                // instance when one matches.
                TestPlan.BIModel = SelectedConnection;
                // TypeNameHandling.Auto writes type names for polymorphic members. LoadTestPlan
                // reads them back with the same setting plus a binder, so both sides must change
                // together.
                TestPlan.Settings = JsonConvert.SerializeObject(Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                // Stored through the tree, which lists a new plan under its plan type.
                await TreeModelData.Instance.SaveModifiedTestPlan(TestPlan);
                // Cleared only after the store completes. An exception skips it, and the plan
                // stays marked unsaved.
                TestPlan.Has_UnsavedData = false;
                if (CurrentStep != null)
                {
                    // Later steps read the saved plan from the step's parameters.
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                    CurrentStep.IsSaved = true;
                    // The step is shown again so that the plan's screen builds the saved plan's menu.
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                    // The target is this step's own name, so the published navigation shows this
                    // step again rather than moving on.
                    CurrentStep.NavigateToName = CurrentStep.Text;
                    EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // A failed store is only logged. No alert is shown, and the caller gets false.
                return false;
            }
            finally
            {
                // Runs on success and on failure, so the busy indicator never stays on after a
                // save that got past the checks.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        public void OnViewModelLoaded()
        {
            // Both loading and refreshing go through LoadTestPlan. Settings changed in memory but
            // not saved are replaced by the stored JSON whenever the plan has some.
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
            // Without step parameters, nothing is loaded and no change is raised.
            if (CurrentStep != null && CurrentStep.Parameters != null)
            {
                // The as-cast leaves Test_Plan null for a missing or non-plan value. SaveTestplan
                // then stops at its first check.
                Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                // With empty stored settings, the Settings object already held is kept as it is.
                if (Test_Plan != null && !string.IsNullOrEmpty(Test_Plan.Settings))
                {
                    try
                    {
                        // A failed read is logged and leaves the previous Settings in place.
                        Settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(Test_Plan.Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder() });
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                // Both are raised, so bindings read the plan and its connection again after
                // Test_Plan was replaced.
                OnPropertyChanged(() => TestPlan);
                OnPropertyChanged(() => SelectedConnection);
            }
        }

        private static void ShowAlert(string code)
        {
            // The message is looked up by code in the shared message collection and shown in an
            // alert owned by the main window.
            RadWindow.Alert(new DialogParameters()
            {
                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(code).ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            // The same message is written to the log at Info level after the alert is shown.
            Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(code).ToString());
        }
    }
}
