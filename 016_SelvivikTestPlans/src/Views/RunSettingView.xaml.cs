/*
 * Code-behind for a run-settings dialog hosted in a RadWindow, working on the run model selected
 * in the BIUpgradeViewModel held in DataContext. The OK handler validates the Run_Settings rows in
 * a fixed order: at least one mapped column, then a grouping check over the pre-run CSV data when
 * primary columns exist, otherwise a rejection of percentage values. Two select-all handlers set
 * Is_Mapped or Is_Primary on every row, and the per-row checkbox handler runs the same grouping
 * check early. Every handler catches its own exceptions and logs them, so a failure leaves the
 * dialog open instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;
using Selvivik.TestPlans.ViewModel;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Upgrade;


namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// RunSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class RunSettingView : UserControl
    {
        public RunSettingView()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached, so calling it with no
        /// subscribers does nothing.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Closes the dialog only once validation passes; each alert branch returns early, so the
        /// user stays in the dialog to correct the settings.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BIUpgradeViewModel objBIUpgradeViewModel = null;
                // A DataContext of any other type throws InvalidCastException here, which the
                // catch below logs.
                objBIUpgradeViewModel = (BIUpgradeViewModel)this.DataContext;
                // With no model selected there is nothing to validate, so the window closes
                // straight away.
                if (objBIUpgradeViewModel.ReportModel_Selected.Model == null)
                {
                    RadWindow window = this.ParentOfType<RadWindow>();
                    if (window != null)
                    {
                        // The owner is reassigned to the main window just before closing, the same
                        // way Close does below.
                        window.Owner = Application.Current.MainWindow;
                        window.Close();
                    }
                    return;
                }
                UpgradeRunModel objRunModel = objBIUpgradeViewModel.ReportModel_Selected;
                IList<string> mappedColumns = objRunModel.Model.Run_Settings.Where(
                                r => r.Is_Mapped == true).Select(r => r.Column_Name).ToList();
                // At least one mapped column is required before any other check runs.
                if (mappedColumns.Count <= 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1070"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    return;
                }
                IList<string> filterColumns = objRunModel.Model.Run_Settings.Where(
                                        r => r.Is_Primary == true).Select(r => r.Column_Name).ToList();

                // A row counts as a percentage column when Var_Percentage is above zero.
                IList<string> percentageColumns = objRunModel.Model.Run_Settings.Where(
                                        r => r.Var_Percentage > 0).Select(r => r.Column_Name).ToList();

                // Primary columns take precedence. For example, with one primary column and two
                // percentage columns, only the grouping check runs and the percentage alert is
                // never reached. The percentage alert fires only when no primary column exists.
                if (filterColumns.Count > 0)
                {
                    // One Count aggregate on the first primary column, written to an output column
                    // named "Count", is passed to the grouping helper with all primary columns as
                    // the grouping keys.
                    IList<DataTableAggregateFunction> lstDataTableAggregateFunction = new List<DataTableAggregateFunction>();
                    lstDataTableAggregateFunction.Add(new DataTableAggregateFunction()
                    {
                        enmFunction = AggregateFunction.Count,
                        ColumnName = filterColumns[0],
                        OutPutColumnName = "Count"
                    });
                    DataTableGroupByHelper objDataTableGroupByHelper = new DataTableGroupByHelper();
                    // Without pre-run data the grouping check cannot run, so the dialog closes
                    // without setting IsDirty.
                    if ((objRunModel.PreRunModel.Data != null) && (objRunModel.PreRunModel.Data.Length > 0))
                    {
                        int maxRowCount = 0;
                        // If the MaxRowsCount setting fails to parse, TryParse leaves maxRowCount
                        // at 0.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowCount);
                        DataTable tmpDataTable = ByteDataHelper.ReadToDataTable(objRunModel.PreRunModel.Data, maxRowCount, true, false, ".csv");
                        // A true result from the grouping helper blocks the close and shows the
                        // alert.
                        bool boolalert = objDataTableGroupByHelper.GetGroupedBy(tmpDataTable, filterColumns, lstDataTableAggregateFunction);
                        if (boolalert)
                        {
                            ApplicationDispatcher.Instance.Dispatch(delegate
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV346"),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                            });
                            return;
                        }
                        else
                        {
                            // IsDirty is set only on this path, after the grouping check passes on
                            // real data; the other successful closes leave it unchanged.
                            objRunModel.Model.IsDirty = true;
                            this.Close();
                        }
                    }
                    else
                    {
                        this.Close();
                        return;
                    }
                }
                else if (percentageColumns.Count > 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(delegate
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV431"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    return;
                }
                else
                {
                    this.Close();
                }
            }
            catch (System.Exception ex)
            {
                // The exception is only logged, so the dialog stays open.
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Closes the hosting RadWindow if there is one; when the view is not inside a RadWindow,
        /// nothing happens.
        /// </summary>
        private void Close()
        {
            RadWindow window = this.ParentOfType<RadWindow>();
            if (window != null)
            {
                window.Owner = Application.Current.MainWindow;
                window.Close();
            }
        }

        /// <summary>
        /// Runs the same grouping check as the OK handler when a row checkbox is checked, but it
        /// only warns: it neither closes the dialog nor sets IsDirty. It is skipped while the view
        /// model reports busy or no model is selected.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BIUpgradeViewModel objBIUpgradeViewModel = null;
                objBIUpgradeViewModel = (BIUpgradeViewModel)this.DataContext;
                if (objBIUpgradeViewModel.ReportModel_Selected.Model != null && !objBIUpgradeViewModel.Is_BusyModel.IsBusy)
                {
                    UpgradeRunModel objRunModel = objBIUpgradeViewModel.ReportModel_Selected;
                    IList<string> filterColumns = objRunModel.Model.Run_Settings.Where(
                                        r => r.Is_Primary == true).Select(r => r.Column_Name).ToList();
                    if (filterColumns.Count > 0)
                    {
                        IList<DataTableAggregateFunction> lstDataTableAggregateFunction = new List<DataTableAggregateFunction>();
                        lstDataTableAggregateFunction.Add(new DataTableAggregateFunction()
                        {
                            enmFunction = AggregateFunction.Count,
                            ColumnName = filterColumns[0],
                            OutPutColumnName = "Count"
                        });
                        DataTableGroupByHelper objDataTableGroupByHelper = new DataTableGroupByHelper();
                        if ((objRunModel.PreRunModel.Data != null) && (objRunModel.PreRunModel.Data.Length > 0))
                        {
                            int maxRowCount = 0;
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowCount);
                            DataTable tmpDataTable = ByteDataHelper.ReadToDataTable(objRunModel.PreRunModel.Data, maxRowCount, true, false, ".csv");

                            bool boolalert = objDataTableGroupByHelper.GetGroupedBy(tmpDataTable, filterColumns, lstDataTableAggregateFunction);
                            if (boolalert)
                            {
                                // This alert is shown directly, whereas the OK handler shows its
                                // alerts through ApplicationDispatcher.
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV346"),
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow
                                });
                            }
                        }

                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Sets Is_Mapped on every Run_Settings row to match the sender's check state. It requires
        /// a non-null view model, but unlike the other handlers it does not check the busy flag.
        /// </summary>
        private void chkSelectAllr_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BIUpgradeViewModel objBIUpgradeViewModel = (BIUpgradeViewModel)this.DataContext;
                if (objBIUpgradeViewModel != null)
                {
                    UpgradeRunModel objRunModel = objBIUpgradeViewModel.ReportModel_Selected;
                    // IsChecked.Value throws when the checkbox is in the indeterminate state; the
                    // catch below logs that.
                    if (((CheckBox)sender).IsChecked.Value == true)
                    {
                        foreach (RunSettings reportSettings in objRunModel.Model.Run_Settings)
                        {
                            reportSettings.Is_Mapped = true;
                        }
                    }
                    else
                    {
                        foreach (RunSettings reportSettings in objRunModel.Model.Run_Settings)
                        {
                            reportSettings.Is_Mapped = false;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Sets Is_Primary on every row to match the sender's check state, but only when a model is
        /// selected and the view model is not busy.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BIUpgradeViewModel objBIUpgradeViewModel = (BIUpgradeViewModel)this.DataContext;
                if (objBIUpgradeViewModel.ReportModel_Selected.Model != null && !objBIUpgradeViewModel.Is_BusyModel.IsBusy)
                {
                    UpgradeRunModel objRunModel = objBIUpgradeViewModel.ReportModel_Selected;
                    if (((CheckBox)sender).IsChecked.Value == true)
                    {
                        foreach (RunSettings reportSettings in objRunModel.Model.Run_Settings)
                        {
                            reportSettings.Is_Primary = true;
                        }
                    }
                    else
                    {
                        foreach (RunSettings reportSettings in objRunModel.Model.Run_Settings)
                        {
                            reportSettings.Is_Primary = false;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
