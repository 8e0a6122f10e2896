/*
 * Hosts the dashboard control, binds it to a new TSDashboardViewModel through the WPF DataContext,
 * and passes the current progress step on to that view model. InitializeViewSource has to run
 * first; until then DataSource reads null and SetCurrentStep does nothing.
 */
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.TestSuites.ViewModel;
using Telerik.Windows.Data;
namespace Selvivik.TestSuites.Views
{
    /// <summary>
    /// Interaction logic for TestSuiteDashboard.xaml
    /// </summary> 
    public partial class TestSuiteDashboard : UserControl, IView
    {
        public TestSuiteDashboard()
        {
            InitializeComponent();

        }

        #region IView Members

        public IViewModel DataSource
        {
            get
            {
                // Returns null rather than throwing when the context is unset or holds something
                // other than an IViewModel.
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            TSDashboardViewModel viewSource = new TSDashboardViewModel();

            DataSource = viewSource;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null)
            {
                if (DataSource != null)
                {
                    // The cast expects the TSDashboardViewModel assigned in InitializeViewSource.
                    TSDashboardViewModel viewModel = (TSDashboardViewModel)DataSource;
                    viewModel.CurrentStep = currentStep;
                }
            }
        }

        #endregion

    }
}
