using Selvivik.TestPlans.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for RunHistoryView.xaml
    /// </summary>
    public partial class RunHistoryView : UserControl
    {
        public RunHistoryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the grid's DataLoading event, but the handler is empty.
        /// </summary>
        /// <summary>
        /// The run chosen in the history has its reports' runs read.
        /// </summary>
        private void grid_RunHistoryDetails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewmodel = this.DataContext as BIReportViewModel;
            if (viewmodel != null && viewmodel.SelectedRunHistoryChangeCommand != null)
            {
                viewmodel.SelectedRunHistoryChangeCommand.Execute(((DataGrid)sender).SelectedItem);
            }
        }

        private void grid_RunHistoryDetails_DataLoading(object sender, Telerik.Windows.Controls.GridView.GridViewDataLoadingEventArgs e)
        {
        }
    }
}
