/*
 * Code-behind for a start screen that hands user actions to its BIStressTestingViewModel data
 * context. A menu click runs the view model's add-connection command. The save button runs the
 * screen-one save off the UI thread and, on success, raises a menu-selection event that returns to
 * Home. The Next and Back buttons move the wizard by setting its selected page index. Exceptions
 * in these handlers are written to the log instead of being rethrown.
 */
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.TestPlans.ViewModel;
using System;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Views
{

    public partial class StartView : System.Windows.Controls.UserControl
    {
        public StartView()
        {
            InitializeComponent();
        }

        private void BIItem_Click(object sender, RadRoutedEventArgs e)
        {
            try
            {
                // The hard cast throws if DataContext is another type or null. That exception, and
                // one from a menu item with no CommandParameter, is caught and logged below.
                var viewModel = (BIStressTestingViewModel)DataContext;
                viewModel.AddConnectionCommand.Execute(((RadMenuItem)sender).CommandParameter.ToString());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private async void RadButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext != null && DataContext is BIStressTestingViewModel)
            {
                var viewModel = (BIStressTestingViewModel)DataContext;
                // Task.Run keeps the save off the UI thread. The await then resumes on the UI
                // thread, so the event below is raised there.
                var result = await System.Threading.Tasks.Task.Run(() => viewModel.SaveScreenOneAction());
                var saveresult = result;
                if (saveresult)
                {
                    try
                    {
                        // Fires only when the save returned true. Tag "Home" selects the
                        // destination and Data carries the view model's test plan.
                        EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs { Tag = "Home", Data = viewModel.TestPlan });
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
            }
        }

        private void NextButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext != null && DataContext is BIStressTestingViewModel)
            {
                var viewModel = (BIStressTestingViewModel)DataContext;
                try
                {
                    if (viewModel != null)
                    {
                        // Index 1 is the wizard's second page. BackButton_Click sets 0 to return
                        // to the first.
                        viewModel.Radwizard_selectedpageindex = 1;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        private void BackButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext != null && DataContext is BIStressTestingViewModel)
            {
                var viewModel = (BIStressTestingViewModel)DataContext;
                try
                {
                    if (viewModel != null)
                    {
                        viewModel.Radwizard_selectedpageindex = 0;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
    }
}
