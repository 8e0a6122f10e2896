/*
 * Shows, inside a ContentControl, the view for the step held in the attached CurrentStep property,
 * keeping one view per task id. A change to CurrentStep goes through OnCurrentStepChanged to
 * ApplyCurrentStep. ApplyCurrentStep looks the view up in the _views cache, builds it from the
 * step text through CreateIView when it is missing, and then sets it as the control's content.
 * Views are only built after OnAttached has created the cache, so OnAttached replays any step set
 * before then.
 */
using System;
using System.Collections.Generic;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.Behaviors
{
    public class CurrentTaskBehavior : Behavior<ContentControl>
    {
        /// <summary>
        /// Registered as attached, but read and written here through the behavior's own GetValue
        /// and SetValue; each change fires OnCurrentStepChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentStepProperty = DependencyProperty.RegisterAttached(nameof(CurrentStep), typeof(ProgressBarItem), typeof(CurrentTaskBehavior), new PropertyMetadata(new PropertyChangedCallback(CurrentTaskBehavior.OnCurrentStepChanged)));

        private Dictionary<string, IView> _stepsCollection;
        /// <summary>
        /// Cache of built views keyed by the step's TaskId; it stays null until OnAttached, so
        /// ApplyCurrentStep does nothing before then.
        /// </summary>
        private IViewCollection _views;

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
            set => this._stepsCollection = value;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this._views = new IViewCollection();
            this.ApplyCurrentStep(this.CurrentStep);
        }

        public ProgressBarItem CurrentStep
        {
            get => (ProgressBarItem)this.GetValue(CurrentTaskBehavior.CurrentStepProperty);
            set => this.SetValue(CurrentTaskBehavior.CurrentStepProperty, (object)value);
        }

        private static void OnCurrentStepChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // A null value is ignored, so clearing CurrentStep leaves the last view on screen.
            if (e.NewValue == null || !(e.NewValue is ProgressBarItem))
            {
                return;
            }
            ProgressBarItem newValue = (ProgressBarItem)e.NewValue;
            ((CurrentTaskBehavior)sender).ApplyCurrentStep(newValue);
        }

        private void ApplyCurrentStep(ProgressBarItem step)
        {
            if (step == null || this._views == null)
            {
                return;
            }
            // The cache key is the TaskId parameter as a string, so two steps with the same TaskId
            // share one view instance.
            string str = step.Parameters.GetParameterValue("TaskId").ToString();
            bool flag = false;
            IView iview = this._views.GetView(str);
            if (iview == null)
            {
                iview = this.CreateIView(step);
                if (iview != null)
                {
                    flag = true;
                    this._views.Add(str, iview);
                }
                else
                {
                    // An unknown step text clears the content and caches nothing, so a later visit
                    // to that step tries to build the view again.
                    this.AssociatedObject.Content = (object)null;
                    return;
                }
            }
            // A new view gets its data source set up and later OnViewModelLoaded; a cached one
            // only gets RefreshModelLoaded. Both receive the step first through SetCurrentStep.
            if (flag)
            {
                iview.InitializeViewSource();
            }
            if (iview.DataSource != null && iview.DataSource != null)
            {
                iview.SetCurrentStep(step);
                if (flag)
                {
                    iview.DataSource.OnViewModelLoaded();
                }
                else
                {
                    iview.DataSource.RefreshModelLoaded();
                }
            }
            this.AssociatedObject.Content = (object)iview;
        }

        private IView CreateIView(ProgressBarItem step)
        {
            IView iview;
            // Matching ignores case: "Open" and "OPEN" both give an OpenTaskView, and any other
            // text gives null.
            switch (step.Text.ToUpper())
            {
                case "LOGIN":
                    iview = (IView)new StartView();
                    break;
                case "OPEN":
                    iview = (IView)new OpenTaskView();
                    break;
                case "GET":
                    iview = (IView)new GetTaskView();
                    break;
                case "SWITCH":
                    iview = (IView)new SwitchTaskView();
                    break;
                default:
                    iview = (IView)null;
                    break;
            }
            return iview;
        }
    }
}
