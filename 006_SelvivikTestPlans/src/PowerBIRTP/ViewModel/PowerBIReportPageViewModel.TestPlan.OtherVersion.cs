using System.Threading;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Inherited : TestPlan
        private TestPlan _testPlan;
        /// <summary>
        /// Hides the base TestPlan with new, so code that reads through a base-class reference sees
        /// the base value, not this field.
        /// </summary>
        public new TestPlan TestPlan
        {
            get { return _testPlan; }
            set
            {
                if (_testPlan != value)
                {
                    _testPlan = value;
                    RaisePropertyChanged("TestPlan");

                    // Only PowerBI test plans are unpacked here; for any other type the field
                    // keeps the assigned plan and no cancellation source is created. A null value
                    // would throw on this line, since the guard above only compares references.
                    if (_testPlan.TestPlanType == TestPlanType.PowerBI)
                    {
                        //fetched the below information and setting to the Visible/Not Visible
                        _PBITCModel = ((PowerBITestPlan)_testPlan).PBITCModel;
                        // The test case is read from the model taken out of the plan, so the plan
                        // must already carry a PBITCModel with a TestCase, or this line throws.
                        TestCase testCase = _PBITCModel.TestCase;
                        _Tabindex = testCase.TabIndex;
                        // The assigned plan is replaced by the test case's own plan, so after the
                        // setter runs the TestPlan getter may return a different object from the
                        // one passed in, and PropertyChanged has already been raised for the first
                        // one.
                        _testPlan = testCase.TestPlan;
                        // Gives the plan a back-reference to this view model; Dispose never clears
                        // it on the plan side, so the plan keeps this instance reachable as long
                        // as the plan lives.
                        _testPlan.PowerBIRTP = this;
                        // A new source is created each time a PowerBI plan is assigned; a source
                        // made by an earlier assignment is dropped without being cancelled or
                        // disposed.
                        this._Task_Canceller = new CancellationTokenSource();
                    }
                }
            }
        }
        #endregion
    }
}
