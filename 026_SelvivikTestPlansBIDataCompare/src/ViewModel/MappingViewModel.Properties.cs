using Selvivik.Common;
using Selvivik.Data;
using Selvivik.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class MappingViewModel : SelvivikViewModelBase, IViewModel
    {
        private ProgressBarItem _currentStep;
        private KeyValuePair<string, string> _key_Column_Value_One;
        private KeyValuePair<string, string> _key_Column_Value_Two;

        /// <summary>
        /// The step of the mapping wizard shown.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// The key column chosen on the source side ("NA" while none is chosen).
        /// </summary>
        public KeyValuePair<string, string> Key_Column_Value_One
        {
            get { return _key_Column_Value_One; }
            set
            {
                _key_Column_Value_One = value;
                OnPropertyChanged(() => Key_Column_Value_One);
            }
        }

        /// <summary>
        /// The key column chosen on the target side ("NA" while none is chosen).
        /// </summary>
        public KeyValuePair<string, string> Key_Column_Value_Two
        {
            get { return _key_Column_Value_Two; }
            set
            {
                _key_Column_Value_Two = value;
                OnPropertyChanged(() => Key_Column_Value_Two);
            }
        }

        /// <summary>
        /// Stores the plan: a plan without an Id is inserted, any other updated. On the server the
        /// plan is not stored from here.
        /// </summary>
        private async Task SaveTestPlanData()
        {
            if (Test_Plan == null || GlobalSharedData.Instance.IsServer)
            {
                return;
            }
            await Task.Run(() =>
            {
                if (Test_Plan.Id == 0)
                {
                    TestPlanManager.SaveToDataBase(Test_Plan);
                }
                else
                {
                    TestPlanManager.UpdateToDatabase(Test_Plan);
                }
            });
        }
    }
}
