using Selvivik.Entities;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// The page the main menu opens keeps the data context its constructor or XAML gives it.
    /// </summary>
    public partial class SchedulerView : IView
    {
        public IViewModel DataSource
        {
            get { return DataContext as IViewModel; }
            set { DataContext = value; }
        }

        public void InitializeViewSource()
        {
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }
    }
}
