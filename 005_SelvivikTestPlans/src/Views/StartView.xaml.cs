/*
 * Code-behind for a wizard-style view whose data context is expected to be a
 * BIPhysicalQueryViewModel, so each handler forwards the user's action to it. Menu clicks add a
 * connection, and the connection box sets the view model's model. Save may navigate home with the
 * test plan, and Next and Back switch wizard pages. Exceptions from these calls are written to the
 * log and not rethrown.
 */
using System;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.TestPlans.ViewModel;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for StartView.xaml
    /// </summary>
    public partial class StartView : System.Windows.Controls.UserControl
    {
        public StartView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The casts throw if the data context is another type or the sender is not a RadMenuItem,
        /// and ToString throws on a null CommandParameter; all of these reach the catch and are
        /// only logged.
        /// </summary>
        private void BIItem_Click(object sender, RadRoutedEventArgs e)
        {
            try
            {
                ((BIPhysicalQueryViewModel)this.DataContext).AddConnectionCommand.Execute(((RadMenuItem)sender).CommandParameter.ToString());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// The connection picked becomes the plan's. A selection cleared while the step's screen
        /// is taken out of the view (its items go with its data context) leaves the plan's
        /// connection as it is.
        /// </summary>
        private void cbConnecctionOne_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var viewModel = this.DataContext as BIPhysicalQueryViewModel;
            var model = cbConnecctionOne.SelectedItem as Selvivik.Entities.BIModel;
            // A cleared selection yields a null model and fails this test, and reselecting the
            // current model skips a redundant assignment.
            if (viewModel != null && model != null && model != viewModel.BIModel)
            {
                viewModel.BIModel = model;
            }
        }
        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIPhysicalQueryViewModel)
            {
                var DataContext = (BIPhysicalQueryViewModel)this.DataContext;
                // The boolean result from saving decides navigation: false returns here and leaves
                // the user on this view.
                var exceptionsList = DataContext.Savecommand(null);
                if (!exceptionsList)
                {
                    return;
                }
                try
                {
                    // Handlers of this event receive the "Home" tag and the current test plan, and
                    // anything they throw is logged and swallowed here.
                    EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = DataContext.TestPlan });
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIPhysicalQueryViewModel)
            {
                var DataContext = (BIPhysicalQueryViewModel)this.DataContext;
                try
                {
                    // Index 1 selects the wizard's second page.
                    if(DataContext != null)
                    DataContext.Radwizard_selectedpageindex = 1;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIPhysicalQueryViewModel)
            {
                var DataContext = (BIPhysicalQueryViewModel)this.DataContext;
                try
                {
                    // Index 0 returns the wizard to its first page.
                    if(DataContext != null)
                    DataContext.Radwizard_selectedpageindex = 0;
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
    }
}
