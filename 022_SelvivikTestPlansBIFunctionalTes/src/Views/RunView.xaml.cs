/*
 * Code-behind for the run screen, a WPF user control implementing IView over its DataContext.
 * InitializeViewSource installs a new RunViewModel. SetCurrentStep passes the current
 * ProgressBarItem to that model's CurrentStep, and is skipped while DataSource reads null, before
 * any view model is set.
 */
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.Views
{
    /// <summary>
    /// Interaction logic for RunView.xaml
    /// </summary>
    public partial class RunView : UserControl, IView
    {
        #region Constructors

        public RunView()
        {
            InitializeComponent();
        }

        #endregion




        #region IView


        public IViewModel DataSource
        {
            get
            {
                if (DataContext != null && DataContext is IViewModel)
                { return (IViewModel)DataContext; }
                else { return null; }
            }
            set
            {
                DataContext = value;
            }
        }


        /// <summary>
        /// Each call builds a fresh RunViewModel, discarding any state held by the previous one.
        /// </summary>
        public void InitializeViewSource()
        {
            var viewModel = new RunViewModel();
            DataSource = viewModel;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource != null)
            {
                var viewModel = DataSource as RunViewModel;
                viewModel.CurrentStep = currentStep;
            }
        }
        #endregion
    }
}
