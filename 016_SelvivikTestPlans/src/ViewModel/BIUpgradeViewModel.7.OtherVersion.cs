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
        /// Handles a drop onto a comparison checkbox. It is async void because it is a UI event
        /// handler, so an exception thrown after the await is not returned to any caller.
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
                ComparisionType_UI comparisonType = chkName.Entity as ComparisionType_UI;

                // Only folder drops add items. Any other kind of drop still falls through to the
                // save below and writes the collection back unchanged.
                if (dam is DragDropFolder)
                {
                    var selectedNodes = (dam as DragDropFolder).SelectedItems;

                    if (comparisonType != null)
                    {
                        // With a comparison type, items are added only when the drop target is a
                        // report already in the collection. Without one, they are added to the
                        // target as it is.
                        if (ReportsCollection.Any(c => c.Equals(uc)))
                        {
                            // A report still on the "Deployment" comparison takes the dropped
                            // type. A report with any other type keeps it and only gains the
                            // dropped items.
                            if (uc.ComparisonType_UI.Name.Equals("Deployment"))
                                uc.ComparisonType_UI = comparisonType;

                            AddItems(selectedNodes, uc, true);
                        }
                    }
                    else
                        AddItems(selectedNodes, uc, true);
                }
                // The whole collection is saved after every drop onto an element, including drops
                // that changed nothing.
                await SaveReportsCollection(ReportsCollection.ToList());

            }
        }

        /// <summary>
        /// Builds a three-slice pie in the fixed order Passed, Warning, Failed. For example (5, 1,
        /// 2) gives slices of 5, 1 and 2 under those labels.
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
        /// Applies the checked choice to every report by setting the report property whose type
        /// matches the choice entity's type.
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
                    // Iterates over a snapshot so that change notifications raised inside the loop
                    // cannot invalidate the enumeration.
                    foreach (var item in ReportsCollection.ToList())
                    {
                        SelectCheckBox(chkName, item);
                        OnPropertyChanged(() => TestPlan);
                        OnPropertyChanged(() => ReportsCollection);
                    }
                }
                else
                {
                    // When no reports exist yet, it subscribes to settings changes so that a later
                    // change reloads the data. Each call adds another handler, so repeated clicks
                    // here can make one change trigger several reloads.
                    Settings.PropertyChanged += Settings_PropertyChanged;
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

        private void OnOpenClicked(object obj)
        {
            var parameter = obj as TestPlanViewEventParams;
            if (parameter != null)
            {
                // If the clicked element's context is not an UpgradeCompareModel, RunReport
                // receives null and throws.
                var ukviewModel = parameter.Source.DataContext as UpgradeCompareModel;

                RunReport(ukviewModel);
                // Both connection statuses are cleared before the BI application is launched, so
                // results from an earlier run do not remain shown.
                BIConnectionOne.LaunchBIApplication();
            }
        }

        /// <summary>
        /// Re-imports audit log data without reloading the report collection, then clears the busy
        /// indicator.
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
        /// Pairs enabled reports, in collection order, with enabled audit rows ordered by AUDIT_ID,
        /// and links the new page for each. The two sequences must line up one to one. More enabled
        /// reports than rows throws on dt.Rows[ind].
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
        /// Finds the first public property whose type name equals the entity's runtime type name
        /// and assigns the entity to it. If no property matches, prop is null and SetValue throws.
        /// </summary>
        private void SelectCheckBox(ChoiceItem chkName, UpgradeCompareModel item)
        {
            Type type = item.GetType();

            PropertyInfo[] properties = type.GetProperties();

            PropertyInfo? prop = properties.ToList().Find(p => p.PropertyType.ToString().Equals(chkName.Entity.GetType().ToString()));
            prop.SetValue(item, chkName.Entity);

        }

        /// <summary>
        /// Resets only the per-connection statuses. The overall Status is left untouched.
        /// </summary>
        private static void RunReport(UpgradeCompareModel ukviewModel)
        {
            ukviewModel.ConnectionOneStatus = EStatus.EMPTY;
            ukviewModel.ConnectionTwoStatus = EStatus.EMPTY;
        }
}
}
