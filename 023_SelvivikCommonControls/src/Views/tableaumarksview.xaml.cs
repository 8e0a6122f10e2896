using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Tableau;
using Selvivik.CommonControls.ViewModel;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for TableauMarksView.xaml
    /// </summary>
    public partial class TableauMarksView : UserControl, Selvivik.Entities.IView
    {
    
        /// <summary>
        /// Never assigned in the shown code, so DesignMode always reads the enum's default value.
        /// </summary>
        private Selvivik.ArchitectedInterfaces.DesignViewMode _designMode;
        public TableauMarksView()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        #region IView Members

        public Selvivik.Entities.IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is Selvivik.Entities.IViewModel)
                    return (Selvivik.Entities.IViewModel)this.DataContext;
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Unlike the filters view, no design mode or read-only state is applied to this model.
        /// </summary>
        public void InitializeViewSource()
        {
            MarksControlViewModel model = new MarksControlViewModel();
      
            DataSource = model;

        }

      

        /// <summary>
        /// Does nothing until InitializeViewSource has set a view model.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null)
            {
                if (this.DataSource != null)
                {
                    // Direct cast: a data context of another view model type throws here.
                    MarksControlViewModel model = (MarksControlViewModel)this.DataSource;
                    model.CurrentStep = currentStep;
                   

                }
            }

        }
        public Selvivik.ArchitectedInterfaces.DesignViewMode DesignMode { 
            get { return _designMode; }
            private set { _designMode = value; }
        }

        #endregion

    }
}
