/*
 * Drives the top-level navigation, showing in a ContentControl the screen for the selected menu
 * step and reusing each screen after its first selection. The screens cover Home, the BI and DB
 * connection containers, run history, test plans, work area, scheduler, admin options and
 * security. Changes of CurrentStep flow through the static callback into ApplyCurrentStep, which
 * uses a per-behaviour cache keyed by step Text and builds missing screens with CreateIView.
 * Re-selecting the BI or DB connections screen does not refresh it; the step is forwarded only
 * when its first parameter requests a new connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Selvivik.Controls.ViewModel;
using Selvivik.Controls.Views;
using Selvivik.Entities;
using System.Windows.Interactivity;
using System.Windows;



namespace Selvivik.Controls.Behaviors
{
    /// <summary>
    /// Defines the MenuItemControlBehaviour
    /// </summary>
    public class MenuItemControlBehaviour : Behavior<ContentControl>
    {
        #region [Backing Fields]

        private Dictionary<string, Selvivik.Entities.IView> _stepsCollection;
        #endregion [Backing Fields]

        /// <summary>
        /// Cache of screens keyed by step Text; null until OnAttached, which is what the early
        /// return in ApplyCurrentStep tests.
        /// </summary>
        IViewCollection _views;
        #region [Properties]


        public Dictionary<string, Selvivik.Entities.IView> StepsCollection
        {
            get
            {
                if (_stepsCollection == null)
                {
                    _stepsCollection = new Dictionary<string, Selvivik.Entities.IView>();
                }
                return _stepsCollection;
            }
            set
            {
                _stepsCollection = value;
            }
        }
        public Selvivik.Entities.ProgressBarItem CurrentStep
        {
            get
            {
                return (Selvivik.Entities.ProgressBarItem)GetValue(CurrentStepProperty);
            }
            set
            {
                SetValue(CurrentStepProperty, value);
            }
        }
        #endregion [Properties]

        /// <summary>
        /// This Call back method get invoked when ever there is change in CurrentStep property.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        static void OnCurrentStepChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value is ignored, so clearing the step keeps the current screen.
            if (e.NewValue != null && e.NewValue is ProgressBarItem)
            {
                ProgressBarItem step = (ProgressBarItem)e.NewValue;
                MenuItemControlBehaviour myControl = (MenuItemControlBehaviour)sender;
                myControl.ApplyCurrentStep(step);
            }
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            // The cache must exist before the initial apply, or a step bound before attachment
            // would be dropped by the guard.
            _views = new IViewCollection();
            ApplyCurrentStep(CurrentStep);
        }
        /// <summary>
        /// Applies the currently selected progress bar item.
        /// </summary>
        /// <param name="step">The currently selected progress bar item.</param>
        private void ApplyCurrentStep(ProgressBarItem step)
        {
            if (step == null || _views == null)
            {
                return;
            }
            bool isNewView = false;
            // Lookup by Text only; a null result means the screen has not been created yet.
            IView selectedView = _views.GetView(step.Text);
            if (selectedView == null)
            {
                // Unmapped texts are never cached, so they are retried on every selection.
                selectedView = CreateIView(step);
                if (selectedView != null)
                {
                    isNewView = true;
                    _views.Add(step.Text, selectedView);
                }
                else
                {
                    this.AssociatedObject.Content = null; //No IView mapped to current step.
                    return;
                }
            }
            if (isNewView)
            {
                // Runs once per cached screen, before the DataSource check.
                selectedView.InitializeViewSource();
            }
            if( selectedView.DataSource != null && selectedView.DataSource != null )
            {
                // There are three cases. A new screen always gets the step and OnViewModelLoaded.
                // A reused screen other than the two connection screens gets the step and
                // RefreshModelLoaded. A reused connection screen gets neither load call.
                if (isNewView)
                {
                    selectedView.SetCurrentStep(step);
                    selectedView.DataSource.OnViewModelLoaded();
                }
                else if (!step.Text.Equals("BI Connections") && !step.Text.Equals("DB Connections"))
                {
                    selectedView.SetCurrentStep(step);
                    selectedView.DataSource.RefreshModelLoaded();
                }
                else
                {
                    // A reused connection screen receives the step only when the key of the first
                    // parameter, as the collection enumerates it, requests a new connection.
                    // Example: Text "BI Connections" with first key "BI_NewConnection" calls
                    // SetCurrentStep; with no parameters or another first key the screen is simply
                    // shown again as it was.
                    if (step.Text == "BI Connections" && step.Parameters.Count > 0)
                    {
                        var parameter = step.Parameters;
                        var res = parameter.ElementAt(0);
                        if (res.Key.Equals("BI_NewConnection"))
                        {
                            selectedView.SetCurrentStep(step);
                        }

                    }
                    // Same rule for the DB screen, keyed on "DB_NewConnection".
                    if (step.Text == "DB Connections" && step.Parameters.Count > 0)
                    {
                        var parameter = step.Parameters;
                        var res = parameter.ElementAt(0);
                        if (res.Key.Equals("DB_NewConnection"))
                        {
                            selectedView.SetCurrentStep(step);
                        }

                    }
                    
                }

            }
            // Content is set in every path that reaches here, including when DataSource is null.
            this.AssociatedObject.Content = selectedView;
        }
        #region [Private methods]

        /// <summary>
        /// Creates the i view.
        /// </summary>
        /// <param name="step">The step.</param>
        /// <returns></returns>
        private IView CreateIView(ProgressBarItem step)
        {
            IView view = null;
            // Each case builds a new screen object, and any other Text yields null, which clears
            // the content. Text must match exactly, including case and spaces, as in "Admin
            // options".
            switch (step.Text)
            {
                case ("Home"):
                    {
                        view = new WelComeTab1();

                        break;
                    }
                case ("BI Connections"):
                    {
                        view = new BIConnContainerView();
                        break;
                    }
                case ("DB Connections"):
                    {
                        view = new DBConnContainerView();
                        break;
                    }
                case ("Run History"):
                    {
                        view = new Selvivik.CommonControls.Views.RunHistorySchedulerView();
                        break;
                    }
                case ("Test Plans"):
                    {
                        view = new TestPlansView();
                        break;
                    }
                case ("Work Area"):
                    {
                        view = new WorkAreaView();
                        break;
                    }
                case ("Scheduler"):
                    {
                        view = new Selvivik.CommonControls.Views.SchedulerView();
                        break;
                    }
                case ("Admin options"):
                    {
                        view = new AccountSettingsView();
                        break;
                    }
                case ("Security"):
                    {
                        view = new SecurityModelContainerView();
                        break;
                    }
            }
            return view;
        }
        #endregion [Private methods]

        public void Dispose()
        {
        }

        #region [DependencyProperties]
        /// <summary>
        /// The current step property
        /// </summary>
        public static readonly DependencyProperty CurrentStepProperty = DependencyProperty.RegisterAttached("CurrentStep", typeof(Selvivik.Entities.ProgressBarItem), typeof(MenuItemControlBehaviour), new PropertyMetadata(new PropertyChangedCallback(OnCurrentStepChanged)));
        #endregion [DependencyProperties]
    }
}
