/*
 * Drives navigation between the home/reports, run, run history, statistics and properties views of
 * one BI regression test plan. Lazily created commands raise a menu-selection event tagged with a
 * view name. If the busy model reports work in progress, a client shows an alert instead and
 * nothing is raised. The menu-selection handler and TabSelectionAction map that name to an item
 * under Root and assign it to SelectedDCITEM. That setter compares the item's header with the
 * current SelectedProgressItem id and starts the matching Load*Screen method, which refreshes
 * cloud data, loads the view's data and raises an event carrying a control bound to this view
 * model. A separate handler copies saved MicroStrategy prompt selections back into the matching
 * dashboard model.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.Dashboard;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Command;
    using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        #region Constructors
        #region Command's
        /// <summary>
        /// Created on first read and cached in _PropertiesCommand, so later reads return the same
        /// command instance to bindings.
        /// </summary>
        public DelegateCommand PropertiesCommand
        {
            get
            {
                if (_PropertiesCommand == null)
                {
                    _PropertiesCommand = new DelegateCommand(PropertiesAction);
                }
                return _PropertiesCommand;
            }
        }
        /// <summary>
        /// Open Properties action
        /// </summary>
        private async void PropertiesAction()
        {
            // PropertiesAction is async void, so the command cannot observe its failures; any
            // exception from LoadPropertiesScreen has to be caught and logged here instead of
            // escaping to the caller.
            try
            {
                await LoadPropertiesScreen();
            }



            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Same lazy pattern as the other commands; the command parameter is passed to
        /// OpenRunHistoryAction, which does not use it.
        /// </summary>
        public DelegateCommand<Object> OpenRunHistoryCommand
        {
            get
            {
                if (_OpenRunHistoryCommand == null)
                {
                    _OpenRunHistoryCommand = new DelegateCommand<object>(OpenRunHistoryAction);
                }
                return _OpenRunHistoryCommand;
            }
        }
        public DelegateCommand<Object> OpenRunCommand
        {
            get
            {
                if (_OpenRunCommand == null)
                {
                    _OpenRunCommand = new DelegateCommand<object>(OpenRunAction);
                }
                return _OpenRunCommand;
            }
        }
        public DelegateCommand<Object> OpenStatisticsCommand
        {
            get
            {
                if (_OpenStatisticsCommand == null)
                {
                    _OpenStatisticsCommand = new DelegateCommand<object>(OpenStatisticssAction);
                }
                return _OpenStatisticsCommand;
            }
        }
        public DelegateCommand<Object> OpenHomeActionCommand
        {
            get
            {
                if (_OpenHomeActionCommand == null)
                {
                    _OpenHomeActionCommand = new DelegateCommand<object>(OpenHomeAction);
                }
                return _OpenHomeActionCommand;
            }
        }
        /// <summary>
        /// Root's Header stands for the home/reports view, and its Children are looked up by header
        /// to reach the run, run history and statistics views.
        /// </summary>
        public DSMenuItem Root
        {
            get
            {
                return _root;
            }
            set
            {
                _root = value;
                OnPropertyChanged(() => Root);
            }
        }

        /// <summary>
        /// Assigning a menu item starts loading the view it names, but the load is skipped when
        /// SelectedProgressItem.Id already equals the id tied to that view: 2 for home, 3 for run,
        /// 4 for run history and 5 for statistics.
        /// </summary>
        public DSMenuItem SelectedDCITEM
        {
            get
            {
                return _SelectedDCITEM;
            }
            set
            {
                // A null value skips all dispatch, and it is still stored if Can_navigate is
                // already true from an earlier selection.
                if (value != null)
                {
                    // With no progress item there is nothing to compare against, so the setter
                    // returns without storing the value or raising PropertyChanged.
                    if (SelectedProgressItem == null)
                    {
                        return;
                    }

                    // Marks the selection as accepted so that the value is stored at the end of
                    // the setter.
                    Can_navigate = true;
                    // Selecting Root itself is treated like Home and opens the reports screen.
                    if (value.Header == Root.Header)
                    {
                        if (SelectedProgressItem.Id != 2)
                        {
                            LoadReportsScreen();
                        }
                    }
                    else
                    {
                        DSMenuItem dm = value;

                        // The Load*Screen tasks are not awaited, so this try catches only what
                        // they throw before their first await; failures after that point remain in
                        // the returned task.
                        try
                        {
                            // Headers are compared upper-cased, so the tag "Run History" raised by
                            // OpenRunHistoryAction matches "RUN HISTORY" here.
                            if (dm.Header.ToString().ToUpper() == "HOME")
                            {
                                if (SelectedProgressItem.Id != 2)
                                {
                                    LoadReportsScreen();
                                }
                            }
                            else if (dm.Header.ToString().ToUpper() == "RUN")
                            {
                                if (SelectedProgressItem.Id != 3)
                                {
                                    LoadRunScreen();
                                }
                            }
                            else if (dm.Header.ToString().ToUpper() == "RUN HISTORY")
                            {
                                if (SelectedProgressItem.Id != 4)
                                {
                                    LoadRunHistoryScreen();
                                }
                            }
                            else if (dm.Header.ToString().ToUpper() == "STATISTICS")
                            {
                                if (SelectedProgressItem.Id != 5)
                                {
                                    LoadStatisticsScreen();
                                }
                            }
                            // Properties is handled by switching SelectedProgressItem to step 1
                            // instead of calling a loader. This is a separate if evaluated after
                            // the chain above, and it matches only headers that none of the
                            // earlier branches took.
                            if (dm.Header.ToString().ToUpper() == "PROPERTIES" && SelectedProgressItem.Id != 1)
                            {
                                ProgressBarItem p= TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
                                if (p != null)
                                {
                                    SelectedProgressItem = p;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                        }
                    }

                }
                // Can_navigate was set true above for every non-null value that passed the guard,
                // so only the null case depends on its earlier value.
                if (Can_navigate)
                {

                    _SelectedDCITEM = value;
                }
                // Raised even when the value was not stored, so bindings re-read the current
                // field.
                OnPropertyChanged(() => SelectedDCITEM);



            }
        }

        #endregion Command's



        #endregion Constructors

        #region Properties
        /// <summary>
        /// Applies only when the event's plan has this TestPlan's Id and the selected tab's plan
        /// has the same Name. e.Id picks the dashboard, and e.Tag carries the edited parameters as
        /// an ICollectionView.
        /// </summary>
        private void EventsHandler_OnPageSelectorsSave(object sender, CommonEventArgs e)
        {
            try
            {
                var provplan = (Entities.TestPlan)e.Plan;
                var tab = Selvivik.Data.TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                if ((provplan).Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    int model_id = e.Id;
                    if (e.Tag != null)
                    {
                        // Expects e.Id to match a dashboard; if none matches, dashboardModel is
                        // null, the next line throws, and the outer catch logs it.
                        DashboardModel dashboardModel = DashboardCollection.Where(r => r.Id == model_id).FirstOrDefault();
                        string selectedtabs = string.Empty;
                        // Only MicroStrategy dashboards are updated; for any other software type
                        // only the DashboardCollection change is raised.
                        if (dashboardModel.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                        {
                            ICollectionView view = (System.ComponentModel.ICollectionView)e.Tag;
                            // The view's source must be an ObservableCollection<PageParameters>,
                            // otherwise this cast throws and the outer catch logs it.
                            ObservableCollection<PageParameters> CVS = (ObservableCollection<PageParameters>)view.SourceCollection;
                            foreach (PageParameters para in CVS)
                            {
                                selectedtabs = para.MS_Parameter_Value.Selection;
                                string key_prompt = para.Prompt_Data_List_MS_Key;
                                // Each parameter's Prompt_Data_List_MS_Key must name a
                                // MicroPromptModel in the dashboard; without a match ms_model is
                                // null and the next line throws.
                                MicroPromptModel ms_model = dashboardModel.MicroSelector_ModelCollection.Where(r => r.Id == key_prompt).FirstOrDefault();
                                ms_model.Prompt_Selected_values = selectedtabs;
                                // Example: the selection "A, B,,A" splits into "A", " B" and "A".
                                // The empty entry is dropped, tokens are trimmed when matched, and
                                // the repeated A is skipped by the ContainsKey check, leaving two
                                // selected keys.
                                string[] tabss = para.MS_Parameter_Value.Selection.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                // Existing selections are cleared and every list item unselected
                                // first, so the result reflects only the saved string and not
                                // earlier choices.
                                ms_model.Prompt_Data_selected.Clear();
                                ms_model.Prompt_Data_List.ToList().ForEach(a => a.Selected = false);
                                foreach (string srd in tabss)
                                {
                                    // Tokens are matched by trimmed display value in the
                                    // parameter's own list. The found key is then used to flag the
                                    // same item in the dashboard model's list.
                                    MSPromptTypeItem itemsr = para.Prompt_Data_List_MS.Where(r => r.Value.Trim() == srd.Trim()).FirstOrDefault();
                                    if (itemsr != null)
                                    {
                                        if (!ms_model.Prompt_Data_selected.ContainsKey(itemsr.Key))
                                        {
                                            ms_model.Prompt_Data_selected.Add(itemsr.Key, itemsr.Value);
                                            MSPromptTypeItem _itemi = ms_model.Prompt_Data_List.Where(r => r.Key == itemsr.Key).FirstOrDefault();
                                            if (_itemi != null)
                                            {
                                                _itemi.Selected = true;
                                            }
                                        }
                                    }
                                }
                                try
                                {
                                    // When nothing matched, the first Prompt_Data entry becomes
                                    // the default selection. If Prompt_Data is empty, the lookup
                                    // or Add throws, the empty catch discards it, and the
                                    // selection stays empty.
                                    if (ms_model.Prompt_Data_selected.Count <= 0)
                                    {
                                        var frt = ms_model.Prompt_Data.FirstOrDefault();
                                        ms_model.Prompt_Data_selected.Add(frt.Key, frt.Value);
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }
                        // Raised once after all parameters are applied, so the dashboards rebind
                        // with the new selections.
                        OnPropertyChanged(() => DashboardCollection);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion Properties

        #region Methods
        #region Command Action
        #region TestPlanStepAction
        private void TestPlanStepAction(object item)
        {
        }
        #endregion TestPlanStepAction

        #region Navigation Action
        public async void NavigationActionr(object item)
        {
           
        }
        public async void NavigationAction(object item)
        {
            
        }


        /// <summary>
        /// Blocked while Is_BusyModel reports work in progress. On a client (IsServer false), an
        /// alert with message code 0xBIV273 is shown through the UI dispatcher; on a server the
        /// request is dropped without a message.
        /// </summary>
        private async void OpenRunAction(object obj)
        {
            try
            {
                if (Is_BusyModel.IsBusy)
                {
                    if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }
                // The tag "Run" becomes the menu header to select. When it reaches
                // EventsHandler_OnMenuSelectionChanged, it is routed through SelectedDCITEM to
                // LoadRunScreen.
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Run", Data = TestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Same busy check and alert as OpenRunAction; the tag "Statistics" leads to
        /// LoadStatisticsScreen.
        /// </summary>
        private void OpenStatisticssAction(object obj)
        {
            try
            {
                if (Is_BusyModel.IsBusy)
                {
                    if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Statistics", Data = TestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same busy check and alert as OpenRunAction; the tag "Home" maps to Root, which opens the
        /// reports screen.
        /// </summary>
        private void OpenHomeAction(object obj)
        {
            try
            {
                if (Is_BusyModel.IsBusy)
                {
                    if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = TestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Same busy check and alert as OpenRunAction; the tag "Run History" leads to
        /// LoadRunHistoryScreen.
        /// </summary>
        private void OpenRunHistoryAction(object obj)
        {
            try
            {
                if (Is_BusyModel.IsBusy)
                {
                    if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273"),
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Run History", Data = TestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// The run, run history and statistics loaders share the same steps: refresh from the
        /// cloud, stop on a credential that exists, is not validated and is not covered by
        /// old_cred_flag, load the view's data, then publish a new StatisticsControlsHomeScreen
        /// bound to this view model. Only the data call and the BIEntityTag differ.
        /// </summary>
        private async Task LoadRunScreen()
        {
            // ConfigureAwait(true) resumes on the captured context, so when the load starts on the
            // UI thread, the control below is also created on that thread.
            await Load_From_Cloud_Action().ConfigureAwait(true);
            if (cred is not null && !cred.IsValidated && !old_cred_flag)
            {
                return;
            }
            // Run data is loaded by calling OnLoadDashboardsCommandExecuted without awaiting it,
            // unlike the awaited calls in the sibling loaders.
            OnLoadDashboardsCommandExecuted();
            StatisticsControlsHomeScreen controlV1 = new StatisticsControlsHomeScreen();
            controlV1.Datacontext = this;
            controlV1.TestPlan = TestPlan;
            // The BIEntityTag identifies which panel receives the control carried in Data.
            EventsHandler.RaiseOnExpandedBITabModelViewModels(this, new CommonEventArgs()
            {
                Plan = TestPlan,
                Tag = BIEntityTag.RunControl,
                UseTestPlanTag = false,
                Data = controlV1
            });
           
        }
        private async Task LoadRunHistoryScreen()
        {
            await Load_From_Cloud_Action().ConfigureAwait(true);
            if (cred is not null && !cred.IsValidated && !old_cred_flag)
            {
                return;
            }
            // Run history waits for DashboardLoad to finish before the control is published.
            await DashboardLoad();
            StatisticsControlsHomeScreen controlV1 = new StatisticsControlsHomeScreen();
            controlV1.Datacontext = this;
            controlV1.TestPlan = TestPlan;
            EventsHandler.RaiseOnExpandedBITabModelViewModels(this, new CommonEventArgs()
            {
                Plan = TestPlan,
                Tag = BIEntityTag.RunHistoryControl,
                UseTestPlanTag = false,
                Data = controlV1
            });
        }
        private async Task LoadStatisticsScreen()
        {
            await Load_From_Cloud_Action().ConfigureAwait(true);
            if (cred is not null && !cred.IsValidated && !old_cred_flag)
            {
                return;
            }
            // Statistics waits for LoadStatistics to finish before the control is published.
            await LoadStatistics();
            StatisticsControlsHomeScreen controlV1 = new StatisticsControlsHomeScreen();
            controlV1.Datacontext = this;
            controlV1.TestPlan = TestPlan;
            EventsHandler.RaiseOnExpandedBITabModelViewModels(this, new CommonEventArgs()
            {
                Plan = TestPlan,
                Tag = BIEntityTag.StatisticsControl,
                UseTestPlanTag = false,
                Data = controlV1
            });
        }
        /// <summary>
        /// Unlike the other loaders, the reports screen has no credential check and publishes no
        /// new control; it only asks the tab control to select the home panel.
        /// </summary>
        private async Task LoadReportsScreen()
        {
           

            await Load_From_Cloud_Action().ConfigureAwait(true);
            TreeModelData ins = TreeModelData.Instance;
            OnLoadDashboardsCommandExecuted();
          

            CommonEventArgs c = new CommonEventArgs { Tag = BIEntityTag.HomePanel };
            EventsHandler.RaiseOnChangeTabControlSelectedItem(this, c);

        }
        #endregion Navigation Action

        #region private Methods
        /// <summary>
        /// Requires BIModel and its BI_Type to be set. ColumnsToHide holds a comma-separated list
        /// of column names.
        /// </summary>
        private void SetColumnToHide()
        {
            var type = BIModel.BI_Type.softwareType;

            if (type == Entities.BISoftware.TABLEAU)
            {
                ColumnsToHide = "Message,Description,Options,Parameters,Disposition";
            }
            else
            {
                ColumnsToHide = "Message,Description,Options,Parameters,Disposition";
            }

        }

        /// <summary>
        /// Created on first read and cached, like the other commands; its parameter is the clicked
        /// tab item.
        /// </summary>
        public DelegateCommand<Object> TabSelectionCommand
        {
            get
            {
                if (_TabSelectionCommand == null)
                {
                    _TabSelectionCommand = new DelegateCommand<object>(TabSelectionAction);
                }
                return _TabSelectionCommand;
            }
        }

        /// <summary>
        /// obj must be a ProgressBarItem, and its Tag string names the view to show.
        /// </summary>
        private void TabSelectionAction(object obj)
        {

            string selectedmenu = ((ProgressBarItem)obj).Tag.ToString();
            TestPlanSteps_Tab.ToList().ForEach(c => { c.IsSelected = false; });
            // Leaves exactly one tab flagged. If no tab has this Tag, FirstOrDefault returns null
            // and setting IsSelected throws, because this method has no try.
            TestPlanSteps_Tab.Where(r => r.Tag == selectedmenu).FirstOrDefault().IsSelected = true;


            if (Root != null)
            {
                // Home and Reports both map to Root, which the SelectedDCITEM setter turns into
                // LoadReportsScreen. Any other tag is matched case-insensitively against Root's
                // child headers, and a missing match assigns null, which loads nothing.
                if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
                {
                    SelectedDCITEM = Root.Children.Where(r => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
                }
                else
                {
                    SelectedDCITEM = Root;
                }

            }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool From_properties
        {
            get
            {
                return _from_properties;
            }
            set
            {
                _from_properties = value;
                OnPropertyChanged(() => From_properties);
            }
        }
        #region Event Handlers
        /// <summary>
        /// Acts only when the event carries a TestPlan with this plan's Id and the selected tab's
        /// plan has the same Name, so an event for another plan or an inactive tab is ignored.
        /// </summary>
        private void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is Entities.TestPlan)
            {

                var provplan = (Entities.TestPlan)e.Data;
                var tab = Selvivik.Data.TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                if (provplan.Id == TestPlan.Id && tab != null && tab.TestPlan.Name == TestPlan.Name)
                {
                    // Uses the same tag-to-item mapping as TabSelectionAction, but driven by the
                    // event tag.
                    string selectedmenu = e.Tag.ToString();
                    if (Root != null)
                    {
                        if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
                        {
                            SelectedDCITEM = Root.Children.Where(r => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
                        }
                        else
                        {
                            SelectedDCITEM = Root;
                        }

                    }

                    // All tabs are cleared first, and a tab is flagged only if one has this Tag;
                    // with no match, none stays selected.
                    TestPlanSteps_Tab.ToList().ForEach(c => { c.IsSelected = false; });
                    if (TestPlanSteps_Tab.Where(r => r.Tag == selectedmenu).FirstOrDefault() != null)
                    {
                        TestPlanSteps_Tab.Where(r => r.Tag == selectedmenu).FirstOrDefault().IsSelected = true;
                    }
                }
            }

        }



        #endregion Event Handlers

        /// <summary>
        /// Set to true by the SelectedDCITEM setter before it dispatches, and that setter stores
        /// its value only while this is true.
        /// </summary>
        public bool Can_navigate
        {
            get
            {
                return _can_navigate;
            }
            set
            {
                _can_navigate = value;
                OnPropertyChanged(() => Can_navigate);
            }
        }
        #endregion private Methods
        #endregion Command Action

        #endregion Methods
    }
}
