/*
 * User management view working on an AccountSettingsViewModel. The password boxes feed NewUser,
 * the reset button clears the new-user form and its message, and a help command opens links named
 * by a tag.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using System.Linq;
// ReSharper disable once CheckNamespace
namespace Selvivik.Controls.Views
{
	/// <summary>
	///     Interaction logic for ManageUsers.xaml
	/// </summary>
	public partial class ManageUsers : UserControl, IView
	{
	
		public ManageUsers()
		{
			InitializeComponent();
		}

		public IViewModel DataSource
		{
			get { return DataContext as IViewModel; }
			set { DataContext = value; }
		}

		public void InitializeViewSource()
		{
			DataSource = new AccountSettingsViewModel();
		}

		public void SetCurrentStep(ProgressBarItem step)
		{
		}

		/// <summary>
		/// Any sender other than the password box writes confirmPassword's text to ConfrimPassword.
		/// DataContext must already hold an AccountSettingsViewModel, or the cast throws.
		/// </summary>
		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			var viewModel = (AccountSettingsViewModel)DataContext;
			if (sender == password)
				viewModel.NewUser.LoginPassword = password.Password;
			else
				viewModel.NewUser.ConfrimPassword = confirmPassword.Password;
		}

		private void ShowInputForm_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Besides resetting NewUser, this clears UserMessage so an earlier result does not stay
		/// beside the empty form; failures are logged, not thrown.
		/// </summary>
		private void BindEmptyModel_Click(object sender, RoutedEventArgs e)
		{
			Logger4Net.Write(LogLevel.Debug, String.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
			try
			{
				if (DataContext != null)
				{
					var viwModel = (AccountSettingsViewModel)DataContext;
					viwModel.ResetNewUserModel();
					viwModel.UserMessage = String.Empty;
				}
				
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			Logger4Net.Write(LogLevel.Debug, String.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
		}

		private void loginRequest_TextChanged(object sender, EventArgs e)
		{

		}

		private void loginRequest_Drop(object sender, DragEventArgs e)
		{

		}
		private DelegateCommand _HelpClickCommand;
		/// <summary>
		/// Built on first access and then reused.
		/// </summary>
		public DelegateCommand HelpClickCommand
		{
			get
			{
				if (_HelpClickCommand == null)
				{
					_HelpClickCommand = new DelegateCommand(HelpClickAction);
				}
				return _HelpClickCommand;
			}
		}
		/// <summary>
		/// The tag is split on backslash and '#' and needs three or more parts; parts 0 and 2 key
		/// the lookup, so A\B#C looks up A and C. Blank links are skipped and errors are logged.
		/// </summary>
		void HelpClickAction(object obj)
		{
			if (obj is string)
			{
				try
				{
					string tag = obj.ToString();
					string[] tagArr = tag.Split('\\', '#');
					if (tagArr.Count() > 2)
					{
						string helpLink = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink(tagArr[0], tagArr[2]).ToString();
						if (!string.IsNullOrEmpty(helpLink.Trim()))
						{
							System.Diagnostics.Process.Start(helpLink);
						}
					}
				}
				catch (Exception ex)
				{
					Logger4Net.WriteException(ex);
				}
			}
		}

	}

}
