/*
 * Loads a test plan's upgrade run history and chart rows, merges new runs into the bound run list
 * and builds one colored chart entry per distinct run item. Both loads run on the calling thread,
 * and all collection updates happen inside a dispatched delegate. That delegate selects the newest
 * run, which is then handed to the selection handler to load that run's details. The busy
 * indicator is switched on first and cleared in the finally block, even after an error.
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
		private async System.Threading.Tasks.Task LoadRunHistory()
		{
			try
			{
				ConfigurationHelper.SetCultureSettings();
				this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
				Logger4Net.Write(LogLevel.Debug, "Upgrade Load Run History.");
				ConfigurationHelper.SetCultureSettings();
				UpgradeRunHistoryCollection runHistoryCol = DBHelper.LoadRunHistory(this.TestPlan, this.BIConnectionOne);
				ChartModelCollection chart_Datacollection = DBHelper.LoadRunHistoryChartData(this.TestPlan, this.BIConnectionOne);
				ChartModelCollection cCollection = new ChartModelCollection();
				ApplicationDispatcher.Instance.Dispatch(delegate()
				{
					// Only runs whose Id is not already listed are added, so reloading does not
					// duplicate entries.
					List<UpgradeRunHistoryModel> list = (from o in runHistoryCol.Where((UpgradeRunHistoryModel r) => !this.RunHistoryCollection.Select((UpgradeRunHistoryModel c) => c.Id).ToList<int>().Contains(r.Id))
					orderby o.Time
					select o).ToList<UpgradeRunHistoryModel>();
					foreach (UpgradeRunHistoryModel item in list)
					{
						this.RunHistoryCollection.Add(item);
					}
					// The list is re-sorted into a new collection instance instead of being sorted
					// in place.
					this.RunHistoryCollection = new UpgradeRunHistoryCollection(from o in this.RunHistoryCollection
					orderby o.Time
					select o);
					this.OnPropertyChanged<UpgradeRunHistoryCollection>(() => this.RunHistoryCollection);
					// Colors are picked by count modulo 12, and count restarts for each run, so
					// each run's first new entry gets the first color; a thirteenth gets index 12
					// % 12 = 0 again.
					string[] array = new string[]
					{
						"#FF8EBC00",
						"#FF25A0DA",
						"#FFEB7A2A",
						"#FFD8E404",
						"#FF309B46",
						"#FF16ABA9",
						"#FFF3AB9D",
						"#FFC3AB9D",
						"#FF13FB9D",
						"#FF93FB9D",
						"#FF93FB9D",
						"#FF478926"
					};
					// Only the freshly loaded runs are walked here, not the merged list.
					foreach (UpgradeRunHistoryModel hist in runHistoryCol)
					{
						List<ChartModel> list2 = (from r in chart_Datacollection
						where r.Time == hist.Time
						select r).ToList<ChartModel>();
						int count = 0;
						foreach (ChartModel item in list2)
						{
							// Entries are keyed by Id, Time and DisplayName; rows with a matching
							// key add their Count to the existing Value, so counts 3 and 4 give a
							// Value of 7.
							if ((from r in cCollection
							where r.Id == item.Id && r.Time == item.Time && r.Name == item.DisplayName
							select r).Count<ChartModel>() == 0)
							{
								cCollection.Add(new ChartModel
								{
									Id = item.Id,
									Time = item.Time,
									Value = (double)item.Count,
									Name = item.DisplayName,
									Color = new SolidColorBrush(HexToColor.GetColorFromHexString(array[count % array.Length]))
								});
								count++;
							}
							else
							{
								ChartModel chartModel = (from r in cCollection
								where r.Id == item.Id && r.Time == item.Time && r.Name == item.DisplayName
								select r).FirstOrDefault<ChartModel>();
								chartModel.Value = chartModel.Value + (double)item.Count;
							}
						}
					}
					ChartModelCollection chartModelCollection = new ChartModelCollection(from o in cCollection
					orderby o.Time
					select o);
					if (this.ChartCollection != null)
					{
						this.ChartCollection.Clear();
					}
					this.ChartCollection = chartModelCollection;
					// Picks the latest run by Time, or null when there are none.
					this.SelectedRunHistory = (from o in this.RunHistoryCollection
					orderby o.Time
					select o).LastOrDefault<UpgradeRunHistoryModel>();
				});
				await this.OnRunHistorySelectionChanged(this.SelectedRunHistory);
			}
			catch (Exception ex)
			{
				// Errors are logged through the dispatcher.
				ApplicationDispatcher.Instance.Dispatch(delegate()
				{
					Logger4Net.WriteException(ex);
				});
			}
			finally
			{
				this.Is_BusyModel.SetBusyIndicator(false);
			}
		}

		private async System.Threading.Tasks.Task OnRunHistorySelectionChanged(object param)
		{
			try
			{
				// Anything that is not a run model is ignored.
				if (param == null || !(param is UpgradeRunHistoryModel))
				{
					return;
				}
				Logger4Net.Write(LogLevel.Debug, "Loading run history chart details for selected run.");
				UpgradeRunHistoryModel runHistory = (UpgradeRunHistoryModel)param;
				// Details load only for a positive Id and when no other load is still marked as
				// running; the "All" results filter is applied either way.
				if (runHistory != null && runHistory.Id > 0 && !this.Is_BusyModel.IsStillLoadingData)
				{
					await this.LoadRunHistoryUpgrade(runHistory);
				}
				await this.ResultsSelectionAction("All");
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
		}

	}
}
