using System.Linq;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Builds the run items of the selected subject areas: for each area its folders with at
        /// least one selected column are split into dimension and fact folders, and the logical
        /// queries of the selected test types are created from them. Reads Settings, so they must
        /// be loaded first.
        /// </summary>
        public async Task CreateSubjectAreaRunCollection()
        {
            SubjectAreaRunItemCollection run_collection = new SubjectAreaRunItemCollection();
            await Task.Run(() =>
            {
                foreach (SubjectAreaItem subject_area in SubjectArea_Collection)
                {
                    var folders = subject_area.Children.Where(r => r.Children.Any(c => c.Is_Selected)).ToList();
                    SubjectAreaItemCollection dimensions = new SubjectAreaItemCollection(folders.Where(r => !r.Is_FactFolder));
                    SubjectAreaItemCollection facts = new SubjectAreaItemCollection(folders.Where(r => r.Is_FactFolder));
                    if (dimensions.Count > 0 || facts.Count > 0)
                    {
                        run_collection.Add(CreateLogicalQueriesforSubjectArea(dimensions, facts));
                    }
                }
            });
            SubjectAreaRun_Collection = run_collection;
        }
    }
}
