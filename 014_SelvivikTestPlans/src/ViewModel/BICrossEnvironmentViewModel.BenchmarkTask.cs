/*
 * Turns a selected BI tree node into a collection of items for benchmarking, and keeps the test
 * plan's comma-separated BIFolderSelection string in step with the report-like paths that were
 * picked. GetBenchmarkCollection and RunTask share one pattern: they show the busy indicator,
 * split the selection string, and add a trailing comma so new paths can be appended. They then
 * build a copy of the connection model that carries the node's identity and run
 * GetSelectedItemsBenchmark on a background thread. Finally they trim the trailing comma again.
 * RunTask also feeds the result into PreRunCollection, may benchmark it, and saves it, while
 * getpartedData loads catalog views and their rules for a given collection.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

using Selvivik.TestPlans.Data;
using Microsoft.Expression.Interactivity.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.ViewModel;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel: SchedulerViewModelBase
    {
        /// <summary>
        /// Returns an empty collection, not null, for folder-like nodes or when any exception is
        /// caught, because the collection is created before the try block.
        /// </summary>
        private async System.Threading.Tasks.Task<EnvRunModelCollection> GetBenchmarkCollection(BIModel model)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EnvRunModelCollection collection = new EnvRunModelCollection();
            try
            {
                // The split list holds the paths already selected, so a path is only appended when
                // it is not already there.
                List<string> selectedPaths = TestPlan.BIFolderSelection.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (selectedPaths == null)
                {
                    selectedPaths = new List<string>();
                }
                // A trailing comma is appended so each new path can be added as "path,"; for
                // example, "A,B" becomes "A,B,", then "A,B,C," after adding C, and the trim below
                // gives "A,B,C".
                TestPlan.BIFolderSelection = TestPlan.BIFolderSelection + ",";
                // SubFolder, PersonalFolder, Root and Folder nodes produce no benchmark items
                // here, so the collection stays empty for them.
                if (!(model.ModelType == BIModelType.SubFolder || model.ModelType == BIModelType.PersonalFolder || model.ModelType == BIModelType.Root || model.ModelType == BIModelType.Folder))
                {
                    // The connection model is cloned so its connection settings carry over while
                    // path and type come from the chosen node; BIConnectionOne itself is left
                    // unchanged.
                    BIModel model_temp = (BIModel)BIConnectionOne.Clone();
                    model_temp.Paths = model.Paths.ToString();
                    model_temp.ModelType = model.ModelType;
                    if (model.ModelType == BIModelType.Report || model.ModelType == BIModelType.Dashboard || model.ModelType == BIModelType.TableauWorkbook)
                    {
                        // The comparison ignores case because both sides are upper-cased, so
                        // "Sales/Q1" matches an existing "SALES/q1".
                        List<string> matches = selectedPaths.Where(r => r.ToUpper() == model_temp.Paths.ToUpper()).ToList();
                        if (matches == null || matches.Count <= 0)
                        {
                            TestPlan.BIFolderSelection = TestPlan.BIFolderSelection + model_temp.Paths + ",";
                        }
                    }
                    // The item lookup runs on a thread-pool thread and the result is awaited,
                    // which keeps the calling thread free while items are gathered.
                    collection = await System.Threading.Tasks.Task.Run(() => GetSelectedItemsBenchmark(model_temp));
                }
                // Removes the single trailing comma added earlier, so an empty selection that
                // became "," returns to "".
                if (TestPlan.BIFolderSelection.Trim().EndsWith(","))
                {
                    TestPlan.BIFolderSelection = TestPlan.BIFolderSelection.Trim().Substring(0, TestPlan.BIFolderSelection.Trim().Length - 1);
                }
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation is logged as an aborted test plan execution; the empty collection
                // is still returned.
                Logger4Net.Write(LogLevel.Debug, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The busy indicator is cleared on every path, including after a caught exception.
                Is_BusyModel.SetBusyIndicator(false);
            }
            return collection;
        }

        /// <summary>
        /// Being async void, this method gives callers nothing to await; failures are only logged
        /// through the catch blocks.
        /// </summary>
        public async void RunTask(BIModel model)
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            try
            {
                // Sets the popup flag before any of the early returns below, so it is set even
                // when the node is skipped.
                popup = true;
                List<string> selectedPaths = TestPlan.BIFolderSelection.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (selectedPaths == null)
                {
                    selectedPaths = new List<string>();
                }
                TestPlan.BIFolderSelection = string.Concat(TestPlan.BIFolderSelection, ",");
                BIModel connection = (BIModel)BIConnectionOne.Clone();
                // WorkSpace nodes exit here, and the finally block still clears the busy
                // indicator.
                if (model.ModelType == BIModelType.WorkSpace)
                {
                    return;
                }
                // Only DataSet can reach this check, since WorkSpace has already returned; for a
                // Power BI connection the indicator is cleared and nv is handed to the application
                // dispatcher instead of gathering items.
                if (model.ModelType == BIModelType.WorkSpace || model.ModelType == BIModelType.DataSet)
                {
                    if (connection.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        Is_BusyModel.SetBusyIndicator(false);
                        ApplicationDispatcher.Instance.Dispatch(nv);
                        return;
                    }
                }
                if (!(model.ModelType == BIModelType.SubFolder || model.ModelType == BIModelType.PersonalFolder || model.ModelType == BIModelType.Root || model.ModelType == BIModelType.Folder))
                {
                    BIModel model_temp = (BIModel)BIConnectionOne.Clone();
                    model_temp.Paths = model.Paths.ToString();
                    model_temp.ModelType = model.ModelType;
                    model_temp.Workbook_id = model.Workbook_id;
                    model_temp.Project_Id = model.Project_Id;
                    model_temp.SiteId = model.SiteId;
                    model_temp.sap_item_CUID = model.sap_item_CUID;
                    // Power BI items are located by group and report, so those ids take the place
                    // of SiteId and Workbook_id on the copy.
                    if (model_temp.BI_Type.softwareType == BISoftware.POWER_BI)
                    {
                        model_temp.SiteId = model.Group_Id;
                        model_temp.Workbook_id = model.Report_Id;
                    }
                    // Unlike GetBenchmarkCollection, Page nodes are also recorded in the selection
                    // string here.
                    if (model.ModelType == BIModelType.Report || model.ModelType == BIModelType.Dashboard || model.ModelType == BIModelType.TableauWorkbook || model.ModelType == BIModelType.Page)
                    {
                        List<string> matches = selectedPaths.Where(r => r.ToUpper() == model_temp.Paths.ToUpper()).ToList();
                        if (matches == null || matches.Count <= 0)
                        {
                            TestPlan.BIFolderSelection = string.Concat(TestPlan.BIFolderSelection, model_temp.Paths, ",");
                        }
                    }
                    EnvRunModelCollection collection = await System.Threading.Tasks.Task.Run(() => GetSelectedItemsBenchmark(model_temp));
                    if (collection != null && collection.Count > 0)
                    {
                        Logger4Net.Write(LogLevel.Debug, string.Format("Found : {0} pages.", collection.Count));
                        // The found collection is added to PreRunCollection, and a change
                        // notification follows so bound views refresh.
                        PreRunCollection.Add(collection);
                        OnPropertyChanged(() => PreRunCollection);
                        Logger4Net.Write(LogLevel.Debug, string.Format("Added : {0} pages.", collection.Count));
                        // Benchmarking runs straight away only when the shared tree setting asks
                        // for automatic benchmark or verify, and it finishes before the save
                        // starts.
                        if (TreeModelData.Instance.AutoBenchmarkOrVerify)
                        {
                            await BenchmarkRunCollection(collection);
                        }
                        // The plan is flagged as having unsaved data before the dashboard
                        // collection is saved on a background thread.
                        TestPlan.Has_UnsavedData = true;
                        await System.Threading.Tasks.Task.Run(() => SaveDashboardCollection(collection.ToList(), false));
                        Logger4Net.Write(LogLevel.Debug, string.Format("Benchmarked : {0} pages.", collection.Count));
                    }
                    else
                    {
                        // When nothing was found, the user sees the message for code 0xBIV027 in
                        // an alert owned by the main window, and the same text is logged at Info
                        // level.
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350d,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
                    }
                }
                // Undoes the trailing comma added at the start, as in GetBenchmarkCollection.
                if (TestPlan.BIFolderSelection.Trim().EndsWith(","))
                {
                    TestPlan.BIFolderSelection = TestPlan.BIFolderSelection.Trim().Substring(0, TestPlan.BIFolderSelection.Trim().Length - 1);
                }
            }
            catch (OperationCanceledException ex)
            {
                Logger4Net.Write(LogLevel.Debug, string.Format("{0} Test Plan Execution Aborted", TestPlan.Name));
                Logger4Net.WriteException(ex);
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Makes the given collection the pre-run collection, then loads the catalog rules for each
        /// view from the database, links each rule back to its view and marks it selected.
        /// </summary>
        private void getpartedData(EnvRunModelCollection collection, List<Catalog_View> catalog_viewcol)
        {
            SelectedProgressItem.Isinitialized = true;
            PreRunCollection = collection;
            OnPropertyChanged(() => PreRunCollection);
            PreRunCollection = collection;
            Catalog_Views = catalog_viewcol;
            foreach (Catalog_View Catalog_View in Catalog_Views)
            {
                Catalog_View.CatalogRules = DBHelper.LoadCatalogRules(TestPlan, BIConnectionOne, Catalog_View.ViewId);
                Catalog_View.CatalogRules.ForEach(r =>
                {
                    r.C_View = Catalog_View;
                });
                // Every loaded rule starts out selected.
                Catalog_View.CatalogRules.ForEach(r => r.IsSelected = true);
            }
            // The first view becomes the selected one, or null when the list is empty.
            Catalog_Selected_View = Catalog_Views.FirstOrDefault();
            // Entries of the selection string are compared with each rule id as text, and the
            // match is exact and case-sensitive.
            string[] ruleids = TestPlan.BIFolderSelection.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (Catalog_View cv in Catalog_Views)
            {
                foreach (Catalog_Rule cr in cv.CatalogRules)
                {
                    if (ruleids.Contains(cr.RuleId.ToString()))
                    {
                        cr.IsSelected = true;
                    }
                }
            }
        }
    }
}
