/*
 * Builds functional test cases from a selected BI model and appends them to the view model's test
 * case collection, with a busy indicator shown during the work. AddTestCases is the entry point:
 * it ignores a report or report page whose path differs from the workbook already recorded in the
 * settings, then awaits CreateTestCases, puts the new cases in order, adds them to
 * TestCaseCollection and stores that collection in the current step's parameters. CreateTestCases
 * branches on the model type. Some types yield no cases, a Tableau workbook records workbook
 * settings and adds a single workbook assertions case, and a Tableau view yields one case. Both
 * methods raise the busy cursor event for the test plan, but only AddTestCases clears it, in its
 * finally block.
 */
namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    using Selvivik.ArchitectedInterfaces;
    using Selvivik.Common;
    using Selvivik.Common.Configuration;
    using Selvivik.Common.Controls;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model;
    using Selvivik.CommonControls.Model.Functional;
    using Selvivik.Controls.XmlSerializer;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    public partial class TestCasesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Exceptions are logged and swallowed, so a failure comes back to the caller as an empty
        /// collection rather than a throw.
        /// </summary>
        private async Task<FunctionalTestCaseModelCollection> CreateTestCases(BIModel model)
        {
            ConfigurationHelper.SetCultureSettings();
            BusyModel.SetBusyIndicator(true, "Loading ...");
            var bm = this.TestPlan;
            CommonEventArgs c = new CommonEventArgs()
            {
                Data = this.TestPlan,
                IsBusy = true
            };
            // The busy state raised here is not cleared in this method; the finally block in
            // AddTestCases resets it.
            EventsHandler.RaiseOnBusyCursorChanged(bm, c);
            FunctionalTestCaseModelCollection data = new FunctionalTestCaseModelCollection();

            try
            {
                // These model types produce no cases, and the empty result makes AddTestCases show
                // the 0xBIV027 alert.
                if (model.ModelType == BIModelType.Table || model.ModelType == BIModelType.StoredProceude ||
                    model.ModelType == BIModelType.SSASAllObject || model.ModelType == BIModelType.ReportPrompt)
                {
                    return data;
                }


                if (model.ModelType == BIModelType.TableauWorkbook)
                {
                    Logger4Net.Write(LogLevel.Info, " Added dashboard page - " + model.Name);

                    List<BIModel> views = new List<BIModel>();
                    // A workbook without loaded children has its views fetched from the Tableau
                    // service on a thread pool thread, so the calling thread is not blocked.
                    // Otherwise the existing children are reused, with each child's Parent pointed
                    // at the workbook.
                    if (model.Children.Count <= 0)
                    {
                        // Due to this API is synchronous, so creating the behavior as Async through Task.Run
                        views = await Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(model, ""));
                    }
                    else
                    {
                        model.Children.ToList().ForEach(s =>
                        {
                            s.Parent = model;
                            views.Add(s);
                        });
                    }


                    this.Settings.Workbook = new Selvivik.CommonControls.Model.TableauObject
                    {
                        Name = model.Name,
                        WorkBookId = model.Workbook_id,
                        Path = model.Paths
                    };
                    // TypeNameHandling.Auto writes type names wherever the runtime type differs
                    // from the declared type, so the stored settings can be deserialized back into
                    // their concrete types.
                    this.TestPlan.Settings = JsonConvert.SerializeObject(this.Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                    this.TestPlan.User_One = model.ActAsUserName;

                    // At most one workbook assertions case is added. If the collection already has
                    // one, nothing is added, data stays empty and the caller shows the alert.
                    if (this.TestCaseCollection.Where(t => t.IsWorkbookTestCase).Count() == 0)
                    {
                        FunctionalTestCaseModel tcs = new FunctionalTestCaseModel()
                        {
                            IsSelected = true,
                            Name = "Workbook Assertions",
                            IsWorkbookTestCase = true
                        };
                        tcs.BIConnection = model;
                        tcs.TestPlanId = TestPlan.Id;
                        tcs.ReportType = model.ModelType;
                        tcs.CreateBiObject(model);
                        tcs.Description = model.Name;

                        // The tag comes from the first view. If there are no views, First throws,
                        // the catch logs the exception, and the result is empty.
                        tcs.BiObject.Tag = views.First().tableau_content_url;

                        this.AddSubTasks(tcs, Guid.NewGuid().ToString());
                        data.Add(tcs);
                    }
                }
                else if (model.ModelType == BIModelType.TableauView)
                {
                    FunctionalTestCaseModel tcs = new FunctionalTestCaseModel()
                    {
                        IsSelected = true,
                        Name = model.Name,
                        BIConnection = model,
                        TestPlanId = TestPlan.Id,
                        ReportType = model.ModelType,
                        Description = TestCaseCollection.FirstOrDefault(tc => tc.Description == (model.Parent.Name + "_" + model.Name)) == null
                                        ? model.Parent.Name + "_" + model.Name
                                        : model.Parent.Name + "_" + model.Name + "_" + this.TestCaseCollection.Count
                    };
                    tcs.CreateBiObject(model);

                    // This hook is optional and is skipped when nothing is assigned.
                    this.ManageTestCaseDiagramDesignerXml?.Invoke(tcs);
                    data.Add(tcs);
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }

            return data;
        }
        private async Task AddTestCases(BIModel model)
        {
            try
            {
                BusyModel.SetBusyIndicator(true, "Loading ...");
                var bm = this.TestPlan;
                CommonEventArgs c = new CommonEventArgs()
                {
                    Data = this.TestPlan,
                    IsBusy = true
                };
                EventsHandler.RaiseOnBusyCursorChanged(bm, c);

                // A report whose path differs from the recorded workbook's path is ignored: the
                // busy state is cleared and the method returns, and the finally block then clears
                // it a second time.
                if(model.ModelType==BIModelType.Report && this.Settings.Workbook!=null && this.Settings.Workbook.Path!=model.Paths)
                {
                    this.BusyModel.SetBusyIndicator(false);
                    CommonEventArgs ce = new CommonEventArgs()
                    {
                        Data = this.TestPlan,
                        IsBusy = false
                    };
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, ce);
                    return;
                }

                // Report pages get the same check, but it compares the path of their parent.
                if (model.ModelType == BIModelType.ReportPage && this.Settings.Workbook != null && this.Settings.Workbook.Path != model.Parent.Paths)
                {
                    this.BusyModel.SetBusyIndicator(false);
                    CommonEventArgs ce = new CommonEventArgs()
                    {
                        Data = this.TestPlan,
                        IsBusy = false
                    };
                    EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, ce);
                    return;
                }

                FunctionalTestCaseModelCollection data = await CreateTestCases(model);
                FunctionalTestCaseModelCollection data1 = data;
                // The cases are re-sorted by Row into a new collection. For example, rows 3, 1, 2
                // become 1, 2, 3.
                data = new FunctionalTestCaseModelCollection(data1.OrderBy(t => t.Row).ToList());
                if (data != null && data.Count > 0)
                {
                    // The first parent-only case that is not a workbook case is moved to the
                    // front. It is located again by name, so if several cases share that name, the
                    // first of them is moved.
                    var parenttest = data.Where(t => t.OnlyParent && !t.IsWorkbookTestCase).FirstOrDefault();
                    if (parenttest != null)
                    {
                        data.Move(data.IndexOf(data.Where(t => t.Name == parenttest.Name).FirstOrDefault()), 0);
                    }
                }
                this.TestCaseCollection.Add(data);
                this.OnPropertyChanged(() => TestCaseCollection);
                // The updated collection is stored as the FT_TestCases parameter of the current
                // step.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.FT_TestCases, TestCaseCollection);

                if (data != null && data.Count > 0)
                {
                    Logger4Net.Write(LogLevel.Info, $"Added : {data.Count} pages.");

                    BusyModel.SetBusyIndicator(true, "Loading ...");
                    var tp = this.TestPlan;
                    CommonEventArgs c1 = new CommonEventArgs()
                    {
                        Data = this.TestPlan,
                        IsBusy = true
                    };
                    EventsHandler.RaiseOnBusyCursorChanged(tp, c1);
                    BusyModel.SetBusyIndicator(true, "Loading ...");

                    // The plan is flagged as having unsaved data only when at least one case was
                    // created.
                    TestPlan.Has_UnsavedData = true;
                    Logger4Net.Write(LogLevel.Info, $"Benchmarked : {data.Count} pages.");
                }
                else
                {
                    // An empty result tells the user with message 0xBIV027, in a dialog owned by
                    // the main window, and the same text is logged.
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString() },
                        Header = "Alert",
                        Owner = System.Windows.Application.Current.MainWindow,
                    });
                    Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());

                }
            }
            catch (OperationCanceledException e)
            {
                // Cancellation is logged as a warning that the test plan's execution was aborted,
                // followed by the exception details.
                Logger4Net.Write(LogLevel.Warn, $"{TestPlan.Name} Test Plan Execution Aborted");
                Logger4Net.WriteException(e);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                // This runs on every path, including the early returns, so the collection is
                // refreshed and the busy indicator and busy cursor always end up cleared.
                this.OnPropertyChanged(() => TestCaseCollection);
                this.BusyModel.SetBusyIndicator(false);
                CommonEventArgs c = new CommonEventArgs()
                {
                    Data = this.TestPlan,
                    IsBusy = false
                };
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, c);
            }

        }

    }
}
