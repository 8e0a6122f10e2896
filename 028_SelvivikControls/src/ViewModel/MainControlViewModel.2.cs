/*
 * Opens or focuses tabs in the main control's tab collection, TreeData.TabsData, and reacts to
 * save events. AddToControl turns its item into a case name. Depending on that name it navigates
 * to the work area, builds a rule or suite editor through the wizard task factory, or opens one of
 * several fixed screens keyed by a string. OpenTestPlan follows the same find-or-create pattern
 * for test plans, after connection and licence checks. Most paths first look for an open tab and
 * select it rather than add a duplicate, and each new editor tab becomes CurrentWizard.
 * IsDragPossible reads that wizard, and EventsHandler_OnChanged updates the selected repository
 * after a save.
 */
using Selvivik.Common;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.Controls.Views;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System;
using Telerik.Windows.Controls;
using System.Windows;
using System.Data;
using System.ComponentModel;
using System.Reflection;

namespace Selvivik.Controls.ViewModel
{
    public partial class MainControlViewModel : SchedulerViewModelBase
    {
        #region functions

        /// <summary>
        /// Opens or focuses the tab for item. A RuleItem, TestSuite or TestPlan is matched by type;
        /// any other object is matched by its ToString() text. So passing the string "Settings"
        /// opens the settings tab, while an unmatched string falls through the switch and does
        /// nothing. Failures thrown in any case, apart from those the TestPlan case catches itself,
        /// are logged and shown in an alert owned by the main window.
        /// </summary>
        public void AddToControl(object item, bool is_tree, object ts_viewmodel = null)
        {
            try
            {
                // Forces a full garbage collection and waits for pending finalizers on every call,
                // before the null check, so even a null item pays this cost.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                // Default case name; every non-null path below overwrites it.
                string itemName = "TestPlan";
                if (item == null) return;
                if (item is RuleItem) { itemName = "RuleItem"; }
                else if (item is TestSuite) { itemName = "TestSuite"; }
                else { itemName = item is TestPlan ? "TestPlan" : item.ToString(); }

                // Holds a matching open tab, if any. Each case that finds one selects it and
                // returns rather than adding a second tab.
                TabModel openedTabModel = null;
                switch (itemName)
                {
                    case "TestPlan":
                        #region testplan
                        try
                        {
                            // Test plans open no tab here. The plan is passed as Data of a "Work
                            // Area" navigation event, and what appears is left to whoever handles
                            // that event.
                            TestPlan planner = item as TestPlan;
                            ProgressBarItem progressitem = new ProgressBarItem();
                            progressitem.Text = "Work Area";
                            progressitem.Parameters.SetParameterValue("Test Plan Object", item);
                            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "Work Area", Data = planner });
                        }
                        catch (Exception e)
                        {
                            // Errors in this case are logged at Info level only and never reach
                            // the outer alert.
                            Logger4Net.Write(LogLevel.Info, e.Message);
                        }
                        #endregion
                        break;
                    case "RuleItem":
                        #region quickvalidation
                        // A direct cast, reached only through the type test above.
                        RuleItem planr = (RuleItem)item;
                        RuleItem plan_ruleitem = planr.Clone();
                        // An open rule tab is reused only for a saved rule (non-zero Id). An Id of 0
                        // always opens a new tab, even when another unsaved tab also has Id 0.
                        openedTabModel = TreeData.TabsData.Where(t => t.TestPlan is RuleItem && t.TestPlan.Id == plan_ruleitem.Id).FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            if (plan_ruleitem.Id != 0)
                            {
                                openedTabModel.IsSelected = true;
                                return;
                            }

                        }
                        // The rule's TaskName selects the editor task. A name the factory does not
                        // know yields null, which is reported by an alert and a warning log and
                        // opens nothing.
                        ITestPlanTask task_ruleitem = TestPlanTaskFactory.CreateWizardTask(plan_ruleitem.TaskName);
                        if (task_ruleitem == null)
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV347"),

                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV347").ToString());

                            return;
                        }
                        // The tab gets a second clone rather than plan_ruleitem. That clone is
                        // what GetTestPlan builds the editor for, what the tab holds and what
                        // becomes CurrentWizard.
                        RuleItem tp1_ruleitem = plan_ruleitem.Clone() as RuleItem;
                        // GetTestPlan's result must be a UserControl; any other type throws here
                        // and is caught by the outer handler.
                        UserControl testPlanUi_ruleitem = (UserControl)task_ruleitem.GetTestPlan(tp1_ruleitem);

                        tp1_ruleitem.Content = testPlanUi_ruleitem;
                        TreeData.TabsData.Add(new TabModel(this) { Header = tp1_ruleitem.Name, TestPlan = tp1_ruleitem, IsSelected = true });
                        CurrentWizard = tp1_ruleitem;
                        Logger4Net.Write(LogLevel.Info, tp1_ruleitem.Name + " opened.");
                        #endregion
                        break;

                    case "TestSuite":
                        #region testsuite
                        TestSuite plan_suite = new TestSuite();
                        TestSuite plans = (TestSuite)item;
                        plan_suite = plans.Clone();
                        // TaskName is forced to TESTSUITE, so every suite resolves to the same
                        // factory task whatever name it carried.
                        plan_suite.TaskName = "TESTSUITE";
                        // Same reuse rule as for rules: only a suite with a non-zero Id focuses an
                        // existing suite tab, and Id 0 always adds a new one.
                        openedTabModel = TreeData.TabsData.Where(t => t.TestPlan is TestSuite && t.TestPlan.Id == plan_suite.Id).FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            if (plan_suite.Id != 0)
                            {
                                openedTabModel.IsSelected = true;
                                return;
                            }

                        }
                        ITestPlanTask task_suite = TestPlanTaskFactory.CreateWizardTask(plan_suite.TaskName);
                        if (task_suite == null)
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV347"),

                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV347").ToString());

                            return;
                        }
                        TestSuite tp1_suite = plan_suite.Clone() as TestSuite;
                        UserControl testPlanUi_suite = (UserControl)task_suite.GetTestPlan(tp1_suite);

                        tp1_suite.Content = testPlanUi_suite;
                        TreeData.TabsData.Add(new TabModel(this) { Header = tp1_suite.Name, TestPlan = tp1_suite, IsSelected = true });
                        CurrentWizard = tp1_suite;
                        Logger4Net.Write(LogLevel.Info, plan_suite.Name + " opened.");
                        #endregion
                        break;

                    case "Settings":
                        #region settings

                        // From here on, fixed screens are single tabs found by header text, so at
                        // most one of each is open. The header, not the case name, is the key.
                        openedTabModel = TreeData.TabsData.Where(r => r.Header == "Settings").FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            openedTabModel.IsSelected = true;
                            return;
                        }

                        // Admins and other users get the same AccountSettingsView; only the
                        // message code for the tab's description differs.
                        if (Data.TreeModelData.Instance.LoginCredentials.AdminAccess)
                        {
                            TreeData.TabsData.Add(new TabModel(this) { Header = "Settings", IsSelected = true, TestPlan = new TestPlan { Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV141").ToString(), Content = new AccountSettingsView() } });
                        }
                        else
                        {
                            TreeData.TabsData.Add(new TabModel(this) { Header = "Settings", IsSelected = true, TestPlan = new TestPlan { Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV142").ToString(), Content = new AccountSettingsView() } });
                        }
                        #endregion
                        break;

                    case "Schedule":
                        // Repositories of type Oracle or PostgreSql get an alert and no tab; every
                        // other database type opens the scheduler.
                        if (SelectedRepository.DBType != SupportedDBType.Oracle && SelectedRepository.DBType != SupportedDBType.PostgreSql)
                        {
                            #region schedule

                            openedTabModel = TreeData.TabsData.Where(r => r.Header == "Schedule").FirstOrDefault();
                            if (openedTabModel != null)
                            {
                                openedTabModel.IsSelected = true;
                                return;
                            }
                            TreeData.TabsData.Add(new TabModel(this) { Header = "Schedule", IsSelected = true, TestPlan = new TestPlan { Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV301").ToString(), Content = new SchedulerView() } });
                            #endregion
                        }
                        else
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = "Currently Schedule in only available for Oracle and Postgresql repository.",

                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        }
                        break;
                    case "RunHistory":
                        #region runhistory

                        // The case name RunHistory differs from the header "Run History" that both
                        // the lookup and the new tab use.
                        openedTabModel = TreeData.TabsData.Where(r => r.Header == "Run History").FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            openedTabModel.IsSelected = true;
                            return;
                        }

                        TreeData.TabsData.Add(new TabModel(this) { Header = "Run History", IsSelected = true, TestPlan = new TestPlan { Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV318").ToString(), Content = new RunHistorySchedulerView() } });
                        #endregion
                        break;
                    case "Test Plans":
                        #region Test Plans

                        openedTabModel = TreeData.TabsData.Where(r => r.Header == "Test Plans").FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            openedTabModel.IsSelected = true;
                            return;
                        }

                        // The view takes this view model as DataContext, so it binds to the same
                        // state as the main control.
                        TreeData.TabsData.Add(new TabModel(this) { Header = "Test Plans", IsSelected = true, TestPlan = new TestPlan { Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV406").ToString(), Content = new TestPlansView() { DataContext = this } } });
                        #endregion
                        break;
                    case "Query":
                        #region Query
                        openedTabModel = TreeData.TabsData.Where(r => r.Header == "Query").FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            openedTabModel.IsSelected = true;
                            return;
                        }
                        TreeData.TabsData.Add(new TabModel(this) { Header = "Query", IsSelected = true, TestPlan = new TestPlan { Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV444").ToString(), Content = new QueryControl() { DataContext = this } } });
                        #endregion
                        break;
                    case "Config":
                        #region settings

                        // Case "Config" opens a tab headed "Application Settings", and the lookup
                        // must use that header to find it again.
                        openedTabModel = TreeData.TabsData.Where(r => r.Header == "Application Settings").FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            openedTabModel.IsSelected = true;
                            return;
                        }

                        TreeData.TabsData.Add(new TabModel(this) { Header = "Application Settings", IsSelected = true, TestPlan = new TestPlan { Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV407").ToString(), Content = new ConfigEditor() } });
                        #endregion
                        break;
                    case "Data Models":
                        #region Data Models

                        openedTabModel = TreeData.TabsData.Where(r => r.Header == "Data Models").FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            openedTabModel.IsSelected = true;
                            return;
                        }
                        TreeData.TabsData.Add(new TabModel(this) { Header = "Data Models", IsSelected = true, TestPlan = new TestPlan { Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV407").ToString(), Content = new DataModels() { DataContext = this } } });
                        #endregion
                        break;
                    case "Rule Views":
                        #region Rule Views

                        openedTabModel = TreeData.TabsData.Where(r => r.Header == "Rule Views").FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            openedTabModel.IsSelected = true;
                            return;
                        }
                        TreeData.TabsData.Add(new TabModel(this) { Header = "Rule Views", IsSelected = true, TestPlan = new TestPlan { Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV407").ToString(), Content = new RuleView() { DataContext = this } } });
                        #endregion
                        break;
                    case "Test Suites":
                        #region Test Suites

                        openedTabModel = TreeData.TabsData.Where(r => r.Header == "Test Suites").FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            openedTabModel.IsSelected = true;
                            return;
                        }
                        // The tab's plan is a new suite that the suite screen edits, so test plans
                        // dropped on the tab become its tests.
                        TestSuite newSuite = new TestSuite { TaskName = "TESTSUITE" };
                        // The suite screen receives newSuite itself and is stored as newSuite's
                        // Content, so the tab's plan and its screen refer to each other.
                        newSuite.Content = new CommonControls.TestSuites.TestSuites(newSuite);
                        TreeData.TabsData.Add(new TabModel(this) { Header = "Test Suites", IsSelected = true, TestPlan = newSuite });
                        #endregion
                        break;
                    case "Rules":
                        #region Rules

                        openedTabModel = TreeData.TabsData.Where(r => r.Header == "Rules").FirstOrDefault();
                        if (openedTabModel != null)
                        {
                            openedTabModel.IsSelected = true;
                            return;
                        }
                        TreeData.TabsData.Add(new TabModel(this) { Header = "Rules", IsSelected = true, TestPlan = new TestPlan { Description = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV407").ToString(), Content = new DataRules() { DataContext = this } } });
                        #endregion
                        break;
                }

            }
            catch (Exception e)
            {
                // Logs the full exception, then shows only its message to the user.
                Logger4Net.WriteException(e);
                RadWindow.Alert(new DialogParameters
                {
                    Content = e.Message,

                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Opens a test plan in a new editor tab, or selects the tab already showing it. It needs
        /// at least one BI connection and one repository and checks trial limits. It reuses tabs by
        /// TestPlanId and Id, builds the editor through the wizard task factory and rebinds the
        /// plan's models to the tree's instances. The Method Exit debug line is written only after
        /// a new tab has been added, since every other path returns early.
        /// </summary>
        private void OpenTestPlan(TestPlan planr, bool is_tree)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Enter:", MethodBase.GetCurrentMethod().Name));
            if (TreeModelData.Instance.BIConnections.Children.Count != 0 && TreeModelData.Instance.Repositories.Count != 0)
            {
                // The tab lookup and licence checks below read this clone, plan, not the planr
                // passed in.
                TestPlan plan = planr.Clone();
                // A plan without Parent gets Id 0 on the clone, and that Id is used in the tab
                // lookup below.
                if (plan.Parent == null)
                {
                    plan.Id = 0;
                }

                // Without a licence key, opening is refused once the counted plan already has 5 or
                // more children; with 4 it proceeds.
                if (!TrialValidator.Instance.HasLicKey)
                {
                    if (is_tree)
                    {
                        // From the tree, the clicked plan's own children are counted.
                        if (plan.Children.Count >= 5)
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV024"),

                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV024").ToString());

                            return;
                        }
                    }
                    else
                    {
                        // Otherwise the count comes from the first tree plan whose TaskName
                        // matches regardless of case; for example a task name "abc" matches a tree
                        // plan "ABC".
                        TestPlan parentTestPlan = (TestPlan)TreeData.TestPlans.Where(r => r.TaskName.ToUpper() == plan.TaskName.ToUpper()).FirstOrDefault();
                        if (parentTestPlan.Children.Count >= 5)
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV024"),

                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV024").ToString());

                            return;
                        }
                    }
                }

                // A tab matches only when both TestPlanId and Id are equal. It is reused only when
                // TestPlanId is non-zero, so a plan with TestPlanId 0 always opens a new tab.
                TabModel openedTabModel = TreeData.TabsData.Where(t => t.TestPlan.TestPlanId == plan.TestPlanId && t.TestPlan.Id == plan.Id).FirstOrDefault();
                if (openedTabModel != null)
                {
                    if (plan.TestPlanId != 0)
                    {
                        openedTabModel.IsSelected = true;
                        return;
                    }

                }
                // A TaskName the factory does not know yields null, which is reported and opens
                // nothing.
                ITestPlanTask task = TestPlanTaskFactory.CreateWizardTask(plan.TaskName);

                if (task == null)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV347"),

                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV347").ToString());

                    return;
                }
                // tp1 is the plan the tab holds; the bindings and names below are set on tp1 while
                // the values are read from plan.
                TestPlan tp1 = plan.Clone();

                // Rebinds both model references to the instances under the first collection entry,
                // matched by Id, so the tab shares the tree's objects. A second model that is none of
                // those (a user other than its connection's first) is found among its connection's
                // stored users. If no Id matches, the reference becomes null.
                BIModel bi1 = TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(b => b.Id == plan.BIModel.Id).FirstOrDefault();
                BIModel bi2 = TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(b => b.Id == plan.BIModelTwo.Id).FirstOrDefault()
                    ?? TreeModelData.Instance.GetUserCollection(plan.BIModelTwo.Mapping)?.Where(b => b.Id == plan.BIModelTwo.Id).FirstOrDefault();
                tp1.BIModel = bi1;
                tp1.BIModelTwo = bi2;
                // A plan with no parent is opened as a new child. tp1 takes plan's icon and a
                // clone of plan as Parent. Its BIModel becomes the BI connection whose repository
                // display name matches the selected repository's, replacing bi1.
                if (!plan.HasParent)
                {

                    tp1.IconName = plan.IconName;
                    tp1.Parent = plan.Clone();
                    if (Data.TreeModelData.Instance != null && Data.TreeModelData.Instance.BIConnections != null)
                    {
                        tp1.BIModel = Data.TreeModelData.Instance.BIConnections.Children.Where(c => c.Repository.Display_name == Data.TreeModelData.Instance.SelectedRepository.Display_name).FirstOrDefault();
                    }
                    Random random = new Random();
                    // Random.Next(999, 999999) yields a value from 999 to 999998, so a plan named
                    // Sales becomes, for example, Sales_48213.
                    int num = random.Next(999, 999999);
                    tp1.Name = string.Format(plan.Name + "_{0}", num);

                }


                // The task builds the editor for tp1, and the result is stored as tp1's Content
                // before the tab is added.
                UserControl testPlanUi = (UserControl)task.GetTestPlan(tp1);
                tp1.Content = testPlanUi;
                TreeData.TabsData.Add(new TabModel(this) { Header = tp1.Name, TestPlan = tp1, IsSelected = true });
                // CurrentWizard becomes the new plan, and IsDragPossible reads its BIModel.
                CurrentWizard = tp1;
                Logger4Net.Write(LogLevel.Info, tp1.Name + " opened.");

            }
            else
            {
                // Connections are checked before repositories, so with neither present only the
                // connection alert shows.
                if (TreeModelData.Instance.BIConnections.Children.Count == 0)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV063"),

                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV063").ToString());
                    return;
                }
                if (TreeModelData.Instance.Repositories.Count == 0)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV064"),

                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV064").ToString());
                    return;
                }
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
        }

        /// <summary>
        /// Decides whether a BI model may be dropped on the current wizard. It returns true when
        /// the wizard has no BIModel, when that model's Id is 0, or when both models share the same
        /// Mapping. For example, a wizard bound to Id 7 with Mapping A accepts a model with Mapping
        /// A and refuses one with Mapping B. item is cast to BIModel only when the wizard has a
        /// BIModel.
        /// </summary>
        private bool IsDragPossible(object item)
        {
            bool val = true;
            if (CurrentWizard.BIModel != null)
            {
                BIModel bi_model = (BIModel)item;
                if (CurrentWizard.BIModel.Id == 0 || CurrentWizard.BIModel.Mapping == bi_model.Mapping)
                {
                    val = true;
                }
                else
                {
                    val = false;
                }
            }
            return val;
        }

        /// <summary>
        /// Handles change events and acts only on Save events. A TestPlan sender goes to
        /// NewWizardAction. A Repository in Data becomes the selected repository only if its
        /// Validate() returns true. Both checks run, so one event can do both.
        /// </summary>
        private void EventsHandler_OnChanged(object sender, CommonEventArgs e)
        {
            if (e.TypeId == EventArgType.Save)
            {
                if (sender is TestPlan)
                {
                    NewWizardAction((TestPlan)sender);
                }
                if (e.Data != null && e.Data is Repository)
                {
                    Repository repo = (Repository)e.Data;
                    if (repo.Validate())
                    {
                        TreeData.SelectedRepository = repo;
                    }
                }
                // Every Save event is marked IsInitialize, whether or not either branch above ran.
                e.IsInitialize = true;
            }
        }

        #endregion
    }
}
