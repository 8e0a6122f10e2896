/*
 * Code-behind for a container view backed by SecurityModelContainerViewModel. When loaded, it
 * creates that view model only if DataContext does not already hold one, while
 * InitializeViewSource replaces it unconditionally. SetCurrentStep reads the first parameter of
 * the incoming step and passes it to the view model as a new selected ProgressBarItem.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Controls.ViewModel;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for SecurityModelContainerView.xaml
    /// </summary>
    public partial class SecurityModelContainerView : UserControl, IView
    {
        public SecurityModelContainerView()
        {
            InitializeComponent();
            this.Loaded += SecurityModelContainerView_Loaded;
        }

        private void SecurityModelContainerView_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext == null || !(DataContext is SecurityModelContainerViewModel))
            {
                this.DataContext = new SecurityModelContainerViewModel();
            }
        }

        #region IView Members

        public IViewModel DataSource
        {
            get
            {
                return (IViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            this.DataContext = new SecurityModelContainerViewModel();
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
            if (DataSource != null)
            {
                SecurityModelContainerViewModel viewModel = (SecurityModelContainerViewModel)DataSource;
                // A step with no parameters leaves the current selection as it is.
                if (step.Parameters.Count == 0)
                {
                    return;
                }

                // The first parameter's key becomes the item text and its value is stored under
                // DB_ConnectionObject. For example, a first entry ("Sales", conn) yields an item
                // with Text "Sales" that carries conn.
                ProgressBarItem selectedItem = new ProgressBarItem();
                selectedItem.Text = step.Parameters.ElementAt(0).Key;
                selectedItem.Parameters.SetParameterValue("DB_ConnectionObject", step.Parameters.ElementAt(0).Value);
                viewModel.SelectedItem = selectedItem;
            }
        }

        #endregion
    }
}
