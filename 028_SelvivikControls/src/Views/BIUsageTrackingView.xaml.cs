/*
 * Builds the usage-tracking panel and keeps the database connection settings in
 * BIConnection.AdvancedDetails_DBConnection in step with the controls. The SID and server
 * checkboxes drive the SID_IsSelected and Service_IsSelected flags. The database list writes
 * SchemaName for Oracle connections. Each handler works only when DataContext is a
 * BIConnectionViewModel_New and otherwise returns without changing anything.
 */
using System.Windows;
using System.Windows.Controls;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for BIUsageTrackingView.xaml
    /// </summary>
    public partial class BIUsageTrackingView : UserControl
    {
        public BIUsageTrackingView()
        {
            this.InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.Event_DataContextChanged);
            
        }

        private void TableauCredentials_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is BIConnectionViewModel_New))
            {
                return;
            }
            else
            {
                BIConnectionViewModel_New _viewModel = (BIConnectionViewModel_New)this.DataContext;
            }
        }
        private void Event_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is BIConnectionViewModel_New))
            {
                return;
            }
            else
            {
                BIConnectionViewModel_New _viewModel = (BIConnectionViewModel_New)this.DataContext;
            }
        }
        /// <summary>
        /// Every checkbox handler sets SID_IsSelected and Service_IsSelected to opposite values, so
        /// after any of them exactly one of the two flags is true. Checking SID selects SID.
        /// </summary>
        private void chbx_SID_Checked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is BIConnectionViewModel_New))
            {
                return;
            }
            else
            {
                var viewmodel = (BIConnectionViewModel_New)this.DataContext;
                viewmodel.BIConnection.AdvancedDetails_DBConnection.SID_IsSelected = true;
                viewmodel.BIConnection.AdvancedDetails_DBConnection.Service_IsSelected = false;
            }
        }
        /// <summary>
        /// Checking the server box selects Service and clears SID.
        /// </summary>
        private void chbx_Server_Checked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is BIConnectionViewModel_New))
            {
                return;
            }
            else
            {
                var viewmodel = (BIConnectionViewModel_New)this.DataContext;
                viewmodel.BIConnection.AdvancedDetails_DBConnection.SID_IsSelected = false;
                viewmodel.BIConnection.AdvancedDetails_DBConnection.Service_IsSelected = true;
            }
        }

        /// <summary>
        /// Unchecking SID does not leave both flags false: it switches to Service, as if the server
        /// box had been checked.
        /// </summary>
        private void chbx_SID_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is BIConnectionViewModel_New))
            {
                return;
            }
            else
            {
                var viewmodel = (BIConnectionViewModel_New)this.DataContext;
                viewmodel.BIConnection.AdvancedDetails_DBConnection.SID_IsSelected = false;
                viewmodel.BIConnection.AdvancedDetails_DBConnection.Service_IsSelected = true;
            }
        }

        /// <summary>
        /// Unchecking the server box falls back to SID, the mirror of the SID-unchecked handler.
        /// </summary>
        private void chbx_Server_UnChecked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is BIConnectionViewModel_New))
            {
                return;
            }
            else
            {
                var viewmodel = (BIConnectionViewModel_New)this.DataContext;
                viewmodel.BIConnection.AdvancedDetails_DBConnection.SID_IsSelected = true;
                viewmodel.BIConnection.AdvancedDetails_DBConnection.Service_IsSelected = false;
            }
        }

        /// <summary>
        /// Reads the context with "as", so a missing or foreign view model gives null and the
        /// handler does nothing.
        /// </summary>
        private void databaselist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewmodel = this.DataContext as BIConnectionViewModel_New;
            // The direct cast assumes the sender is a RadComboBox. Any other sender throws before
            // the null checks run.
            var comboBox = (Telerik.Windows.Controls.RadComboBox)sender;
            if (comboBox != null && viewmodel != null)
            {
                SupportedDBType dbType = viewmodel.BIConnection.AdvancedDetails_DBConnection.DBType;
                // SchemaName changes only for Oracle connections with a non-null selection. For
                // example, an Oracle connection with a cleared selection keeps its previous
                // SchemaName, and any other DBType ignores the list.
                if (dbType == SupportedDBType.Oracle && comboBox.SelectedValue != null)
                    viewmodel.BIConnection.AdvancedDetails_DBConnection.SchemaName = comboBox.SelectedValue.ToString();
            }
        }
    }
}
