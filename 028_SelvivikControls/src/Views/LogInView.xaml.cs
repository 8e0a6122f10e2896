/*
 * Login form bound to its own LogInViewModel; password text is copied in by hand, and the login
 * action receives the hosting RadWindow.
 */
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Controls.ViewModel;
using Telerik.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace Selvivik.Controls.Views
{
	/// <summary>
	/// Interaction logic for LogInView.xaml
	/// </summary>
	public partial class LogInView 
	{
        public LogInViewModel ViewModel { 
			get { return _viewModel; }
			set { _viewModel = value; } 
		}
        LogInViewModel _viewModel = new LogInViewModel();
		public LogInView()
		{
			InitializeComponent();
			DataContext = ViewModel;
		}

		/// <summary>
		/// The window is null when the view is not inside a RadWindow. It is still passed on, and
		/// only a found window gets the main window as its owner.
		/// </summary>
		private void RadButton_Click(object sender, RoutedEventArgs e)
		{
			var window = this.ParentOfType<RadWindow>();
			if (window != null)
				window.Owner = Application.Current.MainWindow;
			ViewModel.LogInAction(window);

		}

		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			ViewModel.LoginUser.LoginPassword = ((PasswordBox)sender).Password;
		}


	}
}
