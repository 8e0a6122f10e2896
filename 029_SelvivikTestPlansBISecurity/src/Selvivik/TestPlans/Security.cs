/*
 * Builds the BI security test plan view, either with a blank view model or restored from a
 * TestPlan. Restoring loads the plan's settings string and reselects two BI models from
 * BICollection by Mapping and Name. For a plan with a positive Id it also selects the Properties
 * node and publishes step 1 through the application event aggregator.
 */
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model.Security;
using Selvivik.Entities;
using Selvivik.TestPlans.BISecurity.Behaviours;
using Selvivik.TestPlans.BISecurity.ViewModel;
using Selvivik.TestPlans.BISecurity.Views;
using System;
using System.Linq;

namespace Selvivik.TestPlans
{
	public class Security : ITestPlanTask
	{
		public void Execute()
		{
		}

		public object GetTestPlan()
		{
			return new BISecurityView()
			{
				DataContext = new SecurityViewModel()
			};
		}

		public object GetTestPlan(object testPlan)
		{
			var biconnectionFieldSetting = new BISecurityView();

			// Any argument that is not a TestPlan makes this cast throw InvalidCastException.
			TestPlan plan = (TestPlan)testPlan;
			SecurityViewModel viewModel = new SecurityViewModel()
			{
				TestPlan = plan
			};

			SecuritySettings settings = new SecuritySettings();
			// A null or empty settings string leaves the defaults of a new SecuritySettings in
			// place.
			if (!string.IsNullOrEmpty(plan.Settings))
				settings.LoadSettings(plan.Settings);
			viewModel.Settings = settings;

			if (plan.BIModel != null)
			{
				var model = viewModel.BICollection.Where(c => c.Mapping == plan.BIModel.Mapping && c.Name == plan.BIModel.Name).FirstOrDefault();
				if (model != null)
					viewModel.Selected_bIConnection = model;
				else
					viewModel.Selected_bIConnection = viewModel.BICollection.FirstOrDefault();
			}

			if (plan.BIModelTwo != null)
			{
				var model = viewModel.BICollection.Where(c => c.Mapping == plan.BIModelTwo.Mapping && c.Name == plan.BIModelTwo.Name).FirstOrDefault();
				// Unmatched models fall back differently: the connection to the first entry and
				// the user to the last, so with two entries the two default to different models.
				if (model != null)
					viewModel.Selected_bIUser = model;
				else
					viewModel.Selected_bIUser = viewModel.BICollection.LastOrDefault();
			}


			if (viewModel.TestPlan.Id > 0)
			{
				// Upper-casing both sides makes the header match case-insensitive.
				viewModel.SelectedDCITEM = viewModel.Root.Children.Where(r => r.Header.ToUpper() == "Properties".ToUpper()).FirstOrDefault();
				var progressBarItem = viewModel.TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
				if (progressBarItem != null)
				{
					viewModel.CurrentStep = progressBarItem;
					EventAggManager.Publish(viewModel.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);

				}

			}
			biconnectionFieldSetting.DataContext = viewModel;
			return biconnectionFieldSetting;
		}

		public void Reset()
		{
		}
	}
}
