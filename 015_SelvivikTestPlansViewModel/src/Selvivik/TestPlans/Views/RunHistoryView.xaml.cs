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
        private void grid_RunHistoryDetails_DataLoading(object sender, Telerik.Windows.Controls.GridView.GridViewDataLoadingEventArgs e)
        {
        }
    }
}
