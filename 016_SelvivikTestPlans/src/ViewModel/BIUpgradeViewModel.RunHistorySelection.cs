/*
 * Handles two actions of the upgrade plan: a run-history selection change, passed to
 * OnRunHistorySelectionChanged, and the analysis-info click, which saves the plan and its settings
 * and then asks the menu to show the plan's properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
	public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
		/// <summary>
		/// Exceptions from OnRunHistorySelectionChanged are not caught here, since this method is
		/// async void.
		/// </summary>
		private async void RunHistorySelectionChangedAction(object obj)
		{
			await this.OnRunHistorySelectionChanged(obj);
		}

		private async void OnAnalysisInfoClick()
		{
			try
			{
				if (Selvivik.Common.GlobalSharedData.Instance.IsServer)
				{
					return;
				}
				if (this.Is_BusyModel.IsBusy)
				{
					if (!Selvivik.Common.GlobalSharedData.Instance.IsServer)
					{
						ApplicationDispatcher.Instance.Dispatch(delegate()
						{
							RadWindow.Alert(new DialogParameters
							{
								Content = Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273"),
								Header = "Alert",
								Owner = Application.Current.MainWindow
							});
						});
					}
					return;
				}
				// Savecommand shows its own alert when a check fails, so a false result just stops
				// here before the settings are written.
				bool bret = this.Savecommand();
				if (!bret)
				{
					return;
				}
				await this.SaveTestPlanSettings();
				// Group mappings are rewritten only when the click comes from the properties step
				// (Id 1).
				if (this.SelectedProgressItem.Id == 1 && !Selvivik.Common.GlobalSharedData.Instance.IsServer)
				{
					await this.SaveTestPlanGroups();
				}
				this.From_properties = true;
				EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs
				{
					Tag = "Properties",
					Data = this.TestPlan
				});
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			finally
			{
				// Reset even when a save throws, so From_properties is true only while the menu
				// event is raised.
				this.From_properties = false;
			}
		}
    }
}
