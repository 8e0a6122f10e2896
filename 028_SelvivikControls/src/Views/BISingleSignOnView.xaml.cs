/*
 * Builds the single sign-on panel around a Telerik RadGridView of Selenium_Scripts rows. On Loaded
 * it calls BIConnectionView_Loaded on the view model. When the grid adds a row, the row is created
 * through the table's DefaultView, so it lands in the view model's data. Each handler first checks
 * that DataContext is a BIConnectionViewModel_New and returns early otherwise.
 */
using Selvivik.Common;
using Selvivik.Controls.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for BISingleSignOnView.xaml
    /// </summary>
    public partial class BISingleSignOnView : UserControl
    {
        public BISingleSignOnView()
        {
            this.InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.Event_DataContextChanged);

        }

        /// <summary>
        /// Lets the view model run its load-time work once the control is in the visual tree. The
        /// call is skipped when no BIConnectionViewModel_New is attached.
        /// </summary>
        private void BISingleSignOnView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is BIConnectionViewModel_New))
            {
                return;
            }
            else
            {
                BIConnectionViewModel_New _viewModel = (BIConnectionViewModel_New)this.DataContext;
                _viewModel.BIConnectionView_Loaded();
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

        private void RadGridView_AddingNewDataItem(object sender, GridViewAddingNewEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is BIConnectionViewModel_New))
            {
                return;
            }
            else
            {
                var viewmodel = (BIConnectionViewModel_New)this.DataContext;
                // DataView.AddNew returns a DataRowView that stays pending until EndEdit or
                // CancelEdit. A row the user cancels in the grid therefore never reaches the
                // Selenium_Scripts table.
                var row = viewmodel.BIConnection.Selenium_Scripts.DefaultView.AddNew();
                // Handing the row to e.NewObject makes the grid edit this DataRowView instead of
                // constructing its own item.
                e.NewObject = row;
            }
        }

        private void radGridView_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            // A cancelled edit returns at once, with no further handling.
            if (e.EditAction == Telerik.Windows.Controls.GridView.GridViewEditAction.Cancel)
                return;
            var editOperationType = e.EditOperationType;
        }
    }
}
