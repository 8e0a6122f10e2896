/*
 * Hosts the run history screen. InitializeViewSource makes a new RunHistoryViewModel the
 * DataContext. SetCurrentStep gives that view model the step and then calls its OnViewModelLoaded,
 * so every step change loads it again. Choosing a run in the list forwards that run to the view
 * model's command.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using Selvivik.Entities;
using Selvivik.Common.Events;

namespace Selvivik.TestPlans.View
{
    public partial class RunHistoryView : UserControl, IView
    {
        public RunHistoryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Yields null unless the DataContext is an IViewModel.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                if (this.DataContext != null && this.DataContext is IViewModel)
                {
                    return (IViewModel)this.DataContext;
                }
                return null;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            Selvivik.TestPlans.ViewModel.RunHistoryViewModel newInstance = new Selvivik.TestPlans.ViewModel.RunHistoryViewModel();
            DataSource = newInstance;
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                Selvivik.TestPlans.ViewModel.RunHistoryViewModel vm = (Selvivik.TestPlans.ViewModel.RunHistoryViewModel)DataSource;
                vm.CurrentStep = currentStep;
                // Runs after CurrentStep has been assigned, so the view model already holds the
                // new step when it loads.
                vm.OnViewModelLoaded();
            }
        }

        // The run whose results were last asked for.
        private object shownRun;

        /// <summary>
        /// A run chosen in the runs list has its results loaded (SelectedRunHistoryChangeCommand);
        /// the list shown again with the same run chosen loads nothing.
        /// </summary>
        private void runs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Selvivik.TestPlans.ViewModel.RunHistoryViewModel vm = DataSource as Selvivik.TestPlans.ViewModel.RunHistoryViewModel;
            // A change that only removes items, with AddedItems empty, is ignored. The check
            // against shownRun compares references, so a different object standing for the same
            // run would load again.
            if (vm != null && e.AddedItems.Count > 0 && e.AddedItems[0] != shownRun)
            {
                shownRun = e.AddedItems[0];
                vm.SelectedRunHistoryChangeCommand.Execute(shownRun);
            }
        }
    }
}
