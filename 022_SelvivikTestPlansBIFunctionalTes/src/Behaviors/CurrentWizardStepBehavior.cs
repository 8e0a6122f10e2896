/*
 * Shows, inside a ContentControl, the wizard view for the step held in the attached CurrentStep
 * property, building each view once and reusing it. OnCurrentStepChanged passes every non-null
 * step to ApplyCurrentStep. ApplyCurrentStep looks the view up in StepsCollection by the step's
 * text, builds it through GetIView on a first visit, and sets it as the control's content. There
 * is no OnAttached override, so the cache fills from the first change onward.
 */
using Selvivik.CommonControls.Views;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.Behaviors
{
    public class CurrentWizardStepBehavior : Behavior<ContentControl>
    {
        public static readonly DependencyProperty CurrentStepProperty = DependencyProperty.RegisterAttached(nameof(CurrentStep), typeof(ProgressBarItem), typeof(CurrentWizardStepBehavior), new PropertyMetadata(new PropertyChangedCallback(CurrentWizardStepBehavior.OnCurrentStepChanged)));

        private Dictionary<string, IView> _stepsCollection;

        /// <summary>
        /// Created on first read; a dictionary assigned from outside replaces it and is used as the
        /// cache from then on.
        /// </summary>
        public Dictionary<string, IView> StepsCollection
        {
            get
            {
                if (this._stepsCollection == null)
                    this._stepsCollection = new Dictionary<string, IView>();
                return this._stepsCollection;
            }
            set => this._stepsCollection = value;
        }

        public ProgressBarItem CurrentStep
        {
            get => (ProgressBarItem)this.GetValue(CurrentWizardStepBehavior.CurrentStepProperty);
            set => this.SetValue(CurrentWizardStepBehavior.CurrentStepProperty, (object)value);
        }

        private static void OnCurrentStepChanged(
          DependencyObject sender,
          DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || !(e.NewValue is ProgressBarItem))
                return;
            ProgressBarItem newValue = (ProgressBarItem)e.NewValue;
            ((CurrentWizardStepBehavior)sender).ApplyCurrentStep(newValue);
        }

        private void ApplyCurrentStep(ProgressBarItem step)
        {
            // flag stays true only on a first visit, when the view must have its data source set
            // up and get OnViewModelLoaded; revisits get RefreshModelLoaded instead.
            bool flag = true;
            IView iview;
            // The key is the raw text, so "Run" and "RUN" get separate cached views even though
            // GetIView maps both to a RunView.
            if (!this.StepsCollection.ContainsKey(step.Text))
            {
                iview = this.GetIView(step);
                // A null from GetIView is cached too, so a step with unknown text leaves the
                // content unchanged on this visit and every later one.
                this.StepsCollection.Add(step.Text, iview);
            }
            else
            {
                iview = this.StepsCollection[step.Text];
                flag = false;
            }
            if (iview == null) return;
            if (flag)
                iview.InitializeViewSource();
            if (iview.DataSource != null && iview.DataSource != null)
            {
                iview.SetCurrentStep(step);
                if (flag)
                    iview.DataSource.OnViewModelLoaded();
                else
                    iview.DataSource.RefreshModelLoaded();
            }
            this.AssociatedObject.Content = (object)iview;
        }

        private IView GetIView(ProgressBarItem step)
        {
            IView iview;
            // Case-insensitive map from step text to view; for example "Run History" becomes "RUN
            // HISTORY" and gives a RunHistoryView.
            switch (step.Text.ToUpper())
            {
                case "START":
                    iview = (IView)new StartView();
                    break;
                case "CREATE TESTS":
                    iview = (IView)new TableauViewsWizard();
                    break;
                case "ADD VIEWS":
                    iview = (IView)new TestCasesView();
                    break;
                case "MAPPING":
                    iview = (IView)new RunViewsMapping();
                    break;
                case "RUN":
                    iview = (IView)new RunView();
                    break;
                case "RUN HISTORY":
                    iview = (IView)new RunHistoryView();
                    break;
                default:
                    iview = (IView)null;
                    break;
            }
            return iview;
        }
    }
}
