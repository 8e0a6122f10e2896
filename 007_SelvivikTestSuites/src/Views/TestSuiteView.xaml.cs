/*
 * Hosts the test suite control, sets a new TSViewModel as its WPF DataContext, and hands that view
 * model the current progress step. SetCurrentStep depends on InitializeViewSource having run,
 * because it is skipped while DataSource is null.
 */
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.TestSuites.ViewModel;

namespace Selvivik.TestSuites.Views
{
    /// <summary>
    /// Interaction logic for TestSuiteView.xaml
    /// </summary> 
    public partial class TestSuiteView : UserControl, IView
    {
        public TestSuiteView()
        {
            InitializeComponent();
        }

        #region IView Members

        public IViewModel DataSource
        {
            get
            {
                // A null context, or one that is not an IViewModel, yields null, which
                // SetCurrentStep treats as no view model yet.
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
            TSViewModel viewSource = new TSViewModel();

            DataSource = viewSource;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null)
            {
                if (DataSource != null)
                {
                    // Relies on InitializeViewSource having put a TSViewModel here.
                    TSViewModel viewModel = (TSViewModel)DataSource;
                    viewModel.CurrentStep = currentStep;
                }
            }
        }

        #endregion
    }
}
