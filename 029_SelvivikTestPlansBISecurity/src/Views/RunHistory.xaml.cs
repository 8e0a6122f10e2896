/*
 * Code-behind for a run-history view bound to a RunHistoryViewModel; InitializeViewSource creates
 * and assigns it, and SetCurrentStep hands it the current progress step once it is bound.
 */
using System.Windows;
using System.Windows.Controls;

using Selvivik.Entities;
using Selvivik.TestPlans.BISecurity.ViewModel;
namespace Selvivik.TestPlans.BISecurity.Views
{
    public partial class RunHistory : UserControl, IView
    {
        #region Constructor
        public RunHistory()
        {
            InitializeComponent();
        }
        #endregion

        #region Implementation of IView
        public IViewModel DataSource
        {
            get
            {
                // A DataContext that is not an IViewModel reads back as null.
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                else
                    return null;
            }

            set
            {
                this.DataContext = value;

            }
        }

        /// <summary>
        /// Replaces any earlier view model, so its state is lost.
        /// </summary>
        public void InitializeViewSource()
        {
            var ViewModel = new RunHistoryViewModel();
            DataSource = ViewModel;
        }
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                // The bound view model must be a RunHistoryViewModel, or the cast throws.
                var Viewmodel = (RunHistoryViewModel)(IViewModel)DataSource;
                Viewmodel.CurrentStep = currentStep;
            }
        }
        #endregion
    }
}
