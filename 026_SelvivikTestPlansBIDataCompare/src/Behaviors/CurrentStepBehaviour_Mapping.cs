/*
 * Switches a ContentControl to the view for the current step of a test case, caching one view per
 * test case and step. Each new CurrentStep goes through the static callback to ApplyCurrentStep.
 * That method builds a cache key from the test case id and the step text, and creates the view
 * through GetIView on the first visit. A view created on this call is initialised and gets
 * OnViewModelLoaded, while a cached view only gets RefreshModelLoaded. A step flagged for
 * reopening empties the whole cache first, so every view is rebuilt from scratch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Events;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Selvivik.TestPlans.BIDataCompare.Views;
namespace Selvivik.TestPlans.BIDataCompare.Behaviors
{
    public class CurrentStepBehaviour_Mapping : Behavior<ContentControl>
    {
        public static readonly DependencyProperty CurrentStepProperty =
            DependencyProperty.RegisterAttached("CurrentStep", typeof(ProgressBarItem), typeof(CurrentStepBehaviour_Mapping), new PropertyMetadata(OnCurrentStepChanged));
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
        static private void OnCurrentStepChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && e.NewValue is ProgressBarItem)
            {
                ProgressBarItem progressBarItem = e.NewValue as ProgressBarItem;
                CurrentStepBehaviour_Mapping behavior = sender as CurrentStepBehaviour_Mapping;
                behavior.ApplyCurrentStep(progressBarItem);
            }
        }

        private void ApplyCurrentStep(ProgressBarItem step)
        {
            // Dropping every cached view makes this step and every later one count as first
            // visits, so each runs InitializeViewSource and OnViewModelLoaded again.
            if (step.Is_ReopenTc)
            {
                StepsCollection.Clear();

            }
            bool isLoaded = true;
            // With parameters the key is prefixed by the test case id, so the same step in two
            // test cases gets two views. For example, id 7 and step "Mapping" give "7_Mapping";
            // with no parameters the key is just "Mapping".
            string jsonString = step.Text;
            if (step.Parameters.Count > 0)
			{
				// Assumes that whenever any parameter is present, one of them is stored under
				// "DataCompareModel" and holds a DataCompareModel.
				jsonString = ((DataCompareModel)step.Parameters["DataCompareModel"]).TestCaseId.ToString() + "_" + jsonString;
			}
            if (!StepsCollection.ContainsKey(jsonString))
            {
                IView tc_View = GetIView(step);
                StepsCollection.Add(jsonString, tc_View);
            }
            else
            {
                isLoaded = false;
            }
            // A null view is cached like any other, so a step that GetIView cannot map keeps
            // returning here on every visit until the cache is cleared.
            IView intialView = StepsCollection[jsonString];
            if (intialView == null)
            {
                return;
            }
            if (isLoaded)
            {
                intialView.InitializeViewSource();
            }
            if (intialView.DataSource != null && intialView.DataSource != null)
            {
                intialView.SetCurrentStep(step);
                if (isLoaded)
                {
                    intialView.DataSource.OnViewModelLoaded();
                }
                else
                {
                    intialView.DataSource.RefreshModelLoaded();
                }
            }

            // Runs for both new and cached views, so returning to a step shows the same view
            // instance it had before.
            AssociatedObject.Content = intialView;
        }

        private IView GetIView(ProgressBarItem step)
        {
            IView TC_View = null;
            // The comparison is case-sensitive and exact: any type other than "TC" gets no view at
            // all.
            if (step.Tc_Type.Equals("TC"))
            {
                // Several step names map to the same view type, for example "DATASET" and "QUERY",
                // but each cache key still gets its own separate instance.
                switch (step.Text.ToUpper())
                {
                    case "REPORT":
                        TC_View = new SourceReport();
                        break;
                    case "REPORT A":
                        TC_View = new SourceReport();
                        break;
                    case "REPORT B":
                        TC_View = new TargetReport();
                        break;
                    case "DATASET":
                        TC_View = new TargetReport();
                        break;
                    case "QUERY":
                        TC_View = new TargetReport();
                        break;
                    case "TRANSFORM":
                        TC_View = new QueryView();
                        break;
                    case "MAPPING":
                        TC_View = new ValueMapping();
                        break;
                    case "TEST RUN":
                        TC_View = new RunTestCase();
                        break;
                }

            }
            return TC_View;
        }
    }
}
