/*
 * Runs when the subject-area grid has loaded. It applies the culture settings, shows the busy
 * indicator and raises the busy-cursor event. It then builds a table from the settings' selected
 * benchmark items, saves it and loads the subject-area tables, each on a thread-pool thread.
 * Errors are logged, and finally clears the busy state.
 */
#region Using directives

using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Data.Service_10G;
using Selvivik.Data.Service_12C;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Views;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Data;

#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel
    {

		public async void OnSubjectAreaGridLoaded()
		{
			try
			{
				ConfigurationHelper.SetCultureSettings();
				this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");

				Selvivik.Entities.TestPlan _testPlan = this.Test_Plan;
				CommonEventArgs eBusyArgs = new CommonEventArgs();
				eBusyArgs.Data = this.Test_Plan; eBusyArgs.IsBusy = true;
				EventsHandler.RaiseOnBusyCursorChanged(_testPlan, eBusyArgs);

				DataTable dt = GenerateSubjectAreaTables(this.Settings.Benchmark_SelectedItems);
				// The save is awaited before the load starts, so the tables are loaded only after
				// the benchmark is stored; if the save throws, the load is skipped.
				await Task.Run(() => SaveBenchmark(dt));
                
				await Task.Run(() => LoadSubjectAreaTablesAsync());
			}
			catch (Exception ex)
			{
				Logger4Net.WriteException(ex);
			}
			finally
			{
				this.Is_BusyModel.SetBusyIndicator(false);
				EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs() { Data = this.Test_Plan, IsBusy = false });
			}
		}
    }
}
