/*
 * Hosts a SelectAccountsViewModel as the control's DataContext, hands it the current progress step
 * and lets one checkbox set IsSelected on every security row in grid_TPS at once. SetCurrentStep
 * has no effect until InitializeViewSource has assigned the view model.
 */
using Selvivik.Entities;
using Selvivik.TestPlans.BISecurity.ViewModel;
using System.Linq;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BISecurity.Views
{
    /// <summary>
    /// Interaction logic for SelectAccounts.xaml
    /// </summary>
    public partial class SelectAccounts : UserControl, IView
    {
        public IViewModel DataSource
        {
            get
            {
                // Returns null when DataContext is unset or holds something other than an
                // IViewModel.
                if (DataContext != null && DataContext is IViewModel viewModel)
                {
                    return viewModel;
                }
                return null;
            }
            set
            {
                DataContext = value;
            }
        }
        public SelectAccounts()
        {
            InitializeComponent();
        }

        public void InitializeViewSource()
        {
           var viewModel = new SelectAccountsViewModel();
            // Setting DataSource replaces DataContext, so the XAML bindings switch to this new
            // view model.
            DataSource = viewModel;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            // A step passed before InitializeViewSource, or while another view model type is
            // bound, is dropped.
            if(DataSource != null && DataSource is SelectAccountsViewModel viewModel)
            {
                viewModel.CurrentStep = currentStep;
            }
        }

        private void CheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewModel = (SelectAccountsViewModel)DataContext;
            // Cast is lazy, so each row is converted only as a loop below walks it.
            var securityModel = grid_TPS.Items.Cast<Selvivik.CommonControls.Model.Security.SecurityModel>();
            if (viewModel != null)
            {
                // Checked selects every row; unchecked clears every row.
                if (((CheckBox)sender).IsChecked.Value)
                {
                    foreach (var item in securityModel)
                    {
                        item.IsSelected = true;
                    }
                }
                else
                {
                    foreach (var item in securityModel)
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }
    }
}
