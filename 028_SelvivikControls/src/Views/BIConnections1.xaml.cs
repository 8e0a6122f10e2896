using System.Windows.Controls;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// The BI connections step: the repository's connections with their actions, and a new connection
    /// per supported BI tool (BIConnectionsViewModel).
    /// </summary>
    public partial class BIConnections1 : UserControl, IView
    {
        public BIConnections1()
        {
            InitializeComponent();
        }

        public IViewModel DataSource
        {
            get { return DataContext as IViewModel; }
            set { DataContext = value; }
        }

        public void InitializeViewSource()
        {
            DataSource = new BIConnectionsViewModel();
        }

        /// <summary>
        /// The step's parameters are the view model's selected item; the grid reads the tree's
        /// connections again, as a save elsewhere may have read the tree anew.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem step)
        {
            var viewModel = DataSource as BIConnectionsViewModel;
            if (viewModel != null)
            {
                viewModel.SelectedItem = step;
                viewModel.BICollection = viewModel.BICollection;
            }
        }
    }
}
