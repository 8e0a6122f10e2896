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
            Loaded += (s, e) => viewModel.OnViewModelLoaded();
        }
    }
}
