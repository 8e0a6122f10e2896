/*
 * Swaps the content of the ContentControl it is attached to whenever its CurrentStep value
 * changes. It builds one view per step text and reuses that view afterwards. The property-changed
 * callback forwards the new step to ApplyCurrentStep. That method looks up or creates the view
 * through GetIView, initializes a new view once, passes the step to the view, and tells the view's
 * data source whether this is a first load or a revisit. StepsCollection is the cache shared
 * across all changes on one behavior instance.
 */
using Selvivik.Entities;
using Selvivik.TestPlans.Rules.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Selvivik.TestPlans.Rules.Behaviors
{
    public class CurrentStepBehavior : Behavior<ContentControl>
    {
        public static readonly DependencyProperty CurrentStepProperty =
            DependencyProperty.RegisterAttached("CurrentStep", typeof(ProgressBarItem), typeof(CurrentStepBehavior), new PropertyMetadata(OnCurrentStepChanged));

        /// <summary>
        /// Cache of views keyed by step text. The getter creates it lazily, so reading through the
        /// property never yields null; if a caller assigns null, the next read builds a fresh empty
        /// dictionary.
        /// </summary>
        private Dictionary<string, IView> _stepsCollection;
        public Dictionary<string, IView> StepsCollection
        {
            get
            {
                if (this._stepsCollection == null)
                {
                    this._stepsCollection = new Dictionary<string, IView>();
                }
                return this._stepsCollection;
            }
            set
            {
                this._stepsCollection = value;
            }
        }

        public ProgressBarItem CurrentStep
        {
            get { return (ProgressBarItem)GetValue(CurrentStepProperty); }
            set { SetValue(CurrentStepProperty, value); }
        }

        /// <summary>
        /// Acts only on a non-null ProgressBarItem, so a null step leaves the current content in
        /// place. The sender is cast to CurrentStepBehavior, so the property is expected to be set
        /// on a behavior instance.
        /// </summary>
        private static void OnCurrentStepChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && e.NewValue is ProgressBarItem)
            {
                var step = (ProgressBarItem)e.NewValue;

                var viewAttachedControl = (CurrentStepBehavior)sender;

                viewAttachedControl.ApplyCurrentStep(step);
            }
        }

        private void ApplyCurrentStep(ProgressBarItem step)
        {
            /*
                - First time, InitializeViewSource will be called for view :)
                - Apply that view as the content of 'ContentControl' which was attached to this behavior.
            */

            bool isNeedToInitilize = true;

            IView view;

            // Keys are compared as exact text while GetIView upper-cases, so "Start" and "START"
            // create separate entries with separate views. When GetIView returns null for an
            // unknown step, that null is still cached, so every later visit to that step also
            // returns early at the null check below.
            if (!this.StepsCollection.ContainsKey(step.Text))
            {
                view = GetIView(step);
                this.StepsCollection.Add(step.Text, view);
            }
            else
            {
                isNeedToInitilize = false;
            }

            var viewInFocus = this.StepsCollection[step.Text];

            if (viewInFocus == null)
            {
                return;
            }

            // A view created now gets InitializeViewSource and, if its data source is an
            // IViewModel, OnViewModelLoaded. A cached view skips initialization and gets
            // RefreshModelLoaded instead, so the state it built earlier is kept.
            if (isNeedToInitilize)
            {
                viewInFocus.InitializeViewSource();
            }

            if (viewInFocus.DataSource != null && (viewInFocus.DataSource as IViewModel != null))
            {

                viewInFocus.SetCurrentStep(step);

                if (isNeedToInitilize)
                {
                    viewInFocus.DataSource.OnViewModelLoaded();
                }
                else
                {
                    viewInFocus.DataSource.RefreshModelLoaded();
                }
            }

            this.AssociatedObject.Content = viewInFocus;
        }

        private IView GetIView(ProgressBarItem step)
        {
            IView view = null;

            switch (step.Text.ToUpper())
            {
                case "START":
                    view = new StartView();
                    break;
                case "RULE":
                    view = new RuleView();
                    break;
            }

            return view;
        }
    }
}
