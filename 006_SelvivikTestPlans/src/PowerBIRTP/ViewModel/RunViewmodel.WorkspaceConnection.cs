/*
 * Checks whether the Power BI service connection for the current BI model works, and turns any
 * failure into an alert owned by the main window and a false result.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Helper;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using System.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
	public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
	{
		/// <summary>
		/// Returns the awaited result of CheckConnection, so a false value may come either from
		/// that check or from a caught exception after the alert; callers cannot tell the two
		/// apart.
		/// </summary>
		private async Task<bool> GetWorkspaceConnection()
		{
			bool result;
			try
			{
                // Any exception from the connection check is shown as an alert, and the method
                // returns false. The inner exception's message is preferred when there is one.
                result = await PowerBIServiceContext.Instance.CheckConnection(this.BIModel);
            }
			catch (Exception ex)
			{
				Window mainWindow = Application.Current.MainWindow;
				// The text block is capped at 350 wide and wraps, so long error messages still fit
				// in the alert.
				RadWindow.Alert(new DialogParameters
				{
					Content = new TextBlock
					{
						MaxWidth = 350.0,
						TextWrapping = TextWrapping.Wrap,
						Text = (ex.InnerException ?? ex).Message.ToString()
					},
					Header = "Alert",
					Owner = mainWindow
				});
				result = false;
			}
			return result;
		}
	}
}
