/*
 * Runs two UI command handlers that each show a busy indicator, do their work on a thread-pool
 * task through Task.Run, and log any failure. The web-step handler either hands off to the
 * connection-test command or builds a capture workflow in the background. The folder browser runs
 * zr in the background and reports errors with an alert.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.Controls.ViewModel
{
    public partial class BIConnectionViewModel_New : ViewModelBase, IViewModel
    {

        /// <summary>
        /// async void: exceptions thrown before the first await, or inside the background task, are
        /// caught and logged here; callers cannot await or observe completion. The busy indicator
        /// is cleared in this method only when an exception is caught.
        /// </summary>
        private async void HandleWebStepCommand(object obj)
        {
            try
            {
                if (this.Is_BusyModel != null) this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // On the usage-tracking step no workflow is built. The method returns right after
                // executing the test command, and this path does not clear the busy indicator.
                if (CurrentStep.Text == "Usage Tracking")
                {
                    this.TestDBConnectionCommand.Execute(obj);
                    return;
                }
                // This runs on the calling thread before the task starts, so its effects are in
                // place before the capture workflow is created.
                OnSeleniumSelected();

                // Awaiting the task lets exceptions from both creation calls reach the catch
                // below.
                await Task.Run(() =>
                {
                    this.CreateWorkflowCaptureModel();
                    this.CreateCaptureEventWorkflow(obj, selectedCaptureProvider, true);
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                if (this.Is_BusyModel != null) this.Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private async void BrowseFoldersInServer()
        {
            try
            {
                if (this.Is_BusyModel != null) this.Is_BusyModel.SetBusyIndicator(true, "Loading Databases");
                await Task.Run(new Action(zr));
            }
            catch (Exception ex)
            {
                // Logging and the alert go through the application dispatcher. The message looked
                // up by its code is shown to the user, then written to the log at error level.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(delegate
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065"), Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV065").ToString());
                });
            }
            finally
            {
                // This runs after success and failure alike, so the indicator set above is always
                // cleared.
                if (this.Is_BusyModel != null) this.Is_BusyModel.SetBusyIndicator(false);
            }
        }

    }
}
