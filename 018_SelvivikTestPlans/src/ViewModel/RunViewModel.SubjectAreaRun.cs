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
        /// Starts every subject-area run item of the model concurrently, in no fixed order.
        /// </summary>
        public async Task SubjectAreaRun(BIModel bi_model, SubjectAreaRunItemCollection run_items)
        {
            Parallel.ForEach(source: run_items, body: async (run_item, loopstate) => {
                // Cancellation is checked before each item starts.
                if (this.VerifyCancellationToken())
                {
                    loopstate.Break();
                    return;
                }
                await this.RunSubjectAreaItemAsync(bi_model, run_item);
            });
        }
        #endregion
    }
}
