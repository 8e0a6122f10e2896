/*
 * Keeps the cancellation source for the test cases' benchmark runs. VerifyCancellationToken
 * reports whether cancellation has been requested on it.
 */
using System.Threading;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    public partial class TestCasesViewModel
    {
        private CancellationTokenSource _Task_Canceller;

        /// <summary>
        /// Cancels the benchmark runs of the test cases.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                // The source is created on first read, and again after the setter stores null, so
                // the getter and VerifyCancellationToken never get null.
                if (_Task_Canceller == null)
                {
                    _Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        private bool VerifyCancellationToken()
        {
            return Task_Canceller.IsCancellationRequested;
        }
    }
}
