using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.Tableau;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for TaskAssertionView.xaml
    /// </summary>
    public partial class TaskAssertionView : UserControl
    {
        private ViewModel.TaskAssertionViewModel _viewModel;
        public ViewModel.TaskAssertionViewModel ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }
       

    /// <summary>
    /// Subscribed after the initial data context is assigned, so it fires only on later changes.
    /// </summary>
    private void TaskAssertionView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var dataContext = this.DataContext;
            

        }
        public TaskAssertionView(List<JobBase> selectedMetaDataOptions, ProgressBarItem step)
        {
            InitializeComponent();
            // ViewModel initialization

            SetDataViewModel(selectedMetaDataOptions, step);
            navigationView.DisplayMode = Telerik.Windows.Controls.NavigationViewDisplayMode.Expanded;
            this.DataContextChanged += TaskAssertionView_DataContextChanged;
        }

        /// <summary>
        /// The view model is created only while DataContext is still null; otherwise the existing
        /// ViewModel property, which may be null, is assigned.
        /// </summary>
        private void SetDataViewModel(List<JobBase> selectedMetaDataOptions, ProgressBarItem step)
        {
            // Check if the DataContext is null
            if (this.DataContext == null)
            {
                // Initialize the ViewModel for the first time
                this.ViewModel = new ViewModel.TaskAssertionViewModel(selectedMetaDataOptions, step);
            }

            // Assign the ViewModel to the DataContext
            this.DataContext = this.ViewModel;

        }
    

        public void SetCurrentStep(ProgressBarItem step)
        {
            if (this.ViewModel != null)
            {
                if (this.ViewModel is IViewModel)
                {
                    ViewModel.TaskAssertionViewModel model = (ViewModel.TaskAssertionViewModel)this.ViewModel;
                    // The step goes into CurrentStep_Open, not CurrentStep as the other views use.
                    model.CurrentStep_Open = step;
                }
            }
        }

    }
}
