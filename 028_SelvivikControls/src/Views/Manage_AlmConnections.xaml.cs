/*
 * ALM connection settings view working on an AccountSettingsViewModel. The password box writes
 * into NewAlm, the reset button restores a fresh ALM model, and a help button opens a fixed help
 * topic.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;

// ReSharper disable once CheckNamespace
namespace Selvivik.Controls.Views
{
	/// <summary>
	///     Interaction logic for Manage_AlmConnections.xaml
	/// </summary>
	public partial class Manage_AlmConnections : UserControl, IView
	{
		public Manage_AlmConnections()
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
		/// PasswordBox text cannot be bound, so each change is copied to NewAlm.Password.
		/// DataContext must already hold an AccountSettingsViewModel, otherwise the cast throws.
		/// </summary>
		private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
		{
			((AccountSettingsViewModel)DataContext).NewAlm.Password = ((PasswordBox)sender).Password;
		}

		private void ShowInputForm_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Debug-level entry and exit logs bracket the reset; exceptions, including a failed cast,
		/// are logged and swallowed.
		/// </summary>
		private void BindEmptyModel_Click(object sender, RoutedEventArgs e)
		{
			Logger4Net.Write(LogLevel.Debug, String.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
			try
			{
				if (DataContext != null)
				{
					var viwModel = (AccountSettingsViewModel)DataContext;
					viwModel.ResetNewAlmModel();
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			Logger4Net.Write(LogLevel.Debug, String.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
		}

		private void HelpLink_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Both lookup arguments use the same fixed key; a blank link is not opened, and
				// any error is logged.
				string helpLink = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink("Manage ALM", "Manage ALM").ToString();
				if (!string.IsNullOrEmpty(helpLink.Trim()))
				{
					System.Diagnostics.Process.Start(helpLink);
				}
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}

	}

}
