using System.Windows;
using Selvivik.Common.Events;
using Selvivik.TestPlans.ViewModel;

namespace Selvivik.TestPlans.Views
{
    public partial class BIRegressionView
    {
        // The plan's menu screens (run, run history, statistics) are offered by its view model
        // through EventsHandler; this view shows the one its own view model offers in place of
        // the home panel, and the home panel again when asked for it.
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
            screenHost.Content = e.Data;
            screenHost.Visibility = Visibility.Visible;
            myRadDataForm.Visibility = Visibility.Collapsed;
        }

        private void OnPlanScreenSelected(object sender, CommonEventArgs e)
        {
            if (sender != DataContext || !(e.Tag is BIEntityTag) || (BIEntityTag)e.Tag != BIEntityTag.HomePanel)
                return;
            screenHost.Content = null;
            screenHost.Visibility = Visibility.Collapsed;
            myRadDataForm.Visibility = Visibility.Visible;
        }
    }
}
