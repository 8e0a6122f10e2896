/*
 * Runs a benchmark pass over a list of upgrade comparison models on a background thread,
 * processing them in parallel. For each model it applies culture settings and shows the busy
 * indicator. For models whose format is Data, it extracts workbook parameters when parameter or
 * filter retrieval is enabled. Cancellation is checked both through the shared canceller token and
 * per item. Any failure is logged rather than rethrown, so the caller's await always completes
 * normally.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Selvivik.CommonControls.Model;
using Selvivik.Lib;
using Selvivik.TestPlans;
using System.Collections.ObjectModel;
using Selvivik.Entities;
using Selvivik.Common;
using System.Data;
using Selvivik.Common.Logging;
using System.Threading.Tasks;
using Selvivik.Common.Configuration;
using Selvivik.Data;
using Selvivik.CommonControls.Model.Upgrade;
using System.ComponentModel.Design;
using Telerik.Windows.Controls;
using System.Xml.XPath;
using Telerik.Windows.Controls.GridView;
using Selvivik.CommonControls;
using System.Windows.Controls;
using RadComboBox = Telerik.Windows.Controls.RadComboBox;
using Timer = System.Threading.Timer;
using System.Windows.Interop;

using Selvivik.TestPlans.Views.BI.Upgrade;


using System.Collections.Concurrent;
using Microsoft.CSharp.RuntimeBinder;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        private async Task Benchmark(List<UpgradeCompareModel> modelCollection)
        {
            try
            {
                await Task.Run(() =>
                {
                    int Count = 0;
                    ParallelOptions parallelOptions = new ParallelOptions();
                    // A ParallelUsers value of 0 maps to one worker, so models run one at a time;
                    // a value of 4 allows up to four models at once.
                    parallelOptions.MaxDegreeOfParallelism = Settings.ParallelUsers == 0 ? 1 : Settings.ParallelUsers;
                    parallelOptions.CancellationToken = Task_Canceller.Token;
                    Parallel.ForEach(modelCollection, parallelOptions, (upgradeModel, loopstate) =>
                    {
                        if(VerifyCancellationToken())
                        {
                            // Break stops the loop from starting iterations beyond this one, while
                            // iterations already running still finish.
                            loopstate.Break();
                            return;
                        }
                        // Culture is set inside the body because each iteration may run on a
                        // different thread-pool thread.
                        Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        if (upgradeModel.SelectedFormat.Equals("Data", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (Settings.GetParameters || Settings.GetFilters)
                            {
                                upgradeModel.ExtractWorkBookParameters();
                            }
                        }
                        Count++;
                        Logger4Net.Write(LogLevel.Debug, $"Benchmarked : {Count}/{modelCollection.Count} pages");
                    });
                });
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the loop body arrive wrapped in an AggregateException, and
                // token cancellation arrives as an OperationCanceledException; both end here.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
