using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
	public partial class BIReportViewModel : SchedulerViewModelBase
    {
		/// <summary>
		/// Shows the busy indicator while settings are saved and refreshed; the finally block
		/// clears it even when saving fails.
		/// </summary>
		public async void SaveSettings ()
		{
			try
			{
				Is_BusyModel.SetBusyIndicator (true, "Saving ...");
				await SaveTestPlanSettings ();
				await Task.Run (() => RefreshAfterSaveAsync ());
			}
			catch (Exception e)
			{
				Logger4Net.WriteException (e);
			}
			finally
			{
				Is_BusyModel.SetBusyIndicator (false);
			}
		}

		/// <summary>
		/// Starts loading only when nothing else is busy; otherwise the 0xBIV271 message is shown
		/// and logged on the dispatcher thread. The indicator is turned on here but not turned off
		/// in this method.
		/// </summary>
		public async void LoadReports ()
		{
			if (!Is_BusyModel.IsBusy)
			{
				Is_BusyModel.SetBusyIndicator (true, "Loading ...");
				await Task.Run (() => LoadBIReports ());
			}
			else
			{
				ApplicationDispatcher.Instance.Dispatch (() =>
				{
					RadWindow.Alert (new DialogParameters
					{
						Content = new TextBlock
						{
							MaxWidth = 350,
							TextWrapping = TextWrapping.Wrap,
							Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage ("0xBIV271").ToString ()
						},
						Header = "Alert",
						Owner = Application.Current.MainWindow
					});
					Logger4Net.Write (LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage ("0xBIV271").ToString ());
				});
			}
		}
    }
}
