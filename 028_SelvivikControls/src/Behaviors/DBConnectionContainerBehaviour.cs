/*
 * Shows in a ContentControl the view matching a progress-bar step for the DB connection screens,
 * creating each view on first use and reusing it afterwards. A change of CurrentStep goes through
 * the static callback to ApplyCurrentStep. ApplyCurrentStep consults a per-behaviour cache keyed
 * by step Text and builds missing views with CreateIView. It then loads the data source of a new
 * view or refreshes a reused one before making it the content. OnAttached creates the cache and
 * then applies whatever step is already set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Controls.Views;
using System.Windows.Interactivity;

namespace Selvivik.Controls.Behaviors
{
    class DBConnectionContainerBehaviour : Behavior<ContentControl>
    {
        #region [Backing Fields]

        private Dictionary<string, Selvivik.Entities.IView> _stepsCollection;
        #endregion [Backing Fields]

        /// <summary>
        /// Created in OnAttached, which runs after AssociatedObject has been assigned, so the cache
        /// is present whenever the AssociatedObject guard in ApplyCurrentStep passes.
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
            // A null value is ignored, so clearing the step keeps the last view on screen.
            if (e.NewValue != null && e.NewValue is ProgressBarItem)
            {
                ProgressBarItem step = (ProgressBarItem)e.NewValue;
                DBConnectionContainerBehaviour myControl = (DBConnectionContainerBehaviour)sender;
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
            // The guard checks AssociatedObject rather than the cache: before attachment it is
            // null, so a step set early is skipped here and picked up by OnAttached.
            if (step == null || this.AssociatedObject == null)
            {
                return;
            }
            bool isNewView = false;
            // Views are cached by Text alone; steps with equal Text reuse one instance.
            IView selectedView = _views.GetView(step.Text);
            if (selectedView == null)
            {
                // An unmapped Text is never cached, so it is retried through CreateIView on every
                // apply.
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
                // Runs once per cached view, before the DataSource check.
                selectedView.InitializeViewSource();
            }
            if( selectedView.DataSource != null && selectedView.DataSource != null )
            {
                // The view gets the step before OnViewModelLoaded (first display) or
                // RefreshModelLoaded (reuse) runs.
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
            // Set even when DataSource is null, in which case the view is shown without receiving
            // the step.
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
            // Texts not listed return null. "BI_New_User_Connection" maps to a BINewConnection1
            // here too; "DB_EditConnection" and "DB_NewConnection" each get their own DB_Conn_New
            // instance because the cache keys on Text.
            switch (step.Text)
            {
                case "DB Connections":
                case "DB Connections_Main":
                    view = new DBConnections();
                    break;

                case "DB_EditConnection":
                    view = new DB_Conn_New();
                    break;
                case "BI_New_User_Connection":
                    view = new BINewConnection1();
                    break;

                case "DB_NewConnection":
                    view = new DB_Conn_New();
                    break;
            }
            return view;
        }
        #endregion [Private methods]

        #region [DependencyProperties]
        /// <summary>
        /// The current step property
        /// </summary>
        public static readonly DependencyProperty CurrentStepProperty = DependencyProperty.RegisterAttached("CurrentStep", typeof(Selvivik.Entities.ProgressBarItem), typeof(DBConnectionContainerBehaviour), new PropertyMetadata(new PropertyChangedCallback(OnCurrentStepChanged)));
        #endregion [DependencyProperties]
    }
}
