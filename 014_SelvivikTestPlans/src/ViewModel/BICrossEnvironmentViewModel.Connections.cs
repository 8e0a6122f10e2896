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

        /// <summary>
        /// Adds a BI connection, or a database connection when the start screen's menu names "DB".
        /// </summary>
        public Telerik.Windows.Controls.DelegateCommand AddConnectionCommand
        {
            get
            {
                if (_addConnectionCommand == null)
                {
                    _addConnectionCommand = new Telerik.Windows.Controls.DelegateCommand(AddConnectionAction);
                }
                return _addConnectionCommand;
            }
        }

        private void AddConnectionAction(object obj)
        {
            if (obj != null && obj.ToString().ToUpper() == "DB")
            {
                DBModel model = new DBModel() { Name = "DB Connections", Repository = TreeModelData.Instance.SelectedRepository };
                EventsHandler.RaiseOnDBAdd(model, new CommonEventArgs { Data = true, Tag = "AddDBConnection" });
            }
            else
            {
                BIModel model = TreeModelData.Instance.Collection.FirstOrDefault();
                if (model != null)
                {
                    EventsHandler.RaiseOnAdd(model, new CommonEventArgs { Data = true, Tag = "AddBIConnection" });
                }
            }
        }
    }
}
