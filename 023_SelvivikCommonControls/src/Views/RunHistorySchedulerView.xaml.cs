using System.Windows.Controls;
using System.Windows.Data;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Data;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// The Run History screen: the test-plan runs RunHistoryViewModel loads for the chosen date
    /// into TreeModelData.RunHistoryData.
    /// </summary>
    public partial class RunHistorySchedulerView : UserControl
    {
        public RunHistorySchedulerView()
        {
            InitializeComponent();
            RunHistoryViewModel viewModel = new RunHistoryViewModel();
            DataContext = viewModel;
            runsGrid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RunHistoryData") { Source = TreeModelData.Instance });
            Loaded += View_Loaded;
        }

        /// <summary>
        /// Loads the runs each time the page is shown in a work-area tab; the main menu loads the
        /// page itself (InitializeViewSource).
        /// </summary>
        private void View_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((RunHistoryViewModel)DataContext).OnViewModelLoaded();
        }
    }
}
