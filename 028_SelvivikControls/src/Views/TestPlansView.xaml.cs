using System.Windows.Controls;
using System.Windows.Input;
using Selvivik.Common.Events;
using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// The saved test plans of the repository (the main screen's TestPlanCollection); a double click
    /// opens a plan in the work area.
    /// </summary>
    public partial class TestPlansView : UserControl, IView
    {
        public TestPlansView()
        {
            InitializeComponent();
        }

        public IViewModel DataSource
        {
            get { return DataContext as IViewModel; }
            set { DataContext = value; }
        }

        /// <summary>The main screen's view model is inherited as DataContext.</summary>
        public void InitializeViewSource()
        {
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }

        private void Plan_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var plan = ((TextBlock)sender).DataContext as TestPlan;
            if (e.ClickCount == 2 && plan != null)
                EventsHandler.RaiseOnNotifyNewWizard(this, new CommonEventArgs { Plan = plan });
        }
    }
}
