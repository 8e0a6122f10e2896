using System.Threading.Tasks;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        #region tasks  
        /// <summary>
        /// Runs every subject-area run item of the model concurrently, in no fixed order, and ends when all have finished.
        /// </summary>
        public async Task SubjectAreaRun(BIModel bi_model, SubjectAreaRunItemCollection run_items)
        {
            Parallel.ForEach(source: run_items, body: (run_item, loopstate) => {
                // Cancellation is checked before each item starts.
                if (this.VerifyCancellationToken())
                {
                    loopstate.Break();
                    return;
                }
                this.RunSubjectAreaItemAsync(bi_model, run_item).GetAwaiter().GetResult();
            });
        }
        #endregion
    }
}
