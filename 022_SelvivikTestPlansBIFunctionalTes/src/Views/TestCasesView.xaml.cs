/*
 * The step's view keeps its view model as its DataContext. InitializeViewSource puts a fresh
 * TestCasesViewModel there, and SetCurrentStep then hands that model the step to show, so the two
 * must be called in that order.
 */
using System;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.Views
{
    /// <summary>
    /// The "Add views" step: the plan's test cases beside the selected case's host control.
    /// </summary>
    public partial class TestCasesView : UserControl, IView
    {
        public TestCasesView()
        {
            InitializeComponent();
        }

        public IViewModel DataSource
        {
            get { return this.DataContext as IViewModel; }
            set { this.DataContext = (Object)value; }
        }

        public void InitializeViewSource()
        {
            DataSource = new TestCasesViewModel();
        }

        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            // If the DataContext holds anything other than a TestCasesViewModel, or nothing at
            // all, the step is not set.
            if (DataSource is TestCasesViewModel testCasesViewModel)
            {
                testCasesViewModel.CurrentStep = currentStep;
            }
        }
    }
}
