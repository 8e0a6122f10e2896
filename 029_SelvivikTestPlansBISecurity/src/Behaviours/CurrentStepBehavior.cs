/*
 * Swaps the Content of the attached ContentControl to a view chosen by the Text of the current
 * progress step. Each step text gets its view created once, cached in StepsCollection, initialized
 * and sent OnViewModelLoaded. Later visits reuse the cached view and call RefreshModelLoaded
 * instead. The CONTAINER step borrows the DataSource of the cached "Accounts" view, so the two
 * share one data source only after Accounts has been shown. Showing the start view also raises a
 * menu selection event carrying its test plan.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Common.Events;
using Selvivik.TestPlans.BISecurity.Views;
using Selvivik.TestPlans.BISecurity.ViewModel;

namespace Selvivik.TestPlans.BISecurity.Behaviours
{
    public class CurrentStepBehavior : Behavior<ContentControl>
    {
        /// <summary>
        /// Setting or binding a new step value runs OnCurrentStepChanged, which is what drives
        /// ApplyCurrentStep.
        /// </summary>
        public static readonly DependencyProperty CurrentStepProperty =
            DependencyProperty.RegisterAttached("CurrentStep", typeof(ProgressBarItem), typeof(CurrentStepBehavior
            ), new PropertyMetadata(OnCurrentStepChanged));

        /// <summary>
        /// Cache of views keyed by the exact step Text. The getter creates it on first read, so it
        /// is never null unless set to null.
        /// </summary>
        private Dictionary<string, IView> _stepsCollection;

        public Dictionary<string, IView> StepsCollection
        {
            get
            {
                if (_stepsCollection == null)
                {
                    _stepsCollection = new Dictionary<string, IView>();
                }

                return _stepsCollection;
            }
            set
            {
                _stepsCollection = value;
            }
        }

        public ProgressBarItem CurrentStep
        {
            get { return (ProgressBarItem)GetValue(CurrentStepProperty); }
            set { SetValue(CurrentStepProperty, value); }
        }

        private static void OnCurrentStepChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or non-ProgressBarItem value is ignored, so clearing the step leaves the
            // current content on screen.
            if (e.NewValue != null && e.NewValue is ProgressBarItem)
            {
                ProgressBarItem stepItem = (ProgressBarItem)e.NewValue;
                CurrentStepBehavior incstepBehavior = (CurrentStepBehavior)sender;
                incstepBehavior.ApplyCurrentStep(stepItem);
            }
        }

        public void ApplyCurrentStep(ProgressBarItem step)
        {
            // True only on the first visit to a step text; this selects initialization and
            // OnViewModelLoaded over RefreshModelLoaded.
            bool isInitialize = true;
            IView viewVal = null;

            // GetIView returns null for an unknown text, and that null is cached too, so such a
            // step returns early on every visit.
            if (!StepsCollection.ContainsKey(step.Text))
            {
                viewVal = GetIView(step);
                StepsCollection.Add(step.Text, viewVal);
            }
            else
            {
                isInitialize = false;
            }

            IView view = StepsCollection[step.Text];
            if (view == null)
            {
                return;
            }

            if (isInitialize)
            {
                view.InitializeViewSource();
            }

            //If step container, use accounts view model for the current operations.
            if (step.Text.ToUpper() == "CONTAINER")
            {
                // The key is case-sensitive and must equal the accounts step's Text. If that step
                // has not been visited, the container view keeps its own DataSource.
                IView accountsView;
                StepsCollection.TryGetValue("Accounts", out accountsView);
                if (accountsView != null)
                {
                    // This runs on every visit, so the container always follows the current
                    // accounts data source.
                    view.DataSource = accountsView.DataSource;
                }
            }

            if (view.DataSource != null && view.DataSource != null)
            {
                view.SetCurrentStep(step);
                if (isInitialize)
                {
                    // First visit: the view model gets its load callback; revisits only refresh.
                    view.DataSource.OnViewModelLoaded();
                }
                else
                {
                    view.DataSource.RefreshModelLoaded();
                }
            }

            if (view is StartView)
            {
                // The start view's DataSource must be a StartViewModel, since its TestPlan is sent
                // as the event data.
                StartViewModel viewModel = (StartViewModel)view.DataSource;
                this.AssociatedObject.Content = view;
                EventsHandler.RaiseOnMenuSelectionChanged(this,
                    new CommonEventArgs
                    {
                        Tag = "Properties",
                        Data = viewModel.TestPlan,
                        IsInitialize = isInitialize
                    });
            }
            else
            {
                this.AssociatedObject.Content = view;
            }
        }

        /// <summary>
        /// Matches the step text case-insensitively, so "Run History" gives RunHistory. Any other
        /// text yields null.
        /// </summary>
        private IView GetIView(ProgressBarItem step)
        {
            IView view = null;
            switch (step.Text.ToUpper())
            {
                case "START":
                    view = new StartView();
                    break;
                case "ACCOUNTS":
                    view = new SelectAccounts();
                    break;
                case "CONTAINER":
                    view = new AddAccounts();
                    break;
                case "RUN":
                    view = new RunView();
                    break;
                case "RUN HISTORY":
                    view = new RunHistory();
                    break;
            }

            return view;
        }        
    }
}
