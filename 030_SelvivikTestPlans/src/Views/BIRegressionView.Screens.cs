using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;

namespace Selvivik.TestPlans.Views
{
    public partial class BIRegressionView
    {
        // The plan's menu screens (run, run history, statistics) are offered by its view model
        // through EventsHandler; this view shows the one its own view model offers, the home panel
        // (the plan's dashboards) when asked for it, and the current step's view when the
        // Properties tab is chosen.
        private void OnScreensHostLoaded(object sender, RoutedEventArgs e)
        {
            EventsHandler.OnExpandedBITabModelViewModels += OnPlanScreenOffered;
            EventsHandler.OnChangeTabControlSelectedItem += OnPlanScreenSelected;
        }

        private void OnScreensHostUnloaded(object sender, RoutedEventArgs e)
        {
            EventsHandler.OnExpandedBITabModelViewModels -= OnPlanScreenOffered;
            EventsHandler.OnChangeTabControlSelectedItem -= OnPlanScreenSelected;
        }

        private void OnPlanScreenOffered(object sender, CommonEventArgs e)
        {
            if (sender != DataContext)
                return;
            StatisticsControlsHomeScreen screens = e.Data as StatisticsControlsHomeScreen;
            if (screens != null && e.Tag is BIEntityTag)
                screens.Screen = (BIEntityTag)e.Tag;
            screenHost.Content = e.Data;
            Show(screenHost);
        }

        private void OnPlanScreenSelected(object sender, CommonEventArgs e)
        {
            if (sender != DataContext || !(e.Tag is BIEntityTag) || (BIEntityTag)e.Tag != BIEntityTag.HomePanel)
                return;
            screenHost.Content = null;
            Show(homePanel);
        }

        /// <summary>
        /// A step tab is clicked before its command runs: the Properties tab brings back the
        /// step's view, the other tabs are shown by the screen their command offers.
        /// </summary>
        private void OnStepTabClick(object sender, RoutedEventArgs e)
        {
            ProgressBarItem item = ((Button)sender).CommandParameter as ProgressBarItem;
            if (item != null && item.Tag == "Properties")
                Show(stepHost);
        }

        private void Show(FrameworkElement shown)
        {
            stepHost.Visibility = shown == stepHost ? Visibility.Visible : Visibility.Collapsed;
            homePanel.Visibility = shown == homePanel ? Visibility.Visible : Visibility.Collapsed;
            screenHost.Visibility = shown == screenHost ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
