using System.Linq;
using Selvivik.Common.Events;
using Selvivik.Entities;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BISubjectAreaViewModel
    {
        private int _radwizard_selectedpageindex;
        private Telerik.Windows.Controls.DelegateCommand _addConnectionCommand;

        /// <summary>
        /// The page index of the start screen's wizard.
        /// </summary>
        public int Radwizard_selectedpageindex
        {
            get { return _radwizard_selectedpageindex; }
            set
            {
                _radwizard_selectedpageindex = value;
                OnPropertyChanged(() => Radwizard_selectedpageindex);
            }
        }

        /// <summary>
        /// Adds a BI ("BI") or a database ("DB") connection from the start screen's menu.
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
                DBModel model = new DBModel() { Name = "DB Connections", Repository = Selvivik.Data.TreeModelData.Instance.SelectedRepository };
                EventsHandler.RaiseOnDBAdd(model, new CommonEventArgs { Data = true, Tag = "AddDBConnection" });
            }
            else
            {
                BIModel model = Selvivik.Data.TreeModelData.Instance.Collection.FirstOrDefault();
                if (model != null)
                {
                    EventsHandler.RaiseOnAdd(model, new CommonEventArgs { Data = true, Tag = "AddBIConnection" });
                }
            }
        }
    }
}
