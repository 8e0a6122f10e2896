/*
 * Gives the start step a StartViewModel. InitializeViewSource creates it and stores it in
 * DataContext through DataSource, and SetCurrentStep passes the current progress step to it once a
 * view model is present.
 */
using Selvivik.CommonControls;
using Selvivik.Entities;
using Selvivik.TestPlans.Rules.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Rules.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml
    /// </summary>
    public partial class StartView : UserControl ,IView
    {
      
        public StartView()
        {
            InitializeComponent();
        }

        #region IView Implementation

        public IViewModel DataSource
        {
            get
            {
                // Yields null when DataContext is empty or not an IViewModel.
                if (DataContext != null && DataContext is IViewModel)
                    return (IViewModel)DataContext;
                else
                    return null;
            }
            set
            {
                DataContext = value;
            }
        }


        public void InitializeViewSource()
        {
            StartViewModel viewModel = new StartViewModel();
            this.DataSource = viewModel;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            // Without a prior InitializeViewSource the step is silently dropped.
            if (this.DataSource != null)
            {
                if (this.DataSource != null)
                {
                    // The cast assumes a StartViewModel; any other IViewModel throws
                    // InvalidCastException.
                    StartViewModel viewModel = (StartViewModel)this.DataSource;
                    viewModel.CurrentStep = (ProgressBarItem)currentStep;
                }
            }
        }
        #endregion
    }
}
