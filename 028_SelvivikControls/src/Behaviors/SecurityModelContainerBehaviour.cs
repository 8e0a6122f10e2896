/*
 * Shows in a ContentControl the security-model screen that matches a progress-bar step, creating
 * each screen on first use and reusing it afterwards. A change of CurrentStep goes through the
 * static callback to ApplyCurrentStep, which looks the screen up by Text in a per-behaviour cache
 * and builds missing ones with CreateIView. A new screen's data source is initialised and loaded,
 * while a reused one is refreshed. OnAttached creates the cache and then applies the step already
 * set, since earlier changes are dropped by the guard.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Controls.Views;
using System.Windows.Interactivity;

namespace Selvivik.Controls.Behaviors
{
    class SecurityModelContainerBehaviour : Behavior<ContentControl>
    {
        #region [Backing Fields]

        private Dictionary<string, Selvivik.Entities.IView> _stepsCollection;
        #endregion [Backing Fields]

        /// <summary>
        /// Cache of screens keyed by step Text; null until OnAttached.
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
            // A null value is ignored, so clearing the step keeps the last screen shown.
            if (e.NewValue != null && e.NewValue is ProgressBarItem)
            {
                ProgressBarItem step = (ProgressBarItem)e.NewValue;
                SecurityModelContainerBehaviour myControl = (SecurityModelContainerBehaviour)sender;
                myControl.ApplyCurrentStep(step);
            }
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            _views = new IViewCollection();
            ApplyCurrentStep(CurrentStep);
        }
        /// <summary>
        /// Applies the currently selected progress bar item.
        /// </summary>
        /// <param name="step">The currently selected progress bar item.</param>
        private void ApplyCurrentStep(ProgressBarItem step)
        {
            // Before attachment the cache is null, so a step set early waits for OnAttached.
            if (step == null || _views == null)
            {
                return;
            }
            bool isNewView = false;
            // Steps with equal Text share one cached screen.
            IView selectedView = _views.GetView(step.Text);
            if (selectedView == null)
            {
                // An unmapped Text is never cached and is retried on every apply.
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
                // The step reaches the screen before OnViewModelLoaded (first display) or
                // RefreshModelLoaded (reuse) is called.
                selectedView.SetCurrentStep(step);
                if (isNewView)
                {
                    selectedView.DataSource.OnViewModelLoaded();
                }
                else
                {
                    selectedView.DataSource.RefreshModelLoaded();
                }
                
            }
            // Set even when DataSource is null, in which case the screen is shown without
            // receiving the step.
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
            // "SecurityModel_Main" and "Security Models" both give the list screen.
            // "SecurityModel_Edit" and "SecurityModel_New" each build their own SecurityModel_New
            // instance, because the cache keys on Text; other texts return null.
            switch (step.Text)
            {
                case "SecurityModel_Main":
                case "Security Models":
                    view = new SecurityModel_List();
                    break;

                case "SecurityModel_Edit":
                    view = new SecurityModel_New();
                    break;

                case "SecurityModel_New":
                    view = new SecurityModel_New();
                    break;
            }
            return view;
        }
        #endregion [Private methods]

        #region [DependencyProperties]
        /// <summary>
        /// The current step property
        /// </summary>
        public static readonly DependencyProperty CurrentStepProperty = DependencyProperty.RegisterAttached("CurrentStep", typeof(Selvivik.Entities.ProgressBarItem), typeof(SecurityModelContainerBehaviour), new PropertyMetadata(new PropertyChangedCallback(OnCurrentStepChanged)));
        #endregion [DependencyProperties]
    }
}
