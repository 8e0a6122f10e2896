/*
 * Builds the view for a cross-environment BI test plan, using a BICrossEnvironmentViewModel as the
 * view's DataContext. The parameterless GetTestPlan starts with a blank view model. The overload
 * fills one from a stored TestPlan: the site tabs, the catalog settings, the two BI connections
 * and the selected step. Execute and Reset do nothing.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Selvivik.TestPlans
{
    public class BICrossEnvironment : ITestPlanTask
    {
        public void Execute()
        {
        }

        public void Reset()
        {
        }
        public object GetTestPlan()
        {
            BICrossEnvironmentView view = new BICrossEnvironmentView()
            {
                DataContext = new BICrossEnvironmentViewModel()
            };

            return view;
        }
        /// <summary>
        /// Expects a TestPlan: any other type throws InvalidCastException, and a null argument
        /// throws when Id is read.
        /// </summary>
        public object GetTestPlan(object testPlan)
        {

            BICrossEnvironmentView view = new BICrossEnvironmentView();
            BICrossEnvironmentViewModel viewModel;

            TestPlan plan = (TestPlan)testPlan;

            // A positive Id loads the plan through the view model's plan constructor; otherwise
            // the plan is only attached to a default view model.
            if (plan.Id > 0)
            {
                viewModel = new BICrossEnvironmentViewModel(plan);
            }
            else
            {
                viewModel = new BICrossEnvironmentViewModel();
                viewModel.TestPlan = plan;
            }
            viewModel.Tab_Site = plan.Site_Name_One;
            viewModel.Tab_Site_Two = plan.Site_Name_Two;

            CatalogSettings settings = new CatalogSettings();
            settings.LoadSettings(plan.Settings);
            viewModel.Settings = settings;


            // Selects the first step, or null when there are no steps; a saved plan may switch
            // this to step 1 further down.
            viewModel.SelectedProgressItem = viewModel.TestPlanSteps.FirstOrDefault();

            if (plan.BIModel != null)
            {
                // Finds the entry in BICollection with the stored model's Id, so the selection is
                // one of the collection's own items.
                BIModel b = viewModel.BICollection.Where(m => m.Id == plan.BIModel.Id).FirstOrDefault();

                if (b != null)
                {
                    viewModel.BIConnectionOneR = b;
                }
                else
                {
                    // An unmatched Id falls back to the first entry here and to the last entry for
                    // connection two; a null stored model leaves the connection unchanged.
                    viewModel.BIConnectionOneR = viewModel.BICollection.FirstOrDefault();
                }
            }
            if (plan.BIModelTwo != null)
            {
                BIModel b = viewModel.BICollection.Where(m => m.Id == plan.BIModelTwo.Id).FirstOrDefault();

                if (b != null)
                {
                    viewModel.BIConnectionTwoR = b;
                }
                else
                {
                    viewModel.BIConnectionTwoR = viewModel.BICollection.LastOrDefault();
                }
            }

            viewModel.Settings.LoadSettings(plan.Settings);

            viewModel.isBenchmarkChecked = viewModel.Settings.isBenchmarkChecked;
            viewModel.BIConnectionTwo = viewModel.Settings.BIModel;

            if (viewModel.TestPlan.Id > 0)
            {
                // Both sides are upper-cased, so the "Properties" child matches in any letter
                // case; the result is null if there is no such child.
                viewModel.SelectedDCITEM = viewModel.Root.Children.Where(r => r.Header.ToUpper() == "Properties".ToUpper()).FirstOrDefault();
                var selectedStep = viewModel.TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();

                if (selectedStep != null)
                {
                    viewModel.SelectedProgressItem = selectedStep;
                }
            }
            view.DataContext = viewModel;
            return view;
        }
    }
}
