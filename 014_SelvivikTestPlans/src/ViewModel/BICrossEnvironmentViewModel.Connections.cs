using System.Collections.Generic;
using System.Linq;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel
    {
        private BIModel _bIConnectionOneR;
        private BIModel _bIConnectionTwoR;

        public BICrossEnvironmentViewModel()
        {
        }

        /// <summary>
        /// Opens a saved plan.
        /// </summary>
        public BICrossEnvironmentViewModel(TestPlan plan) : this()
        {
            TestPlan = plan;
        }

        /// <summary>
        /// The BI connections to choose from: the children of the first root of the connection
        /// tree; empty when the tree is empty.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    List<BIModel> list = TreeModelData.Instance.Collection.FirstOrDefault().Children.ToList();
                    return new BIModelCollection(list);
                }
                return new BIModelCollection();
            }
        }

        /// <summary>
        /// The connection chosen for the first environment.
        /// </summary>
        public BIModel BIConnectionOneR
        {
            get { return _bIConnectionOneR; }
            set
            {
                _bIConnectionOneR = value;
                OnPropertyChanged(() => BIConnectionOneR);
            }
        }

        /// <summary>
        /// The connection chosen for the second environment.
        /// </summary>
        public BIModel BIConnectionTwoR
        {
            get { return _bIConnectionTwoR; }
            set
            {
                _bIConnectionTwoR = value;
                OnPropertyChanged(() => BIConnectionTwoR);
            }
        }
    }
}
