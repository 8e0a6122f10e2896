using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// The admin options page: the page keeps the data context its constructor or XAML gives it.
    /// </summary>
    public partial class ChangeCredentialsView : IView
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
