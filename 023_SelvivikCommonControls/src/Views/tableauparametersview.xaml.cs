using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Tableau;
using Selvivik.CommonControls.ViewModel;
namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for TableauParametersView.xaml
    /// </summary>
    public partial class TableauParametersView : UserControl, Selvivik.Entities.IView
    {
        #region IView Members

        public TableauParametersView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Yields null when the data context is not a view model, which turns SetCurrentStep into a
        /// no-op.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Every call replaces the data context with a fresh, empty model, dropping any earlier
        /// step state.
        /// </summary>
        public void InitializeViewSource()
        {
            ParametersControlViewModel model = new ParametersControlViewModel();
            DataSource = model;

        }

      

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null)
            {
                if (this.DataSource != null)
                {
                    // Direct cast: throws if the data context was replaced by a view model of
                    // another type.
                    ParametersControlViewModel model = (ParametersControlViewModel)this.DataSource;
                    model.CurrentStep = currentStep;
                   

                }
            }

        }

        #endregion
    }
}
