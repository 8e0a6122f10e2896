/*
 * Code-behind for a run-settings dialog hosted inside a RadWindow. Its handlers take the
 * BIReportViewModel from DataContext and work on the Run_Settings rows of its
 * ReportModel_Selected. The OK button first requires a mapped column. With primary columns and
 * benchmark bytes present, it reads the benchmark bytes into a DataTable capped by the
 * MaxRowsCount setting and groups it by the primary columns with a Count aggregate; a true result
 * raises an alert and keeps the dialog open. The row checkbox repeats that grouping check, and the
 * two select-all boxes set Is_Primary or Is_Mapped on every row. Exceptions are logged, not
 * rethrown.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for RunSettingView.xaml
    /// </summary>
    public partial class RunSettingView : UserControl
    {
        #region Constructors(s)

        /// <summary>
        /// Public Constructor.
        /// </summary>
        public RunSettingView()
        {
            InitializeComponent();
        }

        #endregion Constructors(s)

        #region Public\Protected Events

        /// <summary>
        /// The event that is raised when one of the members of the class is updated.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion Public\Protected Events

        #region Public\Protected Events Definitions

        /// <summary>
        /// Handler for the <see cref="PropertyChanged"/> event of this class.
        /// </summary>
        /// <param name="propertyName">Name of the property that changed.</param>
        /// This event is raised when a Property is changed/updated.
        private void OnPropertyChanged(string propertyName)
        {

            // The null check avoids a NullReferenceException when nothing has subscribed to
            // PropertyChanged.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Public\Protected Events Definitions

        #region Private Event Handlers
        /// <summary>
        /// Handler for ok button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Any exception is logged by the outer catch and leaves the dialog open, because Close
            // is never reached.
            try
            {
                BIReportViewModel biReportViewModel = null;
                // A DataContext of another type makes this cast throw, and a null DataContext
                // makes the next line throw; both are caught below.
                biReportViewModel = (BIReportViewModel)this.DataContext;

                ReportModel reportModel = biReportViewModel.ReportModel_Selected;

                // At least one mapped column is required. If no row has Is_Mapped set, the count
                // is 0, the 0xBIV1070 alert shows and the dialog stays open.
                var mappedColumns = reportModel.Run_Settings.Where(r => r.Is_Mapped).Select(r => r.Column_Name).ToList();
                if (mappedColumns.Count <= 0)
                {
                    // Alerts go through the application dispatcher and are owned by the main
                    // window, so they can be raised from this handler regardless of calling
                    // thread.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        DialogParameters dialogParameters = new DialogParameters()
                        {
                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1070").ToString() },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow as ContentControl
                        };

                        Telerik.Windows.Controls.RadWindow.Alert(dialogParameters);
                    });
                }
                else
                {
                    // Primary columns take precedence: the Var_Percentage check below only applies
                    // when no row is marked primary.
                    var primaryColumns = reportModel.Run_Settings.Where(r => r.Is_Primary).Select(r => r.Column_Name).ToList();

                    // Columns with a positive Var_Percentage, for example 5, are collected here,
                    // but they only block closing when there are no primary columns.
                    var benchcol = reportModel.Run_Settings.Where(r => r.Var_Percentage > 0).Select(r => r.Column_Name).ToList();

                    if (primaryColumns.Count > 0)
                    {
                        // This is a single Count aggregate on the first primary column, written to
                        // an output column named Count. For example, with primaries A and B the
                        // grouping uses both columns and counts A.
                        IList<DataTableAggregateFunction > lstAggregate = new List<DataTableAggregateFunction >();
                        lstAggregate.Add (new DataTableAggregateFunction()
                        {
                            enmFunction = AggregateFunction.Count,
                            ColumnName = primaryColumns[0],
                            OutPutColumnName = "Count"
                        });
                        DataTableGroupByHelper dataTableGroupBy = new DataTableGroupByHelper();

                        // Without benchmark bytes the grouping check is skipped and the dialog
                        // closes directly.
                        if (reportModel.BenchmarkData !=null &&
                           reportModel.BenchmarkData.Length > 0)
                        {
                            // A failure while reading or grouping is logged here. The dialog then
                            // neither closes nor shows an alert.
                            try
                            {                               
                                int maxRowsCount;
                                // The TryParse result is ignored, so a non-numeric MaxRowsCount
                                // setting leaves maxRowsCount at 0, and that 0 is passed on as the
                                // row cap.
                                Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);
                                var benchData = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(reportModel.BenchmarkData, maxRowsCount);                                

                                // A true result from the helper shows the 0xBIV346 alert and keeps
                                // the dialog open. A false result closes it.
                                bool result = dataTableGroupBy.GetGroupedBy(benchData, primaryColumns, lstAggregate);

                                if (result)
                                {
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        DialogParameters dialogParameters = new DialogParameters()
                                        {
                                            Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV346").ToString() },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow as ContentControl
                                        };

                                        Telerik.Windows.Controls.RadWindow.Alert(dialogParameters);
                                    });

                                }
                                else
                                {
                                    Close();
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);

                            }
                        }
                        else
                        {
                            Close();
                        }
                    }
                    else if(benchcol.Count>0)
                    {
                        // This branch is reached with no primary columns and at least one positive
                        // Var_Percentage. The 0xBIV431 alert is shown and the dialog is not
                        // closed.
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            DialogParameters dialogParameters = new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV431").ToString() },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow as ContentControl
                            };

                            Telerik.Windows.Controls.RadWindow.Alert(dialogParameters);
                        });
                    }
                    else
                    {                        
                        // With mapped columns, no primaries and no variance columns there is
                        // nothing left to check, so the dialog closes.
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// This walks up the visual tree to the hosting RadWindow. If the view is not inside one,
        /// the method does nothing. The owner is reset to the main window just before closing.
        /// </summary>
        private void Close()
        {
            Telerik.Windows.Controls.RadWindow radWindow = this.ParentOfType<Telerik.Windows.Controls.RadWindow>();
            if (radWindow != null)
            {
                radWindow.Owner = Application.Current.MainWindow as System.Windows.Controls.ContentControl;
                radWindow.Close();
            }
        }

        #endregion Private Event Handlers

        /// <summary>
        /// This runs the same benchmark grouping check as the OK button, so the 0xBIV346 alert can
        /// appear as soon as a row is checked. It never closes the dialog and does not look at
        /// mapped columns.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BIReportViewModel biReportViewModel = null;
                biReportViewModel = (BIReportViewModel)this.DataContext;

                ReportModel reportModel = biReportViewModel.ReportModel_Selected;

                // If no row is primary yet, nothing happens. Checking the first primary row
                // therefore groups the benchmark by that one column.
                var primaryColumns = reportModel.Run_Settings.Where(r => r.Is_Primary).Select(r => r.Column_Name).ToList();

                if (primaryColumns.Count > 0)
                {
                    IList<DataTableAggregateFunction > lstAggregate = new List<DataTableAggregateFunction>();
                    lstAggregate.Add (new DataTableAggregateFunction()
                    {
                        enmFunction = AggregateFunction.Count,
                        ColumnName = primaryColumns[0],
                        OutPutColumnName = "Count"
                    });

                    DataTableGroupByHelper dataTableGroupBy = new DataTableGroupByHelper();

                    if (reportModel.BenchmarkData != null &&
                       reportModel.BenchmarkData.Length > 0)
                    {
                        int maxRowsCount;
                        // As in the OK handler, an unparsable setting leaves the cap at 0. Here a
                        // read failure is only caught by the outer handler.
                        Int32.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRowsCount);

                        var benchData = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(reportModel.BenchmarkData, maxRowsCount);

                        bool result = dataTableGroupBy.GetGroupedBy(benchData, primaryColumns, lstAggregate);

                        if (result)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                DialogParameters dialogParameters = new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV346").ToString() },
                                    Header = "Alert",
                                    Owner = Application.Current.MainWindow as ContentControl
                                };

                                Telerik.Windows.Controls.RadWindow.Alert(dialogParameters);
                            });

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Every row's Is_Primary is set to match the header checkbox. A null ReportModel_Selected,
        /// or a null IsChecked on a three-state box, throws and is logged.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BIReportViewModel biReportViewModel = (BIReportViewModel)this.DataContext;
                if(biReportViewModel !=null)
                {
                    ReportModel reportModel = biReportViewModel.ReportModel_Selected;
                    // Reading IsChecked.Value throws when IsChecked is null, and that exception is
                    // caught below.
                    if (((CheckBox)sender).IsChecked.Value)
                    {
                        foreach(var runSetting in reportModel.Run_Settings)
                        {
                            runSetting.Is_Primary = true;
                        }
                    }
                    else
                    {
                        foreach (var runSetting in reportModel.Run_Settings)
                        {
                            runSetting.Is_Primary = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// This mirrors the handler above for Is_Mapped. Unchecking clears every mapping, which
        /// makes the OK button show the 0xBIV1070 alert until a row is mapped again.
        /// </summary>
        private void chkSelectAllr_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BIReportViewModel biReportViewModel = (BIReportViewModel)this.DataContext;
                if (biReportViewModel != null)
                {
                    ReportModel reportModel = biReportViewModel.ReportModel_Selected;
                    if (((CheckBox)sender).IsChecked.Value)
                    {
                        foreach (var runSetting in reportModel.Run_Settings)
                        {
                            runSetting.Is_Mapped = true;
                        }
                    }
                    else
                    {
                        foreach (var runSetting in reportModel.Run_Settings)
                        {
                            runSetting.Is_Mapped = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
