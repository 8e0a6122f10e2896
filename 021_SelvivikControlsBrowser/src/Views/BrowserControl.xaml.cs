/*
 * Code-behind for a WPF user control that exposes its DataContext through the IViewModel contract.
 * InitializeViewSource builds a browser view model with a fixed start address and assigns it,
 * after which DataSource returns that model; a DataContext that is not an IViewModel reads back as
 * null.
 */
using Selvivik.Controls.Browser.ViewModels;
using Selvivik.Entities;
using System.Windows.Controls;

namespace Selvivik.Controls.Browser.Views
{
    /// <summary>
    /// Interaction logic for BrowserControl.xaml
    /// </summary>
    public partial class BrowserControl : UserControl, IView
    {
        public BrowserControl()
        {
            InitializeComponent();
        }

        #region IView
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (this.DataContext as IViewModel);
                else
                    return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            // Each call creates a new view model and replaces the current DataContext, dropping
            // any previous address and messages.
            BrowserControlViewModel viewModel = new BrowserControlViewModel("www.google.com");
            this.DataSource = viewModel;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (this.DataSource != null)
            {
                if (this.DataSource != null)
                {
                    // As of now, Need to do nothing here.
                }
            }
        }
        #endregion
    }
}
