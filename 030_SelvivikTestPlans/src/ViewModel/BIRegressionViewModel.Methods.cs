namespace Selvivik.TestPlans.ViewModel
{
    using System.Collections;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using Telerik.Windows.Controls;

    public partial class BIRegressionViewModel
    {
        /// <summary>
        /// The dispatcher of the application's UI thread.
        /// </summary>
        private Dispatcher Dispatcher
        {
            get { return Application.Current.Dispatcher; }
        }

        /// <summary>
        /// Shows the message the last failed validation left, and logs it.
        /// </summary>
        private void ShowValidationMessage()
        {
            RadWindow.Alert(new DialogParameters()
            {
                Content = _message,
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Info, _message);
        }

        /// <summary>
        /// False, after an alert, when no dashboard is selected.
        /// </summary>
        private bool ValidateDashboardSelection()
        {
            if (DashboardCollection.Any(IsDashboardSelected))
            {
                return true;
            }
            AlertNoDashboardSelected();
            return false;
        }

        /// <summary>
        /// Marks the current step dirty again after its data was reloaded.
        /// </summary>
        private void SetIsDirty()
        {
            if (SelectedProgressItem != null)
            {
                SelectedProgressItem.IsDirty = true;
            }
        }

        /// <summary>
        /// Shows the selectors extracted for a dashboard (a MicroStrategy dashboard's in their own
        /// collection) in a read-only grid; a dashboard without selectors shows nothing.
        /// </summary>
        private void ViewSelectorsData(DashboardModel model)
        {
            IList selectors = model.BIModel != null && model.BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY
                ? (IList)model.MicroSelector_ModelCollection
                : model.SelectorModel_Collection;
            if (selectors == null || selectors.Count == 0)
            {
                return;
            }
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                RadWindow win = new RadWindow();
                win.Content = new RadGridView { ItemsSource = selectors, IsReadOnly = true };
                win.Height = 600;
                win.Width = 670;
                win.Header = "Dashboard Selectors";
                win.Owner = Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ShowDialog();
            });
        }
    }
}
