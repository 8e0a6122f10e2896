/*
 * A dialog where the user edits a Power BI test case's run settings, one row per column. It shows
 * copies of the selected report's settings in a grid, so edits stay apart from the stored list
 * until OK is pressed. On OK, the edited rows are checked against rules. If they pass, they are
 * written back to the test case, its ancestors are marked unsaved, the reports collection is saved
 * and the hosting RadWindow closes. Two header check boxes set the primary-key flag or the mapped
 * flag on every row at once.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.TestPlans.PowerBIRTP.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.Entities;
using Selvivik.Data.Helper;
using Selvivik.CommonControls.Model.PowerBI;

namespace Selvivik.TestPlans.PowerBIRTP.Views
{
    /// <summary>
    /// Interaction logic for RunSettingView.xaml
    /// </summary>
    public partial class RunSettingView : UserControl
    {
        private PowerBIReportPageViewModel powerBIReportPageViewModel;

        /// <summary>
        /// Only loads the XAML; with no view model given, DataContext and the grid's ItemsSource
        /// stay unset.
        /// </summary>
        public RunSettingView()
        {
            try
            {
                InitializeComponent();
              
             }
            catch(Exception ex)
            {

            }

        }
        /// <summary>
        /// The view model becomes the DataContext, and the OK and select-all handlers read it back
        /// from there.
        /// </summary>
        public RunSettingView(PowerBIReportPageViewModel powerBIReportPageViewModel)
        {
            try
            {

                InitializeComponent();
             this.DataContext = powerBIReportPageViewModel;
                PowerBIReportPageViewModel objModelData = null;
                objModelData = this.DataContext as PowerBIReportPageViewModel;
                // A fresh collection replaces any earlier edit buffer, so reopening the dialog
                // starts again from the selected report's settings.
                objModelData.PBITCModel_Run_Settings = new RunSettingsCollection();
                // Each setting is cloned, so ticking boxes in the grid changes only these copies
                // until OK assigns the collection to PBITCModel. A null view model or a null
                // ReportModel_Selected throws here, the exception is caught below, and the grid is
                // left without items.
                foreach (var r in objModelData.ReportModel_Selected.Run_Settings)
                {
                    RunSettings r1 = r.Clone();
                    objModelData.PBITCModel_Run_Settings.Add(r1);
                }
                grid_settings.ItemsSource = objModelData.PBITCModel_Run_Settings;

            }
            catch(Exception ex)
            {

            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                // The handler is copied to a local before it is called, so a subscriber removed
                // between the check and the call cannot leave a null to invoke.
                PropertyChangedEventHandler changed = PropertyChanged;
                if (changed != null)
                {
                    changed(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PowerBIReportPageViewModel objModelData = null;

                objModelData = this.DataContext as PowerBIReportPageViewModel;
                PBITestCaseBase objPBITCModel = objModelData.PBITCModel;
                // At least one column must be mapped. With no row marked Is_Mapped, an alert is
                // shown and nothing is saved.
                IList<string> primaryKeylist = objModelData.PBITCModel_Run_Settings.Where(r =>  r.Is_Mapped).Select(r => r.Column_Name).ToList();
                if (primaryKeylist.Count <= 0)
                {
                    Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        // The alert text comes from the shared error-message collection, looked up
                        // by its code.
                        Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                        {
                            Content = new TextBlock()
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV1070").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                        });
                    });
                    return;
                }

                // The primary-key and percentage lists choose the branch. Primary keys come first,
                // so the percentage rule is checked only when no column is a primary key.
                IList<string> primkeylist = objModelData.PBITCModel_Run_Settings.Where(r => r.Is_Primary).Select(r => r.Column_Name).ToList();
                IList<string> percentagelist = objModelData.PBITCModel_Run_Settings.Where(r => r.Var_Percentage > 0).Select(r => r.Column_Name).ToList();
                if (primkeylist.Count > 0)
                {
                    IList<DataTableAggregateFunction> selectAggregations = new List<DataTableAggregateFunction>();
                    // A single Count aggregation over the first primary-key column, written to an
                    // output column named "Count", is what the group-by helper needs in order to
                    // group rows by the key columns.
                    selectAggregations.Add(new DataTableAggregateFunction { enmFunction = AggregateFunction.Count, ColumnName = primkeylist[0], OutPutColumnName = "Count" });
                    DataTableGroupByHelper objGroupByHelper = new DataTableGroupByHelper();
                    // Key uniqueness can only be checked against benchmark data. With none
                    // present, the settings are committed at once in the else branch below.
                    if(objPBITCModel.BenchmarkData!=null && objPBITCModel.BenchmarkData.Length>0)
                    {
                        try
                        {
                            int maxRows = 0;
                            // MaxRowsCount is read from configuration. If it cannot be parsed,
                            // maxRows stays 0 and is passed on as is.
                            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxRows);                           
                            DataTable benchmarkorigdt = ByteDataHelper.ReadToDataTable(objPBITCModel.BenchmarkData, maxRows, true, false, ".csv");
                            // The benchmark CSV is grouped by every primary-key column. A true
                            // result is taken to mean the key is duplicated, for example two rows
                            // that share the same pair of values in Region and Date when both are
                            // keys.
                            bool Is_Duplicate = objGroupByHelper.GetGroupedBy(benchmarkorigdt, primkeylist, selectAggregations);
                            if (Is_Duplicate)
                            {
                                // On a duplicate key the alert is shown, nothing is assigned or
                                // saved, and the dialog stays open so the keys can be changed.
                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                                    {
                                        Content = new TextBlock()
                                        {
                                            MaxWidth = 350,
                                            TextWrapping = TextWrapping.Wrap,
                                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV346").ToString()
                                        },
                                        Header = "Alert",
                                        Owner = Application.Current.MainWindow,
                                    });
                                });

                            }
                            else
                            {
                                // Commit order: assign the edited copies, mark the test case
                                // unsaved, flag its grandparent as settings-changed, mark the
                                // grandparent and great-grandparent unsaved, persist, then close.
                                // The casts assume the test case is a PBIVisual; any other type
                                // throws here, and the exception is logged.
                                objModelData.PBITCModel.Run_Settings = objModelData.PBITCModel_Run_Settings;
                                objModelData.PBITCModel.IsSaved = false;
                               (objPBITCModel as PBIVisual).Parent.Parent.Is_Settings_Changed = true;
                               (objPBITCModel as PBIVisual).Parent.Parent.IsSaved = false;
                                (objPBITCModel as PBIVisual).Parent.Parent.Parent.IsSaved = false;

                                objModelData.SaveReportsCollection();
                                Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while reading or grouping the benchmark data is only
                            // logged, and the settings are neither saved nor is the window closed.
                            Logger4Net.WriteException(ex);
                        }
                    }
                    else
                    {
                        objModelData.PBITCModel.Run_Settings = objModelData.PBITCModel_Run_Settings;
                        objModelData.PBITCModel.IsSaved = false;
                        (objPBITCModel as PBIVisual).Parent.Parent.Is_Settings_Changed = true;
                        (objPBITCModel as PBIVisual).Parent.Parent.IsSaved = false;
                        (objPBITCModel as PBIVisual).Parent.Parent.Parent.IsSaved = false;

                        objModelData.SaveReportsCollection();
                        Close();
                    }
                }
                else if (percentagelist.Count > 0)
                {
                    // With percentages but no primary key, the count checked is that of the test
                    // case's stored Run_Settings, not of the edited copy. One stored setting lets
                    // the save go ahead; three stored settings raise the alert instead.
                    if (objPBITCModel.Run_Settings.Count==1)
                    {
                        objModelData.PBITCModel.Run_Settings = objModelData.PBITCModel_Run_Settings;
                        objModelData.PBITCModel.IsSaved = false;
                        (objPBITCModel as PBIVisual).Parent.Parent.Is_Settings_Changed = true;
                        (objPBITCModel as PBIVisual).Parent.Parent.IsSaved = false;
                        (objPBITCModel as PBIVisual).Parent.Parent.Parent.IsSaved = false;
                       
                        // After this save, Close is not called, so the window stays open.
                        objModelData.SaveReportsCollection();
                    }
                    else
                    {
                        Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                            {
                                Content = new TextBlock()
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV431").ToString()
                                },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow,
                            });
                        });
                    }
                }
                else
                {
                    // With neither primary keys nor percentages there is nothing further to check,
                    // so the edits are committed directly.
                    objModelData.PBITCModel.Run_Settings = objModelData.PBITCModel_Run_Settings;
                    objModelData.PBITCModel.IsSaved = false;
                    (objPBITCModel as PBIVisual).Parent.Parent.Is_Settings_Changed = true;
                    (objPBITCModel as PBIVisual).Parent.Parent.IsSaved = false;
                    (objPBITCModel as PBIVisual).Parent.Parent.Parent.IsSaved = false;
                    objModelData.SaveReportsCollection();
                    Close();
                }
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }
        private void Close()
        {
            // The enclosing RadWindow is found by walking up from this control. If the view is not
            // hosted in one, nothing happens.
            var ownerWindow = Telerik.Windows.Controls.ParentOfTypeExtensions.ParentOfType<Telerik.Windows.Controls.RadWindow>(this);
            if (ownerWindow != null)
            {
                // The owner is set to the main window just before the window closes.
                ownerWindow.Owner = Application.Current.MainWindow;
                ownerWindow.Close();
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Both states of the primary-key header box run through here, and IsChecked sets or clears
        /// Is_Primary on every edited row.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                PowerBIReportPageViewModel objModelData = this.DataContext as PowerBIReportPageViewModel;
                if (objModelData != null)
                {
                    // A three-state box whose IsChecked is null, or a sender that is not a
                    // CheckBox, throws here, and the exception is logged by the catch below.
                    if ((sender as CheckBox).IsChecked.Value)
                    {
                        foreach (var run_setting in objModelData.PBITCModel_Run_Settings)
                        {
                            run_setting.Is_Primary = true;
                        }

                    }
                    else
                    {
                        foreach (var run_setting in objModelData.PBITCModel_Run_Settings)
                        {
                            run_setting.Is_Primary = false;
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
        /// Both Checked and Unchecked of the Data Matching header box call this. IsChecked decides
        /// whether every entry of PBITCModel_Run_Settings is mapped or unmapped.
        /// </summary>
        private void chkSelectAllr_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                PowerBIReportPageViewModel objModelData = this.DataContext as PowerBIReportPageViewModel;
                if (objModelData != null)
                {
                    // As with the primary-key box, a null IsChecked throws here and the exception
                    // is only logged.
                    if ((sender as CheckBox).IsChecked.Value)
                    {
                        foreach (var run_setting in objModelData.PBITCModel_Run_Settings)
                        {
                            // Only the edited copies change, so mapping every row still has to
                            // pass the OK checks before anything is stored.
                            run_setting.Is_Mapped = true;
                        }

                    }
                    else
                    {
                        foreach (var run_setting in objModelData.PBITCModel_Run_Settings)
                        {
                            run_setting.Is_Mapped = false;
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
