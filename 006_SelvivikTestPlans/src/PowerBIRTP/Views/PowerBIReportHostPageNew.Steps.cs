/*
 * Shows in stepHost the screen for the host view model's current step, building each screen once
 * and reusing it afterwards. On load the page subscribes to the host's PropertyChanged and shows
 * the current step; on unload it unsubscribes. A CurrentStep change is passed to ShowStep through
 * Dispatcher.Invoke, so the content swap runs on the UI thread. Screens are cached by step text:
 * the first visit calls InitializeViewSource and OnViewModelLoaded, and later visits call
 * RefreshModelLoaded.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.TestPlans.PowerBIRTP.ViewModel;

namespace Selvivik.TestPlans.PowerBIRTP.Views
{
    public partial class PowerBIReportHostPageNew
    {
        // Each step's screen is made once and shown again on later visits, so its state is kept.
        private readonly Dictionary<string, IView> _stepViews = new Dictionary<string, IView>();
        /// <summary>
        /// Set on load. It stays null when DataContext is not a PowerBIReportHostViewModel, and
        /// then no step is ever shown.
        /// </summary>
        private PowerBIReportHostViewModel _host;

        private void OnStepHostLoaded(object sender, RoutedEventArgs e)
        {
            _host = DataContext as PowerBIReportHostViewModel;
            if (_host == null)
                return;
            _host.PropertyChanged += OnHostPropertyChanged;
            ShowStep(_host.CurrentStep);
        }

        private void OnStepHostUnloaded(object sender, RoutedEventArgs e)
        {
            if (_host != null)
                _host.PropertyChanged -= OnHostPropertyChanged;
        }

        private void OnHostPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentStep")
                Dispatcher.Invoke(() => ShowStep(_host.CurrentStep));
        }

        private void OnStepClick(object sender, RoutedEventArgs e)
        {
            // The button's CommandParameter carries the ProgressBarItem. Setting CurrentStep shows
            // the step only if the host raises PropertyChanged for "CurrentStep".
            ProgressBarItem step = ((Button)sender).CommandParameter as ProgressBarItem;
            if (step != null && _host != null)
                _host.CurrentStep = step;
        }

        /// <summary>
        /// Shows the step's screen: the first visit makes it and loads its view model, a later
        /// visit refreshes it.
        /// </summary>
        private void ShowStep(ProgressBarItem step)
        {
            if (step == null)
                return;
            IView view;
            bool isNew = !_stepViews.TryGetValue(step.Text, out view);
            if (isNew)
            {
                view = CreateStepView(step.Text);
                // An unknown step text is cached as null, so every later visit returns early
                // without trying to build it again.
                _stepViews[step.Text] = view;
                if (view != null)
                    view.InitializeViewSource();
            }
            if (view == null)
                return;
            // SetCurrentStep runs before the load or refresh call, so the view model reads the
            // step's parameters.
            view.SetCurrentStep(step);
            if (view.DataSource != null)
            {
                if (isNew)
                    view.DataSource.OnViewModelLoaded();
                else
                    view.DataSource.RefreshModelLoaded();
            }
            stepHost.Content = view;
        }

        private static IView CreateStepView(string text)
        {
            // ToUpper makes the match case-insensitive. For example, "Run History" becomes "RUN
            // HISTORY" and gives a RunHistoryView.
            switch (text.ToUpper())
            {
                case "START":
                    return new StartViewNew();
                case "ADD REPORTS":
                    return new PowerBIReportPage();
                case "RUN":
                    return new RunView();
                case "RUN HISTORY":
                    return new RunHistoryView();
            }
            return null;
        }
    }
}
