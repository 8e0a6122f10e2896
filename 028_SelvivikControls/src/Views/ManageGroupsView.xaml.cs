/*
 * Group management view that meets the IView contract. InitializeViewSource gives it a fresh
 * AccountSettingsViewModel, and its click handlers reset the new-group model or open the groups
 * help link.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;
using Telerik.Windows.Controls;
// ReSharper disable once CheckNamespace
namespace Selvivik.Controls.Views
{
	/// <summary>
	///     Interaction logic for ManageGroupsView.xaml
	/// </summary>
	public partial class ManageGroupsView : UserControl, IView
	{
		public ManageGroupsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returns null when the DataContext is not an IViewModel.
		/// </summary>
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

		private void ShowInputForm_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Entry and exit are logged at debug level. If DataContext holds another type, the cast
		/// throws; the exception is caught and logged, so the click changes nothing.
		/// </summary>
		private void BindEmptyModel_Click(object sender, RoutedEventArgs e)
		{
			Logger4Net.Write(LogLevel.Debug, String.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
			try
			{
				if (DataContext != null)
				{
					var viwModel = (AccountSettingsViewModel)DataContext;
					viwModel.ResetNewGroupModel();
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
				// Uses the same fixed key for both lookup arguments; a blank result opens nothing,
				// and errors are logged.
				string helpLink = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink("BI Validator Groups", "BI Validator Groups").ToString();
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
