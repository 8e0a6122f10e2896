/*
 * Lets the user pick Tableau views from the workbook named in the plan's stored settings and turns
 * the chosen ones into test cases. AddExistingTestCases sets the busy state and awaits
 * GetTableauWorkbookViews. It lists the returned views in a modal ItemSelectorGridView with every
 * row pre-ticked. When the dialog closes with a true result, it hands each ticked view to
 * OnBIModelDragged. GetTableauWorkbookViews finds the connection for the configured application
 * type and looks up the workbook by path. It returns that workbook's views, loading them from the
 * service only when none are attached yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;//System.Windows.Interactivity.dll
using Selvivik.Entities;
using Selvivik.Common;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.Model;
using Selvivik.Controls;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Selvivik.Common.Data;
using Telerik.Windows.Controls.Diagrams;
using Selvivik.Common.Configuration;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Selvivik.Common.Events;
using Newtonsoft.Json;
using Microsoft.Practices.Prism.Commands;
using System.Threading;
using Selvivik.ArchitectedInterfaces;
using Selvivik.TestPlans.BIFunctionalTestPlan.Data;
using Telerik.Windows.Diagrams.Core;
using Selvivik.TestPlans.BIFunctionalTestPlan.Views;
namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    public partial class TestCasesViewModel: SelvivikViewModelBase, IViewModel
    {
        public async void AddExistingTestCases(object param)
        {
            BusyModel.SetBusyIndicator(true, "Loading...");
            EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs()
            {
                Data = this.TestPlan,
                IsBusy = true
            });
            try
            {
                List<BIModel> fileList = await GetTableauWorkbookViews();
                List<BIModel> list = fileList;
                List<DataRecord> records = new List<DataRecord>();

                List<string> header = new List<string>();
                header.Add("Id");
                header.Add("View");
                header.Add("Path");

                // The Id column numbers rows from 1 in list order, so three views get the Ids 1, 2
                // and 3.
                int counter = 0;
                foreach (var item in list)
                {
                    counter++;
                    // The header names only the first three of these five properties.
                    var itemProperties = new List<Property>()
                {
                new Property("Id",counter),
                new Property("View",item.Name),
                 new Property("Path",item.Paths),
                  new Property("Type",item.ModelType),
                    new Property("Software Type",item.BI_Type.softwareType),
                }.ToArray();

                    // Every record starts selected and keeps its BIModel as SourceModel, which the
                    // Closed handler reads back for the ticked rows.
                    records.Add(new DataRecord(itemProperties) { Selected = true, SourceModel = item });
                }
                // An empty list warns through the dispatcher and returns from inside the try, so
                // the catch that clears the busy state does not run.
                if (records != null && records.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        string message = $"No Views found within workbook {(this.TestCaseModel as TableauWorkbookTestCaseModel).Parent.Parent.Name}";
                        this.DgDailogManager.Warning("Warning", message);

                    });
                    return;
                }
                var gridView = new ItemSelectorGridView(header, records);
                gridView.Owner = Application.Current.MainWindow;

                // The handler is attached before ShowDialog, which blocks until the window closes,
                // so the selection is handled as the dialog ends.
                gridView.Closed += async (s, close) =>
                {
                    try
                    {
                        var selectorView = s as ItemSelectorGridView;
                        // DialogResult is a nullable bool. Closing without confirming leaves it
                        // null or false and takes the else branch, which clears the busy state.
                        if (selectorView.DialogResult != null && selectorView.DialogResult == true)
                        {
                            var selectedModels = selectorView.ViewModel.DataRecordCollection.Where(r => r.Selected == true).Select(r => (object)r.SourceModel).ToList();
                            foreach (var model in selectedModels)
                            {
                                OnBIModelDragged(model as BIModel);
                            }

                            // After confirming, the busy state is set again with the validation
                            // message on a thread-pool thread rather than cleared.
                            await Task.Run(async () =>
                            {
                                RefreshCommands();

                                var model1 = this.TestPlan;
                                BusyModel.SetBusyIndicator(true, "Validating Connection through Web Driver.");
                                EventsHandler.RaiseOnBusyCursorChanged(model1, new CommonEventArgs()
                                {
                                    Data = model1,
                                    IsBusy = true
                                });
                            });
                        }
                        else
                        {
                            this.BusyModel.SetBusyIndicator(false);
                            EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs()
                            {
                                Data = this.TestPlan,
                                IsBusy = false
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                };

                gridView.ShowDialog();
            }
            catch (Exception ex)
            {
                // Exceptions from loading the views, including an empty tree root in
                // GetTableauWorkbookViews, are logged here and clear the busy state. Exceptions
                // inside the Closed handler are only logged there.
                Logger4Net.WriteException(ex);
                this.BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(this.TestPlan, new CommonEventArgs()
                {
                    Data = this.TestPlan,
                    IsBusy = false
                });
            }
        }

        public async Task<List<BIModel>> GetTableauWorkbookViews()
        {
            // Takes the first child of the first tree root whose SoftwareType matches the
            // configured application type. With no match, the method returns an empty list.
            var biConn = Selvivik.Data.TreeModelData.Instance.Collection[0].Children.Where(f => f.SoftwareType == Settings.ApplicationTypeString).FirstOrDefault();
            var list = new List<BIModel>();
            if (biConn != null)
            {
                // This local Settings, read from the plan's JSON, is separate from the Settings
                // member used above. TypeNameHandling.Auto honours embedded type names, which are
                // resolved through TestCaseTypeBinder.
                var Settings = JsonConvert.DeserializeObject<FunctionalTestPlanSettings>(TestPlan.Settings, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder() });
                var workBooks = await Task.Run(() => TableauServiceContext.Instance.FindItem(biConn, Settings.Workbook.Path, "TableauWorkbook"));
                // Only the first workbook found for the path is used.
                if (workBooks != null && workBooks.Count > 0)
                {
                    // Views are fetched from the service only when the workbook has no children
                    // yet. Otherwise the existing children are reused and their Parent is set to
                    // the workbook, and either way every view is marked selected.
                    if (workBooks[0].Children.Count == 0)
                    {
                        list = await Task.Run(() => TableauServiceContext.Instance.GetBIModelChildren(workBooks[0], ""));
                        list.ForEach(s => { s.IsSelected =true; });
                    }
                    else
                    {
                        workBooks[0].Children.ToList().ForEach(s => { s.Parent = workBooks[0]; s.IsSelected = true; list.Add(s); });
                    }
                }
            }
            return list;
        }
    }
}
