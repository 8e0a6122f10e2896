using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Tableau;
using Telerik.Windows.Data;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.ViewModel;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for TableauFiltersView.xaml
    /// </summary>
    public partial class TableauFiltersView : UserControl, Selvivik.Entities.IView
    {
        private Selvivik.ArchitectedInterfaces.DesignViewMode _designMode;
        /// <summary>
        /// The mode passed here only seeds the first layout; SetCurrentStep replaces it with the
        /// step's own "DesignMode" parameter.
        /// </summary>
        public TableauFiltersView(Selvivik.ArchitectedInterfaces.DesignViewMode mode = ArchitectedInterfaces.DesignViewMode.EditView)
        {
            InitializeComponent();
            DesignMode = mode;
        }
        #region IView Members

        /// <summary>
        /// Returns null rather than throwing when the data context is unset or is not a view model,
        /// so callers must check before casting.
        /// </summary>
        public Selvivik.Entities.IViewModel DataSource
        {
            get
            {
                if(this.DataContext != null && this.DataContext is Selvivik.Entities.IViewModel)
                    return (Selvivik.Entities.IViewModel)this.DataContext;
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// The view model is built and its visibility flags set before it becomes the data context,
        /// so bindings first see the final read-only state.
        /// </summary>
        public void InitializeViewSource()
        {
            FilterControlViewModel model = new FilterControlViewModel();
            ResetControlsVisibility(model);
            model.DesignMode = DesignMode;
            DataSource = model;

        }

        /// <summary>
        /// Every call starts from collapsed and editable, so switching modes never leaves a flag
        /// from the previous mode behind.
        /// </summary>
        private void ResetControlsVisibility(FilterControlViewModel vm)
        {
            worksheetsGrid.Visibility = Visibility.Collapsed;
            vm.ReadOnly = false;
            if (DesignMode == ArchitectedInterfaces.DesignViewMode.ValidateView)
            {
                vm.ReadOnly = true;
            }
            else if (DesignMode == ArchitectedInterfaces.DesignViewMode.EditValidateView)
            {
                // Only EditValidateView shows the worksheets grid; ValidateView and EditPreview
                // keep it hidden and make the model read-only.
                worksheetsGrid.Visibility = Visibility.Visible;
            }
            else if (DesignMode == ArchitectedInterfaces.DesignViewMode.EditPreview)
            {
                vm.ReadOnly = true;
            }
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null)
            {
                if (this.DataSource != null)
                {
                    FilterControlViewModel model = (FilterControlViewModel)this.DataSource;
                    model.CurrentStep = currentStep;
                    // A step without a "DesignMode" parameter falls back to EditView, not to the
                    // mode given at construction.
                    object selector = currentStep.Parameters.GetParameterValue("DesignMode");
                    Selvivik.ArchitectedInterfaces.DesignViewMode mode = Selvivik.ArchitectedInterfaces.DesignViewMode.EditView;

                    if (selector != null)
                    {
                        // Direct cast: a parameter of any other type throws here.
                        mode = (Selvivik.ArchitectedInterfaces.DesignViewMode)selector;
                    }

                    DesignMode = mode;
                    ResetControlsVisibility(model);

                }
            }

        }

        #endregion

        public Selvivik.ArchitectedInterfaces.DesignViewMode DesignMode { 
            get { return _designMode; }
            private set { _designMode = value; }
        }

        private void radToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Throws if the data context is not a FilterControlViewModel, including when it is
            // null.
            FilterControlViewModel vm = (FilterControlViewModel)this.DataSource;
            vm.Renew_NewFilterModel();
        }
    }
}
