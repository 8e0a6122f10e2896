using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.Data;
using Selvivik.TestPlans.BIFunctionalTestPlan.Views;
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
    /// The commands of the Add Views and Create Tests steps: the workbook's views listed from the
    /// plan's Tableau connection, test cases made from the chosen views, the selected test case's
    /// screen, saving and navigating.
    /// </summary>
    public partial class TestCasesViewModel
    {
        private const string CreateTestsStep = "Create Tests";

        /// <summary>
        /// Stores the plan's settings and every test case (a new one is inserted, a stored one
        /// updated). A test case that fails to store leaves the plan marked unsaved.
        /// </summary>
        private async void SaveAction(string obj)
        {
            await SaveAll();
        }

        private async Task SaveAll()
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Saving TestCases");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                TestPlan.Settings = JsonConvert.SerializeObject(Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                List<FunctionalTestCaseModel> testCases = TestCaseCollection.ToList();
                bool saved = true;
                await Task.Run(() =>
                {
                    if (TestPlan.Id > 0)
                    {
                        TestPlanManager.UpdateToDatabase(TestPlan);
                    }
                    foreach (FunctionalTestCaseModel testCase in testCases)
                    {
                        try
                        {
                            SaveTestCase(testCase);
                        }
                        catch (Exception)
                        {
                            saved = false;
                        }
                    }
                });
                if (saved)
                {
                    TestPlan.Has_UnsavedData = false;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }
        }

        /// <summary>
        /// Stores the test case with this Id, which a task's editor has changed.
        /// </summary>
        private void SaveTestCases(int testCaseId)
        {
            try
            {
                TestCaseCollection.Where(t => t.Id == testCaseId).ToList().ForEach(SaveTestCase);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void SaveTestCase(FunctionalTestCaseModel testCase)
        {
            if (testCase.Id == 0)
            {
                DBHelper.SaveTestCase(TestPlan, TestPlan.BIModel, testCase);
            }
            else
            {
                DBHelper.UpdateTestCase(TestPlan, TestPlan.BIModel, testCase);
            }
        }

        /// <summary>
        /// Shows the test case chosen in the plan's menu.
        /// </summary>
        private void OpenAction(object obj)
        {
            try
            {
                if (obj is FunctionalTestCaseModel testCase)
                {
                    EventsHandler.RaiseOnManageExplorerItems(this, new ExplorerEventArgs { PlanId = TestPlan.Id, Name = CurrentStep.Text, Items = testCase, Operation = ExplorerOperation.Set });
                    SelectedTestCase = testCase;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows the selected test case's screen beside the list: the workbook's assertions, or
        /// the tasks of a dashboard test case.
        /// </summary>
        private void OnSelectedTestCaseChanged()
        {
            FunctionalTestCaseModel testCase = _selectedTestCase;
            if (testCase == null || CurrentStep == null || CurrentStep.Text == CreateTestsStep)
            {
                TestCaseHostControl = null;
                return;
            }
            CurrentStep.Parameters.SetParameterValue(ConstantNames.TestCase, testCase);
            CurrentStep.Parameters.SetParameterValue("IsRun", false);
            CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);

            if (testCase.ReportType == BIModelType.Dashboard || (testCase.BiObject as TableauObject)?.Type == BIModelType.Dashboard)
            {
                TestCaseHostControl = new TestCaseHostView(CurrentStep.Parameters);
                return;
            }

            var step = new ProgressBarItem();
            step.Id = 1;
            step.Text = testCase.Name;
            step.Back = Visibility.Collapsed;
            step.Next = Visibility.Collapsed;
            step.Parameters = CurrentStep.Parameters;
            TestCaseHostControl = new WorkbookAssertionsView(step);
        }

        /// <summary>
        /// On the Create Tests step: lists the workbook's views when none are listed, otherwise
        /// makes, benchmarks and stores test cases of the ticked views (and of their workbook,
        /// once) and goes on to Add Views. On the Add Views step: goes to Create Tests for more views.
        /// </summary>
        private void AddViewsAction(object obj)
        {
            if (CurrentStep.Text != CreateTestsStep)
            {
                // Read again from the repository when this step is shown next.
                TestCaseCollection.Clear();
                CreateTestCasesAction(obj);
                return;
            }
            if (TableauViewsCollection.Count == 0)
            {
                CreateTestCasesAction(obj);
                return;
            }
            GetViewModels_PreviewMouseDown(obj, null);
        }

        /// <summary>
        /// On the Add Views step: makes test cases, each with its GET task, of the views chosen
        /// on a test case's screen of this plan, then benchmarks and stores them.
        /// </summary>
        private async void EventsHandler_OnAddFunctionalTestCase(object sender, CommonEventArgs e)
        {
            if (e == null || e.Plan == null || CurrentStep == null || CurrentStep.Text == CreateTestsStep || e.Plan.ToString() != TestPlan.Id.ToString() || !(e.Data is IEnumerable<object> views))
            {
                return;
            }
            try
            {
                List<FunctionalTestCaseModel> existing = TestCaseCollection.ToList();
                foreach (BIModel view in views.OfType<BIModel>().ToList())
                {
                    await AddTestCases(view);
                }
                List<FunctionalTestCaseModel> added = TestCaseCollection.Except(existing).ToList();
                added.Where(t => t.SelectedTasksCollection.Count == 0).ToList().ForEach(t => AddSubTasks(t, Guid.NewGuid().ToString()));
                await PerformBenchmark(added);
                await SaveAll();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// On the Create Tests step: lists the views of the plan's workbook from its Tableau
        /// connection. Elsewhere: goes to the Create Tests step.
        /// </summary>
        private async void CreateTestCasesAction(object obj)
        {
            if (CurrentStep.Text != CreateTestsStep)
            {
                CurrentStep.Parameters.SetParameterValue(ConstantNames.IsBack, false);
                CurrentStep.NavigateToName = CreateTestsStep;
                // Queued, so the step being shown now is shown in full before the next one.
                await ApplicationDispatcher.Instance.DispatchAsync(() => EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator));
                return;
            }
            BusyModel.SetBusyIndicator(true, "Loading...");
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
            List<BIModel> list = new List<BIModel>();
            try
            {
                BIModel selected = TreeModelData.Instance.Collection[0].Children.Where(r => r.Id == TestPlan.BIModel.Id).FirstOrDefault();
                if (selected != null && Settings.Workbook != null)
                {
                    List<BIModel> workBooks = await Task.Run(() => TableauServiceContext.Instance.FindItem(selected, Settings.Workbook.Path, "TableauWorkbook"));
                    if (workBooks != null && workBooks.Count > 0)
                    {
                        if (workBooks[0].Children.Count() > 0)
                        {
                            workBooks[0].Children.ToList().ForEach(s => { s.Parent = workBooks[0]; list.Add(s); });
                        }
                        else
                        {
                            list = await Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(workBooks[0], string.Empty));
                            list.ForEach(s => s.Parent = workBooks[0]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }
            TableauViewsCollection = new BIModelCollection(list);
            if (list.Count == 0)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
            }
        }

        /// <summary>
        /// Goes to the next step (Run) or back (Start).
        /// </summary>
        private void NavigationAction(string item)
        {
            Next_PreviewMouseDown(item, null);
        }

        /// <summary>
        /// Ticks every test case, or sets them all to the value handed (a check box's state).
        /// </summary>
        private void SelectAllAction(object obj)
        {
            bool value = obj is bool ? (bool)obj : true;
            TestCaseCollection.ToList().ForEach(t => t.IsSelected = value);
        }

        /// <summary>
        /// Gives a test case the GET task with this Id, with the default jobs (and the plan's
        /// default job choice) for the test case's object.
        /// </summary>
        public void AddSubTasks(FunctionalTestCaseModel testCase, string taskId)
        {
            if (testCase.SelectedTasksCollection.Any(t => t.Id == taskId))
            {
                return;
            }
            GetTaskModel task = new GetTaskModel(taskId) { Name = FunctionalTaskType.Get.ToString() };
            task.LoadDefaultJobCollection(null);
            task.LoadDefaultSetCollection();
            if (!string.IsNullOrEmpty(TestPlan.Settings))
            {
                task.SetDefaultJobSelection(TestPlan.Settings);
            }
            task.BiObject = testCase.BiObject;
            task.Testcase = testCase;
            task.Rank = testCase.SelectedTasksCollection.Count == 0 ? 1 : testCase.SelectedTasksCollection.Max(p => p.Rank) + 1;
            testCase.SelectedTasksCollection.Add(task);
        }

        /// <summary>
        /// Hides the screen's busy bar.
        /// </summary>
        private void CollapseProgressBarViewAction()
        {
            BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Tells the plan's screen whether this step is busy, so its menu follows.
        /// </summary>
        private void RaiseProgressBarEvents()
        {
            EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = BusyModel.IsBusy });
        }
    }
}
