using System;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.CommonControls.ViewModel;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// View of the open task of a functional test case: the report view to open, the data options
    /// to take from it, the values to set and the assertions.
    /// </summary>
    public partial class OpenTaskView : UserControl, IView
    {
        public OpenTaskView()
        {
            InitializeComponent();
        }

        public IViewModel DataSource
        {
            get { return this.DataContext as IViewModel; }
            set { this.DataContext = (Object)value; }
        }

        public void InitializeViewSource()
        {
            DataSource = new OpenTaskViewModel();
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
            if (DataSource is OpenTaskViewModel model)
            {
                model.CurrentStep = step;
            }
        }
    }
}
