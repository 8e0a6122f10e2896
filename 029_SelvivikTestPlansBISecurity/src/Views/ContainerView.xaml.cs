/*
 * Code-behind for a container view: InitializeViewSource binds a new ContainerViewModel through
 * DataSource, and SetCurrentStep forwards the progress step to it, doing nothing while no view
 * model is bound.
 */
using System.Windows;
using System.Windows.Controls;

using Selvivik.Entities;
using Selvivik.TestPlans.BISecurity.ViewModel;
namespace Selvivik.TestPlans.BISecurity.Views
{
    public partial class ContainerView : UserControl, IView
    {
        public ContainerView()
        {
            InitializeComponent();
        }
        #region Implementation of IView
        public IViewModel DataSource 
        {
            get
            {
                // Yields null for a DataContext that does not implement IViewModel.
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
        /// Each call replaces any earlier view model and its state.
        /// </summary>
        public void InitializeViewSource() 
        {
            var ViewModel = new ContainerViewModel();        
            DataSource = ViewModel;
        }
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                // Throws if the bound IViewModel is not a ContainerViewModel.
                var Viewmodel = (ContainerViewModel)(IViewModel)DataSource;
                Viewmodel.CurrentStep = currentStep;
            }
        }
        #endregion
    }
}
