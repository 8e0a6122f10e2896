/*
 * Builds the screen for a data-compare test plan by pairing a BIDataCompareView with a
 * DataCompareViewModel. The parameterless GetTestPlan gives a blank model. The overload takes a
 * stored TestPlan, loads its settings and restores its two BI connections and one database
 * connection from the model's collections. For a plan with a positive Id it also opens the
 * Properties node and publishes step 1.
 */
namespace Selvivik.TestPlans
{
    using System;
    using System.Linq;
    using Selvivik.TestPlans.BIDataCompare.ViewModel;
    using Selvivik.TestPlans.BIDataCompare.Views;
    using Selvivik.TestPlans.BIDataCompare.Behaviors;
    using Selvivik.Entities;
    using Selvivik.Common.Events;
    using Selvivik.CommonControls.Model.DataCompare;

    public class DataCompare : ITestPlanTask
    {
        public void Execute()
        {
        }

        public void Reset()
        {
        }

        public object GetTestPlan()
        {
            return new BIDataCompareView() { DataContext = new DataCompareViewModel() };
        }


        public object GetTestPlan(object testPlan)
        {
            BIDataCompareView view = new BIDataCompareView();
            // The cast throws InvalidCastException for anything that is not a TestPlan.
            TestPlan plan = (TestPlan)testPlan;
            DataCompareViewModel context = new DataCompareViewModel() { TestPlan = plan };
            DataCompareSettings settings = new DataCompareSettings();
            settings.LoadSettings(plan.Settings);


            context.Settings = settings;

            if (plan.BIModel != null)
            {
                // A BI connection must match on both Mapping and Name; if none does, the first
                // entry is used, or null when BICollection is empty.
                BIModel mCon = context.BICollection.Where(c => c.Mapping == plan.BIModel.Mapping && c.Name == plan.BIModel.Name).FirstOrDefault();
                if (mCon != null)
                {
                    context.Selected_bIConnection_one = mCon;
                }
                else
                {
                    context.Selected_bIConnection_one = context.BICollection.FirstOrDefault();
                }

            }

            if (plan.BIModelTwo != null)
            {
                BIModel mConTwo = context.BICollection.Where(c => c.Mapping == plan.BIModelTwo.Mapping && c.Name == plan.BIModelTwo.Name).FirstOrDefault();
                if (mConTwo != null)
                {
                    context.Selected_bIConnection_Two = mConTwo;
                }
                else
                {
                    context.Selected_bIConnection_Two = context.BICollection.FirstOrDefault();
                }



            }

            if (plan.DBModel != null)
            {
                // DBCollection is reloaded before the lookup, and database connections match on
                // Name only.
                context.ReloadDbConnections();
                DBModel dConnection = context.DBCollection.Where(c => c.Name == plan.DBModel.Name).FirstOrDefault();
                if (dConnection != null)
                {
                    context.Selected_DBConnection = dConnection;

                }
                else
                {
                    context.Selected_DBConnection = context.DBCollection.FirstOrDefault();
                }
                
   


            }


            if (context.TestPlan.Id > 0)
            {
                // The header compare ignores case, so a node titled "PROPERTIES" also matches.
                context.SelectedDCITEM = context.Root.Children.Where(r => r.Header.ToUpper() == "Properties".ToUpper()).FirstOrDefault();

                // Step 1 becomes current only if TestPlanSteps holds an item with that Id;
                // otherwise nothing is published.
                ProgressBarItem currentStep = context.TestPlanSteps.Where(s => s.Id == 1).FirstOrDefault();
                if (currentStep != null)
                {
                    context.CurrentStep = currentStep;
                    EventAggManager.Publish(context.CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                }


            }

            // DataContext is assigned only after every selection above has been made.
            view.DataContext = context;

            return view;
        }

    }
}
