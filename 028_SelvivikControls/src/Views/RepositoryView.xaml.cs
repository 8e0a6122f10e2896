/*
 * Creates its own RepositoryViewModel as the window's data context and closes the window once the
 * view model sets CloseTrigger to true. The password is not bound: each change in the PasswordBox
 * is copied by hand into ViewModel.Repository.Password.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Controls.ViewModel;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Adds or edits a repository connection (RepositoryViewModel); closes when the view model sets CloseTrigger.
    /// </summary>
    public partial class RepositoryView : Window
    {
        public RepositoryView()
        {
            ViewModel = new RepositoryViewModel();
            // The handler is attached before InitializeComponent, so the window reacts to
            // CloseTrigger for the whole life of the view model.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            InitializeComponent();
            DataContext = ViewModel;
        }

        public RepositoryViewModel ViewModel { get; private set; }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both the property name and its value are checked, so setting CloseTrigger back to
            // false does not close the window.
            if (e.PropertyName == "CloseTrigger" && ViewModel.CloseTrigger)
                Close();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.Repository.Password = ((PasswordBox)sender).Password;
        }
    }
}
