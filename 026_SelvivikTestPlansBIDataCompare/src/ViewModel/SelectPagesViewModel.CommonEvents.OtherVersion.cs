/*
 * Event handlers and a command handler for the page-selection view model of a test plan. They keep
 * the bound DataCompareModel_Collection in step with events from elsewhere in the app: a
 * description edit updates one model and persists it, and a grid-load event replaces the whole
 * collection. Duplicating a test case saves a copy and builds its tree nodes. An edit on the
 * application tree reloads the ETL workschema and test-suite collections. Most handlers raise
 * Is_BusyModel's indicator while they run and lower it again in a finally block, and they log any
 * exception instead of rethrowing it.
 */
using Selvivik.TestPlans.BIDataCompare.Data;
using Microsoft.Practices.Prism.Commands;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeView;
using System.Xml.Serialization;
using Selvivik.Common.Events;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using System.Xml.XPath;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.DataCompare;
using Snowflake.Data.Client;
using Telerik.Windows.Controls.Docking;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Reflection;
using Selvivik.Data;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {

        private async void OnCommonEvent_DataCompare_Description(object sender, CommonEventArgs e)
        {

            try
            {


                // Events carry a plan, so only those for the plan this view model shows are
                // applied. A Plan that is not a TestPlan throws on the cast and is only logged.
                if (((TestPlan)e.Plan).Id == TestPlan_Details.Id)
                {
                    // Only description events with a tag are handled here. Is_description is
                    // compared to true, so the handler works whether that flag is a plain or a
                    // nullable bool.
                    if (e.Tag != null && e.Is_description == true)
                    {

                        // The event's Id picks the model. The tag text is trimmed, the model is
                        // marked dirty and it is written back through DBHelper.UpdatePages before
                        // the change is raised.
                        var model = DataCompareModel_Collection.Where(m => m.Id == e.Id).FirstOrDefault();                        
                        model.Description = e.Tag.ToString().Trim();
                        model.IsDirty = true;
                        DBHelper.UpdatePages(TestPlan_Details, model);

                        // Raising the change for the collection itself makes bindings re-read it,
                        // so the edited description shows up in the view.
                        OnPropertyChanged(() => DataCompareModel_Collection);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }
        private async void OnCommonEvent_LoadGrid_Load(object sender, CommonEventArgs e)
        {

            DataCompareModelCollection local_model = new DataCompareModelCollection();

            // A load that arrives while another operation holds the busy indicator is refused with
            // an alert and nothing is reloaded. Server instances skip this check and continue.
            if (Is_BusyModel.IsBusy && !Selvivik.Common.GlobalSharedData.Instance.IsServer)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV430").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    })
                );
                return;
            }
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // The collection is built on a thread-pool thread, and the await returns to the
                // caller's context before the collection is touched.
                local_model = await Task.Run<DataCompareModelCollection>(() => DataCompareService.GetModelListFromCommonEventSelectPages(e, TestPlanTagName));

                // If the fresh result has fewer models than the current collection, the load is
                // refused with the same alert and the existing collection is kept. For example, 5
                // shown against 3 loaded leaves all 5 in place.
                if (DataCompareModel_Collection.Count > local_model.Count)
                {

                    ApplicationDispatcher.Instance.Dispatch(() =>
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV430").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    })
                );
                    return;

                }
                // The old instance is emptied before the new one is assigned, so any other holder
                // of the old collection also sees it empty.
                DataCompareModel_Collection.Clear();
                DataCompareModel_Collection = local_model;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Debug, ex.StackTrace);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }

        }

        private async void OnCommonEvent_Duplicate(object obj)
        {

            try
            {

                Is_BusyModel.SetBusyIndicator(true, "Loading...");

                // The passed model itself is changed and later added to the collection as the
                // duplicate.
                DataCompareModel model = ((DataCompareModel)obj);
                model.TestCaseId = 0;
                // The current table names are copied into the _Old fields before any saving, so
                // both values exist when Replace_Tables_Names_Queries runs later.
                model.Source_Table_Name_Old = model.Source_Table_Name;
                model.Target_Table_Name_Old = model.Target_Table_Name;


                // The format is compared in upper case, so "Data" and "data" take this path as
                // well. A null format throws here and ends in the catch's alert.
                if (model.DefaultFormat.ToUpper() == "DATA")
                {
                    // The DATA path saves twice: once before the main source and target are
                    // created, and again after the table names in the queries are replaced and
                    // IsSaved is reset to false.
                    await SaveTestCases_Import(model);

                    // Both comparison types create a SourceReport and a TargetQuery main entry.
                    if (model.TC_Type == DataCompareTypes.ReportToReport)
                    {
                        await CreateMainSourceAndTarget(model, DataCompareModelType.SourceReport);
                        await CreateMainSourceAndTarget(model, DataCompareModelType.TargetQuery);
                    }

                    else if (model.TC_Type == DataCompareTypes.ReportToQuery)
                    {
                        await CreateMainSourceAndTarget(model, DataCompareModelType.SourceReport);
                        await CreateMainSourceAndTarget(model, DataCompareModelType.TargetQuery);
                    }

                    Replace_Tables_Names_Queries(model);

                    model.IsSaved = false;
                    await SaveTestCases_Import(model);
                    await Task.Run(() => DataCompareService.CreateTestCaseNode(model));
                }
                else
                {
                    model.IsSaved = false;
                    await SaveTestCases_Import(model);

                    await Task.Run(() => DataCompareService.CreateTestCaseConnectionNodes(model, ConfigurationName));


                }
                // Added only after all saves and node creation succeed, so a failure leaves the
                // collection unchanged.
                DataCompareModel_Collection.Add(model);

                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock()
                    {
                        MaxWidth = 350,
                        TextWrapping = System.Windows.TextWrapping.Wrap,
                        Text = "Testcase Duplicated Successfully."
                    },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });

            }
            catch (Exception ex)
            {
                // The failure alert and the log call are marshalled to the UI thread through the
                // dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV435").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });

                    Logger4Net.WriteException(ex);
                });
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false, "Loading...");
            }
        }
        private async void AppTree_Edit(object sender, CommonEventArgs e)
        {
            Logger4Net.Write(LogLevel.Trace, "Method Entry: " + MethodBase.GetCurrentMethod().Name);
            Is_BusyModel.SetBusyIndicator(true, "Loading ETL TestCases...");

            try
            {
                Selvivik.Data.EtlValidatorClientDataManager etl = new Selvivik.Data.EtlValidatorClientDataManager();
                // The workschemas are loaded first and then the test-suite tree, both from the
                // same data manager. The `as` cast gives null when DBModel is not an ETLDBModel.
                EtlWorkschemaCollection = await etl.GetWorkschemasList(DBModel as ETLDBModel);
                TestSuiteCollection = await etl.LoadETLTestCaseTreeCollection(DBModel as ETLDBModel);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The busy indicator is cleared and the exit trace written whether or not the
                // loads failed.
                Is_BusyModel.SetBusyIndicator(false);
                Logger4Net.Write(LogLevel.Trace, "Method Exit: " + MethodBase.GetCurrentMethod().Name);
            }

        }
    }
}
