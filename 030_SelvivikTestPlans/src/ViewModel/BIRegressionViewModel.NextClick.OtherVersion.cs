/*
 * Reconnects the selected BI model through its type's connector and logs how long the reconnection
 * took, measured with a stopwatch; exceptions raised while reconnecting or logging are caught
 * inside the method and not passed on.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.Dashboard;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Command;
    using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
    using Selvivik.Common.Events;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        private async Task ProcessNextClick()
        {
            try
            {
                Stopwatch sw = Stopwatch.StartNew();

                await BIModel.BI_Type._connector.ReConnect(BIModel);


                // The elapsed time is read while the stopwatch is still running, so it covers the
                // awaited reconnection only.
                TimeSpan ts = sw.Elapsed;
                sw.Stop();

                // Milliseconds are padded to at least two digits, so 1 minute 2 seconds 7 ms
                // prints "00:01:02.07" and 234 ms prints "234" in the last field.
                string elapsedTime = string.Format("{0:00}:{1:00}:{2:00}.{3:00}",
                ts.Hours, ts.Minutes, ts.Seconds,
                ts.Milliseconds);

                Logger4Net.WriteInfoMessage("Connection Adapter Creation Loading Time - " + (elapsedTime));
            }
            catch (Exception ex)
            {

            }
        }
    }
}
