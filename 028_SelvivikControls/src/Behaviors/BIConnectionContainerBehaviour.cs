/*
 * Swaps the content of a ContentControl to match a progress-bar step whose Text names one of the
 * BI connection screens, creating each screen on first use and reusing it afterwards. A change of
 * CurrentStep goes through the static callback to ApplyCurrentStep. ApplyCurrentStep looks the
 * view up by Text in a per-behaviour cache and builds it with CreateIView on a miss. It then
 * either initialises and loads the data source of a new view or refreshes a reused one, and makes
 * the view the content. The cache exists only after OnAttached, so a step set earlier is ignored
 * by the callback and applied once by OnAttached.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Controls.Views;
using System.Windows.Interactivity;

namespace Selvivik.Controls.Behaviors
{
    class BIConnectionContainerBehaviour : Behavior<ContentControl>
    {
        #region [Backing Fields]

        private Dictionary<string, Selvivik.Entities.IView> _stepsCollection;
        #endregion [Backing Fields]

        /// <summary>
        /// Cache of created views keyed by step Text; it stays null until OnAttached, and
        /// ApplyCurrentStep treats that null as the not-yet-attached signal.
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
            // A null value, which clears the step, is ignored, so the last shown view stays as
            // content.
            if (e.NewValue != null && e.NewValue is ProgressBarItem)
            {
                ProgressBarItem step = (ProgressBarItem)e.NewValue;
                BIConnectionContainerBehaviour myControl = (BIConnectionContainerBehaviour)sender;
                myControl.ApplyCurrentStep(step);
            }
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            // The cache must exist before ApplyCurrentStep runs, otherwise its guard returns early
            // and a step bound before attachment would never be shown.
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
            // Lookup is by the step's Text only, so two steps with equal Text share one view
            // instance; a null result counts as not yet created.
            IView selectedView = _views.GetView(step.Text);
            if (selectedView == null)
            {
                // An unmapped Text leaves nothing in the cache, so the same step goes through
                // CreateIView again each time it is applied.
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
                // Runs once per cached view and before the DataSource check below.
                selectedView.InitializeViewSource();
            }
            if( selectedView.DataSource != null && selectedView.DataSource != null )
            {
                // The step is handed to the view before the load or refresh call, so that call
                // runs after the view already has the new step; first display calls
                // OnViewModelLoaded, a return to a cached view calls RefreshModelLoaded.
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
            // Content is set even when DataSource is null, in which case the view is shown without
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
            // Each call builds a fresh view object, and texts not listed return null. Example:
            // "BI_EditConnection" and then "BI_NewConnection" produce two separate
            // BINewConnection1 instances, since the cache keys on Text.
            switch (step.Text)
            {
                case "BI Connections":
                case "BI_Connections_Main":
                    view = new BIConnections1();
                    break;

                case "BI_EditConnection":
                    view = new BINewConnection1();
                    break;
                case "BI_New_User_Connection":
                case "BI_New_Site_Connection":
                    view = new BINewConnection1();
                    break;

                case "BI_NewConnection":
                    view = new BINewConnection1();
                    break;
            }
            return view;
        }
        #endregion [Private methods]

        #region [DependencyProperties]
        /// <summary>
        /// The current step property
        /// </summary>
        public static readonly DependencyProperty CurrentStepProperty = DependencyProperty.RegisterAttached("CurrentStep", typeof(Selvivik.Entities.ProgressBarItem), typeof(BIConnectionContainerBehaviour), new PropertyMetadata(new PropertyChangedCallback(OnCurrentStepChanged)));
        #endregion [DependencyProperties]
    }
}
