using Selvivik.Entities;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// The page the main menu opens keeps the data context its constructor or XAML gives it.
    /// </summary>
    public partial class RunHistorySchedulerView : IView
    {
        public IViewModel DataSource
        {
            get { return DataContext as IViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// The main menu's behaviour loads the page (OnViewModelLoaded, and RefreshModelLoaded on a
        /// later visit), so the page does not load itself as well.
        /// </summary>
        public void InitializeViewSource()
        {
            Loaded -= View_Loaded;
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }
    }
}
