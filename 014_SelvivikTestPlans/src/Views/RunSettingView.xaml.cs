/*
 * Provides the code-behind for a column-settings dialog that edits the column mapping of the
 * catalog view selected in a BICrossEnvironmentViewModel DataContext. A select-all check box sets
 * Is_Mapped on every column setting of that view to the box's state. The OK button saves the
 * view's column selection for the current connection and test plan through DBHelper, with a busy
 * indicator shown while the save runs. Exceptions in the handlers are logged rather than rethrown.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Entities;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.ViewModel;
using System;
using System.ComponentModel;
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
        #region Constructors
        public RunSettingView()
        {
            InitializeComponent();
        }
        #endregion Constructors

        #region Property Changed
        /// <summary>
        /// Event that is fired when the any property value changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Safe way to execute PropertyChanged event
        /// </summary>
        /// <param name="propertyName">property's name.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // Raises the event only when at least one handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion Property Changed

        #region Private Methods
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            BICrossEnvironmentViewModel bIBenchMarkViewModel = null;
            bIBenchMarkViewModel = (BICrossEnvironmentViewModel)this.DataContext;
          
            try
            {
                // The busy indicator is cleared in the finally block, so it is turned off even
                // when the save throws. The exception is logged.
                bIBenchMarkViewModel.Is_BusyModel.SetBusyIndicator(true, "Saving...");
                
                Catalog_View catalog_View = bIBenchMarkViewModel.Catalog_Selected_View;

                DBHelper.SaveorUpdateColumnSelection(bIBenchMarkViewModel.BIConnectionOne, bIBenchMarkViewModel.TestPlan, catalog_View);
             

            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {

                bIBenchMarkViewModel.Is_BusyModel.SetBusyIndicator(false);
               
            }
        }
        private void Close()
        {
            // Walks up the visual tree to the hosting RadWindow. If the view is not inside one,
            // nothing happens.
            RadWindow win = this.ParentOfType<RadWindow>();
            if (win != null)
            {
                win.Owner = Application.Current.MainWindow;
                win.Close();
            }
        }
        #endregion Private Methods

        #region Events
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;
                if (viewModel != null)
                {
                    var selectedView = viewModel.Catalog_Selected_View;
                    // IsChecked.Value throws when the box is in the indeterminate state, and that
                    // exception is logged.
                    var ischkChecked = ((CheckBox)sender).IsChecked.Value;
                }
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            
        }
        private void chkSelectAllr_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                BICrossEnvironmentViewModel viewModel = (BICrossEnvironmentViewModel)this.DataContext;
                if (viewModel != null)
                {
                    Catalog_View selectedView = viewModel.Catalog_Selected_View;
                    
                    // The same state is copied to every column's Is_Mapped: checked maps all
                    // columns and unchecked unmaps all of them. An indeterminate box makes
                    // IsChecked.Value throw, which is logged.
                    var ischkChecked = ((CheckBox)sender).IsChecked.Value;
                    if (ischkChecked)
                    {
                        foreach (RunSettings column in selectedView.View_Column_Settings)
                        {
                                column.Is_Mapped = true;
                            
                        }
                        
                    }
                    else
                    {
                        foreach (RunSettings column in selectedView.View_Column_Settings)
                        {
                                column.Is_Mapped = false;
                           
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        #endregion Events
    }
}
