/*
 * Hosts the results control, gives it a new TestSuiteResultsViewModel as its WPF DataContext, and
 * pushes the current progress step into that view model. DataSource only reads DataContext back,
 * so SetCurrentStep has no effect before InitializeViewSource has been called.
 */
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Selvivik.Entities;
using Selvivik.TestSuites.ViewModel;

namespace Selvivik.TestSuites.Views
{
    /// <summary>
    /// Interaction logic for TestSuiteResults.xaml
    /// </summary>

    public partial class TestSuiteResults : UserControl, IView
    {
        public TestSuiteResults()
        {
            InitializeComponent();
        }

        #region IView Members

        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                return null;
            }
            set
            {
                // Replaces the control's DataContext, so the XAML bindings switch to the new view
                // model; assigning null clears it.
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            TestSuiteResultsViewModel viewSource = new TestSuiteResultsViewModel();

            DataSource = viewSource;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null)
            {
                if (DataSource != null)
                {
                    // Assumes the context is the TestSuiteResultsViewModel created in
                    // InitializeViewSource.
                    TestSuiteResultsViewModel viewModel = (TestSuiteResultsViewModel)DataSource;
                    viewModel.CurrentStep = currentStep;
                }
            }
        }

        #endregion
    }
}
