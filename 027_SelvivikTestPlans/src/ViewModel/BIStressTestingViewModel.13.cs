using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel;

public partial class BIStressTestingViewModel : SchedulerViewModelBase
{

	public async Task<StressModelCollection> LoadDashboards(BIModel model)
	{
		// Starts empty so that a failed load returns an empty collection instead of null.
		StressModelCollection collection = new StressModelCollection();
		try
		{
			ConfigurationHelper.SetCultureSettings();
			collection = await Task.Run(() => UpdateCollection(model));
			TestPlan.Has_UnsavedData = true;
			Logger4Net.Write(LogLevel.Debug, $"Added : {collection.Count} pages.");
		}
		catch (Exception ex)
		{
			Logger4Net.WriteException(ex);
		}
		finally
		{
			ApplicationDispatcher.Instance.Dispatch(RefreshAfterLoad);
		}
		return collection;
	}
}
