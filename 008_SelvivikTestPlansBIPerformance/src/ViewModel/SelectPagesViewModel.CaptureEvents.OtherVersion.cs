/*
 * Reacts to capture and browse events for this view model's plan and reloads its connections.
 * Every event handler compares the event's plan id with TestPlan_Details.Id, so events for other
 * plans are ignored. Slow work runs off the calling thread. Both reload methods load the
 * connection list and wait for it, start the detail load on a background thread without waiting,
 * and rebuild the tree straight away.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIPerformance.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        private async void ReloadChangedConnections()
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
            // Awaited, so the connection list is complete before the detail load starts.
            await System.Threading.Tasks.Task.Run(new Action(this.LoadChangedConnections));
            // Not awaited: Change_Connections_Tree can run before the details finish. As a
            // background thread, it does not keep the process alive on exit.
            Thread thread = new Thread(new ThreadStart(this.LoadChangedConnectionDetails))
            {
                IsBackground = true
            };
            thread.Start();
            this.Change_Connections_Tree();
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
        }

        private async void OnBrowseAndAddPagesRequested(CommonEventArgs e)
        {
            try
            {
                // If e.Plan is not a TestPlan, the cast throws, and the catch below logs it.
                if (((TestPlan)e.Plan).Id == this.TestPlan_Details.Id)
                {
                    // Runs directly on the caller's thread; nothing is awaited here.
                    this.BrowseAndAddPages(null);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async void OnCaptureCompleted(CommonEventArgs e)
        {
            try
            {
                if (((TestPlan)e.Plan).Id == this.TestPlan_Details.Id)
                {
                    // Because the task is awaited, an exception thrown inside it reaches the catch
                    // below instead of escaping this async void handler.
                    await System.Threading.Tasks.Task.Run(new Action(this.UpdateAfterCapture));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async void OnCaptureMessage(CommonEventArgs e)
        {
            try
            {
                if (((TestPlan)e.Plan).Id == this.TestPlan_Details.Id)
                {
                    await System.Threading.Tasks.Task.Run(new Action(this.UpdateAfterCaptureMessage));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async void OnPageCaptureMessage(CommonEventArgs e)
        {
            try
            {
                if (((TestPlan)e.Plan).Id == this.TestPlan_Details.Id)
                {
                    await System.Threading.Tasks.Task.Run(new Action(this.UpdateAfterPageCapture));
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async void ReloadConnections()
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
            await System.Threading.Tasks.Task.Run(new Action(this.LoadConnections));
            // Same order as ReloadChangedConnections: the list is awaited, the details load
            // unawaited in the background, and the tree is rebuilt at once.
            Thread thread = new Thread(new ThreadStart(this.LoadConnectionDetails))
            {
                IsBackground = true
            };
            thread.Start();
            this.Change_Connections_Tree();
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
        }
    }
}
