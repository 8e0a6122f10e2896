/*
 * Hosts the start step of the security plan and links it to its view model through the IView
 * members. InitializeViewSource sets a new StartViewModel as the DataContext. SetCurrentStep then
 * passes the progress step to that view model, so it does nothing until a StartViewModel has been
 * set as DataSource.
 */
using Selvivik.Entities;
using Selvivik.TestPlans.BISecurity.ViewModel;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BISecurity.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml: the start step of the security plan, showing the
    /// plan's properties.
    /// </summary>
    public partial class StartView : UserControl, IView
    {
        public IViewModel DataSource
        {
            get
            {
                // The pattern match returns null, not a failed cast, when the DataContext is empty
                // or is not an IViewModel.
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

        public StartView()
        {
            InitializeComponent();
        }

        public void InitializeViewSource()
        {
            DataSource = new StartViewModel();
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is StartViewModel viewModel)
            {
                viewModel.CurrentStep = currentStep;
            }
        }
    }
}
