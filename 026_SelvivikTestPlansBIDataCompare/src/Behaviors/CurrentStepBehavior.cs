/*
 * Swaps the content of a ContentControl to the view that matches the current step of a progress
 * bar. A new CurrentStep value goes through the static change callback to ApplyCurrentStep. That
 * method looks up the view in a cache keyed by step text, and GetIView builds it on the first
 * visit. A view created on this call is initialised and gets OnViewModelLoaded, while a cached
 * view only gets RefreshModelLoaded. For a StartView it also raises a menu-selection event that
 * carries the start view model's test plan.
 */
using Selvivik.Common.Events;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.ViewModel;
using Selvivik.TestPlans.BIDataCompare.Views;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Selvivik.TestPlans.BIDataCompare.Behaviors
{
	public class CurrentStepBehavior : Behavior<ContentControl>
	{
		/// <summary>
		/// Registered with RegisterAttached but read and written through GetValue and SetValue on
		/// the behavior itself. Each different new value runs OnCurrentStepChanged; setting the
		/// same step again does not.
		/// </summary>
		public static readonly DependencyProperty CurrentStepProperty =
			DependencyProperty.RegisterAttached("CurrentStep", typeof(ProgressBarItem), typeof(CurrentStepBehavior), new PropertyMetadata(OnCurrentStepChanged));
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
				CurrentStepBehavior behavior = sender as CurrentStepBehavior;
				behavior.ApplyCurrentStep(progressBarItem);
			}
		}

		private void ApplyCurrentStep(ProgressBarItem step)
		{
			// True only when this call creates the view for the step, so it is loaded once and
			// then only refreshed on later visits.
			bool isLoaded = true;
			if (!StepsCollection.ContainsKey(step.Text))
			{
				IView tc_View = GetIView(step);
				StepsCollection.Add(step.Text, tc_View);
			}
			else
			{
				isLoaded = false;
			}
			// GetIView returns null for step text it does not know, and that null is cached too,
			// so every visit to such a step returns here and leaves the old content showing.
			IView intialView = StepsCollection[step.Text];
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

			if (intialView is StartView)
			{
				StartViewModel startViewModel = (StartViewModel)intialView.DataSource;
				AssociatedObject.Content = intialView;
				EventsHandler.RaiseOnMenuSelectionChanged(this, new
				Common.Events.CommonEventArgs() { Tag = "Properties", Data = startViewModel.Test_Plan, IsInitialize = isLoaded });
			}
			else
			{
				AssociatedObject.Content = intialView;
			}

		}

		private IView GetIView(ProgressBarItem step)
		{
			IView TC_View = null;
			// Matching ignores case: a step titled "Run history" becomes "RUN HISTORY" and gets a
			// RunHistoryView, and any other text yields null.
			switch (step.Text.ToUpper())
			{
				case "START":
					TC_View = new StartView();
					break;
				case "ADD REPORTS":
					TC_View = new AddReports();
					break;
				case "REPORT A":
					TC_View = new SourceReport();
					break;
				case "MAPPING":
					TC_View = new AddReports();
					break;
				case "RUN":
					TC_View = new RunView();
					break;
				case "RUN HISTORY":
					TC_View = new RunHistoryView();
					break;
			}
			return TC_View;
		}
	}
}
