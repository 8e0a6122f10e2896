using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Tableau;
using Selvivik.CommonControls.ViewModel;
namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for WorksheetsRuleView.xaml
    /// </summary>
    public partial class WorksheetsRuleView : UserControl, Selvivik.Entities.IView
    {
        #region IView Members

        public WorksheetsRuleView()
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
        /// Every call replaces the data context with a fresh, empty model, dropping earlier rule
        /// state.
        /// </summary>
        public void InitializeViewSource()
        {
            WorksheetsRuleViewModel model = new WorksheetsRuleViewModel();
            DataSource = model;

        }

      

        public void SetCurrentStep(ProgressBarItem step)
        {
            if (this.DataSource != null)
            {
                if (this.DataSource != null)
                {
                    // Direct cast: throws if the data context holds a view model of another type.
                    WorksheetsRuleViewModel model = (WorksheetsRuleViewModel)this.DataSource;
                    model.CurrentStep = step;
                   

                }
            }

        }

        #endregion
    }
}
