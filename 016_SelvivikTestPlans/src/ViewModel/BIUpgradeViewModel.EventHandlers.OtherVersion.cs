/*
 * Handles the upgrade test plan screen's events: dropping report folders onto compare rows,
 * checkbox and toggle changes, reloading and rebinding report pairs from a BI model, searching for
 * old pages again, deleting past runs, and starting runs. Most handlers check TestPlan first. When
 * it is null they show an alert with the coded message, log it as a warning and clear the busy
 * indicator. Edits to ReportsCollection are followed by change notices for TestPlan and
 * ReportsCollection, and often by SaveReportsCollection. BindData is the setup path: it reads the
 * first connection's details from the metadata table, sets DataModel, subscribes to its time zone
 * and format events, then hands over to BIConnection_SelectionChangedCore. On first binding, that
 * method adopts the collection as the plan's and subscribes to Settings and collection changes.
 */
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common.Api;
using Selvivik.Common.Api.Upgrade;
using Selvivik.Common.Data;
using Selvivik.Common.Engine;
using Selvivik.Common.Engine.Scheduler;
using Selvivik.Common.Exceptions;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Helpers;
using Selvivik.TestPlans.View;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.Utils;
using EStatus = Selvivik.CommonControls.Model.Upgrade.EStatus;
using Selvivik.Common;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIUpgradeViewModel: SchedulerViewModelBase
    {
        /// <summary>
        /// Handles a drop onto a compare row. The drop target's DataContext gives the row, and the
        /// parent ChoiceItem of the dragged checkbox may carry a comparison type. Only a folder
        /// drag adds items, but any drop that has a destination element ends by saving the whole
        /// collection.
        /// </summary>
        private async void OnPageObjDropAsync(object obj)
        {
            var par = obj as TestPlanViewEventParams;
            var chkBox = par.DraggedDropEventArgs.OriginalElement as CheckBox;
            var chkName = chkBox.Parent as ChoiceItem;

            DropAbstractModel dam = par.DraggedDropEventArgs.DraggedData as DropAbstractModel;
            var me = par.DraggedDropEventArgs.DestinationElement;

            if (me != null)
            {
                var c = (me as Control);
                UpgradeCompareModel uc = c.DataContext as UpgradeCompareModel;
                // The cast gives null when the ChoiceItem's entity is not a comparison type; the
                // branch below then adds the folder's items without touching the row's type.
                ComparisionType_UI comparisonType = chkName.Entity as ComparisionType_UI;

                if (dam is DragDropFolder)
                {
                    var selectedNodes = (dam as DragDropFolder).SelectedItems;

                    // When a comparison type is given, items are added only if the row is already
                    // in ReportsCollection, and a row still on the type named "Deployment" takes
                    // the dropped type first. Without a type, the items go straight to the row.
                    if (comparisonType != null)
                    {
                        if (ReportsCollection.Any(c => c.Equals(uc)))
                        {
                            if (uc.ComparisonType_UI.Name.Equals("Deployment"))
                                uc.ComparisonType_UI = comparisonType;

                            AddItems(selectedNodes, uc, true);
                        }
                    }
                    else
                        AddItems(selectedNodes, uc, true);
                }
                // ToList passes a separate list, so rows added or removed later don't change the
                // list this save walks.
                await SaveReportsCollection(ReportsCollection.ToList());

            }
        }

        /// <summary>
        /// Builds a pie chart with three slices in a fixed order: Passed, Warning, Failed. For
        /// example, ("Run 1", 8, 1, 3) gives slices of 8, 1 and 3 in that order.
        /// </summary>
        public ChartModel CreatePieChartModel(string name, long pass, long warn, long fail)
        {
            var result = new ChartModel();
            result.ChartType = DisplayType.Pie;

            result.Name = name;

            result.DataPoints = new List<DataPoint> {new DataPoint() { Category = "Passed",  Total = pass  },
                                                        new DataPoint() { Category = "Warning", Total = warn },
                                                        new DataPoint() { Category = "Failed",  Total = fail   }};
            return result;
        }

        /// <summary>
        /// Applies the checked ChoiceItem's entity to every report pair through SelectCheckBox. The
        /// two change notices are raised once per row, so an empty collection raises none. With no
        /// collection yet, it only subscribes Settings_PropertyChanged, so a later settings edit
        /// reloads the data.
        /// </summary>
        private void OnCheckBoxSelect(object obj)
        {
            var par = obj as TestPlanViewEventParams;
            var chkBox = par.EventArgs.OriginalSource as CheckBox;
            var chkName = chkBox.DataContext as ChoiceItem;

            if (TestPlan != null)
            {
                if (ReportsCollection != null)
                {
                    foreach (var item in ReportsCollection.ToList())
                    {
                        SelectCheckBox(chkName, item);
                        OnPropertyChanged(() => TestPlan);
                        OnPropertyChanged(() => ReportsCollection);
                    }
                }
                else
                {
                    Settings.PropertyChanged += Settings_PropertyChanged;
                }
            }
            else
            {
                // No plan is loaded: the message stored under this code goes to an alert and to
                // the warning log, and the busy indicator is cleared so the screen is not left
                // blocked. The same pattern repeats in the other handlers below.
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368")}");
                Is_BusyModel.SetBusyIndicator(false);
            }

        }

        /// <summary>
        /// RunReport only resets both connection statuses of the clicked row to EMPTY; the first
        /// connection's BI application is then launched. A parameter of any other type does
        /// nothing.
        /// </summary>
        private void OnOpenClicked(object obj)
        {
            var parameter = obj as TestPlanViewEventParams;
            if (parameter != null)
            {
                var ukviewModel = parameter.Source.DataContext as UpgradeCompareModel;

                RunReport(ukviewModel);
                BIConnectionOne.LaunchBIApplication();
            }
        }

        /// <summary>
        /// Re-imports the audit log for the first connection, then notifies bindings and clears the
        /// busy indicator. Unlike ReloadUpgradeData, it does not call LoadReportsCollection.
        /// </summary>
        private void ReloadData(object obj)
        {
            Logger4Net.Write(LogLevel.Debug, "Reloading the data...");
            ImportAuditLogData(BIConnectionOne);

            OnPropertyChanged(() => TestPlan);
            OnPropertyChanged(() => ReportsCollection);

            Is_BusyModel.SetBusyIndicator(false);
            Logger4Net.Write(LogLevel.Debug, "Reloaded the data successfully!");

        }

        /// <summary>
        /// Reads the plan's enabled audit rows in AUDIT_ID order and pairs them by position with
        /// the enabled report pairs in collection order, so the n-th enabled pair takes the n-th
        /// row. Only NEW_PAGE_ID is used; it is matched against DataModel's reports, views and
        /// dashboards to set the pair's new page and page name. The data manager supplies only
        /// configPrefix and is disposed when the block ends.
        /// </summary>
        private void ImportEstimatedSize()
        {
            TestPlanSchedulerComponent sc = TestPlanManager.instance.Connection.SchedulerComponent;
            using (TestPlanSchedulerDataManager schedulerDataManager = new TestPlanSchedulerDataManager(DataModel, TestPlan, sc.Metadata.ConfigPrefix))
            {
                string qry = $"select AUDIT_ID, OLD_MODEL_ID, NEW_MODEL_ID, OLD_PAGE_ID, NEW_PAGE_ID, OLD_PAGENAME, NEW_PAGENAME, " +
                           $"TABLE_NAME, OLD_TABLE_NAME, NEW_TABLE_NAME, SQL_PESUDO, CATEGORY, RUN_FORMAT, DETAILS_EXCEL_PATH, DETAILS_HTML_PATH, DETAILS_CSV_PATH, " +
                           $"  VISUAL_EXCEL_PATH,OLD_XML_PATH,NEW_XML_PATH,BANNER_IMG_PATH, TITLE_AUDIT_INFO, PAGE_FILTER, PAGE_FILTER_JSON, " +
                           $"OLD_OBJECT_FILTER, NEW_OBJECT_FILTER, OLD_XPATH, NEW_XPATH,AUDIT_DATA_IS_LATEST,OLD_DAC_XML_PATH,NEW_DAC_XML_PATH, " +
                           $"IDENTIFIER, BIUPGTP2_CRC, ESTIMATED_COUNT_DETAILS, ESTIMATED_COUNT_VISUAL, TOTAL_COUNT_DETAILS, TOTAL_COUNT_VISUAL, SELECTED_COLUMNS," +
                           $"RUN_COMPLETED " +
                           $"from {schedulerDataManager.configPrefix}TP_BIUPG_AUDIT where Testplan_id={TestPlan.Id} AND Enabled=1 Order By AUDIT_ID";
                DataTable dt = ((BaseDriver)(BIConnectionOne.DataProviderManager)).Driver.GetMetaDBQueryResult(qry);

                // ind counts enabled pairs only, so a disabled pair is skipped without using up a
                // row. For example, pairs [on, off, on] read rows 0 and 1.
                int ind = 0;
                foreach (UpgradeCompareModel upgradeCompareModel in ReportsCollection.ToList())
                {
                    if (upgradeCompareModel.Enabled == false)
                    {
                        continue;
                    }

                    DataRow row = dt.Rows[ind];

                    ind++;

                    int newpageId = 0;
                    {
                        newpageId = Convert.ToInt32(row["NEW_PAGE_ID"]);
                    }

                    // Union drops duplicate page objects. There is no break, so if several pages
                    // share the id, the last match in reports, views, dashboards order is kept.
                    foreach (var page in (DataModel).Reports.Union((DataModel).Views).Union((DataModel).Dashboards))
                    {
                        if (page.Id.Equals(newpageId))
                        {
                            upgradeCompareModel.NewPageName = page.Name;
                            upgradeCompareModel.NewPage = page;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the Stop and Run button states back, stops the timer and refreshes
        /// RunModelCollection bindings. Unlike StopAction, it does not cancel Task_Canceller.
        /// </summary>
        private void OnStopAuditClicked(object obj)
        {
            IsStopEnable = false;
            IsRunEnable = true;

            timer.Stop();
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "[upgrade] Timer stopped");
            OnPropertyChanged(() => RunModelCollection);
            Is_BusyModel.SetBusyIndicator(false);
        }
    
        /// <summary>
        /// Finds the first public property of the pair whose declared type name equals the runtime
        /// type name of the ChoiceItem's entity, and assigns the entity to it. For example, an
        /// entity of type ComparisionType_UI sets a property declared exactly as that type. Because
        /// type names are compared as strings, a property declared as a base type or an interface
        /// does not match.
        /// </summary>
        private void SelectCheckBox(ChoiceItem chkName, UpgradeCompareModel item)
        {
            Type type = item.GetType();

            PropertyInfo[] properties = type.GetProperties();

            PropertyInfo? prop = properties.ToList().Find(p => p.PropertyType.ToString().Equals(chkName.Entity.GetType().ToString()));
            prop.SetValue(item, chkName.Entity);

        }

        /// <summary>
        /// Static, and changes no view-model state: only the two connection statuses of the given
        /// row become EMPTY.
        /// </summary>
        private static void RunReport(UpgradeCompareModel ukviewModel)
        {
            ukviewModel.ConnectionOneStatus = EStatus.EMPTY;
            ukviewModel.ConnectionTwoStatus = EStatus.EMPTY;
        }

        /// <summary>
        /// Raised by DataModel (subscribed in BindData). The plan is marked unsaved only when it
        /// has connections, and the old and new model and format are passed to the collection so it
        /// can update its reports.
        /// </summary>
        private void DataModel_ConvertedToFormatChanged(BIModel oldModel, string oldFormat, BIModel newModel, string newFormat)
        {
            if (TestPlan != null && TestPlan._Connections != null)
            {
                TestPlan.Has_UnsavedData = true;
                if (ReportsCollection != null)
                {
                    ReportsCollection.UpdateConvertedFromForReports(oldModel, oldFormat, newModel, newFormat);
                    OnPropertyChanged(() => TestPlan);
                    OnPropertyChanged(() => ReportsCollection);
                }
            }
        }

        /// <summary>
        /// Any Settings property change triggers a reload of audit data and report pairs.
        /// ReloadUpgradeData is not awaited, so this handler returns before the reload finishes.
        /// </summary>
        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (TestPlan != null)
            {
                ReloadUpgradeData(true, e.PropertyName);
            }
            else
            {
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368")}");
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Reads the toggle's state and applies it to every pair on a thread-pool task. The whole
        /// collection is saved only after that task completes. A null IsChecked leaves every pair
        /// unchanged in UpdateUpgradeCompareModel.
        /// </summary>
        private async void OnToggleChanged(object obj)
        {
            var tog = obj as RadToggleButton;
            bool? b = tog.IsChecked;

            if (TestPlan != null)
            {

                if (ReportsCollection != null)
                {
                    await Task.Run(() =>
                    {
                        foreach (var report in ReportsCollection.ToList())
                        {
                            UpdateUpgradeCompareModel(b, report);
                        }
                        OnPropertyChanged(() => TestPlan);
                        OnPropertyChanged(() => ReportsCollection);
                    });
                    await SaveReportsCollection(ReportsCollection.ToList());
                }
            }
            else
            {
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368")}");
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Updates "Status" of the UpgradeModel for reports
        /// with Supported and EMPTY statuses when the "Auto Mode" toggle switch is turned on/off
        /// </summary>
        public void UpdateUpgradeCompareModel(bool? b, UpgradeCompareModel report)
        {
            // Turned on: UNSUPPORTED and Information pairs return to EMPTY on all three statuses.
            // Every pair, whatever its status, is marked dirty and takes the current Settings
            // object.
            if (b == true)
            {
                if (report.Status == EStatus.UNSUPPORTED || report.Status == EStatus.Information)
                {
                    report.Status = EStatus.EMPTY;
                    report.ConnectionOneStatus = EStatus.EMPTY;
                    report.ConnectionTwoStatus = EStatus.EMPTY;
                }
                report.IsDirty = true;
                report.Settings = Settings;

            }
            else if (b == false)
            {
                // Turned off: only EMPTY pairs change, to UNSUPPORTED on all three statuses, and
                // only those are marked dirty. A pair with status Information, for example, is
                // left as it is.
                if (report.Status == EStatus.EMPTY)
                {
                    report.Status = EStatus.UNSUPPORTED;
                    report.ConnectionOneStatus = EStatus.UNSUPPORTED;
                    report.ConnectionTwoStatus = EStatus.UNSUPPORTED;
                    report.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Returns the save task so the caller can await it. The list covers every pair, enabled or
        /// not.
        /// </summary>
        Task OnSaveButtonClicked(object ob)
        {
            return SaveReportsCollection(ReportsCollection.ToList());
        }

        /// <summary>
        /// Imports the audit log for the first connection and then awaits LoadReportsCollection, in
        /// that order.
        /// </summary>
        async Task ReloadUpgradeData(bool beforePreload, String FieldToReload)
        {
            ImportAuditLogData(BIConnectionOne);
            await LoadReportsCollection();
        }

        /// <summary>
        /// This handler and the three after it only clear the busy indicator and refresh
        /// ReportsCollection bindings; no data is read or saved.
        /// </summary>
        private void UpgradeViewModel_OnCheckBoxSelect(object obj)
        {
            Is_BusyModel.SetBusyIndicator(false);
            OnPropertyChanged(() => ReportsCollection);
        }

        private void UpgradeViewModel_OnOptionsReset(object obj)
        {
            Is_BusyModel.SetBusyIndicator(false);
            OnPropertyChanged(() => ReportsCollection);
        }

        private void UpgradeViewModel_OnReportsCollectionOptionsChanged(object obj)
        {
            Is_BusyModel.SetBusyIndicator(false);
            OnPropertyChanged(() => ReportsCollection);
        }

        private void UpgradeViewModel_OnDeleteFilter(object obj)
        {
            Is_BusyModel.SetBusyIndicator(false);
            OnPropertyChanged(() => ReportsCollection);
        }

        /// <summary>
        /// Awaits the full reload before clearing the busy indicator, so the indicator stays on
        /// while audit data and pairs are read again.
        /// </summary>
        async void OnDeleteFilter(object obj)
        {
            await ReloadUpgradeData(true, "");
            Is_BusyModel.SetBusyIndicator(false);
            OnPropertyChanged(() => ReportsCollection);
        }

        /// <summary>
        /// Same reload as OnDeleteFilter, but the busy indicator and bindings are left as they are.
        /// </summary>
        async void OnDeleteFilterClicked(object obj)
        {
            await ReloadUpgradeData(true, "");
        }

        /// <summary>
        /// Raises only the change notice; nothing is reloaded or saved.
        /// </summary>
        void OnReportsCollectionOptionsChanged(object obj)
        {
            OnPropertyChanged(() => ReportsCollection);
        }

        /// <summary>
        /// Replaces Settings with a fresh UpgradeSettings and saves every pair, returning the save
        /// task.
        /// </summary>
        Task ResetOptionsClicked(object obj)
        {
            if (TestPlan != null)
            {
                Settings = new UpgradeSettings();
                OnPropertyChanged(() => TestPlan);
                OnPropertyChanged(() => ReportsCollection);
                return SaveReportsCollection(ReportsCollection.ToList());
            }
            else
            {
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368")}");
                Is_BusyModel.SetBusyIndicator(false);
            }
            // With no plan, a completed task comes back after the alert, so an awaiting caller
            // continues at once.
            return Task.CompletedTask;

        }

        /// <summary>
        /// Binds a BI model. It repairs the model's stored pairs against its pages, imports
        /// comparison data, and reads the connection's Id, schema and type from the settings row
        /// named after BIConnection1Name. It then hooks DataModel's events and finishes through
        /// BIConnection_SelectionChangedCore.
        /// </summary>
        void BindData(BIModel bIModel)
        {

            var collection = bIModel.GetReportsCollection();
            LoadReportsFromBISL(bIModel, collection);
            collection.ImportDataComparison();

            // Single quotes in the name are doubled so the name stays one SQL string literal; for
            // example, Sales'Q1 becomes Sales''Q1.
            string qry = $"select Id,Schemaname,Type from {TestPlanManager.instance.ConfigPrefix}tp_bi_model_settings where Name='{TestPlan.BIConnection1Name?.Replace("'", "''")}'";
            DataTable dt = ((BaseDriver)(BIConnectionOne.DataProviderManager)).Driver.GetMetaDBQueryResult(qry);
            // Only the first returned row is read. The Type column holds an enum description that
            // EnumHelper maps back to a BIModelType value.
            BIConnectionOne.Id = Convert.ToInt32(dt.Rows[0]["Id"]);
            BIConnectionOne.BiServerSchema = dt.Rows[0]["Schemaname"].ToString();
            BIConnectionOne.BIModelType = EnumHelper.GetEnumValueFromDescription<BIModelType>(dt.Rows[0]["Type"].ToString());

            TestPlan.BIConnection1Id = BIConnectionOne.Id;
            DataModel = bIModel;
            // Subscribed each time BindData runs, so TimeZone_TimeZoneChanged and
            // DataModel_ConvertedToFormatChanged react to events from the model just bound.
            DataModel.TimeZone.TimeZoneChanged += TimeZone_TimeZoneChanged;
            DataModel.ConvertedToFormatChanged += DataModel_ConvertedToFormatChanged;

            // The returned task is not awaited, so BindData returns before the collection has been
            // prepared.
            BIConnection_SelectionChangedCore(BIConnectionOne, collection);
        }

        /// <summary>
        /// Repairs stored report pairs against the model's current pages. Tableau pages are
        /// reloaded from cache when there are none or when the cache is for another type. Each
        /// pair's old format names are renamed, then its old page is matched by name, id or folder,
        /// and its object filter is rebuilt from the stored JSON.
        /// </summary>
        private void LoadReportsFromBISL(BIModel bIModel, UpgradeCompareModelCollection collection)
        {
            if (bIModel is Tableau)
            {
                if (bIModel.Reports == null || bIModel.CachedType != bIModel.GetType())
                {
                    bIModel.GetPageObjectsListFromCache();
                    bIModel.UpdateSchemaDetails();
                }

            }

            foreach (var item in collection.ToList())
            {
                // Maps stored format names: FULL_REPORT becomes FULL_SHEET and VISUAL_COMPARISON
                // becomes FULL_VISUAL. Other values are kept.
                if (item.RunFormat == "FULL_REPORT")
                    item.RunFormat = "FULL_SHEET";
                else if (item.RunFormat == "VISUAL_COMPARISON")
                    item.RunFormat = "FULL_VISUAL";

                // The first entry whose value reads FULL_REPORT gets its Key set to FULL_SHEET;
                // any later such entries are left alone.
                if (item.RunFormatCollection.Any(r => r.Value.ToString().Equals("FULL_REPORT")))
                    item.RunFormatCollection.FirstOrDefault(r => r.Value.ToString().Equals("FULL_REPORT")).Key = "FULL_SHEET";

                // When a pair carries saved workbook JSON and the model has no pages of type
                // Report, the model's reports, views and dashboards are rebuilt from that
                // workbook's Mxl. The cast below requires the model to be Tableau.
                if ((item.OldPageMxlJson != null) && item.OldPageMxlJson != ""
                    && bIModel.Reports.Count((PageObject p) => p.ContentItemType == "Report") == 0)
                {
                    JsonPageObject jsonPageObject = new JsonPageObject();
                    jsonPageObject = JsonConvert.DeserializeObject<JsonPageObject>(item.OldPageMxlJson);

                    ChainRequestTableau tableauRequest = new ChainRequestTableau(bIModel.DataProviderManager.Driver, (Tableau)bIModel);
                    tableauRequest.WorkbookXML = jsonPageObject.Mxl;
                    tableauRequest.LoadData();

                     bIModel.Reports = tableauRequest.Reports;
                    bIModel.Views = tableauRequest.Views;
                    bIModel.Dashboards = tableauRequest.Dashboards;
                }
                else
                {
                    // Otherwise, a Tableau pair still set to FULL takes the model's default
                    // comparable formats.
                    if (bIModel is Tableau && "FULL".Equals(item.RunFormat))
                    {
                        item.RunFormat = bIModel.DefaultComparableFormats;
                    }
                }

                // Every page is checked and there is no break, so later matches overwrite earlier
                // ones. The tests run in order: a name with the doubled "Report: Report: " prefix,
                // then exact name, then id, each requiring the same content item type. A folder
                // match only rebuilds the object filter.
                foreach (var page in bIModel.Reports.Union(bIModel.Views).Union(bIModel.Dashboards))
                {
                    if (item.OldPageModelType == page.ContentItemType && item.OldPageName!.StartsWith("Report: Report:"))
                    {
                        // Splitting on the whole prefix keeps the text after it; for example,
                        // "Report: Report: Sales" is compared as "Sales". A match also resets the
                        // run format to the model's default.
                        if (page.Name.Equals(item.OldPageName!.Split(new string[] { "Report: Report: " }, StringSplitOptions.None)[1]))
                        {
                            item.OldPageName = page.Name;
                            item.OldPageId = page.Id;
                            item.OldPage = page;
                            item.RunFormat = bIModel.DefaultComparableFormats;
                        }
                    }
                    else if (item.OldPageModelType == page.ContentItemType && page.Name.Equals(item.OldPageName))
                    {
                        item.OldPageName = page.Name;
                        item.OldPageId = page.Id;
                        item.OldPage = page;
                        item.OldPageObjectFilter = (item.OldPageObjectFilterString == null ? null : GetObjectFilterFromJson(item.OldPageObjectFilterString, bIModel));
                    }
                    else if (item.OldPageModelType == page.ContentItemType && page.Id.Equals(item.OldPageId))
                    {
                        item.OldPageName = page.Name;
                        item.OldPageId = page.Id;
                        item.OldPage = page;

                        item.OldPageObjectFilter = (item.OldPageObjectFilterString == null ? null : GetObjectFilterFromJson(item.OldPageObjectFilterString, bIModel));
                    }
                    else if (item.OldFolderPath != null && item.OldFolderPath.Equals(page.FolderPath))
                    {
                        item.OldPageObjectFilter = (item.OldPageObjectFilterString == null ? null : GetObjectFilterFromJson(item.OldPageObjectFilterString, bIModel));
                    }
                }
            }
        }

        /// <summary>
        /// Reads the JSON as a list of Tableau or Power BI page filters, chosen by the model's
        /// type. It returns the first TableauFilter found among all their object filters, or null
        /// when there is none.
        /// </summary>
        TableauFilter GetObjectFilterFromJson(string jsonString, BIModel model)
        {
            List<PageObjectFilters>? deserializedList = null;

            if (model is Tableau)
                deserializedList = JsonConvert.DeserializeObject<List<TableauPageObjectFilters>>(jsonString).Cast<PageObjectFilters>().ToList();
            else if (model is PowerBI)
                deserializedList = JsonConvert.DeserializeObject<List<PowerBIPageObjectFilters>>(jsonString).Cast<PageObjectFilters>().ToList();

            return deserializedList.SelectMany(pof => pof.ObjectFilters.OfType<TableauFilter>())
                                .FirstOrDefault();

        }

        /// <summary>
        /// Stores the chosen connection even when it is null. Only a non-null connection has its
        /// report pairs taken and passed on; otherwise a completed task is returned.
        /// </summary>
        Task BIConnOne_SelectionChanged(BIModel? bIConnection)
        {
            BIConnectionOne = bIConnection;

            if (bIConnection != null)
            {
                UpgradeCompareModelCollection collection = bIConnection.GetReportsCollection();
                return BIConnection_SelectionChangedCore(bIConnection, collection);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// A plan with no stored pairs gets the given collection prepared and validated before it
        /// is used.
        /// </summary>
        private async Task BIConnection_SelectionChangedCore(BIModel selectedConnection, UpgradeCompareModelCollection collection)
        {
            if (TestPlan.ReportsCollection == null || TestPlan.ReportsCollection.Count == 0)
            {
                await collection.PrepateForUpgradeAsync();
                collection.Validate();
            }

            // If a collection is already bound, only the change notices are raised and the given
            // collection is not adopted. On first binding, the collection becomes the plan's,
            // Settings is taken from the plan, and the Settings and collection-change handlers are
            // attached.
            if (ReportsCollection != null)
            {
                OnPropertyChanged(() => TestPlan);
                OnPropertyChanged(() => ReportsCollection);
            }
            else
            {
                TestPlan.ReportsCollection = collection;
                ReportsCollection = TestPlan.ReportsCollection;
                Settings = TestPlan.Settings;
                OnPropertyChanged(() => TestPlan);
                OnPropertyChanged(() => ReportsCollection);

                Settings.PropertyChanged += Settings_PropertyChanged;
                ReportsCollection.CollectionChanged += ReportsCollection_CollectionChanged;
            }
            // In both cases run history is refreshed and the busy indicator cleared. The unsaved
            // flag is set only for a plan that has connections.
            UpdateRunHistory();
            Is_BusyModel.SetBusyIndicator(false);
            if (TestPlan != null && TestPlan._Connections != null)
                TestPlan.Has_UnsavedData = true;
        }

        /// <summary>
        /// Recomputes each run's LocalTime from its stored Time in DataModel's time zone. The
        /// collection's own time-zone reload is started without being awaited, and the plan is
        /// marked unsaved.
        /// </summary>
        private void TimeZone_TimeZoneChanged(object sender, EventArgs e)
        {
            ReportsCollection?.ReloadTimeZoneAsync();

            if (RunHistoryCollection != null)
            {
                foreach (var rhm in RunHistoryCollection)
                {
                    rhm.LocalTime = rhm.Time.ConvertDateByTimeZone(null, DataModel.TimeZone);
                }
            }

            OnPropertyChanged(() => TestPlan);
            OnPropertyChanged(() => ReportsCollection);

            TestPlan.Has_UnsavedData = true;
        }

        /// <summary>
        /// Settings is reset to defaults before the confirm dialog opens. The deletion itself
        /// happens in DeleteTestPlanRun, which the dialog's Closed event calls.
        /// </summary>
        void DeleteAllRunsClicked(object obj)
        {
            if (TestPlan != null)
            {
                Settings = new UpgradeSettings();
                OnPropertyChanged(() => TestPlan);
                OnPropertyChanged(() => ReportsCollection);

                var messageWarningBox = new DialogParameters();
                messageWarningBox.Content = "Are you sure you want to delete all runs for this TestPlan ?";
                messageWarningBox.Header = "Warning!";
                messageWarningBox.Owner = Application.Current.MainWindow;
                messageWarningBox.Closed += DeleteTestPlanRun;
                RadWindow.Confirm(messageWarningBox);

            }
            else
            {
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368")}");
                Is_BusyModel.SetBusyIndicator(false);
            }

        }

        /// <summary>
        /// Acts only when DialogResult is true; cancelling or closing the dialog leaves the runs
        /// alone. All runs are removed from the database, then run history and both chart lists are
        /// cleared in memory.
        /// </summary>
        void DeleteTestPlanRun(object sender, WindowClosedEventArgs args)
        {
            if (args.DialogResult == true)
            {
                Selvivik.TestPlans.Data.DBHelper.RemoveAllTestPlanRuns(TestPlan, BIConnectionOne);
                RunHistoryCollection.Clear();
                Logger4Net.Write(LogLevel.Debug, "Cleared all runs.");
                ChartCollection.Clear();
                PieChartCollection.Clear();
            }
        }

        void DeleteSelectedRunClicked(object obj)
        {
            if (TestPlan != null)
            {
                Settings = new UpgradeSettings();
                OnPropertyChanged(() => TestPlan);
                OnPropertyChanged(() => ReportsCollection);

                var messageWarningBox = new DialogParameters();
                messageWarningBox.Content = "Are you sure you want to delete the selected run ?";
                messageWarningBox.Header = "Warning!";
                messageWarningBox.Owner = Application.Current.MainWindow;
                messageWarningBox.Closed += OnDeleteSelectedRun;
                RadWindow.Confirm(messageWarningBox);

            }
            else
            {
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368")}");
                Is_BusyModel.SetBusyIndicator(false);
            }

        }

        /// <summary>
        /// Needs both a confirmed dialog and a selected run. The run is removed from the database,
        /// charts whose Id equals the run's Id are removed, and then the run leaves the history.
        /// The matching charts are gathered into a list first, so ChartCollection is not changed
        /// while it is being enumerated.
        /// </summary>
        void OnDeleteSelectedRun(object sender, WindowClosedEventArgs args)
        {
            if ((args.DialogResult == true) && SelectedRunHistory != null)
            {
                Selvivik.TestPlans.Data.DBHelper.RemoveSelectedTestPlanRun(SelectedRunHistory, BIConnectionOne);
                Logger4Net.Write(LogLevel.Debug, $"{SelectedRunHistory.TP_Name} {SelectedRunHistory.Time} removed.");
                var chartList = ChartCollection.Where(r => r.Id == SelectedRunHistory.Id).ToList();
                foreach (var c in chartList)
                    ChartCollection.Remove(c);

                RunHistoryCollection.Remove(SelectedRunHistory);
            }
        }

        /// <summary>
        /// Disables Run and enables Stop before the runs are recorded and scheduled.
        /// </summary>
        void OnRunAuditClicked(object obj)
        {
            IsStopEnable = true;
            IsRunEnable = false;
            SaveOrUpdateTcRuns();
        }

        /// <summary>
        /// For each selected pair, clears the cached old page and id and searches DataModel's pages
        /// again: first by the page id held in the pair's object filter, then by name and content
        /// item type. Afterwards, only the selected pairs are saved.
        /// </summary>
        Task DiscoverChanges(object obj)
        {
            if (TestPlan != null)
            {
                var matexc = new List<UpgradeCompareModel>();

                foreach (var item in ReportsCollection.Where(r => r.IsSelected))
                {
                    item.OldPageName = item.OldPageName ?? "";
                    item.OldPage = null;
                    item.OldPageId = 0;
                    // The name and model type are kept (an unset one becomes empty), so both
                    // loops search for the page under the name and type it had.
                    item.OldPageModelType = item.OldPageModelType ?? "";

                    Logger4Net.Write(LogLevel.Debug, $"Searching - Old Page Name: {item.OldPageName} ");

                    foreach (var c in DataModel.Reports.Union(DataModel.Views).Union(DataModel.Dashboards))
                    {
                        // A match on the filter's page id also clears every new-page field, so the
                        // pair's new side has to be chosen again.
                        if (item.OldPageObjectFilter.PageId.Equals(c.Id) && c.ContentItemType.Equals(item.OldPageModelType))
                        {
                            item.OldPageId = c.Id;
                            item.OldPageName = c.Name;
                            item.OldPage = c;
                            item.NewPageName = "";
                            item.NewPage = null;
                            item.NewPageId = 0;
                            item.NewPageModelType = "";
                            Logger4Net.Write(LogLevel.Debug, $"SearchByPageId - Found Old Page Object Id: {item.OldPageId}  Old Page Object Name: {item.OldPageName} ");
                            break;
                        }
                    }

                    // Runs after the id loop and can overwrite its result. It stops at the first
                    // page of the same type that matches by name, or by name with a prefix
                    // removed.
                    foreach (var c in DataModel.Reports.Union(DataModel.Views).Union(DataModel.Dashboards))
                    {
                        if (item.OldPageName.Equals(c.Name) && c.ContentItemType.Equals(item.OldPageModelType))
                        {
                            item.OldPageId = c.Id;
                            item.OldPage = c;
                            Logger4Net.Write(LogLevel.Debug, $"SearchByPageName - Found Old Page Object Id: {item.OldPageId}  Old Page Object Name: {item.OldPageName} ");
                            break;
                        }

                        if (!c.ContentItemType.Equals(item.OldPageModelType)) continue;
                        Logger4Net.Write(LogLevel.Debug, $"searching in reports loop:  item.OldPageName: {item.OldPageName}, c.Name: {c.Name}");
                        // Prefixes are removed before comparing; for example, "Report: Sales"
                        // matches a page named "Sales". Replace removes every occurrence of the
                        // prefix, not only the leading one.
                        if (item.OldPageName.StartsWith("Report: Report:") && c.Name.Equals(item.OldPageName.Replace("Report: Report: ", "")))
                        {
                            item.OldPageName = c.Name;
                            item.OldPageId = c.Id;
                            item.OldPage = c;
                            break;
                        }
                        if (item.OldPageName.StartsWith("Report: ") && c.Name.Equals(item.OldPageName.Replace("Report: ", "")))
                        {
                            item.OldPageName = c.Name;
                            item.OldPageId = c.Id;
                            item.OldPage = c;
                            break;
                        }
                    }
                }
            }
            else
            {
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368")}");
                Is_BusyModel.SetBusyIndicator(false);
            }
            OnPropertyChanged(() => ReportsCollection);
            return SaveReportsCollection(ReportsCollection.Where(r => r.IsSelected).ToList());
        }

        /// <summary>
        /// Saves RunHistory and UpgradeRunModel collection
        /// </summary>
        private void SaveOrUpdateTcRuns()
        {
            // Builds one run model with status Running for each enabled pair. When the settings
            // load format is FULL, the pair's run format is set to FULL first. Each pair is reset
            // to EMPTY, marked dirty and has its audit record saved, and then all runs are
            // scheduled together.
            var collection = new UpgradeRunModelCollection();
            var runFormat = this.Settings.LoadFormat;
            // Enum.GetName gives the member's name as text, here "Running".
            var schedStatus = Enum.GetName(typeof(SchedulerStatus), SchedulerStatus.Running);
            foreach (var item in ReportsCollection.ToList())
            {
                if (item.Enabled == false)
                {
                    continue;
                }

                if (runFormat == "FULL")
                {
                    item.RunFormat = runFormat;
                }

                collection.Add(item.ConvertToRunModel(schedStatus));
                item.IsDirty = true;
                item.Status = EStatus.EMPTY;

                SaveUpgradeAuditModel(item);
            }

            IsRunEnable = false;
            ScheduleUpgradeRuns(collection, true);
        }

        void BimapToolActionPerformedEvent(int actionId)
        {
            Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "[testplan menu] BimapToolActionPerformedEvent");

            // The using declaration disposes the data manager when the method returns.
            using var objectBrowserDataManager = new BIObjectBrowserDataManager(BIConnectionOne, TestPlan);
        }

        /// <summary>
        /// Loads the first connection's upgrade reports with its own query, then saves a copy of
        /// the plan's report pairs. With no plan, only the alert is shown and nothing is saved.
        /// </summary>
        async void AddUpgradeImportReports()
        {
            if (TestPlan != null)
            {
                BIConnectionOne.GetReports(BIConnectionOne.GetUpgReportsQry());
            }

            else
            {
                Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368"),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368")}");
                Is_BusyModel.SetBusyIndicator(false);
            }
            OnPropertyChanged(() => ReportsCollection);
            if (TestPlan != null)
                await SaveReportsCollection(new List<UpgradeCompareModel>(TestPlan.ReportsCollection));

        }
}
}
