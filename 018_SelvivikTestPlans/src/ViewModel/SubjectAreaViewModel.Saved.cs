using System.Threading.Tasks;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel
    {
        /// <summary>
        /// Reads the subject areas from the connection; with applySaved the selections the plan
        /// has stored are marked in the tree read.
        /// </summary>
        public async Task CreateSubjectAreaCollection(bool applySaved)
        {
            await CreateSubjectAreaCollection();
            BIModel model = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser) as BIModel;
            if (applySaved && model != null && Test_Plan.Id > 0)
            {
                SubjectAreaItemCollection stored = await DBHelper.GetSubjectAreaTestCase(model, Test_Plan.Id);
                DBHelper.ApplySavedSelections(SubjectArea_Collection_Main, stored);
                SubjectArea_Collection_Main = SubjectArea_Collection_Main;
                CurrentStep.Parameters.SetParameterValue(ConstantNames.SubjectArea_Collection, SubjectArea_Collection);
            }
        }

        /// <summary>Asks the plan's host to go on to the Run step, with this step's parameters.</summary>
        private void RaiseOnViewModelNavigated()
        {
            CurrentStep.NavigateToName = "Run";
            EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
        }
    }
}
